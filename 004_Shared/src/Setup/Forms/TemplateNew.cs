/*
 * Lays out a fixed-size setup window with icon, title, configuration label, navigation buttons and
 * a status line; Back, Next and Cancel get no handlers or dialog results here, so a subclass must
 * wire them.
 */
using System;
using System.Windows.Forms;

namespace Shared.Setup.Forms
{
	/// <summary>
	/// A one-page setup window: the product icon and a title over the page's own controls, a
	/// label naming what is configured, Back, Next and Cancel (the page gives them their work),
	/// and a status line.
	/// </summary>
	public class TemplateNew : Form
	{
		protected System.Windows.Forms.PictureBox iconPictureBox;
		protected System.Windows.Forms.Label title;
		protected System.Windows.Forms.Label configLabel;
		protected System.Windows.Forms.Button btnBack;
		protected System.Windows.Forms.Button btnNext;
		protected System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Label statusLabel;

		public TemplateNew()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Writes go straight to the label at the bottom left, beside the buttons.
		/// </summary>
		public string status
		{
			get { return statusLabel.Text; }
			set { statusLabel.Text = value; }
		}

		private void InitializeComponent()
		{
			this.iconPictureBox = new System.Windows.Forms.PictureBox();
			this.title = new System.Windows.Forms.Label();
			this.configLabel = new System.Windows.Forms.Label();
			this.btnBack = new System.Windows.Forms.Button();
			this.btnNext = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.statusLabel = new System.Windows.Forms.Label();
			this.SuspendLayout();
			this.iconPictureBox.Location = new System.Drawing.Point(12, 8);
			this.iconPictureBox.Size = new System.Drawing.Size(32, 32);
			this.title.Font = new System.Drawing.Font(System.Drawing.FontFamily.GenericSansSerif, 10F, System.Drawing.FontStyle.Bold);
			this.title.Location = new System.Drawing.Point(52, 8);
			this.title.Size = new System.Drawing.Size(400, 20);
			this.configLabel.Location = new System.Drawing.Point(52, 28);
			this.configLabel.Size = new System.Drawing.Size(400, 16);
			this.btnBack.Location = new System.Drawing.Point(380, 400);
			this.btnBack.Text = "< Back";
			this.btnNext.Location = new System.Drawing.Point(460, 400);
			this.btnNext.Text = "Next >";
			this.btnCancel.Location = new System.Drawing.Point(556, 400);
			this.btnCancel.Text = "Cancel";
			this.statusLabel.Location = new System.Drawing.Point(12, 404);
			this.statusLabel.Size = new System.Drawing.Size(360, 16);
			this.Controls.Add(this.iconPictureBox);
			this.Controls.Add(this.title);
			this.Controls.Add(this.configLabel);
			this.Controls.Add(this.btnBack);
			this.Controls.Add(this.btnNext);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.statusLabel);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.Name = "TemplateNew";
			this.ResumeLayout(false);
		}
	}
}
