/*
 * Monitors files and folders in order to change folders
 */

using System;
using System.Collections;
using System.Data;
using System.Windows.Forms;
using AdvAlchemy;
using Alchemy;
using TreeViewSerialization;

namespace ElvoLix
{
	/// <summary>
	/// Worker run on the service thread. Main polls at a fixed interval, and HandleTasks takes each
	/// enabled process that is due through GetNewValue, CreateAlchemyFolders and the change list.
	/// Stopping is cooperative through m_bStop and m_bStopped, which FolderCreatorService reads and
	/// writes from another thread.
	/// </summary>
	public class ServiceTimerThread
	{
		/// <summary>
		/// Both flags start true, so a stop request made before Main runs finds the worker already
		/// stopped; Main clears them when it begins.
		/// </summary>
		public bool		m_bStop				= true;
		public bool		m_bStopped			= true;

		/// <summary>
		/// Created on first use in CreateAlchemyFolders and kept for later cycles, so the license
		/// chosen then stays for the life of this object.
		/// </summary>
		private AlchemyClient	Client		= null;
		private	CreatorSettings	Settings	= new CreatorSettings(true);
		/// <summary>
		/// The settings file sits next to the executable, e.g. "C:\App\Svc.EXE" gives
		/// "C:\App\Svc.xml"; the folder keeps its case, which matters where file names have case.
		/// </summary>
		private string			m_sFilename	= System.IO.Path.ChangeExtension(System.Windows.Forms.Application.ExecutablePath, ".xml");

		public ServiceTimerThread()
		{
			m_bStop    = true;
			m_bStopped = true;
		}

		public void Main()
		{
			Log.LogEvent("Timer thread started", System.Diagnostics.EventLogEntryType.Information);
			m_bStop    = false;
			m_bStopped = false;

			try
			{
				if(!Settings.LoadSettings(m_sFilename))
				{
					Log.LogEvent(Settings.GetError(), System.Diagnostics.EventLogEntryType.Error);
					m_bStopped = true;
					return;
				}

				// The interval is in seconds and defaults to 1; an absent, unparsable or below-1
				// value gives 1, e.g. "0" and "abc" both wait one second.
				int iSecTimer	 = 1;
				string sTimerInterval = "";
				if(Settings.GetSetting("TimerInterval", ref sTimerInterval) && sTimerInterval != "")
				{
					try{iSecTimer = int.Parse(sTimerInterval);}catch{};
				}

				if(iSecTimer < 1)
					iSecTimer = 1;

				while(!m_bStop)
				{
					HandleTasks();

					// The wait is split into 1-second sleeps, so a stop request is noticed within
					// about a second instead of after the whole interval.
					for(int i = 0; i < iSecTimer; i++)
					{
						if(m_bStop)
							break;
						System.Threading.Thread.Sleep(1000);
					}
				}
			}
			catch(Exception e2)
			{
				Log.LogEvent("Error in Timer thread: " + e2.Message, System.Diagnostics.EventLogEntryType.Error);
			}
	
			Log.LogEvent("Timer thread stopped", System.Diagnostics.EventLogEntryType.Information);
			m_bStopped = true;
		}

