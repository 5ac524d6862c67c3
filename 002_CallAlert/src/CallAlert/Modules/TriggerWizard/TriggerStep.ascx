<%@ Control Language="C#" Inherits="CallAlert.Modules.TriggerWizard.TriggerStep" %>
<asp:Label ID="selectTriggerLabel" runat="server" Text="Trigger: " />
<asp:DropDownList ID="triggersList" runat="server" AutoPostBack="true" OnSelectedIndexChanged="triggersList_Changed" />
<asp:Panel ID="editPanel" runat="server">
  Trigger name: <asp:TextBox ID="triggerName" runat="server" />
  Source phone number: <asp:TextBox ID="sourcePhoneNumber" runat="server" />
  Target phone number: <asp:TextBox ID="targetPhoneNumber" runat="server" />
  <asp:Button ID="saveTriggerButton" runat="server" Text="Save" OnClick="saveTrigger_OnClick" />
  <asp:Button ID="delete" runat="server" Text="Delete" OnClick="delete_onClick" />
</asp:Panel>
<asp:Label ID="warning" runat="server" Text="Please restart the service after changing a Trigger." />
<asp:Label ID="errorMessage" runat="server" />
