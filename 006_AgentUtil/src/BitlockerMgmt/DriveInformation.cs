/*
 * Holds the BitLocker-related state of one drive as plain properties, starting from defaults set
 * in the constructor. PrintDriveInformation writes each value to the log. ToString builds a "name
 * : value" listing through reflection, so any property added to the class appears there without
 * further changes. Enum-backed values are stored as ints, so both outputs show numeric codes
 * rather than enum names.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace BitlockerMgmt
{
    class DriveInformation
    {
        #region Variables
        public string autounlock_key_protector_id { get; set; }
        /// <summary>
        /// Set to an empty list by the constructor so PrintDriveInformation can join it. If it is
        /// set to null, PrintDriveInformation throws at the join, logs the error and skips every
        /// later field.
        /// </summary>
        public List<uint> available_key_protectors { get; set; }
        public int conversion_status { get; set; }
        public string device_id { get; set; }
        public string dip { get; set; }   // device instance path
        public string drive_format { get; set; }
        public string drive_letter { get; set; }
        /// <summary>
        /// Text form of the size, kept separately from drive_size_in_bytes. The constructor sets it
        /// to "Unknown" while the byte count starts at 0.
        /// </summary>
        public string drive_size { get; set; }
        public Int64 drive_size_in_bytes { get; set; }
        public int drive_type { get; set; }
        public int encryption_flags { get; set; }
        public int encryption_method { get; set; }
        public int encryption_percentage { get; set; }
        public bool is_autounlock_enabled { get; set; }
        public int lock_status { get; set; }
        public string persistent_volume_id { get; set; }
        public int protection_status { get; set; }
        public int version { get; set; }
        public int volume_type { get; set; }
        public int wiping_percentage { get; set; }
        public int wiping_status { get; set; }
        #endregion Variables

        #region Constructor
        /// <summary>
        /// Every enum-backed property is stored as the enum's int value. String properties start
        /// empty rather than null, except drive_format and drive_size, which start as "Unknown".
        /// Any failure is logged, and the properties not yet assigned keep their type defaults.
        /// </summary>
        public DriveInformation()
        {
            AgentUtil.LoggerUtil.DebugLog("@@@ Inside DriveInformation @@@");
            try
            {
                autounlock_key_protector_id = "{00000000-0000-0000-0000-000000000000}";
                available_key_protectors = new List<uint>();
                conversion_status = (int) BitlockerConversionStatus.FullyDecrypted;
                device_id = String.Empty;
                dip = String.Empty;
                drive_format = "Unknown";
                drive_letter = String.Empty;
                drive_size = "Unknown";
                drive_size_in_bytes = 0;
                drive_type = (int) System.IO.DriveType.Unknown;
                encryption_flags = (int) BitlockerPhysicalDriveEncryptionFlags.None;
                encryption_method = (int) EncryptionMethod.None;
                encryption_percentage = 0;
                is_autounlock_enabled = false;
                lock_status = (int) BitlockerLockStatus.Unlocked;
                persistent_volume_id = String.Empty;
                protection_status = (int) BitlockerProtectionStatus.ProtectionUnknown;
                version = (int) BitlockerVersion.None;
                volume_type = (int) BitlockerVolumeType.UnDefined;
                wiping_percentage = 0;
                wiping_status = (int) BitlockerWipingStatus.FullyWiped;
            }
            catch (Exception ex)
            {
                AgentUtil.LoggerUtil.ErrorLog("DriveInformation : Exception Caught : {0}\n{1}", ex.Message, ex.StackTrace);
            }
            AgentUtil.LoggerUtil.DebugLog("@@@ End of DriveInformation @@@");
        }
        #endregion Constructor

        #region Methods
        /// <summary>
        /// Logs every property in turn. Drive format, byte size and the two wiping values are
        /// logged at Debug level; all others are logged at Info level.
        /// </summary>
        public void PrintDriveInformation()
        {
            try
            {
                AgentUtil.LoggerUtil.InfoLog("PrintDriveInformation : Auto Unlock KPID            : {0}", autounlock_key_protector_id);
                // Joined with ", ", so protectors 3 and 8 print as "3, 8", and an empty list
                // prints nothing after the label.
                AgentUtil.LoggerUtil.InfoLog("PrintDriveInformation : Available Key Protectors    : {0}", String.Join(", ", available_key_protectors.Select(x => x.ToString()).ToArray()));
                AgentUtil.LoggerUtil.InfoLog("PrintDriveInformation : Conversion Status           : {0}", conversion_status);
                AgentUtil.LoggerUtil.InfoLog("PrintDriveInformation : Device ID                   : {0}", device_id);
                AgentUtil.LoggerUtil.InfoLog("PrintDriveInformation : Device Instance path        : {0}", dip);
                AgentUtil.LoggerUtil.DebugLog("PrintDriveInformation : Drive Format                : {0}", drive_format);
                AgentUtil.LoggerUtil.InfoLog("PrintDriveInformation : Drive Letter                : {0}", drive_letter);
                AgentUtil.LoggerUtil.InfoLog("PrintDriveInformation : Drive Size                  : {0}", drive_size);
                AgentUtil.LoggerUtil.DebugLog("PrintDriveInformation : Drive Size in bytes         : {0}", drive_size_in_bytes);
                AgentUtil.LoggerUtil.InfoLog("PrintDriveInformation : Drive Type                  : {0}", drive_type);
                AgentUtil.LoggerUtil.InfoLog("PrintDriveInformation : Encryption Flags            : {0}", encryption_flags);
                AgentUtil.LoggerUtil.InfoLog("PrintDriveInformation : Encryption Method           : {0}", encryption_method);
                AgentUtil.LoggerUtil.InfoLog("PrintDriveInformation : Encryption Percentage       : {0}", encryption_percentage);
                AgentUtil.LoggerUtil.InfoLog("PrintDriveInformation : Is Auto Unlock Enabled      : {0}", is_autounlock_enabled);
                AgentUtil.LoggerUtil.InfoLog("PrintDriveInformation : Lock Status                 : {0}", lock_status);
                AgentUtil.LoggerUtil.InfoLog("PrintDriveInformation : Persistent Volume ID        : {0}", persistent_volume_id);
                AgentUtil.LoggerUtil.InfoLog("PrintDriveInformation : Protection Status           : {0}", protection_status);
                AgentUtil.LoggerUtil.InfoLog("PrintDriveInformation : Version                     : {0}", version);
                AgentUtil.LoggerUtil.InfoLog("PrintDriveInformation : Volume Type                 : {0}", volume_type);
                AgentUtil.LoggerUtil.DebugLog("PrintDriveInformation : Wiping Percentage           : {0}", wiping_percentage);
                AgentUtil.LoggerUtil.DebugLog("PrintDriveInformation : Wiping Status               : {0}", wiping_status);
            }
            catch (Exception ex)
            {
                AgentUtil.LoggerUtil.ErrorLog("PrintDriveInformation : Exception Caught : {0}\n{1}", ex.Message, ex.StackTrace);
            }
        }

        /// <summary>
        /// Lists each public property as "name : value" on its own line. The order is whatever
        /// Type.GetProperties returns, which .NET does not guarantee. A null value prints as empty,
        /// and available_key_protectors prints the List type name rather than its items. On an
        /// exception the default object string is returned instead.
        /// </summary>
        public override string ToString()
        {
            String result = String.Empty;
            AgentUtil.LoggerUtil.DebugLog("@@@ Inside DriveInformation.ToString @@@");
            try
            {
                DriveInformation driveInfo = this;
                var properties = typeof(DriveInformation).GetProperties();
                foreach (var property in properties)
                {
                    result += property.Name;
                    result += " : ";
                    result += property.GetValue(driveInfo, null);
                    result += "\n";
                }
            }
            catch(Exception ex)
            {
                AgentUtil.LoggerUtil.ErrorLog("DriveInformation.ToString : Exception caught while converting object to string : {0}\n{1}", ex.Message, ex.StackTrace);
                result = base.ToString();
            }
            AgentUtil.LoggerUtil.DebugLog("@@@ End of DriveInformation.ToString @@@");
            return result;
        }
        #endregion Methods
    }
}
