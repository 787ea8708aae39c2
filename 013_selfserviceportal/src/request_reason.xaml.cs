/*
 * Dialog content that collects a reason for requesting a software package and sends it through the
 * native RaiseSoftwareRequest call on a background worker. The constructor fills the labels from
 * global_data and software_catalog text and applies the button styles. Send_Request_Click
 * validates the reason, publishes REQUEST_STARTED through Request_cancel_notify, starts the worker
 * and closes the window. The worker stores REQUEST_SUCCESS or REQUEST_FAILED in
 * software_catalog.Request_cancel_RtnValue and sets the same event again, so the event is set once
 * before the native call and once after it. The reason box is kept under 255 trimmed characters
 * while typing.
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
    /// Interaction logic for request_reason.xaml
    /// </summary>
    public partial class request_reason : UserControl
    {
        /// <summary>
        /// Set on the UI thread before the worker starts; the worker reads it as the reason
        /// argument.
        /// </summary>
        private string request_reason_string = " ";
        private string request_error_message = " ";
        /// <summary>
        /// Default border colour for the reason box, restored at the start of each send attempt
        /// after an empty-reason red border.
        /// </summary>
        private Color Bordercolor = (Color)ColorConverter.ConvertFromString("#81A7A7B1");
        /// <summary>
        /// Example: a 60-character name is shown as its first 54 characters plus "...", 57
        /// characters in all, with the full name in the tooltip.
        /// </summary>
        private int swName_request_cancel_size = 57;
        protected int _rtnValue;
        public int RtnValue
        {
            get
            {
                return _rtnValue;
            }
            set { _rtnValue = value; }
        }

        #region [Constructors]
        public request_reason(int packmode = 0)
        {

            InitializeComponent();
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

            Reason.Text = global_data.reason;
            Run run1 = new Run(" * ");
            run1.Foreground = Brushes.Red;
            Reason.Inlines.Add(run1);
            Reason.Inlines.Add(": ");


            // Force-uninstall packs get the uninstall note; every other mode, including the
            // default 0, gets the request note.
            if (packmode != (int)software_catalog.pack_type.FORCEUNINSTALL)
                note.Text = software_catalog.request_note;
            else
                note.Text = software_catalog.request_uninstall_note;


            Send_Request.Content = global_data.sendrequest;
            Style send_req_resource = (Style)Application.Current.Resources["Send_request_Button"];
            Send_Request.Style = send_req_resource;
            Send_Request.Focus();
            Close.Content = global_data.close;
            Style closestyle = (Style)Application.Current.Resources["CloseButton"];
            Close.Style = closestyle;
            reason_content.BorderBrush = new SolidColorBrush(Bordercolor);
            // The worker shows this text in its error dialog when the native call fails.
            request_error_message = software_catalog.send_error;
        }

        /// <summary>
        /// Closes the hosting window without setting Request_cancel_RtnValue or the notify event.
        /// </summary>
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {

            Window.GetWindow(this).Close();

        }
        #endregion

        #region [private]
        /// <summary>
        /// Example: "abc\r\ndef\r\n" with Find "\r\n" becomes "abc\r\ndef"; only the last match is
        /// removed, and Source is returned unchanged when Find is absent.
        /// </summary>
        public static string ReplaceLastOccurrence(string Source, string Find, string Replace)
        {
            int place = Source.LastIndexOf(Find);
            if (place < 0)
                return Source;
            string result = Source.Remove(place, Find.Length).Insert(place, Replace);
            return result;
        }
        #endregion

        #region [BackGroundWorker]

        private void requestworker_DoWork(Object Sender, DoWorkEventArgs e)
        {

            // Any return code other than NO_ERROR counts as a failure.
            if (SoftwareConfig.RaiseSoftwareRequest(
                global_data.gv_CursessionID,
                global_data.curapprovePackType,
                global_data.curapprovePackId,
                request_reason_string,
                software_catalog.REQUEST) != (int)software_catalog.ErrorCode.NO_ERROR)
            {
                MessageBox.Show(request_error_message, global_data.info_heading,
                                MessageBoxButton.OK, MessageBoxImage.Hand);
                software_catalog.Request_cancel_RtnValue = software_catalog.REQUEST_FAILED;
                // The outcome is stored before the event is set, so a waiter that reads
                // Request_cancel_RtnValue after the signal sees the final value.
                global_data.Request_cancel_notify.Set();
                return;
            }

            software_catalog.Request_cancel_RtnValue = software_catalog.REQUEST_SUCCESS;
            global_data.Request_cancel_notify.Set();
        }
        private void requestworker_RunCompleted(Object Sender, RunWorkerCompletedEventArgs e)
        {
        }

        #endregion

        private void Send_Request_Click(object sender, RoutedEventArgs e)
        {
            reason_content.BorderBrush = new SolidColorBrush(Bordercolor);
            TextRange textRange = new TextRange(reason_content.Document.ContentStart, reason_content.Document.ContentEnd);
            // Only the last newline is removed and nothing is trimmed, so a reason made of spaces
            // still counts as non-empty.
            request_reason_string = ReplaceLastOccurrence(textRange.Text, Environment.NewLine, "");
            if (string.Equals(request_reason_string, string.Empty))
            {
                // An empty reason turns the border red and keeps the dialog open without calling
                // the native code.
                reason_content.BorderBrush = Brushes.Red;
                return;
            }

            // REQUEST_STARTED is published before the worker runs.
            software_catalog.Request_cancel_RtnValue = software_catalog.REQUEST_STARTED;
            global_data.Request_cancel_notify.Set();

            BackgroundWorker requestworker = new BackgroundWorker();
            requestworker.WorkerSupportsCancellation = true;
            requestworker.DoWork += new DoWorkEventHandler(requestworker_DoWork);
            requestworker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(requestworker_RunCompleted);

            if (!requestworker.IsBusy)
            {
                requestworker.RunWorkerAsync();
            }
            else
            {
                Console.WriteLine("Exception");
            }

            dclogger.InfoLog("Send_Request : requestworker thread started..");
            // The window closes right after the worker starts, so the outcome reaches the rest of
            // the program only through Request_cancel_RtnValue, the event, and the worker's
            // message box on failure.
            Window.GetWindow(this).Close();
        }

        private void reason_content_TextChanged(object sender, TextChangedEventArgs e)
        {

            TextRange tr = new TextRange(reason_content.Document.ContentStart, reason_content.Document.ContentEnd);
            string x = tr.Text.Trim();
            // The length is measured on trimmed text, so leading and trailing whitespace does not
            // count; at 255 or more, the nearest character before the caret is removed, and that
            // deletion raises TextChanged again until the text drops below the limit.
            if (x.Length >= 255)
            {
                int ix = 0;
                // DeleteTextInRun returns 0 when there is nothing to delete at the caret, so the
                // caret is moved back one position each pass until a character is removed.
                while (reason_content.CaretPosition.DeleteTextInRun(-1) == 0)
                {
                    TextPointer previous = reason_content.CaretPosition.GetPositionAtOffset(-1);
                    if (previous == null)
                        break;
                    reason_content.CaretPosition = previous;
                }

            }
        }


        
    }

}
