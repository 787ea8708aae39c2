/*
 * Holds one volume's recovery key details as public properties and renders them as one "Name :
 * value" line per property.
 */
using System;
using System.Reflection;

namespace BitlockerMgmt
{
    internal class RecoveryKeyInformation
    {
        public string device_id { get; set; }
        public string device_id_only { get; set; }
        public string drive_letter { get; set; }
        public string dip { get; set; }
        public string key_protector_id { get; set; }
        public int lock_status { get; set; }
        public string recovery_password { get; set; }

        /// <summary>
        /// Sets every string property except device_id_only to empty and sets lock_status to 0;
        /// device_id_only stays null.
        /// </summary>
        public RecoveryKeyInformation()
        {
            try
            {
                this.drive_letter = String.Empty;
                this.dip = String.Empty;
                this.device_id = String.Empty;
                this.key_protector_id = String.Empty;
                this.recovery_password = String.Empty;
                this.lock_status = 0;
            }
            catch (Exception e)
            {
                AgentUtil.LoggerUtil.ErrorLog("RecoveryKeyInformation : Exception Caught : {0}\n{1}", e.Message, e.StackTrace);
            }
        }
        public override string ToString()
        {
            string str = String.Empty;
            try
            {
                RecoveryKeyInformation obj = this;
                // Reflection lists every public property, recovery_password included, so a newly
                // added property shows up in the output without editing this method; a null value
                // adds nothing after the colon.
                PropertyInfo[] info = typeof(RecoveryKeyInformation).GetProperties();
                foreach(PropertyInfo p in info)
                {
                    str += p.Name;
                    str += " : ";
                    str += p.GetValue(obj, null);
                    str += "\n";
                }
                
            }
            catch (Exception e)
            {
                AgentUtil.LoggerUtil.ErrorLog("Exception : {0}\n{1}", e.Message, e.StackTrace);
                // On failure, returns the default Object text, which is the type's full name, in
                // place of any partial list.
                str = base.ToString();
            }
            return str;
        }
    }
}
