/*
 * Builds the dialog for a request still awaiting a decision: it lists up to the two newest entries
 * from global_data.requestHistory and offers to cancel the request or close the dialog.
 * InitializeHistoryView runs first and may raise panel_size. The constructor then multiplies
 * panel_size by history_count, capped at 2, to grow the window, grid and history panel and to push
 * both buttons down. Cancelling signals CANCEL_REQUEST_STARTED, runs RaiseSoftwareRequest with
 * CANCEL_REQUEST on a BackgroundWorker and closes the window; the worker signals again with
 * success or failure.
 */
namespace selfserviceportal 
{
    using System;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    
    /// <summary>
    /// Interaction logic for requested_info.xaml
    /// </summary>
    public partial class requested_info:UserControl {
        protected int _rtnValue = 0; 
		public int RtnValue{
			get	{ return _rtnValue;}
			set	{ _rtnValue = value;}
		}
        /// <summary>
        /// Maximum shown software name length including "..." (47 characters plus the suffix).
        /// InitializeHistoryView also uses it as the first panel_size step and as that step's
        /// threshold.
        /// </summary>
        const int swName_request_cancel_size = 50;
        /// <summary>
        /// Characters per history reason row; a reason over 130 characters is cut to two full rows
        /// plus "...".
        /// </summary>
        const int reason_text_length = 65;
        /// <summary>
        /// Sent as the reason in Cancelworker_DoWork; no code in this class changes it from the
        /// initial single space.
        /// </summary>
        private string request_reason_string = " ";
        /// <summary>
        /// Copied from software_catalog.cancel_error so the worker can show it after the window has
        /// closed.
        /// </summary>
        private string cancel_error_message = " ";
        /// <summary>
        /// Counts requests, not responses as in the rejected view. The constructor caps it at 2
        /// before using it as a layout multiplier.
        /// </summary>
        int history_count = global_data.requestHistory.Request_count;
        /// <summary>
        /// Height per history entry. InitializeHistoryView raises it to 50 and then 70, and the
        /// constructor adds 30 more when two entries are shown.
        /// </summary>
        int panel_size = 30;

