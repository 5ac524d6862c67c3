/*
 * Code-behind for a page that lists phone lines in a drop-down and edits four text fields
 * (location, manager, medical info, miscellaneous) stored on the matching Device row. The first
 * load checks the license and fills the list with every line, and the filter button refills it by
 * extension prefix. Each refill loads the first entry's fields into the text boxes. Save writes
 * the boxes back for the selected line, keyed by a Guid carried in each item's value. Errors and
 * hints go to the shared errorMessage label and warning image.
 */
using System;
using System.Data;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Shared.DB;
using System.Data.SqlClient;

namespace CallAlert
{
    public partial class Phones : System.Web.UI.Page
    {
        #region Page

        /// <summary>
        /// Hides the base Master with a typed view of the Call_Alert master page.
        /// </summary>
        public new Call_Alert Master
        {
            get { return ((Call_Alert)base.Master); }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // Reset on every request, postbacks included, so a message shows only for the request
            // that set it.
            errorMessage.Text = "";
            warningImg.Visible = false;
            Login.loginIfNotLogged();
            try
            {
                if(!IsPostBack)
                {
                    try
                    {
                        // License problems are shown but not rethrown, so the phone list below is
                        // still filled.
                        Utils.checkApplicationLicense(true);
                    }
                    catch (ActivationRequiredException ex)
                    {
                        errorMessage.Text = ex.Message;
                        warningImg.Visible = true;
                    }
                    catch (MaintenanceExpiredException ex)
                    {
                        errorMessage.Text = ex.Message;
                        warningImg.Visible = true;
                    }
                    catch (Exception ex)
                    {
                        errorMessage.Text = ex.Message;
                        warningImg.Visible = true;
                    }
                    // "%" alone is the pattern with no extension text, so every line is listed.
                    fillPhoneList("%", 0);
                }
            }
            catch (Exception ex)
            {
                errorMessage.Text = ex.Message;
                warningImg.Visible = true;
                Configuration.logger.LogError(ex.ToString());
            }
        }


        #endregion

        #region Filters

        protected void applyFilterClick(object sender, EventArgs e)
        {
            // The trailing "%" turns the typed text into a prefix pattern; an empty box gives "%",
            // the same as the first load.
            fillPhoneList(extensionFilter.Text+"%", 0);
        }


        #endregion

        #region phone

        protected void savePhoneInfoButtonClick(object sender, EventArgs e)
        {
            // Writes the current text box values, so blank boxes overwrite the stored fields with
            // empty strings.
            DBTools.executeNonQuery(Configuration.sqlConnectionString,
                                    " update Device set location = @location, manager = @manager, medicalInfo = @medicalInfo, miscellaneous = @miscellaneous " +
                                    " where pkid = @pkid ",
                                    new SqlParameter("@pkid", getSelectedPhoneID()),
                                    new SqlParameter("@location", txtLocation.Text),
                                    new SqlParameter("@manager", txtManager.Text),
                                    new SqlParameter("@medicalInfo", txtMedicalInfo.Text),
                                    new SqlParameter("@miscellaneous", txtMiscellaneous.Text)
                                    );

        }

        protected void clearPhoneInfoButtonClick(object sender, EventArgs e)
        {
            // Only the page fields are blanked; the database row is unchanged until Save runs.
            txtLocation.Text = "";
            txtManager.Text = "";
            txtMedicalInfo.Text = "";
            txtMiscellaneous.Text = "";
            errorMessage.Text= "Please click the \"Save Phone Info\" button after clearing and/or re-entering data.";
            warningImg.Visible = true;

        }



        protected void cmbPhone_SelectedIndexChanged(object sender, EventArgs e)
        {
            loadPhone();
        }

        protected void fillPhoneList(string extensionFilter, int defaultPhoneID)
        {
            DataTable dtList = Utils.getPhoneLineList(extensionFilter);
            // Rows past the cap are not added; with a cap of 50, rows 0 to 49 are added and the
            // loop stops at i = 49.
            cmbPhone.Items.Clear();
            for (int i = 0; i < dtList.Rows.Count; i++)
            {
                ListItem li = new ListItem();
                // The ";" marks the end of the pkid, which getSelectedPhoneID cuts at.
                li.Value = dtList.Rows[i]["pkid"].ToString() + ";";
                li.Text = dtList.Rows[i]["lineNumber"].ToString() + " - " + dtList.Rows[i]["name"].ToString();
                cmbPhone.Items.Add(li);
                if (i >= Configuration.maxListItems -1)
                {
                    cmbPhoneFeedback.Text = string.Format("List is limited to {0} entries, filter to expose unlisted numbers.",Configuration.maxListItems);
                    break;
                }
                else
                    if (i == dtList.Rows.Count - 1)
                    {
                        // Cleared only when the whole result fits; with no rows the loop never
                        // runs and the old feedback text stays.
                        cmbPhoneFeedback.Text = "";
                    }
            }
            // Loads the fields for whatever entry is selected after the refill (the first one when
            // there are items); with an empty list nothing is loaded.
            this.cmbPhone_SelectedIndexChanged(null, null);

        }

        private Guid getSelectedPhoneID()
        {

            string value = cmbPhone.Items[cmbPhone.SelectedIndex].Value;
            // Takes the text before the first ";", so an item value of pkid + ";" gives back the
            // pkid.
            return new Guid(value.Substring(0, value.IndexOf(";")));
        }

        protected void loadPhone()
        {
            // SelectedIndex is -1 when the list is empty, so the text boxes then keep their
            // earlier values.
            if (cmbPhone.SelectedIndex >= 0)
            {
                DataTable dt = Utils.getPhoneById(getSelectedPhoneID());
                if (dt.Rows.Count == 1)
                {
                    // Appending "" turns a database null into an empty string instead of failing.
                    txtLocation.Text = dt.Rows[0]["location"] + "";
                    txtManager.Text = dt.Rows[0]["manager"] + "";
                    txtMedicalInfo.Text = dt.Rows[0]["medicalInfo"] + "";
                    txtMiscellaneous.Text = dt.Rows[0]["miscellaneous"] + "";
                }
                else
                {
                    // Any row count other than one clears the boxes instead of showing partial
                    // data.
                    txtLocation.Text = "";
                    txtManager.Text = "";
                    txtMedicalInfo.Text = "";
                    txtMiscellaneous.Text = "";                    
                }


            }
        }

        #endregion

        #region Web Form Designer generated code
        override protected void OnInit(EventArgs e)
        {
            //
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            //
            InitializeComponent();
            // InitializeComponent runs before the base OnInit.
            base.OnInit(e);
        }

        /// <summary>
        ///		Required method for Designer support - do not modify
        ///		the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {

        }
        #endregion


    }

}
