/*
 * Runs two steps of the scan, the Active Directory check and the service check, each as a pair of
 * BackgroundWorkers plus completion handlers that report the outcome in the window. For the
 * service check, serviceWorker_DoWork starts servicebw and polls the shared Result string until
 * the inner worker's completion handler fills it in. The outer completion handler then writes the
 * outcome to the result view and tree icon and calls scan_nextComponent, but only while
 * global_data.is_stopped is "no". The AD work in adbw_DoWork either replays values from a loaded
 * snapshot (global_data.swcomplist) or inspects the current Windows identity and pre-resolved
 * domain controller names. Rows go into global_data.ad_data, and failures go into
 * global_data.errors["ad"].
 */
using Process_util;
using System;
using System.Threading;

using System.ComponentModel;
using System.Management;
using System.ServiceProcess;
using System.DirectoryServices.AccountManagement;
using System.DirectoryServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Security.Principal;
using System.Web;
using System.Text.RegularExpressions;
using System.Windows.Threading;

namespace agent_troubleshooting_tool
{
    /// <summary>
    /// Interaction logic for scanning.xaml
    /// </summary>
    public partial class scanning : Window
    {
        /// <summary>
        /// Maps the AD result string onto the UI and global availability flag, then advances the
        /// scan to the next component.
        /// </summary>
        private void adWorker_RunCompleted(object Sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Cancelled)
            {
                // Cancelling the outer worker is passed on to the inner adbw worker, which checks
                // CancellationPending before adding some report rows.
                adbw.CancelAsync();
            }
            else if (e.Result.ToString() == "Success")
            {
                // When the user has stopped the scan, nothing is shown and scan_nextComponent is
                // not called, so the scan sequence ends here.
                if (global_data.is_stopped == "no")
                {
                    global_data.ad_isavailable = "yes";
                    update_result_inUI("ad", "Success");
                    update_treeViewIconValue("ad", "Success");
                    scan_nextComponent();
                }
            }
            else if (e.Result.ToString() == "Failure")
            {
                if (global_data.is_stopped == "no")
				{
                    // A failed AD check still marks AD as available ("yes"); only a "Disabled"
                    // result, meaning a local account, sets "no".
                    global_data.ad_isavailable = "yes";
                    update_result_inUI("ad", "Failure");
                    update_treeViewIconValue("ad", "Failure");
                    scan_nextComponent();
                }
            }
            else if (e.Result.ToString() == "Disabled")
            {
                if (global_data.is_stopped == "no")
                {
                    global_data.ad_isavailable = "no";
                    update_result_inUI("ad", "Disabled");
                    update_treeViewIconValue("ad", "Disabled");
                    scan_nextComponent();
                }
            }
        }

