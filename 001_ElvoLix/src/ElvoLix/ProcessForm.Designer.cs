namespace ElvoLix
{
    partial class ProcessForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.btnSave = new System.Windows.Forms.Button();
            this.lblRemark = new System.Windows.Forms.Label();
            this.txtRemark = new System.Windows.Forms.TextBox();
            this.chkEnabled = new System.Windows.Forms.CheckBox();
            this.lblInterval = new System.Windows.Forms.Label();
            this.txtInterval = new System.Windows.Forms.TextBox();
            this.lblIntervalMinutes = new System.Windows.Forms.Label();
            this.lblStartDate = new System.Windows.Forms.Label();
            this.dtStartDate = new System.Windows.Forms.DateTimePicker();
            this.lblNextRun = new System.Windows.Forms.Label();
            this.dtNextRun = new System.Windows.Forms.DateTimePicker();
            this.lblFolderFile = new System.Windows.Forms.Label();
            this.txtFolderFile = new System.Windows.Forms.TextBox();
            this.btnFolderFile = new System.Windows.Forms.Button();
            this.lblConnectionString = new System.Windows.Forms.Label();
            this.txtConnectionString = new System.Windows.Forms.TextBox();
            this.lblChangeQuery = new System.Windows.Forms.Label();
            this.txtChangeQuery = new System.Windows.Forms.TextBox();
            this.txtChangeList = new System.Windows.Forms.TextBox();
            this.lblChangeList = new System.Windows.Forms.Label();
            this.btnChangeList = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.lblFolder1Query = new System.Windows.Forms.Label();
            this.txtFolder1Query = new System.Windows.Forms.TextBox();
            this.txtFolder2Query = new System.Windows.Forms.TextBox();
            this.lblFolder2Query = new System.Windows.Forms.Label();
            this.btnTestConnectionString = new System.Windows.Forms.Button();
            this.btnTestChangeQuery = new System.Windows.Forms.Button();
            this.btnTestFolder1Query = new System.Windows.Forms.Button();
            this.btnTestFolder2Query = new System.Windows.Forms.Button();
            this.btnFolderXMLApplication = new System.Windows.Forms.Button();
            this.btnChangeListCreate = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.txtError = new System.Windows.Forms.TextBox();
            this.btnResetError = new System.Windows.Forms.Button();
            this.chkBuild = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // btnSave
            // 
            this.btnSave.Location = new System.Drawing.Point(195, 394);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(75, 23);
            this.btnSave.TabIndex = 34;
            this.btnSave.Text = "&Save";
            this.btnSave.UseVisualStyleBackColor = true;
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            // 
            // lblRemark
            // 
            this.lblRemark.AutoSize = true;
            this.lblRemark.Location = new System.Drawing.Point(12, 38);
            this.lblRemark.Name = "lblRemark";
            this.lblRemark.Size = new System.Drawing.Size(47, 13);
            this.lblRemark.TabIndex = 1;
            this.lblRemark.Text = "Remark:";
            // 
            // txtRemark
            // 
            this.txtRemark.Location = new System.Drawing.Point(152, 35);
            this.txtRemark.Name = "txtRemark";
            this.txtRemark.Size = new System.Drawing.Size(380, 20);
            this.txtRemark.TabIndex = 2;
            // 
            // chkEnabled
            // 
            this.chkEnabled.AutoSize = true;
            this.chkEnabled.Location = new System.Drawing.Point(152, 12);
            this.chkEnabled.Name = "chkEnabled";
            this.chkEnabled.Size = new System.Drawing.Size(105, 17);
            this.chkEnabled.TabIndex = 0;
            this.chkEnabled.Text = "Process enabled";
            this.chkEnabled.UseVisualStyleBackColor = true;
            // 
            // lblInterval
            // 
            this.lblInterval.AutoSize = true;
            this.lblInterval.Location = new System.Drawing.Point(12, 96);
            this.lblInterval.Name = "lblInterval";
            this.lblInterval.Size = new System.Drawing.Size(45, 13);
            this.lblInterval.TabIndex = 6;
            this.lblInterval.Text = "Interval:";
            // 
            // txtInterval
            // 
            this.txtInterval.Location = new System.Drawing.Point(152, 93);
            this.txtInterval.Name = "txtInterval";
            this.txtInterval.Size = new System.Drawing.Size(50, 20);
            this.txtInterval.TabIndex = 7;
            this.txtInterval.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtInterval_KeyPress);
            this.txtInterval.TextChanged += new System.EventHandler(this.txtInterval_TextChanged);
            // 
            // lblIntervalMinutes
            // 
            this.lblIntervalMinutes.AutoSize = true;
            this.lblIntervalMinutes.Location = new System.Drawing.Point(209, 96);
            this.lblIntervalMinutes.Name = "lblIntervalMinutes";
            this.lblIntervalMinutes.Size = new System.Drawing.Size(44, 13);
            this.lblIntervalMinutes.TabIndex = 8;
            this.lblIntervalMinutes.Text = "Minutes";
            // 
            // lblStartDate
            // 
            this.lblStartDate.AutoSize = true;
            this.lblStartDate.Location = new System.Drawing.Point(12, 123);
            this.lblStartDate.Name = "lblStartDate";
            this.lblStartDate.Size = new System.Drawing.Size(56, 13);
            this.lblStartDate.TabIndex = 9;
            this.lblStartDate.Text = "Start after:";
            // 
            // dtStartDate
            // 
            this.dtStartDate.CustomFormat = "dd-MM-yyyy HH:mm";
            this.dtStartDate.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dtStartDate.Location = new System.Drawing.Point(152, 119);
            this.dtStartDate.Name = "dtStartDate";
            this.dtStartDate.Size = new System.Drawing.Size(126, 20);
            this.dtStartDate.TabIndex = 10;
            this.dtStartDate.Value = new System.DateTime(2007, 1, 8, 0, 0, 0, 0);
            this.dtStartDate.ValueChanged += new System.EventHandler(this.dtStartDate_ValueChanged);
            this.dtStartDate.Leave += new System.EventHandler(this.dtStartDate_Leave);
            // 
            // lblNextRun
            // 
            this.lblNextRun.AutoSize = true;
            this.lblNextRun.Location = new System.Drawing.Point(12, 149);
            this.lblNextRun.Name = "lblNextRun";
            this.lblNextRun.Size = new System.Drawing.Size(89, 13);
            this.lblNextRun.TabIndex = 11;
            this.lblNextRun.Text = "Next time to start:";
            // 
            // dtNextRun
            // 
            this.dtNextRun.CustomFormat = "dd-MM-yyyy HH:mm";
            this.dtNextRun.Enabled = false;
            this.dtNextRun.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dtNextRun.Location = new System.Drawing.Point(152, 145);
            this.dtNextRun.Name = "dtNextRun";
            this.dtNextRun.Size = new System.Drawing.Size(126, 20);
            this.dtNextRun.TabIndex = 12;
            this.dtNextRun.Value = new System.DateTime(2007, 1, 8, 0, 0, 0, 0);
            // 
            // lblFolderFile
            // 
            this.lblFolderFile.AutoSize = true;
            this.lblFolderFile.Location = new System.Drawing.Point(12, 184);
            this.lblFolderFile.Name = "lblFolderFile";
            this.lblFolderFile.Size = new System.Drawing.Size(94, 13);
            this.lblFolderFile.TabIndex = 13;
            this.lblFolderFile.Text = "Folder settings file:";
            // 
            // txtFolderFile
            // 
            this.txtFolderFile.Location = new System.Drawing.Point(152, 181);
            this.txtFolderFile.Name = "txtFolderFile";
            this.txtFolderFile.Size = new System.Drawing.Size(264, 20);
            this.txtFolderFile.TabIndex = 14;
            // 
            // btnFolderFile
            // 
            this.btnFolderFile.Location = new System.Drawing.Point(422, 179);
            this.btnFolderFile.Name = "btnFolderFile";
            this.btnFolderFile.Size = new System.Drawing.Size(29, 23);
            this.btnFolderFile.TabIndex = 15;
            this.btnFolderFile.Text = "...";
            this.btnFolderFile.UseVisualStyleBackColor = true;
            this.btnFolderFile.Click += new System.EventHandler(this.btnFolderFile_Click);
            // 
            // lblConnectionString
            // 
            this.lblConnectionString.AutoSize = true;
            this.lblConnectionString.Location = new System.Drawing.Point(12, 244);
            this.lblConnectionString.Name = "lblConnectionString";
            this.lblConnectionString.Size = new System.Drawing.Size(118, 13);
            this.lblConnectionString.TabIndex = 18;
            this.lblConnectionString.Text = "SQL Connection String:";
            // 
            // txtConnectionString
            // 
            this.txtConnectionString.Location = new System.Drawing.Point(152, 241);
            this.txtConnectionString.Name = "txtConnectionString";
            this.txtConnectionString.Size = new System.Drawing.Size(299, 20);
            this.txtConnectionString.TabIndex = 19;
            // 
            // lblChangeQuery
            // 
            this.lblChangeQuery.AutoSize = true;
            this.lblChangeQuery.Location = new System.Drawing.Point(12, 270);
            this.lblChangeQuery.Name = "lblChangeQuery";
            this.lblChangeQuery.Size = new System.Drawing.Size(134, 13);
            this.lblChangeQuery.TabIndex = 21;
            this.lblChangeQuery.Text = "SQL Query for new values:";
            // 
            // txtChangeQuery
            // 
            this.txtChangeQuery.Location = new System.Drawing.Point(152, 267);
            this.txtChangeQuery.Name = "txtChangeQuery";
            this.txtChangeQuery.Size = new System.Drawing.Size(299, 20);
            this.txtChangeQuery.TabIndex = 22;
            // 
            // txtChangeList
            // 
            this.txtChangeList.Location = new System.Drawing.Point(152, 293);
            this.txtChangeList.Name = "txtChangeList";
            this.txtChangeList.Size = new System.Drawing.Size(264, 20);
            this.txtChangeList.TabIndex = 25;
            // 
            // lblChangeList
            // 
            this.lblChangeList.AutoSize = true;
            this.lblChangeList.Location = new System.Drawing.Point(12, 296);
            this.lblChangeList.Name = "lblChangeList";
            this.lblChangeList.Size = new System.Drawing.Size(123, 13);
            this.lblChangeList.TabIndex = 24;
            this.lblChangeList.Text = "New values save list file:";
            // 
            // btnChangeList
            // 
            this.btnChangeList.Location = new System.Drawing.Point(422, 291);
            this.btnChangeList.Name = "btnChangeList";
            this.btnChangeList.Size = new System.Drawing.Size(29, 23);
            this.btnChangeList.TabIndex = 26;
            this.btnChangeList.Text = "...";
            this.btnChangeList.UseVisualStyleBackColor = true;
            this.btnChangeList.Click += new System.EventHandler(this.btnChangeList_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(276, 394);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 35;
            this.btnCancel.Text = "&Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // lblFolder1Query
            // 
            this.lblFolder1Query.AutoSize = true;
            this.lblFolder1Query.Location = new System.Drawing.Point(12, 338);
            this.lblFolder1Query.Name = "lblFolder1Query";
            this.lblFolder1Query.Size = new System.Drawing.Size(79, 13);
            this.lblFolder1Query.TabIndex = 28;
            this.lblFolder1Query.Text = "Folder 1 Name:";
            // 
            // txtFolder1Query
            // 
            this.txtFolder1Query.Location = new System.Drawing.Point(152, 335);
            this.txtFolder1Query.Name = "txtFolder1Query";
            this.txtFolder1Query.Size = new System.Drawing.Size(299, 20);
            this.txtFolder1Query.TabIndex = 29;
            // 
            // txtFolder2Query
            // 
            this.txtFolder2Query.Location = new System.Drawing.Point(152, 361);
            this.txtFolder2Query.Name = "txtFolder2Query";
            this.txtFolder2Query.Size = new System.Drawing.Size(299, 20);
            this.txtFolder2Query.TabIndex = 32;
            // 
            // lblFolder2Query
            // 
            this.lblFolder2Query.AutoSize = true;
            this.lblFolder2Query.Location = new System.Drawing.Point(12, 364);
            this.lblFolder2Query.Name = "lblFolder2Query";
            this.lblFolder2Query.Size = new System.Drawing.Size(79, 13);
            this.lblFolder2Query.TabIndex = 31;
            this.lblFolder2Query.Text = "Folder 2 Name:";
            // 
            // btnTestConnectionString
            // 
            this.btnTestConnectionString.Location = new System.Drawing.Point(457, 239);
            this.btnTestConnectionString.Name = "btnTestConnectionString";
            this.btnTestConnectionString.Size = new System.Drawing.Size(75, 23);
            this.btnTestConnectionString.TabIndex = 20;
            this.btnTestConnectionString.Text = "Test";
            this.btnTestConnectionString.UseVisualStyleBackColor = true;
            this.btnTestConnectionString.Click += new System.EventHandler(this.btnTestConnectionString_Click);
            // 
            // btnTestChangeQuery
            // 
            this.btnTestChangeQuery.Location = new System.Drawing.Point(457, 265);
            this.btnTestChangeQuery.Name = "btnTestChangeQuery";
            this.btnTestChangeQuery.Size = new System.Drawing.Size(75, 23);
            this.btnTestChangeQuery.TabIndex = 23;
            this.btnTestChangeQuery.Text = "Test";
            this.btnTestChangeQuery.UseVisualStyleBackColor = true;
            this.btnTestChangeQuery.Click += new System.EventHandler(this.btnTestChangeQuery_Click);
            // 
            // btnTestFolder1Query
            // 
            this.btnTestFolder1Query.Location = new System.Drawing.Point(457, 333);
            this.btnTestFolder1Query.Name = "btnTestFolder1Query";
            this.btnTestFolder1Query.Size = new System.Drawing.Size(75, 23);
            this.btnTestFolder1Query.TabIndex = 30;
            this.btnTestFolder1Query.Text = "Test";
            this.btnTestFolder1Query.UseVisualStyleBackColor = true;
            this.btnTestFolder1Query.Click += new System.EventHandler(this.btnTestFolder1Query_Click);
            // 
            // btnTestFolder2Query
            // 
            this.btnTestFolder2Query.Location = new System.Drawing.Point(457, 359);
            this.btnTestFolder2Query.Name = "btnTestFolder2Query";
            this.btnTestFolder2Query.Size = new System.Drawing.Size(75, 23);
            this.btnTestFolder2Query.TabIndex = 33;
            this.btnTestFolder2Query.Text = "Test";
            this.btnTestFolder2Query.UseVisualStyleBackColor = true;
            this.btnTestFolder2Query.Click += new System.EventHandler(this.btnTestFolder2Query_Click);
            // 
            // btnFolderXMLApplication
            // 
            this.btnFolderXMLApplication.Location = new System.Drawing.Point(457, 179);
            this.btnFolderXMLApplication.Name = "btnFolderXMLApplication";
            this.btnFolderXMLApplication.Size = new System.Drawing.Size(75, 23);
            this.btnFolderXMLApplication.TabIndex = 16;
            this.btnFolderXMLApplication.Text = "&Design";
            this.btnFolderXMLApplication.UseVisualStyleBackColor = true;
            this.btnFolderXMLApplication.Click += new System.EventHandler(this.btnFolderXMLApplication_Click);
            // 
            // btnChangeListCreate
            // 
            this.btnChangeListCreate.Location = new System.Drawing.Point(457, 291);
            this.btnChangeListCreate.Name = "btnChangeListCreate";
            this.btnChangeListCreate.Size = new System.Drawing.Size(75, 23);
            this.btnChangeListCreate.TabIndex = 27;
            this.btnChangeListCreate.Text = "Create";
            this.btnChangeListCreate.UseVisualStyleBackColor = true;
            this.btnChangeListCreate.Click += new System.EventHandler(this.btnChangeListCreate_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 64);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(54, 13);
            this.label1.TabIndex = 3;
            this.label1.Text = "Last error:";
            // 
            // txtError
            // 
            this.txtError.Location = new System.Drawing.Point(152, 61);
            this.txtError.Name = "txtError";
            this.txtError.ReadOnly = true;
            this.txtError.Size = new System.Drawing.Size(299, 20);
            this.txtError.TabIndex = 4;
            // 
            // btnResetError
            // 
            this.btnResetError.Location = new System.Drawing.Point(457, 59);
            this.btnResetError.Name = "btnResetError";
            this.btnResetError.Size = new System.Drawing.Size(75, 23);
            this.btnResetError.TabIndex = 5;
            this.btnResetError.Text = "&Reset Error";
            this.btnResetError.UseVisualStyleBackColor = true;
            this.btnResetError.Click += new System.EventHandler(this.btnResetError_Click);
            // 
            // chkBuild
            // 
            this.chkBuild.AutoSize = true;
            this.chkBuild.Location = new System.Drawing.Point(152, 208);
            this.chkBuild.Name = "chkBuild";
            this.chkBuild.Size = new System.Drawing.Size(274, 17);
            this.chkBuild.TabIndex = 17;
            this.chkBuild.Text = "Build Captaris Alchemy database after folder creation";
            this.chkBuild.UseVisualStyleBackColor = true;
            // 
            // ProcessForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(547, 446);
            this.Controls.Add(this.chkBuild);
            this.Controls.Add(this.btnResetError);
            this.Controls.Add(this.txtError);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.btnChangeListCreate);
            this.Controls.Add(this.btnFolderXMLApplication);
            this.Controls.Add(this.btnTestFolder2Query);
            this.Controls.Add(this.btnTestFolder1Query);
            this.Controls.Add(this.btnTestChangeQuery);
            this.Controls.Add(this.btnTestConnectionString);
            this.Controls.Add(this.lblFolder2Query);
            this.Controls.Add(this.lblFolder1Query);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.lblChangeQuery);
            this.Controls.Add(this.lblConnectionString);
            this.Controls.Add(this.btnChangeList);
            this.Controls.Add(this.btnFolderFile);
            this.Controls.Add(this.lblChangeList);
            this.Controls.Add(this.lblFolderFile);
            this.Controls.Add(this.dtNextRun);
            this.Controls.Add(this.dtStartDate);
            this.Controls.Add(this.lblNextRun);
            this.Controls.Add(this.lblStartDate);
            this.Controls.Add(this.lblIntervalMinutes);
            this.Controls.Add(this.txtInterval);
            this.Controls.Add(this.lblInterval);
            this.Controls.Add(this.chkEnabled);
            this.Controls.Add(this.txtChangeQuery);
            this.Controls.Add(this.txtFolder2Query);
            this.Controls.Add(this.txtFolder1Query);
            this.Controls.Add(this.txtChangeList);
            this.Controls.Add(this.txtConnectionString);
            this.Controls.Add(this.txtFolderFile);
            this.Controls.Add(this.txtRemark);
            this.Controls.Add(this.lblRemark);
            this.Controls.Add(this.btnSave);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.Name = "ProcessForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Process settings";
            this.Load += new System.EventHandler(this.ProcessForm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Button btnSave;
        private System.Windows.Forms.Label lblRemark;
        private System.Windows.Forms.TextBox txtRemark;
        private System.Windows.Forms.CheckBox chkEnabled;
        private System.Windows.Forms.Label lblInterval;
        private System.Windows.Forms.TextBox txtInterval;
        private System.Windows.Forms.Label lblIntervalMinutes;
        private System.Windows.Forms.Label lblStartDate;
        private System.Windows.Forms.DateTimePicker dtStartDate;
        private System.Windows.Forms.Label lblNextRun;
        private System.Windows.Forms.DateTimePicker dtNextRun;
        private System.Windows.Forms.Label lblFolderFile;
        private System.Windows.Forms.TextBox txtFolderFile;
        private System.Windows.Forms.Button btnFolderFile;
        private System.Windows.Forms.Label lblConnectionString;
        private System.Windows.Forms.TextBox txtConnectionString;
        private System.Windows.Forms.Label lblChangeQuery;
        private System.Windows.Forms.TextBox txtChangeQuery;
        private System.Windows.Forms.TextBox txtChangeList;
        private System.Windows.Forms.Label lblChangeList;
        private System.Windows.Forms.Button btnChangeList;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Label lblFolder1Query;
        private System.Windows.Forms.TextBox txtFolder1Query;
        private System.Windows.Forms.TextBox txtFolder2Query;
        private System.Windows.Forms.Label lblFolder2Query;
        private System.Windows.Forms.Button btnTestConnectionString;
        private System.Windows.Forms.Button btnTestChangeQuery;
        private System.Windows.Forms.Button btnTestFolder1Query;
        private System.Windows.Forms.Button btnTestFolder2Query;
        private System.Windows.Forms.Button btnFolderXMLApplication;
        private System.Windows.Forms.Button btnChangeListCreate;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox txtError;
        private System.Windows.Forms.Button btnResetError;
        private System.Windows.Forms.CheckBox chkBuild;
    }
}
