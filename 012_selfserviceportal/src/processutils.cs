/*
 * Declares Win32 token, registry and window functions through P/Invoke and builds helpers on them.
 * To reach a logged-on user's registry key or SID, a helper first finds explorer or winlogon in
 * this process's session. GetPrimaryToken then opens that process's token and duplicates it as a
 * primary token. Next, either GetRegistryHive impersonates the token just long enough to call
 * RegOpenCurrentUser, or ProcessTokenToSid converts its TokenUser SID to a string. The session
 * helpers close the duplicated token after use and return a zero handle or an empty string when no
 * matching process yields a token. BringWindowToFront restores and activates another process's
 * main window.
 */
using System;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Windows;

namespace selfserviceportal
{

    static class processutils
    {

        /// <summary>
        /// Sequential layout matches the Win32 SECURITY_ATTRIBUTES structure. nLength must be set
        /// to the marshalled size before the struct is passed.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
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

        /// <summary>
        /// Values follow the Win32 TOKEN_INFORMATION_CLASS numbering. Only TokenUser is used here.
        /// </summary>
        private enum TOKEN_INFORMATION_CLASS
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

        /// <summary>
        /// TokenPrimary is 1, the value passed as dwTokenType in GetPrimaryToken.
        /// </summary>
        internal enum TOKEN_TYPE
        {
          TokenPrimary = 1,
          TokenImpersonation
        }

        private const short SW_SHOW = 5;
        /// <summary>
        /// Token access flags combined in GetPrimaryToken: 8 | 2 | 1 = 11.
        /// </summary>
        private const uint  TOKEN_QUERY = 8;
        private const uint  TOKEN_DUPLICATE = 2;
        private const uint  TOKEN_ASSIGN_PRIMARY = 1;
        private const int   GENERIC_ALL_ACCESS = 268435456;
        private const int   STARTF_USESHOWWINDOW = 1;
        private const int   STARTF_FORCEONFEEDBACK = 64;
        private const uint  CREATE_UNICODE_ENVIRONMENT = 0x00000400;
        private const int   ERROR_NO_MORE_ITEMS = 259;
        private const int   SW_HIDE = 0;
        private const int   SW_SHOWNORMAL = 1;
        private const int   SW_SHOWMINIMIZED = 2;
        private const int   SW_SHOWMAXIMIZED = 3;
        private const int   SW_SHOWNOACTIVATE = 4;
        private const int   SW_RESTORE = 9;
        private const int   SW_SHOWDEFAULT = 10;

        public const int KEY_ALL_ACCESS = 0xF003F;
        public const int KEY_CREATE_LINK = 0x0020;
        public const int KEY_CREATE_SUB_KEY = 0x0004;
        public const int KEY_ENUMERATE_SUB_KEYS = 0x0008;
        public const int KEY_EXECUTE = 0x20019;
        public const int KEY_NOTIFY = 0x0010;
        public const int KEY_QUERY_VALUE = 0x0001;
        public const int KEY_READ = 0x20019;
        public const int KEY_SET_VALUE = 0x0002;
        public const int KEY_WRITE = 0x20006;
        public const int REG_OPTION_NON_VOLATILE = 0;

        public const int REG_ERR_OK = 0;
        public const int REG_ERR_NOT_EXIST = 1;
        public const int REG_ERR_NOT_STRING = 2;
        public const int REG_ERR_NOT_DWORD = 4;

        /// <summary>
        /// Predefined root-key handles from the Win32 registry API.
        /// </summary>
        public static UIntPtr HKEY_LOCAL_MACHINE = new UIntPtr(0x80000002u);
        public static UIntPtr HKEY_CURRENT_USER  = new UIntPtr(0x80000001u);

        [DllImport("advapi32.dll", SetLastError = true)]
        public extern static bool DuplicateTokenEx(IntPtr hExistingToken, uint dwDesiredAccess, ref SECURITY_ATTRIBUTES lpThreadAttributes, Int32 ImpersonationLevel, Int32 dwTokenType, ref IntPtr phNewToken);

        [DllImport("advapi32.dll", SetLastError = true)]
        public extern static bool OpenProcessToken(IntPtr ProcessHandle, uint DesiredAccess, ref IntPtr TokenHandle);

        [DllImport("advapi32.dll", SetLastError = true)]
        public extern static bool ImpersonateLoggedOnUser(IntPtr hToken);

        [DllImport("advapi32.dll", SetLastError = true)]
        public extern static bool RevertToSelf();

        [DllImport("kernel32.dll", SetLastError = true)]
        public extern static bool CloseHandle(IntPtr hObject);

