using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using agent_troubleshooting_tool;

namespace Process_util
{
    /// <summary>
    /// Acting as the logged-on user from the tool when it runs as SYSTEM (launched by the agent):
    /// impersonating that user on the calling thread, and opening links in that user's session.
    /// </summary>
    static class ProcessExtensions
    {
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct STARTUPINFO
        {
            public int cb;
            public string lpReserved, lpDesktop, lpTitle;
            public int dwX, dwY, dwXSize, dwYSize, dwXCountChars, dwYCountChars, dwFillAttribute, dwFlags;
            public short wShowWindow, cbReserved2;
            public IntPtr lpReserved2, hStdInput, hStdOutput, hStdError;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct PROCESS_INFORMATION
        {
            public IntPtr hProcess, hThread;
            public int dwProcessId, dwThreadId;
        }

        private const uint CREATE_UNICODE_ENVIRONMENT = 0x00000400;

        [DllImport("kernel32.dll")]
        private static extern uint WTSGetActiveConsoleSessionId();

        [DllImport("wtsapi32.dll", SetLastError = true)]
        private static extern bool WTSQueryUserToken(uint sessionId, out IntPtr token);

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern bool ImpersonateLoggedOnUser(IntPtr token);

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern bool RevertToSelf();

        [DllImport("userenv.dll", SetLastError = true)]
        private static extern bool CreateEnvironmentBlock(out IntPtr environment, IntPtr token, bool inherit);

        [DllImport("userenv.dll", SetLastError = true)]
        private static extern bool DestroyEnvironmentBlock(IntPtr environment);

        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool CreateProcessAsUser(IntPtr token, string applicationName, string commandLine, IntPtr processAttributes, IntPtr threadAttributes,
            bool inheritHandles, uint creationFlags, IntPtr environment, string currentDirectory, ref STARTUPINFO startupInfo, out PROCESS_INFORMATION processInformation);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool CloseHandle(IntPtr handle);

        /// <summary>
        /// Impersonates the console session's user on this thread; false when there is none or the
        /// tool may not (it must run as SYSTEM).
        /// </summary>
        public static bool ImpersonateUserInSystemProc()
        {
            IntPtr token;
            if (!WTSQueryUserToken(WTSGetActiveConsoleSessionId(), out token))
            {
                Logger.USERMSG("ImpersonateUserInSystemProc : no user token, error " + Marshal.GetLastWin32Error());
                return false;
            }
            bool impersonated = ImpersonateLoggedOnUser(token);
            CloseHandle(token);
            return impersonated;
        }

        public static void RevertToSysProc()
        {
            RevertToSelf();
        }

        /// <summary>
        /// Opens a link with the user's browser, in the user's session when the tool runs as
        /// SYSTEM.
        /// </summary>
        public static void OpenUrlFromSysProc(string url)
        {
            IntPtr token;
            if (!global_data.isSystemProcess || !WTSQueryUserToken(WTSGetActiveConsoleSessionId(), out token))
            {
                Process.Start(url);
                return;
            }
            IntPtr environment;
            CreateEnvironmentBlock(out environment, token, false);
            STARTUPINFO startupInfo = new STARTUPINFO { cb = Marshal.SizeOf(typeof(STARTUPINFO)), lpDesktop = @"winsta0\default" };
            PROCESS_INFORMATION processInformation;
            if (CreateProcessAsUser(token, null, "rundll32.exe url.dll,FileProtocolHandler " + url, IntPtr.Zero, IntPtr.Zero, false,
                CREATE_UNICODE_ENVIRONMENT, environment, null, ref startupInfo, out processInformation))
            {
                CloseHandle(processInformation.hThread);
                CloseHandle(processInformation.hProcess);
            }
            else
            {
                Logger.USERMSG("OpenUrlFromSysProc : error " + Marshal.GetLastWin32Error());
            }
            DestroyEnvironmentBlock(environment);
            CloseHandle(token);
        }
    }
}
