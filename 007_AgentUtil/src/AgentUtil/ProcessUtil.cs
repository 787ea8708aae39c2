/*
 * Finds the token of a process running in the caller's own session, using explorer for the user
 * and winlogon for the machine, and turns it into a registry hive handle or a user SID string. The
 * Get*Hive and GetCurrentUserSID methods each scan processes by name, keep the first one whose
 * session id matches the current process, and pass its PID to GetPrimaryToken. GetRegistryHive
 * then briefly impersonates that token to open its current-user key, while ProcessTokenToSid reads
 * the token's user SID. The token is closed once it has been used. The remaining members bring a
 * process window to the front and read a process command line through WMI.
 */
using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.Linq;
using System.Management;
using System.Runtime.InteropServices;

namespace AgentUtil
{
    /// <summary>
    /// Holds Win32 constants, interop structs and P/Invoke declarations, plus helpers built on
    /// them; every helper returns an empty or zero value when it fails, rather than throwing.
    /// </summary>
    internal static class ProcessUtil
    {
        private const string advapi32 = "advapi32.dll";

        private const uint CREATE_UNICODE_ENVIRONMENT = 1024u;

        private const int ERROR_NO_MORE_ITEMS = 259;

        private const int GENERIC_ALL_ACCESS = 268435456;

        private static UIntPtr HKEY_CURRENT_USER = new UIntPtr(2147483649u);

        private static UIntPtr HKEY_LOCAL_MACHINE = new UIntPtr(2147483650u);

        private const string kernel32 = "kernel32.dll";

        private const int KEY_ALL_ACCESS = 983103;

        private const int KEY_CREATE_LINK = 32;

        private const int KEY_CREATE_SUB_KEY = 4;

        private const int KEY_ENUMERATE_SUB_KEYS = 8;

        private const int KEY_EXECUTE = 131097;

        private const int KEY_NOTIFY = 16;

        private const int KEY_QUERY_VALUE = 1;

        private const int KEY_READ = 131097;

        private const int KEY_SET_VALUE = 2;

        private const int KEY_WRITE = 131078;

        private const int REG_ERR_NOT_DWORD = 4;

        private const int REG_ERR_NOT_EXIST = 1;

        private const int REG_ERR_NOT_STRING = 2;

        private const int REG_ERR_OK = 0;

        private const int REG_OPTION_NON_VOLATILE = 0;

        private const int STARTF_FORCEONFEEDBACK = 64;

        private const int STARTF_USESHOWWINDOW = 1;

        private const int SW_HIDE = 0;

        private const int SW_RESTORE = 9;

        private const short SW_SHOW = 5;

        private const int SW_SHOWDEFAULT = 10;

        private const int SW_SHOWMAXIMIZED = 3;

        private const int SW_SHOWMINIMIZED = 2;

        private const int SW_SHOWNOACTIVATE = 4;

        private const int SW_SHOWNORMAL = 1;

        private const uint TOKEN_ASSIGN_PRIMARY = 1u;

        private const uint TOKEN_DUPLICATE = 2u;

        private const uint TOKEN_QUERY = 8u;

        private const string user32 = "user32.dll";

        /// <summary>
        /// Mirrors the native SECURITY_ATTRIBUTES layout; GetPrimaryToken must set nLength to the
        /// marshalled size before passing it to DuplicateTokenEx.
        /// </summary>
        internal struct SECURITY_ATTRIBUTES
        {
            public uint nLength;

            public IntPtr lpSecurityDescriptor;

            public bool bInheritHandle;
        }

        internal enum SECURITY_IMPERSONATION_LEVEL
        {
            SecurityAnonymous = 0,
            SecurityIdentification = 1,
            SecurityImpersonation = 2,
            SecurityDelegation = 3
        }

        internal enum TOKEN_INFORMATION_CLASS
        {
            TokenUser = 1,
            TokenGroups = 2,
            TokenPrivileges = 3,
            TokenOwner = 4,
            TokenPrimaryGroup = 5,
            TokenDefaultDacl = 6,
            TokenSource = 7,
            TokenType = 8,
            TokenImpersonationLevel = 9,
            TokenStatistics = 10,
            TokenRestrictedSids = 11,
            TokenSessionId = 12
        }

        internal enum TOKEN_TYPE
        {
            TokenPrimary = 1,
            TokenImpersonation = 2
        }