		public requested_info()
		{
			this.InitializeComponent();
            // Must come before the sizing below, because it changes panel_size.
            InitializeHistoryView();
            Heading.Content = global_data.swName_heading + " : ";
            if (global_data.swName_request_cancel.Length > swName_request_cancel_size)
            {
                SwName.Text = global_data.swName_request_cancel.Substring(0, swName_request_cancel_size - 3) + "...";
            }
            else
            {
                SwName.Text = global_data.swName_request_cancel;
            }
            SwName.ToolTip = global_data.swName_request_cancel;
            Cancel_Request.Content = global_data.cancelrequest;
            Close.Content = global_data.close;
            cancel_error_message = software_catalog.cancel_error;
            // At most two entries are displayed, so the multiplier stays at 2 or below. Unlike the
            // rejected view, a count of 0 adds no extra height.
            if (history_count >= global_data.MAX_REQUEST_COUNT)
            {
                history_count = 2;
            }
            // Two entries need more room per entry: for example, panel_size 70 becomes 100, and
            // the window grows by 2 * 100 = 200.
            if(history_count >= 2)
                panel_size = panel_size + 30;

            
                // Window, grid and history panel grow by the same amount, and Cancel_Request and
                // Close move down by it to stay below the list.
                this.Height += history_count * panel_size;
                requested_info_grid.Height = requested_info_grid.Height + (history_count * panel_size);
                Historypanel.Height = Historypanel.Height + (history_count * panel_size);
                Thickness margin1 = Cancel_Request.Margin;
                margin1.Top = margin1.Top + (history_count * panel_size);
                Cancel_Request.Margin = margin1;
            Style Cancel_Request_Button = (Style)Application.Current.Resources["Cancel_request_Button"];
            Cancel_Request.Style = Cancel_Request_Button;
                Thickness margin2 = Close.Margin;
                margin2.Top = margin2.Top + (history_count * panel_size);
                Close.Margin = margin2;
            Style Close_Button = (Style)Application.Current.Resources["CloseButton"];
            Close.Style = Close_Button;
            Close.Focus();
		}
        /// <summary>
        /// Adds rows to Historypanel for up to the two newest requests, newest first: a heading,
        /// the requested time, the reason on one or two rows, the responded time when present, and
        /// a blank spacer.
        /// </summary>
        public void InitializeHistoryView() /* Displays latest request history */
        {
            int max_history_value = global_data.requestHistory.Request_count;
            int min_wistory_value = 0;
            /* determine history list starting value based on history events occurred and history event count */
            min_wistory_value = global_data.requestHistory.Request_count < 2 ? 0
                       : global_data.requestHistory.Request_count - 2;

            // Request_count 5 shows entries 5 and 4, Request_count 1 shows only entry 1, and
            // Request_count 0 shows none. Arrays are read at i - 1 because entry numbers start at
            // 1.
            for (int i = max_history_value; i > min_wistory_value; i--) {
                String labelContent = global_data.raiserequestbuttonName + " " + i.ToString();
                StackPanel sp = new StackPanel();
                sp.Orientation = Orientation.Horizontal;
                Historypanel.Children.Add(sp);
                sp.Children.Add(new Label() { Content = labelContent, Name = "Request_label", FontWeight = FontWeights.Bold });
                if (global_data.requestHistory.RequestAt != null)
                {
                    String time1 = global_data.requestHistory.RequestAt[i - 1];
                    StackPanel sp1 = new StackPanel();
                    sp1.Orientation = Orientation.Horizontal;
                    Historypanel.Children.Add(sp1);
                    sp1.Children.Add(new Label() { Content = global_data.requested_time + " :", Name = "Request_time_label", HorizontalContentAlignment = System.Windows.HorizontalAlignment.Right, VerticalContentAlignment = System.Windows.VerticalAlignment.Center, Width = 100, Height = 35 });
                    sp1.Children.Add(new Label() { Content = time1, Name="Request_time_value",VerticalContentAlignment = System.Windows.VerticalAlignment.Center,Height =35});
                    BrushConverter converter1 = new BrushConverter();
                    sp1.Background = (Brush)converter1.ConvertFromString("#05000000");
                }

                if (global_data.requestHistory.Request_Reason != null)
                {
                    String reason = global_data.requestHistory.Request_Reason[i - 1];
                    StackPanel sp3 = new StackPanel();
                    sp3.Orientation = Orientation.Horizontal;
                    Historypanel.Children.Add(sp3);
                    String firstLine = string.Empty;
                    String secondLine = string.Empty;
                    // A 100-character reason splits into rows of 65 and 35 characters. A
                    // 140-character one gives 65, then characters 65 to 129 plus "...". The
                    // tooltip keeps the full text.
                    if (reason.Length > reason_text_length)
                    {
                        firstLine = reason.Substring(0, reason_text_length);
                        if (reason.Length > (reason_text_length * 2))
                            secondLine = reason.Substring(reason_text_length, reason_text_length)+"...";
                        else
                            secondLine = reason.Substring(reason_text_length);
                    }
                    else
                        firstLine = reason;
                    sp3.Children.Add(new Label() { Content = global_data.reason + " :", Name = "Request_reason_label", HorizontalContentAlignment = System.Windows.HorizontalAlignment.Right, VerticalContentAlignment = System.Windows.VerticalAlignment.Center, Width = 100, Height = 30 });
                    sp3.Children.Add(new Label() { Content = firstLine, Name = "Request_reason_value",ToolTip = reason, VerticalContentAlignment = System.Windows.VerticalAlignment.Center, Height = 30 });
                    /* caution - this height will impact position of text below - row below text) */
                    if (secondLine.Length > 0)
                    {
                        StackPanel sp5 = new StackPanel();
                        sp5.Orientation = Orientation.Horizontal;
                        sp5.Children.Add(new Label() { Content = " ", HorizontalContentAlignment = System.Windows.HorizontalAlignment.Right, Width = 100, VerticalContentAlignment = System.Windows.VerticalAlignment.Center, Height = 30 });
                        sp5.Children.Add(new Label() { Content = secondLine, Name = "Request_reason_value_1", ToolTip = reason, VerticalContentAlignment = System.Windows.VerticalAlignment.Center, Height = 30 });
                        Historypanel.Children.Add(sp5);
                        BrushConverter converter2 = new BrushConverter();
                        sp5.Background = (Brush)converter2.ConvertFromString("#05000000");
                        // panel_size only grows and is shared by every entry: the first step takes
                        // 30 to 50 and any later step takes it to 70.
                        panel_size = panel_size >= swName_request_cancel_size ? 70 : swName_request_cancel_size;
                    }
                    BrushConverter converter3 = new BrushConverter();
                    sp3.Background = (Brush)converter3.ConvertFromString("#05000000");
                }
               
                // Only requests that already have a response, meaning RespondedAt holds at least i
                // entries, get a responded row.
                if (global_data.requestHistory.RespondedAt != null && i <= global_data.requestHistory.RespondedAt.Length)
                {
                    panel_size = panel_size >= swName_request_cancel_size ? 70 : swName_request_cancel_size;
                    String time2 = global_data.requestHistory.RespondedAt[i - 1];
                    StackPanel sp2 = new StackPanel();
                    sp2.Orientation = Orientation.Horizontal;
                    Historypanel.Children.Add(sp2);
                    sp2.Children.Add(new Label() { Content = global_data.responded_time + " :", Name = "Respond_time_label",VerticalContentAlignment = System.Windows.VerticalAlignment.Center,Height =30});
                    sp2.Children.Add(new Label() { Content = time2, Name = "Respond_time_value", VerticalContentAlignment = System.Windows.VerticalAlignment.Center, Height = 30 });
                    BrushConverter converter4 = new BrushConverter();
                    sp2.Background = (Brush)converter4.ConvertFromString("#05000000");
                }
                StackPanel sp4 = new StackPanel();
                sp4.Orientation = Orientation.Horizontal;
                Historypanel.Children.Add(sp4);
                sp4.Children.Add(new Label() { Content = "  ", Name = "empty_label" });
            }
        }
        /// <summary>
        /// Runs on a worker thread after the window is gone, so it reads only fields. A non-zero
        /// RaiseSoftwareRequest result shows the error box and reports CANCEL_REQUEST_FAILED;
        /// otherwise CANCEL_REQUEST_SUCCESS is reported. The status is stored before
        /// Request_cancel_notify is signalled.
        /// </summary>
        private void Cancelworker_DoWork(object Sender, DoWorkEventArgs e)
        {
            if (SoftwareConfig.RaiseSoftwareRequest(global_data.gv_CursessionID, global_data.curapprovePackType, global_data.curapprovePackId, request_reason_string, software_catalog.CANCEL_REQUEST, "--") != 0)
            {
                MessageBox.Show(cancel_error_message, global_data.info_heading, MessageBoxButton.OK, MessageBoxImage.Error); 
                software_catalog.Request_cancel_RtnValue = software_catalog.CANCEL_REQUEST_FAILED;
                global_data.Request_cancel_notify.Set();
                return;
            }
                software_catalog.Request_cancel_RtnValue = software_catalog.CANCEL_REQUEST_SUCCESS;
                global_data.Request_cancel_notify.Set();
        }
        /// <summary>
        /// Empty; DoWork reports the result itself.
        /// </summary>
        private void Cancelworker_RunCompleted(object Sender, RunWorkerCompletedEventArgs e) { }

