/*
 * End-to-end tests that run the built service executable under Mono in a child process. The
 * registry, event log and temp folder are redirected into the fixture through environment
 * variables. The tests then read those files back to check what each command did. Two tests skip
 * the child process and call into the assembly by reflection instead.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Collections.Generic;
using System.Windows.Forms;
using ElvoLix;
using Xunit;

namespace Tests
{
	/// <summary>
	/// ElvoLix.exe's commands, run as the README runs them, each with a registry, an event log and
	/// a temporary folder (the service's lock file) of its own.
	/// </summary>
	public class ServiceTests
	{
		/// <summary>
		/// The executable is located relative to the test assembly: two folders up, then into bin.
		/// </summary>
		private static readonly string Exe = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(new Uri(typeof(ServiceTests).Assembly.CodeBase).LocalPath), "../../bin/ElvoLix.exe"));

		private static void Run(Fixture fx, string sCommand)
		{
			ProcessStartInfo psi = new ProcessStartInfo("mono", "\"" + Exe + "\" " + sCommand);
			psi.UseShellExecute = false;
			psi.EnvironmentVariables["MONO_IOMAP"] = "all";
			psi.EnvironmentVariables["MONO_REGISTRY_PATH"] = fx.Path("registry");
			psi.EnvironmentVariables["MONO_EVENTLOG_TYPE"] = "local:" + fx.Path("log");
			psi.EnvironmentVariables["TMPDIR"] = fx.Folder;
			// Waiting for exit ensures the registry and log files are complete before the test
			// reads them.
			Process.Start(psi).WaitForExit();
		}

		/// <summary>The event log's messages, oldest first, without the program's prefix.</summary>
		private static string[] Log(Fixture fx)
		{
			List<string> asLog = new List<string>();
			string sFolder = fx.Path("log/Zenvitra Events");
			// Entries are numbered files starting at 1, and the first missing number ends the
			// read.
			for (int i = 1; File.Exists(Path.Combine(sFolder, i + ".log")); i++)
			{
				string sEntry = File.ReadAllText(Path.Combine(sFolder, i + ".log"));
				// Skips 35 characters from the start of the prefix: the 31-character service name
				// plus the two CR LF pairs that Program puts in Log.sPreLog.
				asLog.Add(sEntry.Substring(sEntry.IndexOf("Talmenex Folder Creator Service") + 35).Trim('\0', '\r', '\n', ' '));
			}
			return asLog.ToArray();
		}

		private static string ServiceKey(Fixture fx)
		{
			string sValues = fx.Path("registry/LocalMachine/system/currentcontrolset/services/talmenexfoldercreatorservice/values.xml");
			// Returns null when the service key has no values file, which is how the uninstall is
			// checked.
			return File.Exists(sValues) ? File.ReadAllText(sValues) : null;
		}

		[Fact]
		public void InstallRecordsTheServiceAndUninstallRemovesIt()
		{
			using (Fixture fx = new Fixture())
			{
				Run(fx, "/i");
				Assert.Contains(">" + Exe + "<", ServiceKey(fx));
				Assert.Contains(">Service to create Folders in Alchemy databases automaticly.<", ServiceKey(fx));
				Run(fx, "/u");
				Assert.Null(ServiceKey(fx));
				Assert.Equal(new[] { "Service installed", "Service is uninstalled" }, Log(fx));
			}
		}

		[Fact]
		public void AStartedServiceLogsItsStartAndItsLicenceRefusal()
		{
			using (Fixture fx = new Fixture())
			{
				Run(fx, "/i");
				Run(fx, "/r");
				// Polls up to 100 times at 200 ms, 20 seconds in all, for the "Service Stopped"
				// entry that follows the licence refusal.
				for (int i = 0; i < 100 && Array.IndexOf(Log(fx), "Service Stopped") < 0; i++)
					System.Threading.Thread.Sleep(200);
				Run(fx, "/s");
				Run(fx, "/u");

				string[] asLog = Log(fx);
				Assert.Equal(new[] { "Service installed", "Service started", "Starting Service" }, new[] { asLog[0], asLog[1], asLog[2] });
				Assert.StartsWith("Talmenex license file not found: ", asLog[3]);
				Assert.Equal(new[] { "Service Stopped", "Service Stopped", "Service stopped", "Service is uninstalled" }, new[] { asLog[4], asLog[5], asLog[6], asLog[7] });
			}
		}

		[Fact]
		public void StoppingTheTimerThreadAgainSucceeds()
		{
			using (Fixture fx = new Fixture())
			{
				FolderCreatorService service = new FolderCreatorService();
				MethodInfo stop = typeof(FolderCreatorService).GetMethod("StopTimerThread", BindingFlags.NonPublic | BindingFlags.Instance);
				Assert.True(service.StartTimerThread());
				System.Threading.Thread.Sleep(500);
				// StopTimerThread is private, and a second call after the thread has stopped must
				// also return true.
				Assert.True((bool)stop.Invoke(service, null));
				Assert.True((bool)stop.Invoke(service, null));
			}
		}

		[Fact]
		public void StopRefusesAServiceThatIsNotRunning()
		{
			using (Fixture fx = new Fixture())
			{
				Run(fx, "/s");
				// With no service installed, Stop throws and Program logs the message after its
				// own text.
				Assert.Equal(new[] { "Exception while trying to stop the Talmenex Folder Creator Service: Cannot stop TalmenexFolderCreatorService service on computer '.'." }, Log(fx));
			}
		}

		[Fact]
		public void UsageBoxNamesTheCommands()
		{
			using (Ui ui = new Ui())
			{
				ui.Answer(DialogResult.OK);
				// Main is not public, so it is invoked by reflection with "/?" to show the usage
				// box in this process.
				typeof(SettingsForm).Assembly.GetType("ElvoLix.Program").GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { new[] { "/?" } });
				Assert.StartsWith("Talmenex Folder Creator Service\n------------------------------\nUsage:\tElvoLix.exe /i|u|r|s|setup\n", ui.Messages[0]);
			}
		}
	}
}
