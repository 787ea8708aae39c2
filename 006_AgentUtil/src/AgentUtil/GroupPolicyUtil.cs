/*
 * Reads the computer's Resultant Set of Policy registry settings through WMI and turns each
 * returned row into a GroupPolicyRegData object. An optional search key narrows the query to
 * registry keys containing that text. Any exception is logged rather than thrown, so callers
 * always get a list back, which is empty or holds only the rows read before the failure.
 */
namespace AgentUtil
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Management;

    /// <summary>
    /// Utility class for group policy based modifications that have registry based data
    /// </summary>
    public class GroupPolicyUtil
    {
        /// <summary>
        /// Find registry entries in rsop based on search key. The resultant filter will provide any
        /// group policy modification made in registry
        /// </summary>
        /// <param name="searchKey">Registry key path pattern</param>
        /// <returns>Returns Group policy objects (registry data)</returns>
        public static List<GroupPolicyRegData> RegComPolFilterByKeyPattern(string searchKey = null)
        {
            string         sKey       = string.Empty;
            string         sValueName = string.Empty;
            string         qry        = string.Empty;                        
            byte[]         bValue     = null;
            uint           uValueType = 0;
            GroupPolicyRegData gpModObj   = null;
            List<GroupPolicyRegData> retData = new List<GroupPolicyRegData>();

            try
            {
                LoggerUtil.DebugLog("@@@ Inside GroupPolicyUtil.RegComPolFilterByKeyPattern @@@");
                ManagementScope mscope = new ManagementScope("Root\\RSOP\\Computer");

                qry = "SELECT * FROM RSOP_RegistryPolicySetting";
                // With no search key, the WHERE clause is skipped entirely, so rows with an empty
                // or null value name are also returned.
                if(searchKey != null && searchKey != string.Empty)
                {
                    // Backslashes and single quotes are escaped so the key fits inside a quoted
                    // WQL literal; "Software\Policies" becomes "Software\\Policies". Wrapping it
                    // in % makes this a substring match on the key path.
                    qry = string.Format("{0} WHERE registryKey LIKE '%{1}%' AND valueName!='' AND valueName IS NOT NULL", qry, searchKey.Replace("\\", "\\\\").Replace("'", "\\'"));
                }

                LoggerUtil.DebugLog("GroupPolicyUtil.RegComPolFilterByKeyPattern : Derived Query : {0}", qry);
                ObjectQuery query      = new ObjectQuery(qry);
                ManagementObjectSearcher searcher = new ManagementObjectSearcher(mscope, query);
                ManagementObjectCollection result = searcher.Get();

                foreach (ManagementObject mo in result)
                {
                    sKey        = Convert.ToString(mo["registryKey"]);
                    sValueName  = Convert.ToString(mo["valueName"]);
                    bValue      = (byte[])mo["value"];
                    // Unboxing requires valueType to be a non-null uint; otherwise the exception
                    // ends the loop and the rows already added are still returned.
                    uValueType  = (uint)mo["valueType"];                    
                    gpModObj    = new GroupPolicyRegData(sKey, sValueName, bValue, uValueType);

                    // Add to collection
                    retData.Add(gpModObj);
                }

                LoggerUtil.InfoLog("GroupPolicyUtil.RegComPolFilterByKeyPattern : Total reg based gp Count : {0}", retData.Count);
            }
            catch (Exception ex)
            {
                LoggerUtil.ErrorLog("GroupPolicyUtil.RegComPolFilterByKeyPattern : Exception caught : {0}\n{1}", ex.Message, ex.StackTrace);
            }

            // Never null; an empty list can mean no matches or a failed query.
            return retData;
        }
    }
}
