/*
 * Monitors files and folders in order to change folders
 */

#region Using directives
using System;
using System.Threading;
using System.Reflection;

using Interop.AdvAlchemy;
#endregion

namespace ElvoLix
{
	/// <summary>
	/// ServiceTimerThread - A threaded service wrapper for ServiceTimer
	/// </summary>
	public class ServiceTimerThread
	{
		#region Internal variables
		/// <summary>
		/// Holds only the global settings; jobs run through a separate WorkItem with its own
		/// settings.
		/// </summary>
		private CreatorSettings m_Settings	= new CreatorSettings(false);
		private string	m_sFilename			= System.Windows.Forms.Application.ExecutablePath.ToLower().Replace(".exe", ".xml");
		
		public bool m_bStop					= false;
		public bool m_bStopped				= false;
		#endregion
		
		/// <summary>
		/// Thread entry point. Reads the license and interval once, then runs jobs each interval
		/// until m_bStop is set. m_bStopped is set in finally so StopTimerThread sees any exit,
		/// including errors.
		/// </summary>
		public void Main()
		{
			try
			{
				m_bStopped = false;
				Log.LogEvent("Starting " + Assembly.GetExecutingAssembly().GetName().Name + " Service", System.Diagnostics.EventLogEntryType.Information);

				if (!m_Settings.LoadSettings(m_sFilename))
				{
					Log.LogEvent(m_Settings.GetError(), System.Diagnostics.EventLogEntryType.Error);
					return;
				}

				// Get settings (Alchemy license)
				string sAlchemyLicense = "";
				if (!m_Settings.GetSetting("AlchemyLicense", ref sAlchemyLicense))
				{
					Log.LogEvent(m_Settings.GetError(), System.Diagnostics.EventLogEntryType.Error);
					return;
				}
				sAlchemyLicense = sAlchemyLicense.Trim();
				if (sAlchemyLicense == "")
				{
					Log.LogEvent("Alchemy license number not specified in talmenex service settings file", System.Diagnostics.EventLogEntryType.Error);
					return;
				}

				// Get settings (interval)
				string sInterval = "", sTest = "";
				if (!m_Settings.GetSetting("TimerInterval", ref sInterval))
				{
					Log.LogEvent(m_Settings.GetError(), System.Diagnostics.EventLogEntryType.Error);
					return;
				}
				sInterval = sInterval.Trim();
				// The interval must be "h:m:s"; an empty part counts as 0, e.g. ":5:" means five
				// minutes.
				string[] asSplit = sInterval.Split(new char[]{':'});
				if (asSplit.Length != 3)
				{
					Log.LogEvent("Invalid timer interval specified in talmenex service settings file", System.Diagnostics.EventLogEntryType.Error);
					return;
				}
				int nHr;
				if (asSplit[0] == "")
					nHr = 0;
				else
				{
					sTest = asSplit[0].Trim();
					try
					{
						nHr = Int32.Parse(sTest);
					}
					catch
					{
						Log.LogEvent("Invalid timer interval specified in talmenex service settings file (" + sInterval + ")", System.Diagnostics.EventLogEntryType.Error);
						return;
					}
				}
				int nMn;
				if (asSplit[1] == "")
					nMn = 0;
				else
				{
					sTest = asSplit[1].Trim();
					try
					{
						nMn = Int32.Parse(sTest);
					}
					catch
					{
						Log.LogEvent("Invalid timer interval specified in talmenex service settings file (" + sInterval + ")", System.Diagnostics.EventLogEntryType.Error);
						return;
					}
				}
				int nSc;
				if (asSplit[2] == "")
					nSc = 0;
				else
				{
					sTest = asSplit[2].Trim();
					try
					{
						nSc = Int32.Parse(sTest);
					}
					catch
					{
						Log.LogEvent("Invalid timer interval specified in talmenex service settings file (" + sInterval + ")", System.Diagnostics.EventLogEntryType.Error);
						return;
					}
				}
				
				// Apply settings
				int nInterval = ((nHr * 60 + nMn) * 60 + nSc) * 1000;
				// A zero or negative total, such as "0:0:0", ends the thread, since it would run
				// jobs with no pause.
				if (nInterval <= 0)
				{
					Log.LogEvent("Invalid timer interval specified in talmenex service settings file (" + sInterval + ")", System.Diagnostics.EventLogEntryType.Error);
					return;
				}
				// The first run comes one full interval after start, not at start.
				DateTime dtLastRun = DateTime.Now;

				WorkItem Item = new WorkItem();
				if (!Item.Settings.LoadSettings(m_sFilename))
				{
					Log.LogEvent(Item.Settings.GetError(), System.Diagnostics.EventLogEntryType.Error);
					return;
				}

				while (!m_bStop)
				{
					TimeSpan ts = DateTime.Now - dtLastRun;
					// Polls every 100 ms rather than sleeping the whole interval, so a stop
					// request is seen within about 0.1 seconds unless a job is running.
					if (ts.TotalMilliseconds >= nInterval)
					{
						Item.ProcessItems(sAlchemyLicense);
						// The next interval is timed from the end of the run, so a long run pushes
						// later runs back.
						dtLastRun = DateTime.Now;
					}
					else
					{
						Thread.Sleep(100); // delay 0.1 second between checks
					}
				}
			}
			catch (Exception ex)
			{
				Log.LogEvent("Exception in Main: " + ex.Message, System.Diagnostics.EventLogEntryType.Error);
			}
			finally
			{
				m_bStopped = true;
				Log.LogEvent("Stopping " + Assembly.GetExecutingAssembly().GetName().Name + " Service", System.Diagnostics.EventLogEntryType.Information);
			}
		}
	}
}
