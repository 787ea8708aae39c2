/*
 * Builds the dialog for a rejected software request: it lists the newest one or two entries from
 * global_data.requestHistory, sizes the window to fit them, and lets the user resend the request
 * with a new reason or close. InitializeHistoryView must run before the constructor's layout code,
 * because it raises panel_size, which the constructor multiplies by history_count to grow the
 * window, grid and history panel and to push the buttons down. When Respond_count reaches
 * MAX_REQUEST_COUNT, the reason input and resend button are hidden. A resend stores the reason,
 * signals RESEND_REQUEST_STARTED, runs RaiseSoftwareRequest on a BackgroundWorker and closes the
 * window, and the worker then signals its outcome.
 */
namespace selfserviceportal 
{
    using System;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Media;
    
    /// <summary>
    /// Interaction logic for rejected_resend.xaml
    /// </summary>
    public partial class rejected_resend:UserControl{
        protected int _rtnValue = 0; 
		public int RtnValue{
			get	{ return _rtnValue;}
			set	{ _rtnValue = value;}
        }
        /// <summary>
        /// Height given up when the reason label, reason box, resend button and note are hidden. It
        /// is subtracted from the window, the grid, the history panel margin and the Close margin
        /// so that the empty space closes up.
        /// </summary>
        const int text_box_top_size = 120;
        /// <summary>
        /// Characters per history reason row. A longer reason wraps to a second row, and one longer
        /// than twice this (118) is cut to 56 more characters plus "...".
        /// </summary>
        const int reason_text_length = 59;
        /// <summary>
        /// Captured in Resend_Request_Click before the window closes, and read later by
        /// rerequestworker_DoWork on the worker thread.
        /// </summary>
        private string request_reason_string = " ";
        /// <summary>
        /// Copied from software_catalog.resend_error in the constructor, so DoWork can show it
        /// after the window has closed.
        /// </summary>
        private string resend_error_message= " ";
        /// <summary>
        /// Holds the number of responses, not requests. Field initialisers run before the
        /// constructor, so InitializeHistoryView sees this raw value. The constructor later sets it
        /// to 2 or raises 0 to 1 before using it as a multiplier.
        /// </summary>
        private int history_count= global_data.requestHistory.Respond_count;
        /// <summary>
        /// Height reserved per history entry. InitializeHistoryView bumps it to 50 and then 80 when
        /// an entry needs a second reason row or a responded-time row.
        /// </summary>
        int panel_size = 30;
        /// <summary>
        /// Maximum shown length of the software name, including the "..." suffix: a 60-character
        /// name becomes its first 48 characters plus "...", which is 51.
        /// </summary>
        int swName_request_cancel_size = 51;
        /// <summary>
        /// Default border of the reason box. It is reapplied on each resend click, so an earlier
        /// red error border disappears when the user retries.
        /// </summary>
        Color Bordercolor = (Color)ColorConverter.ConvertFromString("#81A7A7B1");
		public rejected_resend()
		{
			this.InitializeComponent();
            // Must run before the sizing below: it adds the history rows and may raise panel_size,
            // which the height and margin arithmetic depends on.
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
            // The tooltip always carries the full name, so truncation hides nothing.
            SwName.ToolTip = global_data.swName_request_cancel;
            Reason.Text = global_data.reason;
            // The red asterisk marks the reason as required; Resend_Request_Click refuses an empty
            // box.
            Run star_run = new Run(" * ");
            star_run.Foreground = Brushes.Red;
            Reason.Inlines.Add(star_run);
            Reason.Inlines.Add(": ");
            Resend_Request.Content = global_data.resendrequest;
            Style Request_btn = (Style)Application.Current.Resources["Send_request_Button"];
            Resend_Request.Style = Request_btn;
            Close.Content = global_data.close;
            Style Close_btn = (Style)Application.Current.Resources["CloseButton"];
            Close.Style = Close_btn;
            resend_error_message = software_catalog.resend_error;
            reason_content.BorderBrush = new SolidColorBrush(Bordercolor);
            Resend_Request.Focus();
            // Once the responses reach the limit, no resend is offered: the input controls are
            // hidden and their space is removed from the layout.
            if (history_count >= global_data.MAX_REQUEST_COUNT)
            {
                // Two entries are laid out here. InitializeHistoryView also shows two entries when
                // both counts are at the limit.
                history_count = 2;
                Reason.Visibility = Visibility.Hidden;
                reason_content.Visibility = Visibility.Hidden;
                Resend_Request.Visibility = Visibility.Hidden;
                note.Visibility = Visibility.Hidden;
                // history_count was just set to 2, so this branch adds 30; for example, a
                // panel_size of 50 becomes 80.
                if (history_count < 2)
                    panel_size += 0;
                else
                    panel_size += 30;  
                // Shrinks by the hidden input area and grows by the history: with panel_size 80,
                // the height changes by -120 + 2 * 80 = +40.
                this.Height = this.Height - text_box_top_size + (history_count * panel_size);
                rejected_resend_grid.Height = rejected_resend_grid.Height - text_box_top_size + (history_count * panel_size);
                Historypanel.Height = Historypanel.Height + (history_count * panel_size);
                Thickness margin = Historypanel.Margin;
                margin.Top = margin.Top - text_box_top_size;
                Historypanel.Margin = margin;
                Thickness margin2 = Close.Margin;
                margin2.Top = margin2.Top - text_box_top_size + (history_count * panel_size);
                // Centres Close horizontally, since the resend button beside it is hidden. The
                // right margin is half the control width minus half the button width.
                margin2.Right = this.Width / 2 - Close.Width / 2;
                Close.Margin = margin2;
            }
            else
            {
                // Ensures that at least one panel of space is added even when nothing has been
                // responded to yet.
                if (history_count == 0)
                    history_count = 1;
                note.Text = software_catalog.reject_note;
                    // Window, grid and history panel grow by the same amount, and both buttons
                    // move down by it to stay below the history. For example, one entry with
                    // panel_size 50 adds 50.
                    this.Height += history_count * panel_size;
                    rejected_resend_grid.Height = rejected_resend_grid.Height + (history_count * panel_size);
                    Historypanel.Height = Historypanel.Height + (history_count * panel_size);
                    Thickness margin1 = Resend_Request.Margin;
                    margin1.Top = margin1.Top + (history_count * panel_size);
                    Resend_Request.Margin = margin1;
                    Thickness margin2 = Close.Margin;
                    margin2.Top = margin2.Top + (history_count * panel_size);
                    Close.Margin = margin2;
                // Prefills the reason box with the reason at index history_count - 1 so the user
                // can edit it for the resend; with one response, that is Request_Reason[0].
                if (history_count > 0 && global_data.requestHistory.Request_Reason != null && global_data.requestHistory.Request_Reason[history_count - 1] != null)
                {
                    reason_content.Document.Blocks.Clear();
                    reason_content.Document.Blocks.Add(new Paragraph(new Run(global_data.requestHistory.Request_Reason[history_count - 1])));
                }
            }
		}
        /// <summary>
        /// Appends rows to Historypanel for the newest requests, newest first. Entry numbers start
        /// at 1, so the requestHistory arrays are read at i - 1.
        /// </summary>
        public void InitializeHistoryView() /* Displays latest request history */
        {
            int i = global_data.requestHistory.Request_count;
            int j;
            /* determine history list starting value based on history events occurred and history event count */
            if (history_count >= global_data.MAX_REQUEST_COUNT && i >= global_data.MAX_REQUEST_COUNT)
                j = global_data.requestHistory.Request_count - 2;
            else
                j = global_data.requestHistory.Request_count - 1;

            for ( ; i > j; i--) 
            {
                // Heading row: the request button caption followed by the entry number.
                String labelContent = global_data.raiserequestbuttonName + " " + i.ToString();
                StackPanel sp = new StackPanel();
                sp.Orientation = Orientation.Horizontal;
                Historypanel.Children.Add(sp);
                sp.Children.Add(new Label() { Content = labelContent, Name="Request_time_label" , FontWeight= FontWeights.Bold});
                if (global_data.requestHistory.RequestAt != null)
                {
                    String time1 = global_data.requestHistory.RequestAt[i - 1];
                    StackPanel sp1 = new StackPanel();
                    sp1.Orientation = Orientation.Horizontal;
                    Historypanel.Children.Add(sp1);
                    sp1.Children.Add(new Label() { Content = global_data.requested_time + " :", Name = "Request_time_label", HorizontalContentAlignment = System.Windows.HorizontalAlignment.Right, VerticalContentAlignment = System.Windows.VerticalAlignment.Center, Width = 110, Height = 30 });
                    sp1.Children.Add(new Label() { Content = time1, Name="Request_time_value" ,VerticalContentAlignment = System.Windows.VerticalAlignment.Center,Height =30});
                    BrushConverter converter1 = new BrushConverter();
                    sp1.Background = (Brush)converter1.ConvertFromString("#05000000");
                }
                 if (global_data.requestHistory.Request_Reason != null)
                {
                    String reason =  global_data.requestHistory.Request_Reason[i - 1];
                    StackPanel sp3 = new StackPanel();
                    sp3.Orientation = Orientation.Horizontal;
                    Historypanel.Children.Add(sp3);
                    String firstLine = string.Empty;
                    String secondLine = string.Empty;
                    // Splits a long reason into two rows, and the tooltip keeps the full text. A
                    // 100-character reason gives rows of 59 and 41 characters; a 130-character one
                    // gives 59, then characters 59 to 114 plus "...".
                    if (reason.Length > reason_text_length)
                    {
                        firstLine = reason.Substring(0, reason_text_length);
                        if (reason.Length > (reason_text_length*2))
                            secondLine = reason.Substring(reason_text_length, 56)+ "...";
                        else
                            secondLine = reason.Substring(reason_text_length);
                    }
                    else                
                        firstLine = reason;
                    sp3.Children.Add(new Label() { Content = global_data.reason + " :", Name = "Request_reason_label", HorizontalContentAlignment = System.Windows.HorizontalAlignment.Right, VerticalContentAlignment = System.Windows.VerticalAlignment.Center, Width = 110, Height = 30 });
                    sp3.Children.Add(new Label() { Content = firstLine, Name="Request_reason_value",ToolTip = reason, VerticalContentAlignment = System.Windows.VerticalAlignment.Center, Height = 30 });
                    if (secondLine.Length>0)
                    {
                        StackPanel sp5 = new StackPanel();
                        sp5.Orientation = Orientation.Horizontal;
                        sp5.Children.Add(new Label() { Content =" ", HorizontalContentAlignment = System.Windows.HorizontalAlignment.Right, Width = 110});
                        sp5.Children.Add(new Label() { Content = secondLine, Name = "Request_reason_value_1",ToolTip = reason });
                        Historypanel.Children.Add(sp5);
                        BrushConverter converter2 = new BrushConverter();
                        sp5.Background = (Brush)converter2.ConvertFromString("#05000000");
                        // panel_size is shared by all entries and only grows: the first bump takes
                        // 30 to 50 and any later bump takes it to 80. The constructor therefore
                        // reserves room for the tallest entry.
                        if (panel_size >= 50) panel_size = 80; else panel_size = 50;
                    }
                    BrushConverter converter3 = new BrushConverter();
                    sp3.Background = (Brush)converter3.ConvertFromString("#05000000");
                }
                 // The responded row appears only when RespondedAt holds at least i entries, so a
                 // request with no response yet shows no responded time.
                 if (global_data.requestHistory.RespondedAt != null && global_data.requestHistory.RespondedAt.Length>=i)
                 {
                     if (panel_size >= 50) panel_size = 80; else panel_size = 50;
                     String time2 = global_data.requestHistory.RespondedAt[i - 1];
                     StackPanel sp2 = new StackPanel();
                     sp2.Orientation = Orientation.Horizontal;
                     Historypanel.Children.Add(sp2);
                     sp2.Children.Add(new Label() { Content = global_data.responded_time + " :", Name = "Respond_time_label", HorizontalContentAlignment = System.Windows.HorizontalAlignment.Right, VerticalContentAlignment = System.Windows.VerticalAlignment.Center, Width = 110, Height = 30 });
                     sp2.Children.Add(new Label() { Content = time2, Name= "Respond_time_value" ,VerticalContentAlignment = System.Windows.VerticalAlignment.Center,Height = 30});
                     BrushConverter converter4 = new BrushConverter();
                     sp2.Background = (Brush)converter4.ConvertFromString("#05000000");
                 }
                         // Blank spacer row that separates this entry from the next.
                         StackPanel sp4 = new StackPanel();
                sp4.Orientation = Orientation.Horizontal;
                Historypanel.Children.Add(sp4);
                sp4.Children.Add(new Label() { Content = "  ", Name="empty_label"});
	        }
        }
        /// <summary>
        /// Replaces only the last match of Find, and returns Source unchanged when there is none.
        /// Used to drop the trailing newline of the reason box text, so "abc" followed by
        /// Environment.NewLine becomes "abc".
        /// </summary>
        public static string ReplaceLastOccurrence(string Source, string Find, string Replace)
        {
            int place = Source.LastIndexOf(Find);
            if (place == -1)
                return Source;

            string result = Source.Remove(place, Find.Length).Insert(place, Replace);
            return result;
        }

