using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Imaging;

namespace agent_troubleshooting_tool
{
    /// <summary>
    /// The image view of a scan: runs the steps one after another, each on a background worker,
    /// and shows each part's result on its node.
    /// </summary>
    public partial class scanning_imageview
    {
        /// <summary>The steps in the order they run; the names are those of running.</summary>
        private static readonly string[] steps = { "agent", "tcp", "image", "http_dc", "http_dist", "wmi", "ad", "service", "crash", "rds" };

        /// <summary>
        /// new Uri throws on a relative or malformed string, and because this is a field
        /// initializer the exception makes the view's constructor fail.
        /// </summary>
        Hyperlink readkb = new Hyperlink(new Run(global_data.readkb)) { NavigateUri = new Uri(global_data.dcServer_readKB) };

        /// <summary>
        /// Starts the scan: the texts, then the first step.
        /// </summary>
        public void WindowLoaded()
        {
            stop.Content = global_data.scanning_btn_stop;
            stop.ToolTip = global_data.scanning_btn_stop_tooltip;
            Rescan.Content = global_data.btn_rescanonly;
            Rescan.ToolTip = global_data.btn_rescan_tooltip;
            home.ToolTip = global_data.scanning_btn_home_tooltip;
            image_view.ToolTip = global_data.scanning_btn_imgview_tooltip;
            ViewDetails.Content = global_data.scanning_btn_viewdetails;
            ViewDetails.ToolTip = global_data.scanning_btn_viewdetails_tooltip;
            textBlock2.Text = global_data.scanning_textBlock2;
            os_name.Text = global_data.siv_os_name;
            wmi_name.Text = global_data.details_wmi_name;
            ad_name.Text = global_data.siv_ad_name;
            service_name.Text = global_data.siv_service_name;
            crash_name.Text = global_data.siv_crash_name;
            ds_name.Text = global_data.ds_nametext;
            // The first step starts only after every caption is set.
            scan_nextComponent();
        }

        /// <summary>
        /// Starts the step after the one that ran last; after the last step the scan is complete.
        /// Nothing starts once the scan is stopped.
        /// </summary>
        public void scan_nextComponent()
        {
            // Any value but "no" stops the scan, null included. This makes both skipped steps and
            // completions arriving after a stop end here.
            if (global_data.is_stopped != "no")
            {
                return;
            }
            // A null running means no step has run yet, so the scan starts at 0. For example,
            // after "http_dc" (index 3) comes "http_dist" (index 4). A name missing from steps
            // gives IndexOf -1 and restarts at 0.
            int next = running == null ? 0 : Array.IndexOf(steps, running) + 1;
            if (next >= steps.Length)
            {
                // This runs after the last step, including when rds was skipped.
                update_scancomplete_inUI();
                return;
            }
            running = steps[next];
            global_data.component_in_check = running;
            switch (running)
            {
                case "agent": Step("agent", global_data.scanning_textBlock1_retrieve, agentWorker, global_data.scanning_text_obj.agentWorker_DoWork, (s, e) => StepCompleted("agent", e)); break;
                case "tcp": Step("ns", global_data.scanning_textBlock1_NSconn, MyWorker, global_data.scanning_text_obj.MyWorker_DoWork, (s, e) => StepCompleted("ns", e)); break;
                case "image": Step("os", global_data.scanning_textBlock1_agentID, imageWorker, global_data.scanning_text_obj.imageWorker_DoWork, (s, e) => StepCompleted("os", e)); break;
                case "http_dc": Step("dc", global_data.scanning_textBlock1_DCconn, http_dcWorker, http_dcWorker_DoWork, http_dcWorker_RunCompleted); break;
                case "http_dist":
                    // With the route enabled, dist is marked unavailable and no worker runs. Its
                    // node gets no result, and the next step starts at once on the same call
                    // stack.
                    if (global_data.isDSRouteEnabled.Equals("true"))
                    {
                        // No check runs with the distribution server's route on.
                        global_data.dist_isavailable = "no";
                        scan_nextComponent();
                        return;
                    }
                    Step("dist", global_data.scanning_textBlock1_DSconn, http_distWorker, http_distWorker_DoWork, http_distWorker_RunCompleted);
                    break;
                case "wmi": Step("wmi", global_data.scanning_textBlock1_WMIconn, wmiWorker, wmiWorker_DoWork, wmiWorker_RunCompleted); break;
                case "ad": Step("ad", global_data.scanning_textBlock1_ADconn, adWorker, adWorker_DoWork, (s, e) => StepCompleted("ad", e)); break;
                case "service": Step("service", global_data.scanning_textBlock1_agentservice, serviceWorker, serviceWorker_DoWork, (s, e) => StepCompleted("service", e)); break;
                case "crash": Step("crash", global_data.scanning_textBlock1_agentbinary, crashWorker, global_data.scanning_text_obj.crashWorker_DoWork, (s, e) => StepCompleted("crash", e)); break;
                case "rds":
                    if (!global_data.isRDSSupported)
                    {
                        // When RDS is unsupported, the node shows Disabled without a check. Since
                        // rds is last, the call below completes the scan.
                        update_result_inUI("rds", "Disabled");
                        update_treeViewIconValue("rds", "Disabled");
                        scan_nextComponent();
                        return;
                    }
                    Step("rds", global_data.scanning_textBlock1_RDSConn, rdsWorker, rds_DoWork, (s, e) => StepCompleted("rds", e));
                    break;
            }
        }