        private void Cancel_Request_Click(object sender, RoutedEventArgs e)
        {
            /* call api to cancel request */
            software_catalog.Request_cancel_RtnValue = software_catalog.CANCEL_REQUEST_STARTED;
            // STARTED is stored and signalled before the worker is created, so it comes ahead of
            // the worker's own status. No confirmation is asked before cancelling.
            global_data.Request_cancel_notify.Set();

            BackgroundWorker cancelworker = new BackgroundWorker();
            cancelworker.WorkerSupportsCancellation = true;
            cancelworker.DoWork += new DoWorkEventHandler(Cancelworker_DoWork);
            cancelworker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(Cancelworker_RunCompleted);
            // A newly created worker is never busy, so this branch always starts it.
            if (!cancelworker.IsBusy)
            {
                cancelworker.RunWorkerAsync();
            }
            else
            {
                Console.WriteLine("Exception");
            }
            dclogger.InfoLog("Cancel_Request_Click : cancelworker thread started..");
            // Closing the window leaves the worker running; its outcome arrives through
            // Request_cancel_notify.
            System.Windows.Window parentWindow2 = System.Windows.Window.GetWindow(this);
            parentWindow2.Close();
        }

        /// <summary>
        /// Closes the hosting window without cancelling the request or signalling anything.
        /// </summary>
        private void Close_Click(object sender, RoutedEventArgs e)
        {
            Window parentWindow = Window.GetWindow(this);
            parentWindow.Close();
        }
    }
}
