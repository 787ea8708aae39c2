/*
 * Works out which user name and domain to report for this machine by asking Remote Desktop
 * Services for the sessions on the local server and reading details for each session through
 * P/Invoke. It also reports the computer name and whether the machine is domain joined.
 * GetUserDetails is the entry point. It runs an active-session scan, then looks for an active
 * console session, then falls back to the last active session, and finally to the process's own
 * Environment values. Each private scan follows one pattern: enumerate the sessions into a native
 * array, step through it by the marshalled struct size, query strings per session, and release
 * native buffers with WTSFreeMemory.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace AgentUtil
{
    /// <summary>
    /// Holds no mutable state: every member is static, and each call enumerates sessions afresh, so
    /// results reflect the moment of the call.
    /// </summary>
    public static class UserUtil
    {
        #region Var
        private const string copyMemory = "CopyMemory";
        /// <summary>
        /// DLL names used by the first imports; later imports spell the same names as literals, so
        /// a rename has to touch both forms.
        /// </summary>
        private const string wtsapi32 = "wtsapi32.dll";
        private const string kernel32 = "kernel32.dll";

        /// <summary>
        /// Returns nonzero on success. Callers pass IntPtr.Zero as the server, meaning the local
        /// machine, Reserved 0 and Version 1. The array written to ppSessionInfo must later be
        /// released with WTSFreeMemory.
        /// </summary>
        [DllImport(wtsapi32, SetLastError = true)]
        static extern int WTSEnumerateSessions(
            IntPtr hServer,
            [MarshalAs(UnmanagedType.U4)] Int32 Reserved,
            [MarshalAs(UnmanagedType.U4)] Int32 Version,
            ref IntPtr ppSessionInfo,
            [MarshalAs(UnmanagedType.U4)] ref Int32 pCount);

        /// <summary>
        /// Releases buffers allocated by both WTSEnumerateSessions and WTSQuerySessionInformationW;
        /// the code calls it after each query result has been copied into managed strings.
        /// </summary>
        [DllImport(wtsapi32)]
        static extern void WTSFreeMemory(IntPtr pMemory);

        /// <summary>
        /// The W entry point returns UTF-16 strings, which is why results are read with
        /// Marshal.PtrToStringUni. pBytesReturned is the buffer size in bytes, including the
        /// terminator for strings.
        /// </summary>
        [DllImport("wtsapi32.dll")]
        public static extern bool WTSQuerySessionInformationW(
            System.IntPtr hServer, int sessionId, WTSInfoClass wtsInfoClass, out System.IntPtr ppBuffer, out uint pBytesReturned);


        /// <summary>
        /// Callers pass 0 as uFlags, which is LMEM_FIXED, so the returned handle is itself a usable
        /// pointer to the block.
        /// </summary>
        [DllImport("kernel32.dll")]
        static extern IntPtr LocalAlloc(uint uFlags, UIntPtr uBytes);


        /// <summary>
        /// Frees a block from LocalAlloc.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        static extern IntPtr LocalFree(IntPtr hMem);


        /// <summary>
        /// Bound to RtlMoveMemory, which copies count bytes and tolerates overlapping ranges.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "RtlMoveMemory")]
        public static extern void CopyMemory(
            IntPtr dest, IntPtr src, uint count);

        #endregion Var

        #region Internal Type Related Stuffs



        /// <summary>
        /// Values match the USHORT returned for WTSClientProtocolType. A cast from any other
        /// number, such as the -1 used when no buffer comes back, gives an unnamed value that never
        /// equals CONSOLE.
        /// </summary>
        public enum WTS_PROTOCOL_TYPE
        {
            WTS_PROTOCOL_TYPE_CONSOLE = 0,
            WTS_PROTOCOL_TYPE_ICA = 1,
            WTS_PROTOCOL_TYPE_RDP = 2,
        }

        /// <summary>
        /// <href>https://msdn.microsoft.com/en-us/library/windows/desktop/aa383841(v=vs.85).aspx</href>
        /// </summary>
        /// 

        public enum WTS_CONNECTSTATE_CLASS
        {
            /// <summary>
            /// Implicit numbering from 0 must stay in this order, because State is read as a raw
            /// integer from native memory. WTSActive is 0, and it is the only state the scans test
            /// for.
            /// </summary>
            WTSActive,
            WTSConnected,
            WTSConnectQuery,
            WTSShadow,
            WTSDisconnected,
            WTSIdle,
            WTSListen,
            WTSReset,
            WTSDown,
            WTSInit
        }


        /// <summary>
        /// Field order and types mirror the native WTS_SESSION_INFOW so PtrToStructure can read
        /// each array element. Marshal.SizeOf gives the stride: 4-byte id, pointer and 4-byte
        /// state, which is 24 bytes with padding in a 64-bit process and 12 in a 32-bit one.
        /// </summary>
        private struct WTS_SESSION_INFOW
        {
            public Int32 SessionID;
            /// <summary>
            /// The native field is a pointer to a UTF-16 string; the marshaller copies it into a
            /// managed string when the element is read.
            /// </summary>
            [MarshalAs(UnmanagedType.LPWStr)]
            public String pWinStationName;
            public WTS_CONNECTSTATE_CLASS State;
        }


        /// <summary>
        /// Type of session information to retrieve with WTSQuerySessionInformation
        /// </summary>
        public enum WTSInfoClass
        {
            /// <summary>
            /// A null-terminated string that contains the name of the initial program that Remote Desktop Services runs when the user logs on.
            /// </summary>
            WTSInitialProgram,
            /// <summary>
            /// A null-terminated string that contains the published name of the application that the session is running.
            /// </summary>
            WTSApplicationName,
            /// <summary>
            /// A null-terminated string that contains the default directory used when launching the initial program.
            /// </summary>
            WTSWorkingDirectory,
            /// <summary>
            /// This value is not used.
            /// </summary>
            WTSOEMId,
            /// <summary>
            /// A ULONG value containing the session identifier.
            /// </summary>
            WTSSessionId,
            /// <summary>
            /// A null-terminated string that contains the name of the user associated with the session.
            /// </summary>
            WTSUserName,
            /// <summary>
            /// A null-terminated string that contains the name of the Remote Desktop Session Host (RD Session Host) server.
            /// </summary>
            WTSWinStationName,
            /// <summary>
            /// A null-terminated string that contains the name of the domain to which the logged-on user belongs.
            /// </summary>
            WTSDomainName,
            /// <summary>
            /// A WTS_CONNECTSTATE_CLASS enumeration value that indicates the session's current connection state.
            /// </summary>
            WTSConnectState,
            /// <summary>
            /// A ULONG value containing the build number of the client.
            /// </summary>
            WTSClientBuildNumber,
            /// <summary>
            /// A null-terminated string that contains the name of the client.
            /// </summary>
            WTSClientName,
            /// <summary>
            /// A null-terminated string that contains the directory in which the client is installed.
            /// </summary>
            WTSClientDirectory,
            /// <summary>
            /// A USHORT client product identifier.
            /// </summary>
            WTSClientProductId,
            /// <summary>
            /// A ULONG value that specifies the hardware identifier of the client.
            /// </summary>
            WTSClientHardwareId,
            /// <summary>
            /// The network type and network address of the client.
            /// </summary>
            WTSClientAddress,
            /// <summary>
            /// The display resolution for the client.
            /// </summary>
            WTSClientDisplay,
            /// <summary>
            /// A USHORT that specifies information about the protocol type for the session.
            /// </summary>
            WTSClientProtocolType,
            /// <summary>
            /// This value returns FALSE. If you call GetLastError to get extended error information, it returns ERROR_NOT_SUPPORTED.
            /// </summary>
            WTSIdleTime,
            /// <summary>
            /// This value returns FALSE. If you call GetLastError to get extended error information, it returns ERROR_NOT_SUPPORTED.
            /// </summary>
            WTSLogonTime,
            /// <summary>
            /// The number of bytes that the RD Session Host server has received that are associated with a session.
            /// </summary>
            WTSIncomingBytes,
            /// <summary>
            /// The number of bytes that the RD Session Host server has sent that are associated with a session.
            /// </summary>
            WTSOutgoingBytes,
            /// <summary>
            /// The number of protocol frames that the RD Session Host server has received that are associated with a session.
            /// </summary>
            WTSIncomingFrames,
            /// <summary>
            /// The number of protocol frames that the RD Session Host server has sent that are associated with a session.
            /// </summary>
            WTSOutgoingFrames,
            /// <summary>
            /// Implicit numbering must match the native enum exactly. Counting from
            /// WTSInitialProgram = 0 gives WTSUserName = 5, WTSDomainName = 7,
            /// WTSClientProtocolType = 16 and WTSSessionInfo = 24.
            /// </summary>
            WTSClientInfo,
            WTSSessionInfo
        }
        /// <summary>
        /// Flags for the LocalAlloc function.
        /// </summary>
        [Flags]
        public enum LocalMemoryFlags
        {
            /// <summary>
            /// LMEM_FIXED is 0, which is the value passed to LocalAlloc in this file.
            /// </summary>
            LMEM_FIXED = 0,
            LMEM_MOVEABLE = 2,
            LMEM_NOCOMPACT = 16,
            LMEM_NODISCARD = 32,
            LMEM_ZEROINIT = 64,
            /// <summary>
            /// Modifies the attributes of a memory object.
            /// </summary>
            LMEM_MODIFY = 128,
            LMEM_DISCARDABLE = 3840,
            LMEM_VALID_FLAGS = 3954,
            LMEM_INVALID_HANDLE = 32768,
            /// <summary>
            /// Combined flags: LHND is 2 | 64 = 66, and LPTR is 0 | 64 = 64, a fixed, zero-filled
            /// block.
            /// </summary>
            LHND = (LMEM_MOVEABLE | LMEM_ZEROINIT),
            LPTR = (LMEM_FIXED | LMEM_ZEROINIT),
            NONZEROLHND = (LMEM_MOVEABLE),
            NONZEROLPTR = (LMEM_FIXED)
        }

        #endregion

        #region Static Method

        #region User Session Pertaining Stuffs


        /// <summary>
        /// Builds comma-separated lists of the user names and domain names of all active sessions.
        /// For example, two active sessions for userA in DOM1 and userB in DOM2 give "userA,userB"
        /// and "DOM1,DOM2". It logs the result and never throws.
        /// </summary>
        private static void GetActivelyLoggedOnUserNameAndDomainName(out string currentlyLoggedOnUserNames, out string currentlyLoggedOnUserDomainName)
        {
            // Both outputs are assigned before anything can fail, so the caller receives empty
            // strings if enumeration fails or an exception is caught.
            currentlyLoggedOnUserNames = String.Empty;
            currentlyLoggedOnUserDomainName = String.Empty;

            LoggerUtil.DebugLog("@@@ Inside GetActivelyLoggedOnUserNameAndDomainName @@@");
            try
            {
                IntPtr server = IntPtr.Zero;
                IntPtr ppSessionInfo = IntPtr.Zero;
                Int32 count = 0;
                Int32 ret = WTSEnumerateSessions(server, 0, 1, ref ppSessionInfo, ref count);
                // Size of one array element, used to step from one session record to the next.
                Int32 sizeOf = Marshal.SizeOf(typeof(WTS_SESSION_INFOW));
                // Nonzero means enumeration succeeded; on failure the array is not walked or freed
                // and only an error is logged.
                if (0 != ret)
                {
                    // Pointer arithmetic is done in Int64 so addresses above 4 GB in a 64-bit
                    // process do not overflow.
                    Int64 current = (Int64)ppSessionInfo;
                    Int32 loggedOnUserCount = 0;
                    Int32 loggedOnDomainNameCount = 0;

                    for (int i = 0; i < count; i++)
                    {
                        WTS_SESSION_INFOW wTS_SESSION_INFO = (WTS_SESSION_INFOW)Marshal.PtrToStructure((System.IntPtr)current, typeof(WTS_SESSION_INFOW));
                        current += sizeOf;

                        LoggerUtil.DebugLog("GetActivelyLoggedOnUserNameAndDomainName : The State of the Session is given by {0}", wTS_SESSION_INFO.State);

                        // Only active sessions are queried; disconnected, listening and other
                        // states are just logged by id.
                        if (wTS_SESSION_INFO.State == WTS_CONNECTSTATE_CLASS.WTSActive)
                        {
                            IntPtr buffer = IntPtr.Zero;
                            uint bytes = 0;
                            if (WTSQuerySessionInformationW(server, wTS_SESSION_INFO.SessionID, WTSInfoClass.WTSUserName, out buffer, out bytes) == true)
                            {
                                // Only a returned pointer greater than 1 is read as a string;
                                // otherwise no name is added for this session and the counter does
                                // not move.
                                if (buffer.ToInt64() > 1)
                                {
                                    // A comma goes before every name except the first accepted
                                    // one, so the list never starts with a separator.
                                    if (loggedOnUserCount != 0)
                                    {
                                        currentlyLoggedOnUserNames += ",";
                                    }

                                    LoggerUtil.DebugLog("GetActivelyLoggedOnUserNameAndDomainName : The user name retrieved from the session is {0}", Marshal.PtrToStringUni(buffer));
                                    currentlyLoggedOnUserNames += Marshal.PtrToStringUni(buffer);
                                    loggedOnUserCount++;
                                }
                            }
                            else
                            {
                                LoggerUtil.ErrorLog("GetActivelyLoggedOnUserNameAndDomainName : WTSQuerySessionInformationW Failed");
                            }

                            // The name buffer is released before the same variable receives the
                            // domain query result.
                            WTSFreeMemory(buffer);

                            // Domain names keep their own counter and are appended on any
                            // successful query, without the pointer check used for names.
                            if (WTSQuerySessionInformationW(server, wTS_SESSION_INFO.SessionID, WTSInfoClass.WTSDomainName, out buffer, out bytes) == true)
                            {
                                if (loggedOnDomainNameCount != 0)
                                {
                                    currentlyLoggedOnUserDomainName += ",";
                                }

                                LoggerUtil.DebugLog("GetActivelyLoggedOnUserNameAndDomainName : The Domain name retrieved from the session is {0}", Marshal.PtrToStringUni(buffer));
                                currentlyLoggedOnUserDomainName += Marshal.PtrToStringUni(buffer);
                                loggedOnDomainNameCount++;
                            }
                            else
                            {
                                LoggerUtil.ErrorLog("GetActivelyLoggedOnUserNameAndDomainName : WTSQuerySessionInformationW Failed");
                            }

                            WTSFreeMemory(buffer);
                        }
                        else
                        {
                            LoggerUtil.DebugLog("GetActivelyLoggedOnUserNameAndDomainName : The detected session is dummy Session & its value is {0}.", wTS_SESSION_INFO.SessionID);
                        }
                    }

                    // The session array is released only on this success path, after the loop has
                    // finished reading from it.
                    WTSFreeMemory(ppSessionInfo);
                }
                else
                {
                    LoggerUtil.ErrorLog("GetActivelyLoggedOnUserNameAndDomainName : Unable to find the sessions present in the machine");
                }
            }
            catch (Exception e)
            {
                // Any exception stops the scan; whatever was appended to the two lists so far is
                // still logged and returned.
                LoggerUtil.ErrorLog("GetCurrentlyLoggedOnUser : Exception Caught : {0}\n{1}", e.Message, e.StackTrace);
            }

            LoggerUtil.InfoLog("GetActivelyLoggedOnUserNameAndDomainName : The Currently logged on user names are {0} :: Domain Names : {1}", currentlyLoggedOnUserNames, currentlyLoggedOnUserDomainName);
            LoggerUtil.DebugLog("@@@ End Of GetActivelyLoggedOnUserNameAndDomainName @@@");
        }


        /// <summary>
        /// Returns the user and domain of the last active session found in the array, because each
        /// active session overwrites the previous values. For example, with sessions 1 and 2 both
        /// active, session 2's names win. Returns true whenever no exception occurs, even if
        /// nothing was found, leaving empty strings.
        /// </summary>
        private static bool GetCurrentlyLoggedOnUser(out string CurrentUserName, out string DomainName)
        {
            CurrentUserName = string.Empty;
            DomainName = string.Empty;

            LoggerUtil.DebugLog("@@@ Inside GetCurrentlyLoggedOnUser @@@");
            try
            {
                IntPtr server = IntPtr.Zero;
                IntPtr ppSessionInfo = IntPtr.Zero;
                Int32 count = 0;
                Int32 ret = WTSEnumerateSessions(server, 0, 1, ref ppSessionInfo, ref count);
                Int32 sizeOf = Marshal.SizeOf(typeof(WTS_SESSION_INFOW));
                Int64 current = (Int64)ppSessionInfo;


                for (int i = 0; i < count; i++)
                {
                    WTS_SESSION_INFOW wTS_SESSION_INFO = (WTS_SESSION_INFOW)Marshal.PtrToStructure((System.IntPtr)current, typeof(WTS_SESSION_INFOW));
                    current += sizeOf;

                    if (wTS_SESSION_INFO.State == WTS_CONNECTSTATE_CLASS.WTSActive)
                    {
                        IntPtr buffer = IntPtr.Zero;
                        uint bytes = 0;
                        // The name is assigned only when the query succeeds; otherwise the value
                        // from an earlier session, or the empty default, remains.
                        if (WTSQuerySessionInformationW(server, wTS_SESSION_INFO.SessionID, WTSInfoClass.WTSUserName, out buffer, out bytes) == true)
                        {
                            CurrentUserName = Marshal.PtrToStringUni(buffer);
                            LoggerUtil.DebugLog("GetCurrentlyLoggedOnUser : Currently LoggedOn UserName : {0}", CurrentUserName);
                        }

                        WTSFreeMemory(buffer);

                        if (WTSQuerySessionInformationW(server, wTS_SESSION_INFO.SessionID, WTSInfoClass.WTSDomainName, out buffer, out bytes) == true)
                        {
                            DomainName = Marshal.PtrToStringUni(buffer);
                            LoggerUtil.DebugLog("GetCurrentlyLoggedOnUser : Currently LoggedOn User DomainName : {0}", DomainName);
                        }

                        WTSFreeMemory(buffer);
                    }
                }

                WTSFreeMemory(ppSessionInfo);

                // Success here means only that no exception was thrown, not that a user was found.
                return true;
            }
            catch (Exception e)
            {
                LoggerUtil.ErrorLog("GetCurrentlyLoggedOnUser : Exception Caught : {0}\n{1}", e.Message, e.StackTrace);
            }

            LoggerUtil.DebugLog("@@@ End of GetCurrentlyLoggedOnUser @@@");

            // Reached only after an exception has been caught and logged.
            return false;
        }

        /// <summary>
        /// Makes two passes over the session array. The first counts active sessions. Only when
        /// more than one is active does the second pass look for an active session whose client
        /// protocol is the console, and it returns that session's user and domain. With zero or one
        /// active session it returns false, so GetUserDetails falls back to
        /// GetCurrentlyLoggedOnUser.
        /// </summary>
        private static bool GetPhysicallyLoggedOnUserName(out string PhysicallyLoggedOnUserName, out string DomainName)
        {
            PhysicallyLoggedOnUserName = string.Empty;
            DomainName = string.Empty;

            LoggerUtil.DebugLog("@@@ Inside GetPhysicallyLoggedOnUserName @@@");
            // Declared outside the try so the finally block can release the array on every exit
            // path.
            IntPtr ppSessionInfo = IntPtr.Zero;
            try
            {
                IntPtr server = IntPtr.Zero;
                Int32 count = 0;
                Int32 ret = WTSEnumerateSessions(server, 0, 1, ref ppSessionInfo, ref count);
                Int32 sizeOf = Marshal.SizeOf(typeof(WTS_SESSION_INFOW));
                if (0 != ret)
                {
                    Int64 current = (Int64)ppSessionInfo;
                    Int32 currentLoggedOnUser = 0;

                    LoggerUtil.InfoLog("GetPhysicallyLoggedOnUserName : No. of Total Users : {0}", count);

                    for (int i = 0; i < count; i++)
                    {
                        WTS_SESSION_INFOW wTS_SESSION_INFO = (WTS_SESSION_INFOW)Marshal.PtrToStructure((System.IntPtr)current, typeof(WTS_SESSION_INFOW));
                        current += sizeOf;

                        if (wTS_SESSION_INFO.State == WTS_CONNECTSTATE_CLASS.WTSActive)
                        {
                            currentLoggedOnUser++;
                        }
                    }
                    LoggerUtil.InfoLog("GetPhysicallyLoggedOnUserName : No. of Current active Users : {0}", currentLoggedOnUser);

                    // One active session is never resolved here; the threshold means this method
                    // only decides between several active sessions.
                    if (currentLoggedOnUser > 1)
                    {
                        LoggerUtil.ErrorLog("GetPhysicallyLoggedOnUserName : There are multiple users actively logged on at the same time.");
                        // Rewinds to the start of the array for the second pass.
                        current = (Int64)ppSessionInfo;

                        for (int i = 0; i < count; i++)
                        {
                            WTS_SESSION_INFOW wTS_SESSION_INFO = (WTS_SESSION_INFOW)Marshal.PtrToStructure((System.IntPtr)current, typeof(WTS_SESSION_INFOW));
                            current += sizeOf;

                            LoggerUtil.DebugLog("GetPhysicallyLoggedOnUserName : The State of the Session {0} is given by : {1}", wTS_SESSION_INFO.SessionID, wTS_SESSION_INFO.State);
                            if (wTS_SESSION_INFO.State != WTS_CONNECTSTATE_CLASS.WTSActive)
                            {
                                LoggerUtil.DebugLog("GetPhysicallyLoggedOnUserName : SessionState is not active.");
                                continue;
                            }

                            IntPtr buffer = IntPtr.Zero;
                            uint bytes = 0;
                            if (WTSQuerySessionInformationW(server, wTS_SESSION_INFO.SessionID, WTSInfoClass.WTSUserName, out buffer, out bytes) == true)
                            {
                                // Copies the name into a separate fixed block only to log it; that
                                // block is freed at once, while buffer is kept for the console
                                // check below.
                                IntPtr ptrVal = LocalAlloc(0, new UIntPtr(bytes));
                                CopyMemory(ptrVal, buffer, bytes);
                                LoggerUtil.DebugLog("GetPhysicallyLoggedOnUserName : UserName : {0}", Marshal.PtrToStringUni(ptrVal));
                                LocalFree(ptrVal);
                            }
                            else
                            {
                                LoggerUtil.ErrorLog("GetPhysicallyLoggedOnUserName : WTSQuerySessionInformationW on WTSUserName failed");
                            }

                            IntPtr ptrProto = IntPtr.Zero;

                            // The call's return value is not checked; a zero ptrProto after the
                            // call is treated as an unknown protocol instead.
                            WTSQuerySessionInformationW(server, wTS_SESSION_INFO.SessionID, WTSInfoClass.WTSClientProtocolType, out ptrProto, out bytes);

                            // The protocol type is a 16-bit value, so only two bytes are read. A
                            // zero pointer maps to -1, which never matches CONSOLE.
                            Int32 intProtoType = ptrProto != IntPtr.Zero ? Marshal.ReadInt16(ptrProto) : -1;

                            WTS_PROTOCOL_TYPE protoType = (WTS_PROTOCOL_TYPE)intProtoType;
                            LoggerUtil.DebugLog("GetPhysicallyLoggedOnUserName : Client Protocol Type : {0}", protoType);

                            // The protocol buffer can be freed here because its value has already
                            // been copied into protoType.
                            WTSFreeMemory(ptrProto);

                            if (protoType == WTS_PROTOCOL_TYPE.WTS_PROTOCOL_TYPE_CONSOLE)
                            {
                                // Reuses the user-name buffer from the earlier query, then frees
                                // it before the same variable receives the domain result.
                                PhysicallyLoggedOnUserName = Marshal.PtrToStringUni(buffer);
                                LoggerUtil.DebugLog("GetPhysicallyLoggedOnUserName : Physically LoggedOn UserName : {0}", PhysicallyLoggedOnUserName);
                                WTSFreeMemory(buffer);

                                WTSQuerySessionInformationW(server, wTS_SESSION_INFO.SessionID, WTSInfoClass.WTSDomainName, out buffer, out bytes);
                                DomainName = Marshal.PtrToStringUni(buffer);
                                LoggerUtil.DebugLog("GetPhysicallyLoggedOnUserName : Physically LoggedOn User DomainName : {0}", DomainName);

                                WTSFreeMemory(buffer);
                                LoggerUtil.DebugLog("@@@ End of GetPhysicallyLoggedOnUserName @@@");
                                // Stops at the first active console session; the finally block
                                // still releases the session array.
                                return true;
                            }

                            // For a session that is not the console, the user-name buffer is
                            // released and the loop moves on.
                            WTSFreeMemory(buffer);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LoggerUtil.ErrorLog("GetPhysicallyLoggedOnUserName : Exception Caught : {0}\n{1}", e.Message, e.StackTrace);
            }
            finally
            {
                // Runs on every exit path, including the early return and exceptions. The zero
                // check covers enumeration that never produced an array.
                if (ppSessionInfo != IntPtr.Zero)
                {
                    WTSFreeMemory(ppSessionInfo);
                }
            }
            LoggerUtil.DebugLog("@@@ End of GetPhysicallyLoggedOnUserName @@@");
            return false;
        }

        /// <summary>
        /// Both outputs are always assigned. The sources are tried in this order: the physically
        /// logged-on console user when several sessions are active, then the last active session,
        /// then Environment values for the current process.
        /// </summary>
        public static void GetUserDetails(out string UserName, out string UserDomainName)
        {
            UserName = string.Empty;
            UserDomainName = string.Empty;

            LoggerUtil.DebugLog("@@@ Inside GetUserDetails @@@");
            try
            {
                // Its comma-separated lists are logged inside that method. The next call starts by
                // resetting both out values to empty, so the caller receives values from the later
                // steps.
                GetActivelyLoggedOnUserNameAndDomainName(out UserName, out UserDomainName);

                // False means fewer than two active sessions, no active console session among
                // them, or an exception; any of these moves on to the last-active-session lookup.
                if (GetPhysicallyLoggedOnUserName(out UserName, out UserDomainName) == false)
                {
                    GetCurrentlyLoggedOnUser(out UserName, out UserDomainName);
                }

                // A blank or whitespace-only name falls back to the account the current process
                // runs under.
                if (string.IsNullOrEmpty(UserName.Trim()))
                {
                    UserName = Environment.UserName;
                    LoggerUtil.DebugLog("GetUserDetails : Environment UserName : {0}", UserName);
                }

                if (string.IsNullOrEmpty(UserDomainName.Trim()))
                {
                    // The domain falls back the same way, independently of the name, so the two
                    // values can come from different sources.
                    UserDomainName = Environment.UserDomainName;
                    LoggerUtil.DebugLog("GetUserDetails : Environment User DomainName : {0}", UserDomainName);
                }
                LoggerUtil.InfoLog("GetUserDetails : UserName : {0} : UserDomainName : {1}", UserName, UserDomainName);
            }
            catch (Exception e)
            {
                // On an exception, the outputs keep whatever was assigned before it occurred.
                LoggerUtil.ErrorLog("GetUserDetails : Exception Caught : {0}\n{1}", e.Message, e.StackTrace);
            }

            LoggerUtil.DebugLog("@@@ End of GetUserDetails @@@");
        }

        /// <summary>
        /// The computer name, and whether the machine is joined to a domain (WMI
        /// Win32_ComputerSystem.PartOfDomain; false when it can't be read).
        /// </summary>
        public static void GetComputerNameSpace(ref string computerNameSpace, ref bool isDomain)
        {
            // The name is assigned before the WMI lookup, so it is returned even if that lookup
            // fails; isDomain starts false for the same reason.
            computerNameSpace = Environment.MachineName;
            isDomain = false;
            try
            {
                // Builds a WMI object path keyed on the machine name; the using block disposes the
                // object once the property has been read.
                using (System.Management.ManagementObject computerSystem = new System.Management.ManagementObject("Win32_ComputerSystem.Name='" + computerNameSpace + "'"))
                {
                    // Reading the property makes WMI fetch the object. If the value is null,
                    // unboxing to bool throws, the exception is caught, and isDomain stays false.
                    isDomain = (bool)computerSystem["PartOfDomain"];
                }
            }
            catch (Exception e)
            {
                LoggerUtil.ErrorLog("GetComputerNameSpace : Exception Caught : {0}\n{1}", e.Message, e.StackTrace);
            }
            // Logs the final pair whether or not WMI succeeded.
            LoggerUtil.DebugLog("GetComputerNameSpace : {0} : Domain joined : {1}", computerNameSpace, isDomain);
        }

        #endregion User Session Pertaining Stuffs

        #endregion
    }
}
