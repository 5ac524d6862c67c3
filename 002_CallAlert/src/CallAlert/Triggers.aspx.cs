/*
 * Serves a page for viewing, creating, copying, editing and deleting triggers (a name plus source
 * and target phone numbers) and the actions linked to each. On a first load it checks the license,
 * fills the trigger dropdown and then shows the selected trigger in edit mode, or switches to add
 * mode when there are none. The ViewState-backed trigger_id is the state every handler shares: it
 * is set before binding or saving, and -1 marks a new, unsaved trigger. Actions appear in two list
 * boxes, with available ones on the left and linked ones on the right. Saving replaces all of a
 * trigger's action links with the right list, and each write ends with a request to restart the
 * service.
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
using System.ServiceProcess;
using CallAlert.DataModel;

namespace CallAlert
{
    public class Triggers : System.Web.UI.Page
    {
        protected UpdatePanel UpdatePanel1;
        protected ComponentArt.Web.UI.TabStrip Tabs;
        protected Label triggersListLabel;
        protected DropDownList triggersList;
        protected AjaxControlToolkit.ListSearchExtender ListSearchExtender1;
        protected ComponentArt.Web.UI.MultiPage AlertsTabStrip;
        protected ComponentArt.Web.UI.PageView TriggersGeneral;
        protected Label triggerNameLabel;
        protected TextBox triggerName;
        protected RequiredFieldValidator RequiredFieldValidator1;
        protected AjaxControlToolkit.ValidatorCalloutExtender ValidatorCalloutExtender1;
        protected Label sourcePhoneNumberLabel;
        protected TextBox sourcePhoneNumber;
        protected Label targetPhoneNumberLabel;
        protected TextBox targetPhoneNumber;
        protected Label actionSelectionLabel;
        protected ListBox lbLeft;
        protected AjaxControlToolkit.ListSearchExtender LSE1;
        protected HtmlAnchor addItemButton;
        protected HtmlImage addItem;
        protected HtmlAnchor removeItemButton;
        protected HtmlImage removeItem;
        protected ListBox lbRight;
        protected AjaxControlToolkit.ListSearchExtender LSE2;
        protected HtmlAnchor newTriggerButton;
        protected HtmlImage newTrigger;
        protected HtmlAnchor copyTriggerButton;
        protected HtmlImage copyTrigger;
        protected HtmlAnchor saveTriggerButton;
        protected HtmlImage saveTrigger;
        protected HtmlAnchor deleteTriggerButton;
        protected HtmlImage deleteTrigger;
        protected HtmlAnchor addTriggerButton;
        protected HtmlImage addTrigger;
        protected HtmlAnchor cancelAddButton;
        protected HtmlImage cancelAdd;
        protected System.Web.UI.WebControls.Image warningImg;
        protected Label errorMessage;
        protected AjaxControlToolkit.UpdatePanelAnimationExtender upae;
        protected ComponentArt.Web.UI.Dialog Dialog1;
        protected System.Web.UI.WebControls.Image Image1;
        protected HtmlAnchor deleteConfirmationAnchor;

        /// <summary>
        /// Casts the master page, so this page must run under a Call_Alert master or the getter
        /// throws InvalidCastException.
        /// </summary>
        public new Call_Alert Master
        {
            get { return (Call_Alert) base.Master; }
        }

        /// <summary>
        /// Edit mode shows the save, delete, new and copy buttons and the trigger dropdown; add
        /// mode shows only the add and cancel buttons.
        /// </summary>
        private enum MODE
        {
            MODE_EDIT,
            MODE_ADD
        };

        /// <summary>
        /// Stored in ViewState so it survives postbacks. The getter unboxes the stored value, so it
        /// must be set before it is read. A value of -1 means a new trigger with no row yet.
        /// </summary>
        public int trigger_id
        {
            get { return (int) this.ViewState["trigger_id"]; }
            set { this.ViewState["trigger_id"] = value; }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // The message and warning icon are cleared on every request, so each handler's message
            // shows only for the postback that set it.
            errorMessage.Text = "";
            warningImg.Visible = false;

            Login.loginIfNotLogged();
            try
            {
                if (!IsPostBack)
                {
                    // License problems are shown to the user but do not stop the page from loading
                    // triggers.
                    try
                    {
                        Utils.checkApplicationLicense(true);
                    }
                    catch (ActivationRequiredException ae)
                    {
                        errorMessage.Text = ae.Message;
                        warningImg.Visible = true;
                    }
                    catch (MaintenanceExpiredException me)
                    {
                        errorMessage.Text = me.Message;
                        warningImg.Visible = true;
                    }
                    catch (Exception ex)
                    {
                        errorMessage.Text = ex.Message;
                        warningImg.Visible = true;
                    }

                    // After binding, a DropDownList with items has its first item selected, so
                    // SelectedValue gives the first trigger's id here.
                    if (bindOnce() > 0)
                    {
                        this.trigger_id = Int32.Parse(triggersList.SelectedValue);
                        bindControls();
                        setMode(MODE.MODE_EDIT);
                    }
                    else
                    {
                        errorMessage.Text = "No Triggers exist. Please create the first Trigger.";
                        warningImg.Visible = true;
                        // With no triggers, the page drops straight into add mode with empty
                        // fields and all actions available.
                        newTriggerButtonClick(null, null);
                    }
                }
            }
            catch (Exception ex)
            {
                errorMessage.Text = ex.Message;
                warningImg.Visible = true;
                Configuration.logger.LogError(ex.ToString());
            }
        }

        #region bind

        /// <summary>
        /// Rebinds the dropdown from every trigger row and returns the row count, which callers use
        /// to choose edit or add mode. Rebinding resets the selection, so callers restore
        /// SelectedValue afterwards when needed.
        /// </summary>
        private int bindOnce()
        {
            TriggersDs.TriggersDataTable table = TriggersDb.getAll();
            triggersList.DataSource = table.DefaultView;
            triggersList.DataValueField = "trigger_id";
            triggersList.DataTextField = "triggerName";
            triggersList.DataSource = table.DefaultView;
            triggersList.DataBind();
            return table.Count;
        }

      
        /// <summary>
        /// Fills the fields from the row for the current trigger_id, so that id must belong to an
        /// existing trigger.
        /// </summary>
        private void bindControls()
        {
            TriggersDs.TriggersRow row = TriggersDb.getById(this.trigger_id);
            triggerName.Text = row.triggerName;
            sourcePhoneNumber.Text = row.sourcePhoneNumber;
            targetPhoneNumber.Text = row.targetPhoneNumber;
            loadActionsForCurrentTrigger();
        }

        #endregion


        #region buttonsHandling

        private void setMode(MODE newMode)
        {
            saveTriggerButton.Visible = (newMode == MODE.MODE_EDIT);
            deleteTriggerButton.Visible = (newMode == MODE.MODE_EDIT);
            newTriggerButton.Visible = (newMode == MODE.MODE_EDIT);
            copyTriggerButton.Visible = (newMode == MODE.MODE_EDIT);
            triggersListLabel.Visible = (newMode == MODE.MODE_EDIT);
            triggersList.Visible = (newMode == MODE.MODE_EDIT);
            if (newMode == MODE.MODE_EDIT)
            {
                triggerNameLabel.Text = "Trigger Name";
            }

            addTriggerButton.Visible = (newMode == MODE.MODE_ADD);
            cancelAddButton.Visible = (newMode == MODE.MODE_ADD);
            if (newMode == MODE.MODE_ADD)
            {
                triggerNameLabel.Text = "New Trigger Name";
            }
        }

        /// <summary>
        /// Also called with null arguments after each write, to refresh the dropdown and fields
        /// from the database. The id is read before bindOnce because rebinding would lose the
        /// user's selection, and it is restored right after.
        /// </summary>
        protected void triggersList_Changed(object sender, EventArgs e)
        {
            try
            {
                resetControls();
                this.trigger_id = Int32.Parse(triggersList.SelectedValue);
                bindOnce();
                triggersList.SelectedValue = this.trigger_id.ToString();
                bindControls();
            }
            catch (Exception ex)
            {
                // Errors are logged and shown, but the warning icon is not turned on here.
                Configuration.logger.LogError(ex);
                errorMessage.Text = ex.Message;
            }
        }

        private void resetControls()
        {
            sourcePhoneNumber.Text = "";
            targetPhoneNumber.Text = "";
            triggerName.Text = "";
            lbLeft.Items.Clear();
            lbRight.Items.Clear();
        }

        protected void newTriggerButtonClick(object sender, EventArgs e)
        {
            // Setting -1 before loading the actions makes every action come back unselected in the
            // left list.
            this.trigger_id = -1;
            resetControls();
            loadActionsForCurrentTrigger();
            setMode(MODE.MODE_ADD);
        }

        protected void saveTriggerButtonClick(object sender, EventArgs e)
        {
            // The trigger row is written first, then its action links are replaced. The refresh
            // reloads the dropdown, so a renamed trigger shows its new name there.
            TriggersDb.update(getRow());
            saveSelectedActions();
            triggersList_Changed(null, null);
            errorMessage.Text = "Please restart the service after updating a Trigger.";
            warningImg.Visible = true;
        }

        protected void addTriggerButtonClick(object sender, EventArgs e)
        {
            // The id returned by insert becomes the current trigger_id, so saveSelectedActions
            // links the actions to the new row.
            this.trigger_id = TriggersDb.insert(getRow());
            saveSelectedActions();
            bindOnce();
            triggersList.SelectedValue = this.trigger_id.ToString();
            setMode(MODE.MODE_EDIT);
            triggersList_Changed(null, null);
            // The message is set after the refresh, which does not clear it, so it still shows.
            errorMessage.Text = "Please restart the service after adding a Trigger.";
            warningImg.Visible = true;
        }

        protected void copyTriggerButtonClick(object sender, EventArgs e)
        {
            // The copy takes the current field values and the current right list, so it gets the
            // same numbers and actions under a prefixed name. For example, "Night" becomes "Copy
            // of Night".
            triggerName.Text = "Copy of " + triggerName.Text;
            this.trigger_id = TriggersDb.insert(getRow());
            saveSelectedActions();
            bindOnce();
            triggersList.SelectedValue = this.trigger_id.ToString();
            setMode(MODE.MODE_EDIT);
            triggersList_Changed(null, null);
            errorMessage.Text = "Please restart the service after adding a Trigger.";
            warningImg.Visible = true;
        }

        protected void cancelAddButtonClick(object sender, EventArgs e)
        {
            // Cancelling returns to the first trigger in the list, or stays in add mode when none
            // exist.
            if (bindOnce() > 0)
            {
                this.trigger_id = Int32.Parse(triggersList.SelectedValue);
                bindControls();
                setMode(MODE.MODE_EDIT);
                triggersList_Changed(null, null);
            }
            else
            {
                errorMessage.Text = "No Triggers exist. Please create the first Trigger.";
                warningImg.Visible = true;
                newTriggerButtonClick(null, null);
            }
        }

        #endregion

        /// <summary>
        /// Builds a detached row from a new dataset using the form fields and the current
        /// trigger_id, which is -1 in add mode. isActive is always set to true, so every save or
        /// insert marks the trigger active.
        /// </summary>
        protected TriggersDs.TriggersRow getRow()
        {
            TriggersDs ds = new TriggersDs();
            TriggersDs.TriggersRow row = ds.Triggers.NewTriggersRow();
            row.trigger_id = this.trigger_id;
            row.isActive = true;
            row.triggerName = triggerName.Text;
            row.sourcePhoneNumber = sourcePhoneNumber.Text;
            row.targetPhoneNumber = targetPhoneNumber.Text;
            return row;
        }

        protected void deleteTriggerButtonClick(object sender, EventArgs e)
        {
            try
            {
                // The trigger's action links are removed before the trigger row itself. Afterwards
                // the first remaining trigger is shown.
                TriggerActionsDb.removeActionsForTrigger(this.trigger_id);
                TriggersDb.delete(this.trigger_id);
                if (bindOnce() > 0)
                {
                    this.trigger_id = Int32.Parse(triggersList.SelectedValue);
                    bindControls();
                    setMode(MODE.MODE_EDIT);
                    triggersList_Changed(null, null);
                    warningImg.Visible = true;
                    errorMessage.Text = "Please restart the service after deleting a Trigger.";
                }
                else
                {
                    errorMessage.Text = "No Triggers exist. Please create the first Trigger.";
                    warningImg.Visible = true;
                    newTriggerButtonClick(null, null);
                }
            }
            catch (Exception ex)
            {
                Configuration.logger.LogError(ex);
                errorMessage.Text = ex.Message;
            }
        }

        /// <summary>
        /// Splits one view by its isSelected column, with 0 going to the left list and 1 to the
        /// right. The format strings use {column} placeholders that are filled per row by
        /// formatRowExpresion.
        /// </summary>
        public virtual void load(DataView source, String valueFormat, String textFormat)
        {
            loadList(lbLeft, source, "isSelected = 0", valueFormat, textFormat);
            loadList(lbRight, source, "isSelected = 1", valueFormat, textFormat);
        }

        private void loadList(ListBox list, DataView source, string filter, string valueFormat, string textFormat)
        {
            list.Items.Clear();
            // Any existing filter is combined with "and" and then restored at the end. This lets
            // the same view be filtered twice in a row, once per list box.
            String currentRowFilter = source.RowFilter;
            if (currentRowFilter != "")
            {
                source.RowFilter = currentRowFilter + " and " + filter;
            }
            else
            {
                source.RowFilter = filter;
            }
            // CurrentRows leaves out deleted rows and shows the current values of modified ones.
            source.RowStateFilter = DataViewRowState.CurrentRows;

            for (int i = 0; i < source.Count; i++)
            {
                ListItem item = new ListItem();
                item.Value = formatRowExpresion(source[i], valueFormat);
                item.Text = formatRowExpresion(source[i], textFormat);
                list.Items.Add(item);
            }
            source.RowFilter = currentRowFilter;
        }

        /// <summary>
        /// The views must provide action_id, actionLabel, actionType and isSelected, because the
        /// filters and formats read those columns.
        /// </summary>
        public void loadActionsForCurrentTrigger()
        {
            ActionsDs.ActionsDataTable table;

            if (this.trigger_id == -1)
            {
                // For a new trigger, every action is listed. The isSelected column is added and
                // set to 0 so that all of them land in the left list.
                table = ActionsDb.getAll();
                table.Columns.Add("isSelected", typeof (int));
                for (int i = 0; i < table.Rows.Count; i++)
                {
                    table.Rows[i]["isSelected"] = 0;
                    // The stored action type name is replaced with its display label before
                    // formatting.
                    table.Rows[i]["actionType"] = getFriendlyActionType(table.Rows[i]["actionType"].ToString());
                }
                load(new DataView(table), "{action_id}", "{actionLabel} - {actionType}");
            }
            else
            {
                DataTable triggerActionsTable = TriggerActionsDb.getByTrigger(this.trigger_id);
                for (int i = 0; i < triggerActionsTable.Rows.Count; i++)
                {
                    triggerActionsTable.Rows[i]["actionType"] = getFriendlyActionType(triggerActionsTable.Rows[i]["actionType"].ToString());
                }

                load(new DataView(triggerActionsTable), "{action_id}", "{actionLabel} - {actionType}");
            }
        }

        /// <summary>
        /// Does a linear search of the action types from columnName to columnLabel. A name with no
        /// match is returned unchanged, and the types are fetched again on each call.
        /// </summary>
        public static string getFriendlyActionType(String actionTypeName)
        {
            DataTable actionTypes = Actions.getActionTypes();
            for (int i = 0; i < actionTypes.Rows.Count; i++)
            {
                if (actionTypes.Rows[i]["columnName"].ToString() == actionTypeName)
                {
                    return actionTypes.Rows[i]["columnLabel"].ToString();
                }
            }
            return actionTypeName;
        }

        /// <summary>
        /// Replaces each {column} placeholder with that column's value in the row. For example,
        /// "{actionLabel} - {actionType}" with "Alarm" and "Send SMS" gives "Alarm - Send SMS". A
        /// placeholder naming a missing column makes the row indexer throw.
        /// </summary>
        private String formatRowExpresion(DataRowView row, String format)
        {
            String result;
            // Matches brace pairs with no brace inside them, so nested braces are not treated as
            // placeholders.
            System.Text.RegularExpressions.Regex r = new System.Text.RegularExpressions.Regex(@"\{[^{}]*\}");
            System.Text.RegularExpressions.MatchCollection mc = r.Matches(format);
            result = format;

            for (int j = 0; j < mc.Count; j++)
            {
                // Strips the braces, so "{action_id}" becomes the column name "action_id".
                String matchStr = mc[j].ToString().Substring(1, mc[j].ToString().Length - 2);
                result = result.Replace(mc[j].ToString(), row[matchStr].ToString());
            }

            return result;
        }

        protected virtual void btnAdd_Click(object sender, EventArgs e)
        {
            moveSelectedItems(lbLeft, lbRight);
        }

        protected virtual void btnRemove_Click(object sender, EventArgs e)
        {
            moveSelectedItems(lbRight, lbLeft);
        }

        /// <summary>
        /// Moves every selected item, since SelectedIndex returns the next selected item after each
        /// removal and the loop ends when none is left. New items are created so the destination
        /// does not receive items that are still marked as selected.
        /// </summary>
        protected void moveSelectedItems(ListBox sourceListBox, ListBox destinationListBox)
        {
            while (sourceListBox.SelectedIndex != -1)
            {
                ListItem item = new ListItem();
                item.Value = sourceListBox.SelectedItem.Value;
                item.Text = sourceListBox.SelectedItem.Text;
                destinationListBox.Items.Add(item);
                sourceListBox.Items.RemoveAt(sourceListBox.SelectedIndex);
            }
        }

        /// <summary>
        /// Deletes all links for the trigger and then re-adds one per right-list item in list
        /// order. Each item value must parse as an integer action id.
        /// </summary>
        public void saveSelectedActions()
        {
            TriggerActionsDb.removeActionsForTrigger(this.trigger_id);
            for (int i = 0; i < lbRight.Items.Count; i++)
            {
                TriggerActionsDb.addTriggerAction(this.trigger_id, Int32.Parse(lbRight.Items[i].Value));
            }
        }

        protected override void OnInit(EventArgs e)
        {
            // Runs the designer setup before base.OnInit raises the Init event.
            InitializeComponent();
            base.OnInit(e);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
        }
    }
}
