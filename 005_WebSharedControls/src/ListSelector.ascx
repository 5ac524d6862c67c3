<%@ Control Language="C#" AutoEventWireup="false" Inherits="WebShared.Controls.ListSelector" %>
<asp:Label ID="label2" runat="server" Text="<%# caption %>" />
<asp:ListBox ID="lbLeft" runat="server" SelectionMode="Multiple" />
<asp:Button ID="btnAdd" runat="server" Text="Add" OnClick="btnAdd_Click" />
<asp:Button ID="btnRemove" runat="server" Text="Remove" OnClick="btnRemove_Click" />
<asp:ListBox ID="lbRight" runat="server" SelectionMode="Multiple" />
<asp:Panel ID="upDownButtonsPanel" runat="server">
  <asp:Button ID="upButton" runat="server" Text="Up" OnClick="upButton_Click" />
  <asp:Button ID="downButton" runat="server" Text="Down" OnClick="downButton_Click" />
</asp:Panel>
