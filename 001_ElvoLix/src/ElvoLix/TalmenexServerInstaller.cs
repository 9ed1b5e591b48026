using System.ServiceProcess;
using System.Configuration.Install;

namespace ElvoLix
{
	/// <summary>
	/// TalmenexServerInstaller - Talmenex Folder Creator Service installer, run by /i and /u
	/// </summary>
    public class TalmenexServerInstaller : Installer
    {
        public TalmenexServerInstaller()
        {	
			// Service Account Information
			ServiceProcessInstaller serviceProcessInstaller	= new ServiceProcessInstaller();
			// LocalSystem needs no credentials, so username and password stay null.
			serviceProcessInstaller.Account					= ServiceAccount.LocalSystem;
			serviceProcessInstaller.Username				= null;
			serviceProcessInstaller.Password				= null;

			// Service Information
			ServiceInstaller serviceInstaller	= new ServiceInstaller();
			serviceInstaller.ServiceName		= "TalmenexFolderCreatorService";
			serviceInstaller.DisplayName		= "Talmenex Folder Creator Service";
			// Automatic start means the service runs at boot without someone logging on.
			serviceInstaller.StartType			= ServiceStartMode.Automatic;

			// Add Installers to Collection
			Installers.Add(serviceProcessInstaller);
			Installers.Add(serviceInstaller);
        }
    }
}
