/*
 * Runs a single-window updater for an installed product: on load it reads the installed version
 * and license from the registry, downloads the update manifest, and shows the newest version the
 * license's maintenance period allows. Pressing Upgrade picks either that latest version or a
 * typed "branch:version" and passes it to the RemoteUpdate object. RemoteUpdate reports progress
 * through statusEvent and polls isCancellingCallback for the flag the exit button sets.
 * getMaintenanceEndDate is called from several places, and each call re-reads the license and
 * refreshes the license-details label.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Configuration;
using Shared.Licensing;
using CallAlert;

namespace RemoteUpdate
{
	public class MainForm : Shared.Setup.Forms.TemplateNew
	{		
		// utility controls
		private Button updateButton;
		private Button exitButton;
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Created in MainForm_Load, which fetches the manifest, so onUpdate relies on Load having
		/// completed first.
		/// </summary>
		private RemoteUpdate update;
		
		
		/// <summary>
		/// Set by the exit button and read by the download loop in RemoteUpdate through
		/// isCancellingCallback, so a download can stop between chunks.
		/// </summary>
		private bool isCancelling = false;
		private GroupBox groupBox2;
		private Label label2;
		private GroupBox groupBox3;
		private PictureBox pictureBox1;
		private Label label3;
		private RadioButton latestRadio;
		private Label latestVersionText;
		private RadioButton customRadio;
		private Label currentVersionLabel;
		private TextBox customVersionText;
		private Label label1;
		private GroupBox groupBox1;

		public MainForm()
		{
			InitializeComponent();			

			// The inherited wizard buttons are repurposed: Back is hidden, Cancel exits, and Next
			// starts the upgrade.
			this.btnBack.Visible = false;
			this.btnCancel.Click += new EventHandler(exitButton_Click);

			this.btnNext.Text = "Upgrade";
			this.btnNext.Click += new EventHandler(updateButton_Click);

			this.title.Text= "Software Update Utility";
			this.configLabel.Text= "Update Utility";
		}

		[STAThread]
		static void Main() 
		{
			Application.EnableVisualStyles();
			Application.Run(new MainForm());
		}

		private void updateButton_Click(object sender, System.EventArgs e)
		{		
			onUpdate();
		}

		private void onUpdate()
		{
			try
			{
				// MinValue is the sentinel getMaintenanceEndDate returns when the license has no
				// maintenanceEndDate parameter, so no update is attempted.
				if (getMaintenanceEndDate() == DateTime.MinValue) 
				{
					MessageBox.Show("Your license does not contain maintenance information. Please contact MeldaLor to obtain a new license.");
					return;
				}
				// An expired contract only warns; getLatestVersion still filters out releases
				// dated after the end date.
				if (getMaintenanceEndDate() <= DateTime.Now)
				{
					MessageBox.Show(string.Format("Your maintenance contract has expired on {0}. You will not be able to download versions that are released after maintenance period has ended.", getMaintenanceEndDate().ToShortDateString()));
				}

				this.Cursor = Cursors.WaitCursor;
				string 	selectedBranch;
				Version selectedVersion;
				if (latestRadio.Checked)
				{
					selectedBranch = ConfigurationSettings.AppSettings["defaultBranch"];
					selectedVersion = update.getLatestVersion(selectedBranch, getMaintenanceEndDate());
				}
				else 
					if (customVersionText.Text.IndexOf(":") > 0) 
					{
						selectedBranch = customVersionText.Text.Substring(0, customVersionText.Text.IndexOf(":"));
						selectedVersion = new Version(customVersionText.Text.Substring(customVersionText.Text.IndexOf(":") + 1));
					}
					else 
					{
						selectedBranch = RemoteUpdate.Branch.stable.ToString();
						selectedVersion = new Version(customVersionText.Text);
					}

				update.updateToVersion(selectedBranch, selectedVersion);

				// The flag is checked again after updateToVersion returns, because a cancelled
				// download returns normally rather than throwing.
				if (isCancellingCallback())
				{
					MessageBox.Show("The update was aborted");
				}
				this.Close();
			}
			catch (System.Exception ex) 
			{
				MessageBox.Show("Error: " + ex.Message);				
			}
			finally
			{
				// Restore the cursor.
				this.Cursor = Cursors.Arrow;
				// Runs on success, error or cancellation, so the status line never keeps a stale
				// progress message.
				statusEvent("Ready");
			}
		}

		private void exitButton_Click(object sender, System.EventArgs e)
		{
			// A pending operation is being cancelled.
			isCancelling = true;
			// The application will only terminate 
			// if the operation is cancelled or ends.
			this.Close();
		}

		private void statusEvent(string statusMessage)
		{
			// The work runs on the UI thread, so Refresh forces an immediate repaint; without it
			// progress text would not appear until the handler returned.
			this.status = statusMessage;
			this.Refresh();
		}

		private void customRadio_CheckedChanged(object sender, System.EventArgs e)
		{
			customVersionText.Enabled = customRadio.Checked;
		}

		private bool isCancellingCallback()
		{
			return isCancelling;
		}

		private void MainForm_Load(object sender, System.EventArgs e)
		{
			try
			{

				// CallAlert specific configuration
				string registryBasePath = "";
				// On a 32-bit view of a 64-bit system the product key is looked up under
				// Wow6432Node; getMaintenanceEndDate repeats the same choice.
				if (Shared.Win32Utility.isWow6432())
				{
					registryBasePath = @"Software\Wow6432Node\MeldaLor\";
				}
				else 
				{
					registryBasePath = @"Software\MeldaLor\";
				}


				// A missing setupVersion value falls back to "0.0".
				Version productVersion = new Version(Shared.Registry.read(registryBasePath + "CallAlert", "setupVersion", "0.0"));
				currentVersionLabel.Text = productVersion.ToString();
			
				// The constructor downloads and checks the manifest right away, so network or
				// manifest-version errors land in the outer catch, which closes the form.
				update = new RemoteUpdate(
										new RemoteUpdate.StatusCallback(statusEvent),
										new RemoteUpdate.IsCancellingCallback(isCancellingCallback),
										"CallAlert",
										"Setup",
										productVersion,
										new Uri(CallAlert.Configuration.manifestURL),
										Environment.GetEnvironmentVariable("TEMP"));

				// Branch configuration
				string branch = ConfigurationSettings.AppSettings["defaultBranch"];

				// version/license configuration.
				try
				{
					// License problems are only shown to the user and do not stop the form from
					// loading.
					bool reverify = false;
					Utils.checkApplicationLicense(reverify);
				}
				catch (ActivationRequiredException activationRequiredException)
				{
					System.Windows.Forms.MessageBox.Show(activationRequiredException.Message, "CallAlert");
				}
				catch (MaintenanceExpiredException maintenanceExpiredException)
				{
					System.Windows.Forms.MessageBox.Show(maintenanceExpiredException.Message, "CallAlert");
				}

				Version latestVersion = update.getLatestVersion(branch, getMaintenanceEndDate());
				// getLatestVersion returns 0.0.0 when no manifest entry qualifies, which is shown
				// as "none".
				if (latestVersion.Major == 0 && latestVersion.Minor == 0) 
				{
					latestVersionText.Text = "none";
				}
				else 
				{
					latestVersionText.Text = branch + ":" + latestVersion;
				}

				if (productVersion >= latestVersion)
				{
					System.Windows.Forms.MessageBox.Show("No new updates found");
				}

			} 
			catch (Exception ex) 
			{
				System.Windows.Forms.MessageBox.Show(string.Format("An error has occured: \"{0}\"\n\nYou must download the setup from the site yourself.\nThe program will now exit. ", ex));
				this.Close();
			}
		}

		/// <summary>
		/// Gets the license file location from the registry "Path" value, loads the license, and
		/// fills label2 with its details before returning the parsed end date. It throws if the
		/// license is missing or a date cannot be read.
		/// </summary>
		private DateTime getMaintenanceEndDate()
		{
			string val = "";
			string name = "CallAlert";
			string registryPath;
			string localLicensePath;

			// CallAlert specific configuration
			string registryBasePath = "";
			if (Shared.Win32Utility.isWow6432())
			{
				registryBasePath = @"Software\Wow6432Node\MeldaLor\";
			}
			else 
			{
				registryBasePath = @"Software\MeldaLor\";
			}

			registryPath = @registryBasePath + name;

			localLicensePath = Shared.Registry.read(registryPath, "Path", "");

			Shared.Licensing.License license = ApplicationLicenses.getLicenseFromPath(localLicensePath, name);
			if (license == null)
			{
				throw new Exception("The license file was not found.");
			} 
			string maintenanceDate;

			try 
			{
				maintenanceDate = Utils.getMaintEndDate();
			} catch (Exception ) 
			{
				throw new Exception("Unable to parse maintenanceEndDate");
			}
			Guid licenseId = new Guid(license.xmlParameters["licenseID"].value);
			string customer = license.xmlParameters["customerName"].value.ToString();
			this.label2.Text = string.Format("Application Name: {0}\r\nCustomer Name: {1}\r\nMaint End Date: {2}\r\nMAC Address: {3}\r\nDevice count: {4}\r\nLicense ID: {5}\r\n", "CallAlert", customer, maintenanceDate, CallAlert.Configuration.localMACs[0], CallAlert.Configuration.numberOfPhones, licenseId);
			// A license without a maintenanceEndDate parameter yields DateTime.MinValue, which
			// onUpdate treats as "no maintenance information".
			if (license.xmlParameters["maintenanceEndDate"] != null)
			{
				val = license.xmlParameters["maintenanceEndDate"].value;
			} 
			else
			{				
				return DateTime.MinValue;
			}
			DateTime maintenanceEndDate;
			try 
			{
				// Parsed with en-US rules, so a numeric date is read month first regardless of the
				// machine's culture.
				maintenanceEndDate = DateTime.Parse(val, new System.Globalization.CultureInfo("en-US").DateTimeFormat);
			} catch (Exception ) 
			{
				throw new Exception("Unable to parse maintenanceEndDate");
			}
			return maintenanceEndDate;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Generated Code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.label2 = new System.Windows.Forms.Label();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.label1 = new System.Windows.Forms.Label();
            this.customVersionText = new System.Windows.Forms.TextBox();
            this.currentVersionLabel = new System.Windows.Forms.Label();
            this.customRadio = new System.Windows.Forms.RadioButton();
            this.latestVersionText = new System.Windows.Forms.Label();
            this.latestRadio = new System.Windows.Forms.RadioButton();
            this.label3 = new System.Windows.Forms.Label();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            ((System.ComponentModel.ISupportInitialize)(this.iconPictureBox)).BeginInit();
            this.groupBox2.SuspendLayout();
            this.groupBox3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.label2);
            this.groupBox2.Location = new System.Drawing.Point(337, 39);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(232, 226);
            this.groupBox2.TabIndex = 11;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "License Details";
            // 
            // label2
            // 
            this.label2.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.label2.Location = new System.Drawing.Point(6, 27);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(220, 185);
            this.label2.TabIndex = 10;
            this.label2.Text = "License Details will be filled in here....";
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.pictureBox1);
            this.groupBox3.Controls.Add(this.label3);
            this.groupBox3.Controls.Add(this.latestRadio);
            this.groupBox3.Controls.Add(this.latestVersionText);
            this.groupBox3.Controls.Add(this.customRadio);
            this.groupBox3.Controls.Add(this.currentVersionLabel);
            this.groupBox3.Controls.Add(this.customVersionText);
            this.groupBox3.Controls.Add(this.label1);
            this.groupBox3.Location = new System.Drawing.Point(16, 39);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(301, 226);
            this.groupBox3.TabIndex = 13;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Update Selector";
            // 
            // label1
            // 
            this.label1.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.label1.Location = new System.Drawing.Point(60, 86);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(99, 16);
            this.label1.TabIndex = 5;
            this.label1.Text = "Current version:";
            // 
            // customVersionText
            // 
            this.customVersionText.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.customVersionText.Enabled = false;
            this.customVersionText.Location = new System.Drawing.Point(169, 135);
            this.customVersionText.Name = "customVersionText";
            this.customVersionText.Size = new System.Drawing.Size(100, 23);
            this.customVersionText.TabIndex = 2;
            // 
            // currentVersionLabel
            // 
            this.currentVersionLabel.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.currentVersionLabel.Location = new System.Drawing.Point(169, 86);
            this.currentVersionLabel.Name = "currentVersionLabel";
            this.currentVersionLabel.Size = new System.Drawing.Size(96, 16);
            this.currentVersionLabel.TabIndex = 6;
            this.currentVersionLabel.Text = "Unknown";
            // 
            // customRadio
            // 
            this.customRadio.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.customRadio.Location = new System.Drawing.Point(44, 133);
            this.customRadio.Name = "customRadio";
            this.customRadio.Size = new System.Drawing.Size(115, 24);
            this.customRadio.TabIndex = 1;
            this.customRadio.Text = "Custom version:";
            this.customRadio.UseVisualStyleBackColor = false;
            this.customRadio.CheckedChanged += new System.EventHandler(this.customRadio_CheckedChanged);
            // 
            // latestVersionText
            // 
            this.latestVersionText.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.latestVersionText.Location = new System.Drawing.Point(169, 111);
            this.latestVersionText.Name = "latestVersionText";
            this.latestVersionText.Size = new System.Drawing.Size(99, 16);
            this.latestVersionText.TabIndex = 9;
            this.latestVersionText.Text = "Unknown";
            // 
            // latestRadio
            // 
            this.latestRadio.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.latestRadio.Checked = true;
            this.latestRadio.Location = new System.Drawing.Point(44, 106);
            this.latestRadio.Name = "latestRadio";
            this.latestRadio.Size = new System.Drawing.Size(114, 24);
            this.latestRadio.TabIndex = 0;
            this.latestRadio.TabStop = true;
            this.latestRadio.Text = "Latest available:";
            this.latestRadio.UseVisualStyleBackColor = false;
            // 
            // label3
            // 
            this.label3.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.label3.Location = new System.Drawing.Point(57, 27);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(235, 51);
            this.label3.TabIndex = 11;
            this.label3.Text = "If an update is available the latest available versoin will be shown here.  Press" +
                " the Update button to begin the update.";
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = global::RemoteUpdate.Properties.Resources.realvista_general_reload_32;
            this.pictureBox1.Location = new System.Drawing.Point(19, 27);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(32, 32);
            this.pictureBox1.TabIndex = 12;
            this.pictureBox1.TabStop = false;
            // 
            // groupBox1
            // 
            this.groupBox1.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.groupBox1.Controls.Add(this.groupBox3);
            this.groupBox1.Controls.Add(this.groupBox2);
            this.groupBox1.Location = new System.Drawing.Point(34, 101);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(579, 276);
            this.groupBox1.TabIndex = 126;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Update Utility";
            // 
            // MainForm
            // 
            this.ClientSize = new System.Drawing.Size(644, 432);
            this.Controls.Add(this.groupBox1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "MainForm";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.Text = "MeldaLor Update Utility";
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.Controls.SetChildIndex(this.groupBox1, 0);
            this.Controls.SetChildIndex(this.btnNext, 0);
            this.Controls.SetChildIndex(this.btnCancel, 0);
            this.Controls.SetChildIndex(this.btnBack, 0);
            ((System.ComponentModel.ISupportInitialize)(this.iconPictureBox)).EndInit();
            this.groupBox2.ResumeLayout(false);
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);

		}
		#endregion
	}
}
