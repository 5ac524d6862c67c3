<%@ Control Language="C#" Inherits="CallAlert.TroubleshootingTests" %>
Extension: <asp:TextBox ID="extensionFilter" runat="server" />
<asp:Button ID="applyFilter" runat="server" Text="Filter" OnClick="applyFilterClick" />
Phone: <asp:DropDownList ID="phoneList" runat="server" />
<asp:Label ID="phoneListFeedback" runat="server" />
<asp:Button ID="btnRunTest" runat="server" Text="Run Test" OnClick="runAllTestsButtonClick" />
<asp:Label ID="lblTryDBConnect" runat="server" />
<asp:Label ID="lblTestSendMessage" runat="server" />
