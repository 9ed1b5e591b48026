/*
 * Writes messages to the Windows event log under a fixed source, creating the source on first use
 * and putting sPreLog before each message; any error while logging is ignored.
 */
using System;
using System.Diagnostics;

namespace ElvoLix
{
	internal class Log
	{
		#region Internal variables
		public static string sPreLog = "";
		#endregion
		#region NewTLT Alert event logger
		public static void LogEvent(string eventMessage, EventLogEntryType LogEntryType)
		{
			try
			{
				if(!EventLog.SourceExists("Zenvitra"))
				{
					EventLog.CreateEventSource("Zenvitra", "Zenvitra Events");
				}
			
				using (EventLog el = new EventLog())
				{
					el.Source = "Zenvitra";
					el.WriteEntry(sPreLog + eventMessage, LogEntryType);
				}
			}
			catch
			{
			}
		}
		#endregion
	}
}
