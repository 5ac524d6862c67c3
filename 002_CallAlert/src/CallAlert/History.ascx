<%@ Control Language="C#" Inherits="CallAlert.History" %>
<ComponentArt:Grid ID="Grid1" runat="server" />
