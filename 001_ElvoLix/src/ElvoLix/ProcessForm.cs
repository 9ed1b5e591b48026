/*
 * Edits the settings of one scheduled process in a modal dialog. The caller fills the public
 * fields before showing the form; Load copies them into the controls, and Save copies the controls
 * back into the fields, validates them, and closes with DialogResult.OK only when every check
 * passes. The fields are written before validation, so after a failed Save they already hold the
 * edited values. The next run time is recomputed through CreatorSettings.GetNextRun whenever the
 * interval or start date changes. The Test buttons open OLE DB connections with the typed
 * connection string, and the browse and Create buttons pick or create XML files.
 */
using System;
using System.Collections.Generic;
using System.Data.OleDb;
using System.Diagnostics;
using System.Windows.Forms;
using System.IO;

namespace ElvoLix
{
    public partial class ProcessForm : Form
    {
        /// <summary>
        /// Both flags go to and from check boxes: bEnabled to chkEnabled and bBuildDB to chkBuild.
        /// </summary>
        public bool bEnabled = false;
        public bool bBuildDB = false;

        public int nID = -1;
        public string sRemark = "";
        /// <summary>
        /// The interval is in minutes. Save rejects values below 1.
        /// </summary>
        public int nInterval = 60;
        /// <summary>
        /// Both dates are stored as text in the "dd-MM-yyyy HH:mm" format that the pickers also
        /// display. Load reads only sStartDate, and sNextRun is only written by Save.
        /// </summary>
        public string sStartDate = "";
        public string sNextRun = "";

        /// <summary>
        /// This is the path of the XML folder layout that CheckFolderFile validates through
        /// TreeViewSerializer.CheckFile on Save.
        /// </summary>
        public string sFolderFile = "";
        public string sConnectionString = "";

        /// <summary>
        /// The change query must be non-empty on Save. The list file must be non-empty and must
        /// already exist on disk.
        /// </summary>
        public string sChange_query = "";
        public string sChange_list = "";

        /// <summary>
        /// A folder query that starts with "select" is run with #NewValue# substituted. Any other
        /// text is treated as a literal folder name. Save requires only the folder 1 query.
        /// </summary>
        public string sFolder1_query = "";
        public string sFolder2_query = "";

        /// <summary>
        /// The last error is shown read-only. Reset clears only the text box, and the field is
        /// updated on Save.
        /// </summary>
        public string sError = "";

        public ProcessForm()
            {
                InitializeComponent();
            }

        /// <summary>
        /// Setting txtInterval.Text and dtStartDate.Value raises their change events, which already
        /// call UpdateNextRun. The interval is assigned first so that those recomputations see it.
        /// </summary>
        private void ProcessForm_Load(object sender, EventArgs e)
            {
                txtRemark.Text = sRemark;
                chkEnabled.Checked = bEnabled;
                txtInterval.Text = nInterval.ToString();
                // An empty stored start date means the process has not been scheduled yet, so the
                // current time is offered.
                if (sStartDate == "")
                    {
                        dtStartDate.Value = DateTime.Now;
                    }
                else
                    {
                        // A stored date in any other format throws here. The exception is
                        // swallowed, so the picker keeps its designer value.
                        try
                            {
                                dtStartDate.Value = DateTime.ParseExact(sStartDate, "dd-MM-yyyy HH:mm", null);
                            }
                        catch
                            {
                            }
                    }
                // This explicit call covers the cases where ValueChanged did not fire, such as a
                // parsed date equal to the picker's current value or a parse failure.
                UpdateNextRun();
                txtFolderFile.Text = sFolderFile;
                txtConnectionString.Text = sConnectionString;
                txtChangeQuery.Text = sChange_query;
                txtChangeList.Text = sChange_list;
                txtFolder1Query.Text = sFolder1_query;
                txtFolder2Query.Text = sFolder2_query;
                txtError.Text = sError;
                chkBuild.Checked = bBuildDB;
                // The Reset button is enabled only when there is error text to clear.
                btnResetError.Enabled = sError.Length > 0;
            }

