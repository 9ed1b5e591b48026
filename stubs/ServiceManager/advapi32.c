/*
 * Stand-in for the Windows service manager's SetServiceStatus (ADVAPI32.DLL), which these machines
 * lack. Under mono-service there is no service manager to report to: mono-service itself runs the
 * service, so the status is accepted and the call succeeds. The build makes it a shared library
 * named exactly ADVAPI32.DLL beside ElvoLix.exe, where Mono looks for it first.
 */
int SetServiceStatus(void *hServiceStatus, void *lpServiceStatus)
{
	return 1;
}
