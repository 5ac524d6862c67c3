<%@ Page Language="C#" MasterPageFile="~/Call_Alert.master" Inherits="CallAlert.Tests" %>
<%@ Register TagPrefix="uc" TagName="TroubleshootingTests" Src="TroubleshootingTests.ascx" %>
<%@ Register TagPrefix="tapi" Namespace="Melrono.Tapi" Assembly="Melrono.Tapi" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder2" runat="server">
  <asp:UpdatePanel ID="UpdatePanel1" runat="server"><ContentTemplate>
    Phone tests: <uc:TroubleshootingTests ID="troubleShootingTests" runat="server" />
    TAPI devices: <tapi:TapiDevices ID="tapiDevices" runat="server" />
    <asp:Image ID="warningImg" runat="server" AlternateText="Warning" />
    <asp:Label ID="errorMessage" runat="server" />
  </ContentTemplate></asp:UpdatePanel>
</asp:Content>