        /// <summary>
        /// Part is the node name, which may differ from the step name. The handlers are attached
        /// before RunWorkerAsync, so the completion cannot be missed.
        /// </summary>
        private void Step(string part, string caption, BackgroundWorker worker, DoWorkEventHandler work, RunWorkerCompletedEventHandler completed)
        {
            textblock1.Text = caption;
            start_animation(part);
            // CancelAsync throws InvalidOperationException unless this is true, and stop_scan
            // cancels every busy worker.
            worker.WorkerSupportsCancellation = true;
            worker.DoWork += work;
            worker.RunWorkerCompleted += completed;
            worker.RunWorkerAsync();
        }

        /// <summary>
        /// The remote-desktop check; the RDS page runs it on its own worker too.
        /// </summary>
        public void rds_DoWork(object Sender, DoWorkEventArgs e)
        {
            e.Result = ScanSteps.Rds((BackgroundWorker)Sender);
            // A null result counts as cancelled, so StepCompleted shows nothing and starts no
            // further step.
            e.Cancel = e.Result == null;
        }

        private void http_dcWorker_DoWork(object Sender, DoWorkEventArgs e)
        {
            http_dcbw.DoWork += http_dcbw_DoWork;
            http_dcbw.RunWorkerCompleted += http_dcbw_RunCompleted;
            // ServiceAnswerLock is held for the whole wait on the inner worker.
            lock (ScanSteps.ServiceAnswerLock)
            {
                e.Result = ScanSteps.RunAndWait(http_dcWorker, http_dcbw, TakeResult);
            }
            e.Cancel = e.Result == null;
        }

        private void http_dcWorker_RunCompleted(object Sender, RunWorkerCompletedEventArgs e)
        {
            // Cancelled is tested first, because Result throws on a cancelled run. A DC check that
            // succeeds with a DNS warning is shown as "Warning", and its text is stored under
            // "dc".
            if (!e.Cancelled && e.Result.ToString() == "Success" && global_data.dc_dnsWarning)
            {
                global_data.warnings["dc"] = "Check DNS Mapping";
                e = new RunWorkerCompletedEventArgs("Warning", null, false);
            }
            StepCompleted("dc", e);
        }

        // The WMI, AD and service checks are the text view's; their outcome comes back here.
        private void wmibw_DoWork(object Sender, DoWorkEventArgs e) { global_data.scanning_text_obj.wmibw_DoWork(Sender, e); }
        private void wmibw_RunCompleted(object Sender, RunWorkerCompletedEventArgs e) { KeepResult(e); }

        private void adWorker_DoWork(object Sender, DoWorkEventArgs e)
        {
            adbw.DoWork += global_data.scanning_text_obj.adbw_DoWork;
            // The inner worker's outcome goes into Result, and TakeResult hands it to this step.
            adbw.RunWorkerCompleted += (s, inner) => KeepResult(inner);
            e.Result = ScanSteps.RunAndWait(adWorker, adbw, TakeResult);
            e.Cancel = e.Result == null;
        }

