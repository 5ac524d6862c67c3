/*
 * Lets a user pick, create, edit and delete call triggers through a drop-down list and an edit
 * panel. The selected trigger id lives in the session under "trigger_id", with 0 meaning none or a
 * new trigger, and each step reads or writes it. The first load restores it into the list,
 * triggersList_Changed derives it from the list and loads the fields, save inserts or updates from
 * the fields, and delete removes the trigger's actions and then the trigger. When the id changes
 * through the list or an insert, currentTriggerChangedEvent hands it to subscribers.
 */
using System;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;

namespace CallAlert.Modules.TriggerWizard
{  
    public class TriggerStep : System.Web.UI.UserControl
    {
        protected Label errorMessage;
        protected Label warning;
        protected Label selectTriggerLabel;
        protected DropDownList triggersList;
        protected Panel editPanel;
        protected TextBox triggerName;
        protected TextBox sourcePhoneNumber;
        protected TextBox targetPhoneNumber;
        protected Button saveTriggerButton;
        protected Button delete;
        protected TextBox startTime;
        protected TextBox stopTime;
        protected DropDownList userStatus;

        /// <summary>
        /// Static, but backed by the current HTTP session, so each user session keeps its own
        /// value; returns 0 when nothing is stored.
        /// </summary>
        public static int trigger_id
        {
            get
            {
                if (HttpContext.Current.Session["trigger_id"] != null)
                    return (int)HttpContext.Current.Session["trigger_id"];
                return 0;
            }
            set
            {
                HttpContext.Current.Session["trigger_id"] = value;
            }
        }

        /// <summary>
        /// Values of the two placeholder list items; they are not numeric, which keeps int.Parse
        /// away from them in the handlers.
        /// </summary>
        protected  const string ITEM_SELECT = "SELECT";
        protected  const string ITEM_NEW = "NEW";


        /// <summary>
        /// Raised with the current trigger id after each list change (0 for either placeholder) and
        /// after a new trigger is inserted.
        /// </summary>
        public event currentTriggerChanged currentTriggerChangedEvent;


        protected void Page_Load(object sender, EventArgs e)
        {
            // The message and the warning are cleared on every request, so each shows only for the
            // request that set it.
            errorMessage.Text = "";
            warning.Visible = false; 
           
            if (!IsPostBack)
            {
                try
                {
                    // A failed license check only shows its message; the page still binds the
                    // list.
                    try
                    {
                        Utils.checkApplicationLicense(true);
                    }
                    catch (ActivationRequiredException ex)
                    {
                        errorMessage.Text = ex.Message;
                    }

                    bindOnce();

                    if (trigger_id != 0)
                    {
                        triggersList.SelectedValue = trigger_id.ToString();
                    }

                    // Runs the change handler by hand so the panel, fields and event follow the
                    // restored selection on first load, when no change event has fired.
                    triggersList_Changed(null, null);

                }
                catch (Exception ex)
                {
                    Configuration.logger.LogError(ex);
                    errorMessage.Text = ex.Message;
                }
            }
        }

        private void bindOnce()
        {

            // Binds all triggers with value trigger_id and text triggerName, then puts the two
            // placeholders above them. This runs again after each save and delete so the list
            // shows current names, and callers reselect afterwards.
            DataModel.TriggersDs.TriggersDataTable result = TriggersDb.getAll();
            triggersList.DataSource = result.DefaultView;

            triggersList.DataValueField = "trigger_id";
            triggersList.DataTextField = "triggerName";

            triggersList.DataSource = result.DefaultView;
            triggersList.DataBind();

            triggersList.Items.Insert(0, new ListItem("Select a trigger", ITEM_SELECT));
            triggersList.Items.Insert(1, new ListItem("New trigger", ITEM_NEW));
        }

        private void bindControls()
        {
            // Fills the edit fields from the row with the session trigger_id; it is called only
            // after that id has been set from the list.
            DataModel.TriggersDs.TriggersRow row = TriggersDb.getById(trigger_id);

            triggerName.Text = row.triggerName;
            sourcePhoneNumber.Text = row.triggerName;

            targetPhoneNumber.Text = row.targetPhoneNumber;
            sourcePhoneNumber.Text = row.sourcePhoneNumber;
        }

