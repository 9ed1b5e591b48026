/*
 * Checklist dialog for picking a folder's security groups. The caller sets m_aDatabaseGroups and
 * m_SecurityGroups before showing it. Load checks each database group found in the current
 * selection, and OK writes the checked ones back.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace AlreRia
{
	/// <summary>
	/// Chooses a folder's security groups from the database's groups. m_SecurityGroups holds them
	/// separated by ';', in and out.
	/// </summary>
	public class FolderSecurity : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.CheckedListBox lstSecurityGroups;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;

		public string m_SecurityGroups = "";
		public string[] m_aDatabaseGroups = new string[0];

		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.lstSecurityGroups = new System.Windows.Forms.CheckedListBox();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(13, 13);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(132, 13);
			this.label1.TabIndex = 0;
			this.label1.Text = "Folder Security groups:";
			// 
			// lstSecurityGroups
			// 
			this.lstSecurityGroups.CheckOnClick = true;
			this.lstSecurityGroups.FormattingEnabled = true;
			this.lstSecurityGroups.Location = new System.Drawing.Point(16, 32);
			this.lstSecurityGroups.Name = "lstSecurityGroups";
			this.lstSecurityGroups.Size = new System.Drawing.Size(330, 154);
			this.lstSecurityGroups.TabIndex = 1;
			// 
			// btnOK
			// 
			this.btnOK.Location = new System.Drawing.Point(102, 198);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(75, 23);
			this.btnOK.TabIndex = 2;
			this.btnOK.Text = "&OK";
			this.btnOK.UseVisualStyleBackColor = true;
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(183, 198);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(75, 23);
			this.btnCancel.TabIndex = 3;
			this.btnCancel.Text = "&Cancel";
			this.btnCancel.UseVisualStyleBackColor = true;
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// FolderSecurity
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(360, 233);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.lstSecurityGroups);
			this.Controls.Add(this.label1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "FolderSecurity";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Folder Security";
			this.Load += new System.EventHandler(this.FolderSecurity_Load);
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		public FolderSecurity()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		private void FolderSecurity_Load(object sender, System.EventArgs e)
		{
			// Matching is exact and case-sensitive, and selected names missing from
			// m_aDatabaseGroups are not listed, so OK drops them. For example, "Board" with groups
			// Sales, Legal, Board checks only the third item.
			string[] aChecked = m_SecurityGroups.Split(';');
			foreach (string sGroup in m_aDatabaseGroups)
			{
				lstSecurityGroups.Items.Add(sGroup, Array.IndexOf(aChecked, sGroup) >= 0);
			}
		}

		private void btnOK_Click(object sender, System.EventArgs e)
		{
			string[] aChecked = new string[lstSecurityGroups.CheckedItems.Count];
			lstSecurityGroups.CheckedItems.CopyTo(aChecked, 0);
			// Checked items keep list order, so checking Sales then Legal gives "Sales;Legal", and
			// none checked gives an empty string.
			m_SecurityGroups = String.Join(";", aChecked);

			DialogResult = DialogResult.OK;
			Close();
		}

		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
			Close();
		}
	}
}
