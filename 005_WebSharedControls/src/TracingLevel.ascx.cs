/*
 * Lets a user pick the minimum tracing level for three outputs (console, file and debug output)
 * and keeps each choice as a string value under a registry key in HKEY_LOCAL_MACHINE. The host
 * must call init with the key before the control loads, on every request, because the key is held
 * only in a field; otherwise Page_Load throws. On first load, each drop-down gets the same seven
 * levels and shows its stored value. Each selection-change handler writes its list's value
 * straight back to the registry.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using Microsoft.Win32;

namespace WebShared.Controls
{
    public class TracingLevel : System.Web.UI.UserControl
    {
        protected System.Web.UI.WebControls.DropDownList outputDebugMinErrorLevel;
        protected System.Web.UI.WebControls.DropDownList fileMinErrorLevel;
        protected System.Web.UI.WebControls.DropDownList consoleMinErrorLevel;

        /// <summary>
        /// Set only by init and not kept across postbacks, so it is null on any request where init
        /// was not called before Load.
        /// </summary>
        private string tracingRegistryKey_;

        private void Page_Load(object sender, System.EventArgs e)
        {
            if (tracingRegistryKey_ == null)
                throw new System.Exception("Control is not properly initialized");

            // The lists and their selections are filled only on the first request and are not
            // refilled on postbacks, so a user's new choice is not overwritten before its change
            // handler runs.
            if (!IsPostBack)
            {
                loadBroadcasterDebugModes();
            }
            
            this.DataBind();
        }

        public void init(string tracingRegistryKey)
        {
            tracingRegistryKey_ = tracingRegistryKey;
        }

        protected void loadBroadcasterDebugModes()
        {
            fillList(consoleMinErrorLevel);
            fillList(fileMinErrorLevel);
            fillList(outputDebugMinErrorLevel);

            // ToUpper lets a stored value in any letter case match the upper-case entries, so
            // "significant" selects "SIGNIFICANT"; console and file default to SIGNIFICANT, and
            // debug output defaults to NONE.
            consoleMinErrorLevel.SelectedValue  =  readStringFromRegLM(tracingRegistryKey_, 
                                                                       "ConsoleMinErrorLevel", 
                                                                        "SIGNIFICANT").ToUpper();
            fileMinErrorLevel.SelectedValue     =  readStringFromRegLM(tracingRegistryKey_, 
                                                                       "FileMinErrorLevel", 
                                                                        "SIGNIFICANT").ToUpper();
            outputDebugMinErrorLevel.SelectedValue  =  readStringFromRegLM(tracingRegistryKey_,
                                                                           "OutputDebugMinErrorLevel",
                                                                            "NONE").ToUpper();
        }

        /// <summary>
        /// Each entry's text is also its value, so the registry receives the shown text, such as
        /// "ENTRY EXIT"; clearing first keeps the list at seven entries even if it is filled twice.
        /// </summary>
        protected void fillList(DropDownList list)
        {
            list.Items.Clear();
            list.Items.Add("ALL");
            list.Items.Add("VERY DETAILED");
            list.Items.Add("ENTRY EXIT");
            list.Items.Add("DETAILED");
            list.Items.Add("SIGNIFICANT");
            list.Items.Add("ERROR");
            list.Items.Add("NONE");
        }

        /// <summary>
        /// Writes to the registry as soon as the selection changes, and each of the three handlers
        /// writes only its own value name.
        /// </summary>
        protected void consoleMinErrorLevelChanged(object sender, System.EventArgs e)
        {
            writeStringInRegLM(tracingRegistryKey_, "ConsoleMinErrorLevel", this.consoleMinErrorLevel.SelectedValue);
        }

        protected void fileMinErrorLevelChanged(object sender, System.EventArgs e)
        {
            writeStringInRegLM(tracingRegistryKey_, "FileMinErrorLevel", this.fileMinErrorLevel.SelectedValue);
        }

        protected void outputDebugMinErrorLevelChanged(object sender, System.EventArgs e)
        {
            writeStringInRegLM(tracingRegistryKey_, "OutputDebugMinErrorLevel", this.outputDebugMinErrorLevel.SelectedValue);
        }

        private void writeStringInRegLM(string keyname, string name, string val)
        {
            RegistryKey myKey = Registry.LocalMachine.CreateSubKey(keyname);
            myKey.SetValue(name, val);
            myKey.Close();
        }

        /// <summary>
        /// Returns defaultValue when either the key or the named value is missing; otherwise it
        /// returns the stored value as text.
        /// </summary>
        private string readStringFromRegLM(string keyName, string name, string defaultValue)
        {
            RegistryKey myKey = Registry.LocalMachine.OpenSubKey(keyName);
            if (myKey == null)
                return defaultValue;
            object readValue;
            readValue = myKey.GetValue(name, defaultValue);
            myKey.Close();
            return readValue.ToString();
        }

        #region Web Form Designer generated code
        override protected void OnInit(EventArgs e)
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
        /// </summary>
        private void InitializeComponent()
        {    
            this.Load += new System.EventHandler(Page_Load);
        }
        #endregion
    }
}