        /// <summary>
        /// Matches the header of the buffer GetTokenInformation fills for TokenUser; its Sid points
        /// back into that same buffer, so it is only valid until the buffer is freed.
        /// </summary>
        private struct TOKEN_USER
        {
            public _SID_AND_ATTRIBUTES User;
        }

        public struct _SID_AND_ATTRIBUTES
        {
            public IntPtr Sid;

            public int Attributes;
        }

        [DllImport("kernel32.dll", EntryPoint = "CloseHandle", SetLastError = true)]
        public static extern bool CloseHandle(IntPtr hObject);

        [DllImport("advapi32.dll", CharSet = CharSet.Auto)]
        public static extern bool ConvertSidToStringSid(IntPtr pSID, [In][Out][MarshalAs(UnmanagedType.LPTStr)] ref string StringSid);

        [DllImport("advapi32.dll", EntryPoint = "DuplicateTokenEx", SetLastError = true)]
        public static extern bool DuplicateTokenEx(IntPtr hExistingToken, uint dwDesiredAccess, ref SECURITY_ATTRIBUTES lpThreadAttributes, int ImpersonationLevel, int dwTokenType, ref IntPtr phNewToken);

        [DllImport("advapi32.dll", CharSet = CharSet.Auto)]
        public static extern bool GetTokenInformation(IntPtr hToken, TOKEN_INFORMATION_CLASS tokenInfoClass, IntPtr TokenInformation, int tokeInfoLength, ref int reqLength);

        [DllImport("advapi32.dll", EntryPoint = "ImpersonateLoggedOnUser", SetLastError = true)]
        public static extern bool ImpersonateLoggedOnUser(IntPtr hToken);

        [DllImport("user32.dll")]
        public static extern bool IsIconic(IntPtr hWnd);

        [DllImport("advapi32.dll", SetLastError = true)]
        public static extern bool OpenProcessToken(IntPtr ProcessHandle, uint DesiredAccess, ref IntPtr TokenHandle);

        /// <summary>
        /// Declared without SetLastError, so failures show only in the returned status code.
        /// </summary>
        [DllImport("advapi32.dll")]
        public static extern int RegDeleteValue(UIntPtr hKey, string lpValueName);

        /// <summary>
        /// Opens the current-user key of whichever user the calling thread is impersonating, which
        /// is why GetRegistryHive calls it between ImpersonateLoggedOnUser and RevertToSelf.
        /// </summary>
        [DllImport("advapi32.dll", CharSet = CharSet.Auto)]
        public static extern int RegOpenCurrentUser(int samDesired, out UIntPtr phkResult);

        [DllImport("advapi32.dll", CharSet = CharSet.Auto)]
        public static extern int RegOpenKeyEx(UIntPtr hKey, string subKey, int ulOptions, int samDesired, out UIntPtr hkResult);

        [DllImport("advapi32.dll", SetLastError = true)]
        public static extern uint RegQueryValueEx(UIntPtr hKey, string lpValueName, int lpReserved, ref RegistryValueKind lpType, IntPtr lpData, ref int lpcbData);

        /// <summary>
        /// Both strings are marshalled as ANSI through the LPStr attributes, so cbData is a count
        /// of single bytes.
        /// </summary>
        [DllImport("advapi32.dll", SetLastError = true)]
        public static extern int RegSetValueEx(UIntPtr hKey, [MarshalAs(UnmanagedType.LPStr)] string lpValueName, int Reserved, RegistryValueKind dwType, [MarshalAs(UnmanagedType.LPStr)] string lpData, int cbData);

        [DllImport("advapi32.dll", SetLastError = true)]
        public static extern bool RevertToSelf();

        [DllImport("user32.dll")]
        public static extern bool SetForegroundWindow(IntPtr hWnd);

        [DllImport("user32.dll")]
        public static extern bool ShowWindowAsync(IntPtr hWnd, int nCmdShow);

