<%@ Control Language="C#" %>
<asp:Label ID="Label" runat="server" Text="Your name" />
<asp:TextBox ID="Name" runat="server" />