		private bool HandleTasks()
		{
			try
			{
				// Settings are reloaded on every cycle, so edits saved by the settings form take
				// effect without restarting the service; a failed load ends the Main loop.
				if(!Settings.LoadSettings(m_sFilename))
				{
					Log.LogEvent(Settings.GetError(), System.Diagnostics.EventLogEntryType.Error);
					m_bStop = true;
					return false;
				}

				System.Data.DataRow[] aProcesses = Settings.GetProcesses("Enabled = true");
				if(aProcesses.Length == 0)
					return true;

				string[] aIDs = new string[aProcesses.Length];
				int i = 0;
				foreach(DataRow oRow in aProcesses)
				{
					aIDs[i] = oRow["ID"].ToString();
					i++;
				}

				foreach(string sID in aIDs)
				{
					if(m_bStop)
						return true;
		
					DataRow Process = Settings.GetProcesses("ID = " + sID)[0];
					if(Process == null)
						continue;

					DateTime	Now = DateTime.Now;
					// NextRun must be day-month-year then hour:minute. A process whose time is
					// still ahead is skipped this cycle, and a value in another form throws and
					// ends the whole cycle through the outer catch.
					DateTime	Next = DateTime.ParseExact(Process["NextRun"].ToString(), "dd-MM-yyyy HH:mm", null);
					if(Next > Now)
						continue;

					string sConnectionString = Process["ConnectionString"].ToString();
					string sChangeQuery		 = Process["Change_query"].ToString();
					string sChangeList		 = Process["Change_list"].ToString();

					bool bBreak = false;
					// Each pass handles one new value, and the loop repeats until none is left, so
					// a process that is due works through all its pending values in one cycle.
					while(!bBreak)
					{
						if(m_bStop)
							return true;
		
						string sNewValue = "";
						string sError    = "";
						int    iCount	 = 0;
						bool   bRetry	 = true;
						while(bRetry)
						{
							if(!GetNewValue(sConnectionString, sChangeQuery, sChangeList, ref sNewValue, ref sError))
							{
								// GetNewValue gets up to 7 tries one second apart: the first call
								// plus 6 retries. After that the process takes the error, is
								// disabled, and the settings are saved.
								if(iCount < 6)
								{
									iCount++;
									System.Threading.Thread.Sleep(1000);
									bRetry = true;
								}
								else
								{
									Process["Error"] = sError;
									Process["Enabled"] = false;

									Log.LogEvent(sError + "\r\n[Process " + sID + " disabled]", System.Diagnostics.EventLogEntryType.Error);
									if(!Settings.SaveSettings(m_sFilename))
										Log.LogEvent(Settings.GetError(), System.Diagnostics.EventLogEntryType.Error);
									bBreak = true;

									sNewValue = "";
									bRetry = false;
								}
							}
							else
								bRetry = false;

							if(m_bStop)
								return true;
						}
						// An empty value means every query result is already in the change list,
						// or the retries failed; either way this process is done for this cycle.
						if(sNewValue == "")
						{
							bBreak = true;
							continue;
						}

						string sFolder = "";
						if(!Settings.GetAlchemyFolder(Process["ID"].ToString(), ref sFolder, sNewValue))
						{
							Process["Error"] = Settings.GetError();
							Process["Enabled"] = false;
							Log.LogEvent(Settings.GetError() + "\r\n[Process " + sID + " disabled]", System.Diagnostics.EventLogEntryType.Error);

							if(!Settings.SaveSettings(m_sFilename))
								Log.LogEvent(Settings.GetError(), System.Diagnostics.EventLogEntryType.Error);
							bBreak = true;
							continue;
						}

						iCount = 0;
						bool bProcessBreak = false;
						bool bProcessError = false;
 						while(!bProcessBreak && !bProcessError)
						{
							bool   bBuild = false;
							try
							{bBuild = bool.Parse(Process["BuildDB"].ToString());}
							catch {}

							// Folder creation gets up to 5 tries with no delay between them; the
							// fifth failure disables the process.
							if(!CreateAlchemyFolders(sFolder, Process["FolderFile"].ToString(), ref sError, bBuild))
							{
								iCount++;
								if(iCount > 4)
								{
									Process["Error"] = sError;
									Process["Enabled"] = false;
									Log.LogEvent(sError + "\r\n[Process " + sID + " disabled]", System.Diagnostics.EventLogEntryType.Error);

									if(!Settings.SaveSettings(m_sFilename))
										Log.LogEvent(Settings.GetError(), System.Diagnostics.EventLogEntryType.Error);
									bBreak = true;
									bProcessError = true;
									continue;
								}

								if(m_bStop)
									return true;
							}
							else
							{
								bProcessBreak = true;
								bProcessError = false;
							}
						}
						// The value is added to the change list only after its folders were made,
						// so a value that failed is still seen as new if the process is enabled
						// again.
						if(!bProcessError)
						{
							ChangeList change_list = new ChangeList();
							sError = "";
							// The list is read again from its file and saved at once, so the next
							// GetNewValue call, which also reads the file, skips this value.
							if(!change_list.LoadFile(sChangeList))
								sError = change_list.GetError();
							else
							{
								if(!change_list.AddValue(sNewValue))
									sError = change_list.GetError();
								if(!change_list.SaveFile(sChangeList))
									sError = change_list.GetError();
							}
							if(sError != "")
							{
						
								Process["Error"] = sError;
								Process["Enabled"] = false;
								Log.LogEvent(sError + "\r\n[Process " + sID + " disabled]", System.Diagnostics.EventLogEntryType.Error);
								if(!Settings.SaveSettings(m_sFilename))
									Log.LogEvent(Settings.GetError(), System.Diagnostics.EventLogEntryType.Error);
								bBreak = true;
							}
						}
					}
					bool bProcessSaveSettings = false;
					// NextRun is moved on only for a process that is still enabled, and the
					// settings are written only when UpdateNextRuns sets its flag.
					if(Settings.UpdateNextRuns("ID = " + Process["ID"].ToString() + " AND Enabled = true", ref bProcessSaveSettings))
						if(bProcessSaveSettings)
							if(!Settings.SaveSettings(m_sFilename))
								Log.LogEvent(Settings.GetError(), System.Diagnostics.EventLogEntryType.Error);
				}
				return true;
			}
			catch(Exception e)
			{
				Log.LogEvent("Error in TimerThread::HandleTasks: " + e.Message, System.Diagnostics.EventLogEntryType.Error);
				return false;
			}
		}

