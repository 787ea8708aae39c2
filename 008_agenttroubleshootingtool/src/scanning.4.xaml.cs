/*
 * Runs the agent diagnostic checks for the scanning window, each on its own BackgroundWorker, and
 * lets the user stop, rescan and move between the text, image and details views. Each check_*
 * method wires its worker's handlers and starts it, and stop_scan cancels whichever worker the
 * running field names. Results pass through global_data: the service check adds name/status rows
 * to service_status, and each completion handler sets Result. The navigation handlers swap
 * MainWindow.frame1 between cached pages, using main_frame_content, is_stopped and is_completed to
 * choose between reusing cached content and building a fresh page. Window_loaded must be called
 * after construction, because it loads the texts, resets shared state and then calls
 * scan_nextComponent.
 */
namespace agent_troubleshooting_tool
{
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.IO.Pipes;
    using System.Management;
    using System.Net.NetworkInformation;
    using System.ServiceProcess;
    using System.Security.AccessControl;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    public partial class scanning : Window, System.Windows.Markup.IComponentConnector
    {
        /// <summary>
        /// Reads the agent service name from the registry and gets its status, either from the
        /// loaded JSON snapshot or live through service_oper, and adds each status as a row to
        /// service_status. Any exception is caught and recorded as a "Retrieval Failure Cause" row
        /// with a Failure result, so the worker never ends with an error.
        /// </summary>
        private void servicebw_DoWork(object Sender, DoWorkEventArgs e)
        {
            try
            {
                // Cancellation is checked only once, before any work starts. A cancel requested
                // after this point takes effect only when the work has finished.
                if (servicebw.CancellationPending == false)
                {
                    string str = null;
                    string str2 = null;
                    service_oper oper = new service_oper();
                    Registry_Oper op = new Registry_Oper();
                    string registryPath = @"ZenvaTix\DesktopCentral\DCAgent";
                    string serviceName = null;
                    // The loop keeps the value of the AgentServiceName entry. If the registry has
                    // no such entry, serviceName stays null.
                    Hashtable hst = op.Enumerate_Key(registryPath, "AgentServiceName");
                    foreach (DictionaryEntry entry in hst)
                    {
                        if (entry.Key.ToString() == "AgentServiceName")
                        {
                            serviceName = entry.Value.ToString();
                        }
                    }
                    // In JSON mode, statuses are looked up under the "Service" section of
                    // swcomplist by service name, and no live query is made.
                    if (global_data.IsLoadFromJson)
                    {
                        str2 = global_data.swcomplist["Service"][serviceName];
                        if (global_data.pmpordc == 1)
                        {
                            str = global_data.swcomplist["Service"]["WelreRel UEMS - Remote Control"];
                        }
                    }
                    else
                    {
                        str2 = oper.get_status(serviceName);
                    }
                    // Each row is a two-element array holding the display name and then the
                    // status.
                    global_data.service_status.SyncAdd(new object[] { serviceName, str2 });
                    // When pmpordc is 1, a row for the remote control service is added. In JSON
                    // mode its status was read in the branch above; otherwise it is queried here.
                    if (global_data.pmpordc == 1)
                    {
                        if (!global_data.IsLoadFromJson)
                            str = oper.get_status("WelreRel UEMS - Remote Control");
                        global_data.service_status.SyncAdd(new object[] { "WelreRel UEMS - Remote Control", str });
                    }

                    // For these pmpordc codes, the EDR service status is queried live and
                    // recorded, even when IsLoadFromJson is true.
                    if (global_data.pmpordc == 10001 || global_data.pmpordc == 10002 || global_data.pmpordc == 10003 || global_data.pmpordc == 10004 || global_data.pmpordc == 10005 || global_data.pmpordc == 10004)
                    {
                        str = oper.get_status("WelreRel - EDR Service");
                        global_data.service_status.SyncAdd(new object[] { "WelreRel - EDR Service", str });
                    }

                    // Only the agent service status (str2) decides the result, and it must equal
                    // "Running" exactly. For example, agent "Stopped" with remote control
                    // "Running" gives Failure, and errors["service"] is set to siv_errmsg_srv.
                    if (str2 == "Running")
                    {
                        e.Result = "Success";
                    }
                    else
                    {
                        e.Result = "Failure";
                        global_data.errors["service"] = global_data.siv_errmsg_srv;
                    }
                }
                else
                {
                    // Marking the run cancelled makes servicebw_RunCompleted skip updating Result.
                    e.Cancel = true;
                }
            }
            catch (Exception exception)
            {
                e.Result = "Failure";
                global_data.service_status.SyncAdd(new object[] { "Retrieval Failure Cause", exception.Message });
            }
        }

        /// <summary>
        /// Copies the worker's outcome into Result. Cancelled is checked first because
        /// RunWorkerCompletedEventArgs.Result throws when the run was cancelled. In that case
        /// Result keeps its previous value.
        /// </summary>
        private void servicebw_RunCompleted(object Sender, RunWorkerCompletedEventArgs e)
        {
            if (!e.Cancelled)
            {
                if (e.Result.ToString() == "Success")
                {
                    Result = "Success";
                }
                else if (e.Result.ToString() == "Failure")
                {
                    Result = "Failure";
                }
            }
        }

        /// <summary>
        /// Returns false only when EnableDistributionServer is exactly "NO". A missing value, or
        /// any other text such as "no", returns true.
        /// </summary>
        public bool distServer_isAvailable()
        {
            Registry_Oper op = new Registry_Oper();
            string registryPath = @"ZenvaTix\DesktopCentral\DCAgent";
            Hashtable hst = op.Enumerate_Key(registryPath, "EnableDistributionServer");
            string str2 = null;
            foreach (DictionaryEntry entry in hst)
            {
                if (entry.Key.ToString() == "EnableDistributionServer")
                {
                    str2 = entry.Value.ToString();
                }
            }
            hst.Clear();
            if (str2 == "NO")
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Sets the window language from the OS locale before LoadRquiredTexts, so the loaded texts
        /// match that locale, and then applies them to the controls. The warning and summary
        /// elements reuse the view-details tooltip.
        /// </summary>
        public void Window_loaded()
        {
            global_data.applicationLang = System.Windows.Markup.XmlLanguage.GetLanguage(global_data.GetOSLocaleEx());
            this.Language = global_data.applicationLang;
            global_data.LoadRquiredTexts();

            this.stop.Content = global_data.scanning_btn_stop;
            this.stop.ToolTip = global_data.scanning_btn_stop_tooltip;
            this.Rescan.Content = global_data.btn_rescan;
            this.Rescan.ToolTip = global_data.btn_rescan_tooltip;
            this.home.ToolTip = global_data.scanning_btn_home_tooltip;
            this.image_view.ToolTip = global_data.scanning_btn_imgview_tooltip;
            this.ViewDetails.Content = global_data.scanning_btn_viewdetails;
            this.ViewDetails.ToolTip = global_data.scanning_btn_viewdetails_tooltip;
            this.warning.ToolTip = global_data.scanning_btn_viewdetails_tooltip;
            this.summary.ToolTip = global_data.scanning_btn_viewdetails_tooltip;

            this.textBlock2.Text = global_data.scanning_textBlock2;
            this.textBlock3.Text = global_data.scanning_textBlock3;

            // global_data.Clear runs before the process list and tree icons are added, so a rescan
            // starts from empty shared state. scan_nextComponent is called last because it begins
            // the scan using that state.
            global_data.Clear();
            global_data.add_processes();
            global_data.add_treeview_icons();
            scan_nextComponent();
        }

        /// <summary>
        /// WorkerSupportsCancellation must be true, because stop_scan calls CancelAsync, which
        /// throws if cancellation is not supported. When the worker is already busy, a message is
        /// logged and no second run starts. Exceptions are logged and not rethrown.
        /// </summary>
        public void check_agent()
        {
            try
            {
                agentWorker.WorkerSupportsCancellation = true;
                agentWorker.DoWork += new DoWorkEventHandler(agentWorker_DoWork);
                agentWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(agentWorker_RunCompleted);
                if (!agentWorker.IsBusy)
                {
                    agentWorker.RunWorkerAsync();
                }
                else
                {
                    Logger.USERMSG("Exception");
                }
            }
            catch (Exception exception)
            {
                Logger.USERMSG(exception.Message);
            }
        }
        /// <summary>
        /// Same start pattern as check_agent, for the TCP connectivity worker, which stop_scan
        /// cancels when running is "tcp".
        /// </summary>
        public void check_tcp()
        {
            try
            {
                MyWorker.WorkerSupportsCancellation = true;
                MyWorker.DoWork += new DoWorkEventHandler(MyWorker_DoWork);
                MyWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(MyWorker_RunCompleted);
                if (!MyWorker.IsBusy)
                {
                    MyWorker.RunWorkerAsync();
                }
                else
                {
                    Logger.USERMSG("Exception");
                }
            }
            catch (Exception exception)
            {
                Logger.USERMSG(exception.Message);
            }
        }

        /// <summary>
        /// Same start pattern as check_agent, for the image worker, which stop_scan cancels when
        /// running is "image".
        /// </summary>
        public void check_image()
        {
            try
            {
                imageWorker.WorkerSupportsCancellation = true;
                imageWorker.DoWork += new DoWorkEventHandler(imageWorker_DoWork);
                imageWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(imageWorker_RunCompleted);
                if (!imageWorker.IsBusy)
                {
                    imageWorker.RunWorkerAsync();
                }
                else
                {
                    Logger.USERMSG("Exception");
                }
            }
            catch (Exception exception)
            {
                Logger.USERMSG(exception.Message);
            }
        }
        /// <summary>
        /// Same start pattern as check_agent, for the HTTP check worker, which stop_scan cancels
        /// when running is "http_dc".
        /// </summary>
        public void check_http_dc()
        {
            try
            {
                http_dcWorker.WorkerSupportsCancellation = true;
                http_dcWorker.DoWork += new DoWorkEventHandler(http_dcWorker_DoWork);
                http_dcWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(http_dcWorker_RunCompleted);
                if (!http_dcWorker.IsBusy)
                {
                    http_dcWorker.RunWorkerAsync();
                }
                else
                {
                    Logger.USERMSG("Exception");
                }
            }
            catch (Exception exception)
            {
                Logger.USERMSG(exception.Message);
            }
        }
        /// <summary>
        /// When isDSRouteEnabled is exactly "true", the worker is not started and dist_isavailable
        /// is set to "no". The comparison is case-sensitive, so "True" still starts the worker.
        /// </summary>
        public void check_http_dist()
        {
            try
            {
                if (!(global_data.isDSRouteEnabled.Equals("true")))
                {
                    http_distWorker.WorkerSupportsCancellation = true;
                    http_distWorker.DoWork += new DoWorkEventHandler(http_distWorker_DoWork);
                    http_distWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(http_distWorker_RunCompleted);
                    if (!http_distWorker.IsBusy)
                    {
                        http_distWorker.RunWorkerAsync();
                    }
                    else
                    {
                        Logger.USERMSG("Exception");
                    }
                }
                else
                {
                    global_data.dist_isavailable = "no";
                }
            }
            catch (Exception exception)
            {
                Logger.USERMSG(exception.Message);
            }
        }

        /// <summary>
        /// Same start pattern as check_agent, for the WMI worker, which stop_scan cancels when
        /// running is "wmi".
        /// </summary>
        public void check_wmi()
        {
            try
            {
                wmiWorker.WorkerSupportsCancellation = true;
                wmiWorker.DoWork += new DoWorkEventHandler(wmiWorker_DoWork);
                wmiWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(wmiWorker_RunCompleted);
                if (!wmiWorker.IsBusy)
                {
                    wmiWorker.RunWorkerAsync();
                }
                else
                {
                    Logger.USERMSG("Exception");
                }
            }
            catch (Exception exception)
            {
                Logger.USERMSG(exception.Message);
            }
        }
        /// <summary>
        /// Same start pattern as check_agent, for the AD worker, which stop_scan cancels when
        /// running is "ad".
        /// </summary>
        public void check_ad()
        {
            try
            {
                adWorker.WorkerSupportsCancellation = true;
                adWorker.DoWork += new DoWorkEventHandler(adWorker_DoWork);
                adWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(adWorker_RunCompleted);
                if (!adWorker.IsBusy)
                {
                    adWorker.RunWorkerAsync();
                }
                else
                {
                    Logger.USERMSG("Exception");
                }
            }
            catch (Exception exception)
            {
                Logger.USERMSG(exception.Message);
            }
        }

        /// <summary>
        /// Same start pattern as check_agent, for serviceWorker, which stop_scan cancels when
        /// running is "service".
        /// </summary>
        public void check_service()
        {
            try
            {
                serviceWorker.WorkerSupportsCancellation = true;
                serviceWorker.DoWork += new DoWorkEventHandler(serviceWorker_DoWork);
                serviceWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(serviceWorker_RunCompleted);
                if (!serviceWorker.IsBusy)
                {
                    serviceWorker.RunWorkerAsync();
                }
                else
                {
                    Logger.USERMSG("Exception");
                }
            }
            catch (Exception exception)
            {
                Logger.USERMSG(exception.Message);
            }
        }
        /// <summary>
        /// Same start pattern as check_agent, for the crash-info worker, which stop_scan cancels
        /// when running is "crash".
        /// </summary>
        public void check_crashInfo()
        {
            try
            {
                crashWorker.WorkerSupportsCancellation = true;
                crashWorker.DoWork += new DoWorkEventHandler(crashWorker_DoWork);
                crashWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(crashWorker_RunCompleted);
                if (!crashWorker.IsBusy)
                {
                    crashWorker.RunWorkerAsync();
                }
                else
                {
                    Logger.USERMSG("Exception");
                }
            }
            catch (Exception exception)
            {
                Logger.USERMSG(exception.Message);
            }
        }

        /// <summary>
        /// is_stopped is set first, so the navigation handlers treat the scan as finished and
        /// rebuild their views. Only the worker named by running is cancelled, and CancelAsync only
        /// raises CancellationPending, which that worker's DoWork must check. An unrecognised
        /// running value cancels nothing, but the UI is still updated.
        /// </summary>
        public void stop_scan()
        {
            global_data.is_stopped = "yes";
            if (running == "agent")
            {
                agentWorker.CancelAsync();
            }
            else if (running == "image")
            {
                imageWorker.CancelAsync();
            }
            else if (running == "tcp")
            {
                MyWorker.CancelAsync();
            }
            else if (running == "crash")
            {
                crashWorker.CancelAsync();
            }
            else if (running == "http_dc")
            {
                http_dcWorker.CancelAsync();
            }
            else if (running == "http_dist")
            {
                http_distWorker.CancelAsync();
            }
            else if (running == "wmi")
            {
                wmiWorker.CancelAsync();
            }
            else if (running == "ad")
            {
                adWorker.CancelAsync();
            }
            else if (running == "service")
            {
                serviceWorker.CancelAsync();
            }
            update_stop_inUI();
        }

        /// <summary>
        /// Stops this text view's scan and the image view's scan, so both views end in the stopped
        /// state.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            global_data.is_stopped = "yes";
            this.stop_scan();
            global_data.scanning_image_obj.stop_scan();
        }
        /// <summary>
        /// Resets the AD skip flag, refreshes the user and computer domain names, and replaces the
        /// cached text scanning page with a new one that is shown in frame1. When running as a
        /// system process, the lookups run while impersonating the user. RevertToSysProc is then
        /// called in every case.
        /// </summary>
        public void do_Rescan_framecopy()
        {

            Logger.USERMSG("Rescanning...");
            //Reset Skip AD Flag
            global_data.Skip_AD_query = false;
            if (global_data.isSystemProcess)
                Process_util.ProcessExtensions.ImpersonateUserInSystemProc();
            // Every double-backslash sequence is removed from the returned domain names.
            global_data.userDomainController = global_data.GetUserDomain().Replace(@"\\", "");
            global_data.computerDomainController = global_data.GetComputerDomain().Replace(@"\\", "");
            Process_util.ProcessExtensions.RevertToSysProc();

            foreach (Window parent in App.Current.Windows)
            {
                if(parent.GetType() == typeof(MainWindow))
                {
                    // The old window's content is cleared before the window is closed, which
                    // detaches that element tree. The new window's content can then be hosted in
                    // frame1 without an existing parent.
                    global_data.scanning_text_obj.Content = null;
                    global_data.scanning_text_obj.Close();
                    scanning new_scanning_tab = new scanning();
                    // The new window has to be started explicitly, because Window_loaded is what
                    // resets shared state and begins the next component scan.
                    new_scanning_tab.Window_loaded();
                    var other_content = new_scanning_tab.Content;
                    global_data.scanning_text_obj = new_scanning_tab;
                    global_data.scanning_content = other_content;
                    (parent as MainWindow).frame1.Content = other_content;
                    (parent as MainWindow).view_details.Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Rebuilds the cached text scanning page from live data by clearing IsLoadFromJson. Unlike
        /// do_Rescan_framecopy, it does not refresh the domain names or change frame1's content.
        /// </summary>
        public void do_Rescan()
        {
            foreach (Window parent in App.Current.Windows)
            {
                if (parent.GetType() == typeof(MainWindow))
                {
                    global_data.IsLoadFromJson = false;
                    global_data.scanning_text_obj.Content = null;
                    global_data.scanning_text_obj.Close();
                    scanning new_scanning_tab = new scanning();
                    new_scanning_tab.Window_loaded();
                    var other_content = new_scanning_tab.Content;
                    global_data.scanning_text_obj = new_scanning_tab;
                    global_data.scanning_content = other_content;
                    (parent as MainWindow).view_details.Visibility = Visibility.Visible;
                }
            }
        }
        /// <summary>
        /// The text view is rebuilt and shown first, then IsUpdateSummary is set, then the image
        /// view rescans.
        /// </summary>
        private void Rescan_Click(object sender, RoutedEventArgs e)
        {
            do_Rescan_framecopy();
            global_data.IsUpdateSummary = true;
            global_data.scanning_image_obj.do_Rescan();
        }
        /// <summary>
        /// Works only when the agent is installed. It highlights the view-details button, maps the
        /// clicked element to a details page key, and shows a new details page in frame1.
        /// </summary>
        private void component_Click(object sender, RoutedEventArgs e)
        {
            if (global_data.agent_installed)
            {
                foreach (Window parent in App.Current.Windows)
                {
                    if (parent.GetType() == typeof(MainWindow))
                    {
                        (parent as MainWindow).unhighlight_background();
                        (parent as MainWindow).highlight_background((parent as MainWindow).view_details);
                    }
                }
                FrameworkElement fe = e.Source as FrameworkElement;
                string page_tag = null;
                // The summary and warning elements carry their target component in Tag. Every
                // other element is identified by its Name.
                if (fe.Name == "summary" || fe.Name == "warning")
                {
                    page_tag = (string)fe.Tag;
                }
                else
                {
                    page_tag = fe.Name;
                }
                string result_src = null;
                // For example, Tag "dc" maps to "connectivity_dc", which builds
                // details("connectivity_dc"). ViewDetails, summary and any unmatched key leave
                // result_src null, which builds the general summary page.
                switch (page_tag)
                {
                    case "agent":
                        result_src = "system_info";
                        break;

                    case "os":
                        result_src = "os_image_details";
                        break;

                    case "ad":
                        result_src = "connectivity_ad";
                        break;

                    case "service":
                        result_src = "service";
                        break;

                    case "wmi":
                        result_src = "wmi_info";
                        break;

                    case "dc":
                        result_src = "connectivity_dc";
                        break;

                    case "dist":
                        result_src = "connectivity_dist";
                        break;

                    case "ns":
                        result_src = "connectivity_nsclient";
                        break;

                    case "crash":
                        result_src = "crash";
                        break;

                    case "av":
                        result_src = "av";
                        break;

                    case "ViewDetails":
                        result_src = null;
                        break;
                    case "summary":
                        result_src = null;
                        break;

                }
                foreach (Window parent in App.Current.Windows)
                {
                    if (parent.GetType() == typeof(MainWindow))
                    {
                        object other_content = null;
                        details other_details_obj = null;
                        // Only one details page is cached at a time, so the previous page is
                        // closed and its cached content cleared before the new page replaces it.
                        if (result_src != null)
                        {
                            if (global_data.result_summary_obj != null)
                            {
                                global_data.result_summary = null;
                                global_data.result_summary_obj.Close();
                            }
                            other_details_obj = new details(result_src);
                            global_data.result_summary_obj = other_details_obj;
                            other_content = other_details_obj.Content;
                            global_data.result_summary = other_content;
                        }
                        else
                            if (result_src == null)
                        {
                            // The general summary page is built fresh each time. Any previous
                            // details page is closed first, and its cached content is cleared.
                            if (global_data.result_summary_obj == null)
                            {
                                other_details_obj = new details();
                                global_data.result_summary_obj = other_details_obj;
                                other_content = other_details_obj.Content;
                                global_data.result_summary = other_content;
                            }
                            else
                            {
                                global_data.result_summary = null;
                                global_data.result_summary_obj.Close();
                                other_details_obj = new details();
                                global_data.result_summary_obj = other_details_obj;
                                other_content = other_details_obj.Content;
                                global_data.result_summary = other_content;
                            }
                        }
                        // Saves the current frame content so home_Click can restore it, and
                        // records that the details view is now showing.
                        global_data.scanning_content = (parent as MainWindow).frame1.Content;
                        global_data.main_frame_content = "view_details";
                        (parent as MainWindow).frame1.Content = other_content;
                        (parent as MainWindow).home.Opacity = 1;
                        (parent as MainWindow).home.Visibility = Visibility.Visible;
                    }
                }
                // Marks the routed click handled, so it stops bubbling to parent elements.
                e.Handled = true;
            }
        }

        /// <summary>
        /// While a scan is in progress, the cached image page is reused so its progress stays
        /// visible. Once the scan is stopped or complete, a new image page is built and
        /// display_results is called on it.
        /// </summary>
        private void image_view_Click(object sender, RoutedEventArgs e)
        {
            image_view.Visibility = Visibility.Visible;
            
            Frame f1 = null;
            foreach (Window parent in App.Current.Windows)
            {
                if (parent.GetType() == typeof(MainWindow))
                {
                    f1 = (parent as MainWindow).frame1;
                }
            }
            // The text page is saved only when it is the page currently shown, so the content
            // being replaced is not lost.
            if (global_data.main_frame_content == "scanning_text")
            {
                global_data.scanning_content = f1.Content;
            }

            // If is_stopped and is_completed hold values other than "yes" or "no", neither branch
            // runs and frame1 keeps its content, but main_frame_content is still changed.
            if (global_data.is_stopped == "no" && global_data.is_completed == "no")
            {
                f1.Content = global_data.scanning_image_content;
            }
            else if (global_data.is_stopped == "yes" || global_data.is_completed == "yes")
            {
                global_data.scanning_image_obj.Content = null;
                global_data.scanning_image_obj.Close();
                scanning_imageview new_scanning_tab = new scanning_imageview();
                new_scanning_tab.display_results();
                global_data.scanning_image_obj = new_scanning_tab;
                global_data.scanning_image_content = new_scanning_tab.Content;
                f1.Content = global_data.scanning_image_content;
            }
            global_data.main_frame_content = "scanning_imageview";
        }
        /// <summary>
        /// Mirrors image_view_Click for the text view. It saves the image page when that page is
        /// showing, then either restores the cached text page during a scan or builds a new one
        /// with display_results once the scan has stopped or completed.
        /// </summary>
        private void home_Click(object sender, RoutedEventArgs e)
        {
            Frame f1 = null;
            foreach (Window parent in App.Current.Windows)
            {
                if (parent.GetType() == typeof(MainWindow))
                {
                    f1 = (parent as MainWindow).frame1;
                }
            }
            if (global_data.main_frame_content == "scanning_imageview")
            {
                global_data.scanning_image_content = f1.Content;
            }
            if (global_data.is_stopped == "no" && global_data.is_completed == "no")
            {
                f1.Content = global_data.scanning_content;
            }
            else if(global_data.is_stopped == "yes" || global_data.is_completed == "yes")
            {
                global_data.scanning_text_obj.Content = null;
                global_data.scanning_text_obj.Close();
                scanning new_scanning_tab = new scanning();
                new_scanning_tab.display_results();
                global_data.scanning_text_obj = new_scanning_tab;
                global_data.scanning_content = new_scanning_tab.Content;
                f1.Content = global_data.scanning_content;
            }
            global_data.main_frame_content = "scanning_text";
            // The image-view button is kept visible so the user can switch back from the text
            // view.
            image_view.Visibility = Visibility.Visible;
        }
    }
}
