<%@ Control Language="C#" AutoEventWireup="false" Inherits="CallAlert.TroubleshootingReport" %>
Problem description: <asp:TextBox ID="report" runat="server" TextMode="MultiLine" />
E-mail: <asp:TextBox ID="email" runat="server" />
Phone: <asp:TextBox ID="phoneNumber" runat="server" />
<a id="prepareReportButton" runat="server" onserverclick="prepareReportClick">Prepare and send the report</a>
<asp:Label ID="prepareReportError" runat="server" />
