using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Management;
using System.Net.Sockets;
using System.Threading;
using Microsoft.Win32;

namespace agent_troubleshooting_tool
{
    /// <summary>
    /// The work of the scan steps that both scan views run and that no page holds in a form they
    /// can call (the agent and crash steps run their pages' own work). Each returns "Success" or
    /// "Failure", or null when it was cancelled, and fills the shared result tables.
    /// </summary>
    static class ScanSteps
    {
        private const string AgentKey = @"ZenvaTix\DesktopCentral\DCAgent";

        /// <summary>
        /// The agent service answers one waiting tool at a time (its answer pipe has one
        /// instance), so the checks that wait for it take turns.
        /// </summary>
        public static readonly object ServiceAnswerLock = new object();

        /// <summary>
        /// The two-worker steps: runs the inner worker and waits for the outcome that its
        /// completion handler leaves (takeResult returns it once); null when cancelled first.
        /// </summary>
        public static string RunAndWait(BackgroundWorker outer, BackgroundWorker inner, Func<string> takeResult)
        {
            inner.WorkerSupportsCancellation = true;
            inner.RunWorkerAsync();
            while (!outer.CancellationPending)
            {
                Thread.Sleep(500);
                string result = takeResult();
                if (result != null)
                {
                    return result;
                }
            }
            inner.CancelAsync();
            return null;
        }

        /// <summary>
        /// Tree icon of a step's result: Success 1, Failure -1, Warning 3, Disabled 0.
        /// </summary>
        public static void SetTreeViewIcon(string step, string result)
        {
            string key = step == "agent" ? "sys_info" : step == "os" ? "img_info" : step == "ns" ? "ns_client" : step;
            int icon;
            switch (result)
            {
                case "Success": icon = 1; break;
                case "Failure":
                case "Failed": icon = -1; break;
                case "Warning": icon = 3; break;
                default: icon = 0; break;
            }
            global_data.treeview_icons[key] = icon;
        }

        /// <summary>
        /// Whether the server the agent reports to takes a TCP connection on its port (the
        /// commit names no port of the notification server itself).
        /// </summary>
        public static string Tcp(BackgroundWorker worker)
        {
            if (worker.CancellationPending)
            {
                return null;
            }
            Hashtable serverInfo = new Registry_Oper().Enumerate_Key(AgentKey + @"\ServerInfo");
            string host = Convert.ToString(serverInfo["DCServerName"] ?? serverInfo["DCServerIPAddress"]);
            bool isHttp = Convert.ToString(serverInfo["DCServerProtocol"]) == "http";
            int port;
            int.TryParse(Convert.ToString(serverInfo[isHttp ? "DCServerPort" : "DCServerSecurePort"]), out port);
            global_data.ns_nametext = global_data.gd_ns_name + Environment.NewLine + "IP: " + host + Environment.NewLine;
            try
            {
                using (TcpClient client = new TcpClient())
                {
                    if (!client.ConnectAsync(host, port).Wait(5000))
                    {
                        throw new TimeoutException("No answer from " + host + ":" + port + " within 5 seconds.");
                    }
                }
                global_data.tcp_nsclient.SyncAdd("Server Name", host, port, "Successful", string.Empty);
                return "Success";
            }
            catch (Exception ex)
            {
                string reason = ex.InnerException != null ? ex.InnerException.Message : ex.Message;
                global_data.tcp_nsclient.SyncAdd("Server Name", host, port, "Failed", reason);
                global_data.errors["ns"] = reason;
                return "Failure";
            }
        }

