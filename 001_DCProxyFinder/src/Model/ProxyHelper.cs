/*
 * Finds proxy settings and tests a proxy against the server. FetchSystemProxy takes an explorer
 * process in this session and resolves its owner's SID through ExGetProcessInfoByPID, DumpUserInfo
 * and ProcessTokenToSid, which call Win32 token and SID functions. It then reads that user's
 * Internet Settings from HKEY_USERS, falling back to HKEY_LOCAL_MACHINE.
 * CheckAutoGlobalProxyForRequest asks the system web proxy which proxy it would use for a given
 * URI. CheckConnectivity sends one request, through a given ProxyDetails, to the server address
 * built from Global_Data, and returns the response status name or the WebException message.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Net;
using Microsoft.Win32;
using System.Security.Principal;
using System.Runtime.InteropServices;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Windows;

namespace DCProxyFinder.Model {
    #region ProxyHelper -- Class
    class ProxyHelper {

        #region Other Function Declaration

        /// <summary>
        /// The numbering follows Win32's token information classes, starting at TokenUser = 1; the
        /// value is passed straight to GetTokenInformation, so the order must not change. Only
        /// TokenUser is used here.
        /// </summary>
        private enum TOKEN_INFORMATION_CLASS
        {
            TokenUser = 1,
            TokenGroups,
            TokenPrivileges,
            TokenOwner,
            TokenPrimaryGroup,
            TokenDefaultDacl,
            TokenSource,
            TokenType,
            TokenImpersonationLevel,
            TokenStatistics,
            TokenRestrictedSids,
            TokenSessionId,
        }


        
        /// <summary>
        /// The layout matches the Win32 SID_AND_ATTRIBUTES struct (a SID pointer, then 32-bit
        /// flags), so PtrToStructure can read it from the token buffer.
        /// </summary>
        public struct _SID_AND_ATTRIBUTES
        {
            public IntPtr Sid;
            public Int32 Attributes;
        }

        /// <summary>
        /// TOKEN_USER holds a single SID_AND_ATTRIBUTES; only its Sid pointer is read.
        /// </summary>
        private struct TOKEN_USER
        {
            public _SID_AND_ATTRIBUTES User;
        }

        [DllImport("advapi32")]
        private static extern bool OpenProcessToken(IntPtr ProcessHandle, Int32 DesiredAccess, ref IntPtr TokenHandle);

        [DllImport("kernel32")]
        private static extern IntPtr GetCurrentProcess();

        [DllImport("advapi32", CharSet = CharSet.Auto)]
        static extern bool GetTokenInformation(IntPtr hToken, TOKEN_INFORMATION_CLASS tokenInfoClass, IntPtr TokenInformation, Int32 tokeInfoLength, ref Int32 reqLength);

        [DllImport("kernel32")]
        private static extern bool CloseHandle(IntPtr handle);

        /// <summary>
        /// Writes the SID in its text form, which FetchSystemProxy uses as a subkey name under
        /// HKEY_USERS.
        /// </summary>
        [DllImport("advapi32", CharSet = CharSet.Auto)]
        static extern bool ConvertSidToStringSid(IntPtr pSID, [In, Out, MarshalAs(UnmanagedType.LPTStr)] ref string pStringSid);

        [DllImport("advapi32")]
        private static extern int GetLengthSid(IntPtr pSid);

        [DllImport("advapi32")]
        private static extern bool CopySid(int nDestinationSidLength, IntPtr pDestinationSid, IntPtr pSourceSid);


        /// <summary>
        /// Opens the given process's token with access mask 8 (TOKEN_QUERY) and returns a copy of
        /// its user SID, which the caller frees with Marshal.FreeHGlobal. Returns false if the
        /// token cannot be opened or anything throws.
        /// </summary>
        public static bool DumpUserInfo(IntPtr pToken, out IntPtr SID)
        {
            IntPtr hToken = IntPtr.Zero;
            bool retValue = false;
            SID = IntPtr.Zero;

            try {
                // The first argument is passed to OpenProcessToken as the process handle.
                if (OpenProcessToken(pToken, 8, ref hToken)) {
                    // The identity built here is not kept. Any exception it raises goes to the
                    // catch and makes the method return false.
                    new WindowsIdentity(hToken);
                    retValue = ProcessTokenToSid(hToken, out SID);
                    CloseHandle(hToken);
                }

                return retValue;
            } catch {
                return false;
            }
        }

        private static bool ProcessTokenToSid(IntPtr token, out IntPtr SID)
        {
            TOKEN_USER tokUser;
            // 256 bytes is a fixed guess. If the TOKEN_USER data needs more, GetTokenInformation
            // returns false and the method returns false with SID left at IntPtr.Zero.
            IntPtr pstr = Marshal.AllocHGlobal(256);
            bool retValue = false;
            SID = IntPtr.Zero;
            try
            {
                // Rc is passed in as the buffer size and overwritten with the length the call
                // reports.
                int Rc = 256;
                retValue = GetTokenInformation(token, TOKEN_INFORMATION_CLASS.TokenUser, pstr, Rc, ref Rc);
                if (retValue)
                {
                    // The returned struct holds a pointer into pstr, so it stays valid only until
                    // the finally block frees pstr.
                    tokUser = (TOKEN_USER)Marshal.PtrToStructure(pstr, typeof(TOKEN_USER));
                    // The SID lies inside pstr, which is freed below: the caller gets a copy of
                    // its own, to free once read.
                    int sidLength = GetLengthSid(tokUser.User.Sid);
                    SID = Marshal.AllocHGlobal(sidLength);
                    CopySid(sidLength, SID, tokUser.User.Sid);
                }
                return retValue;
            }
            catch
            {
                return false;
            }
            finally
            {
                // Runs on every path, including exceptions, so the token buffer never outlives the
                // call; the SID copy handed to the caller is a separate allocation.
                Marshal.FreeHGlobal(pstr);
            }
        }

        /// <summary>
        /// Returns the process name, or "Unknown" if anything throws (for example, when no process
        /// has that PID). SID stays empty whenever the token or its SID cannot be read.
        /// </summary>
        public static string ExGetProcessInfoByPID(int PID, out string SID)
        {
            IntPtr processHandle = IntPtr.Zero;
            SID = string.Empty;
            try
            {
                Process proc = Process.GetProcessById(PID);
                if (DumpUserInfo(proc.Handle, out processHandle))
                {
                    // The SID text comes back through the ref string. The unmanaged SID copy from
                    // DumpUserInfo is freed right after, since only the text is kept.
                    ConvertSidToStringSid(processHandle, ref SID);
                    Marshal.FreeHGlobal(processHandle);
                }

                return proc.ProcessName;
            }
            catch
            {
                return "Unknown";
            }
        }

        #endregion

        #region System Proxy Functions

        public static ProxyDetails FetchSystemProxy()
        {
            // Get list of Processess with the name Explorer, select the first one and use its PID to get the Username using PER.
            ProxyDetails _proxyDetails = null;
            string _userSID = string.Empty;

            // Only an explorer process in the same session as this program is used, so the
            // settings belong to the user logged on in that session. If there is none, the method
            // returns null.
            Process oProc = Process.GetProcessesByName("explorer")
                                            .Where(a => a.SessionId == Process.GetCurrentProcess().SessionId)
                                            .FirstOrDefault<Process>();

            if (oProc != null)
            {
                ExGetProcessInfoByPID(oProc.Id, out _userSID);

                // Without a SID the registry cannot be read, and the method returns null.
                if (!_userSID.Equals(string.Empty))
                {
                    RegistryKey _regToRead = null;

                    try
                    {
                        // OpenSubKey returns null when the user's hive or key is absent. The
                        // GetValue call below then throws, and its catch falls back to the
                        // machine-wide key.
                        _regToRead = Registry.Users.OpenSubKey(String.Format(@"{0}\{1}", _userSID, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Internet Settings"));
                    }catch(Exception) {
                        return null;
                    }

                    try {
                        int proxyEnabled = 0;
                        string proxyEnable = "";
                        try {
                            proxyEnable = _regToRead.GetValue("ProxyEnable").ToString();
                        } catch (Exception) {
                            // CreateSubKey opens the key for writing and creates it if absent. If
                            // it throws, the outer catch returns null.
                            _regToRead = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Internet Settings");
                            try {
                                proxyEnable = _regToRead.GetValue("ProxyEnable").ToString();
                            } catch (Exception) {
                                return null;
                            }
                        }
                        
                        // TryParse leaves proxyEnabled at 0 for text that is not a number, so any
                        // value other than 1 leaves _proxyDetails null.
                        if (proxyEnable != null)
                            Int32.TryParse(proxyEnable, out proxyEnabled);

                        if (proxyEnabled == 1) {
                            string _proxyServer = "";

                            try {
                                _proxyServer = _regToRead.GetValue("ProxyServer").ToString();
                            } catch (Exception) {
                                return null;
                            }

                            if (_proxyServer != "")
                            {
                                _proxyDetails = new ProxyDetails();

                                int defaultPort = 443;

                                if (_proxyServer.ToString().ToLower().Contains("https"))
                                {
                                    defaultPort = 443;
                                }
                                else if (_proxyServer.ToString().ToLower().Contains("http"))
                                {
                                    defaultPort = 80;
                                }

                                string proxyServer = _proxyServer.ToString().ToLower()
                                                    .Replace("https://", "")
                                                    .Replace("http://", "")
                                                    .Replace("/", "");

                                // A list per protocol ("http=host:port;https=host:port") gives
                                // the entry for the server's protocol, else its first entry.
                                string[] proxyEntries = proxyServer.Split(';');
                                proxyServer = proxyEntries.FirstOrDefault(entry => entry.StartsWith(Global_Data.gv_serverProtocol.ToLower().Replace("://", "="))) ?? proxyEntries[0];
                                // IndexOf returns -1 when there is no '=', so Substring(0) keeps a
                                // plain "host:port" entry unchanged.
                                proxyServer = proxyServer.Substring(proxyServer.IndexOf('=') + 1);

                                // "p2:8443" gives host p2 and port 8443, and "p2" alone gets the
                                // default port. Text with more than one colon sets neither field,
                                // and a port that is not a number makes int.Parse throw, so the
                                // outer catch returns null.
                                string[] proxyServerDetails = proxyServer.Split(':');
                                if (proxyServerDetails.Length == 2)
                                {
                                    _proxyDetails.ProxyAddress = proxyServerDetails[0];
                                    _proxyDetails.Prot = int.Parse(proxyServerDetails[1]);
                                }
                                else if (proxyServerDetails.Length == 1)
                                {
                                    _proxyDetails.ProxyAddress = proxyServerDetails[0];
                                    _proxyDetails.Prot = defaultPort;
                                }
                                // The credentials come from the current process's default network
                                // credentials, not from the registry.
                                _proxyDetails.Username = CredentialCache.DefaultNetworkCredentials.UserName;
                                _proxyDetails.Password = CredentialCache.DefaultNetworkCredentials.Password;
                            }
                        }
                    }
                    catch (Exception) {
                        return null;
                    }
                }
            }

            return _proxyDetails;
        }
        #endregion

        #region Auto Global Proxy
        /// <summary>
        /// Returns null when the system proxy settings send the resource directly. Otherwise it
        /// returns the proxy's host and port, with no credentials.
        /// </summary>
        public static ProxyDetails CheckAutoGlobalProxyForRequest(Uri resource)
        {
            ProxyDetails _proxyDetails = null;

            IWebProxy proxy = WebRequest.GetSystemWebProxy();

            Uri _result = proxy.GetProxy(resource);
            // GetProxy returns the resource itself when no proxy applies; Uri's == and != compare
            // by value, so an equal URI counts as "no proxy".
            if (_result != resource)
            {
                _proxyDetails = new ProxyDetails();
                _proxyDetails.ProxyAddress = _result.Host;
                _proxyDetails.Prot = _result.Port;                
                Console.WriteLine("Proxy for {0} is {1}", resource.OriginalString, _result.ToString());
            }

            return _proxyDetails;
        }
        #endregion

        #region Check Whether Proper Bundle can be downloaded with the proxy
        public static string CheckConnectivity(ProxyDetails proxies) {
            HttpWebRequest request = null;

            if (!Global_Data.gv_ServerAddressArgs.Equals(string.Empty))
            {
                string _address = Global_Data.gv_serverProtocol + Global_Data.gv_ServerAddressArgs + ":" + Global_Data.gv_serverPort;
                request = (HttpWebRequest)WebRequest.Create(_address);
            }
            else {
                request = (HttpWebRequest)WebRequest.Create(Global_Data.gv_DCUrl);
            }
            
            WebProxy webProxy = new WebProxy();
            Uri newUri = null;
            string _splitProxy = proxies.ProxyAddress.ToLower().Replace("http://", "").Replace("https://", "");
            newUri = new Uri("http://" + _splitProxy + ":" + proxies.Prot);                                
            
            webProxy.Address = newUri;

            // Credentials are attached only when both username and password are non-empty; a
            // username with an empty password sends none.
            if (!(proxies.Username.Equals(string.Empty)) && !(proxies.Password.Equals(string.Empty))) {
                webProxy.Credentials = new NetworkCredential(proxies.Username.ToString(), proxies.Password.ToString());
            }           

            request.Proxy = webProxy;
            
            // Call the server 
            
                try {
                    // GetResponse throws WebException for error statuses such as 407, so callers
                    // get ex.Message on failure and the status name, such as "OK" for 200, on
                    // success. Exceptions of other types reach the caller.
                    HttpWebResponse response = (HttpWebResponse)request.GetResponse();                
                    return response.StatusCode.ToString();                
                } catch (WebException ex) {                
                    return ex.Message;            
                }
            
             
        }
        #endregion
    }
    #endregion
}
