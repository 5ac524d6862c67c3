<%@ Page Language="C#" MasterPageFile="~/Call_Alert.master" %>
<%@ Import Namespace="Shared.DB" %>
<%@ Register TagPrefix="WebShared" TagName="AnalogPhonesSelector" Src="AnalogPhonesSelector.ascx" %>
<%@ Register TagPrefix="WebShared" TagName="PhoneTypeEditor" Src="PhoneTypeEditor.ascx" %>
<%@ Register TagPrefix="WebShared" TagName="ListSelector" Src="ListSelector.ascx" %>
<%@ Register TagPrefix="WebShared" TagName="TracingLevel" Src="TracingLevel.ascx" %>
<script runat="server">
    protected void Page_Load(object sender, EventArgs e)
    {
        CallAlert.Login.loginIfNotLogged();
        // TracingLevel keeps its key in a field, so it is given on every request.
        tracingLevel.init(CallAlert.Configuration.getTracingRegistryKeyString());
        if (!IsPostBack)
        {
            analogPhonesSelector.init(CallAlert.Configuration.sqlConnectString, CallAlert.Configuration.getApplicationRegistryKeyString());
            phoneTypeEditor.init(CallAlert.Configuration.sqlConnectString, CallAlert.Configuration.getApplicationRegistryKeyString(), CallAlert.Configuration.PHONE_TYPE_XML_ENABLED);
            phonesSelector.load(DBTools.getDataTable(CallAlert.Configuration.sqlConnectString, "select pkid, name, 0 as isSelected from Device order by name").DefaultView,
                                "{pkid}", "{name}");
        }
    }
</script>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder2" runat="server">
  <h3>Analog phones</h3>
  <WebShared:AnalogPhonesSelector ID="analogPhonesSelector" runat="server" />
  <h3>Phones that take XML</h3>
  <WebShared:PhoneTypeEditor ID="phoneTypeEditor" runat="server" />
  <h3>Phones</h3>
  <WebShared:ListSelector ID="phonesSelector" runat="server" caption="Phones:" />
  <h3>Tracing levels</h3>
  <WebShared:TracingLevel ID="tracingLevel" runat="server" />
</asp:Content>
