<%@ Control Language="C#" AutoEventWireup="false" Inherits="WebShared.Controls.PhoneTypeEditor" %>
<%@ Register TagPrefix="WebShared" TagName="ListSelector" Src="ListSelector.ascx" %>
<WebShared:ListSelector ID="phoneModelsSelector" runat="server" caption="Phone models:" />
<asp:Button ID="apply" runat="server" Text="Apply" OnClick="apply_Click" />
<asp:Label ID="error" runat="server" />
