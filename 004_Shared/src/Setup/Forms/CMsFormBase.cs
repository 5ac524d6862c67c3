/*
 * Setup wizard page that takes up to five call manager addresses and one version choice.
 * validateFields resolves each filled box through NetTools.getHostIP, moves the distinct results
 * to the top boxes in entry order and clears the rest. The four version check boxes uncheck one
 * another, so at most one stays checked.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Configuration;
using System.Windows.Forms;

using Shared;
using Shared.Net;

namespace Shared.Setup.Forms
{
	public class CMsFormBase : Template
	{
		protected System.Windows.Forms.Label label1;
		protected System.Windows.Forms.Label label2;
		protected System.Windows.Forms.Label label3;
		protected System.Windows.Forms.Label label4;
		protected System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label CMVersionLabel;

		protected System.Windows.Forms.TextBox callManager1;
		protected System.Windows.Forms.TextBox callManager2;
		protected System.Windows.Forms.TextBox callManager3;
		protected System.Windows.Forms.TextBox callManager4;
		protected System.Windows.Forms.TextBox callManager5;

		protected System.Windows.Forms.CheckBox callManagerVer3;
		protected System.Windows.Forms.CheckBox callManagerVer4;
		protected System.Windows.Forms.CheckBox callManagerVer5;
		protected System.Windows.Forms.CheckBox callManagerVerCME;

		public CMsFormBase()
		{
			InitializeComponent();
		}

		public override bool validateFields()
		{
			TextBox[] callManager = {
										callManager1,
										callManager2,
										callManager3,
										callManager4,
										callManager5
									};

			int newCM = 0;
			// Box i is always read before any write can reach it, because results land in slot
			// newCM-1 and newCM never exceeds i+1.
			for (int i=0; i<5; i++)
			{
				if (callManager[i].Text.Trim() != "")
				{
					string callManagerAddress;
					try
					{
						// A lookup that throws is handled like one that returns null: the entry is
						// reported and dropped.
						callManagerAddress = Shared.Net.NetTools.getHostIP(callManager[i].Text);
					}
					catch
					{
						callManagerAddress = null;
					}

					bool found = false;
					// Compares against the already rewritten top boxes, so names that resolve to
					// the same address keep only the first. For example, boxes "a", "", "a" end
					// with one address in box 1 and boxes 2 to 5 emptied.
					for (int j=0; j<newCM; j++)
					{
						if (callManager[j].Text == callManagerAddress)
						{
							found = true;
						}
					}

					if (callManagerAddress != null)
					{
						if (!found)
						{
							newCM++;

							callManager[newCM-1].Text = callManagerAddress;
						}
					}
					else
					{
						// The message does not stop validation; the unresolved entry is simply not
						// kept.
						MessageBox.Show(string.Format("Unknown address {0}.",callManager[i].Text));
					}
				}
			}

			for (int i=newCM; i<5; i++)
			{
				callManager[i].Text = "";
			}

			// Fails only when no entry resolved, including when all five boxes were blank.
			if (newCM == 0)
			{
				MessageBox.Show("Please enter at least one valid call manager address.", "Configuration");
				return false;
			}
			return true;
		}

		private void callManagerVer3_CheckedChanged(object sender, EventArgs e)
		{
			// Setting another box to false raises its handler too, which does nothing because that
			// box is now unchecked.
			if (callManagerVer3.Checked)
			{
				callManagerVer4.Checked = false;
				callManagerVer5.Checked = false;
				callManagerVerCME.Checked = false;
			}
		}

		private void callManagerVer4_CheckedChanged(object sender, EventArgs e)
		{
			if (callManagerVer4.Checked)
			{
				callManagerVer3.Checked = false;
				callManagerVer5.Checked = false;
				callManagerVerCME.Checked = false;
			}
		}

		private void callManagerVer5_CheckedChanged(object sender, EventArgs e)
		{
			if (callManagerVer5.Checked)
			{
				callManagerVer3.Checked = false;
				callManagerVer4.Checked = false;
				callManagerVerCME.Checked = false;
			}
			
		}

		private void callManagerVerCME_CheckedChanged(object sender, EventArgs e)
		{
			if (callManagerVerCME.Checked)
			{
				callManagerVer3.Checked = false;
				callManagerVer4.Checked = false;
				callManagerVer5.Checked = false;
			}
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.callManager1 = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.callManager2 = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.callManager3 = new System.Windows.Forms.TextBox();
			this.label3 = new System.Windows.Forms.Label();
			this.callManager4 = new System.Windows.Forms.TextBox();
			this.label4 = new System.Windows.Forms.Label();
			this.callManager5 = new System.Windows.Forms.TextBox();
			this.label5 = new System.Windows.Forms.Label();
			this.callManagerVer5 = new System.Windows.Forms.CheckBox();
			this.callManagerVer3 = new System.Windows.Forms.CheckBox();
			this.callManagerVerCME = new System.Windows.Forms.CheckBox();
			this.CMVersionLabel = new System.Windows.Forms.Label();
			this.callManagerVer4 = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// callManager1
			// 
			this.callManager1.Location = new System.Drawing.Point(272, 132);
			this.callManager1.Name = "callManager1";
			this.callManager1.Size = new System.Drawing.Size(248, 20);
			this.callManager1.TabIndex = 1;
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(272, 116);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(248, 16);
			this.label1.TabIndex = 8;
			this.label1.Text = "Primary CM (1):";
			// 
			// callManager2
			// 
			this.callManager2.Location = new System.Drawing.Point(272, 174);
			this.callManager2.Name = "callManager2";
			this.callManager2.Size = new System.Drawing.Size(248, 20);
			this.callManager2.TabIndex = 2;
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(272, 158);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(248, 16);
			this.label2.TabIndex = 10;
			this.label2.Text = "Secondary CM (2):";
			// 
			// callManager3
			// 
			this.callManager3.Location = new System.Drawing.Point(272, 216);
			this.callManager3.Name = "callManager3";
			this.callManager3.Size = new System.Drawing.Size(248, 20);
			this.callManager3.TabIndex = 3;
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(272, 200);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(248, 16);
			this.label3.TabIndex = 12;
			this.label3.Text = "Secondary CM (3):";
			// 
			// callManager4
			// 
			this.callManager4.Location = new System.Drawing.Point(272, 258);
			this.callManager4.Name = "callManager4";
			this.callManager4.Size = new System.Drawing.Size(248, 20);
			this.callManager4.TabIndex = 4;
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(272, 242);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(248, 16);
			this.label4.TabIndex = 14;
			this.label4.Text = "Secondary CM (4):";
			// 
			// callManager5
			// 
			this.callManager5.Location = new System.Drawing.Point(272, 300);
			this.callManager5.Name = "callManager5";
			this.callManager5.Size = new System.Drawing.Size(248, 20);
			this.callManager5.TabIndex = 5;
			// 
			// label5
			// 
			this.label5.Location = new System.Drawing.Point(272, 284);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(248, 16);
			this.label5.TabIndex = 16;
			this.label5.Text = "Secondary CM (5):";
			// 
			// callManagerVer5
			// 
			this.callManagerVer5.Location = new System.Drawing.Point(382, 90);
			this.callManagerVer5.Name = "callManagerVer5";
			this.callManagerVer5.Size = new System.Drawing.Size(99, 16);
			this.callManagerVer5.TabIndex = 105;
			this.callManagerVer5.Text = "5.x/6.x/7.x/8.x";
			this.callManagerVer5.CheckedChanged += new System.EventHandler(this.callManagerVer5_CheckedChanged);
			// 
			// callManagerVer3
			// 
			this.callManagerVer3.Location = new System.Drawing.Point(288, 90);
			this.callManagerVer3.Name = "callManagerVer3";
			this.callManagerVer3.Size = new System.Drawing.Size(40, 16);
			this.callManagerVer3.TabIndex = 106;
			this.callManagerVer3.Text = "3.x";
			this.callManagerVer3.CheckedChanged += new System.EventHandler(this.callManagerVer3_CheckedChanged);
			// 
			// callManagerVerCME
			// 
			this.callManagerVerCME.Location = new System.Drawing.Point(484, 90);
			this.callManagerVerCME.Name = "callManagerVerCME";
			this.callManagerVerCME.Size = new System.Drawing.Size(59, 16);
			this.callManagerVerCME.TabIndex = 107;
			this.callManagerVerCME.Text = "CME";
			this.callManagerVerCME.CheckedChanged += new System.EventHandler(this.callManagerVerCME_CheckedChanged);
			// 
			// CMVersionLabel
			// 
			this.CMVersionLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.CMVersionLabel.Location = new System.Drawing.Point(272, 69);
			this.CMVersionLabel.Name = "CMVersionLabel";
			this.CMVersionLabel.Size = new System.Drawing.Size(248, 19);
			this.CMVersionLabel.TabIndex = 108;
			this.CMVersionLabel.Text = "Communications Manager Version:";
			this.CMVersionLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// callManagerVer4
			// 
			this.callManagerVer4.Location = new System.Drawing.Point(335, 90);
			this.callManagerVer4.Name = "callManagerVer4";
			this.callManagerVer4.Size = new System.Drawing.Size(40, 16);
			this.callManagerVer4.TabIndex = 109;
			this.callManagerVer4.Text = "4.x";
			this.callManagerVer4.CheckedChanged += new System.EventHandler(this.callManagerVer4_CheckedChanged);
			// 
			// CMsFormBase
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(576, 394);
			this.Controls.Add(this.callManagerVer4);
			this.Controls.Add(this.CMVersionLabel);
			this.Controls.Add(this.callManagerVerCME);
			this.Controls.Add(this.callManagerVer3);
			this.Controls.Add(this.callManagerVer5);
			this.Controls.Add(this.callManager5);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.callManager4);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.callManager3);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.callManager2);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.callManager1);
			this.Controls.Add(this.label1);
			this.Name = "CMsFormBase";
			this.Controls.SetChildIndex(this.title, 0);
			this.Controls.SetChildIndex(this.btnNext, 0);
			this.Controls.SetChildIndex(this.btnCancel, 0);
			this.Controls.SetChildIndex(this.btnBack, 0);
			this.Controls.SetChildIndex(this.description, 0);
			this.Controls.SetChildIndex(this.label1, 0);
			this.Controls.SetChildIndex(this.callManager1, 0);
			this.Controls.SetChildIndex(this.label2, 0);
			this.Controls.SetChildIndex(this.callManager2, 0);
			this.Controls.SetChildIndex(this.label3, 0);
			this.Controls.SetChildIndex(this.callManager3, 0);
			this.Controls.SetChildIndex(this.label4, 0);
			this.Controls.SetChildIndex(this.callManager4, 0);
			this.Controls.SetChildIndex(this.label5, 0);
			this.Controls.SetChildIndex(this.callManager5, 0);
			this.Controls.SetChildIndex(this.callManagerVer5, 0);
			this.Controls.SetChildIndex(this.callManagerVer3, 0);
			this.Controls.SetChildIndex(this.callManagerVerCME, 0);
			this.Controls.SetChildIndex(this.CMVersionLabel, 0);
			this.Controls.SetChildIndex(this.callManagerVer4, 0);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}
}
