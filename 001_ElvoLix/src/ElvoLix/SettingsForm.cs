/*
 * Dialog that lists the processes in the XML settings file beside the executable and lets the user
 * add, edit, copy and delete them and change the global settings. Each change first reloads the
 * file through LoadSettings, which also rebuilds the list and keeps the selection. It then writes
 * through CreatorSettings and reloads again, so edits apply to the table as it is on disk. Each
 * list row is keyed by its ID text, which the buttons parse back to find the process. ProcessForm
 * and ApplicationSettingsForm collect the values, and this form moves them between those dialogs
 * and the settings.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using System.IO;
using System.Web.UI;

namespace ElvoLix
{
	/// <summary>
	/// Summary description for SettingsForm.
	/// </summary>
	public class SettingsForm : System.Windows.Forms.Form
	{
		#region Form variables
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ListView lstSettings;
		private System.Windows.Forms.Button btnAdd;
		private System.Windows.Forms.Button btnEdit;
		private System.Windows.Forms.Button btnDelete;
		private System.Windows.Forms.Button btnClose;
		private System.Windows.Forms.Button btnCopy;
		private System.Windows.Forms.ImageList imageList1;
		private System.Windows.Forms.Button btnSettings;
		#endregion

		private CreatorSettings Settings = new CreatorSettings(false);
		/// <summary>
		/// Settings live next to the executable with the same base name, e.g. "c:\svc\folder.exe"
		/// gives "c:\svc\folder.xml"; any extension is replaced, ".EXE" too, and the folder keeps
		/// its case.
		/// </summary>
		private string	m_sFilename	= System.IO.Path.ChangeExtension(System.Windows.Forms.Application.ExecutablePath, ".xml");
		
		#region Initialize Form
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion
		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SettingsForm));
			this.label1 = new System.Windows.Forms.Label();
			this.lstSettings = new System.Windows.Forms.ListView();
			this.btnAdd = new System.Windows.Forms.Button();
			this.btnEdit = new System.Windows.Forms.Button();
			this.btnDelete = new System.Windows.Forms.Button();
			this.btnClose = new System.Windows.Forms.Button();
			this.btnCopy = new System.Windows.Forms.Button();
			this.imageList1 = new System.Windows.Forms.ImageList(this.components);
			this.btnSettings = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(9, 50);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(59, 13);
			this.label1.TabIndex = 1;
			this.label1.Text = "Processes:";
			// 
			// lstSettings
			// 
			this.lstSettings.AllowColumnReorder = true;
			this.lstSettings.FullRowSelect = true;
			this.lstSettings.GridLines = true;
			this.lstSettings.HideSelection = false;
			this.lstSettings.Location = new System.Drawing.Point(12, 67);
			this.lstSettings.Name = "lstSettings";
			this.lstSettings.Size = new System.Drawing.Size(439, 138);
			this.lstSettings.Sorting = System.Windows.Forms.SortOrder.Ascending;
			this.lstSettings.TabIndex = 2;
			this.lstSettings.UseCompatibleStateImageBehavior = false;
			this.lstSettings.View = System.Windows.Forms.View.Details;
			this.lstSettings.DoubleClick += new System.EventHandler(this.lstSettings_DoubleClick);
			this.lstSettings.SelectedIndexChanged += new System.EventHandler(this.lstSettings_SelectedIndexChanged);
			// 
			// btnAdd
			// 
			this.btnAdd.Location = new System.Drawing.Point(12, 211);
			this.btnAdd.Name = "btnAdd";
			this.btnAdd.Size = new System.Drawing.Size(75, 23);
			this.btnAdd.TabIndex = 3;
			this.btnAdd.Text = "&Add";
			this.btnAdd.UseVisualStyleBackColor = true;
			this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
			// 
			// btnEdit
			// 
			this.btnEdit.Location = new System.Drawing.Point(93, 211);
			this.btnEdit.Name = "btnEdit";
			this.btnEdit.Size = new System.Drawing.Size(75, 23);
			this.btnEdit.TabIndex = 4;
			this.btnEdit.Text = "&Edit";
			this.btnEdit.UseVisualStyleBackColor = true;
			this.btnEdit.Click += new System.EventHandler(this.btnEdit_Click);
			// 
			// btnDelete
			// 
			this.btnDelete.Location = new System.Drawing.Point(174, 211);
			this.btnDelete.Name = "btnDelete";
			this.btnDelete.Size = new System.Drawing.Size(75, 23);
			this.btnDelete.TabIndex = 5;
			this.btnDelete.Text = "&Delete";
			this.btnDelete.UseVisualStyleBackColor = true;
			this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
			// 
			// btnClose
			// 
			this.btnClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnClose.Location = new System.Drawing.Point(376, 211);
			this.btnClose.Name = "btnClose";
			this.btnClose.Size = new System.Drawing.Size(75, 23);
			this.btnClose.TabIndex = 7;
			this.btnClose.Text = "&Close";
			this.btnClose.UseVisualStyleBackColor = true;
			// 
			// btnCopy
			// 
			this.btnCopy.Location = new System.Drawing.Point(256, 211);
			this.btnCopy.Name = "btnCopy";
			this.btnCopy.Size = new System.Drawing.Size(75, 23);
			this.btnCopy.TabIndex = 6;
			this.btnCopy.Text = "C&opy";
			this.btnCopy.UseVisualStyleBackColor = true;
			this.btnCopy.Click += new System.EventHandler(this.btnCopy_Click);
			// 
			// imageList1
			// 
			this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
			this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
			this.imageList1.Images.SetKeyName(0, "Green_Led.gif");
			this.imageList1.Images.SetKeyName(1, "Grey_Led.gif");
			this.imageList1.Images.SetKeyName(2, "Red_Led.gif");
			// 
			// btnSettings
			// 
			this.btnSettings.Location = new System.Drawing.Point(12, 12);
			this.btnSettings.Name = "btnSettings";
			this.btnSettings.Size = new System.Drawing.Size(75, 23);
			this.btnSettings.TabIndex = 0;
			this.btnSettings.Text = "&Settings...";
			this.btnSettings.UseVisualStyleBackColor = true;
			this.btnSettings.Click += new System.EventHandler(this.btnSettings_Click);
			// 
			// SettingsForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(467, 249);
			this.Controls.Add(this.btnSettings);
			this.Controls.Add(this.btnCopy);
			this.Controls.Add(this.btnClose);
			this.Controls.Add(this.btnDelete);
			this.Controls.Add(this.btnEdit);
			this.Controls.Add(this.btnAdd);
			this.Controls.Add(this.lstSettings);
			this.Controls.Add(this.label1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.Name = "SettingsForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Talmenex Alchemy Folder Creator Services settings";
			this.Load += new System.EventHandler(this.SettingsForm_Load);
			this.ResumeLayout(false);
			this.PerformLayout();
    }
		#endregion

		public SettingsForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		private void SettingsForm_Load(object sender, System.EventArgs e)
		{
			// Create Columns and format
			lstSettings.Columns.Add("ID",			10, HorizontalAlignment.Right);
			// The column order must match the order in which LoadSettings adds subitems after the
			// ID text: Enabled, Remark, Interval, NextRun, Error.
			lstSettings.Columns.Add("Enabled",		10, HorizontalAlignment.Center);
			lstSettings.Columns.Add("Remark");
			lstSettings.Columns.Add("Interval",		10, HorizontalAlignment.Right);
			lstSettings.Columns.Add("Next Run");
			lstSettings.Columns.Add("Error");

			// The image list holds three LEDs, with index 0 green, 1 grey and 2 red; LoadSettings
			// picks one for each row.
			lstSettings.SmallImageList = imageList1;
			
			// Load settings from file and populate table
			LoadSettings();
			
			// Resize columns to fit data
			ResizeColumns();
			
			UpdateButtons();
		}

		private void ResizeColumns()
		{
			try
			{
				// Width of -2 indicates auto-size.
				foreach (ColumnHeader ch in lstSettings.Columns)
				{
					ch.Width = -2;
				}
			}
			catch {}
		}

		private void lstSettings_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			UpdateButtons();	
		}


		private void UpdateButtons()
		{
			// Delete works on any number of selected rows; Edit and Copy need exactly one, because
			// they read SelectedItems[0].
			btnDelete.Enabled	= lstSettings.SelectedItems.Count > 0;
			btnEdit.Enabled		= (lstSettings.SelectedItems.Count == 1);
			btnCopy.Enabled		= (lstSettings.SelectedItems.Count == 1);
		}

		/// <summary>
		/// Rebuilds the list from the file and restores the selection by matching ID text. Callers
		/// run it before each change so the table in Settings matches the file, and it returns
		/// false when the file can't be read.
		/// </summary>
		private bool LoadSettings()
		{
			try
			{
				// Keep selection
				string[] asSelected = new string[lstSettings.SelectedItems.Count];
				int nSelIndex = 0;
				foreach (ListViewItem lvi in lstSettings.SelectedItems)
				{
					asSelected[nSelIndex] = lvi.Text;
					nSelIndex++;
				}
				
				// Reset
				lstSettings.Items.Clear();
							
				// Load settings from file
				if (Settings.LoadSettings(m_sFilename))
				{
                    foreach (DataRow dr in Settings.GetProcesses(""))
					{
						ListViewItem lvi = new ListViewItem(dr["ID"].ToString());
						lvi.SubItems.Add(dr["Enabled"].ToString());
						lvi.SubItems.Add(dr["Remark"].ToString());
						lvi.SubItems.Add(dr["Interval"].ToString());
						lvi.SubItems.Add(dr["NextRun"].ToString());
						lvi.SubItems.Add(dr["Error"].ToString());

						// Set appropriate icon
						int nImageIndex = 0;
						// Error outranks disabled: a row with error text shows red even when it is
						// also disabled (index 2); a disabled row without an error is grey and all
						// others are green.
						if (dr["Enabled"].ToString().ToLower() == "false")
							nImageIndex = 1;
						if (dr["Error"].ToString().Trim().Length > 0)
							nImageIndex = 2;
						lvi.ImageIndex = nImageIndex;

						lstSettings.Items.Add(lvi);
					}
				}
				else
					return false;
				
				// Reselect items
				foreach (string sSelected in asSelected)
				{
					// Selection is restored by ID text, so a row that is no longer in the file is
					// simply not reselected.
					foreach (ListViewItem lvi in lstSettings.Items)
					{
						if (sSelected == lvi.Text)
						{
							lvi.Selected = true;
							break;
						}
					}
				}

				return true;
			}
			catch (Exception ex)
			{
				MessageBox.Show("Error loading settings: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return false;
			}
		}

		/// <summary>
		/// Add opens an empty ProcessForm, and nothing is written unless the dialog returns OK.
		/// </summary>
		private void btnAdd_Click(object sender, System.EventArgs e)
		{
			ProcessForm pf = new ProcessForm();
			if (DialogResult.OK == pf.ShowDialog(this))
			{
				// The file is reloaded before saving, so the new process joins the table as it is
				// on disk now, e.g. after the service disabled a process.
				if (!LoadSettings()) return;
				Settings.SaveProcess(m_sFilename, -1, pf.sRemark, pf.bEnabled, pf.nInterval, pf.sStartDate, pf.sNextRun, pf.sFolderFile, pf.sConnectionString, pf.sChange_query, pf.sChange_list, pf.sFolder1_query, pf.sFolder2_query, pf.sError, pf.bBuildDB);
				LoadSettings();
				ResizeColumns();
				UpdateButtons();
			}
		}

		private void btnEdit_Click(object sender, System.EventArgs e)
		{
			try
			{
				ProcessForm pf = new ProcessForm();

				// Get id# of selected row
				ListViewItem lvi = lstSettings.SelectedItems[0];
				// The row's ID text must parse as an integer; if it doesn't, the catch shows it as
				// an edit error.
				int nRow = Int32.Parse(lvi.Text);
				
				// Load table and get selected row
				LoadSettings();
				DataRow[] adr = Settings.GetProcesses("ID = " + nRow.ToString());
				// If the process has left the file, or its ID matches more than one row, the edit
				// is dropped without a message.
				if (adr.Length != 1) return;
				DataRow dr = adr[0];

				// Populate form with values from table
				pf.nID			= nRow;
				pf.sRemark		= dr["Remark"].ToString();
				try
				{
					pf.bEnabled		= Boolean.Parse(dr["Enabled"].ToString());
				}
				catch{} // ignore and use default
				try
				{
					pf.nInterval	= Int32.Parse(dr["Interval"].ToString());
				}
				catch{} // ignore and use default
				pf.sStartDate	= dr["StartDate"].ToString();
				pf.sNextRun		= dr["NextRun"].ToString();
				pf.sFolderFile			= dr["FolderFile"].ToString();
				pf.sConnectionString	= dr["ConnectionString"].ToString();
				pf.sChange_query		= dr["Change_query"].ToString();
				pf.sChange_list			= dr["Change_list"].ToString();
				pf.sFolder1_query		= dr["Folder1_query"].ToString();
				pf.sFolder2_query		= dr["Folder2_query"].ToString();
				pf.sError		= dr["Error"].ToString();
				try
				{
					pf.bBuildDB		= Boolean.Parse(dr["BuildDB"].ToString());
				}
				catch{} // ignore and use default

				if (DialogResult.OK == pf.ShowDialog(this))
				{
					// Update table and save
					if (!LoadSettings()) return;
					// The original ID is passed back here, unlike Add and Copy, which pass -1.
					Settings.SaveProcess(m_sFilename, pf.nID, pf.sRemark, pf.bEnabled, pf.nInterval, pf.sStartDate, pf.sNextRun, pf.sFolderFile, pf.sConnectionString, pf.sChange_query, pf.sChange_list, pf.sFolder1_query, pf.sFolder2_query, pf.sError, pf.bBuildDB);
					LoadSettings();
					ResizeColumns();
					UpdateButtons();
				}	
			}
			catch (Exception ex)
			{
				MessageBox.Show("Error editing settings: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		private void lstSettings_DoubleClick(object sender, System.EventArgs e)
		{
			// A double-click takes the same path as the Edit button, its error handling included.
			btnEdit_Click(this, null);
		}

		private void btnDelete_Click(object sender, System.EventArgs e)
		{
			if (MessageBox.Show(this, "Delete selected processes?", "Delete", MessageBoxButtons.OKCancel, MessageBoxIcon.Question) != DialogResult.OK) return;

			// Load settings from file
			if (!LoadSettings()) return;

			// Loop through selected items, delete from table, remove from listview
			while (lstSettings.SelectedItems.Count > 0)
			{
				// Each pass takes the first selected item, and removing it shrinks the selection
				// until none is left. Rows are only marked Deleted in the table and reach the file
				// at SaveSettings below.
				ListViewItem lvi = lstSettings.SelectedItems[0];
				int nRow = Int32.Parse(lvi.Text);
				DataRow[] adrDel = Settings.GetProcesses("ID = " + nRow.ToString());
				// A selected ID that no longer matches exactly one row stops the whole delete
				// before anything is saved, and the reload restores the list.
				if (adrDel.Length != 1)
				{
					LoadSettings();
					return;
				}
				adrDel[0].Delete();
				lstSettings.SelectedItems[0].Remove();
			}

			// Now save modified settings
			if (!Settings.SaveSettings(m_sFilename))
			{
				MessageBox.Show("Error saving settings: " + Settings.GetError(), "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}

			// Reload from settings
			LoadSettings();
		}

		private void btnCopy_Click(object sender, System.EventArgs e)
		{
			try
			{
				// Copy fills the dialog from the chosen row but passes -1 as the ID, as Add does,
				// so all values, the error text included, go into the new entry.
				ProcessForm pf = new ProcessForm();

				// Get id# of selected row
				ListViewItem lvi = lstSettings.SelectedItems[0];
				int nRow = Int32.Parse(lvi.Text);
				
				// Load table and get selected row
				LoadSettings();
				DataRow[] adr = Settings.GetProcesses("ID = " + nRow.ToString());
				if (adr.Length != 1) return;
				DataRow dr = adr[0];
				
				// Populate form with values from table
				pf.nID			= -1; // To indicate copy mode
				pf.sRemark		= dr["Remark"].ToString();
				try
				{
					pf.bEnabled		= Boolean.Parse(dr["Enabled"].ToString());
				}
				catch{} // ignore and use default
				try
				{
					pf.nInterval	= Int32.Parse(dr["Interval"].ToString());
				}
				catch{} // ignore and use default
				pf.sStartDate	= dr["StartDate"].ToString();
				pf.sNextRun		= dr["NextRun"].ToString();
				pf.sFolderFile			= dr["FolderFile"].ToString();
				pf.sConnectionString	= dr["ConnectionString"].ToString();
				pf.sChange_query		= dr["Change_query"].ToString();
				pf.sChange_list			= dr["Change_list"].ToString();
				pf.sFolder1_query		= dr["Folder1_query"].ToString();
				pf.sFolder2_query		= dr["Folder2_query"].ToString();
				pf.sError		= dr["Error"].ToString();
				try
				{
					pf.bBuildDB		= Boolean.Parse(dr["BuildDB"].ToString());
				}
				catch{} // ignore and use default

				if (DialogResult.OK == pf.ShowDialog(this))
				{
					// Update table and save
					if (!LoadSettings()) return;
					Settings.SaveProcess(m_sFilename, pf.nID, pf.sRemark, pf.bEnabled, pf.nInterval, pf.sStartDate, pf.sNextRun, pf.sFolderFile, pf.sConnectionString, pf.sChange_query, pf.sChange_list, pf.sFolder1_query, pf.sFolder2_query, pf.sError, pf.bBuildDB);
					LoadSettings();
					ResizeColumns();
					UpdateButtons();
				}	
			}
			catch (Exception ex)
			{
				MessageBox.Show("Error editing settings: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		private void btnSettings_Click(object sender, System.EventArgs e)
		{
			ApplicationSettingsForm af = new ApplicationSettingsForm();
			
			string sValue = "";
			// Settings are reloaded so the dialog shows the values now in the file.
			LoadSettings();
			Settings.GetSetting("AlchemyLicense", ref sValue);
			af.sAlchemyLicense = sValue;
			sValue = "";
			Settings.GetSetting("TimerInterval", ref sValue);
			af.sInterval = sValue;
			sValue = "";
			Settings.GetSetting("TalmenexLicense", ref sValue);
			// An empty TalmenexLicense setting falls back to License.xml in the settings file
			// folder, the same default the service uses at start.
			if (sValue == "")
			{
				FileInfo fi = new FileInfo(m_sFilename);
				sValue = fi.DirectoryName + @"\License.xml";
			}
			af.sLicenseFile = sValue;

			if (af.ShowDialog(this) == DialogResult.OK)
			{
				// Save the settings
				if (!LoadSettings()) return;
				// The license path saved is the one the dialog shows, so a defaulted License.xml
				// path is written back as an explicit setting.
				Settings.SaveSetting(m_sFilename, "AlchemyLicense", af.sAlchemyLicense);
				Settings.SaveSetting(m_sFilename, "TimerInterval", af.sInterval);
				Settings.SaveSetting(m_sFilename, "TalmenexLicense", af.sLicenseFile);
			}
		}
	}
}
