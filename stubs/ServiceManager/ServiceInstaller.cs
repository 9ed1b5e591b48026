// Stand-in for the Windows service manager's ServiceInstaller, which under Mono registers nothing.
// Only what TalmenexServerInstaller sets, compiled into ElvoLix.exe from source (it takes precedence
// over System.ServiceProcess's, warning CS0436). Install records the service under
// HKLM\System\CurrentControlSet\Services\<ServiceName>, as the service manager does, with the
// assembly path of the install context; Uninstall removes that key. Mono keeps the registry in files
// (MONO_REGISTRY_PATH, else /etc/mono/registry).
using System.Collections;
using Microsoft.Win32;

namespace System.ServiceProcess
{
	public class ServiceInstaller : System.Configuration.Install.Installer
	{
		internal const string ServicesKey = @"System\CurrentControlSet\Services\";

		public string ServiceName = "";
		public string DisplayName = "";
		public ServiceStartMode StartType = ServiceStartMode.Manual;

		public override void Install(IDictionary stateSaver)
		{
			base.Install(stateSaver);
			RegistryKey key = Registry.LocalMachine.CreateSubKey(ServicesKey + ServiceName);
			key.SetValue("DisplayName", DisplayName);
			key.SetValue("Start", (int)StartType);
			key.SetValue("ImagePath", AssemblyPath());
			key.Close();
		}

		/// <summary>
		/// Mono's InstallContext keeps the "/" of "/assemblypath=..." in the name and lowercases the
		/// value: where that names no file, the program's own path of the same letters is meant.
		/// </summary>
		private string AssemblyPath()
		{
			string sPath = Context.Parameters["assemblypath"] ?? Context.Parameters["/assemblypath"];
			string sEntry = System.Reflection.Assembly.GetEntryAssembly().Location;
			if (!System.IO.File.Exists(sPath) && sPath == sEntry.ToLower())
				return sEntry;
			return sPath;
		}

		public override void Uninstall(IDictionary savedState)
		{
			base.Uninstall(savedState);
			Registry.LocalMachine.DeleteSubKeyTree(ServicesKey + ServiceName, false);
		}
	}
}
