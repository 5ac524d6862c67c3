/*
 * A user control for creating, editing and deleting actions, and for maintaining the list of
 * sounds they can play. On the first request Page_Load binds every dropdown through bindOnce and
 * sets the current action id to -1. After that the actions dropdown drives the state:
 * actionsList_Changed resets the form and, for a saved action, reloads it through bindControls.
 * Save and delete write through ActionsDb, rebind the lists, reselect the action, raise
 * actionsChangedEvent and show the warning label.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.Diagnostics;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using Shared.DB;
using Shared.Web;

using CallAlert.DataModel;

namespace CallAlert.Modules.TriggerWizard
{

	/// <summary>
	///		Summary description for ActionEditor.
	/// </summary>
	public class ActionEditor : System.Web.UI.UserControl
	{
		protected const string MODE_NEW = "new";
		protected const string MODE_EDIT = "edit";
		/// <summary>
		/// Values of the two fixed entries bindOnce puts at the top of actionsList; every other
		/// entry's value is a numeric action_id, which is why these are compared before int.Parse
		/// is called.
		/// </summary>
		protected const string ITEM_SELECT = "SELECT";
		protected const string ITEM_NEW = "NEW";

		protected System.Web.UI.WebControls.Panel editPanel;
		protected System.Web.UI.WebControls.DropDownList actionsList;
		protected System.Web.UI.WebControls.DropDownList actionType;
		protected System.Web.UI.WebControls.Panel mailPanel;
		protected System.Web.UI.WebControls.Panel messagePhonePanel;
		protected System.Web.UI.WebControls.Panel messageSourcePhonePanel;
		protected System.Web.UI.WebControls.Panel messageTargetPhonePanel;
		protected System.Web.UI.WebControls.Button saveButton;
		protected System.Web.UI.WebControls.Button deleteButton;
		protected System.Web.UI.WebControls.TextBox actionLabel;
		protected System.Web.UI.WebControls.TextBox mailAddress;
		protected System.Web.UI.WebControls.DropDownList mailTemplatePath;
		protected System.Web.UI.WebControls.DropDownList phoneTemplatePath;
		protected System.Web.UI.WebControls.DropDownList sourcePhoneTemplatePath;
		protected System.Web.UI.WebControls.DropDownList targetPhoneTemplatePath;
		protected System.Web.UI.WebControls.TextBox phoneNumber;
		protected System.Web.UI.WebControls.Label errorMessage;
		protected System.Web.UI.WebControls.Label warning;
		protected System.Web.UI.WebControls.DropDownList soundToPlay;
		protected System.Web.UI.WebControls.Label selectActionLabel;
		protected System.Web.UI.WebControls.TextBox soundText;
		protected System.Web.UI.WebControls.Button addSound;
		protected System.Web.UI.WebControls.Button deleteSound;
		protected System.Web.UI.WebControls.Panel soundToPlayPanel;
		protected System.Web.UI.WebControls.TextBox imageURL;
		protected System.Web.UI.WebControls.DropDownList Dropdownlist1;
		protected System.Web.UI.WebControls.Panel imageURLPanel;

		/// <summary>
		/// Raised after save and delete; each raise checks for null first, since there may be no
		/// subscribers.
		/// </summary>
		public event actionsChanged actionsChangedEvent;
		
		/// <summary>
		/// Kept in ViewState so it survives postbacks; -1 means no saved action is selected. The
		/// int cast needs a stored value, so it must be set before the first read, as Page_Load
		/// does on the first request.
		/// </summary>
		private int action_id
		{
			get{
				return (int)ViewState["action_id"];
			}
			set{
				ViewState["action_id"] = value;
			}
		}

		private void Page_Load(object sender, System.EventArgs e)
		{
			// clear error fields
			warning.Visible = false;
			// Both message areas are cleared on every request, so a message shows only on the
			// request that set it.
			errorMessage.Text = "";

			// initial fields
			if (!IsPostBack)
			{
				try
				{
					try
					{
						// A missing activation only puts its message on the form; binding still
						// goes ahead.
						Utils.checkApplicationLicense(true);
					}
					catch( ActivationRequiredException ae )
					{
						errorMessage.Text = ae.Message;
					}

					bindOnce();
					action_id = -1;
				}
				catch(Exception ex)
				{
					Configuration.logger.LogError(ex);
					errorMessage.Text = ex.Message;
				}
			}
		}
		protected void bindOnce()
		{
			// bind the actions list
			ActionsDs.ActionsDataTable actionsData = ActionsDb.getAll();
			actionsList.DataSource = actionsData.DefaultView;
			actionsList.DataValueField = "action_id";
			actionsList.DataTextField = "actionLabel";
			actionsList.DataSource = actionsData.DefaultView;
			actionsList.DataBind();
			// The fixed entries go at positions 0 and 1, above the bound action rows.
			actionsList.Items.Insert(0, new ListItem("Select an action" , ITEM_SELECT));
			actionsList.Items.Insert(1, new ListItem("New action" , ITEM_NEW));

			// bind the type
			actionType.DataValueField = "columnName";
			actionType.DataTextField = "columnLabel";
			// Types come from the fixed table in getActionTypes, not from the database.
			actionType.DataSource = getActionTypes();
			actionType.DataBind();

			// bind the templates
			mailTemplatePath.DataSource = Utils.getTemplates();
			mailTemplatePath.DataBind();
			sourcePhoneTemplatePath.DataSource = Utils.getTemplates();
			sourcePhoneTemplatePath.DataBind();
			targetPhoneTemplatePath.DataSource = Utils.getTemplates();
			targetPhoneTemplatePath.DataBind();
			phoneTemplatePath.DataSource = Utils.getTemplates();
			phoneTemplatePath.DataBind();

			//bind the sounds
			SoundsDS.tblSoundDataTable sounds = SoundsDb.getAll();
			// soundFile serves as both text and value, so the selected value is the file name that
			// isSoundUsed and SoundsDb.delete match on.
			soundToPlay.DataSource = sounds.DefaultView;
			soundToPlay.DataValueField = "soundFile";
			soundToPlay.DataTextField = "soundFile";
			soundToPlay.DataSource = sounds.DefaultView;
			soundToPlay.DataBind();
		}

		protected void bindControls()
		{
			ActionsDs.ActionsRow actionsRow = ActionsDb.getById(action_id);

			// Fields go through Shared.Web.UI.loadControls first, and then each dropdown below is
			// set by value explicitly.
			Shared.Web.UI.loadControls(actionsRow, this);
			Shared.Web.UI.safeSetSelectedValue(mailTemplatePath, actionsRow.mailTemplatePath, true);
			Shared.Web.UI.safeSetSelectedValue(sourcePhoneTemplatePath, actionsRow.sourcePhoneTemplatePath, true);
			Shared.Web.UI.safeSetSelectedValue(targetPhoneTemplatePath, actionsRow.targetPhoneTemplatePath, true);
			Shared.Web.UI.safeSetSelectedValue(phoneTemplatePath, actionsRow.phoneTemplatePath, true);
			Shared.Web.UI.safeSetSelectedValue(soundToPlay, actionsRow.soundToPlay, true);

			// manually select the value since its html case sensitive
			actionType.SelectedIndex = Shared.Web.UI.searchLinear(getActionTypes().DefaultView.GetEnumerator(), "columnName", actionsRow.actionType);

			// Setting SelectedIndex in code raises no change event, so the panels are refreshed by
			// calling the handler directly with null arguments.
			actionType_OnChanged(null,null);
		}

		/// <summary>
		/// Change the screen depending on the select value of the actionType
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param> 
		protected void actionType_OnChanged(object sender, EventArgs e)
		{
			try
			{
				// All panels are hidden first, so only the chosen type's panels end up visible:
				// Mail shows mailPanel, MessagePhone shows messagePhonePanel and soundToPlayPanel,
				// and the other types show none.
				mailPanel.Visible = false;
				messagePhonePanel.Visible = false;
				soundToPlayPanel.Visible = false;

				switch(actionType.SelectedValue)
				{
					case "Log":
						break;
					case "EventLog":
						break;
					case "Mail":
						mailPanel.Visible = true;
						break;
					case "MessagePhone":
						messagePhonePanel.Visible = true;
						soundToPlayPanel.Visible = true;
						break;
					case "PhoneImage":
						break;
					case "MessageSourcePhone":
						break;
					case "MessageTargetPhone":
						break;
					default:
						// The exception is caught just below, so an unknown type is logged and
						// shown in errorMessage instead of leaving the page.
						throw new Exception("unknown type " + actionType.SelectedValue);
				}
			}
			catch(Exception ex)
			{
				Configuration.logger.LogError(ex);
				errorMessage.Text = ex.Message;
			}
		}
		private void resetControls()
		{
			actionLabel.Text = "";
			mailAddress.Text = "";
			phoneNumber.Text = "";
			imageURL.Text = "";
			// Index 0 picks each list's first entry, e.g. Mail for actionType; the handler call
			// below then shows the matching panel.
			actionType.SelectedIndex = 0;
			mailTemplatePath.SelectedIndex  = 0;
			phoneTemplatePath.SelectedIndex = 0;
			sourcePhoneTemplatePath.SelectedIndex = 0;
			targetPhoneTemplatePath.SelectedIndex = 0;

			actionType_OnChanged(null,null);
		}

		/// <summary>
		/// Built fresh on each call; columnName is the value stored as actionType and columnLabel
		/// is the text shown.
		/// </summary>
		private static DataTable getActionTypes()
		{
            DataTable dt = new DataTable();
            dt.Columns.Add(new DataColumn("columnName", typeof(string)));
            dt.Columns.Add(new DataColumn("columnLabel", typeof(string)));

            dt.Rows.Add(new object[] { "Mail", "Mail" });
            dt.Rows.Add(new object[] { "MessagePhone", "Message a Phone" });
            dt.Rows.Add(new object[] { "PhoneImage", "Image to a Phone" });
            dt.Rows.Add(new object[] { "MessageSourcePhone", "Message the Source Phone" });
            dt.Rows.Add(new object[] { "MessageTargetPhone", "Message the Target Phone" });
			return dt;
		}
		public static string getFriendlyActionType(string actionTypeName)
		{
			DataTable dt = getActionTypes();

			// Example: "MessagePhone" gives "Message a Phone"; a name not in the table, such as
			// "Log", is returned unchanged.
			for( int i =0; i < dt.Rows.Count;i ++)
			{
				if( dt.Rows[i]["columnName"].ToString() == actionTypeName)
				{
					return dt.Rows[i]["columnLabel"].ToString();
				}
			}

			return actionTypeName;
		}


		public void save()
		{
			// The placeholder entry returns before the event fires and before the warning shows.
			if( actionsList.SelectedValue == ITEM_SELECT)
			{
				// noop
				return;
			}else if( actionsList.SelectedValue == ITEM_NEW)
			{
				// A new action needs a label; with an empty label nothing is inserted, but the
				// event and warning below still run.
				if( actionLabel.Text != "")
				{
					// The value ActionsDb.insert returns becomes action_id and is selected in the
					// rebuilt list, and actionsList_Changed then reloads the form from the
					// database.
					action_id = ActionsDb.insert(getRow());
					bindOnce();
					actionsList.SelectedValue = action_id.ToString();
					actionsList_Changed(null, null);
				}
			}else{
				// For an existing action the id comes from the dropdown, so getRow below writes it
				// into the row that update receives.
				action_id = int.Parse(actionsList.SelectedValue);
				ActionsDb.update(getRow());
				bindOnce();
				actionsList.SelectedValue = action_id.ToString();
				actionsList_Changed(null, null);
			}

			// fire the actionsChanged event
			if(actionsChangedEvent != null)
			{
				actionsChangedEvent();
			}

			// show a warning message
			warning.Visible = true;

		}

		protected ActionsDs.ActionsRow getRow()
		{
			// A throwaway dataset supplies a row with the Actions schema; the row is never added
			// to its table.
			ActionsDs ds = new ActionsDs();
			ActionsDs.ActionsRow row = ds.Actions.NewActionsRow();

			// load all matching controls
			Shared.Web.UI.saveControls(row, this);
			
			// manually set the following items
			row.mailTemplatePath = mailTemplatePath.SelectedValue;
			row.phoneTemplatePath = phoneTemplatePath.SelectedValue;
			row.sourcePhoneTemplatePath = sourcePhoneTemplatePath.SelectedValue;
			row.targetPhoneTemplatePath = targetPhoneTemplatePath.SelectedValue;
			// For a new action this is -1.
			row.action_id = action_id;
			row.imageURL = imageURL.Text;
			
			// Every saved row is marked active.
			row.isActive = true;

			row.actionType = actionType.SelectedValue;
			row.soundToPlay = soundToPlay.SelectedValue;
			
			
			return row;
		}

		protected void actionsList_Changed(object sender, EventArgs args)
		{
			try
			{
				// resetControls runs first, so a saved action is loaded over cleared fields and
				// the two fixed entries leave the fields empty.
				resetControls();
				if(actionsList.SelectedValue == ITEM_SELECT)
				{
					editPanel.Visible = false;
					action_id = -1;
				}else if(actionsList.SelectedValue == ITEM_NEW)
				{
					editPanel.Visible = true;
					action_id = -1;
				}else{
					editPanel.Visible = true;
					action_id = int.Parse(actionsList.SelectedValue);
					bindControls();
				}
			}
			catch(Exception e)
			{
				Configuration.logger.LogError(e);
				errorMessage.Text = e.Message;
			}
		}

		protected void save_OnClick(object sender, EventArgs e)
		{
			try
			{
				save();
			}
			catch(Exception ex)
			{
				Configuration.logger.LogError(ex);
				errorMessage.Text = ex.Message;
			}
		}
		protected void delete_onClick(object sender, EventArgs e)
		{
			try
			{
				// -1 means a fixed entry is selected, so there is nothing to delete.
				if( action_id != -1)
				{
					// An action that TriggerActionsDb reports as used is refused, and the database
					// and lists stay unchanged.
					if( TriggerActionsDb.isActionUsed(action_id))
					{
						errorMessage.Text = "Cannot delete actions in use";
						return;
					}
					ActionsDb.delete(action_id);
					bindOnce();
					// Sets the panels and action_id from whatever entry the rebuilt list has
					// selected.
					actionsList_Changed(null, null);
					// fire the actionsChanged event
					if(actionsChangedEvent != null)
					{
						actionsChangedEvent();
					}
					// show a warning message
					warning.Visible = true;

				}

			}
			catch(Exception ex)
			{
				Configuration.logger.LogError(ex);
				errorMessage.Text = ex.Message;
			}
		}

		protected void deleteSound_OnClick(object sender, EventArgs e)
		{
			try
			{
				if( soundToPlay.SelectedIndex >= 31) // cannot delete the built in sounds
				{
					if( SoundsDb.isSoundUsed(soundToPlay.SelectedValue))
					{
						errorMessage.Text = "Cannot delete Sounds in use!";
						return;
					}
					// The index is passed so that SoundsDb.delete applies the same cutoff itself.
					SoundsDb.delete(soundToPlay.SelectedValue, soundToPlay.SelectedIndex);
					if( action_id == -1)
					{
						// a new action's unsaved input stays: the sound only leaves its list
						soundToPlay.Items.Remove(soundToPlay.SelectedItem);
						return;
					}

					// For a saved action the lists are rebuilt and the action reloaded, which
					// refreshes soundToPlay from the database.
					action_id = int.Parse(actionsList.SelectedValue);
					bindOnce();
					actionsList.SelectedValue = action_id.ToString();
					bindControls();
				}

			}
			catch(Exception ex)
			{
				Configuration.logger.LogError(ex);
				errorMessage.Text = ex.Message;
			}
		}

		protected void addSound_OnClick(object sender, EventArgs e)
		{
			try
			{
				// Duplicate names are rejected against tblSound before the format is checked.
				if( SoundsDb.isSoundDefined(soundText.Text) )
				{
					errorMessage.Text = "Sound is already defined!";
					return;
				}
				// The name must end in .raw and have something before it. Example: "beep.raw"
				// passes (IndexOf 4 and the suffix matches), ".raw" fails because IndexOf is 0,
				// and "a.raw.txt" fails the suffix check.
				if( soundText.Text.IndexOf(".raw") <= 0 || !soundText.Text.EndsWith(".raw"))
				{
					errorMessage.Text = "Sound should be named with .raw extension!";
					return;
				}

				SoundsDb.add(soundText.Text);

				if( action_id == -1)
				{
					// a new action's unsaved input stays: the sound only joins its list
					soundToPlay.Items.Add(soundText.Text);
				}
				else
				{
					action_id = int.Parse(actionsList.SelectedValue);
					bindOnce();
					actionsList.SelectedValue = action_id.ToString();
					bindControls();
				}

				// The success reminder reuses errorMessage, and the text box is then cleared for
				// the next entry.
				errorMessage.Text = "Reminder: The .raw sound file must be manually placed on all CallManager TFTP servers!";
				soundText.Text = "";

			}
			catch(Exception ex)
			{
				Configuration.logger.LogError(ex);
				errorMessage.Text = ex.Message;
			}
		}


		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			// InitializeComponent attaches Page_Load before base.OnInit runs.
			base.OnInit(e);
		}
		
		/// <summary>
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
            this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}
}
