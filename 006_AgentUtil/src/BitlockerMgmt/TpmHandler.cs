/*
 * Collects the state of the machine's TPM through the Win32_Tpm WMI class in the
 * ROOT\CIMV2\Security\MicrosoftTpm namespace and exposes it as a property dictionary and as JSON.
 * Construction runs Initialize, which queries WMI and calls LoadTpmDetails. That method copies
 * every property of the first Win32_Tpm instance that loads into TpmDetails, keeps the instance in
 * managementObject and adds an "is_ready" entry from the WMI IsReady method. IsInitialized and
 * IsWmiIssueOccurred record how this went. ConvertToJson, both IsReadyInformation overloads,
 * IsTPMReady and PrintTpmDetails check IsInitialized before using the stored object or dictionary.
 * Errors are logged and turned into fallback values rather than thrown.
 */
using AgentUtil;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;

namespace BitlockerMgmt
{
    /// <summary>
    /// Each instance holds one WMI query result and the Win32_Tpm object chosen from it, so later
    /// calls reuse the state built at construction instead of querying again.
    /// </summary>
    class TpmHandler
    {
        // Flag which declares whether TPM is available or not
        public bool IsInitialized { get; set; }

        // Flag which declares whether a WMI issue occured or not
        public bool IsWmiIssueOccurred = false;

        // WMI objects
        ManagementObject managementObject;
        /// <summary>
        /// Query objects kept from Initialize; managementObject, declared above, is assigned in
        /// LoadTpmDetails and is the target of every later InvokeMethod call.
        /// </summary>
        ManagementObjectCollection managementObjectCollection;
        ManagementObjectSearcher managementObjectSearcher;
        ManagementScope managementScope;
        ObjectQuery objectQuery;

        // Dictionary for the details of Tpm
        public Dictionary<string, object> TpmDetails;

        /// <summary>
        /// Constructor for TPM Hanlder
        /// </summary>
        public TpmHandler()
        {
            // After construction IsInitialized is true only if WMI answered and at least one
            // property reached TpmDetails; callers should test it before relying on TpmDetails or
            // managementObject.
            try
            {
                Initialize();
            }
            catch (Exception ex)
            {
                this.IsInitialized = false;
                LoggerUtil.ErrorLog("TpmHandler : Exception caught : {0}\n{1}", ex.Message, ex.StackTrace);
            }
        }

        /// <summary>
        /// Converts Hex string to String
        /// </summary>
        /// <param name="hexString">String containing list of hex values</param>
        /// <returns></returns>
        private string ConvertHexToAscii(string hexString)
        {
            try
            {
                string res = string.Empty;

                // Reads two hex digits at a time and turns each pair into one char, e.g. "4142"
                // gives 0x41 and 0x42, so "AB". An odd-length input makes the last Substring
                // throw, and the catch returns an empty string instead of a partial result.
                for (int i = 0; i < hexString.Length; i += 2)
                {
                    string Char = string.Empty;
                    Char = hexString.Substring(i, 2);

                    uint decimalValue = Convert.ToUInt32(Char, 16);
                    char character = Convert.ToChar(decimalValue);
                    res += character;
                }
                return res;
            }
            catch(Exception ex)
            {
                LoggerUtil.ErrorLog("Exception caught : {0}\n{1}",ex.Message, ex.StackTrace);
            }
            return string.Empty;
        }

        /// <summary>
        /// Converts UInt32 integer value to Hex string
        /// </summary>
        /// <param name="integer">Integer value to be converted</param>
        /// <returns></returns>
        private string ConvertUInt32ToHex(UInt32 integer)
        {
            try
            {
                // Uppercase hex with no leading zeros, e.g. 0x41424344 gives "41424344" and
                // 0x00414243 gives "414243".
                string hex = integer.ToString("X");
                return hex;
            }
            catch(Exception ex)
            {
                LoggerUtil.ErrorLog("Exception caught : {0}\n{1}", ex.Message, ex.StackTrace);
            }
            return string.Empty;
        }


