/*
 * Lets a user view, edit, add, copy and delete action records and manage the sound list they use.
 * On the first request the page checks the license and fills every list from ActionsDb, SoundsDb,
 * the templates and the action-type table, plus the SA-Announce groups when
 * Configuration.SAAnnounceExists. setMode switches between edit mode and add mode, and
 * actionType_OnChanged shows only the panels that fit the chosen type. The id of the action being
 * edited lives in ViewState through action_id, and -1 marks an unsaved new action. Each change
 * handler writes to storage, calls bindOnce to rebind the lists, reselects the action, and reloads
 * the controls from the stored row.
 */
using System;
using System.Configuration;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Xml;
using AjaxControlToolkit;
using CallAlert.DataModel;
using ComponentArt.Web.UI;

namespace CallAlert
{
    public partial class Actions : System.Web.UI.Page
    {
        /// <summary>
        /// Kept in ViewState so the id survives postbacks. The getter casts without a check, so it
        /// must be set before it is first read. newActionButtonClick sets -1 to mean add mode, and
        /// the delete and sound handlers test for that.
        /// </summary>
        private int action_id
        {
            get { return (int)ViewState["action_id"]; } 
            set { ViewState["action_id"] = value; }
        }

        /// <summary>
        /// Clears the previous message on every request. Binding happens only on the first request,
        /// because postbacks keep their list contents in ViewState.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            errorMessage.Text = "";
            warningImg.Visible = false;

            Login.loginIfNotLogged();

            try
            {
                if (!IsPostBack)
                {
                    // License problems only show a message: the page still binds and stays usable.
                    try
                    {
                        CallAlert.Utils.checkApplicationLicense(true);
                    }
                    catch (CallAlert.ActivationRequiredException err)
                    {
                        errorMessage.Text = err.Message;
                        warningImg.Visible = true;
                    }
                    catch (CallAlert.MaintenanceExpiredException mee)
                    {
                        errorMessage.Text = mee.Message;
                        warningImg.Visible = true;
                    }
                    catch (Exception except)
                    {
                        errorMessage.Text = except.Message;
                        warningImg.Visible = true;
                    }

                    // bindOnce returns the number of stored actions. With at least one, the
                    // selected entry of the freshly bound list becomes the action to edit; with
                    // none, the page opens in add mode.
                    if (bindOnce() > 0)
                    {
                        action_id = int.Parse(actionsList.SelectedValue);
                        bindControls();
                        setMode(MODE.MODE_EDIT);
                    }
                    else
                    {
                        noActionsFound();
                    }
                }
            }
            catch (Exception err)
            {
                errorMessage.Text = err.Message;
                warningImg.Visible = true;
                Configuration.logger.LogError(err.ToString());
            }
        }

        /// <summary>
        /// Rebinds every list from its source and returns the action count. actionsList is rebound
        /// only when actions exist. Callers reselect an action afterwards, because a rebind changes
        /// the selection.
        /// </summary>
        private int bindOnce()
        {
            ActionsDs.ActionsDataTable actionsData = ActionsDb.getAll();

            if (actionsData.Count > 0)
            {
                actionsList.DataSource = actionsData.DefaultView;
                actionsList.DataValueField = "action_id";
                actionsList.DataTextField = "actionLabel";
                actionsList.DataSource = actionsData.DefaultView;
                actionsList.DataBind();
            }

            mailTemplatePath.DataSource = Utils.getTemplates();
            mailTemplatePath.DataBind();

            sourcePhoneTemplatePath.DataSource = Utils.getTemplates();
            sourcePhoneTemplatePath.DataBind();

            targetPhoneTemplatePath.DataSource = Utils.getTemplates();
            targetPhoneTemplatePath.DataBind();

            phoneTemplatePath.DataSource = Utils.getTemplates();
            phoneTemplatePath.DataBind();

            // Each sound is both value and text, so the selected value is the file name stored in
            // an action row.
            SoundsDS.tblSoundDataTable sounds = SoundsDb.getAll();
            soundToPlay.DataSource = sounds.DefaultView;
            soundToPlay.DataValueField = "soundFile";
            soundToPlay.DataTextField = "soundFile";
            soundToPlay.DataSource = sounds.DefaultView;
            soundToPlay.DataBind();

            // Values come from the columnName column, which holds the type keys that
            // actionType_OnChanged and getRow compare against.
            actionType.DataValueField = "columnName";
            actionType.DataTextField = "columnLabel";
            actionType.DataSource = getActionTypes();
            actionType.DataBind();

            // The emergency-alert controls are bound only here when SA-Announce is configured, and
            // every other method touches them under the same check.
            if (Configuration.SAAnnounceExists)
            {
                emergencyAlertTemplatePath.DataSource = Utils.getTemplates();
                emergencyAlertTemplatePath.DataBind();
                emergencyAlerts.DataValueField = "columnName";
                emergencyAlerts.DataTextField = "columnLabel";
                emergencyAlerts.DataSource = getEmergencyAlerts();
                emergencyAlerts.DataBind();
            }
            return actionsData.Count;
        }

