/*
 * Keeps process jobs and key/value settings in one DataSet, which is saved as XML along with its
 * schema. LoadSettings reads the file if it exists. It then calls CheckSettingsFile, which adds
 * any missing Processes or Settings table or column and writes the file back only if something was
 * added. Run LoadSettings first: the other methods index those tables directly and throw without
 * them. SaveProcess and SaveSetting change one row and then rewrite the whole file. UpdateNextRuns
 * changes NextRun values only in memory, using GetNextRun. GetAlchemyFolder joins two folder
 * parts, each either literal text or the first cell returned by an OLE DB select query.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Windows.Forms;
using System.IO;

namespace ElvoLix
{
	public class CreatorSettings
	{
		/// <summary>
		/// Holds the Processes and Settings tables that every method reads and writes. LoadSettings
		/// replaces it.
		/// </summary>
		private DataSet dsSettings = new DataSet();
		/// <summary>
		/// Records the file last loaded or written. LoadSettings reads it straight after setting
		/// it; the other methods take the file name as a parameter.
		/// </summary>
		private string m_sFilename = "";

		public CreatorSettings(bool bSilent)
		{
			// m_bSilent is static, so the most recently constructed instance decides, for all
			// instances and for the static GetNextRun, whether errors pop up.
			m_bSilent = bSilent;
		}

        /// <summary>
        /// Returns the last message recorded by any instance, because m_sError is static. It is not
        /// cleared when a later call succeeds.
        /// </summary>
        public string GetError()
        {
            return m_sError;
        }

        /// <summary>
        /// Starts as true, so errors raised before any instance is constructed are stored without
        /// showing a dialog.
        /// </summary>
        static bool m_bSilent = true;
        static string m_sError = "";
 
        /// <summary>
        /// Stores the message for GetError and, when not silent, shows it in a modal dialog that
        /// blocks until dismissed.
        /// </summary>
        private static void SetError(string sError )
        {
            m_sError = sError;
            if( !m_bSilent )
                    System.Windows.Forms.MessageBox.Show( sError, "Error", 
                        System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
        }

		public bool LoadSettings(string sFilename)
		{
			try
			{
				// A fresh DataSet drops the tables from any earlier load. If the file is missing,
				// the tables start empty and CheckSettingsFile creates them.
				dsSettings = new DataSet();
				m_sFilename = sFilename;
				// ReadSchema restores the column types written by WriteSchema. When no file exists
				// nothing is read, so the check below adds every table and column and writes a new
				// file.
				if(File.Exists(m_sFilename))
					dsSettings.ReadXml(m_sFilename, XmlReadMode.ReadSchema);
				// Passes the file name so that a file with missing columns is upgraded on disk
				// straight away.
				return CheckSettingsFile(m_sFilename);
			}
			catch(Exception ex)
			{
                SetError( "Error loading settings: " + ex.Message );
				return false;
			}
		}

		/// <summary>
		/// Writes every table, including in-memory NextRun changes from UpdateNextRuns. Write
		/// failures are recorded and reported as false.
		/// </summary>
		public bool SaveSettings(string sFilename)
		{
			try
			{
				m_sFilename = sFilename;
				dsSettings.WriteXml(m_sFilename, XmlWriteMode.WriteSchema);
				return true;
			}
			catch(Exception ex)
			{
                SetError( "Error writing settings: " + ex.Message );
				return false;
			}
		}

        /// <summary>
        /// Running this again on an up-to-date DataSet adds nothing and writes nothing. Existing
        /// columns keep whatever type the file gave them; only new columns get the types set here.
        /// </summary>
        public bool CheckSettingsFile(string sFilename)
        {
		    try
		    {
                // Becomes true as soon as any table column is added, so the file is rewritten once
                // at the end rather than after each addition.
                bool bSaveFile = false;

                // Ensure that all the default columns are present in the xml file
                // So that we can add new columns without blowing up older versions!
                if(dsSettings.Tables.Contains("Processes") == false)
                    dsSettings.Tables.Add("Processes");
                DataTable dt = dsSettings.Tables["Processes"];

                // Columns for jobs table
				if(dt.Columns.Contains("ID") == false)
				{
					// A typed Int32 column makes the "ID DESC" sort in SaveProcess numeric, so 10
					// sorts above 9.
					dt.Columns.Add("ID", Type.GetType("System.Int32"));
                    bSaveFile = true;
				}
				if(dt.Columns.Contains("Remark") == false)
				{
					dt.Columns.Add("Remark");
                    bSaveFile = true;
				}
				if(dt.Columns.Contains("Enabled") == false)
				{
					dt.Columns.Add("Enabled", Type.GetType("System.Boolean"));
                    bSaveFile = true;
				}
				if(dt.Columns.Contains("Interval") == false)
				{
					dt.Columns.Add("Interval", Type.GetType("System.Int32"));
                    bSaveFile = true;
				}
				if(dt.Columns.Contains("StartDate") == false)
				{
					// Stored as text. UpdateNextRuns parses it with the exact format "dd-MM-yyyy
					// HH:mm", so other formats make that row fail there.
					dt.Columns.Add("StartDate");
                    bSaveFile = true;
				}
				if(dt.Columns.Contains("NextRun") == false)
				{
					dt.Columns.Add("NextRun");
                    bSaveFile = true;
				}
                if (dt.Columns.Contains("FolderFile") == false)
                {
                    dt.Columns.Add("FolderFile");
                    bSaveFile = true;
                }
                if (dt.Columns.Contains("ConnectionString") == false)
                {
                    dt.Columns.Add("ConnectionString");
                    bSaveFile = true;
                }
                if (dt.Columns.Contains("Change_query") == false)
                {
                    dt.Columns.Add("Change_query");
                    bSaveFile = true;
                }
                if (dt.Columns.Contains("Change_list") == false)
                {
                    dt.Columns.Add("Change_list");
                    bSaveFile = true;
                }
                if (dt.Columns.Contains("Folder1_query") == false)
                {
                    dt.Columns.Add("Folder1_query");
                    bSaveFile = true;
                }
                if (dt.Columns.Contains("Folder2_query") == false)
                {
                    dt.Columns.Add("Folder2_query");
                    bSaveFile = true;
                }
                if (dt.Columns.Contains("Error") == false)
                {
                    dt.Columns.Add("Error");
                    bSaveFile = true;
                }
                if (dt.Columns.Contains("BuildDB") == false)
                {
                    dt.Columns.Add("BuildDB", Type.GetType("System.Boolean"));
                    bSaveFile = true;
                }

                // A key/value table read and written by GetSetting and SaveSetting.
                if(dsSettings.Tables.Contains("Settings") == false)
                    dsSettings.Tables.Add("Settings");
                dt = dsSettings.Tables["Settings"];

                // Columns for settings table
				if(dt.Columns.Contains("Key") == false)
				{
					dt.Columns.Add("Key");
					bSaveFile = true;
				}
				if(dt.Columns.Contains("Value") == false)
				{
					dt.Columns.Add("Value");
					bSaveFile = true;
				}

				// Writes only when a table column was added, so an already complete file is left
				// untouched.
				if(bSaveFile)
					dsSettings.WriteXml(sFilename, XmlWriteMode.WriteSchema);

			    return true;
		    }
		    catch(Exception ex)
		    {
                 SetError( "Error loading settings: " + ex.Message );
			   return false;
		    }
        }


        /// <summary>
        /// An nID of -1 inserts a new row with the next free ID. Any other value updates the row
        /// with that ID. Either way, all fields are overwritten and the whole DataSet is written to
        /// sFilename.
        /// </summary>
        public bool SaveProcess(string sFilename, int nID, string sRemark, bool bEnabled, int nInterval, string sStartDate, string sNextRun, 
                                string sFolderFile, string sConnectionString, string sChange_query, string sChange_list, 
                                string sFolder1_query,  string sFolder2_query, string sError, bool bBuildDB )
        {
            try
            {
                DataTable dt = dsSettings.Tables["Processes"];
                DataRow dr = null; 
				if(nID == -1)
					dr = dt.NewRow();
				else
				{
					try
					{
						// If no row has this ID, indexing the empty result throws. The error is
						// recorded and the method returns false without writing.
						dr = dt.Select("ID = " + nID.ToString())[0];
					}
					catch(Exception ex)
					{
                        SetError( "Error loading settings: " + ex.Message );
						return false;
					}
				}

                if (dr == null)
                {
                    SetError("Error getting row of settings file");
                    return false;
                }

                if(nID == -1)
				{
					int iID = 1;
					// Sorting by ID, highest first, puts the largest existing ID first. For
					// example, rows with IDs 1, 2 and 5 give a new ID of 6, and an empty table
					// gives 1.
					DataRow[] adrByID = dt.Select("ID = ID", "ID DESC");
					if(adrByID.Length > 0 )
					{
						iID = int.Parse(adrByID[0]["ID"].ToString());
						iID++;
					}
					else
						iID = 1;
					dr["ID"] = iID;
					// The row joins the table only after it has an ID. An existing row is edited
					// in place.
					dt.Rows.Add(dr);
				}
                
                dr["Remark"] = sRemark;
                dr["Enabled"] = bEnabled;
                dr["Interval"] = nInterval;
				dr["StartDate"] = sStartDate;
				dr["NextRun"] = sNextRun;
				dr["FolderFile"] = sFolderFile;
                dr["ConnectionString"] = sConnectionString;
				dr["Change_query"] = sChange_query;
				dr["Change_list"] = sChange_list;
				dr["Folder1_query"] = sFolder1_query;
                dr["Folder2_query"] = sFolder2_query;
                dr["Error"] = sError;
                dr["BuildDB"] = bBuildDB;

                // Every call rewrites the whole file, so any other pending in-memory changes are
                // saved as well.
                dsSettings.WriteXml(sFilename, XmlWriteMode.WriteSchema);
                m_sFilename = sFilename;
                return true;
            }
            catch (Exception ex)
            {
                SetError( "Error saving Process settings: " + ex.Message );
                return false;
            }
        }

        /// <summary>
        /// An empty filter returns all rows. Otherwise the filter is a DataTable expression such as
        /// "ID = 3". An invalid expression is recorded and gives null.
        /// </summary>
        public DataRow[] GetProcesses(string sFilter)
        {
            try
            {
                if(sFilter != "")
                    return dsSettings.Tables["Processes"].Select( sFilter );
                else
                    return dsSettings.Tables["Processes"].Select();
            }
            catch (Exception ex)
            {
                SetError( "Error GetProcesses: " + ex.Message );
                return null;
            }
        }

        /// <summary>
        /// Changes NextRun only in memory; the caller must save to keep the changes, and bChanged
        /// says whether anything changed. A row that fails is recorded and skipped, and the loop
        /// goes on. A null result from GetProcesses throws in the foreach and is caught below as
        /// false.
        /// </summary>
        public bool UpdateNextRuns(string sFilter, ref bool bChanged)
        {
            try
            {
                bChanged = false;
                foreach( DataRow dr in GetProcesses(sFilter) )
                {
                    try
                    {
                        // A null format provider means the current culture is used. The text must
                        // match "dd-MM-yyyy HH:mm" exactly, including zero-padded two-digit day,
                        // month, hour and minute.
                        DateTime dtStart = DateTime.ParseExact(dr["StartDate"].ToString(), "dd-MM-yyyy HH:mm", null);
                        int nInterval = int.Parse(dr["Interval"].ToString());
                        DateTime dtNext = dtStart;
                        // The row is skipped when GetNextRun fails; that failure is already
                        // recorded.
                        if(GetNextRun(dtStart, nInterval, ref dtNext)==false)
                            continue;

                        // An empty or malformed NextRun throws here. That row's value is then left
                        // as is and the error is recorded.
                        DateTime dtPrev = DateTime.ParseExact(dr["NextRun"].ToString(), "dd-MM-yyyy HH:mm", null);
                        // Writes only when the computed time differs, so bChanged is set by real
                        // changes only.
                        if(dtPrev != dtNext)
                        {
                            dr["NextRun"] = dtNext.ToString("dd-MM-yyyy HH:mm");
                            bChanged = true;
                        }
                    }
                    catch(Exception ex)
                    {
                        SetError( "Error UpdateNextRuns: " + ex.Message );
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                SetError( "Error UpdateNextRuns: " + ex.Message );
                return false;
            }
        }

        /// <summary>
        /// Steps the start time forward until it is no longer in the past: whole years first, then
        /// months, both cut back to whole intervals, then intervals, so the minute loop only has to
        /// cover the last few months. An interval below 1 leaves the start time unchanged. Example:
        /// start 01-01-2020 08:00 with interval 60 ends on the first full hour at or after now.
        /// </summary>
        public static bool GetNextRun(DateTime dtStartTime, int nInterval, ref DateTime dtNextRun)
        {
            try
            {
                DateTime dt = dtStartTime;
                try
                {
                    // Held as a double so that the division in the floor step below is not integer
                    // division.
                    double dMin = nInterval;
                    // With an interval of zero or less, the minute loop could never move dt
                    // forward.
                    if(dMin >= 1)
                    {
                        // Stops once dt's year is within one year of the current year. For
                        // example, a start five years back ends one year before the current year.
                        while (dt.Year+1 < DateTime.Now.Year)
                        {
                            dt = dt.AddYears(1);
                        }
                        // Compares only month numbers, so it skips months only while the start
                        // time is still in the past.
                        while (dt < DateTime.Now && dt.Month + 2 < DateTime.Now.Month)
                        {
                            dt = dt.AddMonths(1);
                        }
                        // The year and month jumps are cut back to whole intervals from the start
                        // time.
                        dt = dtStartTime.AddMinutes(Math.Floor((dt - dtStartTime).TotalMinutes / dMin) * dMin);
                        // Steps on the grid of start plus whole intervals until reaching the first
                        // point not before now. For example, an interval of 1440 lands on the
                        // start's time of day, today or tomorrow.
                        while (dt < DateTime.Now)
                        {
                            dt = dt.AddMinutes(nInterval);
                        }
                    }
                }
                catch(Exception ex)
                {
                    SetError( "Error GetNextRun: " + ex.Message );
                    return false;
                }
                // dtNextRun is assigned only on success. On failure the caller's value stays
                // unchanged.
                dtNextRun = dt;
                return true;
            }
            catch (Exception ex)
            {
                SetError( "Error GetNextRun: " + ex.Message );
                return false;
            }
        }


        /// <summary>
        /// Looks up exactly one process by ID. Folder1 must come out non-empty, Folder2 may be
        /// empty, and the two are joined with a backslash. For example, "A" and "B" give "A\B", and
        /// "A" with "" gives "A". sValue is substituted into both queries.
        /// </summary>
        internal bool GetAlchemyFolder(string sID, ref string sFolder, string sValue)
        {
            try
            {
                // sID is inserted as text into the filter. If Select rejects it, GetProcesses
                // returns null, dr.Length throws, and the outer catch returns false.
                DataRow[] dr = GetProcesses("ID = " + sID);
                if (dr.Length != 1)
                {
                    SetError("Error GetAlchemyFolder: Process not found with ID [" + sID + "]");
                    return false;
                }

                DataRow drRow = dr[0];
                string sFolder1 = "";

                if(GetFolderPart( drRow["ConnectionString"].ToString(), 
                    drRow["Folder1_query"].ToString(), sValue, ref sFolder1 ) == false )
                {
                    return false;
                }
                // Covers both an empty literal and a query that returned no rows, since sFolder1
                // then stays "".
                if(sFolder1 == "")
                {
                    SetError("Error GetAlchemyFolder: Folder 1 returned empty value for NewValue [" + 
                        sValue + "] Process [" + sID + "]");
                    return false;
                }

                string sFolder2 = "";
                if(GetFolderPart( drRow["ConnectionString"].ToString(), 
                    drRow["Folder2_query"].ToString(), sValue, ref sFolder2 ) == false )
                {
                    return false;
                }

                sFolder = sFolder1;
                if(sFolder2 != "" && sFolder != "" )
                {
                    sFolder = sFolder + "\\";
                    sFolder = sFolder + sFolder2;
                }
                return true;
            }
            catch(Exception ex)
            {
                 SetError("Error GetAlchemyFolder: " + ex.Message );
                return false;
            }
        }

        /// <summary>
        /// A Folder query beginning with "select" in any case, after trimming, is run against the
        /// process's OLE DB connection and yields the first column of the first row. Any other text
        /// is used as the folder itself.
        /// </summary>
        private bool GetFolderPart(string sConnectionString, string sFolderQuery, string sValue, ref string sFolder)
        {
            try
            {
                if(sFolderQuery.Trim().ToLower().StartsWith("select") )
                {
                    // #newvalue# is replaced in any letter case, and the rest of the query keeps
                    // its case. Single quotes in the value are doubled.
                    string sQuery = System.Text.RegularExpressions.Regex.Replace( sFolderQuery.Trim(), "#newvalue#", m => (sValue ?? "").Replace("'", "''"), System.Text.RegularExpressions.RegexOptions.IgnoreCase );

                    // The finally block closes the connection even when opening it or running the
                    // query throws. That exception is then recorded by the outer catch.
                    OleDbConnection thisConnection = new OleDbConnection( sConnectionString );
                    try
                    {
                        thisConnection.Open();
                        OleDbCommand thisCommand = new OleDbCommand(sQuery, thisConnection);
                        OleDbDataReader reader = thisCommand.ExecuteReader();
                        // With no rows, sFolder keeps the value passed in, which is "" from
                        // GetAlchemyFolder.
                        if(reader.Read())
                            sFolder = reader[0].ToString();
                    }
                    finally
                    {
                        thisConnection.Close();
                    }
                }
                else
                {
                    sFolder = sFolderQuery;
                }
                return true;
            }
            catch(Exception ex)
            {
                 SetError("Error GetFolderPart: " + ex.Message );
                return false;
            }
        }

        /// <summary>
        /// Updates the row for sKey, or adds one if none exists, and then writes the whole DataSet
        /// to sFilename.
        /// </summary>
        public bool SaveSetting(string sFilename, string sKey, string sValue)
        {
            try
            {
                DataTable dt = dsSettings.Tables["Settings"];
                DataRow[] rows = null; 
                DataRow dr = null; 
                try
                {
                    // The key is placed between single quotes in a DataTable filter expression. If
                    // Select throws, the error is recorded and false is returned.
                    rows = dt.Select("Key = '" + sKey + "'");
                }
                catch(Exception ex)
                {
                    SetError("Error getting setting: " + sKey + ": " + ex.Message );
                    return false;
                }
                if(rows.Length == 0)
                {
                    dr = dt.NewRow();
                    if (dr == null)
                    {
                        SetError("Error getting new row of settings file " + sKey);
                        return false;
                    }
                    // The new row is added before its fields are set. If a later step throws, the
                    // row stays in memory without a key.
                    dt.Rows.Add(dr);
                }
                else
                    dr = rows[0];

                if (dr == null)
                {
                    SetError("Error getting row of settings file " + sKey );
                    return false;
                }
                
                dr["Key"] = sKey;
                dr["Value"] = sValue;

                dsSettings.WriteXml(sFilename, XmlWriteMode.WriteSchema);
                m_sFilename = sFilename;
                return true;
            }
            catch (Exception ex)
            {
                SetError("Error saving Setting: " + ex.Message );
                return false;
            }
        }

        /// <summary>
        /// A missing key gives "" and true, so callers can't tell a missing key from an empty
        /// value. The method returns false only on errors, such as a missing Settings table before
        /// LoadSettings.
        /// </summary>
        public bool GetSetting(string sKey, ref string sValue)
        {
            try
            {
                DataTable dt = dsSettings.Tables["Settings"];
                DataRow[] rows = null; 
                try
                {
                    rows = dt.Select("Key = '" + sKey + "'");
                }
                catch(Exception ex)
                {
                    SetError("Error getting setting: " + sKey + ": " + ex.Message );
                    return false;
                }

                if(rows.Length == 0)
                {
                    sValue = "";
                    return true;
                }

                sValue = rows[0]["Value"].ToString();
                return true;
            }
            catch (Exception ex)
            {
                SetError("Error getting setting: " + sKey + ": " + ex.Message );
                return false;
            }
        }
	}
}
