/*
 * Runs a three-step wizard page that shows one panel per step and moves between the steps with
 * Previous and Next buttons. The current step is kept as a string in ViewState. It is seeded from
 * the "step" query value on first load and defaults to "1". Each click saves the step being left
 * through that step's own control, moves one step within 1 to MAX_STEP, and then redraws. When the
 * trigger choice or the action list changes, the third step reloads its actions.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Xml.XPath;

using Shared;
using Shared.Net;

using CallAlert.Modules.TriggerWizard;

namespace CallAlert
{
	/// <summary>
	/// Wizard page for setting up call alert triggers and their actions.
	/// </summary>
	public class CallAlertWizard : System.Web.UI.Page
	{
		/// <summary>
		/// Upper bound used by next_OnClick, so a Next click on step 3 keeps the step at 3.
		/// </summary>
		private const int MAX_STEP = 3;

		protected TriggerStep triggerStep;
		protected ActionEditor actionEditor;
		protected TriggerActionsStep triggerActionsStep;

		protected System.Web.UI.HtmlControls.HtmlForm Form1;
		protected System.Web.UI.WebControls.Panel step1Panel;
		protected System.Web.UI.WebControls.Panel step2Panel;
		protected System.Web.UI.WebControls.Panel step3Panel;
		protected System.Web.UI.WebControls.Button previousButton;
		protected System.Web.UI.WebControls.Button nextButton;

		protected void Page_Load(object sender, System.EventArgs e)
		{
			if (!IsPostBack)
			{
				// A query value other than "1", "2" or "3" makes showCurrentStep throw from its
				// default case.
				if (Request["step"] != null)
					ViewState["step"] = Request["step"];

				showCurrentStep();
			}
		}
		protected void next_OnClick(object sender, System.EventArgs e) {
			// The save runs before the step changes, so it uses the control of the panel being
			// left. For example, on step 2 the actionEditor saves and the step then becomes 3.
			saveCurrentStep();

			int currentStep = int.Parse(ViewState["step"].ToString());
			if (currentStep >= MAX_STEP)
				ViewState["step"] = MAX_STEP.ToString();
			else
				ViewState["step"] = (currentStep + 1).ToString();

			showCurrentStep();
		}

		protected void previous_OnClick(object sender, System.EventArgs e) {
			saveCurrentStep();

			int currentStep = int.Parse(ViewState["step"].ToString());
			// This keeps the step at its lower bound, so a Previous click on step 1 stays on step
			// 1.
			if (currentStep <= 1)
				ViewState["step"] = "1";
			else
				ViewState["step"] = (currentStep - 1).ToString();

			showCurrentStep();
		}

		private void saveCurrentStep() {
			switch (ViewState["step"].ToString()) {
				case "1": {
					triggerStep.save();
					break;
				}
				case "2": {
					actionEditor.save();
					break;
				}
				case "3": {
					triggerActionsStep.save();
					break;
				}
				default: {
					throw new Exception("Unexpected error: Unknown step: " +
						ViewState["step"].ToString());
				}
			}
		}

		private void showCurrentStep() {
			// With no query value on first load, the wizard starts at step 1.
			if (ViewState["step"] == null)
				ViewState["step"] = "1";

			// Turn all panels off, we'll turn the one back on.
			step1Panel.Visible = false;
			step2Panel.Visible = false;
			step3Panel.Visible = false;

			// Both buttons are enabled first and one is disabled at each end: Previous on step 1
			// and Next on step 3.
			nextButton.Enabled = true;
			previousButton.Enabled = true;

			switch (ViewState["step"].ToString()) {
				case "1": {
					step1Panel.Visible = true;
					previousButton.Enabled = false;
					break;
				}
				case "2": {
					step2Panel.Visible = true;
					break;
				}
				case "3": {
					step3Panel.Visible = true;
					nextButton.Enabled = false;
					break;
				}
				default: {
					throw new Exception("Unexpected error: Unknown step: " +
						ViewState["step"].ToString());
				}
			}
		}

		/// <summary>
		/// The third step reloads its list, so it shows the actions of the trigger just picked.
		/// </summary>
		private void triggerStep_currentTriggerChangedEvent(int trigger_id) {
			// Reload the actions for the new trigger.
			triggerActionsStep.loadActionsForCurrentTrigger();
		}
		private void actionEditor_actionsChangedEvent() {
			// Reload the actions in the actions step.
			triggerActionsStep.loadActionsForCurrentTrigger();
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
			triggerStep.currentTriggerChangedEvent += new CallAlert.Modules.TriggerWizard.currentTriggerChanged(this.triggerStep_currentTriggerChangedEvent);
			actionEditor.actionsChangedEvent += new CallAlert.Modules.TriggerWizard.actionsChanged(this.actionEditor_actionsChangedEvent);

		}
		#endregion
	}
}
