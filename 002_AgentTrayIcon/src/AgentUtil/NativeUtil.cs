/*
 * Holds the tray agent's user-visible strings as static fields that other code, such as the
 * details window, reads directly. Initialize loads the localization files and fills each field
 * from its key, unescaping the stored text. Initialize_For_Local_Testing instead fills the fields
 * with the raw key names, so the UI can be exercised without those files. Until one of them runs,
 * every field is an empty string. Nothing locks the fields, so the initializer should finish
 * before any window or balloon reads them.
 */
using System;
using System.Windows.Controls;
using System.Diagnostics;
using System.Text.RegularExpressions;

namespace AgentUtil
{
    /// <summary>
    /// The class is static and, with no modifier, internal to its assembly. There is one shared set
    /// of strings per process, and a second call to either initializer overwrites the values from
    /// the first.
    /// </summary>
    static class NativeUtil
    {
        /// <summary>
        /// Every field starts as an empty string. A label shows that empty value if initialization
        /// never runs or fails before reaching that field.
        /// </summary>
        public static string I18N_success = string.Empty;
        public static string I18N_failure = string.Empty;

        public static string I18N_process_config = string.Empty;
        public static string I18N_temp_access = string.Empty;
        public static string I18N_agent_details = string.Empty;
        public static string I18N_view_logs = string.Empty;
        public static string I18N_archive_logs = string.Empty;
        public static string I18N_agent_info = string.Empty;

        // Balloon Message
        public static string I18N_bm_process_config = string.Empty;
        /// <summary>
        /// Each _exp field is loaded from the same key as its neighbour plus an .explanation
        /// suffix, pairing a short balloon text with a longer one.
        /// </summary>
        public static string I18N_bm_process_config_exp = string.Empty;
        public static string I18N_bm_archive_logs = string.Empty;
        public static string I18N_bm_archive_logs_exp = string.Empty;
        public static string I18N_bm_archive_logs_end = string.Empty;
        public static string I18N_bm_archive_logs_end_exp = string.Empty;

        public static string I18N_agent_version = string.Empty;
        public static string I18N_server_name = string.Empty;
        public static string I18N_server_port = string.Empty;
        public static string I18N_server_ip_addr = string.Empty;
        public static string I18N_server_sec_ip_addr = string.Empty;
        public static string I18N_install_date = string.Empty;
        public static string I18N_not_reachable = string.Empty;
        public static string I18N_reachable = string.Empty;
        public static string I18N_status = string.Empty;

        public static string I18N_temporary_access_title = string.Empty;
        public static string I18N_temporary_access_apply = string.Empty;
        public static string I18N_temporary_access_apply_by_ondemand = string.Empty;
        public static string I18N_temporary_access_computer_mismatch = string.Empty;
        public static string I18N_temporary_access_already_applied = string.Empty;
        public static string I18N_temporary_access_expired = string.Empty;
        public static string I18N_temporary_access_revoked = string.Empty;
        
        public static string I18N_device_notifi_alert_msg = string.Empty;

        /// <summary>
        /// Loads the localization files first, then looks up one key per field and stores the
        /// unescaped value. The assignments run in order, so an exception part way through leaves
        /// later fields with their earlier values, usually empty.
        /// </summary>
        public static void Initialize()
        {
            try
            {
                // This runs ahead of every lookup in this block; if it throws, no field is changed
                // by this call.
                I18Handler.LoadI18Files();
                I18N_success = Regex.Unescape(I18Handler.GetI18NValue("smp.agent.common.success"));
                I18N_failure = Regex.Unescape(I18Handler.GetI18NValue("smp.agent.common.failure"));
                I18N_process_config = Regex.Unescape(I18Handler.GetI18NValue("smp.agent.tray.menu.apply_policies"));
                I18N_temp_access = Regex.Unescape(I18Handler.GetI18NValue("smp.agent.tray.menu.temp_access"));
                I18N_agent_details = Regex.Unescape(I18Handler.GetI18NValue("smp.agent.tray.menu.agent_details"));
                I18N_view_logs = Regex.Unescape(I18Handler.GetI18NValue("smp.agent.tray.menu.view_logs"));
                I18N_archive_logs = Regex.Unescape(I18Handler.GetI18NValue("smp.agent.tray.menu.archive_logs"));
                I18N_agent_info = Regex.Unescape(I18Handler.GetI18NValue("smp.agent.tray.menu.agent_info"));

                I18N_bm_process_config = Regex.Unescape(I18Handler.GetI18NValue("smp.agent.tray.balloon.process_config"));
                I18N_bm_process_config_exp = Regex.Unescape(I18Handler.GetI18NValue("smp.agent.tray.balloon.process_config.explanation"));
                I18N_bm_archive_logs = Regex.Unescape(I18Handler.GetI18NValue("smp.agent.tray.balloon.archive_logs"));
                I18N_bm_archive_logs_exp = Regex.Unescape(I18Handler.GetI18NValue("smp.agent.tray.balloon.archive_logs.explanation"));
                I18N_bm_archive_logs_end = Regex.Unescape(I18Handler.GetI18NValue("smp.agent.tray.balloon.archive_logs_ended"));
                I18N_bm_archive_logs_end_exp = Regex.Unescape(I18Handler.GetI18NValue("smp.agent.tray.balloon.archive_logs_ended.explanation"));

                // These labels feed the details window, whose status line uses I18N_reachable or
                // I18N_not_reachable depending on the registry sync flag.
                I18N_agent_version = Regex.Unescape(I18Handler.GetI18NValue("smp.agent.common.agent_version"));
                I18N_server_name = Regex.Unescape(I18Handler.GetI18NValue("smp.agent.common.server_name"));
                I18N_server_port = Regex.Unescape(I18Handler.GetI18NValue("smp.agent.common.server_port"));
                // Keys do not follow the field names exactly: I18N_server_ip_addr reads a key
                // ending in ip_addr and I18N_server_sec_ip_addr one ending in sec_ser_ip. Keep
                // each key beside its field when renaming.
                I18N_server_ip_addr = Regex.Unescape(I18Handler.GetI18NValue("smp.agent.common.ip_addr"));
                I18N_server_sec_ip_addr = Regex.Unescape(I18Handler.GetI18NValue("smp.agent.common.sec_ser_ip"));
                I18N_install_date = Regex.Unescape(I18Handler.GetI18NValue("smp.agent.common.install_date"));
                I18N_not_reachable = Regex.Unescape(I18Handler.GetI18NValue("smp.agent.common.not_reachable"));
                I18N_reachable = Regex.Unescape(I18Handler.GetI18NValue("smp.agent.common.reachable"));
                I18N_status = Regex.Unescape(I18Handler.GetI18NValue("smp.agent.status"));

                I18N_device_notifi_alert_msg = Regex.Unescape(I18Handler.GetI18NValue("smp.agent.device.alert_notifi_msg"));
                I18N_temporary_access_title = Regex.Unescape(I18Handler.GetI18NValue("smp.device.temporaryaccess.title"));
                I18N_temporary_access_apply = Regex.Unescape(I18Handler.GetI18NValue("smp.agent.tray.balloon.temp_access_apply.explanation"));
                I18N_temporary_access_apply_by_ondemand = Regex.Unescape(I18Handler.GetI18NValue("smp.agent.tray.balloon.temp_access_apply_by_ondemand.explanation"));
                I18N_temporary_access_computer_mismatch = Regex.Unescape(I18Handler.GetI18NValue("smp.agent.tray.balloon.temp_access_computer_mismatch.explanation"));
                I18N_temporary_access_already_applied = Regex.Unescape(I18Handler.GetI18NValue("smp.agent.tray.balloon.temp_access_applied_already.explanation"));
                I18N_temporary_access_expired = Regex.Unescape(I18Handler.GetI18NValue("smp.agent.tray.balloon.temp_access_expired.explanation"));
                I18N_temporary_access_revoked = Regex.Unescape(I18Handler.GetI18NValue("smp.agent.tray.balloon.temp_access_revoked.explanation"));
            }
            catch (Exception exc)
            {
                // Failures are only logged, with message and stack trace. The method returns
                // normally, so callers cannot tell that some strings are still empty.
                LoggerUtil.ErrorLog("Exception caught while getting I18N Key : {0}\n{1}",exc.Message,exc.StackTrace);
            }
        }

