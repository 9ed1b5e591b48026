// Stand-in for ServiceProcessInstaller, whose Install under Mono throws NotImplementedException. Only
// what TalmenexServerInstaller sets, compiled into ElvoLix.exe from source (it takes precedence over
// System.ServiceProcess's, warning CS0436). The account has no meaning here: mono-service runs the
// service as the user who starts it, so there is nothing to record.
namespace System.ServiceProcess
{
	public class ServiceProcessInstaller : System.Configuration.Install.Installer
	{
		public ServiceAccount Account = ServiceAccount.User;
		public string Username;
		public string Password;
	}
}