        protected void triggersList_Changed(Object sender, EventArgs args)
        {
            try
            {
                // Fields are cleared first so a placeholder selection never shows the previous
                // trigger's values.
                resetControls();

                if (triggersList.SelectedValue == ITEM_SELECT)
                {
                    editPanel.Visible = false;
                    trigger_id = 0;
                }
                else if (triggersList.SelectedValue == ITEM_NEW)
                {
                    editPanel.Visible = true;
                    trigger_id = 0;
                }
                else
                {
                    editPanel.Visible = true;
                    // For example a selected value of "42" sets the session id to 42 and loads
                    // that trigger into the fields.
                    trigger_id = int.Parse(triggersList.SelectedValue);
                    bindControls();
                }

                if (currentTriggerChangedEvent != null)
                {
                    currentTriggerChangedEvent(trigger_id);
                }
            }
            catch (Exception ex)
            {
                Configuration.logger.LogError(ex);
                errorMessage.Text = ex.Message;
            }
        }

        private void resetControls()
        {
            sourcePhoneNumber.Text = "";
            targetPhoneNumber.Text = "";  
            triggerName.Text = "";
        }

        public void save()
        {
            // With the placeholder selected nothing is being edited, so save does nothing and
            // shows no warning.
            if (triggersList.SelectedValue == ITEM_SELECT) 
            { 
                return; 
            }
            else if (triggersList.SelectedValue == ITEM_NEW)
            {
                if (triggerName.Text != "")
                {
                    
                    // getRow carries trigger_id 0 here, set when New trigger was chosen; insert
                    // returns the new id, which becomes the session id before the list is rebuilt
                    // and reselected.
                    trigger_id = TriggersDb.insert(getRow());
                    
                    if (currentTriggerChangedEvent != null)
                    {
                        currentTriggerChangedEvent(trigger_id);
                    }
                    bindOnce();
                    triggersList.SelectedValue = trigger_id.ToString();
                }
            }
            else
            {
                // The id must be set before getRow, which copies it into the row that update uses
                // to find the trigger.
                trigger_id = int.Parse(triggersList.SelectedValue);
                
                TriggersDb.update(getRow());
                
                bindOnce();
                triggersList.SelectedValue = trigger_id.ToString();
            }
            // Reached after both the new and the update branches; an empty name in the new branch
            // skips the insert but still reaches here.
            warning.Visible = true;
        }

        /// <summary>
        /// Builds a detached row from a fresh dataset, always marked active, from the session id
        /// and the text boxes looked up by control ID.
        /// </summary>
        protected DataModel.TriggersDs.TriggersRow getRow()
        {
            DataModel.TriggersDs.TriggersRow row;
            row = new DataModel.TriggersDs().Triggers.NewTriggersRow();
            row.trigger_id = trigger_id;
            row.isActive = true;
            row.triggerName = ((TextBox)this.FindControl("triggerName")).Text;
            row.sourcePhoneNumber = ((TextBox)this.FindControl("sourcePhoneNumber")).Text;       
            row.targetPhoneNumber = ((TextBox)this.FindControl("targetPhoneNumber")).Text;
            

            return row;
        }

        protected void delete_onClick(Object sender, EventArgs args)
        {
            try
            {
                // With no trigger selected (id 0) the click does nothing.
                if (trigger_id != 0)
                {
                    warning.Visible = true;
                    // The trigger's actions go first, then the trigger itself; the list is then
                    // rebuilt and the change handler reruns so the panel, session id and event
                    // follow the list's new selection.
                    TriggerActionsDb.removeActionsForTrigger(trigger_id);
                    TriggersDb.delete(trigger_id);
                    
                    bindOnce();
                    triggersList_Changed(null, null);
                }
            }
            catch (Exception ex)
            {
                Configuration.logger.LogError(ex);
                errorMessage.Text = ex.Message;
            }
        }

        /// <summary>
        /// Wraps save so a failure is logged and shown on the page.
        /// </summary>
        protected void saveTrigger_OnClick(object sender, EventArgs e)
        {
            try
            {
                save();
            }
            catch (Exception ex)
            {
                Configuration.logger.LogError(ex);
                errorMessage.Text = ex.Message;
            }
        }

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

        }
        
    }
}