        /// <summary>
        /// Assigns fields their own lookup keys as literals, without loading files or unescaping,
        /// so labels display their keys; for example, the status label reads smp.agent.status.
        /// </summary>
        public static void Initialize_For_Local_Testing()
        {
            try
            {
                I18N_success = "smp.agent.common.success";
                I18N_failure = "smp.agent.common.failure";

                I18N_process_config = "smp.agent.tray.menu.apply_policies";
                I18N_temp_access = "smp.agent.tray.menu.temp_access";
                I18N_agent_details = "smp.agent.tray.menu.agent_details";
                I18N_view_logs = "smp.agent.tray.menu.view_logs";
                I18N_archive_logs = "smp.agent.tray.menu.archive_logs";
                I18N_agent_info = "smp.agent.tray.menu.agent_info";
                
                    // Each literal matches the key Initialize looks up for the same field, so the
                    // two lists need to change together.
                    I18N_bm_process_config = "smp.agent.tray.balloon.process_config";
                    I18N_bm_process_config_exp = "smp.agent.tray.balloon.process_config.explanation";
                    I18N_bm_archive_logs = "smp.agent.tray.balloon.archive_logs";
                    I18N_bm_archive_logs_exp = "smp.agent.tray.balloon.archive_logs.explanation";
                    I18N_bm_archive_logs_end = "smp.agent.tray.balloon.archive_logs_ended";
                    I18N_bm_archive_logs_end_exp = "smp.agent.tray.balloon.archive_logs_ended.explanation";

                I18N_agent_version = "smp.agent.common.agent_version";
                I18N_server_name = "smp.agent.common.server_name";
                I18N_server_port = "smp.agent.common.server_port";
                I18N_server_ip_addr = "smp.agent.common.ip_addr";
                I18N_server_sec_ip_addr = "smp.agent.common.sec_ser_ip";
                I18N_install_date = "smp.agent.common.install_date";
                I18N_not_reachable = "smp.agent.common.not_reachable";
                I18N_reachable = "smp.agent.common.reachable";
                I18N_status = "smp.agent.status";

                I18N_device_notifi_alert_msg = "smp.agent.device.alert_notifi_msg";
                I18N_temporary_access_title = "smp.device.temporaryaccess.title";
                I18N_temporary_access_apply = "smp.agent.tray.balloon.temp_access_apply.explanation";
                I18N_temporary_access_apply_by_ondemand = "smp.agent.tray.balloon.temp_access_apply_by_ondemand.explanation";
                I18N_temporary_access_computer_mismatch = "smp.agent.tray.balloon.temp_access_computer_mismatch.explanation";
                I18N_temporary_access_already_applied = "smp.agent.tray.balloon.temp_access_applied_already.explanation";
            }
            catch (Exception exc)
            {
                // Uses the same log format as Initialize, so errors from both initializers read
                // alike in the log.
                LoggerUtil.ErrorLog("Exception caught while getting I18N Key : {0}\n{1}", exc.Message, exc.StackTrace);
            }
        }

    }
}
