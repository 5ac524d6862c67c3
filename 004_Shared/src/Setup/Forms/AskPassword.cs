/*
 * Shows a modal password dialog from its constructor, which returns only after the dialog closes,
 * so password is ready at once.
 */
using System;
using System.Windows.Forms;

namespace Shared.Setup.Forms
{
	/// <summary>
	/// Asks for a password in a modal dialog as soon as it is made; password is what was typed, or
	/// "" when the dialog was cancelled.
	/// </summary>
	public class AskPassword : Form
	{
		private System.Windows.Forms.Label prompt;
		private System.Windows.Forms.Label label;
		private System.Windows.Forms.TextBox passwordBox;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;

		public AskPassword(string promptText, string labelText)
		{
			InitializeComponent();
			prompt.Text = promptText;
			label.Text = labelText;
			// Enter and Escape act as OK and Cancel through AcceptButton and CancelButton.
			ShowDialog();
		}

		public string password
		{
			get
			{
				return DialogResult == DialogResult.OK ? passwordBox.Text : "";
			}
		}

		private void InitializeComponent()
		{
			this.prompt = new System.Windows.Forms.Label();
			this.label = new System.Windows.Forms.Label();
			this.passwordBox = new System.Windows.Forms.TextBox();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			this.prompt.Location = new System.Drawing.Point(16, 12);
			this.prompt.Size = new System.Drawing.Size(256, 16);
			this.label.Location = new System.Drawing.Point(16, 40);
			this.label.Size = new System.Drawing.Size(72, 16);
			this.passwordBox.Location = new System.Drawing.Point(88, 38);
			this.passwordBox.Name = "passwordBox";
			this.passwordBox.PasswordChar = '*';
			this.passwordBox.Size = new System.Drawing.Size(184, 20);
			this.btnOK.Location = new System.Drawing.Point(112, 72);
			this.btnOK.Name = "btnOK";
			this.btnOK.Text = "OK";
			this.btnOK.DialogResult = DialogResult.OK;
			this.btnCancel.Location = new System.Drawing.Point(196, 72);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Text = "Cancel";
			this.btnCancel.DialogResult = DialogResult.Cancel;
			this.AcceptButton = this.btnOK;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(288, 108);
			this.Controls.Add(this.prompt);
			this.Controls.Add(this.label);
			this.Controls.Add(this.passwordBox);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.btnCancel);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.StartPosition = FormStartPosition.CenterParent;
			this.ResumeLayout(false);
		}
	}
}
