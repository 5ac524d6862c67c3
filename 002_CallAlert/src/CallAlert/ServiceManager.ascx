<%@ Control Language="C#" AutoEventWireup="false" Inherits="CallAlert.ServiceManager" %>
Service: <asp:Label ID="ctlServiceStatus" runat="server" />
<a id="ctlStartButton" runat="server" onserverclick="ctlStart_Click">Start</a>
<a id="ctlStopButton" runat="server" onserverclick="ctlStop_Click">Stop</a>
<a id="ctlRestartButton" runat="server" onserverclick="ctlRestart_Click">Restart</a>
<a id="ctlRefreshButton" runat="server" onserverclick="ctlRefresh_Click">Refresh</a>
<asp:Label ID="serviceError" runat="server" />
