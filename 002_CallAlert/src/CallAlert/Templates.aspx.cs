/*
 * Manages .inc template files in the Template folder under Configuration.path, and keeps the
 * template columns of the Actions table in step with them. bindOnce fills the sorted name list and
 * returns the count, which each caller uses to choose a mode. Edit mode loads the selected file
 * into the name and content boxes through bindControls; add mode takes a new name. Save, add, copy
 * and delete write or remove files, then rebind the list from the folder and reselect. Every file
 * name passes through getTemplatePath, which refuses names that resolve outside that folder.
 */
namespace CallAlert
{
    using System;
    using System.Configuration;
    using System.IO;
    using System.Linq;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using System.Linq.Expressions;
    using System.Data.SqlClient;
    using System.Security.Cryptography;
    using Shared.DB;
    using Shared;
    using System.Collections.Generic;
    using Shared.IO;
    using Shared.Web;
    using System.Text.RegularExpressions;
    using System.Drawing;

    public class Templates : System.Web.UI.Page
    {
        protected System.Web.UI.UpdatePanel UpdatePanel1;
        protected ComponentArt.Web.UI.TabStrip Tabs;
        protected System.Web.UI.WebControls.Label templateListLabel;
        protected System.Web.UI.WebControls.DropDownList phoneTemplates;
        protected AjaxControlToolkit.ListSearchExtender LSE1;
        protected ComponentArt.Web.UI.MultiPage TemplatesTabStrip;
        protected ComponentArt.Web.UI.PageView TemplatesGeneral;
        protected System.Web.UI.WebControls.Label templateNameLabel;
        protected System.Web.UI.WebControls.TextBox templateName;
        protected System.Web.UI.WebControls.Label TemplateTextLabel;
        protected System.Web.UI.WebControls.TextBox content;
        protected System.Web.UI.HtmlControls.HtmlAnchor insertIntoTemplateButton;
        protected System.Web.UI.HtmlControls.HtmlImage insertIntoTemplate;
        protected System.Web.UI.HtmlControls.HtmlAnchor newTemplateButton;
        protected System.Web.UI.HtmlControls.HtmlImage newTemplate;
        protected System.Web.UI.HtmlControls.HtmlAnchor copyTemplateButton;
        protected System.Web.UI.HtmlControls.HtmlImage copyTemplate;
        protected System.Web.UI.HtmlControls.HtmlAnchor saveTemplateButton;
        protected System.Web.UI.HtmlControls.HtmlImage saveTemplate;
        protected System.Web.UI.HtmlControls.HtmlAnchor deleteTemplateButton;
        protected System.Web.UI.HtmlControls.HtmlImage deleteTemplate;
        protected System.Web.UI.HtmlControls.HtmlAnchor addTemplateButton;
        protected System.Web.UI.HtmlControls.HtmlImage addTemplate;
        protected System.Web.UI.HtmlControls.HtmlAnchor cancelAddButton;
        protected System.Web.UI.HtmlControls.HtmlImage cancelAdd;
        protected System.Web.UI.WebControls.Image warningImg;
        protected System.Web.UI.WebControls.Label errorMessage;
        protected ComponentArt.Web.UI.Dialog Dialog1;
        protected System.Web.UI.WebControls.Image Image1;
        protected System.Web.UI.HtmlControls.HtmlAnchor deleteConfirmationAnchor;
        protected AjaxControlToolkit.UpdatePanelAnimationExtender upae;

