<%@ Application Language="C#" %>
<script runat="server">
    void Application_Start()
    {
        System.Web.Mvc.RouteCollectionExtensions.MapRoute(System.Web.Routing.RouteTable.Routes, "Default", "{controller}/{action}");
    }
</script>
