/*
 * Runs the Active Directory and service checks of the scan window as BackgroundWorker handlers,
 * then turns each result string into UI updates and moves the scan on. adbw_DoWork works out the
 * AD state from either a saved JSON snapshot (swcomplist) or the live machine. It adds rows to
 * global_data.ad_data and sets e.Result to "Success", "Failure", "Disabled" or "Not Processed".
 * The completion handlers read that string, record it in global_data, refresh the result cell and
 * tree icon, and call scan_nextComponent, but only while global_data.is_stopped is "no".
 * serviceWorker_DoWork starts servicebw and then polls the shared Result field, which
 * adbw_RunCompleted also writes.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.ServiceProcess;
using System.Web;


namespace agent_troubleshooting_tool
{
    /// <summary>
    /// Interaction logic for scanning.xaml
    /// </summary>
    public partial class scanning : System.Windows.Window
    {
        /// <summary>
        /// Completion handler for the outer AD worker. It maps the result string onto
        /// global_data.ad_isavailable, the AD result cell and the tree icon, then starts the next
        /// component. A result other than the three strings handled here, such as "Not Processed",
        /// matches no branch, so nothing is updated and scan_nextComponent is not called from here.
        /// </summary>
        private void adWorker_RunCompleted(object Sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            // Cancelled is tested first because reading e.Result on a cancelled BackgroundWorker
            // run throws InvalidOperationException. A cancellation is passed on to the inner adbw
            // worker.
            if (e.Cancelled)
            {
                adbw.CancelAsync();
            }
            else if ((e.Result.ToString() == "Success"))
            {
                // The is_stopped guard stops a run that completes after the scan was stopped from
                // writing results or starting another component.
                if (global_data.is_stopped == "no")
                {
                    global_data.ad_isavailable = "yes";
                    update_result_inUI("ad", "" + "Success" + "");

                    // change tree treeViewIcon
                    update_treeViewIconValue("ad", "Success");

                    //start next component
                    scan_nextComponent();
                }
            }
            else if ((e.Result.ToString() == "Failure"))
            {
                if (global_data.is_stopped == "no")
                {
                    global_data.ad_isavailable = "yes";
                    update_result_inUI("ad", "" + "Failure" + "");
                    // change tree icon value
                    update_treeViewIconValue("ad", "Failure");

                    //start next component
                    scan_nextComponent();
                }
            }
            else if ((e.Result.ToString() == "Disabled"))
            {
                if (global_data.is_stopped == "no")
                {
                    // Disabled is the only outcome that marks AD as unavailable; Success and
                    // Failure both set ad_isavailable to "yes".
                    global_data.ad_isavailable = "no";
                    update_result_inUI("ad", "" + "Disabled" + "");

                    update_treeViewIconValue("ad", "Disabled");

                    //start next component
                    scan_nextComponent();
                }
            }
        }


        /// <summary>
        /// Works out the AD state through one of three paths. The JSON snapshot is used when
        /// IsLoadFromJson or Skip_AD_query is set. A live check runs when the machine name differs
        /// from the user's domain name, which means a domain logon. Otherwise the result is
        /// "Disabled". Grid rows carry five values: a label, User or Machine, OU, Group or DC, the
        /// account or machine name, and the value found.
        /// </summary>
        internal void adbw_DoWork(object Sender, System.ComponentModel.DoWorkEventArgs e)
        {
            // When running as a system process the work runs under the impersonated user. Every
            // Exception is caught below, so the revert after the try/catch runs on both the normal
            // and the caught-exception path.
            if (global_data.isSystemProcess)
            {
                Process_util.ProcessExtensions.ImpersonateUserInSystemProc();
            }
            try
            {
                // Skip_AD_query sends a run down this snapshot path even when IsLoadFromJson is
                // false, so no live AD check runs here.
                if (global_data.IsLoadFromJson || global_data.Skip_AD_query)
                {
                    #region This section fetches the OU and Groups values for user and machine by reading the values from the ad_jsonData.json file
                    // ad_connectivity is read as found in global_data, and it decides whether the
                    // stored OU and group values are shown or the stored failure reason is.
                    if (global_data.ad_connectivity)
                    {
                        // Each of the four lookups below reads a fixed key under
                        // "Active_Directory_Connectivity". A missing key throws, and the catch
                        // still adds that row with "Unable to fetch", even when cancellation is
                        // pending.
                        string uname = global_data.json_current_user;
                        string mname = global_data.json_machine;

                        // use the script results stored in ad_jsonData.json and display it in datagrid
                        #region Get Current_user_OU
                        try
                        {
                            // access json catalog using specific keys in json
                            global_data.json_current_user_OU = global_data.swcomplist["Active_Directory_Connectivity"]["Current_user_OU"];

                            if (!adbw.CancellationPending)
                            {
                                global_data.ad_data.SyncAdd(new object[]{ "Current User-" + uname + "OU", "User", "OU", uname, global_data.json_current_user_OU });
                            }
                        }
                        catch (Exception)
                        {
                            // catalog key "Current User-current user name + OU" not found error, so giving default text
                            global_data.ad_data.SyncAdd(new object[]{"Current User-" + uname + "OU" , "User", "OU", uname, "Unable to fetch"});
                        }
                        #endregion

                        #region Get Current_user_Groups
                        try
                        {
                            // access json catalog using specific keys in json
                            global_data.json_current_user_Grp = global_data.swcomplist["Active_Directory_Connectivity"]["Current_user_Groups"];

                            if (!adbw.CancellationPending)
                            {
                                global_data.ad_data.SyncAdd(new object[]{"Current User-" + uname + " Groups", "User", "Group", uname, global_data.json_current_user_Grp});
                            }
                        }
                        catch (Exception)
                        {
                            // catalog key "Current User-current user name + Groups" not found error, so giving default text
                            global_data.ad_data.SyncAdd(new object[]{"Current User-" + uname + " Groups", "User", "Group", uname, "Unable to fetch"});
                        }
                        #endregion

                        #region Get Machine_OU
                        try
                        {
                            // like UserID, [Machine, OU, Value] is also stored in ad_jsonData.json catalog

                            // access json catalog using specific keys in json
                            global_data.json_machine_OU = global_data.swcomplist["Active_Directory_Connectivity"]["Machine_OU"];

                            if (!adbw.CancellationPending)
                            {
                                global_data.ad_data.SyncAdd(new object[]{"Machine-" + mname + " OU", "Machine", "OU", mname, global_data.json_machine_OU});
                            }
                        }
                        catch (Exception)
                        {
                            // catalog key "Machine-machine name + OU" not found error, so giving default text
                            global_data.ad_data.SyncAdd(new object[]{"Machine-" + mname + " OU", "Machine", "OU", mname, "Unable to fetch"});
                        }
                        #endregion

                        #region Get Machine_Groups
                        try
                        {
                            // access json catalog using specific keys in json
                            global_data.json_machine_Grp = global_data.swcomplist["Active_Directory_Connectivity"]["Machine_Groups"];

                            if (!adbw.CancellationPending)
                            {
                                global_data.ad_data.SyncAdd(new object[]{"Machine-" + mname + " Groups", "Machine", "Group", mname, global_data.json_machine_Grp});
                            }
                        }
                        catch (Exception)
                        {
                            // catalog key "Machine-machine name + Groups" not found error, so giving default text
                            global_data.ad_data.SyncAdd(new object[]{"Machine-" + mname + " Groups", "Machine", "Group", mname, "Unable to fetch"});
                        }
                        #endregion

                        // check if user is logged on from local agent or from localsystem
                        // The snapshot's machine name is compared with the domain part of its
                        // user name, ignoring case.
                        string snapshot_domain = (uname != null && uname.Contains("\\")) ? uname.Substring(0, uname.IndexOf('\\')) : Environment.UserDomainName;
                        if (!string.Equals(mname ?? Environment.MachineName, snapshot_domain, StringComparison.OrdinalIgnoreCase))
                        {
                            e.Result = "Success";
                        }
                        else
                        {
                            e.Result = "Disabled";
                        }
                    }
                    #region Needed when a failed json file is passed
                    else if (global_data.Skip_AD_query)
                    {
                        // Skip_AD_query without stored connectivity yields "Not Processed", a
                        // value none of the completion handlers here act on, and sets
                        // ad_connectivity to false.
                        e.Result = "Not Processed";
                        global_data.ad_connectivity = false;
                    }
                    #endregion
                    else
                    {
                        //ad connectivity is false
                        e.Result = "Failure";
                        // read failed reason from json file

                        // access json catalog using specific keys in json
                        global_data.ad_failed_reason = global_data.swcomplist["Active_Directory_Connectivity"]["Reason"];
                        // and add it to ad datagrid
                        global_data.ad_data.SyncAdd(new object[]{global_data.cad_adconnection, "", "", "", global_data.ad_failed_reason});
                        // errors["ad"] gets the stored reason as it is. If the Reason key is
                        // missing, the lookup above throws, and the outer catch reports Failure
                        // with the exception text instead.
                        global_data.errors["ad"] = global_data.ad_failed_reason;
                    }
                    #endregion # This section fetches the OU and Groups values for user and machine by reading the values from the ad_jsonData.json file
                }
                // check whether machine is standalone or domain joined.
                else if (!string.Equals(System.Environment.MachineName, System.Environment.UserDomainName, System.StringComparison.OrdinalIgnoreCase))
                {
                    // JSon is not used to fecth adconnectivity strings.
                    // it is refetched again instead of using ad string values in JSON.

                    // getting current user name, machine name
                    string current_user_name = System.Security.Principal.WindowsIdentity.GetCurrent().Name;
                    string machine_name = System.Environment.MachineName;

                    // The live names go into the json_ fields as well, so later code reads the
                    // user and machine from the same fields whichever path ran.
                    global_data.json_current_user = current_user_name;
                    global_data.json_machine = machine_name;

                    // Check whether able to reach userdomain's domaincontroller or not.
                    // If they are reachable, also fetch and set some instance variables
                    // else return failure.
                    bool adCheckPassed = false;
                    // The domain controller names are read from global_data rather than looked up
                    // here; this check only tests whether either one is non-empty.
                    string userDC = global_data.userDomainController;
                    string computerDC = global_data.computerDomainController;

                    // One known controller is enough to pass. The missing one is shown as "N/A" in
                    // its row.
                    if (!string.IsNullOrEmpty(userDC) || !string.IsNullOrEmpty(computerDC))
                    {
                        adCheckPassed = true;
                        Logger.USERMSG("adbw_DoWork : AD reachability check passed. UserDC: {0}, ComputerDC: {1}", userDC, computerDC);

                        // set the values in the UI grids
                        if(!adbw.CancellationPending)
                        {
                            global_data.ad_data.SyncAdd(new object[]{ "Current User", "User", "DC", current_user_name, !string.IsNullOrEmpty(userDC) ? userDC : "N/A" });
                            global_data.ad_data.SyncAdd(new object[]{ "Machine", "Machine", "DC", machine_name, !string.IsNullOrEmpty(computerDC) ? computerDC : "N/A" });
                        }
                    }
                    else
                    {
                        Logger.USERMSG("adbw_DoWork : AD reachability check failed. Unable to retrieve domain controller names.");
                    }

                    if(adCheckPassed)
                    {
                        e.Result = "Success";
                        global_data.ad_connectivity = true;
                    }
                    else
                    {
                        e.Result = "Failure";
                        global_data.ad_connectivity = false;
                        string reason = "Unable to reach domain controller";
                        // The grid row and ad_failed_reason get cad_failreason followed by the
                        // reason, while errors["ad"] keeps only the bare reason.
                        global_data.ad_data.SyncAdd(new object[] { global_data.cad_adconnection, "", "", "", global_data.cad_failreason + " " + reason });
                        global_data.errors["ad"] = reason;
                        global_data.ad_failed_reason = global_data.cad_failreason + " " + reason;
                    }
                }
                else
                {
                    // A machine name equal to the user's domain name means a local, non-domain
                    // logon. It is reported as Disabled, yet ad_connectivity is still set to true.
                    e.Result = "Disabled";
                    global_data.ad_connectivity = true;
                }
            }
            catch (Exception ex)
            {
                // Any exception from either path ends here as Failure, including a missing Reason
                // key in the snapshot. Its message is added to the grid, to errors and to
                // ad_failed_reason.
                e.Result = "Failure";
                global_data.ad_connectivity = false;
                global_data.ad_data.SyncAdd(new object[]{ global_data.cad_adconnection, "", "", "", global_data.cad_failreason + " " + ex.Message });
                global_data.errors["ad"] = ex.Message;
                global_data.ad_failed_reason = global_data.cad_failreason + " " + ex.Message;
            }
            if (global_data.isSystemProcess)
            {
                Process_util.ProcessExtensions.RevertToSysProc();
            }
        }
        
        /// <summary>
        /// Completion handler for adbw. It copies the final string into the shared Result field. A
        /// cancelled run, or a value such as "Not Processed", leaves Result unchanged.
        /// </summary>
        private void adbw_RunCompleted(object Sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            if (!e.Cancelled)
            {
                // Doing two seconds sleep here to avoid the security events ovelap
                System.Threading.Thread.Sleep(2000);
                // Only the three handled strings are copied, and the comparison is exact and
                // case-sensitive.
                if ((e.Result.ToString() == "Success"))
                {
                    Result = "Success";
                }
                else if ((e.Result.ToString() == "Failure"))
                {
                    Result = "Failure";
                }
                else if ((e.Result.ToString() == "Disabled"))
                {
                    Result = "Disabled";
                }
            }
        }
       
        /// <summary>
        /// Starts servicebw and then waits for it by polling Result once a second. This worker ends
        /// only when it is cancelled, when Result becomes "Success" or "Failure", or when an
        /// exception is thrown, which is reported as Failure.
        /// </summary>
        private void serviceWorker_DoWork(object Sender, System.ComponentModel.DoWorkEventArgs e)
        {
            try
            {
                servicebw.WorkerSupportsCancellation = true;
                servicebw.DoWork += new System.ComponentModel.DoWorkEventHandler(servicebw_DoWork);
                servicebw.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(servicebw_RunCompleted);
                servicebw.RunWorkerAsync();
                while (true)
                {
                    // Cancellation is checked before each one-second sleep, so a cancel request is
                    // seen within about a second. Setting e.Cancel makes the completion handler
                    // see e.Cancelled.
                    if (serviceWorker.CancellationPending)
                    {
                        e.Cancel = true;
                        break;
                    }
                    System.Threading.Thread.Sleep(1000);
                    // Result is reset to null once it is consumed, so a later wait does not pick
                    // up an old value. Any other value, "Disabled" included, keeps the loop
                    // polling.
                    if (Result == "Success")
                    {
                        e.Result = "Success";
                        Result = null;
                        break;
                    }
                    else if (Result == "Failure")
                    {
                        e.Result = "Failure";
                        Result = null;
                        break;
                    }
                }
            }
            catch (Exception)
            {
                e.Result = "Failure";
                
            }
        }

        /// <summary>
        /// Completion handler for serviceWorker. A cancelled run cancels servicebw as well. A
        /// Success or Failure run updates the service result cell and icon and starts the next
        /// component while is_stopped is "no".
        /// </summary>
        private void serviceWorker_RunCompleted(object Sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            if (e.Cancelled)
            {
                servicebw.CancelAsync();
            }
            else if ((e.Result.ToString() == "Success"))
            {
                if (global_data.is_stopped == "no")
                {
                    update_result_inUI("service", "" + "Success" + "");
                    // change tree treeViewIcon
                    update_treeViewIconValue("service", "Success");
                    
                    //start next component
                    scan_nextComponent();
                }
            }
            else if ((e.Result.ToString() == "Failure"))
            {
                if (global_data.is_stopped == "no")
                {
                    update_result_inUI("service", "" + "Failure" + "");
                    // change tree icon value
                    update_treeViewIconValue("service", "Failure");

                    //start next component
                    scan_nextComponent();
                }
            }
        }
    }
}
