/*
 * Shows the history of a rejected software request and lets the user resend it with a new reason.
 * The constructor first builds history rows from global_data.requestHistory. It then sizes the
 * control from the entry count and from the panel_size those rows left behind; at the request
 * limit it hides the reason input and resend button instead. Resend_Request_Click checks the
 * reason, signals Request_cancel_notify with a started code, runs the request on a
 * BackgroundWorker and closes the window. The worker then signals again with a success or failure
 * code.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.ComponentModel;


namespace selfserviceportal
{
    /// <summary>
    /// Interaction logic for rejected_resend.xaml
    /// </summary>
    public partial class rejected_resend : UserControl 
    {
        /// <summary>
        /// Height of the reason input area, subtracted from the layout when that area is hidden at
        /// the request limit.
        /// </summary>
        private const int text_box_top_size = 120;
        /// <summary>
        /// Characters per reason label line; longer reasons wrap to a second line in
        /// InitializeHistoryView.
        /// </summary>
        private const int reason_text_length = 59;
        protected int _rtnValue;
        private string request_reason_string = " ";
        private string resend_error_message = " ";
        /// <summary>
        /// Taken from Respond_count when the control is built, so InitializeHistoryView sees this
        /// value before the constructor changes it to 1 or 2.
        /// </summary>
        private int history_count = global_data.requestHistory.Respond_count;
        /// <summary>
        /// Height added per history entry; InitializeHistoryView raises it to 50, then 80, for each
        /// wrapped reason or response row, and the limit branch adds 30 more.
        /// </summary>
        private int panel_size = 30;
        /// <summary>
        /// Longer names are cut to 48 characters plus an ellipsis, 51 in all, while the full name
        /// stays in the tooltip.
        /// </summary>
        private int swName_request_cancel_size = 51;

        System.Windows.Media.Color Bordercolor = (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#81A7A7B1");
             

        public int RtnValue
        {
            get { return _rtnValue; }
            set { _rtnValue = value; }
        }

        public rejected_resend()
        {
            InitializeComponent();
            // Runs before the sizing below because it can raise panel_size, which the height
            // arithmetic multiplies.
            InitializeHistoryView();

            Heading.Content = global_data.swName_heading + " : ";

            if (global_data.swName_request_cancel.Length > swName_request_cancel_size)
            {
                SwName.Text = global_data.swName_request_cancel.Substring(0, (swName_request_cancel_size - 3)) + "...";
            }
            else
            {
                SwName.Text = global_data.swName_request_cancel;
            }
            SwName.ToolTip = global_data.swName_request_cancel;
            // The reason label text gets a red asterisk and a colon appended as separate inlines.
            Reason.Text = global_data.reason;
            Run run = new Run(" * ");
            run.Foreground = Brushes.Red;

            Reason.Inlines.Add(run);
            Reason.Inlines.Add(": ");
            Resend_Request.Content = global_data.resendrequest;

            Style Style1 = (Style)App.Current.Resources["Send_request_Button"];
            Resend_Request.Style = Style1;
            Close.Content = global_data.close;

            Style Style2 = (Style)App.Current.Resources["CloseButton"];
            Close.Style = Style2;
            resend_error_message = software_catalog.resend_error;
            reason_content.BorderBrush = new SolidColorBrush(Bordercolor);

            Resend_Request.Focus();
            // At the request limit no further resend is offered: the input, button and note are
            // hidden, and two history entries are laid out.
            if (history_count >= global_data.MAX_REQUEST_COUNT)
            {
                history_count = 2;
                Reason.Visibility = System.Windows.Visibility.Hidden;
                reason_content.Visibility = System.Windows.Visibility.Hidden;
                Resend_Request.Visibility = System.Windows.Visibility.Hidden;
                note.Visibility = System.Windows.Visibility.Hidden;

                // Always true after the line above, so panel_size gains 30 here; for example 80
                // from the history view becomes 110.
                if (history_count >= 2)
                {
                    panel_size += 30;
                }
                // Removes the hidden input area and adds room for the entries; with panel_size 110
                // the height changes by -120 + 2 * 110 = +100.
                this.Height = this.Height - text_box_top_size + (history_count * panel_size);
                rejected_resend_grid.Height = rejected_resend_grid.Height - text_box_top_size + (history_count * panel_size);
                Historypanel.Height = Historypanel.Height + (history_count * panel_size);
                Thickness panel_margin = Historypanel.Margin, close_margin = Close.Margin;
                panel_margin.Top = panel_margin.Top - text_box_top_size;
                Historypanel.Margin = panel_margin;
                close_margin.Top = close_margin.Top - text_box_top_size + (history_count * panel_size);
                // Centres the close button horizontally now that it is the only button shown.
                close_margin.Right = this.Width / 2 - (Close.Width / 2);
                Close.Margin = close_margin;

            }
            else
            {
                // Reserves room for at least one entry even when nothing has been responded to
                // yet.
                if (history_count == 0)
                {
                    history_count += 1;
                }
                note.Text = software_catalog.reject_note;
                // The buttons move down by the same amount the control grows; for example one
                // entry at panel_size 50 pushes them 50 down.
                this.Height = this.Height + (history_count * panel_size);
                rejected_resend_grid.Height = rejected_resend_grid.Height + (history_count * panel_size);
                Historypanel.Height = Historypanel.Height + (history_count * panel_size);
                Thickness panel_caption_up_margin = Resend_Request.Margin, panel_caption_down_margin = Close.Margin;
                panel_caption_up_margin.Top = panel_caption_up_margin.Top + (history_count * panel_size);
                Resend_Request.Margin = panel_caption_up_margin;
                panel_caption_down_margin.Top = panel_caption_down_margin.Top + (history_count * panel_size);
                Close.Margin = panel_caption_down_margin;

                if (history_count > 0)
                {
                    if (global_data.requestHistory.Request_Reason != null)
                    {
                        // Prefills the input with the reason at index history_count - 1, so a
                        // resend starts from that earlier text.
                        if (global_data.requestHistory.Request_Reason[history_count - 1] != null)
                        {
                            reason_content.Document.Blocks.Clear();
                            reason_content.Document.Blocks.Add(new Paragraph(new Run(global_data.requestHistory.Request_Reason[history_count - 1])));
                        }
                    }
                }
            }
            

        }

        /// <summary>
        /// Adds history rows to Historypanel newest first: one request normally, or the latest two
        /// when both the response and request counts have reached MAX_REQUEST_COUNT. Each entry
        /// gets a title row, then request time, reason and response time rows when those arrays
        /// exist, and a blank spacer.
        /// </summary>
        public void InitializeHistoryView()
        {
            int request_count = global_data.requestHistory.Request_count;
            int i = 0;

            // i is the exclusive lower bound of the loop; for example, with Request_count 3 at the
            // limit, i is 1 and requests 3 and 2 are shown.
            if (history_count >= global_data.MAX_REQUEST_COUNT && request_count >= global_data.MAX_REQUEST_COUNT)
            {
                i = global_data.requestHistory.Request_count - 2;
            }
            else
            {
                i = global_data.requestHistory.Request_count - 1;
            }
            
            // Array indices are request_count - 1 because request numbers count from 1.
            for (; request_count > i; request_count--)
            {
                // 1. Request title
                string Request_Label = global_data.raiserequestbuttonName + " " + request_count;
                StackPanel sp1 = new StackPanel { Orientation = Orientation.Horizontal };
                Historypanel.Children.Add(sp1);
                sp1.Children.Add(new Label() { Content = Request_Label, Name = "Request_time_label", FontWeight = FontWeights.Bold });

                // 2. Request time
                if (global_data.requestHistory.RequestAt != null)
                {
                    string Request_time = global_data.requestHistory.RequestAt[request_count - 1];
                    StackPanel sp2 = new StackPanel { Orientation = Orientation.Horizontal };
                    Historypanel.Children.Add(sp2);
                    sp2.Children.Add(new Label()
                    {
                        Content = global_data.requested_time + " :",
                        Name = "Request_time_label",
                        HorizontalContentAlignment = HorizontalAlignment.Right,
                        VerticalContentAlignment = VerticalAlignment.Center,
                        Width = 110,
                        Height = 30
                    });

                    sp2.Children.Add(new Label()
                    {
                        Content = Request_time,
                        Name = "Request_time_value",
                        VerticalContentAlignment = VerticalAlignment.Center,
                        Height = 30
                    });
                    var bc = new BrushConverter();
                    sp2.Background = (Brush)bc.ConvertFromString("#05000000");
                }

                if (global_data.requestHistory.Request_Reason != null)
                {
                    // 3. Request reason
                    string Request_reason = global_data.requestHistory.Request_Reason[request_count - 1];
                    StackPanel sp3 = new StackPanel { Orientation = Orientation.Horizontal };
                    Historypanel.Children.Add(sp3);

                    string req_reason = string.Empty, req_reason1 = string.Empty;
                    // Wrap example: a 130-character reason shows characters 0 to 58 on the first
                    // line and 59 to 114 plus an ellipsis on the second; a 100-character reason
                    // shows its remaining 41 characters with no ellipsis.
                    if (Request_reason.Length > reason_text_length)
                    {
                        req_reason = Request_reason.Substring(0, reason_text_length);
                        if (Request_reason.Length > 118)
                        {
                            req_reason1 = Request_reason.Substring(reason_text_length, (56)) + "...";
                        }
                        else
                        {
                            req_reason1 = Request_reason.Substring(reason_text_length);
                        }
                    }
                    else
                    {
                        req_reason = Request_reason;
                    }

                    sp3.Children.Add(new Label()
                    {
                        Content = global_data.reason + " :",
                        Name = "Request_reason_label",
                        HorizontalContentAlignment = HorizontalAlignment.Right,
                        VerticalContentAlignment = VerticalAlignment.Center,
                        Width = 110,
                        Height = 30
                    });

                    sp3.Children.Add(new Label()
                    {
                        Content = req_reason,
                        Name = "Request_reason_value",
                        ToolTip = Request_reason,
                        VerticalContentAlignment = VerticalAlignment.Center,
                        Height = 30
                    });

                    if (req_reason1.Length > 0)
                    {
                        StackPanel sp3_3 = new StackPanel { Orientation = Orientation.Horizontal };
                        sp3_3.Children.Add(new Label()
                        {
                            Content = " ",
                            HorizontalContentAlignment = HorizontalAlignment.Right,
                            Width = 110
                        });

                        sp3_3.Children.Add(new Label()
                       {
                           Content = req_reason1,
                           Name = "Request_reason_value_1",
                           ToolTip = Request_reason
                       });

                        Historypanel.Children.Add(sp3_3);

                        var bc = new BrushConverter();
                        sp3_3.Background = (Brush)bc.ConvertFromString("#05000000");

                        // Raises the per-entry height for the extra line: 30 becomes 50, and any
                        // later raise gives 80, which is the cap.
                        panel_size = panel_size >= 50 ? 80 : 50;
                    }

                    var bcc = new BrushConverter();
                    sp3.Background = (Brush)bcc.ConvertFromString("#05000000");
                }

                // The length check keeps index request_count - 1 inside RespondedAt, so a request
                // with no response yet gets no response row.
                if (global_data.requestHistory.RespondedAt != null && global_data.requestHistory.RespondedAt.Length >= request_count)
                {
                    panel_size = panel_size >= 50 ? 80 : 50;

                    // 5. Respond time
                    string Respond_time = global_data.requestHistory.RespondedAt[request_count - 1];
                    StackPanel sp5 = new StackPanel { Orientation = Orientation.Horizontal };
                    Historypanel.Children.Add(sp5);
                    sp5.Children.Add(new Label()
                    {
                        Content = global_data.responded_time + " :",
                        Name = "Respond_time_label",
                        HorizontalContentAlignment = HorizontalAlignment.Right,
                        VerticalContentAlignment = VerticalAlignment.Center,
                        Width = 110,
                        Height = 30
                    });

                    sp5.Children.Add(new Label()
                    {
                        Content = Respond_time,
                        Name = "Respond_time_value",
                        VerticalContentAlignment = VerticalAlignment.Center,
                        Height = 30
                    });
                    var bc = new BrushConverter();
                    sp5.Background = (Brush)bc.ConvertFromString("#05000000");
                }

                // Empty row that separates one entry from the next.
                StackPanel sp4 = new StackPanel { Orientation = Orientation.Horizontal };
                Historypanel.Children.Add(sp4);
                sp4.Children.Add(new Label() { Content = "  ", Name = "empty_label" });

            }
        }

        /// <summary>
        /// Find must occur in Source: with no match LastIndexOf gives -1 and Remove throws. Only
        /// the last occurrence is replaced; earlier ones stay.
        /// </summary>
        public static string ReplaceLastOccurrence(string Source, string Find, string Replace)
        {
            int place = Source.LastIndexOf(Find);
            string result = Source.Remove(place, Find.Length).Insert(place, Replace);
            return result;
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            // Closes the hosting window, not only this control.
            Window requestcancelwindow = Window.GetWindow(this);
            requestcancelwindow.Close();            
        }

        /// <summary>
        /// Runs on a worker thread and sends the typed reason as a resend request; any non-zero
        /// return counts as failure. The result code is stored before Request_cancel_notify is set,
        /// so a thread woken by that event reads the final value.
        /// </summary>
        private void rerequestworker_DoWork(object Sender, DoWorkEventArgs e)
        {
            if (SoftwareConfig.RaiseSoftwareRequest(global_data.gv_CursessionID, global_data.curapprovePackType, global_data.curapprovePackId, request_reason_string, software_catalog.RESEND_REQUEST) != 0)
            {
                MessageBox.Show(resend_error_message, global_data.info_heading, MessageBoxButton.OK, MessageBoxImage.Error);
                software_catalog.Request_cancel_RtnValue = software_catalog.RESEND_REQUEST_FAILED;
                global_data.Request_cancel_notify.Set();
                return;
            }
            software_catalog.Request_cancel_RtnValue = software_catalog.RESEND_REQUEST_SUCCESS;
            global_data.Request_cancel_notify.Set();
        }

       private void rerequestworker_RunCompleted(object Sender, RunWorkerCompletedEventArgs e)
       {
           
       }

        private void Resend_Request_Click(object sender, RoutedEventArgs e)
        {
            // Resets the border that a previous empty submission turned red.
            reason_content.BorderBrush = new SolidColorBrush(Bordercolor);
            TextRange textRange = new TextRange(reason_content.Document.ContentStart, reason_content.Document.ContentEnd);
            // Drops the final line break in the document text, so a box with nothing typed
            // compares equal to string.Empty.
            request_reason_string = ReplaceLastOccurrence(textRange.Text, Environment.NewLine, "");
            if (String.Equals(request_reason_string, string.Empty))
            {
                reason_content.BorderBrush = Brushes.Red;
                return;
            }
            // First signal: tells the waiter the resend has begun; the worker signals a second
            // time with success or failure.
            software_catalog.Request_cancel_RtnValue = software_catalog.RESEND_REQUEST_STARTED;
            global_data.Request_cancel_notify.Set();
            BackgroundWorker rerequestworker = new BackgroundWorker();
            rerequestworker.WorkerSupportsCancellation = true;
            rerequestworker.DoWork += new DoWorkEventHandler(rerequestworker_DoWork);
            rerequestworker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(rerequestworker_RunCompleted);

            if (rerequestworker.IsBusy) Console.WriteLine("Exception");
            else
                rerequestworker.RunWorkerAsync();
            dclogger.InfoLog("Resend_Request_Click : rerequestworker thread started..");
            // The window closes right after the worker starts, so the outcome is reported only
            // through the result code and the error message box.
            Window requestcancelwindow = Window.GetWindow(this);
            requestcancelwindow.Close();
        }       

        /// <summary>
        /// Caps the reason below 255 characters after trimming. Each pass deletes one character
        /// before the caret. When the caret sits at a run boundary, DeleteTextInRun returns 0, so
        /// the caret steps back one position and tries again, stopping at the start of the
        /// document.
        /// </summary>
        private void reason_content_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextRange textRange = new TextRange(reason_content.Document.ContentStart, reason_content.Document.ContentEnd);
            String text1 = textRange.Text.Trim();
            // Each deletion changes the document and raises this handler again, so characters keep
            // being removed until the trimmed length drops below 255.
            if (text1.Length >= 255) //Max length is 255
            {
                var rewind = 0;
                while (reason_content.CaretPosition.DeleteTextInRun(-1) == 0)
                {
                    var previous = reason_content.CaretPosition.GetPositionAtOffset(rewind - 1);
                    if (previous == null)
                    {
                        break;
                    }
                    reason_content.CaretPosition = previous;
                }
            }          
        }
    }
}
