<%@ Control Language="C#" AutoEventWireup="false" Inherits="CallAlert.TracingLevel" %>
Console trace level: <asp:DropDownList ID="consoleMinErrorLevel" runat="server" AutoPostBack="true" OnSelectedIndexChanged="consoleMinErrorLevelChanged" />
File trace level: <asp:DropDownList ID="fileMinErrorLevel" runat="server" AutoPostBack="true" OnSelectedIndexChanged="fileMinErrorLevelChanged" />
Debug output trace level: <asp:DropDownList ID="outputDebugMinErrorLevel" runat="server" AutoPostBack="true" OnSelectedIndexChanged="outputDebugMinErrorLevelChanged" />
Web site log severity: <asp:DropDownList ID="webSiteMinErrorLevel" runat="server" AutoPostBack="true" OnSelectedIndexChanged="webSiteMinErrorLevelChanged" />
