<%@ Control Language="C#" AutoEventWireup="false" Inherits="WebShared.Controls.AnalogPhonesSelector" %>
Analog phones model: <asp:DropDownList ID="analogPhonesModelType" runat="server" />
Analog phones names: <asp:TextBox ID="analogPhoneNamePattern" runat="server" />
<asp:Button ID="applyAnalogPhoneFilterButton" runat="server" Text="Apply" OnClick="applyAnalogPhoneFilterButton_Click" />