        /// <summary>
        /// Produces "Success", "Failure", "Disabled" or "Not Processed" in e.Result and appends
        /// rows to global_data.ad_data, using either snapshot data or the live environment.
        /// </summary>
        private void adbw_DoWork(object Sender, DoWorkEventArgs e)
        {
            if (global_data.isSystemProcess)
            {
                // Switches the thread to the user's identity when the tool runs as a system
                // process, so WindowsIdentity.GetCurrent reports the signed-in user; the matching
                // revert is at the end of the method.
                ProcessExtensions.ImpersonateUserInSystemProc();
            }

            try
            {

                // Snapshot path: values come from the loaded snapshot, or AD querying is skipped,
                // instead of being read from the running machine.
                if (global_data.IsLoadFromJson || global_data.Skip_AD_query)
                {
                    if (global_data.ad_connectivity)
                    {
                        string Current_User = global_data.json_current_user;
                        string Machine = global_data.json_machine;
                        try
                        {
                            // Indexing the snapshot throws if the section or key is absent, and
                            // the catch then records "Unable to fetch". Each ad_data row holds
                            // label, entity ("User"/"Machine"), kind ("OU"/"Group"/"DC"), name and
                            // value.
                            global_data.json_current_user_OU = global_data.swcomplist["Active_Directory_Connectivity"]["Current_user_OU"];
                            if (!adbw.CancellationPending)
                            {
                                global_data.ad_data.SyncAdd(new object[] { "Current User-" + Current_User + "OU", "User", "OU", Current_User, global_data.json_current_user_OU });
                            }
                        }
                        catch
                        {
                            // The fallback row is added without checking CancellationPending,
                            // unlike the success branch above it.
                            global_data.ad_data.SyncAdd(new object[] { "Current User-" + Current_User + "OU", "User", "OU", Current_User, "Unable to fetch" });
                        }
                        try
                        {
                            // code for printing Groups to which user belongs
                            global_data.json_current_user_Grp = global_data.swcomplist["Active_Directory_Connectivity"]["Current_user_Groups"];
                            if (!adbw.CancellationPending)
                            {
                                global_data.ad_data.SyncAdd(new object[] { "Current User-" + Current_User + " Groups", "User", "Group", Current_User, global_data.json_current_user_Grp });
                            }
                        }
                        catch
                        {
                            global_data.ad_data.SyncAdd(new object[] { "Current User-" + Current_User + " Groups", "User", "Group", Current_User, "Unable to fetch" });
                        }
                        try
                        {
                            global_data.json_machine_OU = global_data.swcomplist["Active_Directory_Connectivity"]["Machine_OU"];
                            if (!adbw.CancellationPending)
                            {
                                global_data.ad_data.SyncAdd(new object[] { "Machine-" + Machine + " OU", "Machine", "OU", Machine, global_data.json_machine_OU });
                            }
                        }
                        catch
                        {
                            global_data.ad_data.SyncAdd(new object[] { "Machine-" + Machine + " OU", "Machine", "OU", Machine, "Unable to fetch" });
                        }
                        try
                        {
                            // code for printing Groups to which System belongs
                            global_data.json_machine_Grp = global_data.swcomplist["Active_Directory_Connectivity"]["Machine_Groups"];
                            if (!adbw.CancellationPending)
                            {
                                global_data.ad_data.SyncAdd(new object[] { "Machine-" + Machine + " Groups", "Machine", "Group", Machine, global_data.json_machine_Grp });
                            }
                        }
                        catch
                        {
                            global_data.ad_data.SyncAdd(new object[] { "Machine-" + Machine + " Groups", "Machine", "Group", Machine, "Unable to fetch" });
                        }

                        // In the snapshot path, this compares the snapshot's machine name with the
                        // domain part of its user name, ignoring case. When they are equal the user
                        // is signed in to a local account, so the domain check is reported as disabled.
                        string snapshot_domain = (Current_User != null && Current_User.Contains("\\")) ? Current_User.Substring(0, Current_User.IndexOf('\\')) : Environment.UserDomainName;
                        if (!string.Equals(Machine ?? Environment.MachineName, snapshot_domain, StringComparison.OrdinalIgnoreCase))
                        {
                            e.Result = "Success";
                        }
                        else
                        {
                            e.Result = "Disabled";
                        }
                    }
                    else
                    {
                        // With Skip_AD_query the check is reported as "Not Processed" rather than
                        // failed, and connectivity is cleared for later steps.
                        if (global_data.Skip_AD_query == true)
                        {
                            e.Result = "Not Processed";
                            global_data.ad_connectivity = false;
                        }
                        else
                        {
                            e.Result = "Failure";
                            // The failure reason is replayed from the snapshot and stored both for
                            // the report row and in the shared errors map.
                            string ad_failed_reason = global_data.swcomplist["Active_Directory_Connectivity"]["Reason"];
                            global_data.ad_failed_reason = ad_failed_reason;
                            global_data.ad_data.SyncAdd(new object[] { global_data.cad_adconnection, "", "", "", ad_failed_reason });
                            global_data.errors["ad"] = ad_failed_reason;
                        }
                    }

                }
                else
                {
                    // Live path: a machine name equal to the user's domain name means a local
                    // account, which goes to the "Disabled" branch. For example, machine "WS01"
                    // with domain "WS01" is local, while domain "CORP" proceeds.
                    if (!string.Equals(Environment.MachineName, Environment.UserDomainName, StringComparison.OrdinalIgnoreCase))
                    {
                        // Get current user and machine information
                        string current_user = WindowsIdentity.GetCurrent().Name;
                        string machine = Environment.MachineName;
                        // The live values are stored in the same json_* fields the snapshot path
                        // reads, so later code sees one set of fields whichever path ran.
                        global_data.json_current_user = current_user;
                        global_data.json_machine = machine;

                        bool ad_reachable = false;

                        string user_domain_controller = global_data.userDomainController;

                        string computer_domain_controller = global_data.computerDomainController;

                        // Reachability is judged only from domain controller names already placed
                        // in global_data; no network call is made here. One non-empty name is
                        // enough to count as reachable.
                        if (!string.IsNullOrEmpty(user_domain_controller) || !string.IsNullOrEmpty(computer_domain_controller))
                        {
                            // AD is reachable
                            ad_reachable = true;
                            Logger.USERMSG("adbw_DoWork : AD reachability check passed. UserDC: {0}, ComputerDC: {1}",
                                      user_domain_controller, computer_domain_controller);

                            // Add AD data to report
                            if (!adbw.CancellationPending)
                            {
                                // Both rows are written even if only one controller name is known;
                                // the missing one is shown as "N/A".
                                global_data.ad_data.SyncAdd(new object[] {
                                    "Current User", "User", "DC", current_user,
                                    !string.IsNullOrEmpty(user_domain_controller) ? user_domain_controller : "N/A" });
                                global_data.ad_data.SyncAdd(new object[] {
                                    "Machine", "Machine", "DC", machine,
                                    !string.IsNullOrEmpty(computer_domain_controller) ? computer_domain_controller : "N/A" });
                            }
                        }
                        else
                        {
                            Logger.USERMSG("adbw_DoWork : AD reachability check failed. Unable to retrieve domain controller names.");
                        }
							
                        if (ad_reachable)
                        {
                            e.Result = "Success";
                            global_data.ad_connectivity = true;
                        }
                        else
                        {
                            e.Result = "Failure";
                            global_data.ad_connectivity = false;
                            string msg = "Unable to reach domain controller";
                            // Failure rows put the connection label in the first column, leave
                            // entity, kind and name empty, and carry cad_failreason plus the
                            // message as the value.
                            global_data.ad_data.SyncAdd(new object[] { global_data.cad_adconnection, "", "", "", global_data.cad_failreason + " " + msg });
                            global_data.errors["ad"] = msg;
                            global_data.ad_failed_reason = global_data.cad_failreason + " " + msg;
                        }
                    }
                    else
                    {
                        // A local account reports "Disabled" yet leaves ad_connectivity true.
                        e.Result = "Disabled";
                        global_data.ad_connectivity = true;
                    }
                }
            }
            catch (Exception err)
            {
                // Any exception in either path becomes "Failure", with the exception message
                // recorded in the report row, errors["ad"] and ad_failed_reason.
                e.Result = "Failure";
                global_data.ad_connectivity = false;
                global_data.ad_data.SyncAdd(new object[] { global_data.cad_adconnection, "", "", "", global_data.cad_failreason + " " + err.Message });
                global_data.errors["ad"] = err.Message;
                global_data.ad_failed_reason = global_data.cad_failreason + " " + err.Message;
            }

            if (global_data.isSystemProcess)
            {
                // Placed after the try/catch, so impersonation is undone on both the normal and
                // the exception path.
                ProcessExtensions.RevertToSysProc();
            }
        }