        private void serviceWorker_DoWork(object Sender, DoWorkEventArgs e)
        {
            servicebw.DoWork += global_data.scanning_text_obj.servicebw_DoWork;
            servicebw.RunWorkerCompleted += (s, inner) => KeepResult(inner);
            e.Result = ScanSteps.RunAndWait(serviceWorker, servicebw, TakeResult);
            e.Cancel = e.Result == null;
        }

        private void KeepResult(RunWorkerCompletedEventArgs e)
        {
            // Result throws when the run failed or was cancelled, so both are tested before it is
            // read. A failed, cancelled or null outcome leaves Result as it was.
            if (!e.Cancelled && e.Error == null && e.Result != null)
            {
                Result = e.Result.ToString();
            }
        }

        private string TakeResult()
        {
            // Result is read and cleared, so a later step never sees this step's value.
            string result = Result;
            Result = null;
            return result;
        }

        /// <summary>
        /// Shows a finished step's result and starts the next one (not after a stop).
        /// </summary>
        private void StepCompleted(string part, RunWorkerCompletedEventArgs e)
        {
            // Cancelled is checked before Result, which throws on a cancelled run. After a stop,
            // nothing is shown and no step follows.
            if (e.Cancelled || global_data.is_stopped != "no")
            {
                return;
            }
            update_result_inUI(part, e.Result.ToString());
            update_treeViewIconValue(part, e.Result.ToString());
            scan_nextComponent();
        }

        public void update_treeViewIconValue(string part, string result)
        {
            ScanSteps.SetTreeViewIcon(part, result);
        }

        /// <summary>
        /// After a stop: the running part shows as stopped, the scan as incomplete, and a new
        /// scan can start.
        /// </summary>
        public void update_stop_inUI()
        {
            if (running != null)
            {
                // This maps the step name to the node name used by Step: tcp to ns, image to os,
                // http_dc to dc and http_dist to dist. Any other step keeps its name.
                stop_animation(running == "tcp" ? "ns" : running == "image" ? "os" : running == "http_dc" ? "dc" : running == "http_dist" ? "dist" : running, "stopped");
            }
            troubleshoot_complete.Text = global_data.scanning_troubleshoot_complete_incomp;
            result_img.Source = new BitmapImage(global_data.diagnosis_incompleteIcon);
            result_img.Visibility = Visibility.Visible;
            stop.Visibility = Visibility.Hidden;
            progress.Visibility = Visibility.Hidden;
            viewbox1.Visibility = Visibility.Hidden;
            textblock1.Visibility = Visibility.Hidden;
            Rescan.Visibility = Visibility.Visible;
            // Export and view details on the main window are enabled again once the scan ends.
            foreach (Window window in Application.Current.Windows)
            {
                if (window is MainWindow)
                {
                    ((MainWindow)window).export.IsEnabled = true;
                    ((MainWindow)window).view_details.IsEnabled = true;
                }
            }
        }

        public void stop_scan()
        {
            // This is set before cancelling, so any completion arriving meanwhile is ignored by
            // StepCompleted.
            global_data.is_stopped = "yes";
            foreach (BackgroundWorker worker in new[] { agentWorker, MyWorker, imageWorker, http_dcWorker, http_distWorker, wmiWorker, adWorker, serviceWorker, crashWorker, rdsWorker })
            {
                if (worker.IsBusy)
                {
                    // CancelAsync only requests a stop. The work ends when DoWork notices it.
                    worker.CancelAsync();
                }
            }
            update_stop_inUI();
        }

        private void stop_Click(object sender, RoutedEventArgs e)
        {
            global_data.is_stopped = "yes";
            // The text view's scan is stopped too, since both views scan together.
            global_data.scanning_text_obj.stop_scan();
            stop_scan();
        }

        /// <summary>
        /// A new image view for a new scan, kept for the frame (do_Rescan_framecopy puts it there).
        /// </summary>
        public void do_Rescan()
        {
            global_data.IsLoadFromJson = false;
            // The content is detached before the window closes, as the same content may sit in the
            // main frame.
            global_data.scanning_image_obj.Content = null;
            global_data.scanning_image_obj.Close();
            scanning_imageview rescan = new scanning_imageview();
            // The new scan starts here, before its content is put into the frame.
            rescan.WindowLoaded();
            global_data.scanning_image_obj = rescan;
            global_data.scanning_image_content = rescan.Content;
        }

