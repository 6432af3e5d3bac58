using System;
using System.Runtime.InteropServices;

namespace WindowsSystemPower
{
    /// <summary>
    /// Provides the WIN32 constants and functionality
    /// </summary>
    public class Win32API
    {
        #region Win32 API Code
        /// <summary>
        /// Modes required for calling AdjustPrivileges function
        /// </summary>
        internal const int SE_PRIVILEGE_ENABLED = 0x00000002;
        internal const int TOKEN_QUERY = 0x00000008;
        internal const int TOKEN_ADJUST_PRIVILEGES = 0x00000020;
        internal const string SE_SHUTDOWN_NAME = "SeShutdownPrivilege";
        /// <summary>
        /// Defines flags for ExitWindowsEx
        /// </summary>
        private enum ExitWindows : uint
        {
            LogOff = 0x00,
            ShutDown = 0x01,
            Reboot = 0x02,
            PowerOff = 0x08,
            RestartApps = 0x40,
            Force = 0x04,
            ForceIfHung = 0x10,
            Hybrid = 0x400000
        }
        /// <summary>
        /// Defines reason codes for ExitWindowsEx
        /// </summary>
        [Flags]
        private enum ShutdownReason : uint
        {
            MajorApplication = 0x00040000,
            MajorHardware = 0x00010000,
            MajorLegacyApi = 0x00070000,
            MajorOperatingSystem = 0x00020000,
            MajorOther = 0x00000000,
            MajorPower = 0x00060000,
            MajorSoftware = 0x00030000,
            MajorSystem = 0x00050000,

            MinorBlueScreen = 0x0000000F,
            MinorCordUnplugged = 0x0000000b,
            MinorDisk = 0x00000007,
            MinorEnvironment = 0x0000000c,
            MinorHardwareDriver = 0x0000000d,
            MinorHotfix = 0x00000011,
            MinorHung = 0x00000005,
            MinorInstallation = 0x00000002,
            MinorMaintenance = 0x00000001,
            MinorMMC = 0x00000019,
            MinorNetworkConnectivity = 0x00000014,
            MinorNetworkCard = 0x00000009,
            MinorOther = 0x00000000,
            MinorOtherDriver = 0x0000000e,
            MinorPowerSupply = 0x0000000a,
            MinorProcessor = 0x00000008,
            MinorReconfig = 0x00000004,
            MinorSecurity = 0x00000013,
            MinorSecurityFix = 0x00000012,
            MinorSecurityFixUninstall = 0x00000018,
            MinorServicePack = 0x00000010,
            MinorServicePackUninstall = 0x00000016,
            MinorTermSrv = 0x00000020,
            MinorUnstable = 0x00000006,
            MinorUpgrade = 0x00000003,
            MinorWMI = 0x00000015,

            FlagUserDefined = 0x40000000,
            FlagPlanned = 0x80000000
        }

        #endregion
        #region DLL Import
        /// <summary>
        /// Import ExitWindowsEx function from user32.dll
        /// </summary>
        /// <returns>
        /// bool
        /// </returns>
        [DllImport("user32.dll")]
        private static extern bool ExitWindowsEx(uint uFlags, uint dwReason);

        /// <summary>
        /// Import SetSuspendState function from PowrProf.dll
        /// </summary>
        /// <returns>
        /// bool
        /// </returns>
        [DllImport("Powrprof.dll", CharSet = CharSet.Auto, ExactSpelling = true)]
        private static extern bool SetSuspendState(
           bool hibernate,
           bool forceCritical,
           bool disableWakeEvent);
        /// <summary>
        /// Import LockWorkStation function from user32.dll
        /// </summary>
        [DllImport("user32.dll")]
        private static extern void LockWorkStation();

        [DllImport("advapi32.dll", ExactSpelling = true, SetLastError = true)]
        internal static extern bool AdjustTokenPrivileges(IntPtr htok, bool disall,
        ref TokPriv1Luid newst, int len, IntPtr prev, IntPtr relen);
        [DllImport("kernel32.dll", ExactSpelling = true)]
        internal static extern IntPtr GetCurrentProcess();
        [DllImport("kernel32.dll", SetLastError = true)]
        internal static extern bool CloseHandle(IntPtr handle);
        [DllImport("advapi32.dll", ExactSpelling = true, SetLastError = true)]
        internal static extern bool OpenProcessToken(IntPtr h, int acc, ref IntPtr
        phtok);
        [DllImport("advapi32.dll", SetLastError = true)]
        internal static extern bool LookupPrivilegeValue(string host, string name,
        ref long pluid);
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        internal struct TokPriv1Luid
        {
            public int Count;
            public long Luid;
            public int Attr;
        }
        #endregion
        #region Win32 Internal Methods
        static void AdjustPrivileges()
        {
            TokPriv1Luid tp;
            IntPtr hproc = GetCurrentProcess();
            IntPtr htok = IntPtr.Zero;
            OpenProcessToken(hproc, TOKEN_ADJUST_PRIVILEGES | TOKEN_QUERY, ref htok);
            tp.Count = 1;
            tp.Luid = 0;
            tp.Attr = SE_PRIVILEGE_ENABLED;
            LookupPrivilegeValue(null, SE_SHUTDOWN_NAME, ref tp.Luid);

            AdjustTokenPrivileges(htok, false, ref tp, 0, IntPtr.Zero, IntPtr.Zero);
            CloseHandle(htok);
        }

        #endregion
        #region Operating System Functions
        /// <summary>
        /// shuts down the computer
        /// </summary>
        public static void Shutdown(bool isForced)
        {
            AdjustPrivileges();
            ExitWindowsEx((uint)(ExitWindows.ShutDown | (isForced ? ExitWindows.Force : 0)), (uint)ShutdownReason.FlagPlanned);
        }
        public static void ShutdownHybrid(bool isForced)
        {
            AdjustPrivileges();
            ExitWindowsEx((uint)(ExitWindows.ShutDown | ExitWindows.Hybrid | (isForced ? ExitWindows.Force : 0)), (uint)ShutdownReason.FlagPlanned);
        }
        public static void Restart(bool isForced)
        {
            AdjustPrivileges();
            ExitWindowsEx((uint)(ExitWindows.Reboot | (isForced ? ExitWindows.Force : 0)), (uint)ShutdownReason.FlagPlanned);
        }
        /// <summary>
        /// logs off the current user
        /// </summary>
        public static void SignOff(bool isForced)
        {
            AdjustPrivileges();
            ExitWindowsEx((uint)(ExitWindows.LogOff | (isForced ? ExitWindows.Force : 0)), (uint)ShutdownReason.FlagPlanned);
        }
        /// <summary>
        /// locks the workstation using the lockworkstation function
        /// </summary>
        public static void Lock()
        {
            Win32API.LockWorkStation();
        }
        /// <summary>
        /// places the computer in a suspended state
        /// </summary>
        public static void Hibernate()
        {
            Win32API.SetSuspendState(true, true, true);
        }
        /// <summary>
        /// places the computer in a standby mode
        /// </summary>
        public static void StandBy()
        {
            Win32API.SetSuspendState(false, true, true);
        }
        #endregion
    }
}