        /// <summary>
        /// The operating system's identity, as WMI reports it and as the registry holds it.
        /// </summary>
        public static string Image(BackgroundWorker worker)
        {
            if (worker.CancellationPending)
            {
                return null;
            }
            try
            {
                using (RegistryKey windows = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion"))
                using (RegistryKey cryptography = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Cryptography"))
                {
                    foreach (string name in new[] { "ProductName", "CurrentBuild", "InstallDate", "ProductId" })
                    {
                        global_data.reg_image_info.SyncAdd(name, Convert.ToString(windows?.GetValue(name)));
                    }
                    global_data.reg_image_info.SyncAdd("MachineGuid", Convert.ToString(cryptography?.GetValue("MachineGuid")));
                }
                foreach (ManagementObject os in new ManagementObjectSearcher("SELECT Caption, LastBootUpTime, InstallDate, SerialNumber FROM Win32_OperatingSystem").Get())
                {
                    global_data.image_info.SyncAdd("Name", Convert.ToString(os["Caption"]));
                    global_data.image_info.SyncAdd("LastBootUpTime", ManagementDateTimeConverter.ToDateTime(Convert.ToString(os["LastBootUpTime"])).ToString());
                    global_data.image_info.SyncAdd("InstallDate", ManagementDateTimeConverter.ToDateTime(Convert.ToString(os["InstallDate"])).ToString());
                    global_data.image_info.SyncAdd("ID", Convert.ToString(os["SerialNumber"]));
                }
                foreach (ManagementObject product in new ManagementObjectSearcher("SELECT UUID FROM Win32_ComputerSystemProduct").Get())
                {
                    global_data.image_info.SyncAdd("UUID", Convert.ToString(product["UUID"]));
                }
                global_data.image_info.SyncAdd("WMI Connectivity", "Success");
                return "Success";
            }
            catch (Exception ex)
            {
                global_data.image_info.SyncAdd("WMI Connectivity", ex.Message);
                global_data.errors["os"] = ex.Message;
                return "Failure";
            }
        }

        /// <summary>
        /// Whether the remote-desktop servers answer, as the agent service finds it (control code
        /// 216, answer on its pipe).
        /// </summary>
        public static string Rds(BackgroundWorker worker)
        {
            if (worker.CancellationPending)
            {
                return null;
            }
            global_data.rds_dataTable.Clear();
            global_data.rds_nametext = global_data.gd_rds_name + Environment.NewLine;
            string answer = null;
            if (global_data.isServiceRunning())
            {
                lock (ServiceAnswerLock)
                {
                    global_data.SendControlCodeToService(216);
                    answer = global_data.getResponseFromATTUtil("-rds");
                }
            }
            Dictionary<string, object> json = answer == null ? null : global_data.Parse(answer) as Dictionary<string, object>;
            if (json == null || json.ContainsKey("Error"))
            {
                Dictionary<string, object> error = json == null ? null : json["Error"] as Dictionary<string, object>;
                global_data.errors["rds"] = error != null && error.ContainsKey("ErrorString") ? error["ErrorString"] as string
                    : answer == null ? "No response received from the agent service." : "Unknown error from the agent service.";
                return "Failure";
            }
            bool failed = false;
            foreach (string section in new[] { "App Server", "Gateway Server" })
            {
                Dictionary<string, object> server = json.ContainsKey(section) ? json[section] as Dictionary<string, object> : null;
                if (server == null || !server.ContainsKey("Name"))
                {
                    continue;
                }
                string name = server["Name"] as string;
                string reason = server.ContainsKey("ErrorString") ? server["ErrorString"] as string : string.Empty;
                if (section == "App Server")
                {
                    global_data.rds_nametext += "IP: " + name;
                }
                if (server.ContainsKey("ErrorCode") && Convert.ToInt32(server["ErrorCode"]) != 0)
                {
                    global_data.rds_dataTable.SyncAdd(section, name, "443", "https", "Successful", reason);
                }
                else
                {
                    failed = true;
                    global_data.errors["rds"] = reason;
                    global_data.rds_dataTable.SyncAdd(section, name, "443", "https", "Failed", reason, global_data.GetRDSCommunicationKbLinks());
                }
            }
            return failed ? "Failure" : "Success";
        }
    }
}