        [DllImport("advapi32.dll", CharSet = CharSet.Auto)]
        public static extern int RegOpenCurrentUser(Int32 samDesired, out UIntPtr phkResult);

        [DllImport("advapi32.dll", CharSet = CharSet.Auto)]
        public static extern int RegOpenKeyEx(UIntPtr hKey, String subKey, Int32 ulOptions, Int32 samDesired, out UIntPtr hkResult);

        /// <summary>
        /// The value name and data are marshalled as ANSI (LPStr) strings.
        /// </summary>
        [DllImport("advapi32.dll", SetLastError = true)]
        public static extern int RegSetValueEx(UIntPtr hKey, [MarshalAs(UnmanagedType.LPStr)] string lpValueName, Int32 Reserved, Microsoft.Win32.RegistryValueKind dwType, [MarshalAs(UnmanagedType.LPStr)] string lpData, Int32 cbData);

        /// <summary>
        /// lpData must point to caller-allocated memory, and lpcbData carries its size in bytes
        /// both in and out.
        /// </summary>
        [DllImport("advapi32.dll", SetLastError = true)]
        public static extern uint RegQueryValueEx(UIntPtr hKey, string lpValueName, int lpReserved, ref Microsoft.Win32.RegistryValueKind lpType, System.IntPtr lpData, ref int lpcbData);

        [DllImport("advapi32.dll")]
        public static extern Int32 RegDeleteValue(UIntPtr hKey, string lpValueName);
        
        /// <summary>
        /// reqLength receives the size needed. If the supplied buffer is smaller, the call returns
        /// false.
        /// </summary>
        [DllImport("advapi32", CharSet = CharSet.Auto)]
        static extern bool GetTokenInformation(IntPtr hToken, TOKEN_INFORMATION_CLASS tokenInfoClass, IntPtr TokenInformation, int tokeInfoLength, ref int reqLength);

        [DllImport("advapi32", CharSet = CharSet.Auto)]
        static extern bool ConvertSidToStringSid(IntPtr pSID, [In, Out, MarshalAs(UnmanagedType.LPTStr)] ref String StringSid);

        [DllImport("user32.dll")]
        static extern bool SetForegroundWindow(IntPtr hWnd);

        [DllImport("user32.dll")]
        private static extern bool ShowWindowAsync(IntPtr hWnd, int nCmdShow);

        [DllImport("user32.dll")]
        private static extern bool IsIconic(IntPtr hWnd);

        //Brings the main window of the given process to the front.

        public static Boolean BringWindowToFront(int processId)
        {
            // GetProcessById throws ArgumentException for an ID that is not running, and this
            // method does not catch it.
            Process prev_proc = Process.GetProcessById(processId);                       

            if (prev_proc == null)
            {
                return false;
            }
               
            IntPtr hWnd = prev_proc.MainWindowHandle;

            // Returns false for a process with no main window or with an empty window title.
            if (prev_proc.MainWindowHandle == (IntPtr)0 || (String.Equals(prev_proc.MainWindowTitle.ToString(), "")))
            {
                return false;
            }

            // 9 equals SW_RESTORE, so a minimized window is restored before being brought to the
            // foreground.
            if (IsIconic(hWnd))
                ShowWindowAsync(hWnd, 9);
            SetForegroundWindow(hWnd);
            return true;
        }

  

        public static Boolean ProcessTokenToSid(IntPtr token, out String SIDStr)
        {

            // Uses a fixed 256-byte buffer for the TokenUser data. If GetTokenInformation needs
            // more, it fails and the method returns false with SIDStr left empty.
            IntPtr TokenInformation = Marshal.AllocHGlobal(256);
            IntPtr pstr = IntPtr.Zero;
            SIDStr = string.Empty;
            int ReqSize = 256;

            dclogger.DebugLog("Inside ProcessTokenToSid method ");

            try
            {
                Boolean flag = GetTokenInformation(token, TOKEN_INFORMATION_CLASS.TokenUser, TokenInformation, ReqSize, ref ReqSize);
                if (flag)
                {
                    // TOKEN_USER begins with a SID pointer into this same buffer, so the string
                    // conversion has to happen before finally frees the buffer.
                    TOKEN_USER tokenUser = (TOKEN_USER)Marshal.PtrToStructure(TokenInformation, typeof(TOKEN_USER));
                    // The conversion's result is not checked. The method's return value reflects
                    // only GetTokenInformation.
                    ConvertSidToStringSid(tokenUser.User.Sid, ref SIDStr);
                    dclogger.DebugLog("User SID String   " + SIDStr);
                }
                dclogger.DebugLog("End of ProcessTokenToSid method ");
                return flag;
            }
            catch(Exception e)
            {
                dclogger.ErrorLog("ProcessTokenToSid : Error Occured    " + e.Message);
                dclogger.DebugLog("End of ProcessTokenToSid method ");
                return false;
            }
            finally
            {
                Marshal.FreeHGlobal(TokenInformation);
            }
        }