        /// <summary>
        /// Copies the stored row for action_id into the controls. It needs bindOnce to have filled
        /// the lists first, since the values are chosen from their items.
        /// </summary>
        protected void bindControls()
        {
            ActionsDs.ActionsRow row = ActionsDb.getById(action_id);

            actionLabel.Text = row.actionLabel;
            mailAddress.Text = row.mailAddress;
            phoneNumber.Text = row.phoneNumber;
            imageURL.Text = row.imageURL;

            Shared.Web.UI.safeSetSelectedValue(mailTemplatePath, row.mailTemplatePath, true);
            Shared.Web.UI.safeSetSelectedValue(sourcePhoneTemplatePath, row.sourcePhoneTemplatePath, true);
            Shared.Web.UI.safeSetSelectedValue(targetPhoneTemplatePath, row.targetPhoneTemplatePath, true);
            Shared.Web.UI.safeSetSelectedValue(phoneTemplatePath, row.phoneTemplatePath, true);
            Shared.Web.UI.safeSetSelectedValue(soundToPlay, row.soundToPlay, true);
            actionLabel.Text = row.actionLabel;
            if (Configuration.SAAnnounceExists)
            {
                Shared.Web.UI.safeSetSelectedValue(emergencyAlertTemplatePath, row.emergencyAlertTemplatePath, true);

                // An id of 0 or less means no emergency alert group is stored. Otherwise the value
                // is rebuilt as "id:securityCode", the same format getEmergencyAlerts gives its
                // list items; for example id 12 with code 4711 becomes "12:4711". A group that is
                // gone, or whose code changed, leaves the first item selected.
                if (row.saannounceEA_id > 0)
                {
                    Shared.Web.UI.safeSetSelectedValue(emergencyAlerts, row.saannounceEA_id.ToString() + ":" + row.saannounceEASecurityCode, true);
                }
                else
                {
                    emergencyAlerts.SelectedIndex = 0;
                }
            }

            // searchLinear finds the row's type among the rows of a fresh getActionTypes table.
            // That index lines up with actionType because the list was bound from the same builder
            // in the same order. Setting the selection in code fires no change event, so the
            // panels are updated by calling the handler directly.
            actionType.SelectedIndex = Shared.Web.UI.searchLinear(getActionTypes().DefaultView.GetEnumerator(), "columnName", row.actionType);
            actionType_OnChanged(null, null);
        }

        /// <summary>
        /// Clears the controls first so nothing from the previous action lingers. It then loads the
        /// newly selected action in edit mode. Errors are logged and shown instead of thrown.
        /// </summary>
        protected void actionsList_Changed(object sender, EventArgs args)
        {
            try
            {
                resetControls();
                action_id = Int32.Parse(actionsList.SelectedValue);
                bindControls();
                setMode(MODE.MODE_EDIT);
            }
            catch (Exception err)
            {
                Configuration.logger.LogError(err);
                errorMessage.Text = err.Message;
            }
        }