        /// <summary>
        /// Restores the process's main window if it is minimized, then asks for it to become the
        /// foreground window. Returns false when the process has no main window handle or its title
        /// is empty. An id with no running process makes GetProcessById throw ArgumentException,
        /// and this method does not catch it.
        /// </summary>
        public static bool BringWindowToFront(int processId)
        {
            Process process = Process.GetProcessById(processId);
            if (process == null)
            {
                return false;
            }
            IntPtr mainWindowHandle = process.MainWindowHandle;
            if (process.MainWindowHandle == IntPtr.Zero || string.Equals(process.MainWindowTitle.ToString(), ""))
            {
                return false;
            }
            if (ProcessUtil.IsIconic(mainWindowHandle))
            {
                // The value 9 equals the SW_RESTORE constant declared above; it un-minimizes the
                // window before the foreground request.
                ProcessUtil.ShowWindowAsync(mainWindowHandle, 9);
            }
            // The return value of SetForegroundWindow is ignored, so true means only that a window
            // was found.
            ProcessUtil.SetForegroundWindow(mainWindowHandle);
            return true;
        }

        /// <summary>
        /// Returns the command line that WMI reports for the process, or an empty string on any
        /// failure.
        /// </summary>
        public static string GetCommandLineArgs(int ProcessId)
        {
            string commandLine = string.Empty;
            LoggerUtil.DebugLog("@@@ Inside GetCommandLineArgs @@@");
            try
            {
                using (ManagementObjectSearcher managementObjectSearcher = new ManagementObjectSearcher("SELECT CommandLine FROM Win32_Process WHERE ProcessId = " + ProcessId))
                {
                    using (ManagementObjectCollection managementObjectCollection = managementObjectSearcher.Get())
                    {
                        // If no process matches, SingleOrDefault yields null; a null CommandLine
                        // property likewise fails on ToString. In both cases the exception is
                        // caught below and the initial empty string is returned.
                        commandLine = managementObjectCollection.OfType<ManagementBaseObject>().SingleOrDefault().GetPropertyValue("CommandLine")
                            .ToString();
                    }
                }
            }
            catch (Exception ex)
            {
                LoggerUtil.ErrorLog("GetCommandLineArgs : Exception Caught : {0}\n{1}", ex.Message, ex.StackTrace);
            }
            LoggerUtil.DebugLog("@@@ End of GetCommandLineArgs @@@");
            return commandLine;
        }

