<%@ Control Language="C#" Inherits="CallAlert.ChangesControl" %>
<ComponentArt:Grid ID="Grid1" runat="server" />