        //Get the Primary access token of process identified by its ID.

        public static IntPtr GetPrimaryToken(int processId)
        {

            // Returns IntPtr.Zero if the process is gone or any token step fails. On success, the
            // caller owns the returned handle and must close it with CloseHandle.
            IntPtr token= IntPtr.Zero, primaryToken = IntPtr.Zero;
            Process process=null;

            dclogger.DebugLog("Inside GetPrimaryToken method ");
            try
            {
                process = Process.GetProcessById(processId);
            }
            catch (ArgumentException)
            {
                string errorMessage = String.Format("ProcessID {0} Not Available", processId);
                dclogger.ErrorLog("GetPrimaryToken :    " + errorMessage);
                return primaryToken;
            }

            try
            { 
               if (OpenProcessToken(process.Handle, processutils.TOKEN_DUPLICATE, ref token))
               {

                    processutils.SECURITY_ATTRIBUTES sa = new processutils.SECURITY_ATTRIBUTES();
                    // The SECURITY_ATTRIBUTES size is filled in as Win32 requires. In the
                    // duplicate call below, level 1 is SecurityIdentification and type 1 is
                    // TokenPrimary per the enums above. The requested access covers TOKEN_QUERY
                    // for ProcessTokenToSid and the rights ImpersonateLoggedOnUser uses.
                    sa.nLength = (uint)Marshal.SizeOf(sa);

                    //Duplicate the token.
                    if (!processutils.DuplicateTokenEx(token, processutils.TOKEN_QUERY | processutils.TOKEN_DUPLICATE | processutils.TOKEN_ASSIGN_PRIMARY, ref sa, 1, 1, ref primaryToken))
                    {
                        //Get the last Win32 error code
                        string errorMessage = String.Format("DuplicateTokenEx Error: {0}", Marshal.GetLastWin32Error());
                        dclogger.ErrorLog("GetPrimaryToken :     " + errorMessage);
                    }
                    // The source token is closed whether or not duplication succeeded, so only the
                    // duplicate leaves this method.
                    processutils.CloseHandle(token);
               }
               else
               {
                   //Get the last Win32 error code
                   string errorMessage = String.Format("OpenProcessToken Error: {0}", Marshal.GetLastWin32Error());
                   dclogger.ErrorLog("GetPrimaryToken :     " + errorMessage);
               }
            }
            catch(Exception e)
            {
                dclogger.ErrorLog("GetPrimaryToken :Error Occured    " + e.Message);
                dclogger.DebugLog("End of GetPrimaryToken method ");
                return primaryToken;
            }
            return primaryToken;
       }

        //Get the registry key for the process token

        public static UIntPtr GetRegistryHive(IntPtr dcProcessToken)
        {

            // Returns UIntPtr.Zero when no token is given or it cannot be impersonated. Otherwise it returns the key opened by
            // RegOpenCurrentUser, which the caller owns.
            UIntPtr ret = UIntPtr.Zero;

            dclogger.DebugLog("Inside GetRegistryHive method ");
            try
            {
                if (dcProcessToken != IntPtr.Zero)
                {
                    //Impersonation the token given as parameter.
                    if (processutils.ImpersonateLoggedOnUser(dcProcessToken))
                    {
                        //HKEY_CURRENT_USER must be impersonated in order to receive
                        //right hkey value.
                        processutils.RegOpenCurrentUser(KEY_ALL_ACCESS, out ret);
                        // RevertToSelf runs right after the key is opened, returning the thread to
                        // its own identity. The opened key handle is still what gets returned to
                        // the caller.
                        processutils.RevertToSelf();
                    }
                    else
                    {
                        dclogger.ErrorLog("GetRegistryHive : ImpersonateLoggedOnUser Error: " + Marshal.GetLastWin32Error());
                    }
                }
            }
            catch(Exception e)
            {
                dclogger.ErrorLog("GetRegistryHive : Error Occured    " + e.Message);
                dclogger.DebugLog("End of GetRegistryHive method ");
                return ret;
            } 
            return ret;
        }

