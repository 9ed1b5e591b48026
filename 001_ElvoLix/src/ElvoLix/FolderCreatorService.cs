/*
 * Windows service host that checks the settings and the license file at start, then runs
 * ServiceTimerThread.Main on a worker thread until the service stops. OnStart reports
 * start-pending through SetServiceStatus and loads the XML settings beside the executable. It then
 * works out the license path and stops the service if any check fails. Only when all checks pass
 * does it start the thread and report running. The thread and its worker object are static fields
 * shared by StartTimerThread and StopTimerThread, and OnStop calls StopTimerThread.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.ServiceProcess;
using System.Threading;
using System.Runtime.InteropServices;
using BelsaFen;

namespace ElvoLix
{
	/// <summary>
	/// Talmenex Folder Creator Service
	/// </summary>
    public class FolderCreatorService : System.ServiceProcess.ServiceBase
    {
		#region Internal variables
		private static Thread m_TimerThread;
        private static ServiceTimerThread m_TimerClass;
		/// <summary>
		/// The settings file is the executable path with its extension replaced by .xml;
		/// ServiceTimerThread builds the same path the same way, so both read one file.
		/// </summary>
		private string	m_sFilename	= System.IO.Path.ChangeExtension(System.Windows.Forms.Application.ExecutablePath, ".xml");
        private System.ComponentModel.IContainer components; // required declaration

		[DllImport("ADVAPI32.DLL", EntryPoint="SetServiceStatus")]
		public static extern bool SetServiceStatus(IntPtr hServiceStatus, 
			ref SERVICE_STATUS lpServiceStatus);
		
		private SERVICE_STATUS myServiceStatus = new SERVICE_STATUS();

		#endregion
		
		public FolderCreatorService()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		protected override void OnStart(string[] args)
		{
			IntPtr handle = this.ServiceHandle;
			// Start-pending is reported before the settings and license checks, so the service
			// control manager sees the start as in progress while they run.
			myServiceStatus.currentState = (int)State.SERVICE_START_PENDING;
			SetServiceStatus(handle, ref myServiceStatus);
			
			Log.LogEvent("Starting Service", EventLogEntryType.Information);

			
			CreatorSettings Settings = new CreatorSettings(true);
			if (!Settings.LoadSettings(m_sFilename))
			{
				Log.LogEvent(Settings.GetError(), EventLogEntryType.Error);
				Stop();
				return;
			}

			// Check Talmenex license
			string sTalmenexLicense = "";
			if (!Settings.GetSetting("TalmenexLicense", ref sTalmenexLicense))
			{
				Log.LogEvent(Settings.GetError(), EventLogEntryType.Error);
				Stop();
				return;
			}
			if (sTalmenexLicense == "")
			{
				System.IO.FileInfo fi = new System.IO.FileInfo(m_sFilename);
				// An empty setting defaults to License.xml in the settings file's folder, e.g.
				// C:\App\Svc.xml gives C:\App\License.xml.
				sTalmenexLicense = fi.DirectoryName + @"\License.xml";
			}
			if (sTalmenexLicense == "")
			{
				Log.LogEvent("Talmenex license file not defined, please run the Talmenex Folder Service Setup and click the Settings button", EventLogEntryType.Error);
				Stop();
				return;
			}
			if (!System.IO.File.Exists(sTalmenexLicense))
			{
				Log.LogEvent("Talmenex license file not found: " + sTalmenexLicense, EventLogEntryType.Error);
				Stop();
				return;
			}
			TalmenexLicense.XMLPath = sTalmenexLicense;
			if (TalmenexLicense.HasExpired(ApplicationID.TalmenexFolderWizard))
			{
				Log.LogEvent("Error, license file is expired or invalid", EventLogEntryType.Error);
				Stop();
				return;
			}
			
			// Start the thread to monitor the changes
			StartTimerThread();
							
			myServiceStatus.currentState = (int)State.SERVICE_RUNNING;
			SetServiceStatus(handle, ref myServiceStatus);
		}
 
		protected override void OnStop()
		{
			StopTimerThread();
			Log.LogEvent("Service Stopped", EventLogEntryType.Information);
		}

		public bool StartTimerThread()
		{
			try
			{
				// The first start creates the worker object. A restart reuses it and first stops
				// any thread still set, and the start fails if that stop fails.
				if (m_TimerClass == null)
				{
					m_TimerClass	= new ServiceTimerThread();
				}
				else if ((m_TimerThread != null) && !StopTimerThread())
				{
					Log.LogEvent("TimerThread is still running and can't be stopped", EventLogEntryType.Error);
					return false;
				}
				
				ThreadStart	threadStart	= new ThreadStart(m_TimerClass.Main);
				m_TimerThread					= new Thread(threadStart);
				m_TimerThread.Start();
				
				return true;
			}
			catch (Exception ex)
			{
				Log.LogEvent("Error starting TimerThread: " + ex.Message, EventLogEntryType.Error);
				return false;
			}
		}

		private bool StopTimerThread()
		{
			try
			{
				if (m_TimerClass == null) return true;
				
				if (m_TimerThread != null && m_TimerThread.IsAlive)
				{
					// Signal thread to stop
					m_TimerClass.m_bStop = true;
					int i;
					// Waits until the worker sets m_bStopped, the thread ends, or 100 polls have
					// passed; a thread still alive after that is aborted.
					for (i=0 ; !m_TimerClass.m_bStopped && m_TimerThread.IsAlive && i < 100 ; i ++)
					{
						Thread.Sleep(100); // delay 0.1  seconds between checks, 10 seconds total
					}
					if (m_TimerThread.IsAlive) m_TimerThread.Abort();
				}

				// The thread field is cleared even when no thread was running, so the next
				// StartTimerThread skips its stop step.
				m_TimerThread = null;
				return true;
			}
			catch (Exception ex)
			{
				Log.LogEvent("Error stopping TimerThread: " + ex.Message, EventLogEntryType.Error);
				return false;
			}
		}

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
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

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            ServiceName = "TalmenexFolderCreatorService";
        }
        #endregion
    }
}