        /// <summary>
        /// Recomputes the read-only next-run picker from the interval box and the start picker. The
        /// local variables shadow the nInterval field and the dtNextRun control, so neither field
        /// changes here; the picker is reached through this.dtNextRun.
        /// </summary>
        private void UpdateNextRun()
            {
                try
                    {
                        // An empty box, or text too large for an int such as "99999999999", throws
                        // here. The catch below then leaves the picker showing its previous value.
                        int nInterval = int.Parse(txtInterval.Text);
                        DateTime dtFrom = dtStartDate.Value;
                        DateTime dtNextRun = dtFrom;
                        // GetNextRun reports success by returning true and delivers the result
                        // through the ref argument. On false the picker is left unchanged.
                        if (CreatorSettings.GetNextRun(dtFrom, nInterval, ref dtNextRun))
                            {
                                this.dtNextRun.Value = dtNextRun;
                            }
                    }
                catch
                    {
                    }
            }

        private void btnSave_Click(object sender, EventArgs e)
            {
                try
                    {
                        Cursor = Cursors.WaitCursor;
                        sRemark = txtRemark.Text;
                        bEnabled = chkEnabled.Checked;
                        // If the box is empty or overflows int, this throws. The outer catch shows
                        // "Error saving settings" and leaves the dialog open with the earlier
                        // fields already overwritten.
                        nInterval = int.Parse(txtInterval.Text);
                        sStartDate = dtStartDate.Value.ToString("dd-MM-yyyy HH:mm");
                        // The next run is recomputed so that sNextRun matches the interval and
                        // start date being saved. If GetNextRun fails, the previously shown value
                        // is stored instead.
                        UpdateNextRun();
                        sNextRun = dtNextRun.Value.ToString("dd-MM-yyyy HH:mm");
                        sFolderFile = txtFolderFile.Text;
                        sConnectionString = txtConnectionString.Text;
                        sChange_query = txtChangeQuery.Text;
                        sChange_list = txtChangeList.Text;
                        sFolder1_query = txtFolder1Query.Text;
                        sFolder2_query = txtFolder2Query.Text;
                        sError = txtError.Text;
                        bBuildDB = chkBuild.Checked;
                        // The checks run in a fixed order: interval, folder file, connection
                        // string, change query, list file present and existing, and folder 1
                        // query. The first failure focuses its control, resets the cursor, and
                        // returns without closing the dialog.
                        if (nInterval < 1)
                            {
                                txtInterval.Focus();
                                MessageBox.Show(this, "Invalid Interval defined", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                Cursor = Cursors.Default;
                                return;
                            }
                        // CheckFolderFile shows its own message, so no message box is needed here.
                        if (!CheckFolderFile())
                            {
                                txtFolderFile.Focus();
                                Cursor = Cursors.Default;
                                return;
                            }
                        if (sConnectionString == "")
                            {
                                txtConnectionString.Focus();
                                MessageBox.Show(this, "Connection String not defined", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                Cursor = Cursors.Default;
                                return;
                            }
                        if (sChange_query == "")
                            {
                                txtChangeQuery.Focus();
                                MessageBox.Show(this, "Query not defined", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                Cursor = Cursors.Default;
                                return;
                            }
                        if (sChange_list == "")
                            {
                                txtChangeList.Focus();
                                MessageBox.Show(this, "List file not defined", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                Cursor = Cursors.Default;
                                return;
                            }
                        // The list file must already exist. It can be created beforehand with the
                        // browse button or the Create button.
                        if (!File.Exists(sChange_list))
                            {
                                txtChangeList.Focus();
                                MessageBox.Show(this, "List file does not exist", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                Cursor = Cursors.Default;
                                return;
                            }
                        if (sFolder1_query == "")
                            {
                                txtFolder1Query.Focus();
                                MessageBox.Show(this, "Folder 1 query not defined", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                Cursor = Cursors.Default;
                                return;
                            }
                        Cursor = Cursors.Default;
                        // Setting DialogResult is what tells the caller the fields are valid.
                        // Cancel uses the button's designer DialogResult.Cancel instead.
                        DialogResult = DialogResult.OK;
                        Close();

                    }
                catch (Exception exc)
                    {
                        MessageBox.Show("Error saving settings: " + exc.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        Cursor = Cursors.Default;
                    }
            }

        /// <summary>
        /// Reads the field sFolderFile, not the text box, so it must run after Save has copied the
        /// box into the field. It returns false after showing a message when the path is empty, the
        /// file is missing, the content check fails, or anything throws.
        /// </summary>
        private bool CheckFolderFile()
            {
                try
                    {
                        if (sFolderFile == "")
                            {
                                MessageBox.Show(this, "Folder file not defined", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                return false;
                            }
                        if (!File.Exists(sFolderFile))
                            {
                                MessageBox.Show(this, "Folder file does not exist", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                return false;
                            }
                        // This local shadows the sError field, so a failed content check never
                        // changes the stored last error.
                        string sError = "";
                        // CheckFile returns false on invalid content and writes the reason into
                        // sError, which is then shown as is.
                        if (!TreeViewSerialization.TreeViewSerializer.CheckFile(sFolderFile, ref sError))
                            {
                                MessageBox.Show(this, sError, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                return false;
                            }
                        return true;
                    }
                catch (Exception exc)
                    {
                        MessageBox.Show(this, "Error checking folder file: " + exc.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return false;
                    }
            }

        /// <summary>
        /// Blocks every key that is neither a control key, such as Backspace, nor a numeric
        /// character. A minus sign cannot be typed, but 0 can, and Save rejects it.
        /// </summary>
        private void txtInterval_KeyPress(object sender, KeyPressEventArgs e)
            {
                if (!(Char.IsControl(e.KeyChar) || Char.IsNumber(e.KeyChar)))
                    {
                        e.Handled = true;
                    }
            }

        /// <summary>
        /// CheckFileExists is false, so a new file name can be chosen. DefaultExt and AddExtension
        /// append ".xml" when the typed name has no extension. Cancelling leaves the box unchanged.
        /// </summary>
        private void btnFolderFile_Click(object sender, EventArgs e)
            {
                try
                    {
                        Cursor = Cursors.WaitCursor;
                        OpenFileDialog fd = new OpenFileDialog();
                        fd.FileName = txtFolderFile.Text;
                        fd.DefaultExt = "xml";
                        fd.AddExtension = true;
                        fd.CheckFileExists = false;
                        fd.Filter = "Folder Settings File (*.xml)|*.xml|All files (*.*)|*.*";
                        if (fd.ShowDialog(this) != DialogResult.OK)
                            {
                                Cursor = Cursors.Default;
                                return;
                            }
                        txtFolderFile.Text = fd.FileName;
                        Cursor = Cursors.Default;
                    }
                catch (Exception exc)
                    {
                        Cursor = Cursors.Default;
                        MessageBox.Show("Error browsing for folder file: " + exc.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
            }

        private void btnChangeList_Click(object sender, EventArgs e)
            {
                try
                    {
                        Cursor = Cursors.WaitCursor;
                        OpenFileDialog fd = new OpenFileDialog();
                        fd.FileName = txtChangeList.Text;
                        fd.DefaultExt = "xml";
                        fd.AddExtension = true;
                        fd.CheckFileExists = false;
                        fd.Filter = "Change list File (*.xml)|*.xml|All files (*.*)|*.*";
                        if (fd.ShowDialog(this) != DialogResult.OK)
                            {
                                Cursor = Cursors.Default;
                                return;
                            }
                        // A missing file can be created on the spot. The chosen path is written to
                        // the box even when the user declines or creation fails, so Save will then
                        // stop with "List file does not exist".
                        if (!File.Exists(fd.FileName))
                            {
                                if (MessageBox.Show(this, "File does not exist, create it?", "Create", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                                    {
                                        CreateChangeList(fd.FileName);
                                    }
                            }
                        txtChangeList.Text = fd.FileName;
                        Cursor = Cursors.Default;
                    }
                catch (Exception exc)
                    {
                        Cursor = Cursors.Default;
                        MessageBox.Show("Error browsing for change file: " + exc.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
            }

        /// <summary>
        /// Returns false after showing the error when the file could not be created.
        /// </summary>
        private bool CreateChangeList(string sFilename)
            {
                try
                    {
                        // CreateNewFile signals failure by returning false, and GetError then
                        // supplies the reason.
                        ChangeList l = new ChangeList();
                        if (!l.CreateNewFile(sFilename))
                            {
                                MessageBox.Show("Error creating list file: " + l.GetError(), "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                return false;
                            }
                        return true;
                    }
                catch (Exception exc)
                    {
                        MessageBox.Show("Error creating list file: " + exc.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return false;
                    }
            }

        /// <summary>
        /// Tests only that an OLE DB connection can be opened and closed with the text in the box;
        /// no query is run. The success message appears only if Open does not throw.
        /// </summary>
        private void btnTestConnectionString_Click(object sender, EventArgs e)
            {
                Cursor = Cursors.WaitCursor;
                string sConn = txtConnectionString.Text;
                if (sConn == "")
                    {
                        Cursor = Cursors.Default;
                        txtConnectionString.Focus();
                        MessageBox.Show("No string defined", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }
                try
                    {
                        OleDbConnection db = new OleDbConnection(sConn);
                        db.Open();
                        db.Close();
                        MessageBox.Show("Test returned successfully", "Test", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        Cursor = Cursors.Default;
                }
                catch (Exception exc)
                    {
                        MessageBox.Show("Error: " + exc.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        Cursor = Cursors.Default;
                    }
            }

        /// <summary>
        /// The change query is tested with bTestParameter false, so it needs no #NewValue#
        /// placeholder and no value is asked for.
        /// </summary>
        private void btnTestChangeQuery_Click(object sender, EventArgs e)
            {
                Cursor = Cursors.WaitCursor;
                string sQuery = txtChangeQuery.Text;
                if (sQuery == "")
                    {
                        txtChangeQuery.Focus();
                        MessageBox.Show("No query defined", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        Cursor = Cursors.Default;
                        return;
                    }
                TestQuery(txtConnectionString.Text, sQuery, false);
                Cursor = Cursors.Default;
            }

        /// <summary>
        /// Folder queries are tested with bTestParameter true, so a select query must contain
        /// #NewValue#. The user is asked for a value to substitute.
        /// </summary>
        private void btnTestFolder1Query_Click(object sender, EventArgs e)
            {
                Cursor = Cursors.WaitCursor;
                string sQuery = txtFolder1Query.Text;
                if (sQuery == "")
                    {
                        txtFolder1Query.Focus();
                        MessageBox.Show("No query defined", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        Cursor = Cursors.Default;
                        return;
                    }
                TestQuery(txtConnectionString.Text, sQuery, true);
                Cursor = Cursors.Default;
            }

        private void btnTestFolder2Query_Click(object sender, EventArgs e)
            {
                Cursor = Cursors.WaitCursor;
                string sQuery = txtFolder2Query.Text;
                if (sQuery == "")
                    {
                        txtFolder2Query.Focus();
                        MessageBox.Show("No query defined", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        Cursor = Cursors.Default;
                        return;
                    }
                TestQuery(txtConnectionString.Text, sQuery, true);
                Cursor = Cursors.Default;
            }

        /// <summary>
        /// Runs a query the way a folder query or change query would be tested and reports the
        /// outcome only by message boxes. Every failure path returns after its message, and
        /// exceptions from the database are caught at the end.
        /// </summary>
        private void TestQuery(string sConnString, string sQuery, bool bTestParameter)
            {
                try
                    {
                        if (sConnString == "")
                            {
                                txtConnectionString.Focus();
                                MessageBox.Show("No string defined", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                return;
                            }
                        if (sQuery == "")
                            {
                                MessageBox.Show("No query defined", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                return;
                            }
                        // Only text that starts with "select", ignoring case and leading spaces,
                        // is executed. Any other text is reported as the literal folder name.
                        if (sQuery.Trim().ToLower().StartsWith("select"))
                            {
                                if (bTestParameter)
                                    {
                                        // The presence test ignores case, so "#NEWVALUE#" also
                                        // passes. Cancelling the value dialog aborts the test
                                        // without a message. Example: "SELECT Name FROM T WHERE
                                        // Id='#NewValue#'" with value 42 runs as "SELECT Name FROM
                                        // T WHERE Id='42'".
                                        if (sQuery.ToLower().IndexOf("#newvalue#") == -1)
                                            {
                                                MessageBox.Show("No #NewValue# defined in query", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                                return;
                                            }
                                        AskValueForm f = new AskValueForm();
                                        f.sQuestion = "Please give a value to replace #NewValue#";
                                        f.sTitle = "#NewValue#";
                                        if (f.ShowDialog(this) != DialogResult.OK)
                                            {
                                                return;
                                            }
                                        // The placeholder matches in any letter case, and the rest
                                        // of the query keeps its case. The entered value is
                                        // inserted as typed.
                                        sQuery = System.Text.RegularExpressions.Regex.Replace(sQuery.Trim(), "#newvalue#", m => f.sValue, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                                    }
                                OleDbConnection db = new OleDbConnection(sConnString);
                                // This stays "" when the query returns no rows, so the message
                                // then shows "[]". Only the first column of the first row is read.
                                string sFirstValue = "";
                                try
                                    {
                                        db.Open();
                                        OleDbCommand cmd = new OleDbCommand(sQuery, db);
                                        OleDbDataReader dr = cmd.ExecuteReader();
                                        if (dr.Read())
                                            {
                                                sFirstValue = dr[0].ToString();
                                            }
                                    }
                                finally
                                    {
                                        // The connection is closed even when Open or ExecuteReader
                                        // throws. The exception then reaches the outer catch and
                                        // its message is shown.
                                        db.Close();
                                    }
                                MessageBox.Show("Test returned successfully with first value: [" + sFirstValue + "]", "Test", MessageBoxButtons.OK, MessageBoxIcon.Information);
                            }
                        else
                            {
                                // A non-select value is not an error here; it is only reported
                                // with a warning icon.
                                MessageBox.Show("No query to test, value \"" + sQuery.Trim() + "\" will be used for Alchemy folder name", "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            }

                    }
                catch (Exception exc)
                    {
                        MessageBox.Show("Error: " + exc.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
            }

        /// <summary>
        /// Picking a new start date immediately refreshes the next run time.
        /// </summary>
        private void dtStartDate_ValueChanged(object sender, EventArgs e)
            {
                UpdateNextRun();
            }

        /// <summary>
        /// Leaving the picker recomputes once more, so the shown next run matches the final start
        /// date.
        /// </summary>
        private void dtStartDate_Leave(object sender, EventArgs e)
            {
                UpdateNextRun();
            }

        private void btnFolderXMLApplication_Click(object sender, EventArgs e)
            {
                try
                    {
                        Cursor = Cursors.WaitCursor;
                        // The designer executable is expected beside this program. The layout file
                        // path is quoted so that paths with spaces arrive as one argument. An empty
                        // box passes "".
                        string sPath = Application.ExecutablePath;
                        // DirectoryName gives the folder of the running executable. Process.Start
                        // throws if the designer is missing, and the catch reports it. The call
                        // does not wait for the designer to exit.
                        FileInfo fi = new FileInfo(sPath);
                        sPath = fi.DirectoryName;
                        Process.Start(Path.Combine(sPath, "AlreRia.exe"), "\"" + txtFolderFile.Text + "\"");
                        Cursor = Cursors.Default;
                    }
                catch (Exception exc)
                    {
                        Cursor = Cursors.Default;
                        MessageBox.Show("Error: " + exc.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
            }

        /// <summary>
        /// Creates the list file named in the box without browsing. An empty name is refused, and
        /// an existing file is overwritten only after a Yes. The success message appears only when
        /// CreateChangeList returns true; otherwise it has already shown the error.
        /// </summary>
        private void btnChangeListCreate_Click(object sender, EventArgs e)
            {
                Cursor = Cursors.WaitCursor;
                string sFilename = txtChangeList.Text;
                if (sFilename == "")
                    {
                        MessageBox.Show(this, "No file defined", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        Cursor = Cursors.Default;
                        return;
                    }
                if (File.Exists(sFilename))
                    {
                        if (MessageBox.Show(this, "File exist, overwrite?", "Create", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) != DialogResult.Yes)
                            {
                                Cursor = Cursors.Default;
                                return;
                            }
                    }
                if (CreateChangeList(sFilename))
                    {
                        MessageBox.Show(this, "File created", "Create", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                Cursor = Cursors.Default;
            }

        /// <summary>
        /// Clears only the displayed error. sError is overwritten on Save, so Cancel keeps the
        /// original error.
        /// </summary>
        private void btnResetError_Click(object sender, EventArgs e)
            {
                txtError.Text = "";
                btnResetError.Enabled = false;
            }

        /// <summary>
        /// Each edit recomputes the next run. While the box is empty or invalid, UpdateNextRun
        /// leaves the picker as it was.
        /// </summary>
        private void txtInterval_TextChanged(object sender, EventArgs e)
            {
                UpdateNextRun();

            }
    }
}
