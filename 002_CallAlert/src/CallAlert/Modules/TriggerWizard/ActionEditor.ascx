<%@ Control Language="C#" AutoEventWireup="false" Inherits="CallAlert.Modules.TriggerWizard.ActionEditor" %>
<asp:Label ID="selectActionLabel" runat="server" Text="Action: " />
<asp:DropDownList ID="actionsList" runat="server" AutoPostBack="true" OnSelectedIndexChanged="actionsList_Changed" />
<asp:Panel ID="editPanel" runat="server">
  Type: <asp:DropDownList ID="actionType" runat="server" AutoPostBack="true" OnSelectedIndexChanged="actionType_OnChanged" />
  Name: <asp:TextBox ID="actionLabel" runat="server" />
  <asp:Panel ID="mailPanel" runat="server">
    Mail template: <asp:DropDownList ID="mailTemplatePath" runat="server" />
    Mail address: <asp:TextBox ID="mailAddress" runat="server" />
  </asp:Panel>
  <asp:Panel ID="messagePhonePanel" runat="server">
    Phone template: <asp:DropDownList ID="phoneTemplatePath" runat="server" />
  </asp:Panel>
  Source phone template: <asp:DropDownList ID="sourcePhoneTemplatePath" runat="server" />
  Target phone template: <asp:DropDownList ID="targetPhoneTemplatePath" runat="server" />
  Phone number: <asp:TextBox ID="phoneNumber" runat="server" />
  Image URL: <asp:TextBox ID="imageURL" runat="server" />
  <asp:Panel ID="soundToPlayPanel" runat="server">
    Sound: <asp:DropDownList ID="soundToPlay" runat="server" />
    <asp:Button ID="deleteSound" runat="server" Text="Delete sound" OnClick="deleteSound_OnClick" />
    <asp:TextBox ID="soundText" runat="server" />
    <asp:Button ID="addSound" runat="server" Text="Add sound" OnClick="addSound_OnClick" />
  </asp:Panel>
  <asp:Button ID="saveButton" runat="server" Text="Save" OnClick="save_OnClick" />
  <asp:Button ID="deleteButton" runat="server" Text="Delete" OnClick="delete_onClick" />
</asp:Panel>
<asp:Label ID="warning" runat="server" Text="Please restart the service after changing an Action." />
<asp:Label ID="errorMessage" runat="server" />
