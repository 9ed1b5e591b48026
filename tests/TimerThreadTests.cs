/*
 * Runs the service timer thread end to end against a Fixture. Each test registers one process in
 * the settings file with a NextRun already past and a TimerInterval of "1", then runs the thread
 * until a condition on the settings or the change list holds. The tests then check the result: the
 * built database XML, how many times each value appears in the change list, and the process row's
 * Enabled, Error and NextRun fields.
 */
using System;
using System.Data;
using System.Threading;
using System.Xml;
using ElvoLix;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The service's timer thread, behind the licence check: started as FolderCreatorService starts
	/// it, and stopped as OnStop stops it.
	/// </summary>
	public class TimerThreadTests
	{
		/// <summary>
		/// Polls done every 200 ms for up to 40 seconds and then stops the thread either way. A
		/// timeout is not asserted here, so it shows up as failing asserts in the caller.
		/// </summary>
		private static void RunUntil(Func<bool> done)
		{
			ServiceTimerThread timer = new ServiceTimerThread();
			Thread thread = new Thread(new ThreadStart(timer.Main));
			thread.Start();
			DateTime dtEnd = DateTime.Now.AddSeconds(40);
			bool bDone = false;
			while (!bDone && DateTime.Now < dtEnd)
			{
				Thread.Sleep(200);
				// The thread may be writing the settings file just then.
				try { bDone = done(); } catch (Exception) { }
			}
			// m_bStop only asks the thread to finish. The loop below waits at most 100 × 100 ms,
			// that is 10 seconds, for m_bStopped, and the assert fails if the thread never
			// confirms.
			timer.m_bStop = true;
			for (int i = 0; !timer.m_bStopped && i < 100; i++)
				Thread.Sleep(100);
			Assert.True(timer.m_bStopped);
		}

		/// <summary>
		/// Loads the change list file fresh on each call, so the count reflects whatever the thread
		/// has written so far.
		/// </summary>
		private static int Count(string sChangeList, string sValue)
		{
			ChangeList list = new ChangeList();
			list.LoadFile(sChangeList);
			return list.GetValueCount(sValue);
		}

		[Fact]
		public void NewValuesGetTheFolderTreeWithItsGroups()
		{
			using (Fixture fx = new Fixture())
			{
				Fixture.Sql("DROP TABLE IF EXISTS orders; CREATE TABLE orders (nr text, client text);" +
					"INSERT INTO orders VALUES ('A100', 'Acme'), ('A200', 'Bolt')");
				string sDatabase = fx.Database("Sales", "Legal");
				string sFolderFile = fx.FolderFile(sDatabase,
					"<node text=\"Orders\" security=\"Sales\"><node text=\"Contracts\" security=\"Sales;Legal\" /></node><node text=\"Mail\" />");
				// A200 is listed before the run, so A100 is the only new value the query returns.
				string sChangeList = fx.ChangeList("A200");
				Fixture.AddProcess("Orders", true, "01-01-2020 08:00", sFolderFile, "select nr from orders order by nr", sChangeList,
					"Clients", "SELECT client FROM orders WHERE nr = '#NewValue#'", "");
				Fixture.Settings().SaveSetting(Fixture.SettingsFile, "TimerInterval", "1");

				// The test is done only when A100 is recorded once and NextRun has moved off its
				// starting value, which shows the run finished.
				RunUntil(() => Count(sChangeList, "A100") == 1 && Fixture.Settings().GetProcesses("")[0]["NextRun"].ToString() != "01-01-2020 08:00");

				XmlDocument ald = new XmlDocument();
				ald.Load(sDatabase);
				// The folder tree sits under Clients, then the client that the #NewValue# query
				// returned for A100 (Acme), then the node texts.
				XmlElement contracts = (XmlElement)ald.SelectSingleNode("/Database/Folder[@name='Clients']/Folder[@name='Acme']/Folder[@name='Orders']/Folder[@name='Contracts']");
				Assert.NotNull(contracts);
				Assert.Equal(2, contracts.SelectNodes("Group[@name='Sales' or @name='Legal']").Count);
				Assert.Single(ald.SelectNodes("//Folder[@name='Orders']/Group[@name='Sales']"));
				Assert.Single(ald.SelectNodes("//Folder[@name='Mail']"));
				// No folder is built for Bolt, because its order A200 was already in the change
				// list.
				Assert.Empty(ald.SelectNodes("//Folder[@name='Bolt']"));
				Assert.NotEqual("", ald.DocumentElement.GetAttribute("built"));
				Assert.Equal(1, Count(sChangeList, "A200"));
				DataRow process = Fixture.Settings().GetProcesses("")[0];
				Assert.True(DateTime.ParseExact(process["NextRun"].ToString(), "dd-MM-yyyy HH:mm", null) > DateTime.Now);
				Assert.Equal(true, process["Enabled"]);
			}
		}

		[Fact]
		public void ABrokenChangeQueryDisablesTheProcessWithItsError()
		{
			using (Fixture fx = new Fixture())
			{
				string sFolderFile = fx.FolderFile(fx.Database(), "<node text=\"Orders\" />");
				Fixture.AddProcess("Broken", true, "01-01-2020 08:00", sFolderFile, "select 1/0", fx.ChangeList(), "Clients", "", "");
				Fixture.Settings().SaveSetting(Fixture.SettingsFile, "TimerInterval", "1");

				// A failing query disables the process, stores the database error text and leaves
				// NextRun untouched.
				RunUntil(() => Fixture.Settings().GetProcesses("")[0]["Enabled"].Equals(false));

				DataRow process = Fixture.Settings().GetProcesses("")[0];
				Assert.Equal(false, process["Enabled"]);
				Assert.Contains("division by zero", process["Error"].ToString());
				Assert.Equal("01-01-2020 08:00", process["NextRun"]);
			}
		}

		[Fact]
		public void ASettingsFileThatCannotBeReadStopsTheThread()
		{
			using (Fixture fx = new Fixture())
			{
				// Main runs on the test thread itself here, so it must return by itself once it
				// cannot read the settings file.
				System.IO.File.WriteAllText(Fixture.SettingsFile, "not a settings file");
				ServiceTimerThread timer = new ServiceTimerThread();
				timer.Main();
				Assert.True(timer.m_bStopped);
			}
		}

		[Fact]
		public void AnErrorInTheCommandTextIsRetriedLater()
		{
			using (Fixture fx = new Fixture())
			{
				string sFolderFile = fx.FolderFile(fx.Database(), "<node text=\"Orders\" />");
				Fixture.AddProcess("Starting", true, "01-01-2020 08:00", sFolderFile, "select nr from not_there_yet", fx.ChangeList(), "Clients", "", "");
				Fixture.Settings().SaveSetting(Fixture.SettingsFile, "TimerInterval", "1");

				// A missing table counts as something to retry: NextRun moves on while the process
				// stays enabled with an empty Error.
				RunUntil(() => Fixture.Settings().GetProcesses("")[0]["NextRun"].ToString() != "01-01-2020 08:00");

				DataRow process = Fixture.Settings().GetProcesses("")[0];
				Assert.Equal(true, process["Enabled"]);
				Assert.Equal("", process["Error"]);
			}
		}
	}
}
