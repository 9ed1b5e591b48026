/*
 * Declares a sequential struct of seven int status fields and an enum of seven state codes, plus
 * an application ID enum whose final LAST_ITEM takes the next value, seven.
 */
using System.Runtime.InteropServices;

namespace ElvoLix
{
    /// <summary>
    /// Sequential layout keeps the fields in declared order, so the struct can be marshalled to
    /// native code that expects that layout.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct SERVICE_STATUS
    {
        public int serviceType;
        public int currentState;
        public int controlsAccepted;
        public int win32ExitCode;
        public int serviceSpecificExitCode;
        public int checkPoint;
        public int waitHint;
    };

    public enum State
    {
        SERVICE_STOPPED = 0x00000001,
        SERVICE_START_PENDING = 0x00000002,
        SERVICE_STOP_PENDING = 0x00000003,
        SERVICE_RUNNING = 0x00000004,
        SERVICE_CONTINUE_PENDING = 0x00000005,
        SERVICE_PAUSE_PENDING = 0x00000006,
        SERVICE_PAUSED = 0x00000007,
    }
}

namespace BelsaFen
{
    public enum ApplicationID
    {
        TalmenexTaskServer=0,
         TalmenexDataBaseViewer=1,
         TalmenexDocumentRouter=2,
         TalmenexDocumentProcessor=3,
         TalmenexRemoteControl=4,
         TalmenexInvoiceManagment=5,
         TalmenexFolderWizard = 6,
        /// <summary>
        /// Equals the number of members before it, here seven.
        /// </summary>
        LAST_ITEM, 
    }
}
