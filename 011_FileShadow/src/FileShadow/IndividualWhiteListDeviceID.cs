/*
 * Describes one whitelisted device by vendor, product and serial number or by device instance ID,
 * and decides whether two such descriptions name the same device. Compare prefers the vendor,
 * product and serial triple and falls back to the instance ID only when that triple is incomplete
 * on either side. Policy calls it through Any and First to decide whether a whitelist entry adds a
 * new trusted device or merges into an existing one.
 */
using System;
using AgentUtil;
using Newtonsoft.Json;

namespace FileShadow
{
    public class IndividualWhiteListDeviceID
    {
        /// <summary>
        /// DeviceInstanceID
        /// </summary>
        [JsonProperty("DIP")]
        public string DeviceInstanceID = string.Empty;
        /// <summary>
        /// Encrypt device criteria
        /// </summary>
        [JsonProperty("ENCRYPT_OPTION")]
        public int EncryptDeviceCriteria;
        /// <summary>
        /// Parent Device's instance path.
        /// </summary>
        [JsonProperty("PARENTID")]
        public string ParentDeviceInstancePath = string.Empty;
        /// <summary>
        /// Product ID
        /// </summary>
        [JsonProperty("PRODID")]
        public string ProductId = string.Empty;
        /// <summary>
        /// Serial Number
        /// </summary>
        [JsonProperty("SERIALNO")]
        public string SerialNumber = string.Empty;
        /// <summary>
        /// Vendor ID
        /// </summary>
        [JsonProperty("VENDORID")]
        public string VendorId = string.Empty;

        /// <summary>
        /// Compare 2 Device IDs.
        /// </summary>
        /// <param name="tD1">Device 1</param>
        /// <param name="tD2">Device 2</param>
        /// <returns>TRUE if its a match else FALSE</returns>
        public static bool Compare(IndividualWhiteListDeviceID tD1, IndividualWhiteListDeviceID tD2)
        {
            // Starts false, so any path that does not prove a match returns no match, including
            // the exception path.
            bool match = false;
            LoggerUtil.DebugLog("@@@ Inside IndividualWhiteListDeviceID.Compare @@@");
            try
            {
                bool isV1NullorEmpty = string.IsNullOrEmpty(tD1.VendorId);
                bool isP1NullorEmpty = string.IsNullOrEmpty(tD1.ProductId);
                bool isS1NullorEmpty = string.IsNullOrEmpty(tD1.SerialNumber);
                bool isD1NullorEmpty = string.IsNullOrEmpty(tD1.DeviceInstanceID);
                bool isV2NullorEmpty = string.IsNullOrEmpty(tD2.VendorId);
                bool isP2NullorEmpty = string.IsNullOrEmpty(tD2.ProductId);
                bool isS2NullorEmpty = string.IsNullOrEmpty(tD2.SerialNumber);
                bool isD2NullorEmpty = string.IsNullOrEmpty(tD2.DeviceInstanceID);
                // The triple decides only when all six values are present. For example, tD1 with
                // V1/P1/S1 and tD2 with V1/P1/S2 fail here and return false even if their instance
                // IDs are equal, because the else-if branch is never reached.
                if (!isV1NullorEmpty && !isP1NullorEmpty && !isS1NullorEmpty && !isV2NullorEmpty
                    && !isP2NullorEmpty && !isS2NullorEmpty)
                {
                    // Comparisons ignore case, so "abc" and "ABC" count as the same identifier.
                    bool vEquals = string.Compare(tD1.VendorId, tD2.VendorId, true) == 0;
                    bool pEquals = string.Compare(tD1.ProductId, tD2.ProductId, true) == 0;
                    bool sEquals = string.Compare(tD1.SerialNumber, tD2.SerialNumber, true) == 0;
                    if (vEquals && pEquals && sEquals)
                    {
                        match = true;
                    }
                }
                else if (!isD1NullorEmpty && !isD2NullorEmpty)
                {
                    // Fallback for when either side lacks a vendor, product or serial value. A tD1
                    // holding only an instance ID matches a tD2 with a full triple if both
                    // instance IDs are equal ignoring case. If either instance ID is also empty,
                    // the result stays false.
                    bool dEquals = string.Compare(tD1.DeviceInstanceID, tD2.DeviceInstanceID, true) == 0;
                    if (dEquals)
                    {
                        match = true;
                    }
                }
            }
            catch (Exception ex)
            {
                // A null argument throws on the first field read and lands here, so Compare
                // returns false instead of passing the error on.
                LoggerUtil.ErrorLog("IndividualWhiteListDeviceID.Compare : Exception caught : {0}\n{1}", ex.Message, ex.StackTrace);
            }
            LoggerUtil.DebugLog("@@@ End of IndividualWhiteListDeviceID.Compare @@@");
            return match;
        }
    }
}
