/*
 * Works out which Windows user name and domain to report for the machine by enumerating Terminal
 * Services sessions on the local server through wtsapi32 and querying the active ones.
 * GetUserDetails is the public entry point. It first logs comma-joined lists of active users and
 * domains. When more than one session is active it then prefers the session whose client protocol
 * is the physical console, otherwise it takes the last active session found. Finally it falls
 * back, field by field, to the identity of the running process. Each helper enumerates the session
 * array itself, walks it by adding the marshalled struct size to a raw address, and releases WTS
 * buffers with WTSFreeMemory. The helpers catch and log exceptions instead of throwing, and assign
 * their outputs to empty strings first.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace AgentUtil
{
    /// <summary>
    /// Holds only constants and static methods, so no state carries over between calls; each method
    /// re-enumerates sessions on its own and the methods can be called in any order.
    /// </summary>
    public static class UserUtil
    {
        const string copyMemory = "CopyMemory";
        /// <summary>
        /// Library names shared by the DllImport attributes below: wtsapi32.dll supplies session
        /// enumeration and per-session queries, kernel32.dll the local-heap and memory-copy calls.
        /// </summary>
        const string wtsapi32 = "wtsapi32.dll";
        const string kernel32 = "kernel32.dll";
        /// <summary>
        /// Fills ppSessionInfo with a WTS-allocated array of pCount WTS_SESSION_INFOW records and
        /// returns nonzero on success. Reserved must be 0 and Version 1, and the array must be
        /// released with WTSFreeMemory once the records have been read.
        /// </summary>
        [DllImport(wtsapi32, SetLastError = true)]
        static extern int WTSEnumerateSessions(IntPtr hServer, [MarshalAs(UnmanagedType.U4)] int Reserved, [MarshalAs(UnmanagedType.U4)] int Version, ref IntPtr ppSessionInfo, [MarshalAs(UnmanagedType.U4)] ref int pCount);
        [DllImport(wtsapi32)]
        static extern void WTSFreeMemory(IntPtr pMemory);
        /// <summary>
        /// Returns in ppBuffer a WTS-allocated buffer holding one item for one session, with its
        /// size in bytes in pBytesReturned. String items are null-terminated UTF-16, read here with
        /// Marshal.PtrToStringUni, and each such buffer must be released with WTSFreeMemory.
        /// </summary>
        [DllImport(wtsapi32)]
        public static extern bool WTSQuerySessionInformationW(IntPtr hServer, int sessionId, WTSInfoClass wtsInfoClass, out IntPtr ppBuffer, out UInt32 pBytesReturned);
        /// <summary>
        /// Called here with uFlags 0, which is LMEM_FIXED, so the result is a direct pointer usable
        /// as a CopyMemory destination; each block is paired with LocalFree.
        /// </summary>
        [DllImport(kernel32)]
        static extern IntPtr LocalAlloc(UInt32 uFlags, UIntPtr uBytes);
        [DllImport(kernel32, SetLastError = true)]
        static extern IntPtr LocalFree(IntPtr hMem);
        /// <summary>
        /// Bound to the RtlMoveMemory export, so the C# name differs from the entry point; it
        /// copies count bytes from src to dest.
        /// </summary>
        [DllImport(kernel32, EntryPoint = "RtlMoveMemory")]
        public static extern void CopyMemory(IntPtr dest, IntPtr src, uint count);
        
        ///<summary>
        /// LocalAlloc enumeration
        ///</summary>
        /// The following values are defined for the uFlags parameter.
        [Flags]
        public enum LocalMemoryFlags
        {
            /// <summary>
            /// LMEM_FIXED = 0
            /// Allocates fixed memory. The return value is a pointer to the memory object.
            /// </summary>
            LMEM_FIXED = 0x0000,

            /// <summary>
            /// LMEM_MOVEABLE = 2
            /// Allocates movable memory. Memory blocks are never moved in physical memory, but they can be moved within the default heap. 
            /// The return value is a handle to the memory object. To translate the handle into a pointer, use the LocalLock function.
            ///</summary>
            LMEM_MOVEABLE = 0x0002,

            /// <summary>
            /// LMEM_NOCOMPACT = 16
            /// Did not used in Windows source code.
            /// </summary>
            LMEM_NOCOMPACT = 0x0010,

            /// <summary>
            /// LMEM_NODISCARD = 32
            /// Did not used in Windows source code.
            /// </summary>
            LMEM_NODISCARD = 0x0020,

            /// <summary>
            /// LMEM_ZEROINIT = 64
            /// Initializes memory contents to zero.
            /// </summary>
            LMEM_ZEROINIT = 0x0040,

            /// <summary>
            /// LMEM_MODIFY = 128
            /// Modifies flags.
            /// </summary>
            LMEM_MODIFY = 0x0080,

            /// <summary>
            /// LMEM_DISCARDABLE = 3840
            /// Did not used in Windows source code.
            /// Allocates discardable memory. You cannot specify LMEM_FIXED with LMEM_DISCARDABLE.
            /// </summary>
            LMEM_DISCARDABLE = 0x0F00,

            /// <summary>
            /// Equals the OR of MOVEABLE, NOCOMPACT, NODISCARD, ZEROINIT and DISCARDABLE: 0x0002 |
            /// 0x0010 | 0x0020 | 0x0040 | 0x0F00 = 0x0F72, so LMEM_MODIFY (0x0080) is not included.
            /// </summary>
            LMEM_VALID_FLAGS = 0x0F72,

            LMEM_INVALID_HANDLE = 0x8000,

            /// <summary>
            /// LHND = 66
            /// Combines LMEM_MOVEABLE and LMEM_ZEROINIT similar to LocalAlloc API.
            /// </summary>
            LHND = (LMEM_MOVEABLE | LMEM_ZEROINIT),

            /// <summary>
            /// LPTR = 64
            /// Combines LMEM_FIXED and LMEM_ZEROINIT similar to LocalAlloc API.
            /// </summary>
            LPTR = (LMEM_FIXED | LMEM_ZEROINIT),
            /// <summary>
            /// Same value as LMEM_MOVEABLE alone, meaning movable memory without
            /// zero-initialisation; NONZEROLPTR likewise equals LMEM_FIXED, which is 0.
            /// </summary>
            NONZEROLHND = (LMEM_MOVEABLE),
            NONZEROLPTR = (LMEM_FIXED)
        }

        /// <summary>
        /// Members are passed to WTSQuerySessionInformationW as their ordinal, so their order must
        /// match the native info-class numbering: WTSUserName is 5, WTSDomainName 7 and
        /// WTSClientProtocolType 16. Inserting or reordering members would make the queries ask for
        /// different data.
        /// </summary>
        public enum WTSInfoClass
        {
            WTSInitialProgram,
            WTSApplicationName,
            WTSWorkingDirectory,
            WTSOEMId,
            WTSSessionId,
            WTSUserName,
            WTSWinStationName,
            WTSDomainName,
            WTSConnectState,
            WTSClientBuildNumber,
            WTSClientName,
            WTSClientDirectory,
            WTSClientProductId,
            WTSClientHardwareId,
            WTSClientAddress,
            WTSClientDisplay,
            WTSClientProtocolType,
            WTSIdleTime,
            WTSLogonTime,
            WTSIncomingBytes,
            WTSOutgoingBytes,
            WTSIncomingFrames,
            WTSOutgoingFrames,
            WTSClientInfo,
            WTSSessionInfo
        }
        /// <summary>
        /// Ordinals carry meaning here too: WTSActive is 0 and is the only state the session
        /// walkers treat as a logged-on user, while every other state is skipped or only logged.
        /// </summary>
        public enum WTS_CONNECTSTATE_CLASS
        {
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
        /// Ordinals match the 16-bit value read from a WTSClientProtocolType buffer, so 0 is
        /// console, 1 ICA and 2 RDP.
        /// </summary>
        public enum WTS_PROTOCOL_TYPE
        {
            WTS_PROTOCOL_TYPE_CONSOLE,      // physical console session
            WTS_PROTOCOL_TYPE_ICA,          // ICA protocol
            WTS_PROTOCOL_TYPE_RDP,          // RDP protocol
        }
        /// <summary>
        /// Managed mirror of one element of the WTSEnumerateSessions array. Sequential layout keeps
        /// native field order, so Marshal.SizeOf gives the element stride: 4 + 4 padding + 8 + 4 +
        /// 4 padding = 24 bytes in a 64-bit process, and 12 in a 32-bit one.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        struct WTS_SESSION_INFOW
        {

            public Int32 SessionID;

            /// <summary>
            /// The native field is a pointer to a UTF-16 station name; PtrToStructure produces a
            /// managed string from it, while the native characters stay inside the WTS array and
            /// are released with it.
            /// </summary>
            [MarshalAs(UnmanagedType.LPWStr)]
            public String pWinStationName;

            /// <summary>
            /// Compared with WTSActive to decide whether a session counts as a logged-on user.
            /// </summary>
            public WTS_CONNECTSTATE_CLASS State;
        }

    
        /// <summary>
        ///Getting all the Users actively Logged on to the Machine together with their domain names
        /// </summary>
        /// <param name="currentlyLoggedOnUserNames"></param>
        /// <param name="currentlyLoggedOnUserDomainName"></param>
        private static void GetActivelyLoggedOnUserNameAndDomainName(out string currentlyLoggedOnUserNames,out string currentlyLoggedOnUserDomainName)
        {
            // Outputs start empty so they are assigned even when enumeration fails or an exception
            // is caught.
            currentlyLoggedOnUserNames = string.Empty;
            currentlyLoggedOnUserDomainName = string.Empty;

            LoggerUtil.DebugLog("@@@ Inside GetActivelyLoggedOnUserNameAndDomainName @@@");
            try
            {
                IntPtr serverHandle = IntPtr.Zero;
                IntPtr ppSessionInfo = IntPtr.Zero;

                Int32 Count = 0;
                // A zero handle selects the local server. The records are walked only when retVal
                // is nonzero, and Count then gives how many there are.
                Int32 retVal = WTSEnumerateSessions(serverHandle, 0, 1, ref ppSessionInfo, ref Count);

                Int32 dataSize = Marshal.SizeOf(typeof(WTS_SESSION_INFOW));

                if (retVal != 0)
                {
                    // The address is held as a 64-bit integer so that adding the stride works for
                    // both 32- and 64-bit pointers; it is cast back to IntPtr for each read.
                    Int64 current = (Int64)ppSessionInfo;

                    Int32 loggedinUserCount = 0;
                    Int32 loggedinUserDomainCount = 0;
                    for (Int32 i = 0; i < Count; i++)
                    {
                        // Reads record i at ppSessionInfo + i * dataSize; with a 24-byte stride,
                        // the third record starts 48 bytes in.
                        WTS_SESSION_INFOW si = (WTS_SESSION_INFOW)Marshal.PtrToStructure((System.IntPtr)current, typeof(WTS_SESSION_INFOW));
                        current += dataSize;

                        LoggerUtil.DebugLog("GetActivelyLoggedOnUserNameAndDomainName : The State of the Session is given by {0}",si.State);

                        // Only active sessions contribute names; disconnected, listening and all
                        // other states go to the log-and-continue branch.
                        if (si.State == WTS_CONNECTSTATE_CLASS.WTSActive)
                        {
                            //1. Retrieve UserName
                            IntPtr pBuffer = IntPtr.Zero;
                            UInt32 pBytesReturned;

                            if (WTSQuerySessionInformationW(serverHandle, si.SessionID, WTSInfoClass.WTSUserName, out pBuffer, out pBytesReturned))
                            {
                                if (pBuffer.ToInt32() > 1)
                                {
                                    // A comma goes between entries but not before the first, so
                                    // active users A and B give "A,B". The counter advances only
                                    // after an append, so a skipped session adds no separator.
                                    if (loggedinUserCount != 0)
                                    {
                                        currentlyLoggedOnUserNames = currentlyLoggedOnUserNames + ",";
                                    }
                                    LoggerUtil.DebugLog("GetActivelyLoggedOnUserNameAndDomainName : The user name retrieved from the session is {0}",
                                            Marshal.PtrToStringUni(pBuffer));
                                    currentlyLoggedOnUserNames = currentlyLoggedOnUserNames + Marshal.PtrToStringUni(pBuffer);
                                    loggedinUserCount = loggedinUserCount + 1;
                                }

                            }
                            else
                            {
                                LoggerUtil.ErrorLog("GetActivelyLoggedOnUserNameAndDomainName : WTSQuerySessionInformationW Failed");
                            }

                            // The user-name buffer is released before pBuffer is reused for the
                            // domain query.
                            WTSFreeMemory(pBuffer);

                            //2. Retrieve UserDomain
                            pBuffer = IntPtr.Zero;
                            if (WTSQuerySessionInformationW(serverHandle, si.SessionID, WTSInfoClass.WTSDomainName, out pBuffer, out pBytesReturned))
                            {
                                // The domain list has its own counter, independent of the
                                // user-name counter, so its separators depend only on domain
                                // queries that succeeded.
                                if (loggedinUserDomainCount != 0)
                                {
                                    currentlyLoggedOnUserDomainName = currentlyLoggedOnUserDomainName + ",";
                                }
                                LoggerUtil.DebugLog("GetActivelyLoggedOnUserNameAndDomainName : The Domain name retrieved from the session is {0}", 
                                           Marshal.PtrToStringUni(pBuffer));
                                currentlyLoggedOnUserDomainName = currentlyLoggedOnUserDomainName + Marshal.PtrToStringUni(pBuffer);
                                loggedinUserDomainCount = loggedinUserDomainCount + 1;
                            }
                            else
                            {
                                LoggerUtil.ErrorLog("GetActivelyLoggedOnUserNameAndDomainName : WTSQuerySessionInformationW Failed");
                            }

                            WTSFreeMemory(pBuffer);
                        }
                        else
                        {
                            LoggerUtil.DebugLog("GetActivelyLoggedOnUserNameAndDomainName : The detected session is dummy Session & its value is {0}.", si.SessionID);
                            continue;
                        }

                    }


                    // The session array is freed only after the walk, because every record is read
                    // directly out of it.
                    WTSFreeMemory(ppSessionInfo);
                    
                }
                else
                {
                    LoggerUtil.ErrorLog("GetActivelyLoggedOnUserNameAndDomainName : Unable to find the sessions present in the machine");
                }

            }
            catch (Exception ex)
            {
                // Any exception is logged and swallowed, and the outputs keep whatever had been
                // appended before it occurred.
                LoggerUtil.ErrorLog("GetCurrentlyLoggedOnUser : Exception Caught : {0}\n{1}", ex.Message, ex.StackTrace);
                
            }

            LoggerUtil.InfoLog("GetActivelyLoggedOnUserNameAndDomainName : The Currently logged on user names are {0} :: Domain Names : {1}", currentlyLoggedOnUserNames, currentlyLoggedOnUserDomainName); 
            LoggerUtil.DebugLog("@@@ End Of GetActivelyLoggedOnUserNameAndDomainName @@@");
        }

        /// <summary>
        /// Gets the Currently logged on user details {UserName,Domain Name}
        /// </summary>
        /// <param name="CurrentUserName"></param>
        /// <param name="DomainName"></param>
        /// <returns></returns>
        private static bool GetCurrentlyLoggedOnUser(out string CurrentUserName, out string DomainName)
        {
            CurrentUserName = string.Empty;
            DomainName = string.Empty;
            LoggerUtil.DebugLog("@@@ Inside GetCurrentlyLoggedOnUser @@@");
            try
            {
                IntPtr serverHandle = IntPtr.Zero;


                IntPtr ppSessionInfo = IntPtr.Zero;
                Int32 Count = 0;
                WTSEnumerateSessions(serverHandle, 0, 1, ref ppSessionInfo, ref Count);

                Int32 dataSize = Marshal.SizeOf(typeof(WTS_SESSION_INFOW));

                Int64 current = (Int64)ppSessionInfo;
                for (Int32 i = 0; i < Count; i++)
                {
                    WTS_SESSION_INFOW si = (WTS_SESSION_INFOW)Marshal.PtrToStructure((System.IntPtr)current, typeof(WTS_SESSION_INFOW));
                    current += dataSize;


                    // Each active session overwrites both outputs, so the last active session in
                    // enumeration order wins: with sessions 1 and 3 active, session 3's names are
                    // returned.
                    if (si.State == WTS_CONNECTSTATE_CLASS.WTSActive)
                    {
                        //1. Retrieving the UserName of the current LoggedOn User
                        IntPtr pBuffer = IntPtr.Zero;
                        UInt32 pBytesReturned;

                        // If this query fails, CurrentUserName keeps whatever value it held before
                        // this session.
                        if (WTSQuerySessionInformationW(serverHandle, si.SessionID, WTSInfoClass.WTSUserName, out pBuffer, out pBytesReturned))
                        {
                            CurrentUserName = Marshal.PtrToStringUni(pBuffer);
                            LoggerUtil.DebugLog("GetCurrentlyLoggedOnUser : Currently LoggedOn UserName : {0}",CurrentUserName);
                        }

                        WTSFreeMemory(pBuffer);


                        //2. Getting the DomainName of the Current LoggedOn User
                        pBuffer = IntPtr.Zero;

                        if (WTSQuerySessionInformationW(serverHandle, si.SessionID, WTSInfoClass.WTSDomainName, out pBuffer, out pBytesReturned))
                        {
                            DomainName = Marshal.PtrToStringUni(pBuffer);
                            LoggerUtil.DebugLog("GetCurrentlyLoggedOnUser : Currently LoggedOn User DomainName : {0}",DomainName);
                        }

                        WTSFreeMemory(pBuffer);

                    }
                }

                WTSFreeMemory(ppSessionInfo);

                // True means the walk finished without an exception, not that an active session
                // was found. The outputs may still be empty, and GetUserDetails then falls back to
                // the process identity.
                return true;

            }
            catch (Exception ex)
            {
                LoggerUtil.ErrorLog("GetCurrentlyLoggedOnUser : Exception Caught : {0}\n{1}", ex.Message, ex.StackTrace);
            }

            LoggerUtil.DebugLog("@@@ End of GetCurrentlyLoggedOnUser @@@");
            // Reached only after a caught exception.
            return false;

        }


        /// <summary>
        /// Retrieving the Currently logged on user with Physical session.
        /// </summary>
        /// <param name="PhysicallyLoggedOnUserName"></param>
        /// <param name="DomainName"></param>
        /// <returns></returns>
        private static bool GetPhysicallyLoggedOnUserName(out string PhysicallyLoggedOnUserName, out string DomainName)
        {
            PhysicallyLoggedOnUserName = string.Empty;
            DomainName = string.Empty;

            LoggerUtil.DebugLog("@@@ Inside GetPhysicallyLoggedOnUserName @@@");

            try
            {
                IntPtr serverHandle = IntPtr.Zero;
                IntPtr ppSessionInfo = IntPtr.Zero;
                Int32 Count = 0;
                Int32 retVal = WTSEnumerateSessions(serverHandle, 0, 1, ref ppSessionInfo, ref Count);
                Int32 dataSize = Marshal.SizeOf(typeof(WTS_SESSION_INFOW));

                // The array is walked twice, first to count active sessions and then to find the
                // console one, so ppSessionInfo must stay allocated until the second pass ends.
                if (retVal != 0)
                {
                    Int64 current = (Int64)ppSessionInfo;
                    Int32 loggedinUserCount = 0;

                    LoggerUtil.InfoLog("GetPhysicallyLoggedOnUserName : No. of Total Users : {0}",Count);
                    for (Int32 i = 0; i < Count; i++)
                    {
                        WTS_SESSION_INFOW si = (WTS_SESSION_INFOW)Marshal.PtrToStructure((System.IntPtr)current, typeof(WTS_SESSION_INFOW));
                        current += dataSize;

                        if (si.State == WTS_CONNECTSTATE_CLASS.WTSActive)
                        {
                            loggedinUserCount = loggedinUserCount + 1;
                        }
                    }

                    LoggerUtil.InfoLog("GetPhysicallyLoggedOnUserName : No. of Current active Users : {0}",loggedinUserCount);

                    // With zero or one active session there is nothing to choose between, so false
                    // is returned and the caller uses GetCurrentlyLoggedOnUser instead. The array
                    // is freed before returning on this path.
                    if (loggedinUserCount <= 1)
                    {
                        WTSFreeMemory(ppSessionInfo);
                        LoggerUtil.DebugLog("@@@ End of GetPhysicallyLoggedOnUserName @@@");
                        return false;
                    }

                    LoggerUtil.ErrorLog("GetPhysicallyLoggedOnUserName : There are multiple users actively logged on at the same time.");


                    // Resets the cursor to the array start for the second pass; without this,
                    // reads would begin past the last record.
                    current = (Int64)ppSessionInfo;

                    for (Int32 i = 0; i < Count; i++)
                    {
                        WTS_SESSION_INFOW si = (WTS_SESSION_INFOW)Marshal.PtrToStructure((System.IntPtr)current, typeof(WTS_SESSION_INFOW));
                        current += dataSize;

                        LoggerUtil.DebugLog("GetPhysicallyLoggedOnUserName : The State of the Session {0} is given by : {1}", si.SessionID, si.State);

                        if (si.State != WTS_CONNECTSTATE_CLASS.WTSActive)
                        {
                            LoggerUtil.DebugLog("GetPhysicallyLoggedOnUserName : SessionState is not active.");
                            continue;
                        }

                        IntPtr pBuffer = IntPtr.Zero;

                        UInt32 pBytesReturned;
                        // pBuffer is kept after this query because it is read again if this turns
                        // out to be the console session; it is freed on both the console and the
                        // non-console path below.
                        bool bRes = WTSQuerySessionInformationW(serverHandle, si.SessionID, WTSInfoClass.WTSUserName, out pBuffer, out pBytesReturned);

                        if (bRes)
                        {
                            // Copies the name into a LocalAlloc block sized by pBytesReturned, so
                            // the terminator comes along. The copy is logged and then freed,
                            // leaving pBuffer untouched.
                            IntPtr pRes = LocalAlloc(0, new UIntPtr(pBytesReturned));
                            CopyMemory(pRes, pBuffer, pBytesReturned);
                            LoggerUtil.DebugLog("GetPhysicallyLoggedOnUserName : UserName : {0}", Marshal.PtrToStringUni(pRes));
                            LocalFree(pRes);
                        }
                        else
                        {
                            LoggerUtil.ErrorLog("GetPhysicallyLoggedOnUserName : WTSQuerySessionInformationW on WTSUserName failed");
                        }

                        IntPtr clientProtocolTypePtr = IntPtr.Zero;
                        bRes = WTSQuerySessionInformationW(serverHandle, si.SessionID, WTSInfoClass.WTSClientProtocolType, out clientProtocolTypePtr, out pBytesReturned);

                        // The 16-bit value in the returned buffer is taken as the client
                        // protocol. A value of 0 means the session is on the physical console.
                        Int32 protCategory = bRes ? Marshal.ReadInt16(clientProtocolTypePtr) : -1;
                        // A failed query yields -1, which is not WTS_PROTOCOL_TYPE_CONSOLE, so
                        // that session cannot be chosen.
                        WTS_PROTOCOL_TYPE wts_ProtCategory = (WTS_PROTOCOL_TYPE)protCategory;

                        LoggerUtil.DebugLog("GetPhysicallyLoggedOnUserName : Client Protocol Type : {0}", wts_ProtCategory);

                        // The protocol buffer is released right after its value has been read,
                        // before either branch can return.
                        WTSFreeMemory(clientProtocolTypePtr);

                        // The first active console session ends the search: with console session 1
                        // and RDP session 2 both active, session 1's user and domain are returned.
                        if (wts_ProtCategory == WTS_PROTOCOL_TYPE.WTS_PROTOCOL_TYPE_CONSOLE)
                        {
                            PhysicallyLoggedOnUserName = Marshal.PtrToStringUni(pBuffer);
                            LoggerUtil.DebugLog("GetPhysicallyLoggedOnUserName : Physically LoggedOn UserName : {0}", PhysicallyLoggedOnUserName);

                            // The name is already held in a managed string, so the buffer can be
                            // freed and pBuffer reused for the domain query.
                            WTSFreeMemory(pBuffer);

                            pBuffer = IntPtr.Zero;
                            bRes = WTSQuerySessionInformationW(serverHandle, si.SessionID, WTSInfoClass.WTSDomainName, out pBuffer, out pBytesReturned);

                            DomainName = Marshal.PtrToStringUni(pBuffer);
                            LoggerUtil.DebugLog("GetPhysicallyLoggedOnUserName : Physically LoggedOn User DomainName : {0}", DomainName);

                            WTSFreeMemory(pBuffer);

                            LoggerUtil.DebugLog("@@@ End of GetPhysicallyLoggedOnUserName @@@");

                            return true;
                        }

                        // For a non-console session, the user-name buffer is released here before
                        // the loop moves on to the next record.
                        WTSFreeMemory(pBuffer);

                    }//for

                }//if (retVal != 0)
            }
            catch (Exception ex)
            {
                LoggerUtil.ErrorLog("GetPhysicallyLoggedOnUserName : Exception Caught : {0}\n{1}", ex.Message, ex.StackTrace);
            }
            LoggerUtil.DebugLog("@@@ End of GetPhysicallyLoggedOnUserName @@@");

            // False after a caught exception, after a failed enumeration, or when no active
            // session reports the console protocol; GetUserDetails then calls
            // GetCurrentlyLoggedOnUser.
            return false;
        }

        /// <summary>
        /// Get the User details based on various methodology based.
        /// </summary>
        /// <param name="UserName"></param>
        /// <param name="UserDomainName"></param>
        public static void GetUserDetails(out string UserName,out string UserDomainName)
        {
            UserName = string.Empty;
            UserDomainName = string.Empty;
            
            LoggerUtil.DebugLog("@@@ Inside GetUserDetails @@@");
            try
            {
                // Called first so that the comma-joined lists of all active users and domains get
                // logged; its out values are then reassigned by the calls that follow.
                GetActivelyLoggedOnUserNameAndDomainName(out UserName, out UserDomainName);
                // Order of preference: the console session when several sessions are active,
                // otherwise the last active session from GetCurrentlyLoggedOnUser.
                if (!GetPhysicallyLoggedOnUserName(out UserName, out UserDomainName))
                {
                    GetCurrentlyLoggedOnUser(out UserName, out UserDomainName);
                }
                // Each field falls back on its own to the identity the current process runs under,
                // and Trim makes a name of only spaces count as empty.
                if (string.IsNullOrEmpty(UserName.Trim()))
                {
                    UserName = Environment.UserName;
                    LoggerUtil.DebugLog("GetUserDetails : Environment UserName : {0}",UserName);
                }
                if (string.IsNullOrEmpty(UserDomainName.Trim()))
                {
                    UserDomainName = Environment.UserDomainName;
                    LoggerUtil.DebugLog("GetUserDetails : Environment User DomainName : {0}",UserDomainName);
                }

                LoggerUtil.InfoLog("GetUserDetails : UserName : {0} : UserDomainName : {1}", UserName, UserDomainName);  
            }
            catch (Exception ex)
            {
                // Exceptions are logged and not rethrown, so callers get whatever values had been
                // set before the failure.
                LoggerUtil.ErrorLog("GetUserDetails : Exception Caught : {0}\n{1}",ex.Message,ex.StackTrace);
            }

            LoggerUtil.DebugLog("@@@ End of GetUserDetails @@@");
        }
    }
}
