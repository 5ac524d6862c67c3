<%@ Page Language="C#" MasterPageFile="~/Call_Alert.master" Inherits="CallAlert.Phones" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder2" runat="server">
  <asp:UpdatePanel ID="UpdatePanel1" runat="server"><ContentTemplate>
    Extension: <asp:TextBox ID="extensionFilter" runat="server" />
    <a id="filterButton" runat="server" href="#" onserverclick="applyFilterClick">Filter</a>
    Phone: <asp:DropDownList ID="cmbPhone" runat="server" AutoPostBack="true" OnSelectedIndexChanged="cmbPhone_SelectedIndexChanged" />
    <asp:Label ID="cmbPhoneFeedback" runat="server" />
    Location: <asp:TextBox ID="txtLocation" runat="server" />
    Medical info: <asp:TextBox ID="txtMedicalInfo" runat="server" />
    Manager: <asp:TextBox ID="txtManager" runat="server" />
    Miscellaneous: <asp:TextBox ID="txtMiscellaneous" runat="server" />
    <a id="savePhoneInfoButton" runat="server" href="#" onserverclick="savePhoneInfoButtonClick">Save Phone Info</a>
    <a id="clearDatafieldsButton" runat="server" href="#" onserverclick="clearPhoneInfoButtonClick">Clear</a>
    <asp:Image ID="warningImg" runat="server" AlternateText="Warning" />
    <asp:Label ID="errorMessage" runat="server" />
  </ContentTemplate></asp:UpdatePanel>
</asp:Content>
