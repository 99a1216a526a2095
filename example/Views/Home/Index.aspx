<%@ Page Language="C#" Inherits="System.Web.Mvc.ViewPage" %>
<%@ Import Namespace="EPiMVC.WebForms" %>
<html>
<body>
<% using (Html.WebForm()) { %>
    <% MvcWebForm.Current.ContentType = "multipart/form-data"; %>
    <% MvcWebForm.Current.RenderControl("~/Controls/Greeting.ascx", control => control.ID = "Greeting"); %>
    <hr />
    <% MvcWebForm.Current.RenderControl(new System.Web.UI.WebControls.Literal { Text = "A literal" }); %>
    <% MvcWebForm.Map(() => new { Id = 5, Name = "a<b", Empty = (string)null }); %>
<% } %>
</body>
</html>
