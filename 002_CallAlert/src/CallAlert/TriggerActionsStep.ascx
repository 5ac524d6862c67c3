<%@ Control Language="C#" Inherits="CallAlert.TriggerActionsStep" %>
<asp:Label ID="lblTest" runat="server" />
<asp:ListBox ID="lbLeft" runat="server" SelectionMode="Multiple" />
<asp:Button ID="btnAdd" runat="server" Text="&gt;" OnClick="btnAdd_Click" />
<asp:Button ID="btnRemove" runat="server" Text="&lt;" OnClick="btnRemove_Click" />
<asp:ListBox ID="lbRight" runat="server" SelectionMode="Multiple" />
