<%@ Control Language="C#" AutoEventWireup="false" Inherits="CallAlert.DisplayRegistryKey" %>
<ComponentArt:Grid ID="Grid1" runat="server" />
