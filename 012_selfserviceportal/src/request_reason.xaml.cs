/*
 * A WPF user control collects a free-text reason for a software request and shows the package name
 * and a note chosen by pack mode. It checks that the reason is not empty, then publishes
 * REQUEST_STARTED through software_catalog.Request_cancel_RtnValue and
 * global_data.Request_cancel_notify. RaiseSoftwareRequest then runs on a BackgroundWorker. The
 * window closes right after the worker starts, so the final success or failure reaches other code
 * only through that shared value and event. Input is trimmed back once its trimmed length reaches
 * 255 characters.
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
        protected int _rtnValue;
        public int RtnValue
        {
            get { return _rtnValue; }
            set { _rtnValue = value; }
        }

        /// <summary>
        /// Written by Send_Request_Click before the worker starts and read afterwards on the worker
        /// thread.
        /// </summary>
        private string request_reason_string = " ";
        private string request_error_message = " ";

        private Color Bordercolor = (Color)ColorConverter.ConvertFromString("#81A7A7B1");

        /// <summary>
        /// Limit for the displayed name; longer names are cut so the shown text is exactly this
        /// long including the ellipsis.
        /// </summary>
        private int swName_request_cancel_size = 57;

        public request_reason(int packmode = 0)
        {
            InitializeComponent();
            Heading.Content = global_data.swName_heading + " : ";     
            // Example: a 60-character name becomes its first 54 characters plus "...", 57 in all;
            // the tooltip still carries the full name.
            if (global_data.swName_request_cancel.Length > swName_request_cancel_size)
            {
                SwName.Text = global_data.swName_request_cancel.Substring(0, (swName_request_cancel_size - 3)) + "...";
            }
            else
            {
                SwName.Text = global_data.swName_request_cancel;
            }
            SwName.ToolTip = global_data.swName_request_cancel;
            Reason.Text = global_data.reason;
            Run run = new Run(" * ");
            run.Foreground = Brushes.Red;
            Reason.Inlines.Add(run);  
            Reason.Inlines.Add(": ");
            // Only packmode 1 shows the uninstall note; any other value, including the default 0,
            // shows the request note.
            if (packmode != 1)
            {
                note.Text = software_catalog.request_note;
            }
            else
            {
                note.Text = software_catalog.request_uninstall_note;
            }
            Send_Request.Content = global_data.sendrequest;
            Style ColoredButtonStyle = (Style)App.Current.Resources["Send_request_Button"];
            Send_Request.Style = ColoredButtonStyle;
            Send_Request.Focus();

            Close.Content = global_data.close;
            Style ColoredButtonStyle1 = (Style)App.Current.Resources["CloseButton"];
            Close.Style = ColoredButtonStyle1;

            reason_content.BorderBrush = new SolidColorBrush(Bordercolor);
            // The error text is captured once here so the worker can show it later without reading
            // software_catalog again.
            request_error_message = software_catalog.send_error;
        }        

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            Window.GetWindow(this).Close();
        }

        #region Thread functions

        /// <summary>
        /// Replaces only the last match, e.g. "a\r\nb\r\n" with Find "\r\n" and Replace "" gives
        /// "a\r\nb"; with no match the source comes back unchanged.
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
        /// Runs on the worker thread. curapprovePackType is passed as the collection ID,
        /// curapprovePackId as the package ID and "--" as the email. A zero return maps to
        /// REQUEST_SUCCESS; any other return maps to REQUEST_FAILED. Each outcome signals
        /// Request_cancel_notify again after the earlier REQUEST_STARTED signal.
        /// </summary>
        private void requestworker_DoWork(object Sender, DoWorkEventArgs e)
        {
            int sessionID=global_data.gv_CursessionID;

            int retVal;
            try
            {
                retVal = SoftwareConfig.RaiseSoftwareRequest(sessionID, global_data.curapprovePackType, global_data.curapprovePackId, 
                        request_reason_string, software_catalog.REQUEST, "--");    
            }
            catch (Exception ex)
            {
                dclogger.InfoLog("requestworker_DoWork : " + ex.Message);
                // An exception from the native call is folded into the nonzero failure path.
                retVal = -1;
            }
            if (retVal != 0)
            {
                MessageBox.Show(request_error_message, global_data.info_heading, MessageBoxButton.OK, MessageBoxImage.Error);
                software_catalog.Request_cancel_RtnValue = software_catalog.REQUEST_FAILED;
                global_data.Request_cancel_notify.Set();
                return;

            }
            else
            {
                software_catalog.Request_cancel_RtnValue = software_catalog.REQUEST_SUCCESS;
                global_data.Request_cancel_notify.Set();
            }

        }

        private void requestworker_RunCompleted(object Sender, RunWorkerCompletedEventArgs e)
        {
        }

        #endregion

        private void Send_Request_Click(object sender, RoutedEventArgs e)
        {
            // The border is reset on every click, so a red mark from an earlier empty submit
            // clears once text is present.
            reason_content.BorderBrush = new SolidColorBrush(Bordercolor);

            TextRange textRange = new TextRange(reason_content.Document.ContentStart, reason_content.Document.ContentEnd);
            // The document text ends in a newline; removing the last one leaves just what was
            // typed, so a blank box yields an empty string.
            request_reason_string = ReplaceLastOccurrence(textRange.Text,System.Environment.NewLine,"");
            if (String.Equals(request_reason_string, String.Empty))
            {
                reason_content.BorderBrush = Brushes.Red;
                return;
            }

            // Listeners see REQUEST_STARTED before the worker exists; the worker later overwrites
            // it with the final status.
            software_catalog.Request_cancel_RtnValue = software_catalog.REQUEST_STARTED;
            global_data.Request_cancel_notify.Set();
            

            BackgroundWorker requestworker = new BackgroundWorker();
            requestworker.WorkerSupportsCancellation = true;
            requestworker.DoWork += new DoWorkEventHandler(requestworker_DoWork);
            requestworker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(requestworker_RunCompleted);
            if (requestworker.IsBusy != true)
            {
                requestworker.RunWorkerAsync();
            }
            else
            {
                Console.WriteLine("Exception");
            }
            dclogger.InfoLog("Send_Request : requestworker thread started..");
            // The control's window closes while the worker may still be running.
            Window.GetWindow(this).Close();
        }

        private void reason_content_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextRange textRange = new TextRange(reason_content.Document.ContentStart, reason_content.Document.ContentEnd);

            // Trim means leading and trailing whitespace does not count toward the 255 limit.
            if(textRange.Text.Trim().Length >= 255)
            {   
                // Each pass deletes at most one character before the caret; while nothing is
                // deleted, the caret walks left one position at a time until a character is
                // removed, so a 255th character typed in the middle is also taken out.
                while (reason_content.CaretPosition.DeleteTextInRun(-1) == 0)
                {
                    TextPointer previous = reason_content.CaretPosition.GetPositionAtOffset(-1);
                    // A null position marks the start of the document, where nothing is left to
                    // delete.
                    if (previous == null)
                        break;
                    reason_content.CaretPosition = previous;
                }
            }
        }
    }
}