		private bool CreateAlchemyFolders(string sBaseFolder, string sFolderFile, ref string sError, bool bBuild)
		{
			try
			{
				string		sDatabase	= "";
				bool		bUseIntegratedSecurity	= true;
				string		sPassword	= "";
				ArrayList	aFolders	= new ArrayList();
				// The folder file supplies the folder paths with their security groups, plus the
				// database name and how to log in.
				if(!TreeViewSerializer.GetTreePathsFromXML(sFolderFile, ref aFolders, ref sDatabase, ref bUseIntegratedSecurity, ref sPassword))
				{
					sError = "Error getting Folder information from " + sFolderFile;
					return false;
				}

				if(aFolders.Count > 0)
				{
					if(Client == null)
					{
						// license
						auLicense enuLicense = auLicense.IndexStation;
						string sLicense = "";
						// The license name is matched without regard to case and with spaces
						// removed, e.g. "Indexing Station" becomes indexingstation; an unknown or
						// empty name keeps IndexStation.
						if(Settings.GetSetting("AlchemyLicense", ref sLicense))
							if(sLicense != "")
								switch(sLicense.ToLower().Trim().Replace(" ", ""))
								{
									case "administrator": 
										enuLicense = auLicense.Build;
										break;
									case "indexingstation": 
										enuLicense = auLicense.IndexStation;
										break;
									default:
										break;
								}

						Client = new AlchemyClient(enuLicense);
					}

					if(!Client.IsAlchemyLoaded())
					{
						sError = Client.GetError();
						return false;
					}

					Database oDatabase = null;
					bool bOK = true;
					// Without integrated security, the login uses Administrator with the password
					// stored in the folder file.
					if(!bUseIntegratedSecurity)
						bOK = Client.SelectDatabase(sDatabase, ref oDatabase, "", "Administrator", sPassword);
					else
						bOK = Client.SelectDatabase(sDatabase, ref oDatabase);
					if(!bOK)
					{
						sError = Client.GetError();
						return false;
					}
				
					// Item 0 is the starting point: sBaseFolder is resolved below it, and each
					// folder path is then resolved below that base.
					Item oBase = oDatabase.GetItemByID(0);
					if(!Client.NavigateToFolder(ref oBase, sBaseFolder, false, true))
					{
						sError = Client.GetError();
						return false;
					}

					foreach(TreeViewSerializer.Folder folder in aFolders)
					{
						Item oFolder = oBase;
						if(!Client.NavigateToFolder(ref oFolder, folder.sPath, false, true))
						{
							sError = Client.GetError();
							return false;
						}
						// Groups are separated by semicolons; empty entries, such as one after a
						// trailing ';', are skipped.
						string[] aGroups = folder.sSecurityGroups.Split(';');
						foreach(string sGroup in aGroups)
						{
							if(sGroup != "")
								Client.AddDatabaseSecurityGroupToFolder(ref oFolder, sGroup, null);
						}
					}

					if(bBuild)
					{
						// A failed build is only logged; the folders already exist, so the method
						// still returns true.
						if(!bUseIntegratedSecurity)
							bOK = Client.Build(sDatabase, "", "Administrator", sPassword, 0, false);
						else
							bOK = Client.Build(sDatabase, "", "", "", 0, false);
						if(!bOK)
							Log.LogEvent("Error building database [" + sDatabase + "]: " + Client.GetError(), System.Diagnostics.EventLogEntryType.Error);
					}
				}

				return true;
			}
			catch(Exception e)
			{
				sError = e.Message;
				return false;
			}
		}
		
