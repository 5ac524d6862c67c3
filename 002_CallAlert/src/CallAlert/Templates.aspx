<%@ Page Language="C#" MasterPageFile="~/Call_Alert.master" Inherits="CallAlert.Templates" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder2" runat="server">
  <asp:UpdatePanel ID="UpdatePanel1" runat="server"><ContentTemplate>
    <asp:Label ID="templateListLabel" runat="server" Text="Templates: " />
    <asp:DropDownList ID="phoneTemplates" runat="server" AutoPostBack="true" OnSelectedIndexChanged="phoneTemplatesChanged" />
    <br />
    <asp:Label ID="templateNameLabel" runat="server" />
    <asp:TextBox ID="templateName" runat="server" />
    <br />
    <asp:Label ID="TemplateTextLabel" runat="server" Text="Template Text: " />
    <asp:TextBox ID="content" runat="server" TextMode="MultiLine" Rows="15" Columns="80" />
    <br />
    <a id="newTemplateButton" runat="server" OnServerClick="newTemplateButtonClick">New</a>
    <a id="copyTemplateButton" runat="server" OnServerClick="copyTemplateButtonClick">Copy</a>
    <a id="saveTemplateButton" runat="server" OnServerClick="saveTemplateButtonClick">Save</a>
    <a id="deleteTemplateButton" runat="server" OnServerClick="deleteTemplateButtonClick">Delete</a>
    <a id="addTemplateButton" runat="server" OnServerClick="addTemplateButtonClick">Add</a>
    <a id="cancelAddButton" runat="server" OnServerClick="cancelAddButtonClick">Cancel</a>
    <br />
    <asp:Image ID="warningImg" runat="server" AlternateText="Warning" />
    <asp:Label ID="errorMessage" runat="server" />
  </ContentTemplate></asp:UpdatePanel>
</asp:Content>
