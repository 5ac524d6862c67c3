<%@ Control Language="C#" AutoEventWireup="false" Inherits="WebShared.Controls.TracingLevel" %>
Console: <asp:DropDownList ID="consoleMinErrorLevel" runat="server" AutoPostBack="true" OnSelectedIndexChanged="consoleMinErrorLevelChanged" />
File: <asp:DropDownList ID="fileMinErrorLevel" runat="server" AutoPostBack="true" OnSelectedIndexChanged="fileMinErrorLevelChanged" />
Debug output: <asp:DropDownList ID="outputDebugMinErrorLevel" runat="server" AutoPostBack="true" OnSelectedIndexChanged="outputDebugMinErrorLevelChanged" />
