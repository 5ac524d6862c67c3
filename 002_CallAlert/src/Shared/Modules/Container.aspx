<%@ Page Language="C#" Inherits="Shared.Modules.Container" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Call Alert</title></head>
<body>
  <form id="containerForm" runat="server">
  </form>
</body>
</html>