        /// <summary>
        /// A new scan shown in the frame: the text view first (it clears the results), then this
        /// view, with the domain controllers looked up again.
        /// </summary>
        public void do_Rescan_framecopy()
        {
            Logger.USERMSG("Rescanning...");
            global_data.Skip_AD_query = false;
            if (global_data.isSystemProcess)
            {
                Process_util.ProcessExtensions.ImpersonateUserInSystemProc();
            }
            // Replace removes every pair of backslashes, not only the leading one. For example,
            // \\host becomes host.
            global_data.userDomainController = global_data.GetUserDomain().Replace(@"\\", "");
            global_data.computerDomainController = global_data.GetComputerDomain().Replace(@"\\", "");
            // This reverts in every case, including when no impersonation took place.
            Process_util.ProcessExtensions.RevertToSysProc();
            // The text view goes first, because it clears the results this view then shows.
            global_data.scanning_text_obj.do_Rescan();
            do_Rescan();
            foreach (Window window in Application.Current.Windows)
            {
                if (window is MainWindow)
                {
                    ((MainWindow)window).frame1.Content = global_data.scanning_image_content;
                    ((MainWindow)window).view_details.Visibility = Visibility.Visible;
                }
            }
            global_data.main_frame_content = "scanning_imageview";
        }

        private void Rescan_Click(object sender, RoutedEventArgs e)
        {
            do_Rescan_framecopy();
            global_data.IsUpdateSummary = true;
        }

        private void home_Click(object sender, RoutedEventArgs e)
        {
            global_data.scanning_text_obj.home_Click(sender, e);
        }

        private void image_view_Click(object sender, RoutedEventArgs e)
        {
            global_data.scanning_text_obj.image_view_Click(sender, e);
        }

        /// <summary>
        /// The details of a part (its result button, or the first failure or warning), or the
        /// summary.
        /// </summary>
        private void component_Click(object sender, RoutedEventArgs e)
        {
            // Without the agent installed, a click does nothing and is left unhandled.
            if (!global_data.agent_installed)
            {
                return;
            }
            FrameworkElement source = (FrameworkElement)e.Source;
            // Summary and warning buttons carry the part in Tag. Other buttons are named part plus
            // "_res_bt", so "dc_res_bt" gives "dc".
            string part = source.Name == "summary" || source.Name == "warning" ? (string)source.Tag : source.Name.Replace("_res_bt", string.Empty);
            string page;
            switch (part)
            {
                case "agent": page = "system_info"; break;
                case "os": page = "os_image_details"; break;
                case "ad": page = "connectivity_ad"; break;
                case "service": page = "service"; break;
                case "wmi": page = "wmi_info"; break;
                case "dc": page = "connectivity_dc"; break;
                case "dist": page = "connectivity_dist"; break;
                case "ns": page = "connectivity_nsclient"; break;
                case "crash": page = "crash"; break;
                case "rds": page = "connectivity_rds"; break;
                // An unknown or empty part opens the summary.
                default: page = null; break;
            }
            // Only one details window is kept. The previous one loses its content and closes
            // before the new one is made.
            if (global_data.result_summary_obj != null)
            {
                global_data.result_summary_obj.Content = null;
                global_data.result_summary_obj.Close();
            }
            global_data.result_summary_obj = page == null ? new details() : new details(page);
            global_data.result_summary = global_data.result_summary_obj.Content;
            foreach (Window window in Application.Current.Windows)
            {
                if (window is MainWindow)
                {
                    MainWindow mainWindow = (MainWindow)window;
                    mainWindow.unhighlight_background();
                    mainWindow.highlight_background(mainWindow.view_details);
                    // The scan content is saved before the frame switches to the details, so it
                    // can be shown again later.
                    global_data.scanning_image_content = mainWindow.frame1.Content;
                    global_data.main_frame_content = "view_details";
                    mainWindow.frame1.Content = global_data.result_summary;
                    mainWindow.home.Visibility = Visibility.Visible;
                }
            }
            // The click is marked handled so it stops bubbling here.
            e.Handled = true;
        }
    }
}
