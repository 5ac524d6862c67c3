<%@ Page Language="C#" MasterPageFile="~/Call_Alert.master" Inherits="CallAlert.Actions" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder2" runat="server">
  <asp:UpdatePanel ID="UpdatePanel1" runat="server"><ContentTemplate>
    <asp:Label ID="actionsListLabel" runat="server" Text="Actions:" />
    <asp:DropDownList ID="actionsList" runat="server" AutoPostBack="true" OnSelectedIndexChanged="actionsList_Changed" />
    <asp:Label ID="actionTypeLabel" runat="server" />
    <asp:DropDownList ID="actionType" runat="server" AutoPostBack="true" OnSelectedIndexChanged="actionType_OnChanged" />
    <asp:Label ID="actionNameLabel" runat="server" />
    <asp:TextBox ID="actionLabel" runat="server" />
    <asp:RequiredFieldValidator ID="RequiredFieldValidator1" runat="server" ControlToValidate="actionLabel" ErrorMessage="Enter the action name" />
    <asp:Panel ID="mailPanel" runat="server">
      Mail template: <asp:DropDownList ID="mailTemplatePath" runat="server" />
      Mail address: <asp:TextBox ID="mailAddress" runat="server" />
    </asp:Panel>
    <asp:Panel ID="messagePhonePanel" runat="server">
      Phone template: <asp:DropDownList ID="phoneTemplatePath" runat="server" />
    </asp:Panel>
    <asp:Panel ID="messageSourcePhonePanel" runat="server">
      Source phone template: <asp:DropDownList ID="sourcePhoneTemplatePath" runat="server" />
    </asp:Panel>
    <asp:Panel ID="messageTargetPhonePanel" runat="server">
      Target phone template: <asp:DropDownList ID="targetPhoneTemplatePath" runat="server" />
    </asp:Panel>
    <asp:Panel ID="imageURLPanel" runat="server">
      Image URL: <asp:TextBox ID="imageURL" runat="server" />
    </asp:Panel>
    <asp:Panel ID="soundToPlayPanel" runat="server">
      Sound: <asp:DropDownList ID="soundToPlay" runat="server" />
      <a id="deleteSoundButton" runat="server" causesvalidation="false" onserverclick="deleteSoundButtonClick">Delete sound</a>
      <asp:TextBox ID="soundText" runat="server" />
      <a id="addSoundButton" runat="server" causesvalidation="false" onserverclick="addSoundButtonClick">Add sound</a>
    </asp:Panel>
    <asp:Panel ID="phoneSelectorPanel" runat="server">
      Phone number: <asp:TextBox ID="phoneNumber" runat="server" />
    </asp:Panel>
    <asp:Panel ID="emergencyAlertPanel" runat="server">
      Emergency alert template: <asp:DropDownList ID="emergencyAlertTemplatePath" runat="server" />
      Emergency alert group: <asp:DropDownList ID="emergencyAlerts" runat="server" />
    </asp:Panel>
    <a id="newActionButton" runat="server" causesvalidation="false" onserverclick="newActionButtonClick">New</a>
    <a id="copyActionButton" runat="server" onserverclick="copyActionButtonClick">Copy</a>
    <a id="saveActionButton" runat="server" onserverclick="saveActionButtonClick">Save</a>
    <a id="deleteActionButton" runat="server" causesvalidation="false" onserverclick="deleteActionButtonClick">Delete</a>
    <a id="addActionButton" runat="server" onserverclick="addActionButtonClick">Add</a>
    <a id="cancelAddButton" runat="server" causesvalidation="false" onserverclick="cancelAddButtonClick">Cancel</a>
    <asp:Image ID="warningImg" runat="server" AlternateText="Warning" />
    <asp:Label ID="errorMessage" runat="server" />
  </ContentTemplate></asp:UpdatePanel>
</asp:Content>
