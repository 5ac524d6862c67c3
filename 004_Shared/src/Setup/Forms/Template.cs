using System;
using System.Windows.Forms;

namespace Shared.Setup.Forms
{
	/// <summary>
	/// A page of the setup wizard: a title and a description over the page's own controls, and
	/// Back, Next and Cancel. Next closes the page with OK only when validateFields accepts it;
	/// Back closes it with Retry and Cancel with Cancel.
	/// </summary>
	public class Template : Form
	{
		protected System.Windows.Forms.Label title;
		protected System.Windows.Forms.Label description;
		protected System.Windows.Forms.Button btnBack;
		protected System.Windows.Forms.Button btnNext;
		protected System.Windows.Forms.Button btnCancel;

		public Template()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Every page is valid unless it says otherwise.
		/// </summary>
		public virtual bool validateFields()
		{
			return true;
		}

		private void btnNext_Click(object sender, System.EventArgs e)
		{
			if (validateFields())
				DialogResult = DialogResult.OK;
		}

		private void InitializeComponent()
		{
			this.title = new System.Windows.Forms.Label();
			this.description = new System.Windows.Forms.Label();
			this.btnBack = new System.Windows.Forms.Button();
			this.btnNext = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			this.title.Font = new System.Drawing.Font(System.Drawing.FontFamily.GenericSansSerif, 10F, System.Drawing.FontStyle.Bold);
			this.title.Location = new System.Drawing.Point(16, 8);
			this.title.Name = "title";
			this.title.Size = new System.Drawing.Size(544, 20);
			this.description.Location = new System.Drawing.Point(16, 32);
			this.description.Name = "description";
			this.description.Size = new System.Drawing.Size(544, 40);
			this.btnBack.Location = new System.Drawing.Point(312, 360);
			this.btnBack.Name = "btnBack";
			this.btnBack.Text = "< Back";
			this.btnBack.DialogResult = DialogResult.Retry;
			this.btnNext.Location = new System.Drawing.Point(392, 360);
			this.btnNext.Name = "btnNext";
			this.btnNext.Text = "Next >";
			this.btnNext.Click += new System.EventHandler(this.btnNext_Click);
			this.btnCancel.Location = new System.Drawing.Point(488, 360);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Text = "Cancel";
			this.btnCancel.DialogResult = DialogResult.Cancel;
			this.ClientSize = new System.Drawing.Size(576, 394);
			this.Controls.Add(this.title);
			this.Controls.Add(this.description);
			this.Controls.Add(this.btnBack);
			this.Controls.Add(this.btnNext);
			this.Controls.Add(this.btnCancel);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.Name = "Template";
			this.ResumeLayout(false);
		}
	}
}
