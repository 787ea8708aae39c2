using System;
using System.Diagnostics;
using System.IO;
using System.Management;

namespace AgentUtil
{
    static class WmiUtil
    {
        private static bool IsClassAnswering(string wmiNamespace, string wmiClass)
        {
            try
            {
                using (ManagementClass managementClass = new ManagementClass(wmiNamespace, wmiClass, null))
                {
                    managementClass.Get();
                }
                return true;
            }
            catch (Exception e)
            {
                LoggerUtil.ErrorLog("IsClassAnswering : {0}:{1} : Exception Caught : {2}", wmiNamespace, wmiClass, e.Message);
            }
            return false;
        }

        /// <summary>
        /// True when the WMI class answers; when it doesn't and repair is asked, its MOF file is
        /// compiled again and the class asked once more.
        /// </summary>
        public static bool CheckAndRepairWmi(string wmiNamespace, string wmiClass, string mofFile, bool repair)
        {
            if (IsClassAnswering(wmiNamespace, wmiClass))
            {
                return true;
            }
            if (!repair)
            {
                return false;
            }
            try
            {
                string wbemPath = Path.Combine(Environment.SystemDirectory, "wbem");
                ProcessStartInfo startInfo = new ProcessStartInfo(Path.Combine(wbemPath, "mofcomp.exe"), "\"" + Path.Combine(wbemPath, mofFile) + "\"");
                startInfo.UseShellExecute = false;
                startInfo.CreateNoWindow = true;
                using (Process mofcomp = Process.Start(startInfo))
                {
                    mofcomp.WaitForExit();
                }
            }
            catch (Exception e)
            {
                LoggerUtil.ErrorLog("CheckAndRepairWmi : Exception Caught : {0}\n{1}", e.Message, e.StackTrace);
            }
            return IsClassAnswering(wmiNamespace, wmiClass);
        }
    }
}
