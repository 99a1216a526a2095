// The example's host: Debian's xsp4 does not run under Mono 6.8, so it runs ASP.NET in process
// over the example site and prints the response to the request path on its command line.
public class Host : System.MarshalByRefObject
{
    // Processes one request inside the site's application and returns the response
    public string Process(string path)
    {
        var writer = new System.IO.StringWriter();
        System.Web.HttpRuntime.ProcessRequest(new System.Web.Hosting.SimpleWorkerRequest(path, string.Empty, writer));
        return writer.ToString();
    }

    // Creates the application over the site folder and requests path there
    public static string Request(string site, string path)
    {
        return ((Host)System.Web.Hosting.ApplicationHost.CreateApplicationHost(typeof(Host), "/", site)).Process(path);
    }

    // Prints the response to the path given on the command line, from the site above bin/
    public static void Main(string[] args)
    {
        System.Console.WriteLine(Request(System.IO.Path.GetDirectoryName(System.AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/')), args[0]));
    }
}