        /// <summary>
        /// Initializes the TPM wmi objects
        /// </summary>
        private void Initialize()
        {
            try
            {
                // Set to true before loading because LoadTpmDetails calls IsTPMReady, which only
                // invokes WMI when IsInitialized is true; setting it later would record is_ready
                // as false.
                IsInitialized = true;

                // "\\.\" addresses the local machine's TPM namespace.
                managementScope = new ManagementScope("\\\\.\\ROOT\\CIMV2\\Security\\MicrosoftTpm");
                objectQuery = new ObjectQuery("SELECT * FROM Win32_Tpm");
                managementObjectSearcher = new ManagementObjectSearcher(managementScope, objectQuery);
                managementObjectCollection = managementObjectSearcher.Get();

                // A fresh dictionary is created before loading, so LoadTpmDetails starts without
                // keys that could collide on Add.
                TpmDetails = new Dictionary<string, object>();
                LoadTpmDetails();
                // No Win32_Tpm instance, or a failure before any property was added, leaves the
                // dictionary empty and the handler unavailable. A partial load keeps IsInitialized
                // true while LoadTpmDetails has set IsWmiIssueOccurred.
                if (TpmDetails.Count == 0)
                {
                    IsInitialized = false;
                }
            }
            catch (Exception ex)
            {
                this.IsInitialized = false;
                // Only this path and LoadTpmDetails set the WMI-issue flag that IsReadyForProcess
                // consults.
                this.IsWmiIssueOccurred = true;
                LoggerUtil.ErrorLog("Initialize : Exception caught : {0}\n{1}", ex.Message, ex.StackTrace);
            }
        }