        /// <summary>
        /// Hands the inner worker's outcome to the polling outer worker through the shared Result
        /// field; a cancelled run leaves Result untouched.
        /// </summary>
        private void adbw_RunCompleted(object Sender, RunWorkerCompletedEventArgs e)
        {
            if (!e.Cancelled)
            {
                // Waits two seconds before publishing Result, so the poller sees the outcome only
                // after this delay.
                System.Threading.Thread.Sleep(2000);

                if (e.Result.ToString() == "Success")
                {

                    // Only "Success", "Failure" and "Disabled" are copied; "Not Processed" leaves
                    // Result as it was.
                    Result = "Success";
                }
                else if (e.Result.ToString() == "Failure")
                {
                    Result = "Failure";
                }
                else if (e.Result.ToString() == "Disabled")
                {
                    Result = "Disabled";

                }
            }
        }

        /// <summary>
        /// Starts servicebw and blocks this background thread, polling once per second, until
        /// servicebw_RunCompleted sets Result or this worker is cancelled.
        /// </summary>
        private void serviceWorker_DoWork(object Sender, DoWorkEventArgs e)
        {
            try
            {
                servicebw.WorkerSupportsCancellation = true;
                // Handlers are attached each time this method runs, immediately before
                // RunWorkerAsync starts the inner worker.
                servicebw.DoWork += new DoWorkEventHandler(servicebw_DoWork);
                servicebw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(servicebw_RunCompleted);
                servicebw.RunWorkerAsync();
                do
                {
                    if (serviceWorker.CancellationPending)
                    {
                        e.Cancel = true;
                        break;
                    }

                    // One-second poll interval, so the outcome is picked up up to a second after
                    // Result is set.
                    System.Threading.Thread.Sleep(1000);
                    // The loop exits only on "Success", "Failure" or cancellation; other values
                    // keep it polling.
                    if (Result == "Success")
                    {
                        e.Result = "Success";
                        // Result is cleared after it is read, so a later check that polls the same
                        // field does not pick up this outcome.
                        Result = null;
                        break;
                    }
                    else if (Result == "Failure")
                    {
                        e.Result = "Failure";
                        Result = null;
                        break;
                    }

                } while (true);
            }
            catch (Exception)
            {
                // Covers failures such as RunWorkerAsync throwing InvalidOperationException when
                // servicebw is already running.
                e.Result = "Failure";
            }
        }

        /// <summary>
        /// Reports the service check in the window and moves the scan on; unlike the AD handler, it
        /// sets no availability flag.
        /// </summary>
        private void serviceWorker_RunCompleted(object Sender, RunWorkerCompletedEventArgs e)
        {

            if (e.Cancelled)
            {
                // Passes cancellation on to the inner service worker.
                servicebw.CancelAsync();
            }
            else if (e.Result.ToString() == "Success")
            {

                // When the scan has been stopped, the service result is not shown and the scan
                // does not advance.
                if (global_data.is_stopped == "no")
                {

                    update_result_inUI("service", "Success");
                    update_treeViewIconValue("service", "Success");
                    scan_nextComponent();
                }
            }
            else if (e.Result.ToString() == "Failure")
            {

                if (global_data.is_stopped == "no")
                {

                    update_result_inUI("service", "Failure");
                    update_treeViewIconValue("service", "Failure");
                    scan_nextComponent();
                }
            }

        }
	}
}