        /// <summary>
        /// On first load the license check only shows its message, so binding goes ahead either
        /// way. After a bind with items, the list's first entry is the selection, and bindControls
        /// loads it.
        /// </summary>
        protected void Page_Load(object sender, System.EventArgs e)
        {
            Login.loginIfNotLogged();

            errorMessage.Text = "";
            warningImg.Visible = false;

            if (!this.IsPostBack)
            {
                try
                {
                    try
                    {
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
                    // Zero means the folder has no templates, so the page opens in add mode
                    // instead.
                    int filesExist = bindOnce();
                    if (filesExist > 0)
                    {
                        resetControls();
                        this.bindControls();
                        setMode(MODE.MODE_EDIT);
                    }
                    else
                    {
                        // The box is prefilled with the required extension. Submitting it
                        // unchanged is rejected, because a bare .inc is refused by the name
                        // checks.
                        this.templateName.Text = ".inc";
                        this.templateName.Focus();
                        warningImg.Visible = true;
                        errorMessage.Text = "Please add your first Template file.";
                        setMode(MODE.MODE_ADD);
                    }
                }
                catch (Exception ex)
                {
                    // Errors from listing or reading files are logged and shown, and the controls
                    // are left as they were.
                    Configuration.logger.LogError(ex);
                    errorMessage.Text = ex.Message;
                }
            }
        }

        /// <summary>
        /// Returns the number of template names found. When it is zero the list is not rebound, so
        /// it keeps whatever items it held before.
        /// </summary>
        protected int bindOnce()
        {
            String[] templatesArray = Utils.getTemplates();

            // Create a collection from the templatesArray:
            List<string> collection = new List<string>(templatesArray);

            // Sorted with the default string comparer so the list shows names alphabetically.
            collection.Sort(); 

            if (templatesArray.Length > 0)
            {
                phoneTemplates.DataSource = collection;
                phoneTemplates.DataBind();
            }
            return templatesArray.Length;
        }

        /// <summary>
        /// Copies the selected name into the editor and reads that file's text from disk, replacing
        /// anything typed there.
        /// </summary>
        protected void bindControls()
        {
            this.templateName.Text = this.phoneTemplates.SelectedValue;
            this.content.Text = getTemplateFile(this.phoneTemplates.SelectedValue);
        }

        private enum MODE { MODE_EDIT, MODE_ADD };

        /// <summary>
        /// Edit mode shows the list with save, delete, new and copy. Add mode hides them and shows
        /// only add and cancel, and the label says which name is being entered.
        /// </summary>
        private void setMode(MODE newMode)
        {
            this.saveTemplateButton.Visible = (newMode == MODE.MODE_EDIT);
            this.deleteTemplateButton.Visible = (newMode == MODE.MODE_EDIT);
            this.newTemplateButton.Visible = (newMode == MODE.MODE_EDIT);
            this.copyTemplateButton.Visible = (newMode == MODE.MODE_EDIT);
            this.templateListLabel.Visible = (newMode == MODE.MODE_EDIT);
            this.phoneTemplates.Visible= (newMode == MODE.MODE_EDIT);
            if (newMode == MODE.MODE_EDIT)
            {
                this.templateNameLabel.Text = "Template Name: ";
            }

                this.addTemplateButton.Visible = (newMode == MODE.MODE_ADD);
                this.cancelAddButton.Visible = (newMode == MODE.MODE_ADD);
                if (newMode == MODE.MODE_ADD)
                {
                    this.templateNameLabel.Text = "New Template Name: ";
                }

        }



        /// <summary>
        /// Changing the selection reloads both boxes from the newly selected file, so unsaved edits
        /// to the previous one are dropped.
        /// </summary>
        protected void phoneTemplatesChanged(Object sender, EventArgs e)
        {
            try
            {
                resetControls();
                this.bindControls();
            }
            catch (Exception ex)
            {
                Configuration.logger.LogError(ex);
                errorMessage.Text = ex.Message;
            }
        }

        private void resetControls()
        {
            this.templateName.Text = "";
            this.content.Text = "";
        }

        /// <summary>
        /// Only prepares the boxes and switches to add mode; no file is written until
        /// addTemplateButtonClick.
        /// </summary>
        protected void newTemplateButtonClick(Object sender, EventArgs e)
        {
            try
            {
                resetControls();
                this.templateName.Text = ".inc";
                this.templateName.Focus();
                setMode(MODE.MODE_ADD);
            }
            catch (Exception ex)
            {
                Configuration.logger.LogError(ex);
                errorMessage.Text = ex.Message;
            }
        }

        protected void saveTemplateButtonClick(Object sender, EventArgs e)
        {
            try
            {
                // Accepts up to thirty letters, digits, dots or spaces followed by .inc, so 'Alert
                // 2.inc' passes and 'a/b.inc' or 'alert.txt' fail. The extra equality test rejects
                // a bare '.inc', which the pattern alone would allow.
                Regex rgx = new Regex(@"^[0-9a-zA-Z\.\ ]{0,30}\.inc$");
                if (!rgx.IsMatch(templateName.Text) || templateName.Text == ".inc")
                {
                    warningImg.Visible = true;
                    errorMessage.Text = "Invalid template name. Template names cannot have special characters and must have the extension .inc";
                }
                else if (!templateName.Text.Equals(phoneTemplates.SelectedValue, StringComparison.OrdinalIgnoreCase) && templateExists(templateName.Text))
                {
                    // A rename never overwrites another template.
                    warningImg.Visible = true;
                    errorMessage.Text = "A file aleady exists with that name. Please enter a different filename.";
                }
                else {
                    // Reached for a valid name that is either unused or the selected one compared
                    // ignoring case. For example, 'alert.inc' may be saved as 'Alert.inc'.
                    warningImg.Visible = true;
                    errorMessage.Text = "Please restart the service after modifying a Template.";
                    // The old file is removed before the new one is written, so saving under the
                    // same name replaces its text. The Actions rows are renamed in between so they
                    // follow the new name.
                    deleteTemplateFile(phoneTemplates.SelectedValue);
                    renameTemplateInDb(phoneTemplates.SelectedValue, templateName.Text);
                    createTemplateFile(templateName.Text, content.Text);

                    // The list is rebuilt from disk and the saved name reselected before the boxes
                    // are reloaded from the written file.
                    int filesExist = bindOnce();
                    if (filesExist > 0)
                    {
                        Shared.Web.UI.safeSetSelectedValue(phoneTemplates, templateName.Text, true);
                        this.bindControls();
                    }

                } // if (!rgx.IsMatch(templateName.Text) || templateName.Text == ".inc")
            }
            catch (Exception ex)
            {
                Configuration.logger.LogError(ex);
                errorMessage.Text = ex.Message;
            }
        }

        protected void copyTemplateButtonClick(Object sender, EventArgs e)
        {
            try
            {
                // The copy takes its name and text from the editor boxes, not from disk, so
                // unsaved edits are carried into the copy. An existing copy is never overwritten.
                if (templateExists("Copy of " + templateName.Text))
                {
                    warningImg.Visible = true;
                    errorMessage.Text = "A file aleady exists with that name. Please enter a different filename.";
                    return;
                }
                // For 'Alert.inc' the copy is 'Copy of Alert.inc'. This name skips the pattern
                // check used by save and add, but getTemplatePath still confines it to the folder.
                createTemplateFile("Copy of " + templateName.Text, content.Text);
                int filesExist = bindOnce();
                if (filesExist > 0)
                {
                    // The page stays in edit mode with the copy selected and shown.
                    Shared.Web.UI.safeSetSelectedValue(phoneTemplates, "Copy of " + templateName.Text, true);
                    this.bindControls();
                }


            }
            catch (Exception ex)
            {
                Configuration.logger.LogError(ex);
                errorMessage.Text = ex.Message;
            }
        }

        protected void addTemplateButtonClick(Object sender, EventArgs e)
        {
            try
            {
                // Same name rule as saveTemplateButtonClick.
                Regex rgx = new Regex(@"^[0-9a-zA-Z\.\ ]{0,30}\.inc$");
                if (!rgx.IsMatch(templateName.Text) || templateName.Text == ".inc")
                {
                    warningImg.Visible = true;
                    errorMessage.Text = "Invalid template name. Template names cannot have special characters and must have the extension .inc";
                }
                else
                {
                    // Check that the filename does not exist
                    String[] templatesArray = Utils.getTemplates();

                    // Both sides are lowered so that "Alert.inc" and "alert.inc" count as the same
                    // file name, and the names are sorted for the binary search.
                    for (int i = 0; i < templatesArray.Length; i++)
                    {
                        templatesArray[i] = templatesArray[i].ToLower();
                    }
                    Array.Sort(templatesArray);

                    // A match here resets the name box and keeps add mode, while the content box
                    // keeps its text.
                    if (FindValueFromArray(templatesArray, templateName.Text.ToLower()))
                    {
                        warningImg.Visible = true;
                        errorMessage.Text = "A file aleady exists with that name. Please enter a different filename.";
                        templateName.Text = ".inc";
                        templateName.Focus();
                    }
                    else
                    {
                        warningImg.Visible = true;
                        errorMessage.Text = "Please restart the service after adding new a Template.";
                        // After writing, the new file is selected and reloaded from disk, and the
                        // page returns to edit mode.
                        createTemplateFile(templateName.Text, content.Text);
                        int filesExist = bindOnce();
                        if (filesExist > 0)
                        {
                            Shared.Web.UI.safeSetSelectedValue(phoneTemplates, templateName.Text, true);
                            this.bindControls();
                            setMode(MODE.MODE_EDIT);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Configuration.logger.LogError(ex);
                errorMessage.Text = ex.Message;
            }
        }

        /// <summary>
        /// Leaves add mode only when templates exist; with none, the page stays in add mode and
        /// shows the prompt again.
        /// </summary>
        protected void cancelAddButtonClick(Object sender, EventArgs e)
        {
            try
            {
                int filesExist = bindOnce();
                if (filesExist > 0)
                {
                    // bindControls reloads the selection from disk, discarding what was typed for
                    // the new template.
                    this.bindControls();
                    setMode(MODE.MODE_EDIT);
                }
                else
                {
                    warningImg.Visible = true;
                    errorMessage.Text = "Please add your first Template file.";
                }
            }
            catch (Exception ex)
            {
                Configuration.logger.LogError(ex);
                errorMessage.Text = ex.Message;
            }

        }

        protected void deleteTemplateButtonClick(Object sender, EventArgs e)
        {
            try
            {
                // Counts only active Actions rows that name the selected template in any of the
                // four template columns, so inactive rows do not block the delete.
                int numberOfRefrences = DBTools.executeScalar(Configuration.sqlConnectionString, @"select count(*) from Actions where isActive = 1 and (mailTemplatePath=@oldName or sourcePhoneTemplatePath=@oldName or targetPhoneTemplatePath=@oldName or phoneTemplatePath=@oldName) ", new SqlParameter("@oldName", this.phoneTemplates.SelectedValue));
                if (numberOfRefrences > 0)
                {
                    warningImg.Visible = true;
                    errorMessage.Text = "This template is used in at least one Action and cannot be deleted.";
                }
                else
                {
                    // With the file gone the list is rebound. When none remain, the page falls
                    // into add mode as on a first visit.
                    deleteTemplateFile(phoneTemplates.SelectedValue);
                    int filesExist = bindOnce();
                    if (filesExist > 0)
                    {
                        resetControls();
                        this.bindControls();
                    }
                    else
                    {
                        resetControls();
                        this.templateName.Text = ".inc";
                        this.templateName.Focus();
                        warningImg.Visible = true;
                        errorMessage.Text = "Please add your first Template file.";
                        setMode(MODE.MODE_ADD);
                    }
                }
            }
            catch (Exception ex)
            {
                Configuration.logger.LogError(ex);
                errorMessage.Text = ex.Message;
            }
        }

        /// <summary>
        /// Issues one UPDATE per template column, each replacing oldName with newName in every
        /// Actions row that holds it, active or not. Renaming 'A.inc' to 'B.inc' thus moves all
        /// four kinds of reference together, and an oldName equal to newName changes nothing.
        /// </summary>
        public void renameTemplateInDb(String oldName, String newName)
        {
            String[] templateColumns = {
                        "mailTemplatePath"
                        ,"sourcePhoneTemplatePath"
                        ,"targetPhoneTemplatePath"
                        ,"phoneTemplatePath"};

            for (int i = 0; i < templateColumns.Length; i++)
            {
                // The column name is formatted into the SQL text because parameters can carry only
                // values. It comes solely from the fixed array above, while both names are passed
                // as parameters.
                String sql = String.Format(" update Actions set {0} = @newName where {0} = @oldName ", templateColumns[i]);
                DBTools.executeNonQuery(Configuration.sqlConnectionString, sql,
                    new SqlParameter("@oldName", oldName),
                    new SqlParameter("@newName", newName));
            }
        }

        /// <summary>
        /// File.Delete does not throw when the file is absent, so saving a template whose old file
        /// is missing still goes on.
        /// </summary>
        private void deleteTemplateFile(String file)
        {
            String fullPath = getTemplatePath(file);
            File.Delete(fullPath);
        }

        private void createTemplateFile(String file, string text)
        {
            String fullPath = getTemplatePath(file);
            FileUtils.writeFile(fullPath, text);
        }

        private string getTemplateFile(String file)
        {
            String fullPath = getTemplatePath(file);
            return (FileUtils.readFile(fullPath));
        }

        /// <summary>
        /// Resolves a name to a full path in the Template folder and rejects any that lands outside
        /// it. GetFullPath folds '..' parts, so '..\web.config' resolves beside the folder, fails
        /// the prefix test and raises ArgumentException, which each handler logs and shows.
        /// </summary>
        private static String getTemplatePath(String file)
        {
            String baseDir = Path.GetFullPath(Path.Combine(Configuration.path, "Template"));
            String fullPath = Path.GetFullPath(Path.Combine(baseDir, file));
            // The prefix ends in a separator so a sibling folder whose name starts with
            // 'Template', such as 'Templates', does not pass.
            String prefix = baseDir.EndsWith(Path.DirectorySeparatorChar.ToString()) ? baseDir : baseDir + Path.DirectorySeparatorChar;
            // Case is ignored in the comparison, as Windows file names are case-insensitive.
            if (!fullPath.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
            {
                throw new ArgumentException("Invalid template name.");
            }
            return fullPath;
        }

        /// <summary>
        /// True when a template file has this name, in any case.
        /// </summary>
        private static bool templateExists(String name)
        {
            // Reads the folder listing afresh on each call, so files added since the last bind are
            // seen.
            return Array.Exists(Utils.getTemplates(), t => t.Equals(name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Values must be sorted (Array.Sort) for Array.BinarySearch.
        /// </summary>
        protected Boolean FindValueFromArray(Object[] Values, Object valueToSearch)
        {
            // Array.BinarySearch returns a negative value when the item is missing, including -1
            // for an empty array, so only an index of zero or more counts as found.
            Boolean blFound = false;
            //Using Array.BinarySearch to find the value
            int intIndex = Array.BinarySearch(Values, valueToSearch);

            //if Array.BinarySearch returns an int greater than -1, 
            //then value has been found in the Array.
            if (intIndex >= 0)
                blFound = true;
            return blFound;
        }

        protected override void OnInit(EventArgs e)
        {
            // InitializeComponent runs before base.OnInit raises the Init event.
            InitializeComponent();
            base.OnInit(e);
        }

        private void InitializeComponent()
        {

        }

        /// <summary>
        /// Throws InvalidCastException if the page's master is not a Call_Alert.
        /// </summary>
        public Call_Alert Master { get { return ((Call_Alert)base.Master); } }
        #region Web Form Designer generated code

        #endregion


    }

}
