/*
 * Turns off WOW64 file system redirection on the calling thread when constructed and restores it
 * in Dispose, so that within a using block a 32-bit process reaches the real System32 folder
 * instead of the redirected one. The disable call stores an opaque old value in ptr, and that
 * value must be passed back to the revert call. Redirection is per thread, so construction and
 * Dispose belong on the same thread. The finalizer passes false and does not revert.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace AgentUtil
{
    public class UseSystem32Util : IDisposable
    {
        #region Private Variable Declaration.
        private bool disposedValue;

        /// <summary>
        /// Existence check on ServerManagerCmd.exe, used only for logging.
        /// </summary>
        private bool isServerManagerCmdFound;

        private IntPtr ptr = IntPtr.Zero;

        private string serverManagementCmd = string.Empty;

        private string system32dir = string.Empty;

        private string windir = string.Empty;
        #endregion

        #region Public Variable Declaration
        /// <summary>
        /// True only when the disable call succeeded; Dispose reverts only in that case.
        /// </summary>
        public bool isWow64FsRedirectionDisabled;
        #endregion

        #region Public Method Declaration.
        [DllImport(@"kernel32.dll", SetLastError = true)]
        public static extern bool Wow64DisableWow64FsRedirection(ref IntPtr ptr);

        [DllImport(@"kernel32.dll", SetLastError = true)]
        public static extern bool Wow64RevertWow64FsRedirection(IntPtr ptr);

        public UseSystem32Util()
        {
            DisableWow64();
        }

        ~UseSystem32Util()
        {
            Dispose(false);
        }

        private void DisableWow64()
        {
            try
            {
                // Paths are built and checked before redirection is turned off, so this log line
                // shows visibility while redirection is still on; the check in EnableWow64 runs
                // while it is off.
                windir = Environment.ExpandEnvironmentVariables("%windir%");
                system32dir = Path.Combine(windir, "System32");
                serverManagementCmd = Path.Combine(system32dir, "ServerManagerCmd.exe");
                isServerManagerCmdFound = File.Exists(serverManagementCmd);
                LoggerUtil.InfoLog("DisableWow64 : Is ServerManagerCmd.exe accessible: {0}", isServerManagerCmdFound);

                ptr = IntPtr.Zero;
                // If the call fails or throws, the flag stays false and EnableWow64 later does
                // nothing.
                isWow64FsRedirectionDisabled = Wow64DisableWow64FsRedirection(ref ptr);
                LoggerUtil.InfoLog("DisableWow64 : Is Wow64Fs Redirection disabled:\t" + isWow64FsRedirectionDisabled);
            }
            catch (Exception ex)
            {
                LoggerUtil.ErrorLog("DisableWow64 : Exception caught : {0}\n{1}", ex.Message, ex.StackTrace);
            }
        }

        private void EnableWow64()
        {
            try
            {
                if (isWow64FsRedirectionDisabled)
                {
                    // Runs before the revert, so it logs what is visible while redirection is
                    // still disabled.
                    isServerManagerCmdFound = File.Exists(serverManagementCmd);
                    LoggerUtil.InfoLog("EnableWow64 : Is ServerManagerCmd.exe accessible: {0}", isServerManagerCmdFound);

                    bool value = Wow64RevertWow64FsRedirection(ptr);
                    LoggerUtil.InfoLog("EnableWow64 : Is Wow64Fs Redirection reverted:\t" + value);
                }
            }
            catch (Exception ex)
            {
                LoggerUtil.ErrorLog("EnableWow64 : Exception caught : {0}\n{1}", ex.Message, ex.StackTrace);
            }
        }

        /// <summary>
        /// disposedValue makes the revert happen at most once, so a second Dispose does nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    EnableWow64();
                }
                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(disposing: true);
            // The finalizer is skipped because redirection has already been handled here.
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
