<%@ Page Language="C#" MasterPageFile="~/Call_Alert.master" Inherits="CallAlert.Login" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder2" runat="server">
  <asp:UpdatePanel ID="UpdatePanel1" runat="server"><ContentTemplate>
    User name: <asp:TextBox ID="userName" runat="server" />
    <asp:RequiredFieldValidator ID="RequiredFieldValidator1" runat="server" ControlToValidate="userName" ErrorMessage="Enter the user name" />
    Password: <asp:TextBox ID="password" runat="server" TextMode="Password" />
    <asp:RequiredFieldValidator ID="RequiredFieldValidator2" runat="server" ControlToValidate="password" ErrorMessage="Enter the password" />
    <asp:Button ID="loginHidden" runat="server" Text="Log in" OnClick="login_OnClick" />
    <asp:Label ID="errorMessage" runat="server" />
  </ContentTemplate></asp:UpdatePanel>
</asp:Content>
