/// <summary>
/// Checks that DefaultAction is inherited, that the example site renders its web form through Host
/// with every placeholder replaced, that MvcWebForm attributes left unset read empty, that Current
/// throws before WebForm() is called, and that Map wraps what its delegate throws.
/// </summary>
public class Tests
{
    /// <summary>
    /// The attribute sits only on the base class, so the lookup on SubController finds it only
    /// because it passes inherit as true.
    /// </summary>
    [EPiMVC.Routing.DefaultAction("Index")]
    private class Controller { }

    private class SubController : Controller { }

    [Xunit.Fact]
    public void DefaultActionIsInherited()
    {
        var attribute = Xunit.Assert.Single(typeof(SubController).GetCustomAttributes(typeof(EPiMVC.Routing.DefaultActionAttribute), true));
        Xunit.Assert.Equal("Index", ((EPiMVC.Routing.DefaultActionAttribute)attribute).ActionName);
    }

    [Xunit.Fact]
    public void ViewRendersTheWebForm()
    {
        // The example site is four folders above the test's output folder.
        string page = Host.Request(System.IO.Path.GetFullPath(System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "../../../../example")), "Home/Index");
        // The expected enctype is not WebForm's default, so the example must set it.
        Xunit.Assert.Matches("<form action=\"/Home//Index\" enctype=\"multipart/form-data\" method=\"post\">" +
            "<input type=\"hidden\" name=\"Id\" value=\"5\" />\\s*<input type=\"hidden\" name=\"Name\" value=\"a&lt;b\" />\\s*<input type=\"hidden\" name=\"Empty\" value=\"\" />\\s*" +
            "<span id=\"Greeting_Label\">Your name</span>\\s*<input type=\"text\" name=\"Greeting\\$Name\" id=\"Greeting_Name\" />\\s*<hr />\\s*A literal</form>", page);
        // Every placeholder name begins with MVC, so any left unreplaced fails here.
        Xunit.Assert.DoesNotContain("MVC", page);
    }

    [Xunit.Fact]
    public void UnsetAttributesReadEmpty()
    {
        // The constructor is non-public and takes one argument, given as null.
        var form = (EPiMVC.WebForms.MvcWebForm)System.Activator.CreateInstance(typeof(EPiMVC.WebForms.MvcWebForm), System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic, null, new object[] { null }, null);
        Xunit.Assert.Equal(string.Empty, form.Method + form.Action + form.ContentType);
    }

    [Xunit.Fact]
    public void CurrentThrowsBeforeWebForm()
    {
        // A bare context with no web form started; the finally block clears it again, since
        // HttpContext.Current is shared static state.
        System.Web.HttpContext.Current = new System.Web.HttpContext(new System.Web.HttpRequest(string.Empty, "http://localhost/", string.Empty), new System.Web.HttpResponse(null));
        try
        {
            Xunit.Assert.Contains("HtmlHelper.WebForm()", Xunit.Assert.Throws<System.InvalidOperationException>(() => EPiMVC.WebForms.MvcWebForm.Current).Message);
        }
        finally
        {
            System.Web.HttpContext.Current = null;
        }
    }

    [Xunit.Fact]
    public void MapWrapsTheDelegatesException()
    {
        var cause = new System.Exception();
        // Same proves the delegate's own exception becomes the InnerException.
        Xunit.Assert.Same(cause, Xunit.Assert.Throws<System.ArgumentException>(() => EPiMVC.WebForms.MvcWebForm.Map(() => { throw cause; })).InnerException);
    }
}