        /// <summary>
        /// Converts Tpm details to Json
        /// </summary>
        /// <returns></returns>
        public JObject ConvertToJson()
        {
            JObject jObject;
            try
            {
                jObject = new JObject();

                // An unavailable TPM produces an object holding only is_available = false.
                if (!this.IsInitialized)
                {
                    jObject["is_available"] = false;
                }
                else
                {
                    jObject["is_available"] = true;
                    // Readiness and the activation, enablement and ownership flags fall back to
                    // "Not Available", while version and manufacturer fields fall back to "Not
                    // Supported". Present values are written through ToString, so a bool true
                    // becomes the string "True".
                    if (TpmDetails.ContainsKey("is_ready"))
                    {
                        jObject["is_ready"] = TpmDetails["is_ready"].ToString();
                    }
                    else
                    {
                        jObject["is_ready"] = "Not Available";
                    }
                    // Values come from the dictionary filled at construction, so the JSON reflects
                    // the TPM state at that time, not at call time.
                    if (TpmDetails.ContainsKey("IsActivated_InitialValue") && TpmDetails["IsActivated_InitialValue"] != null)
                    {
                        jObject["is_activated"] = TpmDetails["IsActivated_InitialValue"].ToString();
                    }
                    else
                    {
                        jObject["is_activated"] = "Not Available";
                    }
                    if (TpmDetails.ContainsKey("IsEnabled_InitialValue") && TpmDetails["IsEnabled_InitialValue"] != null)
                    {
                        jObject["is_enabled"] = TpmDetails["IsEnabled_InitialValue"].ToString();
                    }
                    else
                    {
                        jObject["is_enabled"] = "Not Available";
                    }
                    if (TpmDetails.ContainsKey("IsOwned_InitialValue") && TpmDetails["IsOwned_InitialValue"] != null)
                    {
                        jObject["is_owned"] = TpmDetails["IsOwned_InitialValue"].ToString();
                    }
                    else
                    {
                        jObject["is_owned"] = "Not Available";
                    }
                    if (TpmDetails.ContainsKey("SpecVersion") && TpmDetails["SpecVersion"] != null)
                    {
                        jObject["spec_version"] = TpmDetails["SpecVersion"].ToString();
                    }
                    else
                    {
                        jObject["spec_version"] = "Not Supported";
                    }
                    if (TpmDetails.ContainsKey("ManufacturerVersion") && TpmDetails["ManufacturerVersion"] != null)
                    {
                        jObject["manufacturer_version"] = TpmDetails["ManufacturerVersion"].ToString();
                    }
                    else
                    {
                        jObject["manufacturer_version"] = "Not Supported";
                    }
                    if (TpmDetails.ContainsKey("ManufacturerVersionInfo") && TpmDetails["ManufacturerVersionInfo"] != null)
                    {
                        jObject["manufacturer_version_info"] = TpmDetails["ManufacturerVersionInfo"].ToString();
                    }
                    else
                    {
                        jObject["manufacturer_version_info"] = "Not Supported";
                    }
                    if (TpmDetails.ContainsKey("PhysicalPresenceVersionInfo") && TpmDetails["PhysicalPresenceVersionInfo"] != null)
                    {
                        jObject["physical_presence_version_info"] = TpmDetails["PhysicalPresenceVersionInfo"].ToString();
                    }
                    else
                    {
                        jObject["physical_presence_version_info"] = "Not Supported";
                    }
                    if(TpmDetails.ContainsKey("ManufacturerId") && TpmDetails["ManufacturerId"] != null)
                    {
                        jObject["manufacturer_id"] = TpmDetails["ManufacturerId"].ToString();
                        try
                        {
                            // A ManufacturerIdTxt property is used as it stands. Otherwise the
                            // numeric ManufacturerId is turned into text by reading its hex form
                            // as character codes, e.g. 0x41424300 gives "41424300", then "ABC\0",
                            // and "ABC" after trailing NULs are trimmed.
                            if (TpmDetails.ContainsKey("ManufacturerIdTxt") && TpmDetails["ManufacturerIdTxt"] != null)
                            {
                                jObject["manufacturer_id_txt"] = TpmDetails["ManufacturerIdTxt"].ToString();
                            }
                            else
                            {
                                // Convert.ToUInt32 accepts the boxed WMI number; a value that
                                // cannot convert throws into the catch below.
                                string hex = ConvertUInt32ToHex(Convert.ToUInt32(this.TpmDetails["ManufacturerId"]));
                                LoggerUtil.InfoLog("ConvertToJson : Hex : " + hex);

                                string s = ConvertHexToAscii(hex);
                                // Zero bytes in the low positions decode to '\0' characters, which
                                // are removed from the end only.
                                s = s.TrimEnd('\0');
                                
                                LoggerUtil.InfoLog("ConvertToJson : String : " + s);

                                jObject["manufacturer_id_txt"] = s.ToString();
                            }
                        }
                        catch(Exception ex)
                        {
                            // A failed name conversion affects only manufacturer_id_txt;
                            // manufacturer_id has already been written.
                            jObject["manufacturer_id_txt"] = "Not Supported";
                            LoggerUtil.ErrorLog("Exception caught while converting Manufacturer ID to Name : {0}\n{1}", ex.Message, ex.StackTrace);
                        }
                    }
                    else
                    {
                        jObject["manufacturer_id"] = "Not Supported";
                        jObject["manufacturer_id_txt"] = "Not Supported";
                    }
                }
            }
            catch (Exception ex)
            {
                LoggerUtil.ErrorLog("ConvertToJson : Exception caught : {0}\n{1}", ex.Message, ex.StackTrace);
                // Any other failure returns an empty object, without is_available, instead of a
                // partly filled one.
                jObject = new JObject();
            }
            return jObject;
        }

