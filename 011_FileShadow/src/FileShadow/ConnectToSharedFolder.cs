using System;
using System.Runtime.InteropServices;

namespace ralleTix
{
    /// <summary>
    /// Connects a UNC share as domain\user (mpr WNetAddConnection2) so that shadow copies can be
    /// written there. Never throws: IsRemoteConnected tells whether it worked. Windows only.
    /// </summary>
    public class ConnectToSharedFolder
    {
        /// <summary>
        /// This is a class, so the call receives a pointer to it. The field order follows the
        /// native NETRESOURCE layout.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private class NetResource
        {
            public int Scope = 0;
            public int ResourceType = 1; // RESOURCETYPE_DISK
            public int DisplayType = 0;
            public int Usage = 0;
            public string LocalName = null;
            public string RemoteName;
            public string Comment = null;
            public string Provider = null;
        }

        [DllImport("mpr.dll", CharSet = CharSet.Unicode)]
        private static extern int WNetAddConnection2(NetResource netResource, string password, string username, int flags);

        public bool IsRemoteConnected { get; private set; }

        public ConnectToSharedFolder(string domain, string user, string password, string uncPath)
        {
            try
            {
                // A null or empty domain leaves the account as the bare user name.
                string account = string.IsNullOrEmpty(domain) ? user : domain + "\\" + user;
                // Trailing backslashes are dropped, so \\host\share\ becomes \\host\share. A flags
                // value of 0 does not remember the connection. A null uncPath throws here and ends
                // in the catch.
                int result = WNetAddConnection2(new NetResource { RemoteName = uncPath.TrimEnd('\\') }, password, account, 0);
                // Only 0 means connected. Any other code is logged with the path.
                IsRemoteConnected = result == 0;
                AgentUtil.LoggerUtil.InfoLog("ConnectToSharedFolder : " + uncPath + " : result " + result);
            }
            catch (Exception ex)
            {
                IsRemoteConnected = false;
                AgentUtil.LoggerUtil.ErrorLog("ConnectToSharedFolder : Exception caught : " + ex.Message);
            }
        }
    }
}