        /// <summary>
        /// Closes the hosting window without sending anything or signalling Request_cancel_notify.
        /// </summary>
        private void Close_Click(object sender, RoutedEventArgs e)
        {
            Window parentWindow = Window.GetWindow(this);
            parentWindow.Close();
        }
        /// <summary>
        /// Runs on a worker thread after the window has closed, so it uses only fields captured
        /// earlier, not controls. A non-zero result from RaiseSoftwareRequest counts as failure: an
        /// error box is shown and RESEND_REQUEST_FAILED is reported. Each outcome stores
        /// Request_cancel_RtnValue before signalling Request_cancel_notify, so the status is in
        /// place when the signal fires.
        /// </summary>
        private void rerequestworker_DoWork(object Sender, DoWorkEventArgs e)
        {
            if (SoftwareConfig.RaiseSoftwareRequest(global_data.gv_CursessionID, global_data.curapprovePackType, global_data.curapprovePackId, request_reason_string, software_catalog.RESEND_REQUEST, "--") != 0)
            {
                MessageBox.Show(resend_error_message, global_data.info_heading, MessageBoxButton.OK, MessageBoxImage.Error); 
                software_catalog.Request_cancel_RtnValue = software_catalog.RESEND_REQUEST_FAILED;
                global_data.Request_cancel_notify.Set();
                return;
            }
                software_catalog.Request_cancel_RtnValue = software_catalog.RESEND_REQUEST_SUCCESS;
                global_data.Request_cancel_notify.Set();
        }
        /// <summary>
        /// Nothing happens on completion; DoWork reports the result itself.
        /// </summary>
        private void rerequestworker_RunCompleted(object Sender, RunWorkerCompletedEventArgs e)
        {
        }
        /// <summary>
        /// Validates the reason, reports RESEND_REQUEST_STARTED, starts the worker and closes the
        /// window at once, without waiting for the result.
        /// </summary>
        private void Resend_Request_Click(object sender, RoutedEventArgs e)
        {
            // Clears any red error border left by an earlier empty submission.
            reason_content.BorderBrush = new SolidColorBrush(Bordercolor);
            TextRange textRange = new TextRange(reason_content.Document.ContentStart, reason_content.Document.ContentEnd);
            request_reason_string = ReplaceLastOccurrence(textRange.Text, Environment.NewLine, "");
            // Only a completely empty box is refused; text made only of spaces passes. The red
            // border is the only feedback, and nothing is signalled.
            if (string.Equals(request_reason_string, string.Empty))
            {
                reason_content.BorderBrush = Brushes.Red;
                return;
            }

            // STARTED is stored and signalled before the worker exists, so it always comes ahead
            // of the worker's own status.
            software_catalog.Request_cancel_RtnValue = software_catalog.RESEND_REQUEST_STARTED;
            global_data.Request_cancel_notify.Set();

            BackgroundWorker rerequestworker = new BackgroundWorker();
            rerequestworker.WorkerSupportsCancellation = true;
            rerequestworker.DoWork += new DoWorkEventHandler(rerequestworker_DoWork);
            rerequestworker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(rerequestworker_RunCompleted);
            // A newly created worker is never busy, so RunWorkerAsync is the branch taken.
            if (!rerequestworker.IsBusy)
            {
                rerequestworker.RunWorkerAsync();
            }
            else
            {
                Console.WriteLine("Exception");
            }
            dclogger.InfoLog("Resend_Request_Click : rerequestworker thread started..");

            // Closing the window does not stop the worker; its result arrives later through
            // Request_cancel_notify.
            Window parentWindow = Window.GetWindow(this);
            parentWindow.Close();
        }

        /// <summary>
        /// Keeps the trimmed reason below 255 characters. DeleteTextInRun(-1) removes the character
        /// before the caret within its run and returns the number removed. When it removes none,
        /// the caret moves one more position back from where it started and the delete is retried,
        /// until a character is removed or the start is reached. Each deletion raises TextChanged
        /// again, so pasted text is cut one character at a time until the trimmed length is under
        /// 255.
        /// </summary>
        private void reason_content_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextRange textRange = new TextRange(reason_content.Document.ContentStart, reason_content.Document.ContentEnd);
            if (textRange.Text.Trim().Length >= 255)
            {
                int offset = 0;
                TextPointer start = reason_content.CaretPosition;
                while (reason_content.CaretPosition.DeleteTextInRun(-1) == 0)
                {
                    TextPointer previous = start.GetPositionAtOffset((offset = offset - 1));
                    if (previous == null)
                        break;
                    reason_content.CaretPosition = previous;
                }
            }
        }
    }
}