        /// <summary>
        /// WMI method that returns ready information of the TPM. 
        /// </summary>
        public void IsReadyInformation()
        {
            try
            {
                if (this.IsInitialized)
                {
                    // Targets the instance chosen in LoadTpmDetails; this overload only logs the
                    // results, and the ref overload returns them to the caller.
                    ManagementBaseObject wmiObject = managementObject.InvokeMethod("IsReadyInformation", null, null);
                    LoggerUtil.InfoLog("IsReadyInformation : Return Value : {0}", wmiObject["ReturnValue"]);
                    LoggerUtil.InfoLog("IsReadyInformation : IsReady      : {0}", wmiObject["IsReady"]);
                    // A null Information value makes ToString throw, which the catch only logs.
                    LoggerUtil.InfoLog("IsReadyInformation : Information  : {0}", wmiObject["Information"].ToString());
                }
                else
                {
                    LoggerUtil.ErrorLog("IsReadyInformation : TPM is not available.");
                }
            }
            catch (Exception ex)
            {
                LoggerUtil.ErrorLog("IsReadyInformation : Exception caught : {0}\n{1}", ex.Message, ex.StackTrace);
            }
        }

        /// <summary>
        /// WMI method that returns ready information of the TPM. 
        /// </summary>
        /// <param name="IsReady">This parameter indicates if the TPM is ready</param>
        /// <param name="Information">A bit field indicating requirements of the respective TPM 
        /// Read TPM WMI documentation for more details
        /// </param>
        /// <returns>Failure will good HRESULTs on the method itself; 
        /// otherwise, Failure to communicate with the TPM through the Tpm subsystem 
        /// will yield limited responses with the raw TPM response indicating the error.</returns>
        public uint IsReadyInformation(ref bool IsReady, ref uint Information)
        {
            uint returnValue = 0;
            try
            {
                if (this.IsInitialized)
                {
                    // Outputs are reset before the WMI call; if the call or a conversion throws,
                    // the catch only logs, so the caller gets whatever values were assigned up to
                    // that point.
                    IsReady = true;
                    Information = 0;
                    ManagementBaseObject wmiObject = managementObject.InvokeMethod("IsReadyInformation", null, null);
                    // A non-zero status from the WMI method is passed back unchanged alongside the
                    // converted outputs.
                    returnValue = Convert.ToUInt32((wmiObject["ReturnValue"]));
                    IsReady = Convert.ToBoolean(wmiObject["IsReady"]);
                    Information = Convert.ToUInt32((wmiObject["Information"]));
                }
                else
                {
                    LoggerUtil.ErrorLog("IsReadyInformation : TPM is not available.");
                    IsReady = false;
                    Information = 0;
                    // Fixed non-zero code returned when no TPM was loaded, so callers that test
                    // for 0 treat this case as a failure.
                    returnValue = 2150121480;
                }

                LoggerUtil.InfoLog("IsReadyInformation : Return Value : " + returnValue);
                LoggerUtil.InfoLog("IsReadyInformation : IsReady      : " + IsReady);
                LoggerUtil.InfoLog("IsReadyInformation : Information  : " + Information);
            }
            catch (Exception ex)
            {
                LoggerUtil.ErrorLog("Exception caught : {0}\n{1}", ex.Message, ex.StackTrace);
            }
            return returnValue;
        }

        /// <summary>
        /// WMI method that indicates if this TPM is ready for TBS. 
        /// </summary>
        /// <returns>Failure will good HRESULTs on the method itself; 
        /// otherwise, Failure to communicate with the TPM through the Tpm subsystem 
        /// will yield limited responses with the raw TPM response indicating the error.</returns>
        public bool IsTPMReady()
        {
            // Starts as true, so only an uninitialized handler or a false IsReady from WMI yields
            // false; if the WMI call throws, the catch only logs and true is returned.
            bool retVal = true;
            try
            {
                if (this.IsInitialized)
                {
                    ManagementBaseObject wmiObject = managementObject.InvokeMethod("IsReady", null, null);
                    LoggerUtil.InfoLog("IsTPMReady : Return Value : " + wmiObject["ReturnValue"]);
                    LoggerUtil.InfoLog("IsTPMReady : IsReady      : " + wmiObject["IsReady"]);

                    retVal = Convert.ToBoolean(wmiObject["IsReady"]);
                    // A non-zero ReturnValue is only logged, and the result still comes from the
                    // IsReady output.
                    if (Convert.ToUInt32(wmiObject["ReturnValue"]) != 0)
                    {
                        LoggerUtil.InfoLog("IsTPMReady : Error [" + wmiObject["ReturnValue"] + "] while obtaining ready status.");
                    }
                }
                else
                {
                    LoggerUtil.ErrorLog("isTPMReady : TPM is not available.");
                    retVal = false;
                }
            }
            catch (Exception ex)
            {
                LoggerUtil.ErrorLog("isTPMReady : Exception caught : {0}\n{1}", ex.Message, ex.StackTrace);
            }
            return retVal;
        }