        public static UIntPtr GetCurrentUserHive()
        {

            System.Int32 processId = -1;
            Int32 explorerSessionID = 0;
            UIntPtr userHive = UIntPtr.Zero;

            dclogger.DebugLog("Inside GetCurrentUserHive method ");
            try
            {
                // This process's session decides which explorer counts as the current user.
                // Example: in session 2, explorer instances from session 1 are skipped.
                explorerSessionID = Process.GetCurrentProcess().SessionId;
                dclogger.DebugLog("GetCurrentUserHive : Current session Id   " +   explorerSessionID.ToString());
                Process[] explorerProcesses = Process.GetProcessesByName("explorer");

                for (Int32 i = 0; i < explorerProcesses.Length; i++)
                {
                    if (explorerProcesses[i].SessionId == explorerSessionID)
                    {
                        dclogger.DebugLog("GetCurrentUserHive : Session Id matches");
                        processId = explorerProcesses[i].Id;
                        // Process IDs 0 and 1 are skipped. The loop stops at the first match whose
                        // token could be obtained and tries later matches otherwise.
                        if (processId > 1)
                        {
                            IntPtr token = GetPrimaryToken(processId);
                            if (token != IntPtr.Zero)
                            {
                                // The token is closed once the key is open, and the key handle is
                                // returned to the caller.
                                userHive = GetRegistryHive(token);
                                processutils.CloseHandle(token);
                                break;
                            }
                        }
                    }
                }                
            }
            catch(Exception e)
            {
                dclogger.ErrorLog("GetCurrentUserHive : Error Occured    " + e.Message);
                dclogger.DebugLog("End of GetCurrentUserHive method ");
                return userHive;
            }
            return userHive;
       }

        public static UIntPtr GetMachineHive()
        {
            System.Int32 processId = -1;
            Int32 explorerSessionID = 0;
            UIntPtr machineHive = UIntPtr.Zero;

            dclogger.DebugLog("Inside GetMachineHive method ");
            try
            {
                explorerSessionID = Process.GetCurrentProcess().SessionId;

                // Same search as GetCurrentUserHive, but over winlogon. The key comes from
                // RegOpenCurrentUser under winlogon's token, so it is the current-user key of
                // winlogon's account.
                Process[] winlogonProcesses = Process.GetProcessesByName("winlogon");

                for (Int32 p = 0; p < winlogonProcesses.Length; p++)
                {
                    if (winlogonProcesses[p].SessionId == explorerSessionID)
                    {
                        dclogger.DebugLog("GetMachineHive : Session Id matches");
                        processId = winlogonProcesses[p].Id;
                        if (processId > 1)
                        {
                            IntPtr token = GetPrimaryToken(processId);
                            if (token != IntPtr.Zero)
                            {
                                machineHive = GetRegistryHive(token);
                                processutils.CloseHandle(token);
                                break;
                            }
                        }
                    }
                }
            }
            catch(Exception e)
            {
                dclogger.ErrorLog("Error Occured    " + e.Message);
                dclogger.DebugLog("End of GetMachineHive method ");
                return machineHive;
            }            
            return machineHive;
       }

        public static string GetCurrentUserSID()
        {
        
            Int32 processId = -1;
            Int32 explorerSessionID = 0;
            UIntPtr userHive = UIntPtr.Zero;
            string sidstr = string.Empty;

            dclogger.DebugLog("Inside GetCurrentUserSID method ");
            try
            {
                explorerSessionID = Process.GetCurrentProcess().SessionId;

                Process[] explorerProcesses = Process.GetProcessesByName("explorer");

                for (Int32 i = 0; i < explorerProcesses.Length; i++)
                {
                    if (explorerProcesses[i].SessionId == explorerSessionID)
                    {
                        dclogger.DebugLog("GetCurrentUserSID : Session Id matches");
                        processId = explorerProcesses[i].Id;
                        if (processId > 1)
                        {
                            IntPtr token = GetPrimaryToken(processId);
                            if (token != IntPtr.Zero)
                            {
                                // The result of ProcessTokenToSid is ignored, so sidstr stays
                                // empty if it fails.
                                ProcessTokenToSid(token, out sidstr);
                                processutils.CloseHandle(token);
                                break;
                            }
                        }
                    }
                }
            }
            catch(Exception e)
            {
                dclogger.ErrorLog("Error Occured    " + e.Message);
                dclogger.DebugLog("End of GetCurrentUserSID method ");
                return sidstr;
            }
            return sidstr;
       }

        /// <summary>
        /// Marshalled view of the TokenUser data, which is a single SID-and-attributes entry.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct TOKEN_USER
        {
            public _SID_AND_ATTRIBUTES User;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct _SID_AND_ATTRIBUTES
        {
            public IntPtr Sid;
            public int Attributes;
        }



    }

    
}