		private bool GetNewValue(string sConnectionString, string sChangeQuery, string sChangeList, ref string sNewValue, ref string sError)
		{
			try
			{
				if(sConnectionString == "")
				{
					sError = "No connection string defined";
					return false;
				}
				if(sChangeQuery == "")
				{
					sError = "No change query defined";
					return false;
				}
				if(sChangeList == "")
				{
					sError = "No change list defined";
					return false;
				}

				// The change list is read fresh on each call, so values saved by HandleTasks since
				// the last call are seen.
				ChangeList change_list = new ChangeList();
				if(!change_list.LoadFile(sChangeList))
				{
					sError = "Error opening change list: " + change_list.GetError();
					return false;
				}

				System.Data.OleDb.OleDbConnection	oConn	= new System.Data.OleDb.OleDbConnection(sConnectionString);
				try
				{
					oConn.Open();
					System.Data.OleDb.OleDbCommand	cmd		= new System.Data.OleDb.OleDbCommand(sChangeQuery, oConn);
					System.Data.OleDb.OleDbDataReader dr	= cmd.ExecuteReader();

					int iCount = 0;
					// Returns the first value in the first column of the query result that is not
					// yet in the change list, taking rows in the order the query returns them.
					while(dr.Read())
					{
						iCount = change_list.GetValueCount(dr[0].ToString());
						if(iCount == -1)
						{
							sError = "Error getting value from change list: " + change_list.GetError();
							return false;
						}
						if(iCount == 0)	// not in change list
						{
							sNewValue = dr[0].ToString();
							return true;
						}
					}
					// An empty value with true means the query gave no unhandled value, and
					// HandleTasks then ends this process for the cycle.
					sNewValue = "";
					return true;
				}
				catch(System.Data.OleDb.OleDbException e2)
				{
					// This one error code, DB_E_ERRORSINCOMMAND (0x80040E14), is logged as a warning
					// and treated as "no new value", so the process is retried on the next cycle
					// instead of being disabled.
					if(e2.ErrorCode == -2147217900)
					{
						Log.LogEvent("Warning in TimerThread::GetNewValue: " + e2.Message + " [" + e2.ErrorCode + "]\r\n System is probably just starting. Retry later", System.Diagnostics.EventLogEntryType.Warning);
						sNewValue = "";
						return true;
					}
					else
					{
						sError = "Error in TimerThread::GetNewValue: " + e2.Message + " [" + e2.ErrorCode + "]";
						return false;
					}
				}
				catch(Exception e)
				{
					sError = "Error in TimerThread::GetNewValue: " + e.Message;
					return false;
				}
				finally
				{
					// The connection is closed on every path out of the inner try, the early
					// returns included.
					oConn.Close();
				}
			}
			catch(Exception e)
			{
				sError = "Error in TimerThread::GetNewValue: " + e.Message;
				return false;
			}
		}
	}
}
