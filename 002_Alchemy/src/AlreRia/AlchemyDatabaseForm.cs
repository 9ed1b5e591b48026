/*
 * A modal dialog that picks an Alchemy database file, chooses integrated security or an
 * administrator password, and lists that database's security groups. The caller sets the public
 * fields and Client before showing it. Load copies the fields into the controls, and Save copies
 * the controls back, so the caller reads the fields once the dialog returns OK. Browsing and
 * Refresh both push the current control values into the fields first. They then call UpdateGroups,
 * which queries Client using the fields rather than the controls.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace AlreRia
{
	/// <summary>
	/// Summary description for AlchemyDatabaseForm.
	/// </summary>
	public class AlchemyDatabaseForm : System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label lblAlchemyDatabase;
		private System.Windows.Forms.TextBox txtAlchemyDatabase;
		private System.Windows.Forms.Button btnAlchemyDatabase;
		private System.Windows.Forms.CheckBox chkUseIntegrated;
		private System.Windows.Forms.Label lblAdministratorPassword;
		private System.Windows.Forms.TextBox txtAdministratorPassword;
		private System.Windows.Forms.ListBox lstSecurityGroups;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button btnSave;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Button btnRefresh;

		/// <summary>
		/// Read by UpdateGroups: when true, an empty user name and password are sent instead of the
		/// administrator credentials.
		/// </summary>
		public bool m_bUseIntegratedSecurity;
		public string m_sDatabase = "";
		public string m_sDatabasePassword = "";
		/// <summary>
		/// Starts as an empty array so that the foreach in UpdateGroups has something to walk. It
		/// is replaced through the ref argument of GetDatabaseSecurityGroups.
		/// </summary>
		private string[] m_aDatabaseGroups = new string[0];

		/// <summary>
		/// Must be assigned by the caller; when it is null, UpdateGroups shows an error and leaves
		/// the group list empty.
		/// </summary>
		public Alchemy.AlchemyClient Client;

		private void InitializeComponent()
		{
			this.lblAlchemyDatabase = new System.Windows.Forms.Label();
			this.txtAlchemyDatabase = new System.Windows.Forms.TextBox();
			this.btnAlchemyDatabase = new System.Windows.Forms.Button();
			this.chkUseIntegrated = new System.Windows.Forms.CheckBox();
			this.lblAdministratorPassword = new System.Windows.Forms.Label();
			this.txtAdministratorPassword = new System.Windows.Forms.TextBox();
			this.lstSecurityGroups = new System.Windows.Forms.ListBox();
			this.label1 = new System.Windows.Forms.Label();
			this.btnSave = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.btnRefresh = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lblAlchemyDatabase
			// 
			this.lblAlchemyDatabase.AutoSize = true;
			this.lblAlchemyDatabase.Location = new System.Drawing.Point(13, 13);
			this.lblAlchemyDatabase.Name = "lblAlchemyDatabase";
			this.lblAlchemyDatabase.Size = new System.Drawing.Size(97, 13);
			this.lblAlchemyDatabase.TabIndex = 0;
			this.lblAlchemyDatabase.Text = "Alchemy database:";
			// 
			// txtAlchemyDatabase
			// 
			this.txtAlchemyDatabase.Location = new System.Drawing.Point(116, 10);
			this.txtAlchemyDatabase.Name = "txtAlchemyDatabase";
			this.txtAlchemyDatabase.Size = new System.Drawing.Size(186, 20);
			this.txtAlchemyDatabase.TabIndex = 1;
			// 
			// btnAlchemyDatabase
			// 
			this.btnAlchemyDatabase.Location = new System.Drawing.Point(308, 8);
			this.btnAlchemyDatabase.Name = "btnAlchemyDatabase";
			this.btnAlchemyDatabase.Size = new System.Drawing.Size(38, 23);
			this.btnAlchemyDatabase.TabIndex = 2;
			this.btnAlchemyDatabase.Text = "...";
			this.btnAlchemyDatabase.UseVisualStyleBackColor = true;
			this.btnAlchemyDatabase.Click += new System.EventHandler(this.btnAlchemyDatabase_Click);
			// 
			// chkUseIntegrated
			// 
			this.chkUseIntegrated.AutoSize = true;
			this.chkUseIntegrated.Checked = true;
			this.chkUseIntegrated.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkUseIntegrated.Location = new System.Drawing.Point(16, 46);
			this.chkUseIntegrated.Name = "chkUseIntegrated";
			this.chkUseIntegrated.Size = new System.Drawing.Size(134, 17);
			this.chkUseIntegrated.TabIndex = 3;
			this.chkUseIntegrated.Text = "Use integrated security";
			this.chkUseIntegrated.UseVisualStyleBackColor = true;
			this.chkUseIntegrated.CheckedChanged += new System.EventHandler(this.chkUseIntegrated_CheckedChanged);
			// 
			// lblAdministratorPassword
			// 
			this.lblAdministratorPassword.AutoSize = true;
			this.lblAdministratorPassword.Location = new System.Drawing.Point(34, 70);
			this.lblAdministratorPassword.Name = "lblAdministratorPassword";
			this.lblAdministratorPassword.Size = new System.Drawing.Size(148, 13);
			this.lblAdministratorPassword.TabIndex = 4;
			this.lblAdministratorPassword.Text = "Administrator group password:";
			// 
			// txtAdministratorPassword
			// 
			this.txtAdministratorPassword.Location = new System.Drawing.Point(188, 67);
			this.txtAdministratorPassword.Name = "txtAdministratorPassword";
			this.txtAdministratorPassword.Size = new System.Drawing.Size(158, 20);
			this.txtAdministratorPassword.TabIndex = 5;
			this.txtAdministratorPassword.UseSystemPasswordChar = true;
			// 
			// lstSecurityGroups
			// 
			this.lstSecurityGroups.FormattingEnabled = true;
			this.lstSecurityGroups.Location = new System.Drawing.Point(16, 121);
			this.lstSecurityGroups.Name = "lstSecurityGroups";
			this.lstSecurityGroups.Size = new System.Drawing.Size(330, 69);
			this.lstSecurityGroups.TabIndex = 6;
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(16, 102);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(132, 13);
			this.label1.TabIndex = 7;
			this.label1.Text = "Database Security groups:";
			// 
			// btnSave
			// 
			this.btnSave.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnSave.Location = new System.Drawing.Point(102, 231);
			this.btnSave.Name = "btnSave";
			this.btnSave.Size = new System.Drawing.Size(75, 23);
			this.btnSave.TabIndex = 8;
			this.btnSave.Text = "&Save";
			this.btnSave.UseVisualStyleBackColor = true;
			this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(183, 231);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(75, 23);
			this.btnCancel.TabIndex = 8;
			this.btnCancel.Text = "&Cancel";
			this.btnCancel.UseVisualStyleBackColor = true;
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// btnRefresh
			// 
			this.btnRefresh.Location = new System.Drawing.Point(16, 196);
			this.btnRefresh.Name = "btnRefresh";
			this.btnRefresh.Size = new System.Drawing.Size(75, 23);
			this.btnRefresh.TabIndex = 9;
			this.btnRefresh.Text = "&Refresh";
			this.btnRefresh.UseVisualStyleBackColor = true;
			this.btnRefresh.Click += new System.EventHandler(this.btnRefresh_Click);
			// 
			// AlchemyDatabaseForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(360, 266);
			this.Controls.Add(this.btnRefresh);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnSave);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.lstSecurityGroups);
			this.Controls.Add(this.txtAdministratorPassword);
			this.Controls.Add(this.lblAdministratorPassword);
			this.Controls.Add(this.chkUseIntegrated);
			this.Controls.Add(this.btnAlchemyDatabase);
			this.Controls.Add(this.txtAlchemyDatabase);
			this.Controls.Add(this.lblAlchemyDatabase);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "AlchemyDatabaseForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Alchemy Database";
			this.Load += new System.EventHandler(this.AlchemyDatabaseForm_Load);
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		public AlchemyDatabaseForm()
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
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// The CheckedChanged handler is called directly because assigning Checked the value it
		/// already has (true from the designer) raises no event. Without this call, the password
		/// controls could stay out of step with the checkbox.
		/// </summary>
		private void AlchemyDatabaseForm_Load(object sender, System.EventArgs e)
		{
			txtAlchemyDatabase.Text = m_sDatabase;
			chkUseIntegrated.Checked = m_bUseIntegratedSecurity;
			txtAdministratorPassword.Text = m_sDatabasePassword;

			// update controls
			chkUseIntegrated_CheckedChanged(this, null);
		}

		private void btnAlchemyDatabase_Click(object sender, System.EventArgs e)
		{
			// The wait cursor is reset on the cancel path and again at the end of the method.
			this.Cursor = Cursors.WaitCursor;
			using (OpenFileDialog ODialog = new OpenFileDialog())
			{
				ODialog.FileName = txtAlchemyDatabase.Text;
				ODialog.DefaultExt = "ald";
				ODialog.AddExtension = true;
				// With CheckFileExists set, the dialog returns OK only for an existing path, so
				// m_sDatabase changes only to a file that exists.
				ODialog.CheckFileExists = true;
				ODialog.Filter = "Alchemy database (*.ald)|*.ald|All files (*.*)|*.*";

				if (ODialog.ShowDialog(this) != DialogResult.OK)
				{
					this.Cursor = Cursors.Default;
					return;
				}

				// On OK, the password and the integrated flag are copied into the fields together
				// with the file name, because UpdateGroups reads only the fields.
				m_sDatabasePassword = txtAdministratorPassword.Text;
				m_sDatabase = ODialog.FileName;
			}
			m_bUseIntegratedSecurity = chkUseIntegrated.Checked;

			txtAlchemyDatabase.Text = m_sDatabase;
			UpdateGroups();
			this.Cursor = Cursors.Default;
		}

		private void chkUseIntegrated_CheckedChanged(object sender, System.EventArgs e)
		{
			// The password is only relevant without integrated security, so its label and box are
			// enabled exactly when the box is unchecked.
			lblAdministratorPassword.Enabled = !chkUseIntegrated.Checked;
			txtAdministratorPassword.Enabled = !chkUseIntegrated.Checked;
		}

		/// <summary>
		/// Returns true only when the list was filled. The list is cleared first, so every failure
		/// leaves it empty after a message box. The finally block restores the cursor on all paths.
		/// </summary>
		private bool UpdateGroups()
		{
			// clear list
			try
			{
				this.Cursor = Cursors.WaitCursor;

				lstSecurityGroups.Items.Clear();
				if (Client == null)
				{
					MessageBox.Show(this, "Error: Alchemy object not created", "Error", MessageBoxButtons.OK, MessageBoxIcon.Stop);
					return false;
				}

				if (!Client.IsAlchemyLoaded())
				{
					MessageBox.Show(this, "Error: " + Client.GetError(), "Error", MessageBoxButtons.OK, MessageBoxIcon.Stop);
					return false;
				}

				// get database groups and add to list
				string sTempUserName = "Administrator";
				string sTempPassword = m_sDatabasePassword;
				// For example, with integrated security on, the call sends "" and "". With it off,
				// it sends "Administrator" and m_sDatabasePassword.
				if (m_bUseIntegratedSecurity)
				{
					sTempUserName = "";
					sTempPassword = "";
				}
           
				if (!Client.GetDatabaseSecurityGroups(m_sDatabase, sTempUserName, sTempPassword, ref m_aDatabaseGroups))
				{
					MessageBox.Show(this, "Error: " + Client.GetError(), "Error", MessageBoxButtons.OK, MessageBoxIcon.Stop);
					return false;
				}
				foreach (string sGroup in m_aDatabaseGroups)
				{
					lstSecurityGroups.Items.Add(sGroup);
				}
				return true;
			}
			catch (Exception ex)
			{
				MessageBox.Show(this, "Error: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Stop);
				return false;
			}
			finally
			{
				this.Cursor = Cursors.Default;
			}
		}

		/// <summary>
		/// btnSave has DialogResult.OK, so ShowDialog reports OK after the fields are updated here.
		/// </summary>
		private void btnSave_Click(object sender, System.EventArgs e)
		{
			m_sDatabasePassword = txtAdministratorPassword.Text;
			m_sDatabase = txtAlchemyDatabase.Text;
			m_bUseIntegratedSecurity = chkUseIntegrated.Checked;

			Close();
		}

		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			Close();
		}

		/// <summary>
		/// Lets a path typed by hand be queried without browsing, by syncing the fields from the
		/// controls first.
		/// </summary>
		private void btnRefresh_Click(object sender, System.EventArgs e)
		{
			m_sDatabasePassword = txtAdministratorPassword.Text;
			m_sDatabase = txtAlchemyDatabase.Text;
			m_bUseIntegratedSecurity = chkUseIntegrated.Checked;

			UpdateGroups();
		}

	}
}
