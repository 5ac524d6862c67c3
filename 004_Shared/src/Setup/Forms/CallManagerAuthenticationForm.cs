/*
 * Wizard page for the call manager admin user and password. validateFields requires both to be
 * non-blank after trimming. When askPasswordTwice is set, which the constructor does, leaving the
 * password box asks for the password a second time.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Shared.Forms;

namespace Shared.Setup.Forms
{
	public class CallManagerAuthenticationForm : Template
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		protected System.Windows.Forms.TextBox cmAdminUser;
		protected System.Windows.Forms.TextBox cmAdminPassword;
		private string lastValidatedPassword;
		protected bool askPasswordTwice;

		public CallManagerAuthenticationForm()
		{
			InitializeComponent();

			askPasswordTwice = true;
		}

		public override bool validateFields()
		{
			if (cmAdminUser.Text.Trim() == "" ||
				cmAdminPassword.Text.Trim() == "")
			{
				MessageBox.Show("Please enter data in all fields before going to the next step.", "Configuration");
				return false;
			}
			return true;
		}

		private void cmAdminPassword_Leave(object sender, System.EventArgs e)
		{
			if (askPasswordTwice)
			{
				// Re-asks only for a new, non-empty value, so tabbing in and out again does not
				// prompt twice.
				if (cmAdminPassword.Text != "" && cmAdminPassword.Text != lastValidatedPassword)
				{
					AskPassword passwordForm = new AskPassword("Reenter the password.", "Password:");
					if (cmAdminPassword.Text != passwordForm.password)
					{
						MessageBox.Show("The password was not the same. Please try again.");
						cmAdminPassword.Text = "";
						cmAdminPassword.Focus();
					}
				}

				// After a mismatch this records the cleared empty text, so the next value typed
				// will be re-asked.
				lastValidatedPassword = cmAdminPassword.Text;
			}
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.cmAdminUser = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.cmAdminPassword = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// cmAdminUser
			// 
			this.cmAdminUser.Location = new System.Drawing.Point(272, 136);
			this.cmAdminUser.Name = "cmAdminUser";
			this.cmAdminUser.Size = new System.Drawing.Size(248, 20);
			this.cmAdminUser.TabIndex = 1;
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(272, 120);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(248, 16);
			this.label2.TabIndex = 16;
			this.label2.Text = "Call Manager Admin User:";
			// 
			// cmAdminPassword
			// 
			this.cmAdminPassword.Location = new System.Drawing.Point(272, 192);
			this.cmAdminPassword.Name = "cmAdminPassword";
			this.cmAdminPassword.PasswordChar = '*';
			this.cmAdminPassword.Size = new System.Drawing.Size(248, 20);
			this.cmAdminPassword.TabIndex = 3;
			this.cmAdminPassword.Leave += new System.EventHandler(this.cmAdminPassword_Leave);
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(272, 176);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(248, 16);
			this.label1.TabIndex = 104;
			this.label1.Text = "Call Manager Admin Password:";
			// 
			// CallManagerAuthenticationForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(584, 398);
			this.Controls.Add(this.cmAdminPassword);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.cmAdminUser);
			this.Controls.Add(this.label2);
			this.Name = "CallManagerAuthenticationForm";
			this.Controls.SetChildIndex(this.title, 0);
			this.Controls.SetChildIndex(this.btnNext, 0);
			this.Controls.SetChildIndex(this.btnCancel, 0);
			this.Controls.SetChildIndex(this.btnBack, 0);
			this.Controls.SetChildIndex(this.description, 0);
			this.Controls.SetChildIndex(this.label2, 0);
			this.Controls.SetChildIndex(this.cmAdminUser, 0);
			this.Controls.SetChildIndex(this.label1, 0);
			this.Controls.SetChildIndex(this.cmAdminPassword, 0);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
