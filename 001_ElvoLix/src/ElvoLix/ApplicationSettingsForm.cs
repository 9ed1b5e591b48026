/*
 * Modal settings dialog for the service: the caller fills the public fields sAlchemyLicense,
 * sInterval and sLicenseFile, shows the form, and reads the fields back when the result is
 * DialogResult.OK. On Load the two drop-down lists are filled with ListItem pairs whose Text is
 * shown and whose Value is stored, and the entries matching the incoming fields are selected. Save
 * copies the selected values and the path back into the fields and closes only when a path is
 * given. Changing either list shows a notice that the service needs a restart.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace ElvoLix
{
	public class ApplicationSettingsForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Button btnSave;
		private System.Windows.Forms.Label lblAlchemyLicense;
		private System.Windows.Forms.ComboBox cmbAlchemyLicense;
		private System.Windows.Forms.Label lblTimerInterval;
		private System.Windows.Forms.ComboBox cmbTimerInterval;
		private System.Windows.Forms.Label lblRestartService;
		private System.Windows.Forms.Label lblLicenseFile;
		private System.Windows.Forms.TextBox txtLicenseFile;
		private System.Windows.Forms.Button btnLicenseFile;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Holds a Value string, not display text; it must equal a Value added in Load
		/// ("Administrator" or "Indexing Station") to be preselected.
		/// </summary>
		public string sAlchemyLicense = "Indexing Station";
		/// <summary>
		/// Interval in seconds as a string; it must match a Value added in Load, such as "60" for
		/// one minute, or Load falls back to that entry.
		/// </summary>
		public string sInterval = "60";
		/// <summary>
		/// Shown in the text box on Load and overwritten on Save, which refuses an empty path.
		/// </summary>
		public string sLicenseFile = "";

		public ApplicationSettingsForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.btnCancel = new System.Windows.Forms.Button();
			this.btnSave = new System.Windows.Forms.Button();
			this.lblAlchemyLicense = new System.Windows.Forms.Label();
			this.cmbAlchemyLicense = new System.Windows.Forms.ComboBox();
			this.lblTimerInterval = new System.Windows.Forms.Label();
			this.cmbTimerInterval = new System.Windows.Forms.ComboBox();
			this.lblRestartService = new System.Windows.Forms.Label();
			this.lblLicenseFile = new System.Windows.Forms.Label();
			this.txtLicenseFile = new System.Windows.Forms.TextBox();
			this.btnLicenseFile = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(169, 154);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(75, 23);
			this.btnCancel.TabIndex = 31;
			this.btnCancel.Text = "&Cancel";
			this.btnCancel.UseVisualStyleBackColor = true;
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// btnSave
			// 
			this.btnSave.Location = new System.Drawing.Point(88, 154);
			this.btnSave.Name = "btnSave";
			this.btnSave.Size = new System.Drawing.Size(75, 23);
			this.btnSave.TabIndex = 30;
			this.btnSave.Text = "&Save";
			this.btnSave.UseVisualStyleBackColor = true;
			this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
			// 
			// lblAlchemyLicense
			// 
			this.lblAlchemyLicense.AutoSize = true;
			this.lblAlchemyLicense.Location = new System.Drawing.Point(12, 16);
			this.lblAlchemyLicense.Name = "lblAlchemyLicense";
			this.lblAlchemyLicense.Size = new System.Drawing.Size(108, 13);
			this.lblAlchemyLicense.TabIndex = 32;
			this.lblAlchemyLicense.Text = "Use Alchemy license:";
			// 
			// cmbAlchemyLicense
			// 
			this.cmbAlchemyLicense.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbAlchemyLicense.FormattingEnabled = true;
			this.cmbAlchemyLicense.Location = new System.Drawing.Point(128, 13);
			this.cmbAlchemyLicense.Name = "cmbAlchemyLicense";
			this.cmbAlchemyLicense.Size = new System.Drawing.Size(193, 21);
			this.cmbAlchemyLicense.TabIndex = 33;
			this.cmbAlchemyLicense.SelectedIndexChanged += new System.EventHandler(this.cmbAlchemyLicense_SelectedIndexChanged);
			// 
			// lblTimerInterval
			// 
			this.lblTimerInterval.AutoSize = true;
			this.lblTimerInterval.Location = new System.Drawing.Point(13, 50);
			this.lblTimerInterval.Name = "lblTimerInterval";
			this.lblTimerInterval.Size = new System.Drawing.Size(112, 13);
			this.lblTimerInterval.TabIndex = 34;
			this.lblTimerInterval.Text = "Service Timer interval:";
			// 
			// cmbTimerInterval
			// 
			this.cmbTimerInterval.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbTimerInterval.FormattingEnabled = true;
			this.cmbTimerInterval.Location = new System.Drawing.Point(128, 47);
			this.cmbTimerInterval.Name = "cmbTimerInterval";
			this.cmbTimerInterval.Size = new System.Drawing.Size(193, 21);
			this.cmbTimerInterval.TabIndex = 35;
			this.cmbTimerInterval.SelectedIndexChanged += new System.EventHandler(this.cmbTimerInterval_SelectedIndexChanged);
			// 
			// lblRestartService
			// 
			this.lblRestartService.AutoSize = true;
			this.lblRestartService.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblRestartService.Location = new System.Drawing.Point(63, 120);
			this.lblRestartService.Name = "lblRestartService";
			this.lblRestartService.Size = new System.Drawing.Size(207, 13);
			this.lblRestartService.TabIndex = 36;
			this.lblRestartService.Text = "Restart service to use new settings";
			this.lblRestartService.Visible = false;
			// 
			// lblLicenseFile
			// 
			this.lblLicenseFile.AutoSize = true;
			this.lblLicenseFile.Location = new System.Drawing.Point(13, 83);
			this.lblLicenseFile.Name = "lblLicenseFile";
			this.lblLicenseFile.Size = new System.Drawing.Size(95, 13);
			this.lblLicenseFile.TabIndex = 37;
			this.lblLicenseFile.Text = "Talmenex license file:";
			// 
			// txtLicenseFile
			// 
			this.txtLicenseFile.Location = new System.Drawing.Point(128, 80);
			this.txtLicenseFile.Name = "txtLicenseFile";
			this.txtLicenseFile.Size = new System.Drawing.Size(156, 20);
			this.txtLicenseFile.TabIndex = 38;
			// 
			// btnLicenseFile
			// 
			this.btnLicenseFile.Location = new System.Drawing.Point(290, 78);
			this.btnLicenseFile.Name = "btnLicenseFile";
			this.btnLicenseFile.Size = new System.Drawing.Size(31, 23);
			this.btnLicenseFile.TabIndex = 39;
			this.btnLicenseFile.Text = "...";
			this.btnLicenseFile.UseVisualStyleBackColor = true;
			this.btnLicenseFile.Click += new System.EventHandler(this.btnLicenseFile_Click);
			// 
			// ApplicationSettingsForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(333, 189);
			this.Controls.Add(this.btnLicenseFile);
			this.Controls.Add(this.txtLicenseFile);
			this.Controls.Add(this.lblLicenseFile);
			this.Controls.Add(this.lblRestartService);
			this.Controls.Add(this.cmbTimerInterval);
			this.Controls.Add(this.lblTimerInterval);
			this.Controls.Add(this.cmbAlchemyLicense);
			this.Controls.Add(this.lblAlchemyLicense);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnSave);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.Name = "ApplicationSettingsForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Service Settings";
			this.Load += new System.EventHandler(this.ApplicationSettingsForm_Load);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		private void ApplicationSettingsForm_Load(object sender, System.EventArgs e)
		{
			// The combo shows each ListItem through ToString, which returns Text, while Value
			// holds the string copied into the fields.
			cmbAlchemyLicense.Items.Add(new System.Web.UI.WebControls.ListItem("Administrator/Build","Administrator"));
			cmbAlchemyLicense.Items.Add(new System.Web.UI.WebControls.ListItem("Indexing station","Indexing Station"));

			// Values are seconds, e.g. "5 minutes" stores 300 and "24 hours" stores 86400.
			cmbTimerInterval.Items.Add(new System.Web.UI.WebControls.ListItem(" 1 second","1"));
			cmbTimerInterval.Items.Add(new System.Web.UI.WebControls.ListItem(" 5 seconds","5"));
			cmbTimerInterval.Items.Add(new System.Web.UI.WebControls.ListItem("10 seconds","10"));
            cmbTimerInterval.Items.Add(new System.Web.UI.WebControls.ListItem("30 seconds", "30"));
			cmbTimerInterval.Items.Add(new System.Web.UI.WebControls.ListItem(" 1 minute" , "60"));
			cmbTimerInterval.Items.Add(new System.Web.UI.WebControls.ListItem(" 2 minutes","120"));
			cmbTimerInterval.Items.Add(new System.Web.UI.WebControls.ListItem(" 5 minutes","300"));
			cmbTimerInterval.Items.Add(new System.Web.UI.WebControls.ListItem("10 minutes","600"));
			cmbTimerInterval.Items.Add(new System.Web.UI.WebControls.ListItem("15 minutes","900"));
			cmbTimerInterval.Items.Add(new System.Web.UI.WebControls.ListItem("30 minutes","1800"));
			cmbTimerInterval.Items.Add(new System.Web.UI.WebControls.ListItem("45 minutes","2700"));
			cmbTimerInterval.Items.Add(new System.Web.UI.WebControls.ListItem(" 1 hour"   ,"3600"));
			cmbTimerInterval.Items.Add(new System.Web.UI.WebControls.ListItem(" 2 hours"  ,"7200"));
			cmbTimerInterval.Items.Add(new System.Web.UI.WebControls.ListItem(" 3 hours"  ,"10800"));
			cmbTimerInterval.Items.Add(new System.Web.UI.WebControls.ListItem(" 6 hours"  ,"21600"));
			cmbTimerInterval.Items.Add(new System.Web.UI.WebControls.ListItem("12 hours"  ,"43200"));
			cmbTimerInterval.Items.Add(new System.Web.UI.WebControls.ListItem("24 hours"  ,"86400"));

			try
			{
				int i=0;
				// Finds the first item whose Value equals sAlchemyLicense exactly, case included;
				// i tracks its position because foreach gives no index.
				foreach(System.Web.UI.WebControls.ListItem item in cmbAlchemyLicense.Items)
				{
					if(item.Value == sAlchemyLicense)
					{
						cmbAlchemyLicense.SelectedIndex = i;
						break;
					}
					i++;
				}
				// No match leaves SelectedIndex at -1; index 1 is the "Indexing Station" entry,
				// the same as the field's default.
				if(cmbAlchemyLicense.SelectedIndex == -1)
				{
					cmbAlchemyLicense.SelectedIndex = 1;
				}
			}
			catch
			{
			}

			try
			{
				int i = 0;
				foreach(System.Web.UI.WebControls.ListItem item in cmbTimerInterval.Items)
				{
					if(item.Value == sInterval)
					{
						cmbTimerInterval.SelectedIndex = i;
						break;
					}
					i++;
				}
				if(cmbTimerInterval.SelectedIndex == -1)
				{
					// Index 4 is the 60-second entry, so an sInterval of "45", which is not in the
					// list, ends up as 60 seconds.
					cmbTimerInterval.SelectedIndex = 4;
				}
			}
			catch
			{
			}
            txtLicenseFile.Text = sLicenseFile;
			// Setting SelectedIndex above fires SelectedIndexChanged, which shows the restart
			// notice; hiding it last means it appears only after the user changes a choice.
			lblRestartService.Visible = false;
		}

		private void btnSave_Click(object sender, System.EventArgs e)
		{
			this.Cursor = Cursors.WaitCursor;

			// Both combos are DropDownList style and Load selects an entry in each, so
			// SelectedItem holds a ListItem here.
			System.Web.UI.WebControls.ListItem item = (System.Web.UI.WebControls.ListItem)cmbAlchemyLicense.SelectedItem;
			sAlchemyLicense = item.Value;
			item = (System.Web.UI.WebControls.ListItem)cmbTimerInterval.SelectedItem;
			sInterval = item.Value;

            sLicenseFile = txtLicenseFile.Text;
            // Both combo values are already copied into the fields before this check, so they hold
            // the new choices even when an empty path keeps the dialog open.
            if (sLicenseFile == "")
            {
                txtLicenseFile.Focus();
                System.Windows.Forms.MessageBox.Show(this, "Please define license file location",
                                "Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                this.Cursor = Cursors.Default;
                // Returning without setting DialogResult keeps the modal dialog open so the user
                // can enter the path.
                return;
            }

			this.Cursor = Cursors.Default;

			// A result of OK is the signal for the caller to read the fields back.
			DialogResult = DialogResult.OK;
			Close();
		}

		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			// The fields keep the values Load was given, unless an earlier Save with an empty path
			// already copied the combo choices into them.
			this.DialogResult = DialogResult.Cancel;
			Close();
		}

		private void cmbAlchemyLicense_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Only makes the notice visible; the new value reaches the caller through Save.
			lblRestartService.Visible = true;
		}

		private void cmbTimerInterval_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			lblRestartService.Visible = true;		
		}

        private void btnLicenseFile_Click(object sender, System.EventArgs e)
        {
            try
            {
                this.Cursor = Cursors.WaitCursor;
                using (System.Windows.Forms.OpenFileDialog oOpenFile = new System.Windows.Forms.OpenFileDialog())
                {
                    // Seeding FileName with the current text opens the dialog at the file already
                    // chosen.
                    oOpenFile.FileName = txtLicenseFile.Text;
                    oOpenFile.DefaultExt = "xml";
                    oOpenFile.AddExtension = true;
                    // The dialog rejects names of files that do not exist, and AddExtension
                    // appends .xml when the user types a name without an extension.
                    oOpenFile.CheckFileExists = true;
                    oOpenFile.Filter = "License File (*.xml)|*.xml|All files (*.*)|*.*";

                    // On Cancel the text box keeps its previous path.
                    if (oOpenFile.ShowDialog(this) != System.Windows.Forms.DialogResult.OK)
                    {
                        this.Cursor = Cursors.Default;
                        return;
                    }

                    txtLicenseFile.Text = oOpenFile.FileName;
                }
                this.Cursor = Cursors.Default;
            }
            catch (System.Exception e2)
            {
                // The cursor is reset on every exit path: cancel, success and failure.
                this.Cursor = Cursors.Default;
                MessageBox.Show("Error browsing for license file: " + e2.Message, "Error",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

        }
	}
}