        /// <summary>
        /// Hides every type panel, then shows the ones the selected type needs. Log and EventLog
        /// get no extra panel, and any other unknown value throws; the catch below logs it and
        /// shows its message, leaving all panels hidden.
        /// </summary>
        protected void actionType_OnChanged(object sender, EventArgs e)
        {
            try
            {
                mailPanel.Visible = false;
                messagePhonePanel.Visible = false;
                phoneSelectorPanel.Visible = false;
                messageSourcePhonePanel.Visible = false;
                messageTargetPhonePanel.Visible = false;
                soundToPlayPanel.Visible = false;
                imageURLPanel.Visible = false;
                emergencyAlertPanel.Visible = false;
                // In add mode the add button shows again for a type other than a groupless alert.
                addActionButton.Visible = cancelAddButton.Visible;

                string v = actionType.SelectedValue;

                if (v == "Log" || v == "EventLog")
                {
                    // No fields. Just the title
                }
                else if (v == "Mail")
                {
                    mailPanel.Visible = true;
                }
                else if (v == "MessagePhone")
                {
                    messagePhonePanel.Visible = true;
                    soundToPlayPanel.Visible = true;
                    phoneSelectorPanel.Visible = true;
                }
                else if (v == "PhoneImage")
                {
                    phoneSelectorPanel.Visible = true;
                    imageURLPanel.Visible = true;
                    soundToPlayPanel.Visible = true;
                }
                else if (v == "MessageSourcePhone")
                {
                    messageSourcePhonePanel.Visible = true;
                    soundToPlayPanel.Visible = true;
                }
                else if (v == "MessageTargetPhone")
                {
                    messageTargetPhonePanel.Visible = true;
                    soundToPlayPanel.Visible = true;
                }
                else if (v == "EmergencyAlert")
                {
                    emergencyAlertPanel.Visible = true;
                    // A value of "0" is the placeholder getEmergencyAlerts adds when SA-Announce
                    // returns nothing or has no emergency-alert groups. The add button is hidden
                    // so no alert can be added without a group.
                    if (emergencyAlerts.Items[0].Value == "0")
                    {
                        errorMessage.Text = "No SA-Announce Emergency Alert Groups found. Please add an Emergency Alert Group in SA-Announce.";
                        warningImg.Visible = true;
                        addActionButton.Visible = false;
                    }
                }
                else
                {
                    throw new Exception("unknown type " + v);
                }
            }
            catch (Exception err)
            {
                Configuration.logger.LogError(err);
                errorMessage.Text = err.Message;
            }
        }

        /// <summary>
        /// Returns the text fields and lists to their first entries, then reruns
        /// actionType_OnChanged so the panels match the first type. phoneNumber and soundToPlay are
        /// left as they are.
        /// </summary>
        private void resetControls()
        {
            actionLabel.Text = "";
            mailAddress.Text = "";
            imageURL.Text = "";
            actionType.SelectedIndex = 0;
            mailTemplatePath.SelectedIndex = 0;
            phoneTemplatePath.SelectedIndex = 0;
            sourcePhoneTemplatePath.SelectedIndex = 0;
            targetPhoneTemplatePath.SelectedIndex = 0;

            if (Configuration.SAAnnounceExists)
            {
                emergencyAlertTemplatePath.SelectedIndex = 0;
                emergencyAlerts.SelectedIndex = 0;
            }

            actionType_OnChanged(null, null);
        }

        /// <summary>
        /// Builds a new table on each call. Its row order matters because bindControls matches a
        /// stored type by position, and the SA-Announce type is appended last only when SA-Announce
        /// is configured.
        /// </summary>
        public static DataTable getActionTypes()
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("columnName", typeof(string));
            dt.Columns.Add("columnLabel", typeof(string));

            dt.Rows.Add("Mail", "Mail");
            dt.Rows.Add("MessagePhone", "Message a Phone");
            dt.Rows.Add("PhoneImage", "Image to a Phone");
            dt.Rows.Add("MessageSourcePhone", "Message the Source Phone");
            dt.Rows.Add("MessageTargetPhone", "Message the Target Phone");
            if (Configuration.SAAnnounceExists)
            {
                dt.Rows.Add("EmergencyAlert", "Activate SA-Announce Emergency Alert");
            }

