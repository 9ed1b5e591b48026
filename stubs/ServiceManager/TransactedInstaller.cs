// Stand-in for TransactedInstaller, whose Install and Uninstall under Mono run none of the installers
// it holds. Only what ElvoLix calls, compiled into ElvoLix.exe from source (it takes precedence over
// System.Configuration.Install's, warning CS0436): each installer it holds runs, then the installers
// that one holds, all with its install context.
using System.Collections;
using System.Configuration.Install;

namespace System.Configuration.Install
{
	public class TransactedInstaller : Installer
	{
		public override void Install(IDictionary stateSaver)
		{
			Run(Installers, delegate(Installer installer) { installer.Install(stateSaver); });
		}

		public override void Uninstall(IDictionary savedState)
		{
			Run(Installers, delegate(Installer installer) { installer.Uninstall(savedState); });
		}

		private void Run(InstallerCollection installers, Action<Installer> action)
		{
			foreach (Installer installer in installers)
			{
				installer.Context = Context;
				action(installer);
				Run(installer.Installers, action);
			}
		}
	}
}
