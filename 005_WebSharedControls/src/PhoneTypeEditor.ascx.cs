/*
 * Edits which phone models belong to a named phone type. The chosen model enums are kept as a
 * comma-separated string under the registry key, with the phone type as the value name, and are
 * applied to the database through a stored procedure. init stores the connection string, registry
 * key and phone type in view state and loads every model into a ListSelector, with the saved
 * models in its right list. On apply, the right list's values are saved, then applied, and
 * applyButtonClick is raised. The static methods work without a control instance, so other code
 * can read or apply a type's saved models.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using Shared;
using Shared.DB;

namespace WebShared.Controls
{
    public delegate void ButonClick();

    public enum PhoneListSelectorItemType {Phone = 0, Line = 1, PhoneAndLine = 2};

    public class PhoneTypeEditor : System.Web.UI.UserControl
    {
        protected System.Web.UI.WebControls.TextBox phoneNamePattern;
 
        protected WebShared.Controls.ListSelector phoneModelsSelector;
        
        protected System.Web.UI.WebControls.Button apply;
        protected System.Web.UI.WebControls.Label error;

        public event ButonClick applyButtonClick;

        private void Page_Load(object sender, System.EventArgs e)
        {
            // initialization should come from outside
        }

        /// <summary>
        /// All three view-state properties throw if read before init has set them, either on this
        /// request or on an earlier one whose view state came back.
        /// </summary>
        private string sqlConnectString_
        {
            get
            {
                if (this.ViewState["sqlConnectString_"] != null)
                    return this.ViewState["sqlConnectString_"].ToString();

                throw new Exception("Please call init() for PhoneTypeEditor");
            }

            set
            {
                this.ViewState["sqlConnectString_"] = value;
            }
        }

        private string applicationRegistryKey_
        {
            get
            {
                if (this.ViewState["applicationRegistryKey_"] != null)
                    return this.ViewState["applicationRegistryKey_"].ToString();

                throw new Exception("Please call init() for PhoneTypeEditor");
            }

            set
            {
                this.ViewState["applicationRegistryKey_"] = value;
            }
        }

        private string phoneType_
        {
            get
            {
                if (this.ViewState["phoneType_"] != null)
                    return this.ViewState["phoneType_"].ToString();

                throw new Exception("Please call init() for PhoneTypeEditor");
            }

            set
            {
                this.ViewState["phoneType_"] = value;
            }
        }

        public void init(string sqlConnectString, string applicationRegistryKey, string phoneType)
        {
            sqlConnectString_ = sqlConnectString;
            applicationRegistryKey_ = applicationRegistryKey;
            phoneType_ = phoneType;
            
            this.loadPhoneModels();
        }

        /// <summary>
        /// Any exception while reading the registry or the database is shown in the error label
        /// instead of being thrown.
        /// </summary>
        private void loadPhoneModels()
        {
            try
            {
                string modelList = readModels(applicationRegistryKey_, phoneType_);
                // Commas at both ends force a whole-entry match: a saved "3,17" becomes ",3,17,",
                // so model 17 is found through ",17,", while model 1 is not matched because ",1,"
                // does not occur.
                modelList = "," + modelList + ",";
                
                // Every model starts with isSelected 0 and is sorted by name; load then puts rows
                // with isSelected 0 in the left list and rows with 1 in the right list.
                DataTable allModels = DBTools.getDataTable(sqlConnectString_, "select *, 0 as isSelected from TypeModel order by name");
                for (int i = 0; i < allModels.Rows.Count; i++)
                {
                    if (modelList.IndexOf("," + allModels.Rows[i]["enum"].ToString() + ",") != -1)
                    {
                        //
                        // mark this phone model as selected
                        //
                        allModels.Rows[i]["isSelected"] = 1;
                    }
                }
                // "{enum}" and "{name}" are column placeholders that fill each item's value and
                // text.
                phoneModelsSelector.load(allModels.DefaultView, "{enum}", "{name}");
            }
            catch (Exception e)
            {
                error.Text = e.Message;
            }
        }

        /// <summary>
        /// Keeps the models of the right list as the phone type and applies it to the database.
        /// </summary>
        protected void apply_Click(object sender, EventArgs e)
        {
            // Every item in the right list is taken, in list order, whether or not it is selected.
            string[] modelIds = new string[phoneModelsSelector.lbRight.Items.Count];
            for (int i = 0; i < modelIds.Length; i++)
                modelIds[i] = phoneModelsSelector.lbRight.Items[i].Value;
            writeModels(applicationRegistryKey_, phoneType_, modelIds);
            // The write must come first because applyPhoneType reads the model list back from the
            // registry.
            applyPhoneType(sqlConnectString_, applicationRegistryKey_, phoneType_);

            if (applyButtonClick != null)
                applyButtonClick();
        }

        public static void applyPhoneType(string sqlConnectString, string applicationRegistryKey, string phoneType)
        {
            string models = readModels(applicationRegistryKey, phoneType);

            // With no saved models, the stored procedure is not called, so emptying the right list
            // leaves the database as it was.
            if (models != "")
            {
                DBTools.executeNonQuery(sqlConnectString, 
                                        "execute setPhoneTypeByModel @phoneType, @models", 
                                        new SqlParameter ("@phoneType", phoneType),
                                        new SqlParameter ("@models", models));
            }
        }

        /// <summary>
        /// For example, the ids "3" and "17" are stored as "3,17", and an empty array stores "".
        /// </summary>
        public static void writeModels(string applicationRegistryKey, string phoneType, string[] modelIds)
        {
            Registry.write(applicationRegistryKey,
                           phoneType,
                           String.Join(",", modelIds));
        }
        
        public static string readModels(string applicationRegistryKey, string phoneType)
        {
            return Registry.read(applicationRegistryKey,
                                 phoneType,
                                 "");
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
