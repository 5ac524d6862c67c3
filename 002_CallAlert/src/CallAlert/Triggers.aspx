<%@ Page Language="C#" MasterPageFile="~/Call_Alert.master" Inherits="CallAlert.Triggers" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder2" runat="server">
  <asp:UpdatePanel ID="UpdatePanel1" runat="server"><ContentTemplate>
    <asp:Label ID="triggersListLabel" runat="server" Text="Triggers: " />
    <asp:DropDownList ID="triggersList" runat="server" AutoPostBack="true" OnSelectedIndexChanged="triggersList_Changed" />
    <br />
    <asp:Label ID="triggerNameLabel" runat="server" />
    <asp:TextBox ID="triggerName" runat="server" />
    <asp:RequiredFieldValidator ID="RequiredFieldValidator1" runat="server" ControlToValidate="triggerName" ErrorMessage="Enter the trigger name" />
    <br />
    <asp:Label ID="sourcePhoneNumberLabel" runat="server" Text="Source Phone Number: " />
    <asp:TextBox ID="sourcePhoneNumber" runat="server" />
    <asp:Label ID="targetPhoneNumberLabel" runat="server" Text="Target Phone Number: " />
    <asp:TextBox ID="targetPhoneNumber" runat="server" />
    <br />
    <asp:Label ID="actionSelectionLabel" runat="server" Text="Actions: " />
    <asp:ListBox ID="lbLeft" runat="server" SelectionMode="Multiple" />
    <a id="addItemButton" runat="server" OnServerClick="btnAdd_Click" CausesValidation="false">&gt;</a>
    <a id="removeItemButton" runat="server" OnServerClick="btnRemove_Click" CausesValidation="false">&lt;</a>
    <asp:ListBox ID="lbRight" runat="server" SelectionMode="Multiple" />
    <br />
    <a id="newTriggerButton" runat="server" OnServerClick="newTriggerButtonClick" CausesValidation="false">New</a>
    <a id="copyTriggerButton" runat="server" OnServerClick="copyTriggerButtonClick">Copy</a>
    <a id="saveTriggerButton" runat="server" OnServerClick="saveTriggerButtonClick">Save</a>
    <a id="deleteTriggerButton" runat="server" OnServerClick="deleteTriggerButtonClick" CausesValidation="false">Delete</a>
    <a id="addTriggerButton" runat="server" OnServerClick="addTriggerButtonClick">Add</a>
    <a id="cancelAddButton" runat="server" OnServerClick="cancelAddButtonClick" CausesValidation="false">Cancel</a>
    <br />
    <asp:Image ID="warningImg" runat="server" AlternateText="Warning" />
    <asp:Label ID="errorMessage" runat="server" />
  </ContentTemplate></asp:UpdatePanel>
</asp:Content>