            return dt;
        }

        /// <summary>
        /// Fetches the SA-Announce group XML using the configured admin account. An empty reply
        /// yields a single placeholder row with value "0".
        /// </summary>
        public static DataTable getEmergencyAlerts()
        {
            XmlDocument doc = new XmlDocument();
            string emaGroupsXml = Utils.getSAAnnounceEAGroups(Configuration.cmAdminNTUser, Configuration.cmAdminNTPassword);

            if (emaGroupsXml == "")
            {
                DataTable notFound = new DataTable();
                notFound.Columns.Add("columnName", typeof(string));
                notFound.Columns.Add("columnLabel", typeof(string));
                notFound.Rows.Add("0", "*** SA-Announce not found ***");
                return notFound;
            }
            else
            {
                doc.LoadXml(emaGroupsXml);

                // The four tag lists are collected across the whole document and paired by
                // position, so the i-th groupId belongs with the i-th name, type and securityCode.
                XmlNodeList groupIDNodes = doc.GetElementsByTagName("groupId");
                XmlNodeList groupNameNodes = doc.GetElementsByTagName("name");
                XmlNodeList groupTypeNodes = doc.GetElementsByTagName("type");
                XmlNodeList groupSecurityCodeNodes = doc.GetElementsByTagName("securityCode");

                DataTable dt = new DataTable();
                dt.Columns.Add("columnName", typeof(string));
                dt.Columns.Add("columnLabel", typeof(string));

                for (int i = 0; i < groupIDNodes.Count; i++)
                {
                    // Only groups whose type is EmergencyAlert are kept. For example, groupId 5,
                    // securityCode 900 and name Lobby become a row valued "5:900" and labelled
                    // Lobby.
                    if (groupTypeNodes[i].InnerText == "EmergencyAlert")
                    {
                        dt.Rows.Add(groupIDNodes[i].InnerText + ":" + groupSecurityCodeNodes[i].InnerText, groupNameNodes[i].InnerText);
                    }
                }
                if (dt.Rows.Count == 0)
                {
                    dt.Rows.Add("0", "*** No E.A. Groups Found ***");
                }

                return dt;
            }
        }

        private enum MODE { MODE_EDIT, MODE_ADD };
        /// <summary>
        /// Hides all buttons first, then shows the set for the new mode. In add mode it also clears
        /// the inputs and calls actionType_OnChanged after cancelAddButton is shown, because that
        /// handler copies cancelAddButton's visibility onto addActionButton.
        /// </summary>
        private void setMode(MODE newMode)
        {
            saveActionButton.Visible = false;
            deleteActionButton.Visible = false;
            newActionButton.Visible = false;
            copyActionButton.Visible = false;
            actionsListLabel.Visible = false;
            actionsList.Visible = false;

            addActionButton.Visible = false;
            cancelAddButton.Visible = false;

            if (newMode == MODE.MODE_EDIT)
            {
                saveActionButton.Visible = true;
                deleteActionButton.Visible = true;
                newActionButton.Visible = true;
                copyActionButton.Visible = true;
                actionsListLabel.Visible = true;
                actionsList.Visible = true;
                actionTypeLabel.Text = "Action Type:";
                actionNameLabel.Text = "Action Name:";
            }
            if (newMode == MODE.MODE_ADD)
            {
                addActionButton.Visible = true;
                cancelAddButton.Visible = true;
                actionTypeLabel.Text = "New Action Type:";
                actionNameLabel.Text = "New Action Name:";

                // clear the controls
                actionLabel.Text = "";
                mailAddress.Text = "";
                phoneNumber.Text = "";
                imageURL.Text = "";
                actionType.SelectedIndex = 0;
                mailTemplatePath.SelectedIndex = 0;
                sourcePhoneTemplatePath.SelectedIndex = 0;
                targetPhoneTemplatePath.SelectedIndex = 0;
                phoneTemplatePath.SelectedIndex = 0;
                soundToPlay.SelectedIndex = 0;

                if (Configuration.SAAnnounceExists)
                {
                    emergencyAlertTemplatePath.SelectedIndex = 0;
                    emergencyAlerts.SelectedIndex = 0;
                }

                actionType_OnChanged(null, null);
            }
        }

        /// <summary>
        /// Builds a detached row from the current control values. action_id comes from ViewState,
        /// and isActive is always set to true. The emergency-alert fields are blanked unless the
        /// type is EmergencyAlert and SA-Announce is configured.
        /// </summary>
        protected ActionsDs.ActionsRow getRow()
        {
            ActionsDs ds = new ActionsDs();
            ActionsDs.ActionsRow row = ds.Actions.NewActionsRow();

            row.actionLabel = actionLabel.Text;
            row.mailAddress = mailAddress.Text;
            row.phoneNumber = phoneNumber.Text;
            row.imageURL = imageURL.Text;
            row.mailTemplatePath = mailTemplatePath.SelectedValue;
            row.phoneTemplatePath = phoneTemplatePath.SelectedValue;
            row.sourcePhoneTemplatePath = sourcePhoneTemplatePath.SelectedValue;
            row.targetPhoneTemplatePath = targetPhoneTemplatePath.SelectedValue;
            row.action_id = action_id;
            row.imageURL = imageURL.Text;
            row.isActive = true;
            row.actionType = actionType.SelectedValue;
            row.soundToPlay = soundToPlay.SelectedValue;
            if (Configuration.SAAnnounceExists)
            {
                if (row.actionType != "EmergencyAlert")
                {
                    row.emergencyAlertTemplatePath = "";
                    row.saannounceEA_id = 0;
                    row.saannounceEASecurityCode = "";
                }
                else
                {
                    row.emergencyAlertTemplatePath = emergencyAlertTemplatePath.SelectedValue;
                    string[] splitEAValue = new string[2];
                    char[] colonDelim = { ':' };
                    // Splits the "id:securityCode" list value; the placeholder "0" has no colon,
                    // so it yields a single part and is stored as no group (id 0, no code).
                    splitEAValue = emergencyAlerts.SelectedValue.Split(colonDelim);
                    row.saannounceEA_id = int.Parse(splitEAValue[0]);
                    row.saannounceEASecurityCode = splitEAValue.Length > 1 ? splitEAValue[1] : "";
                }
            }
            else
            {
                row.emergencyAlertTemplatePath = "";
                row.saannounceEA_id = 0;
                row.saannounceEASecurityCode = "";
            }

            return row;
        }

        /// <summary>
        /// Shows a prompt and switches to add mode. newActionButtonClick also sets action_id to -1.
        /// </summary>
        protected void noActionsFound()
        {
            resetControls();
            errorMessage.Text = "No Actions exist. Please create the first Action.";
            warningImg.Visible = true;
            newActionButtonClick(null, null);
        }

        protected void newActionButtonClick(object sender, EventArgs e)
        {
            action_id = -1;
            setMode(MODE.MODE_ADD);
        }

        /// <summary>
        /// Leaves add mode. If actions exist, it binds the selected one and enters edit mode, and
        /// actionsList_Changed then reloads it through the same path. Otherwise the page stays in
        /// add mode with the prompt.
        /// </summary>
        protected void cancelAddButtonClick(object sender, EventArgs e)
        {
            if (bindOnce() > 0)
            {
                action_id = int.Parse(actionsList.SelectedValue);
                bindControls();
                setMode(MODE.MODE_EDIT);
                actionsList_Changed(null, null);
            }
            else
            {
                errorMessage.Text = "No Actions exist. Please create the first Action.";
                warningImg.Visible = true;
                newActionButtonClick(null, null);
            }
        }

        protected void saveActionButtonClick(object sender, EventArgs e)
        {
            try
            {
                saveActions();
            }
            catch (Exception err)
            {
                Configuration.logger.LogError(err);
                errorMessage.Text = err.Message;
            }
        }

        /// <summary>
        /// Takes the id from the list selection rather than from ViewState. After the update and
        /// rebind it reselects that id, so actionsList_Changed shows the values as stored. The
        /// restart reminder is set last so it replaces any message from the reload.
        /// </summary>
        public void saveActions()
        {
            action_id = Int32.Parse(actionsList.SelectedValue);
            ActionsDb.update(getRow());
            bindOnce();

            actionsList.SelectedValue = action_id.ToString();
            actionsList_Changed(null, null);
            errorMessage.Text = "Please restart the service after modifying an Action.";
            warningImg.Visible = true;
        }

        protected void addActionButtonClick(object sender, EventArgs e)
        {
            try
            {
                addActions();
            }
            catch (Exception err)
            {
                Configuration.logger.LogError(err);
                errorMessage.Text = err.Message;
            }
        }

        /// <summary>
        /// An empty label does nothing and shows no message. The id returned by insert becomes
        /// action_id, so the new action is selected and loaded in edit mode after the rebind.
        /// </summary>
        public void addActions()
        {
            if (actionLabel.Text != "")
            {
                action_id = ActionsDb.insert(getRow());
                bindOnce();

                actionsList.SelectedValue = action_id.ToString();
                setMode(MODE.MODE_EDIT);
                actionsList_Changed(null, null);
                errorMessage.Text = "Please restart the service after adding an Action.";
                warningImg.Visible = true;
            }
        }

        /// <summary>
        /// Inserts the current control values as a new action. For example, a label of "Alarm" is
        /// saved as "Copy of Alarm". If the insert fails, the label keeps its prefix.
        /// </summary>
        protected void copyActionButtonClick(object sender, EventArgs e)
        {
            actionLabel.Text = "Copy of " + actionLabel.Text;
            try
            {
                addActions();
            }
            catch (Exception err)
            {
                Configuration.logger.LogError(err);
                errorMessage.Text = err.Message;
            }
        }

        /// <summary>
        /// Does nothing in add mode, where action_id is -1, and refuses actions used by a trigger.
        /// After the delete it rebinds: it loads the action now selected, or drops to add mode when
        /// none remain.
        /// </summary>
        protected void deleteActionButtonClick(object sender, EventArgs e)
        {
            try
            {
                if (action_id != -1)
                {
                    if (TriggerActionsDb.isActionUsed(action_id))
                    {
                        errorMessage.Text = "Cannot delete action because it's assigned to a Trigger.";
                        return;
                    }
                    

                    ActionsDb.delete(action_id);

                    if (bindOnce() > 0)
                    {
                        actionsList_Changed(null, null);
                        errorMessage.Text = "Please restart the service after deleting an Action.";
                        warningImg.Visible = true;
                    }
                    else
                    {
                        // no actions left
                        noActionsFound();
                    }
                }
            }
            catch (Exception err)
            {
                Configuration.logger.LogError(err);
                errorMessage.Text = err.Message;
            }
        }

        protected void deleteSoundButtonClick(object sender, EventArgs e)
        {
            try
            {
                // Entries before position 31 in the sound list are refused as standard sounds, as
                // the message below says. Only later entries can be deleted, and only if no action
                // uses them.
                if (soundToPlay.SelectedIndex >= 31)
                {
                    if (SoundsDb.isSoundUsed(soundToPlay.SelectedValue))
                    {
                        errorMessage.Text = "Cannot delete this sound because it's in use.";
                        warningImg.Visible = true;
                        return;
                    }

                    SoundsDb.delete(soundToPlay.SelectedValue, soundToPlay.SelectedIndex);
                    if (action_id == -1)
                    {
                        // A new action's unsaved input stays: the sound only leaves its list.
                        soundToPlay.Items.Remove(soundToPlay.SelectedItem);
                        return;
                    }
                    // When editing, the lists are rebound and the current action is reselected.
                    // bindControls then reloads its stored values, which replaces unsaved edits on
                    // the form.
                    action_id = Int32.Parse(actionsList.SelectedValue);
                    bindOnce();
                    actionsList.SelectedValue = action_id.ToString();
                    bindControls();
                }
                else
                {
                    errorMessage.Text = "Cannot delete standard sounds. Only sounds that have been added can be deleted.";
                    warningImg.Visible = true;
                }
            }
            catch (Exception err)
            {
                Configuration.logger.LogError(err);
                errorMessage.Text = err.Message;
            }
        }

        /// <summary>
        /// Checks for a duplicate first, then checks the name. IndexOf(".raw") &lt;= 0 rejects
        /// names without ".raw" and the bare ".raw". For example, "beep.raw" passes with index 4
        /// and the right ending, while ".raw" fails with index 0.
        /// </summary>
        protected void addSoundButtonClick(object sender, EventArgs e)
        {
            try
            {
                if (SoundsDb.isSoundDefined(soundText.Text))
                {
                    errorMessage.Text = "Sound is already defined!";
                    return;
                }
                else if (soundText.Text.IndexOf(".raw") <= 0 || !soundText.Text.EndsWith(".raw"))
                {
                    errorMessage.Text = "Sound should be named with .raw extension!";
                    return;
                }

                SoundsDb.add(soundText.Text);
                if (action_id == -1)
                {
                    // A new action's unsaved input stays: the sound only joins its list.
                    soundToPlay.Items.Add(soundText.Text);
                }
                else
                {
                    // Same reload as in deleteSoundButtonClick, so the new sound appears in the
                    // rebound list and the stored action is shown again.
                    action_id = Int32.Parse(actionsList.SelectedValue);
                    bindOnce();
                    actionsList.SelectedValue = action_id.ToString();
                    bindControls();
                }
                // Replaces any earlier message once the sound is stored.
                errorMessage.Text =
                    "Reminder: The .raw sound file must be manually placed on all CallManager TFTP servers!";
                soundText.Text = "";
            }
            catch (Exception err)
            {
                Configuration.logger.LogError(err);
                errorMessage.Text = err.Message;
            }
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
        }
        #endregion

        /// <summary>
        /// Typed access to the master page; the cast throws if the page uses a master of another
        /// type.
        /// </summary>
        public Call_Alert Master
        {
            get { return (Call_Alert)base.Master; }
        }
    }
}
