/*
 * Shows the Active Directory connectivity result for the current user and machine, meaning the
 * domain controller each one is tied to, from state held in global_data. Window_loaded reads
 * ad_isavailable, treeview_icons["ad"] and the ad_data table to choose between filled labels, an
 * error banner built by addMessageBox, or a status message. The rescan button creates two
 * BackgroundWorkers before calling check_ad: the outer adWorker starts the inner adbw, which runs
 * the actual check and appends rows to ad_data. adbw_RunCompleted publishes the outcome in the
 * Result field, which the outer loop polls. The outer completion handler then updates the tree
 * icon and summary and rebuilds the details view through Window_Reload.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Diagnostics;
using System.DirectoryServices;
using System.Management;
using System.Security.Principal;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;

namespace agent_troubleshooting_tool
{
    /// <summary>
    /// Interaction logic for connectivity_ad.xaml
    /// </summary>
    public partial class connectivity_ad : Window
    {
        #region Variables Declaration
        /// <summary>
        /// Turns the colour strings stored in global_data into brushes for the banner gradient in
        /// addMessageBox.
        /// </summary>
        BrushConverter converter = new BrushConverter();
        /// <summary>
        /// Passes the outcome from adbw_RunCompleted to the polling loop in adWorker_DoWork; null
        /// means no outcome yet, and Button_Click resets it before each rescan.
        /// </summary>
        string Result;
        /// <summary>
        /// Outer worker that waits for the inner check; Button_Click creates a new one before each
        /// rescan.
        /// </summary>
        BackgroundWorker adWorker;
        /// <summary>
        /// Inner worker whose DoWork performs the reachability check and fills ad_data.
        /// </summary>
        BackgroundWorker adbw;
        #endregion Variables Declaration
        #region Public Functions
        public connectivity_ad()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Sets the UI language from the OS locale and loads the localized texts, then branches on
        /// ad_isavailable: "yes" shows results or an error banner, "no" shows a workgroup or
        /// skipped-query message, and null means the scan is incomplete; any other value keeps the
        /// default labels with their visibility unchanged.
        /// </summary>
        public void Window_loaded()
        {
            global_data.applicationLang = System.Windows.Markup.XmlLanguage.GetLanguage(global_data.GetOSLocaleEx());
            this.Language= global_data.applicationLang;
            global_data.LoadRquiredTexts();

            textBlock1.Text = global_data.cad_textBlock1;
            textBlock3.Text = global_data.cad_textBlock3;
            current_user.Text = global_data.cad_current_user;
            current_machine.Text = global_data.cad_current_machine;
            userDC.Text = global_data.cad_Domain_Controller + " :";
            userDC_Name.Text = global_data.cad_notAvail;
            machineDC.Text = global_data.cad_Domain_Controller + " :";
            machineDC_Name.Text = global_data.cad_notAvail;
            rescan.Content = global_data.btn_rescan;
            rescan.ToolTip = global_data.btn_rescan_tooltip;
            Logger.USERMSG("global_data.ad_isavailable : {0}", global_data.ad_isavailable);
            if (global_data.ad_isavailable == "yes")
            {
                // A value of -1 is what adWorker_RunCompleted stores on Failure, so the failure
                // reason in ad_data is shown as a banner instead of the result grid.
                if (global_data.treeview_icons["ad"] == -1)
                {
                    addMessageBox("error");
                    hide_allTextboxes();
                    return;
                }
                // Collapses rows that share the same "item" value before the labels are filled
                // from the table.
                global_data.ad_data = global_data.RemoveDuplicateRows(global_data.ad_data, "item");
                if (global_data.ad_data.Rows.Count > 0)
                {
                    textBlock2.Visibility = Visibility.Hidden; viewbox1.Visibility = Visibility.Hidden;
                    rescan.Visibility = Visibility.Visible;

                    // Only rows whose componentType is "User" or "Machine" fill labels; rows of
                    // any other type, such as failure rows, are skipped.
                    foreach (DataRow item in global_data.ad_data.Rows)
                    {
                        if (item["componentType"].ToString() == "User")
                        {
                            current_userName.Text = item["name"].ToString();
                            // Only a "DC" attribute replaces the "not available" placeholder set
                            // above; without one, the placeholder stays next to the name.
                            if (item["attribute"].ToString() == "DC")
                            {
                                userDC_Name.Text = item["value"].ToString();
                            }
                        }
                        else if (item["componentType"].ToString() == "Machine")
                            {
                            current_machineName.Text = item["name"].ToString();
                            if (item["attribute"].ToString() == "DC")
                            {
                                machineDC_Name.Text = item["value"].ToString();
                            }
                        }
                    }
                    show_allTextboxes();
                }
                else
                {
                    // The scan reported AD as available but left no rows, so the window shows the
                    // incomplete-scan text and no labels.
                    textBlock2.Text = global_data.scanincomplete;
                    textBlock2.Visibility = Visibility.Visible;
                    hide_allTextboxes();
                }
            }
            else if (global_data.ad_isavailable == "no")
            {
                Logger.USERMSG("global_data.is_WGUser) : {0})",global_data.is_WGUser);

                // A workgroup user gets a message with no rescan button; a skipped query does show
                // one, because Button_Click can turn the query back on.
                if (global_data.is_WGUser)
                {
                    textBlock2.Text = global_data.cad_textBlock2_wguser;
                    textBlock2.Visibility = Visibility.Visible;
                }
                else if (global_data.Skip_AD_query)
                {
                    textBlock2.Text = global_data.cad_textBlock2_adnulldata;
                    textBlock2.Visibility = Visibility.Visible;
                    rescan.Visibility= Visibility.Visible;
                }
                hide_allTextboxes();
            }
            else if (global_data.ad_isavailable == null)
            {
                // Null means no scan has set the flag yet, so the incomplete-scan text is shown.
                textBlock2.Text = global_data.scanincomplete;
                textBlock2.Visibility = Visibility.Visible;
                hide_allTextboxes();
            }
        }

        /// <summary>
        /// Hides every label and splitter of the result grid together, so partial results never
        /// appear.
        /// </summary>
        public void hide_allTextboxes()
        {
            current_userName.Visibility = Visibility.Hidden; current_user.Visibility = Visibility.Hidden;
            current_machineName.Visibility = Visibility.Hidden; current_machine.Visibility = Visibility.Hidden;
            userDC.Visibility = Visibility.Hidden; userDC_Name.Visibility=Visibility.Hidden;
            machineDC.Visibility = Visibility.Hidden; machineDC_Name.Visibility= Visibility.Hidden;
            horizontal_splitter.Visibility = Visibility.Hidden; vertical_splitter1.Visibility = Visibility.Hidden;
            vertical_splitter2.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Counterpart of hide_allTextboxes; shows the same set of elements.
        /// </summary>
        public void show_allTextboxes()
        {
            current_userName.Visibility = Visibility.Visible; current_user.Visibility = Visibility.Visible;
            current_machineName.Visibility = Visibility.Visible; current_machine.Visibility = Visibility.Visible;
            userDC.Visibility = Visibility.Visible; userDC_Name.Visibility = Visibility.Visible;
            machineDC.Visibility = Visibility.Visible; machineDC_Name.Visibility = Visibility.Visible;
            horizontal_splitter.Visibility = Visibility.Visible; vertical_splitter1.Visibility = Visibility.Visible;
            vertical_splitter2.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Rescan handler. If the stored AD error is the skipped-query text written by the
        /// workgroup branch of adbw_DoWork, it re-enables the query and resolves both domain
        /// controllers again. It then resets the UI and shared state and starts the workers through
        /// check_ad.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            global_data.IsUpdateSummary = true;
            // Checks whether the stored error text equals the skipped-query message, which is the
            // only case that re-enables the query.
            if (global_data.errors["ad"].CompareTo(global_data.cad_textBlock2_adnulldata) == 0)
            {
                global_data.Skip_AD_query = false;
                global_data.ad_isavailable = "yes";
                if (global_data.isSystemProcess)
                {
                    Process_util.ProcessExtensions.ImpersonateUserInSystemProc();
                }
                // In C# the literal "\\\\" is two backslashes, so a name such as \\DC01 becomes
                // DC01.
                global_data.userDomainController = global_data.GetUserDomain().Replace("\\\\", "");
                global_data.computerDomainController = global_data.GetComputerDomain().Replace("\\\\", "");
                Process_util.ProcessExtensions.RevertToSysProc();
            }
            message_box.Visibility = Visibility.Hidden;
            rescan.Visibility = Visibility.Hidden;
            // Fresh workers mean the handlers that check_ad and adWorker_DoWork attach are
            // subscribed once per rescan, not added on top of an earlier run's.
            adWorker = new BackgroundWorker();
            adbw = new BackgroundWorker();
            // Without this reset, an outcome left over from the previous run would end the new
            // polling loop at once.
            Result = null;
            hide_allTextboxes();
            textBlock2.Text = global_data.cad_textBlock2_scanADcon;
            Logger.USERMSG("Rescanning AD Connectivity...");
            textBlock2.Visibility = Visibility.Visible;
            viewbox1.Visibility = Visibility.Visible;
            // Emptied so that rows from the earlier scan are not shown with the new ones.
            global_data.ad_data.Clear();
            // Marks AD as rescanning; adWorker_RunCompleted sets it back to 0.
            global_data.rescanning_components["ad"] = 1;
            check_ad();
            // Blocks the calling thread for two seconds while the worker, already started, keeps
            // running in the background.
            Thread.Sleep(2000);
            Logger.USERMSG("returned");
        }

        /// <summary>
        /// Attaches the outer worker's handlers and starts it only if it is idle. It needs adWorker
        /// to have been created by Button_Click first. Any exception is caught and dropped here.
        /// </summary>
        public void check_ad()
        {
            try
            {
                adWorker.WorkerSupportsCancellation = true;
                adWorker.DoWork += adWorker_DoWork;
                adWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(adWorker_RunCompleted);
                if (!adWorker.IsBusy)
                    adWorker.RunWorkerAsync();
                else
                    Logger.USERMSG("Exception");
            }
            catch (Exception)
            {
                
            }
        }
        /// <summary>
        /// Starts the inner worker, then checks Result every two seconds and copies the first
        /// recognized value into e.Result. Because adbw_RunCompleted also sleeps two seconds before
        /// writing, the outcome can arrive up to about four seconds after the check itself
        /// finishes.
        /// </summary>
        private void adWorker_DoWork(object Sender, DoWorkEventArgs e)
        {
            try
            {
                adbw.WorkerSupportsCancellation = true;
                adbw.DoWork += adbw_DoWork;
                adbw.RunWorkerCompleted += adbw_RunCompleted;
                adbw.RunWorkerAsync();
                while (true)
                {
                    if (!adWorker.CancellationPending)
                    {
                        Thread.Sleep(2000);
                        // Result is written only by adbw_RunCompleted.
                        if (Result == "Success")
                        {
                            e.Result = "Success";
                            break;
                        }
                        else if (Result == "Failure")
                        {
                            e.Result = "Failure";
                            break;
                        }
                        else if (Result == "Disabled")
                        {
                            e.Result = "Disabled";
                            break;
                        }
                    }
                    else
                    {
                        // A cancel request marks the outer run as cancelled, which
                        // adWorker_RunCompleted answers by cancelling adbw.
                        e.Cancel = true;
                    }
                }
            }
            catch (Exception)
            {
                // Any exception while starting or waiting on the inner worker is reported as
                // Failure.
                e.Result = "Failure";
                
            }
        }

        /// <summary>
        /// Clears the rescanning flag and maps the outcome to the tree icon: Success gives 1 and
        /// writes the result log, Failure gives -1 and refreshes the summary, and Disabled leaves
        /// the icon as it is. It then rebuilds the view, and refreshes the summary again when
        /// Button_Click set IsUpdateSummary.
        /// </summary>
        private void adWorker_RunCompleted(object Sender, RunWorkerCompletedEventArgs e)
        {
            global_data.rescanning_components["ad"] = 0;
            if (e.Cancelled)
            {
                // Passes the cancellation on to the inner worker that does the real work.
                adbw.CancelAsync();
            }
            else if (e.Result.ToString() == "Success")
            {
                global_data.treeview_icons["ad"] = 1;
                Logger.USERMSG("OS&Image Details Rescan Complete...");
                global_data.writeResult(global_data.logger);
            }
            else if (e.Result.ToString() == "Failure")
            {
                global_data.treeview_icons["ad"] = -1;
                global_data.updateSummary();
            }
            // Runs for every outcome, so the details view always shows the new state of ad_data
            // and the flags.
            Window_Reload();
            if (global_data.IsUpdateSummary)
            {
                global_data.updateSummary();
                global_data.IsUpdateSummary = false;
            }
        }

        /// <summary>
        /// For each open MainWindow, builds a new details window for "connectivity_ad", takes its
        /// content, and puts that content into the main frame. The content is detached first,
        /// because a WPF element can belong to only one parent, and the temporary window is then
        /// closed.
        /// </summary>
        public void Window_Reload()
        {
            foreach (Window windows in Application.Current.Windows)
            {
                if (windows.GetType() == typeof(MainWindow))
                {
                    string name = "connectivity_ad";
                    details details_intsance = new details(name);
                    Object details_content = details_intsance.Content;
                    details_intsance.Content = null;
                    details_intsance.Close();
                    global_data.main_frame_content = "view_details";
                    (windows as MainWindow).frame1.Content = details_content;
                    (windows as MainWindow).home.Opacity = 1.0;
                    (windows as MainWindow).home.Visibility = System.Windows.Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Does the AD check. Under user impersonation when running as SYSTEM, it flags a workgroup
        /// user, runs BasicADRechability, and records Success, Failure or Disabled in e.Result,
        /// along with rows in ad_data, the shared error and connectivity flags, and the failure
        /// reason.
        /// </summary>
        private void adbw_DoWork(object Sender, DoWorkEventArgs e)
        {
            Logger.DEBUGMSG("@@@@ Inside connectivity_ad: adbw_DoWork @@@@ ");

            if (global_data.isSystemProcess)
            {
                Process_util.ProcessExtensions.ImpersonateUserInSystemProc();
            }
            try
            {
                // A matching machine name and user domain name mean a local account; for example
                // machine "PC01" and domain "pc01" match, because the comparison ignores case.
                if (string.Equals(Environment.MachineName, Environment.UserDomainName, StringComparison.OrdinalIgnoreCase))
                {
                    global_data.is_WGUser = true;
                }

                if (!global_data.is_WGUser)
                {
                    string currentUser = WindowsIdentity.GetCurrent().Name;
                    string machine = Environment.MachineName;
                    global_data.json_current_user = currentUser;
                    global_data.json_machine = machine;

                    bool isADroutechecksuccess = global_data.BasicADRechability();

                    if (isADroutechecksuccess)
                    {
                        Logger.USERMSG("connectivity_ad: adbw_DoWork : AD reachability check passed.");
                        // If cancellation is pending, no rows are added, but the result is still
                        // reported as Success.
                        if (!adbw.CancellationPending)
                        {
                            string user_dc_name = global_data.userDomainController;
                            string machine_dc_name = global_data.computerDomainController;
                            // Each row holds item, type, attribute, name and value;
                            // "User"/"Machine" and "DC" are what Window_loaded matches on, and an
                            // empty controller name falls back to defaultNamingContext.
                            global_data.ad_data.SyncAdd(new object[] { "Current User", "User", "DC", currentUser, string.IsNullOrEmpty(user_dc_name) ? global_data.defaultNamingContext : user_dc_name });
                            global_data.ad_data.SyncAdd(new object[] { "Machine", "Machine", "DC", machine, string.IsNullOrEmpty(machine_dc_name) ? global_data.defaultNamingContext : machine_dc_name });
                        }
                        e.Result = "Success";
                        global_data.ad_connectivity = true;
                    }
                    else
                    {
                        Logger.USERMSG("connectivity_ad: adbw_DoWork : AD reachability check failed.");
                        e.Result = "Failure";
                        global_data.ad_connectivity = false;
                        string reason2 = "Unable to reach domain controller";
                        // A failure row carries only an item label and a reason value, which is
                        // the pair addMessageBox joins into the banner text.
                        global_data.ad_data.SyncAdd(new object[] { global_data.cad_adconnection, "", "", "", global_data.cad_failreason + " " + reason2 });
                        global_data.errors["ad"] = reason2;
                        global_data.ad_failed_reason = global_data.cad_failreason + " " + reason2;
                    }
                }
                else
                {
                    Logger.USERMSG("WG user");
                    // A workgroup result counts as connected, and the skipped-query text stored as
                    // the error is what lets Button_Click re-enable the query on the next rescan.
                    e.Result = "Disabled";
                    global_data.ad_connectivity = true;
                    global_data.errors["ad"] = global_data.cad_textBlock2_adnulldata;
                }
            }
            catch (Exception exc)
            {
                // Mirrors the unreachable branch, using the exception message as the failure
                // reason for the row, the error entry and ad_failed_reason.
                e.Result = "Failure";
                global_data.ad_connectivity = false;
                global_data.ad_data.SyncAdd(new object[] { global_data.cad_adconnection, "", "", "", global_data.cad_failreason + " " + exc.Message });
                global_data.errors["ad"] = exc.Message;
                global_data.ad_failed_reason = global_data.cad_failreason + " " + exc.Message;
                Logger.USERMSG("adbw_DoWork -> Exception occrued : {0} ", exc.Message);
            }
            // Placed after the try/catch so that impersonation is reverted on both the normal path
            // and the exception path, since the catch does not rethrow.
            if (global_data.isSystemProcess)
            {
                Process_util.ProcessExtensions.RevertToSysProc();
            }
        }

        /// <summary>
        /// This handler is the only writer of Result, which is the signal the polling loop in
        /// adWorker_DoWork waits for.
        /// </summary>
        private void adbw_RunCompleted(object Sender, RunWorkerCompletedEventArgs e)
        {
            // A cancelled run leaves Result null. Otherwise the handler waits two seconds before
            // publishing the outcome.
            if (!e.Cancelled)
            {
                Thread.Sleep(2000);
                // Any result other than these three strings leaves Result null, so the polling
                // loop keeps waiting.
                if (e.Result.ToString() == "Success")
                {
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
        /// Opens the clicked link through the process helper when running as SYSTEM and through
        /// Process.Start otherwise. Marking the event handled stops the default navigation.
        /// </summary>
        public void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            if (global_data.isSystemProcess)
            {
                Process_util.ProcessExtensions.OpenUrlFromSysProc(e.Uri.AbsoluteUri);
            }
            else
            {
                Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            }

            e.Handled = true;
        }

        /// <summary>
        /// Fills the message_box grid as a banner: two rows of 15 and 40 and five columns of 10,
        /// 20, 400, 40 and 20. "error" and "warning" each set a top-to-bottom gradient and an icon;
        /// any other type sets neither. The text comes from the deduplicated ad_data rows.
        /// </summary>
        public void addMessageBox(string messageType)
        {

            LinearGradientBrush grad = new LinearGradientBrush();
            grad.StartPoint = new Point(0.5, 0);
            grad.EndPoint = new Point(0.5, 1);
            message_box.Height = 40;
            RowDefinition R1 = new RowDefinition();
            R1.Height = new GridLength(15);
            message_box.RowDefinitions.Add(R1);
            R1 = new RowDefinition();
            R1.Height = new GridLength(40);
            message_box.RowDefinitions.Add(R1);
            ColumnDefinition C1 = new ColumnDefinition();
            C1.Width = new GridLength(10);
            message_box.ColumnDefinitions.Add(C1);
            ColumnDefinition C2 = new ColumnDefinition();
            C2.Width = new GridLength(20);
            message_box.ColumnDefinitions.Add(C2);
            ColumnDefinition C3 = new ColumnDefinition();
            C3.Width = new GridLength(400);
            message_box.ColumnDefinitions.Add(C3);
            ColumnDefinition C4 = new ColumnDefinition();
            C4.Width = new GridLength(40);
            message_box.ColumnDefinitions.Add(C4);
            ColumnDefinition C5 = new ColumnDefinition();
            C5.Width = new GridLength(20);
            message_box.ColumnDefinitions.Add(C5);

            Image img = new Image();
            img.Height = 17;
            img.Width = 17;
            img.VerticalAlignment = VerticalAlignment.Top;
            if (messageType == "error")
            {
                Brush br1 = (Brush)converter.ConvertFromString(global_data.error_topColour);
                // The cast needs each colour string to convert to a solid colour, such as
                // "#FFCC0000", because only the Color of a SolidColorBrush can become a gradient
                // stop.
                var n1 = ((SolidColorBrush)br1).Color;
                Brush br2 = (Brush)converter.ConvertFromString(global_data.error_bottomColour);
                var n2 = ((SolidColorBrush)br2).Color;
                grad.GradientStops.Add(new GradientStop(n1, 0.0));
                grad.GradientStops.Add(new GradientStop(n2, 1));
                message_box.Background = grad;
                img.Source = new BitmapImage(global_data.failed_icon);
            }
            else if (messageType == "warning")
            {
                Brush br1 = (Brush)converter.ConvertFromString(global_data.warning_topColour);
                var n1 = ((SolidColorBrush)br1).Color;
                Brush br2 = (Brush)converter.ConvertFromString(global_data.warning_bottomColour);
                var n2 = ((SolidColorBrush)br2).Color;
                grad.GradientStops.Add(new GradientStop(n1, 0.0));
                grad.GradientStops.Add(new GradientStop(n2, 1));
                message_box.Background = grad;
                img.Source = new BitmapImage(global_data.warning_icon);
            }
            string messageText = null;
            global_data.ad_data = global_data.RemoveDuplicateRows(global_data.ad_data, "item");
            if (global_data.ad_data.Rows.Count > 0)
            {
                // Each row overwrites messageText, so only the last row's "item value" appears;
                // with no rows the text is only the two leading spaces.
                foreach (DataRow ad in global_data.ad_data.Rows)
                {
                    messageText = ad["item"].ToString() + " " + ad["value"].ToString();
                }
            }

            TextBlock text = new TextBlock();
            text.FontFamily = new FontFamily("Arial");
            text.Text = "  " + messageText;
            text.Height = 35;
            text.HorizontalAlignment = HorizontalAlignment.Left;
            text.VerticalAlignment = VerticalAlignment.Center;

            Button close_button = new Button();
            close_button.Name = "Close";
            close_button.ToolTip = global_data.closemb_tooltip;
            Image close_image = new Image();
            close_image.Source = new BitmapImage(global_data.close_icon);
            close_image.Height = 6;
            close_image.Width = 6;
            close_button.Content = close_image;
            close_button.Click += new RoutedEventHandler(close_Click);
            close_button.Height = 6;
            close_button.Width = 6;
            close_button.Cursor = System.Windows.Input.Cursors.Hand;
            close_button.VerticalAlignment = VerticalAlignment.Top;
            // The close button's look comes from the application-wide "resbutton_style" resource.
            Style resourceStyle = System.Windows.Application.Current.FindResource("resbutton_style") as Style;
            close_button.Style = resourceStyle;

            // Places the icon in column 1 and the text in column 2 of row 1, and the close button
            // in column 4 of row 0; the 40-wide column 3 stays empty as a gap.
            int colPosition = 1;
            Grid.SetColumn(img, colPosition);
            Grid.SetRow(img, 1);
            message_box.Children.Add(img);
            colPosition++;
            Grid.SetColumn(text, colPosition);
            Grid.SetRow(text, 1);
            message_box.Children.Add(text);
            colPosition = colPosition + 2;
            Grid.SetColumn(close_button, colPosition);
            Grid.SetRow(close_button, 0);
            message_box.Children.Add(close_button);
            message_box.Visibility = Visibility.Visible;
            message_box.Width = 490;

        }

        /// <summary>
        /// Only hides the banner; the grid keeps its rows, columns and children.
        /// </summary>
        private void close_Click(object sender, RoutedEventArgs e)
        {
            message_box.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Pairs an item with its value, the same two fields that the banner text is built from.
        /// </summary>
        public struct AD_info
        {
            public string item { get; set; }
            public string value { get; set; }
        }
        #endregion Public Functions
    }
}
