using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace agent_troubleshooting_tool
{
    /// <summary>
    /// The text view of a scan: runs the steps one after another, each on a background worker,
    /// and shows each step's result on its row.
    /// </summary>
    public partial class scanning
    {
        /// <summary>The steps in the order they run; the names are those of running.</summary>
        private static readonly string[] steps = { "agent", "tcp", "image", "http_dc", "http_dist", "wmi", "ad", "service", "crash" };
        /// <summary>The row (and result key) of each step.</summary>
        private static readonly Dictionary<string, string> stepRow = new Dictionary<string, string>
        {
            { "agent", "agent" }, { "tcp", "ns" }, { "image", "os" }, { "http_dc", "dc" }, { "http_dist", "dist" },
            { "wmi", "wmi" }, { "ad", "ad" }, { "service", "service" }, { "crash", "crash" }
        };

        BackgroundWorker agentWorker = new BackgroundWorker();
        BackgroundWorker MyWorker = new BackgroundWorker();
        BackgroundWorker imageWorker = new BackgroundWorker();
        BackgroundWorker http_dcWorker = new BackgroundWorker();
        BackgroundWorker http_distWorker = new BackgroundWorker();
        BackgroundWorker wmiWorker = new BackgroundWorker();
        BackgroundWorker adWorker = new BackgroundWorker();
        BackgroundWorker serviceWorker = new BackgroundWorker();
        BackgroundWorker crashWorker = new BackgroundWorker();
        BackgroundWorker http_dcbw = new BackgroundWorker();
        BackgroundWorker http_distbw = new BackgroundWorker();
        BackgroundWorker wmibw = new BackgroundWorker();
        BackgroundWorker adbw = new BackgroundWorker();
        BackgroundWorker servicebw = new BackgroundWorker();

        /// <summary>The outcome an inner worker leaves for the outer one waiting on it.</summary>
        string Result;
        /// <summary>The step that runs now.</summary>
        string running;
        string error;
        int failed, warnings;
        string first_error, first_warning;
        readonly BrushConverter converter = new BrushConverter();

        public scanning()
        {
            InitializeComponent();
            foreach (string step in steps)
            {
                ((Button)FindName(stepRow[step])).Content = StepCaption(stepRow[step]);
            }
        }

        private static string StepCaption(string row)
        {
            switch (row)
            {
                case "agent": return global_data.scanning_home_textBlock1_retrieve;
                case "ns": return global_data.scanning_home_textBlock1_NSconn;
                case "os": return global_data.scanning_home_textBlock1_agentID;
                case "dc": return global_data.scanning_home_textBlock1_DCconn;
                case "dist": return global_data.scanning_home_textBlock1_DSconn;
                case "wmi": return global_data.scanning_home_textBlock1_WMIconn;
                case "ad": return global_data.scanning_home_textBlock1_ADconn;
                case "service": return global_data.scanning_home_textBlock1_agentservice;
                default: return global_data.scanning_home_textBlock1_agentbinary;
            }
        }

        /// <summary>
        /// Starts the step after the one that ran last; after the last step the view shows its
        /// end state. Nothing starts once the scan is stopped.
        /// </summary>
        public void scan_nextComponent()
        {
            if (global_data.is_stopped != "no")
            {
                return;
            }
            int next = running == null ? 0 : Array.IndexOf(steps, running) + 1;
            if (next >= steps.Length)
            {
                show_end_state();
                return;
            }
            running = steps[next];
            ((Button)FindName(stepRow[running])).Content = StepCaption(stepRow[running]) + " ...";
            switch (running)
            {
                case "agent": check_agent(); break;
                case "tcp": check_tcp(); break;
                case "image": check_image(); break;
                case "http_dc": check_http_dc(); break;
                case "http_dist": check_http_dist(); break;
                case "wmi": check_wmi(); break;
                case "ad": check_ad(); break;
                case "service": check_service(); break;
                case "crash": check_crashInfo(); break;
            }
            // With the distribution server's route on, no worker starts for it.
            if (running == "http_dist" && global_data.isDSRouteEnabled.Equals("true"))
            {
                scan_nextComponent();
            }
        }

        // These four serve the image view's steps too: each works for the worker that runs it.
        internal void agentWorker_DoWork(object Sender, DoWorkEventArgs e)
        {
            system_info.agentbw_DoWork(Sender, e);
            if ("Failure".Equals(e.Result))
            {
                global_data.errors["agent"] = global_data.siv_errmsg_agent;
            }
        }

        internal void MyWorker_DoWork(object Sender, DoWorkEventArgs e)
        {
            e.Result = ScanSteps.Tcp((BackgroundWorker)Sender);
            e.Cancel = e.Result == null;
        }

        internal void imageWorker_DoWork(object Sender, DoWorkEventArgs e)
        {
            e.Result = ScanSteps.Image((BackgroundWorker)Sender);
            e.Cancel = e.Result == null;
        }

        /// <summary>
        /// The crash page's work; a Warning when the counters show that the agent's jobs crash.
        /// </summary>
        internal void crashWorker_DoWork(object Sender, DoWorkEventArgs e)
        {
            crash_count.agentbw_DoWork(Sender, e);
            if ("Success".Equals(e.Result) && global_data.if_crash)
            {
                global_data.warnings["crash"] = global_data.siv_warnmsg_crash;
                e.Result = "Warning";
            }
        }

        private void http_dcWorker_DoWork(object Sender, DoWorkEventArgs e)
        {
            http_dcbw.DoWork += http_dcbw_DoWork;
            http_dcbw.RunWorkerCompleted += http_dcbw_RunCompleted;
            lock (ScanSteps.ServiceAnswerLock)
            {
                e.Result = ScanSteps.RunAndWait(http_dcWorker, http_dcbw, TakeResult);
            }
            e.Cancel = e.Result == null;
        }

        private string TakeResult()
        {
            string result = Result;
            Result = null;
            return result;
        }

        private void agentWorker_RunCompleted(object Sender, RunWorkerCompletedEventArgs e) { StepCompleted("agent", e); }
        private void MyWorker_RunCompleted(object Sender, RunWorkerCompletedEventArgs e) { StepCompleted("ns", e); }
        private void imageWorker_RunCompleted(object Sender, RunWorkerCompletedEventArgs e) { StepCompleted("os", e); }
        private void crashWorker_RunCompleted(object Sender, RunWorkerCompletedEventArgs e) { StepCompleted("crash", e); }

        private void http_dcWorker_RunCompleted(object Sender, RunWorkerCompletedEventArgs e)
        {
            if (!e.Cancelled && e.Result.ToString() == "Success" && global_data.dc_dnsWarning)
            {
                global_data.warnings["dc"] = "Check DNS Mapping";
                e = new RunWorkerCompletedEventArgs("Warning", null, false);
            }
            StepCompleted("dc", e);
        }

        /// <summary>
        /// Shows a finished step's result and starts the next one (not after a stop).
        /// </summary>
        private void StepCompleted(string row, RunWorkerCompletedEventArgs e)
        {
            if (e.Cancelled || global_data.is_stopped != "no")
            {
                return;
            }
            update_result_inUI(row, e.Result.ToString());
            update_treeViewIconValue(row, e.Result.ToString());
            scan_nextComponent();
        }

        /// <summary>
        /// Shows a step's result on its row and counts failures and warnings.
        /// </summary>
        public void update_result_inUI(string row, string result)
        {
            string shown = result == "Failed" ? "Failure" : result;
            Button rowButton = (Button)FindName(row);
            rowButton.Content = StepCaption(row) + " : " + shown;
            rowButton.Foreground = (Brush)converter.ConvertFromString(shown == "Success" ? "#13b04c" : shown == "Failure" ? "#ff0000" : shown == "Warning" ? "#f58a00" : "Gray");
            if (shown == "Failure")
            {
                failed++;
                first_error = first_error ?? row;
            }
            else if (shown == "Warning")
            {
                warnings++;
                first_warning = first_warning ?? row;
            }
        }

        public void update_treeViewIconValue(string row, string result)
        {
            ScanSteps.SetTreeViewIcon(row, result);
        }

        /// <summary>
        /// After a stop: the running step shows as stopped, and a new scan can start.
        /// </summary>
        public void update_stop_inUI()
        {
            if (running != null)
            {
                Button rowButton = (Button)FindName(stepRow[running]);
                rowButton.Content = StepCaption(stepRow[running]) + " : stopped";
                rowButton.Foreground = Brushes.Gray;
            }
            stop.Visibility = Visibility.Collapsed;
            Rescan.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// After the last step: the counts of failures and warnings, which open the first of
        /// them, and the way to the details.
        /// </summary>
        private void show_end_state()
        {
            stop.Visibility = Visibility.Collapsed;
            Rescan.Visibility = Visibility.Visible;
            ViewDetails.Visibility = Visibility.Visible;
            summary.Content = "[ " + (failed == 0 ? global_data.scanning_btn_noerrs : failed + " " + (failed == 1 ? global_data.scanning_btn_err : global_data.scanning_btn_errs)) + " ]";
            summary.Foreground = (Brush)converter.ConvertFromString(failed == 0 ? "#13b04c" : "#ff0000");
            summary.Tag = first_error;
            warning.Content = "[ " + (warnings == 0 ? global_data.scanning_btn_nowarns : warnings + " " + (warnings == 1 ? global_data.scanning_btn_warn : global_data.scanning_btn_warns)) + " ]";
            warning.Foreground = (Brush)converter.ConvertFromString(warnings == 0 ? "#13b04c" : "#f58a00");
            warning.Tag = first_warning;
            summary.Visibility = Visibility.Visible;
            warning.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// A new text view of a scan that has ended or was stopped: its rows from the results.
        /// </summary>
        public void display_results()
        {
            stop.Content = global_data.scanning_btn_stop;
            stop.ToolTip = global_data.scanning_btn_stop_tooltip;
            Rescan.Content = global_data.btn_rescan;
            Rescan.ToolTip = global_data.btn_rescan_tooltip;
            home.ToolTip = global_data.scanning_btn_home_tooltip;
            image_view.ToolTip = global_data.scanning_btn_imgview_tooltip;
            ViewDetails.Content = global_data.scanning_btn_viewdetails;
            ViewDetails.ToolTip = global_data.scanning_btn_viewdetails_tooltip;
            warning.ToolTip = global_data.scanning_btn_viewdetails_tooltip;
            summary.ToolTip = global_data.scanning_btn_viewdetails_tooltip;
            textBlock2.Text = global_data.scanning_textBlock2;
            textBlock3.Text = global_data.scanning_textBlock3;
            foreach (string row in stepRow.Values)
            {
                string iconKey = row == "agent" ? "sys_info" : row == "os" ? "img_info" : row == "ns" ? "ns_client" : row;
                int icon;
                global_data.treeview_icons.TryGetValue(iconKey, out icon);
                if (icon == 1 || icon == -1 || icon == 3)
                {
                    update_result_inUI(row, icon == 1 ? "Success" : icon == -1 ? "Failure" : "Warning");
                }
            }
            if (global_data.is_stopped == "yes")
            {
                update_stop_inUI();
            }
            else
            {
                show_end_state();
            }
        }
    }
}
