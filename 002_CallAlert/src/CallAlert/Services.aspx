<%@ Page Language="C#" MasterPageFile="~/Call_Alert.master" Inherits="CallAlert.Services" %>
<%@ Register TagPrefix="uc" TagName="ServiceManager" Src="ServiceManager.ascx" %>
<%@ Register TagPrefix="uc" TagName="TracingLevel" Src="TracingLevel.ascx" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder2" runat="server">
  <asp:UpdatePanel ID="UpdatePanel1" runat="server"><ContentTemplate>
    <uc:ServiceManager ID="callAlertService" runat="server" />
    <a id="refreshPhonesButton" runat="server" onserverclick="refreshPhonesButtonClick">Refresh phones from CallManager</a>
    <asp:Label ID="refreshStatus" runat="server" />
    <a id="deleteHistoryButton" runat="server" onclick="return confirm('Delete all alert history?');" onserverclick="deleteHistoryButtonClick">Delete alert history</a>
    <uc:TracingLevel ID="TagTracingLevel1" runat="server" />
    <asp:Image ID="warningImg" runat="server" AlternateText="Warning" />
    <asp:Label ID="errorMessage" runat="server" />
  </ContentTemplate></asp:UpdatePanel>
</asp:Content>