        /// <summary>
        /// Returns an open handle to the registry hive of the explorer user in the caller's
        /// session, or UIntPtr.Zero if no such explorer token could be obtained. The handle stays
        /// open for the caller to use.
        /// </summary>
        public static UIntPtr GetCurrentUserHive()
        {
            int explorerId = -1;
            int sessionId = 0;
            UIntPtr hkResult = UIntPtr.Zero;
            LoggerUtil.DebugLog("Inside GetCurrentUserHive method ");
            try
            {
                sessionId = System.Diagnostics.Process.GetCurrentProcess().SessionId;
                LoggerUtil.DebugLog("GetCurrentUserHive : Current session Id   " + sessionId);
                // Several explorer processes can exist across sessions; only those whose session
                // matches the current process are considered.
                System.Diagnostics.Process[] processesByName = System.Diagnostics.Process.GetProcessesByName("explorer");
                for (int i = 0; i < processesByName.Length; i++)
                {
                    if (processesByName[i].SessionId == sessionId)
                    {
                        LoggerUtil.DebugLog("GetCurrentUserHive : Session Id matches");
                        explorerId = processesByName[i].Id;
                        // Ids of 0 and 1 are skipped, so an id must be above 1 before its token is
                        // requested.
                        if (explorerId > 1)
                        {
                            IntPtr primaryToken = ProcessUtil.GetPrimaryToken(explorerId);
                            // Only a successfully duplicated token ends the search; if
                            // GetPrimaryToken returns zero, the loop moves on to the next explorer
                            // in the same session.
                            if (primaryToken != IntPtr.Zero)
                            {
                                hkResult = ProcessUtil.GetRegistryHive(primaryToken);
                                // The token is closed right after use, since GetRegistryHive only
                                // needs it while impersonating.
                                ProcessUtil.CloseHandle(primaryToken);
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LoggerUtil.ErrorLog("GetCurrentUserHive : Error Occured    " + ex.Message);
            }
            LoggerUtil.DebugLog("End of GetCurrentUserHive method ");
            return hkResult;
        }

        /// <summary>
        /// Same search as GetCurrentUserHive, but turns the explorer token into a string SID.
        /// Returns an empty string when no token is found or the lookup fails; the boolean result
        /// of ProcessTokenToSid is not checked.
        /// </summary>
        public static string GetCurrentUserSID()
        {
            int explorerId = -1;
            int sessionId = 0;
            string SIDStr = string.Empty;
            LoggerUtil.DebugLog("Inside GetCurrentUserSID method ");
            try
            {
                sessionId = System.Diagnostics.Process.GetCurrentProcess().SessionId;
                System.Diagnostics.Process[] processesByName = System.Diagnostics.Process.GetProcessesByName("explorer");
                for (int i = 0; i < processesByName.Length; i++)
                {
                    if (processesByName[i].SessionId == sessionId)
                    {
                        LoggerUtil.DebugLog("GetCurrentUserSID : Session Id matches");
                        explorerId = processesByName[i].Id;
                        if (explorerId > 1)
                        {
                            IntPtr primaryToken = ProcessUtil.GetPrimaryToken(explorerId);
                            if (primaryToken != IntPtr.Zero)
                            {
                                ProcessUtil.ProcessTokenToSid(primaryToken, out SIDStr);
                                ProcessUtil.CloseHandle(primaryToken);
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LoggerUtil.ErrorLog("Error Occured    " + ex.Message);
            }
            LoggerUtil.DebugLog("End of GetCurrentUserSID method ");
            return SIDStr;
        }

        /// <summary>
        /// Same flow as GetCurrentUserHive, but uses winlogon in the caller's session. The handle
        /// returned is whatever RegOpenCurrentUser opens while impersonating winlogon's token.
        /// </summary>
        public static UIntPtr GetMachineHive()
        {
            int winlogonId = -1;
            int sessionId = 0;
            UIntPtr hkResult = UIntPtr.Zero;
            LoggerUtil.DebugLog("Inside GetMachineHive method ");
            try
            {
                sessionId = System.Diagnostics.Process.GetCurrentProcess().SessionId;
                System.Diagnostics.Process[] processesByName = System.Diagnostics.Process.GetProcessesByName("winlogon");
                for (int i = 0; i < processesByName.Length; i++)
                {
                    if (processesByName[i].SessionId == sessionId)
                    {
                        LoggerUtil.DebugLog("GetMachineHive : Session Id matches");
                        winlogonId = processesByName[i].Id;
                        if (winlogonId > 1)
                        {
                            IntPtr primaryToken = ProcessUtil.GetPrimaryToken(winlogonId);
                            if (primaryToken != IntPtr.Zero)
                            {
                                hkResult = ProcessUtil.GetRegistryHive(primaryToken);
                                ProcessUtil.CloseHandle(primaryToken);
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LoggerUtil.ErrorLog("Error Occured    " + ex.Message);
            }
            LoggerUtil.DebugLog("End of GetMachineHive method ");
            return hkResult;
        }

        /// <summary>
        /// Opens the process token and duplicates it into a new primary token that the caller owns
        /// and must close. Returns IntPtr.Zero if the process is gone, the token cannot be opened,
        /// or duplication fails.
        /// </summary>
        public static IntPtr GetPrimaryToken(int processId)
        {
            IntPtr phToken = IntPtr.Zero;
            IntPtr phNewToken = IntPtr.Zero;
            System.Diagnostics.Process process = null;
            LoggerUtil.DebugLog("Inside GetPrimaryToken method ");
            try
            {
                process = System.Diagnostics.Process.GetProcessById(processId);
            }
            catch (ArgumentException)
            {
                string message = $"ProcessID {processId} Not Available";
                LoggerUtil.ErrorLog("GetPrimaryToken :    " + message);
                // GetProcessById throws ArgumentException for a PID that is not running; this
                // returns the still-zero token handle early.
                return phNewToken;
            }
            try
            {
                SECURITY_ATTRIBUTES lpThreadAttributes = default(SECURITY_ATTRIBUTES);
                lpThreadAttributes.nLength = (uint)Marshal.SizeOf(lpThreadAttributes);
                // The access value 2 equals TOKEN_DUPLICATE above, which is the one right
                // DuplicateTokenEx needs from the source token.
                if (OpenProcessToken(process.Handle, 2u, ref phToken))
                {
                    // The access 11 is TOKEN_ASSIGN_PRIMARY (1) + TOKEN_DUPLICATE (2) +
                    // TOKEN_QUERY (8). TOKEN_QUERY lets ProcessTokenToSid read the token. Per the
                    // enums above, the level 1 is SecurityIdentification and the type 1 is
                    // TokenPrimary.
                    if (!DuplicateTokenEx(phToken, 11u, ref lpThreadAttributes, 1, 1, ref phNewToken))
                    {
                        string message2 = $"DuplicateTokenEx Error: {Marshal.GetLastWin32Error()}";
                        LoggerUtil.ErrorLog("GetPrimaryToken :     " + message2);
                    }
                    // The source token is closed whether or not duplication succeeded; only the
                    // duplicate is handed back.
                    CloseHandle(phToken);
                }
                else
                {
                    string message3 = $"OpenProcessToken Error: {Marshal.GetLastWin32Error()}";
                    LoggerUtil.ErrorLog("GetPrimaryToken :     " + message3);
                }
            }
            catch (Exception ex)
            {
                LoggerUtil.ErrorLog("GetPrimaryToken :Error Occured    " + ex.Message);
            }
            LoggerUtil.DebugLog("End of GetPrimaryToken method ");
            return phNewToken;
        }

        /// <summary>
        /// Opens the current-user hive as seen by the token's user, by impersonating it on this
        /// thread just for the RegOpenCurrentUser call. A zero token skips all of this and returns
        /// UIntPtr.Zero.
        /// </summary>
        public static UIntPtr GetRegistryHive(IntPtr dcProcessToken)
        {
            UIntPtr phkResult = UIntPtr.Zero;
            LoggerUtil.DebugLog("Inside GetRegistryHive method ");
            try
            {
                if (dcProcessToken != IntPtr.Zero)
                {
                    if (ProcessUtil.ImpersonateLoggedOnUser(dcProcessToken))
                    {
                        // The status code is not checked, so on failure the caller receives
                        // whatever phkResult holds after the call.
                        ProcessUtil.RegOpenCurrentUser(KEY_ALL_ACCESS, out phkResult);
                        // Reverting right away keeps the thread from running the rest of the agent
                        // code under the borrowed identity.
                        ProcessUtil.RevertToSelf();
                    }
                    else
                    {
                        LoggerUtil.ErrorLog("GetRegistryHive : ImpersonateLoggedOnUser Error: " + Marshal.GetLastWin32Error());
                    }
                }
            }
            catch (Exception ex)
            {
                LoggerUtil.ErrorLog("GetRegistryHive : Error Occured    " + ex.Message);
            }
            LoggerUtil.DebugLog("End of GetRegistryHive method ");
            return phkResult;
        }

        /// <summary>
        /// Reads the TokenUser information from the token and formats its SID as a string. It
        /// returns the success of GetTokenInformation, and SIDStr stays empty if that call fails.
        /// </summary>
        public static bool ProcessTokenToSid(IntPtr token, out string SIDStr)
        {
            // A fixed 256-byte buffer is used. If the token's user data needs more,
            // GetTokenInformation fails and reports the size it needs in tokeInfoLength, and the
            // method then returns false.
            IntPtr tokenInfo = Marshal.AllocHGlobal(256);
            SIDStr = string.Empty;
            LoggerUtil.DebugLog("Inside ProcessTokenToSid method ");
            try
            {
                int tokeInfoLength = 256;
                bool succeeded = GetTokenInformation(token, TOKEN_INFORMATION_CLASS.TokenUser, tokenInfo, tokeInfoLength, ref tokeInfoLength);
                if (succeeded)
                {
                    TOKEN_USER tokenUser = (TOKEN_USER)Marshal.PtrToStructure(tokenInfo, typeof(TOKEN_USER));
                    // The SID pointer refers into tokenInfo, so the conversion has to happen here,
                    // before the finally block frees that buffer.
                    ConvertSidToStringSid(tokenUser.User.Sid, ref SIDStr);
                    LoggerUtil.DebugLog("User SID String   " + SIDStr);
                }
                LoggerUtil.DebugLog("End of ProcessTokenToSid method ");
                return succeeded;
            }
            catch (Exception ex)
            {
                LoggerUtil.ErrorLog("ProcessTokenToSid : Error Occured    " + ex.Message);
                LoggerUtil.DebugLog("End of ProcessTokenToSid method ");
                return false;
            }
            finally
            {
                // Runs after both the success and the exception return, so the unmanaged buffer is
                // always released.
                Marshal.FreeHGlobal(tokenInfo);
            }
        }
    }
}