        /// <summary>
        ///  This method checks whether TPM functions are ready to processed
        /// </summary>
        /// <returns></returns>
        public bool IsReadyForProcess()
        {
            bool retVal = true;
            try
            {
                // Both flags must hold to return false. A WMI error after a partial load that left
                // IsInitialized true still returns true, and so does a machine with no Win32_Tpm
                // instance, where IsInitialized is false but no WMI error occurred.
                if (IsWmiIssueOccurred && !IsInitialized)
                    retVal = false;
            }
            catch (Exception ex)
            {
                LoggerUtil.ErrorLog("IsReadyForProcess : Exception Caught : {0}\n{1}",ex.Message, ex.StackTrace);
            }
            LoggerUtil.InfoLog("IsReadyForProcess : retVal : {0}",retVal);
            return retVal;
        }

        /// <summary>
        /// Function that read TPM information
        /// </summary>
        public void LoadTpmDetails()
        {
            // TpmDetails is not cleared here, so a second call on the same handler adds keys
            // already present and fails at the first one.
            try
            {
                // Only the first instance whose properties all load is kept, because the break
                // stops the loop after it.
                foreach (ManagementObject getObj in managementObjectCollection)
                {
                    try
                    {
                        // Assigned before reading properties so that the IsTPMReady call below
                        // targets this same instance.
                        managementObject = getObj;
                        PropertyDataCollection properties = managementObject.Properties;
                        foreach (PropertyData property in properties)
                        {
                            LoggerUtil.DebugLog("{0}  ::  {1}  ::  {2}", property.Name, property.Value, property.Type);
                            LoggerUtil.DebugLog("-------------------------------------------------------------------");
                            // Dictionary.Add throws on a duplicate key; the inner catch sets
                            // IsWmiIssueOccurred and moves on to the next instance, keeping
                            // entries already added.
                            TpmDetails.Add(property.Name, property.Value);
                        }
                        // Stored under "is_ready" because ConvertToJson reads that key for its
                        // readiness field.
                        TpmDetails.Add("is_ready", IsTPMReady());
                        break;
                    }
                    catch (Exception ex)
                    {
                        this.IsWmiIssueOccurred = true;
                        LoggerUtil.ErrorLog("LoadTpmDetails : Inside Method - Exception caught : {0}\n{1}", ex.Message, ex.StackTrace);
                    }
                }
            }
            catch(Exception ex)
            {
                this.IsWmiIssueOccurred = true;
                LoggerUtil.ErrorLog("LoadTpmDetails : Exception caught : {0}\n{1}", ex.Message, ex.StackTrace);
            }
        }

        /// <summary>
        /// Print the details of TPM
        /// </summary>
        public void PrintTpmDetails()
        {
            try
            {
                if (this.IsInitialized)
                {
                    // Each entry is logged as "Key : Value"; string concatenation prints null
                    // values as empty text.
                    this.TpmDetails.ToList().ForEach(x => LoggerUtil.InfoLog("PrintTpmDetails : " + x.Key + " : " + x.Value));
                }
                else
                {
                    LoggerUtil.InfoLog("PrintTpmDetails : TPM is not available in the machine");
                }
            }
            catch (Exception ex)
            {
                LoggerUtil.ErrorLog("PrintTpmDetails : Exception Caught : {0}\n{1}", ex.Message, ex.StackTrace);
            }
        }
    }
}
