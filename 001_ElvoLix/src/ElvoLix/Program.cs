/*
 * Entry point that either manages the Windows service or runs it, depending on the first
 * command-line argument compared case-insensitively. /i and /u drive a TransactedInstaller over
 * the service installer, and /r and /s send start and stop requests through ServiceController. /?
 * shows usage and /setup opens the settings dialog. Each of these branches returns without running
 * the service. With no argument, or any other one, control falls through to ServiceBase.Run, which
 * hands the process to the service control manager.
 */
using System;
using System.ServiceProcess;
using System.Configuration.Install;

namespace ElvoLix
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main(string[] args)
        {
            try
            {
                // Set before any branch logs, so every event entry carries this prefix; the tests
                // strip it by its length.
                Log.sPreLog = "Talmenex Folder Creator Service\r\n\r\n";

                string commandLineArg = null;
                // Only args[0] is examined; further arguments are ignored.
                if (args.Length > 0)
                {
                    commandLineArg = args[0];
                }
                if ((commandLineArg != null) && (commandLineArg.ToLower() == "/i")) // install
                {
                    TransactedInstaller ti = new TransactedInstaller();
                    TalmenexServerInstaller mi = new TalmenexServerInstaller();
                    ti.Installers.Add(mi);
                    // The install context gets the running executable's full path as assemblypath,
                    // and the tests find that path in the service's registry key.
                    String path = String.Format("/assemblypath={0}", System.Reflection.Assembly.GetExecutingAssembly().Location);
                    String[] cmdline = { path };
                    InstallContext ctx = new System.Configuration.Install.InstallContext("", cmdline);
                    ti.Context = ctx;

                    try
                    {
                        // Any failure is logged and ends Main, so the description below is written
                        // only for a service that installed.
                        ti.Install(new System.Collections.Hashtable());
                    }
                    catch (System.Exception ue)
                    {
                        Log.LogEvent("Exception while installing service: " + ue.Message, System.Diagnostics.EventLogEntryType.Error);
                        return;
                    }

                    Microsoft.Win32.RegistryKey system;
                    // OpenSubKey opens an existing key, so this must follow the install that
                    // creates the service key. The true argument requests the write access
                    // SetValue needs.
                    system = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("System\\CurrentControlSet\\Services\\TalmenexFolderCreatorService", true);
                    system.SetValue("Description", "Service to create Folders in Alchemy databases automaticly.");
                    system.Close();

                    Log.LogEvent("Service installed", System.Diagnostics.EventLogEntryType.Information);
                    return;
                }
                else if ((commandLineArg != null) && (commandLineArg.ToLower() == "/u")) // uninstall
                {
                    TransactedInstaller ti = new TransactedInstaller();
                    TalmenexServerInstaller mi = new TalmenexServerInstaller();
                    ti.Installers.Add(mi);
                    String path = String.Format("/assemblypath={0}", System.Reflection.Assembly.GetExecutingAssembly().Location);
                    String[] cmdline = { path };
                    InstallContext ctx = new System.Configuration.Install.InstallContext("", cmdline);
                    ti.Context = ctx;

                    try
                    {
                        // Uninstall accepts a null saved state. Failures are logged and end Main
                        // before the success entry.
                        ti.Uninstall(null);
                    }
                    catch (System.Exception ue)
                    {
                        Log.LogEvent("Exception while Uninstalling service: " + ue.Message, System.Diagnostics.EventLogEntryType.Error);
                        return;
                    }

                    Log.LogEvent("Service is uninstalled", System.Diagnostics.EventLogEntryType.Information);
                    return;
                }
                else if ((commandLineArg != null) && (commandLineArg.ToLower() == "/?"))
                {
                    string sFilename = System.Reflection.Assembly.GetExecutingAssembly().GetName().Name;
                    // {0} is the assembly name without extension, so the usage text follows
                    // whatever the executable is called.
                    string sMessage = string.Format("Talmenex Folder Creator Service\n------------------------------\nUsage:\t{0}.exe /i|u|r|s|setup\n\nExample:\t{0}.exe /i\tInstall service\n       \t{0}.exe /u\tUninstall service\n       \t{0}.exe /r\tRun/start service\n       \t{0}.exe /s\tStop service\n       \t{0}.exe /setup\tShow the Settings dialog",sFilename);
                    System.Windows.Forms.MessageBox.Show(null, sMessage, sFilename, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Question);
                    return;
                }
                else if ((commandLineArg != null) && (commandLineArg.ToLower() == "/r")) // run
                {
                    // start the service
                    try
                    {
                        // With no MachineName set, the controller targets the local machine. Start
                        // only sends the request and does not wait, so the logged entry means the
                        // request was accepted, not that the service is running.
                        ServiceController sc = new ServiceController();
                        sc.ServiceName = "TalmenexFolderCreatorService";
                        sc.Start();
                        Log.LogEvent("Service started", System.Diagnostics.EventLogEntryType.Information);
                        return;
                    }
                    catch (System.Exception ue)
                    {
                        Log.LogEvent("Exception while trying to start the TalmenexFolderCreatorService service: " + ue.Message, System.Diagnostics.EventLogEntryType.Error);
                        return;
                    }
                }
                else if ((commandLineArg != null) && (commandLineArg.ToLower() == "/s")) // stop
                {
                    // stop the service
                    try
                    {
                        ServiceController sc = new ServiceController();
                        sc.ServiceName = "TalmenexFolderCreatorService";
                        // Stop throws when the service is not installed or not running, and the
                        // caught message is logged after the text below.
                        sc.Stop();
                        Log.LogEvent("Service stopped", System.Diagnostics.EventLogEntryType.Information);
                        return;
                    }
                    catch (System.Exception ue)
                    {
                        Log.LogEvent("Exception while trying to stop the Talmenex Folder Creator Service: " + ue.Message, System.Diagnostics.EventLogEntryType.Error);
                        return;
                    }
                }
                else if ((commandLineArg != null) && (commandLineArg.ToLower() == "/setup")) // setup dialog
                {
                    // start Settings dialog
                    try
                    {
                        // Visual styles must be enabled before the first form is created, so this
                        // precedes constructing SettingsForm.
                        System.Windows.Forms.Application.EnableVisualStyles();
                        System.Windows.Forms.Application.DoEvents();

                        SettingsForm oSettingsForm = new SettingsForm();
                        oSettingsForm.ShowDialog();
                        return;
                    }
                    catch (System.Exception ue)
                    {
                        // Unlike the other branches, failures in /setup are reported on screen and
                        // not in the event log.
                        System.Windows.Forms.MessageBox.Show(null,"Exception while trying to open the Talmenex Folder Creator Service settings dialog: " + ue.Message, "Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                        return;
                    }
                }
            }
            catch (System.Exception ue)
            {
                // Catches anything the branches let escape, such as a registry failure after
                // install, and still returns without starting the service.
                Log.LogEvent("Exception while calling the Talmenex Folder Creator Service installer: " + ue.Message, System.Diagnostics.EventLogEntryType.Error);
                return;
            }

            ServiceBase[] ServicesToRun;
            ServicesToRun = new ServiceBase[] { new FolderCreatorService() };
            // Reached only when no branch returned; Run blocks until the service control manager
            // stops the service.
            ServiceBase.Run(ServicesToRun);
        }
    }
}
