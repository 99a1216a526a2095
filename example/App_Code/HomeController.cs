/// <summary>
/// Returns the view named after the Index action, with no model.
/// </summary>
public class HomeController : System.Web.Mvc.Controller
{
    public System.Web.Mvc.ActionResult Index()
    {
        return View();
    }
}
