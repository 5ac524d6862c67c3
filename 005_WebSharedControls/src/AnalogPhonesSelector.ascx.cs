/*
 * Marks devices as analog phones in the database using two user filters: a model type chosen in a
 * drop-down and a comma-separated list of name patterns. Both filters are kept under a registry
 * key in HKEY_LOCAL_MACHINE. The host page calls init with a connection string and a registry key;
 * init stores them in view state, fills the model list from the database and restores the saved
 * filters. On the apply click, the handler reads both values back from view state and returns
 * every current analog phone to its computed type. It then applies the model filter and the name
 * filter in turn and saves both filters.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;

using Microsoft.Win32;

using Shared.DB;

namespace WebShared.Controls
{
    public class AnalogPhonesSelector : System.Web.UI.UserControl
    {
        protected System.Web.UI.WebControls.TextBox analogPhoneNamePattern;
        protected System.Web.UI.WebControls.DropDownList analogPhonesModelType;
        
        protected System.Web.UI.WebControls.Button applyAnalogPhoneFilterButton;

        /// <summary>
        /// These are set only inside the click handler, from view state, and are empty on any other
        /// path.
        /// </summary>
        private string sqlConnectString;
        private string applicationRegistryKey;


        private void Page_Load(object sender, System.EventArgs e)
        {
        }

        /// <summary>
        /// Must run when the control is first shown; both arguments go into view state so the apply
        /// postback can use them without calling init again.
        /// </summary>
        public void init(string sqlConnectString, string applicationRegistryKey)
        {
            //
            // keeping the calling parameters for the postbacks
            //
            this.ViewState["sqlConnectString"] = sqlConnectString;
            this.ViewState["applicationRegistryKey"] = applicationRegistryKey;

            // fill the combobox with modeltypes
            DataTable modelTypes = DBTools.getDataTable(sqlConnectString, "exec getCMModelTypes");
            // The blank first entry with value "0" means no model filter, and the click handler
            // skips the model update when it is selected.
            analogPhonesModelType.Items.Add(new ListItem("", "0"));
            for (int i = 0; i < modelTypes.Rows.Count; i++)
            {
                ListItem li = new ListItem();
                // Each row gives the model's "enum" column as the item value and its "name" column
                // as the shown text.
                li.Value = modelTypes.Rows[i]["enum"].ToString();
                li.Text = modelTypes.Rows[i]["name"].ToString();
                analogPhonesModelType.Items.Add(li);
            }
                        
            // With no saved value, or no registry key at all, the pattern box starts empty.
            analogPhoneNamePattern.Text = readStringFromRegLM(applicationRegistryKey,
                                                              "Analog Phones Name", 
                                                              "");
            // A stored value that is no longer among the loaded models selects none, so the
            // empty "0" entry (no model filter) shows.
            analogPhonesModelType.SelectedIndex = analogPhonesModelType.Items.IndexOf(
                analogPhonesModelType.Items.FindByValue(readStringFromRegLM(applicationRegistryKey,
                                                              "Analog Phones Model Type", 
                                                              "0")));
        }

        protected void applyAnalogPhoneFilterButton_Click(object sender, System.EventArgs args)
        {
            // init sets both values together, so if either is missing, init never ran for this
            // view state.
            if (this.ViewState["sqlConnectString"] == null || this.ViewState["applicationRegistryKey"] == null)
                throw new Exception("Please call init() for AnalogPhonesSelector.ascx");

            sqlConnectString = this.ViewState["sqlConnectString"].ToString();
            applicationRegistryKey = this.ViewState["applicationRegistryKey"].ToString();

            //
            // reset all analog phone types (in case some of them were removed back from analog back to routable)
            //
            DBTools.executeNonQuery(sqlConnectString,
                                    "update Device set xmlEnabled=1, phoneType=dbo.getPhoneType(name) " +
                                    "where phoneType='Analog Phone'");

            //
            // Analog Phone by Model Type
            //
            if (analogPhonesModelType.SelectedValue != "0")
            {
                // This runs after the reset above, so a model that is no longer chosen does not
                // stay marked; devices whose tkModel equals the selected enum get xmlEnabled 0 and
                // type 'Analog Phone'.
                DBTools.executeNonQuery(sqlConnectString,
                                        "update Device set xmlEnabled=0, phoneType='Analog Phone' " +
                                        "where tkModel=@modelType",
                                        new SqlParameter("@modelType", analogPhonesModelType.SelectedValue));
            }

            //
            // Analog Phone By Name
            //
            if (analogPhoneNamePattern.Text.Trim() != "")
            {
                // Builds one OR clause with a numbered parameter for each comma-separated pattern:
                // "AN%, VG%" gives " where  name like @name0 or  name like @name1" with the values
                // "AN%" and "VG%". This update adds to the model update, so a device that matches
                // either filter ends up analog.
                string filter = " where ";
                string[] filters = analogPhoneNamePattern.Text.Split(",".ToCharArray());
                List<SqlParameter> parameters = new List<SqlParameter>();
                for (int i = 0; i < filters.Length; i++)
                {
                    if (i > 0)
                        filter += " or ";
                    filter += " name like @name" + i;
                    // Each pattern is trimmed, so spaces around commas don't count; an empty
                    // piece, as in "AN%,", gives the pattern "", which matches only an empty name.
                    parameters.Add(new SqlParameter("@name" + i, filters[i].Trim()));
                }
                DBTools.executeNonQuery(sqlConnectString,
                                        "update Device set xmlEnabled=0, phoneType='Analog Phone' " + filter,
                                        parameters.ToArray());
            }

            //
            // save settings in the registry
            //
            writeStringInRegLM(applicationRegistryKey,
                               "Analog Phones Name", 
                               analogPhoneNamePattern.Text.Trim());

            // The filters are saved after the updates, so if an update throws, the registry keeps
            // the previous filters; the model is saved as its enum value, or "0" when none is
            // chosen.
            writeStringInRegLM(applicationRegistryKey,
                               "Analog Phones Model Type", 
                               analogPhonesModelType.SelectedValue);
        }

        /// <summary>
        /// Opens or creates the subkey under HKEY_LOCAL_MACHINE, so the first save also creates the
        /// key.
        /// </summary>
        private static void writeStringInRegLM(string keyname, string name, string val)
        {
            RegistryKey rkey = Registry.LocalMachine.CreateSubKey(keyname);
            rkey.SetValue(name, val);
            rkey.Close();
        }

        /// <summary>
        /// Returns defaultValue when the key is missing or the value name is absent; otherwise it
        /// returns the stored value as text.
        /// </summary>
        private static string readStringFromRegLM(string keyname, string name, string defaultValue)
        {
            RegistryKey rkey = Registry.LocalMachine.OpenSubKey(keyname);
            if (rkey == null)
                return defaultValue;
            object readValue;
            readValue = rkey.GetValue(name, defaultValue);
            rkey.Close();
            return readValue.ToString();
        }

        #region Web Form Designer generated code
        override protected void OnInit(EventArgs e)
        {
            //
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            //
            InitializeComponent();
            // the connection string kept in view state is encrypted, not shown to the browser
            Page.RegisterRequiresViewStateEncryption();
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
