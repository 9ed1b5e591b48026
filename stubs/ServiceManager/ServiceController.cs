// Stand-in for the Windows service manager's ServiceController, whose Start and Stop Mono leaves
// unimplemented here. Only the members that ElvoLix calls, compiled into ElvoLix.exe from source (it
// takes precedence over System.ServiceProcess's, warning CS0436). Start runs the service recorded by
// ServiceInstaller under mono-service, with a lock file that holds its process ID; Stop ends the
// service that Start started, as the service manager's stop does (mono-service calls OnStop).
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;

namespace System.ServiceProcess
{
	public class ServiceController
	{
		public string ServiceName = "";

		private string LockFile
		{
			get { return Path.Combine(Path.GetTempPath(), ServiceName + ".lock"); }
		}

		public void Start()
		{
			RegistryKey key = Registry.LocalMachine.OpenSubKey(ServiceInstaller.ServicesKey + ServiceName);
			if (key == null)
				throw new InvalidOperationException("Service " + ServiceName + " was not found on computer '.'.");
			string sImagePath = key.GetValue("ImagePath").ToString();
			key.Close();
			// mono-service puts the service in the background and returns.
			Process.Start("mono-service", "-l:\"" + LockFile + "\" -n:" + ServiceName + " \"" + sImagePath + "\"").WaitForExit();
		}

		public void Stop()
		{
			int nProcessID;
			try
			{
				nProcessID = int.Parse(File.ReadAllText(LockFile).Trim());
				Process.GetProcessById(nProcessID).Dispose();
			}
			catch (Exception)
			{
				throw new InvalidOperationException("Cannot stop " + ServiceName + " service on computer '.'.");
			}
			Process.Start("kill", "-TERM " + nProcessID).WaitForExit();
		}
	}
}
