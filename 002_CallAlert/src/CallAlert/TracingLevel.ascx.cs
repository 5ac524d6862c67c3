/*
 * A user control for choosing minimum trace levels. It offers three lists of service trace levels
 * kept in a local machine registry key, and one list for the web site's own log severity kept in
 * Configuration. The lists are filled and preselected from the registry and Configuration only on
 * the first request, so selections posted back are not overwritten, and each change handler writes
 * its one setting immediately. The registry key comes from init or, if init has not set it before
 * Load, from Configuration.getTracingRegistryKeyString.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace CallAlert {

 public partial class TracingLevel : System.Web.UI.UserControl {
    protected System.Web.UI.WebControls.DropDownList outputDebugMinErrorLevel;
    protected System.Web.UI.WebControls.DropDownList fileMinErrorLevel;
    protected System.Web.UI.WebControls.DropDownList consoleMinErrorLevel;

    protected System.Web.UI.WebControls.DropDownList webSiteMinErrorLevel;
    
  
    private string tracingRegistryKey_;
           void Page_Load(object sender, EventArgs e) {
        
        if (tracingRegistryKey_ == null) {
          tracingRegistryKey_ = Configuration.getTracingRegistryKeyString();
        }

      if (!IsPostBack) 
        loadBroadcasterDebugModes();

      DataBind();
    }

    public void init(string tracingRegistryKey){
      tracingRegistryKey_ = tracingRegistryKey;
    }
    
    protected void loadBroadcasterDebugModes() {
#region windows services
      fillList(consoleMinErrorLevel);
      fillList(fileMinErrorLevel);
      fillList(outputDebugMinErrorLevel);
      
      #endregion
      
      fillListWeb(webSiteMinErrorLevel);

      // Stored text is upper-cased, so a value such as 'detailed' selects the DETAILED item, while
      // a value matching no item makes the SelectedValue setter throw. SIGNIFICANT and NONE are
      // used when the key or value is missing.
      consoleMinErrorLevel.SelectedValue = readStringFromRegLM(tracingRegistryKey_, "ConsoleMinErrorLevel", "SIGNIFICANT").ToUpper();
      fileMinErrorLevel.SelectedValue = readStringFromRegLM(tracingRegistryKey_, "FileMinErrorLevel", "SIGNIFICANT").ToUpper();
      outputDebugMinErrorLevel.SelectedValue = readStringFromRegLM(tracingRegistryKey_, "OutputDebugMinErrorLevel", "NONE").ToUpper();

      
      // The enum name must equal one of the fillListWeb items, which are the same seven names
      // getSeverity maps back.
      webSiteMinErrorLevel.SelectedValue = Configuration.siteLogSeverity.ToString();
    }
    
    protected void fillList ( DropDownList list) {
      list.Items.Clear();
      list.Items.Add("ALL");
      list.Items.Add("VERY DETAILED");
      list.Items.Add("ENTRY EXIT");
      list.Items.Add("DETAILED");
      list.Items.Add("SIGNIFICANT");
      list.Items.Add("ERROR");
      list.Items.Add("NONE");
    }

    protected void fillListWeb ( DropDownList list) {
      list.Items.Clear();
      list.Items.Add("Debug");
      list.Items.Add("Info");
      list.Items.Add("Status");
      list.Items.Add("Warning");
      list.Items.Add("Error");
      list.Items.Add("Critical");
      list.Items.Add("Fatal");
    }

    /// <summary>
    /// The item text itself, for example 'ENTRY EXIT', is stored as the registry value.
    /// </summary>
    protected void consoleMinErrorLevelChanged(object sender, EventArgs e){
      writeStringInRegLM(tracingRegistryKey_, "ConsoleMinErrorLevel", consoleMinErrorLevel.SelectedValue);
    }

    protected void fileMinErrorLevelChanged(object sender, EventArgs e){
      writeStringInRegLM(tracingRegistryKey_, "FileMinErrorLevel", fileMinErrorLevel.SelectedValue);
    }

    protected void outputDebugMinErrorLevelChanged(object sender, EventArgs e){
      writeStringInRegLM(tracingRegistryKey_, "OutputDebugMinErrorLevel", outputDebugMinErrorLevel.SelectedValue);
    }

    /// <summary>
    /// Changes only the running process: the severity and a freshly created logger replace the
    /// static ones in Configuration, and nothing is written to the registry.
    /// </summary>
    protected void webSiteMinErrorLevelChanged(object sender, EventArgs e) {
      Configuration.siteLogSeverity = getSeverity(webSiteMinErrorLevel.SelectedValue);
      Configuration.logger = Shared.Logging.LogUtils.createLogger("CallAlert", null, null, Configuration.siteLogSeverity);
    }
           
    /// <summary>
    /// CreateSubKey creates the key when missing, so a first change works even if the key did not
    /// exist yet.
    /// </summary>
    private void writeStringInRegLM ( string keyname, string name, string val) {
      
      Microsoft.Win32.RegistryKey key =
        Microsoft.Win32.Registry.LocalMachine.CreateSubKey(keyname);
      
      key.SetValue(name, val);           
      key.Close();
    }

    /// <summary>
    /// Opens the key read-only; a missing key and a missing value both yield defaultValue.
    /// </summary>
    private string readStringFromRegLM ( string keyName, string name, string defaultValue) {
      
      using (Microsoft.Win32.RegistryKey key =
        Microsoft.Win32.Registry.LocalMachine.OpenSubKey(keyName)) {
        if (key == null) return defaultValue;
          
        return key.GetValue(name, defaultValue).ToString();
      }
    }

    /// <summary>
    /// Matching is exact and case-sensitive, so only the seven texts from fillListWeb map to their
    /// own severities.
    /// </summary>
    private Shared.Logging.LogSeverity getSeverity(string severity){
      switch (severity)
      {
          case "Debug":return Shared.Logging.LogSeverity.Debug;
          case "Info": return Shared.Logging.LogSeverity.Info;
          case "Status": return Shared.Logging.LogSeverity.Status;
          case "Warning": return Shared.Logging.LogSeverity.Warning;
          case "Error": return Shared.Logging.LogSeverity.Error;
          case "Critical": return Shared.Logging.LogSeverity.Critical;
          case "Fatal": return Shared.Logging.LogSeverity.Fatal;
      }

      // Any unrecognised text maps to Error.
      return Shared.Logging.LogSeverity.Error;
    }

    #region Web Form Designer generated code
    protected override void OnInit(EventArgs e)
    {
      //
      // CODEGEN: This call is required by the ASP.NET Web Form Designer.
      //
      InitializeComponent();
      base.OnInit(e);
    }
    
    /// <summary>
    ///		Required method for Designer support - do not modify
    ///		the contents of this method with the code editor.
    ///	</summary>
    private void InitializeComponent()
    {    
      this.Load += new System.EventHandler(this.Page_Load);
    }
    #endregion
  }
}
