/*
 * Shows a WPF details view of WMI health. On load it localizes the texts, adds an error banner
 * when the last check failed, and binds the shared global_data.wmi_info table to a grid or shows a
 * scan-incomplete note. A rescan clears the table and starts two nested BackgroundWorkers: the
 * inner one checks the Winmgmt service, connects to the root and root\CIMV2 namespaces, queries
 * Win32_OperatingSystem and appends rows, while the outer one polls the shared Result field every
 * two seconds. The outer worker's completion handler records the status in global_data and
 * rebuilds the details page in the main window. The banner's start-service button starts Winmgmt,
 * updates the table row and reloads the same way.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.ServiceProcess;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using System.DirectoryServices.ActiveDirectory;
using Process_util;



namespace agent_troubleshooting_tool
{
    /// <summary>
    /// Interaction logic for wmi_info.xaml
    /// </summary>
    /// 
    public partial class wmi_info : System.Windows.Window
    {
        /// <summary>
        /// Outer worker: it starts wmibw and waits on Result. Button_Click replaces it with a new
        /// instance on each rescan, so its handlers are attached once per instance.
        /// </summary>
        private BackgroundWorker wmiWorker;
        /// <summary>
        /// Inner worker that runs the WMI probing steps in wmibw_DoWork.
        /// </summary>
        private BackgroundWorker wmibw;
        /// <summary>
        /// Holds "Success" or "Failure", written by wmibw_RunCompleted and polled by
        /// wmiWorker_DoWork. Button_Click resets it to null so a previous outcome does not end a
        /// new poll at once.
        /// </summary>
        private string Result;
        
        /// <summary>
        /// Parses colour strings from global_data into brushes for the banner gradient.
        /// </summary>
        BrushConverter converter = new System.Windows.Media.BrushConverter();

        //- Constructor -#
        //-------------- #
        public wmi_info()
        {
            
            InitializeComponent();
          
        }

        /// <summary>
        /// Wraps a string as a readable stream for XamlReader.Load. It writes the text into a
        /// MemoryStream, flushes and rewinds to position 0. The writer is left open because
        /// disposing a StreamWriter also closes the stream the caller still has to read.
        /// </summary>
        public Stream GenerateStreamFromString(string s)
        {
            MemoryStream stream = new MemoryStream();
            StreamWriter writer = new StreamWriter(stream);
            writer.Write(s);
            writer.Flush();
            // Rewinds so the reader starts at the first byte rather than at the end, where writing
            // left it.
            stream.Position = 0;
           return stream;
            
        }

        /// <summary>
        /// Returns the DataGridCell at a row and column index, or null when no row container can be
        /// produced. It gets the row through GetRow and finds the DataGridCellsPresenter in that
        /// row's visual tree. It then asks the presenter's generator for the column's container,
        /// and if virtualization has not created it, scrolls the column into view and asks again.
        /// </summary>
        public DataGridCell GetCell(int row, int column)
        {
            DataGridRow rowContainer = GetRow(row);

            if (rowContainer != null)
            {
                // The presenter hosts the per-column cell containers of one row.
                DataGridCellsPresenter presenter = GetVisualChild<DataGridCellsPresenter>(rowContainer);

                // try to get the cell but it may possibly be virtualized
                DataGridCell cell = (DataGridCell)presenter.ItemContainerGenerator.ContainerFromIndex(column);
                if (cell == null)
                {
                    // now try to bring into view and retreive the cell
                   
                    dataGrid1.ScrollIntoView(rowContainer, dataGrid1.Columns[column]);
                    // Second lookup after scrolling; ContainerFromIndex still returns null if the
                    // container has not been generated, and that null is returned to the caller.
                    cell = (DataGridCell)presenter.ItemContainerGenerator.ContainerFromIndex(column);
                }
                return cell;
            }
            return null;
        }


       /// <summary>
       /// Gets the row container for an item index. With row virtualization, off-screen items have
       /// no container, so on a miss it forces a layout pass, scrolls the item into view and
       /// retries. dataGrid1.Items[index] throws for an index outside the item range.
       /// </summary>
       public DataGridRow GetRow(int index)
        {
            DataGridRow row = (DataGridRow)dataGrid1.ItemContainerGenerator.ContainerFromIndex(index);
         
            if (row == null)
            {
                // Layout must be current before ScrollIntoView and the container lookup can work
                // on freshly bound items.
                dataGrid1.UpdateLayout();
                dataGrid1.ScrollIntoView(dataGrid1.Items[index]);
                row = (DataGridRow)dataGrid1.ItemContainerGenerator.ContainerFromIndex(index);
            }
            return row;
        }

       /// <summary>
       /// Depth-first search of the visual tree below parent that returns the first descendant of
       /// type T, or default when there is none. For each child in order it checks the child
       /// itself, then searches that child's whole subtree before moving to the next sibling.
       /// </summary>
       public static T GetVisualChild<T>(Visual parent) where T : Visual
        {
            T child = default(T);

            int numVisuals = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < numVisuals; i++)
            {
                Visual v = (Visual)VisualTreeHelper.GetChild(parent, i);
                child = v as T;
                if (child == null)
                {
                    // Recursing into the child's own subtree before trying its siblings is what
                    // makes the search depth-first.
                    child = GetVisualChild<T>(v);
                }
                // Stops at the first match, so the earliest depth-first hit wins.
                if (child != null)
                {
                    break;
                }
            }
            return child;
        }


       
        //- Start Event Handlers -#
        //-----------------------#


        //- Method 'Window_loaded' - - - - - - - - -  - - - - - - - - - - - - -  -- #
        //- Sets up language and texts of the screen
        //- Shows the error message box when WMI check failed
        //- Shows the stored WMI results in data-grid or the scan incomplete text
         //-  Input params   : NA
        //- Out params : NA 
        //--Return Type : NA -#
        //---------#
        public void Window_loaded()
        {
            //- Setting up Language
            //------------------
            global_data.applicationLang = XmlLanguage.GetLanguage(global_data.GetOSLocaleEx());
            // Applied to the window so culture-sensitive text and formatting follow the OS locale.
            this.Language = global_data.applicationLang;

            // The texts must be loaded before the assignments below read them from global_data.
            global_data.LoadRquiredTexts();


            textBlock1.Text = global_data.wmi_textBlock1;            
           
            textBlock3.Text = global_data.wmi_textBlock3;
            rescan.Content = global_data.btn_rescan;
            rescan.ToolTip = global_data.btn_rescan_tooltip;
            dataGrid1.IsReadOnly = true;

            // treeview_icons["wmi"] holds the last check status: -1 after a failure and 1 after a
            // success, set in wmiWorker_RunCompleted and start_service_Click. Only the failure
            // state adds the banner.
            if (global_data.treeview_icons["wmi"] == -1)
            {
                // Builds the error banner with its KB link and its start-service button.
                addMessageBox("error");
            }

            // Collapses rows that repeat on the "item" column. The returned table replaces the
            // shared one, so the grid binds to the deduplicated rows.
            global_data.wmi_info = global_data.RemoveDuplicateRows(global_data.wmi_info, "item");
            // Any rows mean a scan has filled the table. An empty table shows only the
            // scan-incomplete text, and the grid is left as the XAML defines it.
            if (global_data.wmi_info.Rows.Count > 0) 
            {
                textBlock2.Visibility = Visibility.Hidden;
                dataGrid1.Visibility = Visibility.Visible;
                viewbox1.Visibility = Visibility.Hidden;
                rescan.Visibility = Visibility.Visible;
                // Binding to DefaultView lets the grid follow later changes to the table's rows,
                // such as the value update in start_service_Click.
                dataGrid1.ItemsSource = global_data.wmi_info.DefaultView;
            }
            else// when scan not done yet
            {
                textBlock2.Visibility = Visibility.Visible;
                textBlock2.Text = global_data.scanincomplete;
            }
        }

        //- Event Button_Click - - - - - - - - -  - - - - - - - - - - - - -  -- #
        //- Evoked when Rescan button clicked
        //- Clears the data-structures and the data-grid
        //- loads the wmi check function for re-scanning
        //-  Input params   : NA
        //- Out params : NA 
        //--Return Type : NA -#
        //---------#
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            message_box.Visibility = Visibility.Hidden;
            rescan.Visibility = Visibility.Hidden;
            // Creates fresh worker instances for each rescan. check_wmi and wmiWorker_DoWork
            // attach their handlers with +=, so reusing old instances would attach them a second
            // time.
            wmibw = new BackgroundWorker();          
            wmiWorker = new BackgroundWorker();
            // Clears the previous outcome so the outer worker's poll waits for this scan's result.
            Result = null;
            // ItemsSource must be detached before Items.Clear, which throws while a source is
            // bound.
            dataGrid1.ItemsSource = null;
            dataGrid1.Items.Clear();
            dataGrid1.Visibility = Visibility.Hidden;
           
            textBlock2.Text=global_data.wmi_textBlock2;
            Logger.USERMSG("Rescanning to check WMI Connectivity...");
            textBlock2.Visibility = Visibility.Visible;
            viewbox1.Visibility = Visibility.Visible;          
            // Emptied while the grid is unbound; wmibw_DoWork then refills it row by row.
            global_data.wmi_info.Clear(); //-clear datastructure every scan time
            // Starts the scan asynchronously, so this handler returns at once. The page is rebuilt
            // through Window_Reload when the scan completes.
            check_wmi(); //-Call WMI check

        }

        //- function check_wmi - - - - - - - - -  - - - - - - - - - - - - -  -- #
        //- Evoked from Rescan button
        //- uses bgworker process to do the wmi test in background
        //-  Input params   : NA
        //- Out params : NA 
        //--Return Type : NA -#
        //---------#
        public void check_wmi()
        {
            // Requires wmiWorker and wmibw to be created first, as Button_Click does. Any
            // exception here is swallowed by the empty catch, and no scan starts.
            try
            {
                wmiWorker.WorkerSupportsCancellation = true;
                wmiWorker.DoWork += new DoWorkEventHandler(wmiWorker_DoWork);
                wmiWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(wmiWorker_RunCompleted);
                // RunWorkerAsync throws if the worker is already running, so a busy worker only
                // logs a message.
                if (!wmiWorker.IsBusy)
                {
                    wmiWorker.RunWorkerAsync();
                }
                else
                {
                    Logger.USERMSG("Exception");
                }
            }
            catch (Exception)
            {
            }
        }

        //- WMI Background worker doWork function - - - - - - - - -  - - - - - - - - - - - - -  -- #
        //-To get the result of WMI scan results
        //-Starts the wmi test worker and waits for its result

        //-  Input params   : NA

        //- Output params : 
        //---------
        //e.Result : Success / Failure

        //--Return Type : NA -#
        //------------------- #
        private void wmiWorker_DoWork(object Sender, DoWorkEventArgs e)
        {
            // Runs on a worker thread. It launches the inner worker, then polls the shared Result
            // field and turns it into this worker's e.Result.
            try
            {
                wmibw.WorkerSupportsCancellation = true;
                wmibw.DoWork += new DoWorkEventHandler(wmibw_DoWork);
                wmibw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(wmibw_RunCompleted);
                // Starts the probe on a second thread; its completion handler sets the Result
                // field read below.
                wmibw.RunWorkerAsync();
                while (true)
                {
                    if (!wmiWorker.CancellationPending)
                    {
                        // Checks every two seconds, and wmibw_RunCompleted waits two more seconds
                        // before publishing. For example, a probe that ends at 3 s sets Result at
                        // about 5 s, and the poll sees it at the 6 s check.
                        Thread.Sleep(2000);
                        // Any other value, including null before the inner worker has finished,
                        // keeps the loop waiting.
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
                    }
                    else
                    {
                        e.Cancel = true;
                    }
                }
            }
            catch (Exception)
            {
                // An exception while starting the inner worker is reported as a failed check.
                e.Result = "Failure";
            }
        }

        //- Event WMI Background worker process - - - - - - - - -  - - - - - - - - - - - - -  -- #
        //- UIThread  Function
        //-Updates the WMI info in details screen
        //-  Input params   :
        //------------
        //e.Result : the WMI check result set on bgworker thread completion
        //- Output params : 
        //---------
        //global_data.treeview_icons["wmi"] : status of the WMI check
        //global_data.is_wmi_readKB : whether the KB article is to be shown
        //--Return Type : NA -#
        //------------------- #
        private void wmiWorker_RunCompleted(object Sender, RunWorkerCompletedEventArgs e)
        {
            // Cancellation is passed on to the inner worker, which checks CancellationPending
            // between its WMI steps.
            if (e.Cancelled)
            {
                wmibw.CancelAsync();
            }
            else if (e.Result.ToString() == "Success")
            {
                
                // A value of 1 marks success, so Window_loaded's -1 check adds no banner.
                // is_wmi_readKB set to false records that no KB article applies.
                global_data.treeview_icons["wmi"] = 1;
                global_data.is_wmi_readKB = false;

                // Replaces the main window's page with a freshly built details view for wmi_info.
                Window_Reload();
            }

            else if (e.Result.ToString() == "Failure")
            {
                
                // A value of -1 is the state Window_loaded checks before adding the error banner;
                // is_wmi_readKB records that the KB article applies.
                global_data.treeview_icons["wmi"] = -1;
                global_data.is_wmi_readKB = true;

                Window_Reload(); //-to reload the details view which was seleceted previously
            }
        }

        //- 'Window_Reload' -----------------  - - - - - - - - -  - - - - - - - - - - - - -  -- #
        //- Reload function to close the details window and again open with latest values of Tree Item clicked
        //- used time to time to reload the page
        //-  Input params   : NA
        //- Out params :  NA
        //--Return Type : NA -#
        //------------------- #
        public void Window_Reload()
        {
            //-------------------------------------------------
            foreach (var wnd in Application.Current.Windows)
            {
                // Only a MainWindow receives the new content; other open windows are skipped.
                if (wnd.GetType() == typeof(MainWindow))
                {
                    string item = "wmi_info";
                    // Builds a details view for "wmi_info" only to take its content. The content
                    // is detached before Close so it can be given to the main window's frame,
                    // because an element can have only one logical parent.
                    details dt = new details(item);
                    var currentContent = dt.Content;
                    dt.Content = null;
                    dt.Close();
                    // Records in shared state which view the main frame is now showing.
                    global_data.main_frame_content = "view_details";
                    (wnd as MainWindow).frame1.Content = currentContent;
                    (wnd as MainWindow).home.Opacity = 1;
                    (wnd as MainWindow).home.Visibility = Visibility.Visible;
                }
            }
            //--------------------------------------------------
        }

        //- WMI Background worker Check function - - - - - - - - -  - - - - - - - - - - - - -  -- #
        //------ Bg Process-----
        //-Uses Logics :
        //At times service may be in 2 states : Stopped / Starting
        //Before retreiving connectivity and results need to validate  statuses and proceed
       
        private void wmibw_DoWork(object Sender, DoWorkEventArgs e)
        {
            Logger.DEBUGMSG("@@@@ Inside wmi_info:wmibw_DoWork @@@@ ");
            
            // Each stage gates the next: the Winmgmt service must report "Running", then root must
            // connect, then root\CIMV2, and then the OS query runs. Each stage appends an (item,
            // value) row to global_data.wmi_info. For example, a stopped service yields the single
            // row ("WMI Service", "Stopped"), an error text in global_data.errors["wmi"] and a
            // "Failure" result.
            try
            {
                service_oper s = new service_oper();
                string status = s.get_status("Winmgmt");
                if (status == "Running")
                {

                    // Rows are two-element arrays whose order matches the item and value columns
                    // that start_service_Click reads.
                    global_data.wmi_info.SyncAdd(new object[] {"WMI Service","Running"});
                    ManagementScope root = new ManagementScope("root");
                    // Connect throws a ManagementException when it fails; the catch then reports
                    // "Failure" with the exception message.
                    root.Connect();
                    
                    // Cancellation is checked only between the WMI calls, so a cancel takes effect
                    // at these points.
                    if (!wmibw.CancellationPending)
                    {
                        if (root.IsConnected )
                        {
                            ManagementScope namespaceName = new ManagementScope("root\\CIMV2");
                            namespaceName.Connect();

                            if (namespaceName.IsConnected)
                            {
                                if (!wmibw.CancellationPending)
                                {
                                    
                                    global_data.wmi_info.SyncAdd(new object[] { "Connectivity", "Success" });                                  
                                    // Of the three selected properties, only Name is used below.
                                    WqlObjectQuery wqlquery = new WqlObjectQuery("SELECT Name,InstallDate,LastBootUpTime FROM Win32_OperatingSystem");
                                    ManagementObjectSearcher searcher = new ManagementObjectSearcher(wqlquery);
                                    foreach (ManagementObject wmiobj in searcher.Get())
                                     {
                                        if (!wmibw.CancellationPending)
                                        {                                                                          
                                            global_data.wmi_info.SyncAdd(new object[] {  "Sample Info",  "OS Name :  " + wmiobj["Name"].ToString() });
                                          
                                            // "Success" is set only inside this loop, so a query
                                            // that returns no objects leaves e.Result unset.
                                            e.Result = "Success";

                                        }
                                        else
                                        {
                                            e.Cancel = true;
                                        }
                                     }
                                  
                                }
                                else
                                {
                                    e.Cancel = true;
                                }
                            }

                        }
                        else
                        {
                            global_data.wmi_info.SyncAdd(new object[] { "Connectivity", "Failed" }); 
                            e.Result = "Failure";
                        }
                    }
                    else
                    {
                        e.Cancel = true;
                    }

                }
                else
                {
                    // Any status other than "Running" takes this branch, and the row records it as
                    // "Stopped".
                    global_data.wmi_info.SyncAdd(new object[] { "WMI Service", "Stopped" }); 
                    // Stores the localized stopped-service message as the WMI error text.
                    global_data.errors["wmi"] = global_data.siv_errmsg_wmi;
                    e.Result = "Failure";
                }




            }


            catch (Exception exp)
            {
                e.Result = "Failure";
                // Stores the exception text as the WMI error, replacing any earlier message.
                global_data.errors["wmi"] = exp.Message;
                Logger.USERMSG("wmi_info:wmibw_DoWork -> exception occured : {0} ",exp.Message);
            }



        }

        //- Bg process - run complete for wmi test - - - - - - - - -  - - - - - - - - - - - - -  -- #


        private void wmibw_RunCompleted(object Sender, RunWorkerCompletedEventArgs e)
        {
            // Only a run that was not cancelled publishes an outcome to Result.
            if (!e.Cancelled)
            {
                // Pauses two seconds before publishing the outcome that wmiWorker_DoWork polls
                // for.
                Thread.Sleep(2000);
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

        //- Method to insert hyperlink with navigation to browser  -----------------  - - - - - - - - -  - - - - - - - - - - - - -  -- #
        public void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // There are two launch paths: when the tool runs as a system process, the URL goes
            // through ProcessExtensions.OpenUrlFromSysProc; otherwise Process.Start receives the
            // URL directly.
            if (global_data.isSystemProcess)
            {
                ProcessExtensions.OpenUrlFromSysProc(e.Uri.AbsoluteUri);
            }
            else
            {
                Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            }
            // Marks the event handled so the Hyperlink does not try to navigate on its own.
            e.Handled = true;
        }

        //- Customise the values of wql store type in table - - - - - - - - -  - - - - - - - - - - - - -  -- #
        //-based on the values stored into datatable the values are assigned to the datagrid based on the value
        
        private void dataGrid1_Loaded(object sender, RoutedEventArgs e)
        {
            // Replaces the English keys that wmibw_DoWork writes in column 0 with localized
            // labels, on the cells only. The table keeps the keys that start_service_Click matches
            // on. For example, a cell reading "Connectivity" becomes
            // global_data.wmi_datagrid_connectivity.
            for (int i = 0; i < dataGrid1.Items.Count; i++)
            {
                // GetCell may scroll rows into view so that virtualized rows get containers.
                DataGridCell myCell = this.GetCell(i, 0);
                // Expects the cell content to be a TextBlock, as a text column produces.
                TextBlock txtContent = myCell.Content as TextBlock;
                switch (txtContent.Text)
                {
                    
                    case "WMI Service":
                    txtContent.Text = global_data.wmi_datagrid_wmisrv;
                    myCell.Content = txtContent;
                    break;
                    case "Connectivity":
                    txtContent.Text = global_data.wmi_datagrid_connectivity;
                    myCell.Content = txtContent;
                    break;
                    case "Sample Info":
                    txtContent.Text = global_data.wmi_datagrid_sample;
                    myCell.Content = txtContent;
                    break;
                    default:
                     // Other values keep their text unchanged.
                     txtContent.Text = txtContent.Text;
                    myCell.Content = txtContent;
                    break;
                }
                
                
            }
        }

        //- Start the WMI service from the message box -----------------  - - - - - - - - -  - - - - - - - - - - - - -  -- #
        //-updates the service status in the datatable and reloads the window

        private void start_service_Click(object sender, RoutedEventArgs e)
        {
            string msg;
            service_oper s = new service_oper();
            // Starts Winmgmt with 5000 as the timeout argument. msg receives text that is shown
            // only if the service is still stopped afterwards.
            s.StartService("Winmgmt",5000,out msg);
            // The status is read again after the start attempt. It decides the icon state and the
            // KB flag and is written to the table row.
            string status = s.get_status("Winmgmt");
            // A status other than "Stopped" or "Running" changes neither the icon nor the flag,
            // but is still written into the table below.
            if (status == "Stopped")
            {
                System.Windows.MessageBox.Show(msg);
                global_data.treeview_icons["wmi"] = -1;

                global_data.is_wmi_readKB = true;
            }
            else if (status == "Running")
            {
                System.Windows.MessageBox.Show(global_data.wmi_srvstarted);
                global_data.treeview_icons["wmi"] = 1;

                global_data.is_wmi_readKB = false;
            }

            foreach (DataRow row in global_data.wmi_info.Rows)
            {
                // Matches the English key, which the table keeps even though the grid shows a
                // localized label.
                if (row["item"].ToString() == "WMI Service") { row["value"] = status; }

            }
            // Rebuilds the page so the banner and grid reflect the new status.
            Window_Reload(); //-to call the reload function to refresh the window
        }

       
        //- Add Message Box -----------------  - - - - - - - - -  - - - - - - - - - - - - -  -- #
        //----to dynamicaly add the message according to the error or msg type
        public void addMessageBox(string messageType)
        {
            // Builds the banner inside message_box with two rows (15 for the close button, 40 for
            // the content) and six columns of 10, 20, 350, 100, 40 and 20. The icon goes in column
            // 1, the text in column 2, the start-service grid in column 3 and the close button in
            // column 5 of row 0. Columns 0 and 4 stay empty as spacers.
            LinearGradientBrush brush = new LinearGradientBrush();
            // Vertical gradient: the top colour sits at offset 0 and the bottom colour at offset
            // 1.
            brush.StartPoint = new Point(0.5, 0);
            brush.EndPoint = new Point(0.5, 1);
            message_box.Height = 40;

            RowDefinition r0 = new RowDefinition();
            r0.Height = new GridLength(15);
            message_box.RowDefinitions.Add(r0);

            r0 = new RowDefinition();
            r0.Height = new GridLength(40);
            message_box.RowDefinitions.Add(r0);

            ColumnDefinition col = new ColumnDefinition();
            col.Width = new GridLength(10);
            message_box.ColumnDefinitions.Add(col);

            col = new ColumnDefinition();
            col.Width = new GridLength(20);
            message_box.ColumnDefinitions.Add(col);

            col = new ColumnDefinition();
            col.Width = new GridLength(350);
            message_box.ColumnDefinitions.Add(col);

            col = new ColumnDefinition();
            col.Width = new GridLength(100);
            message_box.ColumnDefinitions.Add(col);

            col = new ColumnDefinition();
            col.Width = new GridLength(40);
            message_box.ColumnDefinitions.Add(col);

            col = new ColumnDefinition();
            col.Width = new GridLength(20);
            message_box.ColumnDefinitions.Add(col);


            Image image = new Image();
            image.Height = 17;
            image.Width = 17;
            image.VerticalAlignment = VerticalAlignment.Top;

            // Only "error" and "warning" set colours and an icon; any other type leaves the
            // background unset and the image without a source.
            if (messageType == "error")
            {
                var my_gradient1 = (Brush)converter.ConvertFromString(global_data.error_topColour);
                // The colour string must parse to a solid colour; the as cast gives null for any
                // other brush type.
                var my_gradient1_Color = (my_gradient1 as SolidColorBrush).Color;

                var my_gradient2 = (Brush)converter.ConvertFromString(global_data.error_bottomColour);
                var my_gradient2_Color = (my_gradient2 as SolidColorBrush).Color;

                brush.GradientStops.Add(new GradientStop(my_gradient1_Color, 0.0));
                brush.GradientStops.Add(new GradientStop(my_gradient2_Color, 1.0));
                message_box.Background = brush;
                image.Source = new BitmapImage(global_data.failed_icon); //- Link to resources


            }
            else if (messageType == "warning")
            {
                var my_gradient1 = (Brush)converter.ConvertFromString(global_data.warning_topColour);
                var my_gradient1_Color = (my_gradient1 as SolidColorBrush).Color;

                var my_gradient2 = (Brush)converter.ConvertFromString(global_data.warning_bottomColour);
                var my_gradient2_Color = (my_gradient2 as SolidColorBrush).Color;

                brush.GradientStops.Add(new GradientStop(my_gradient1_Color, 0.0));
                brush.GradientStops.Add(new GradientStop(my_gradient2_Color, 1.0));
                message_box.Background = brush;
                image.Source = new BitmapImage(global_data.warning_icon);


            }

            TextBlock txtbox = new TextBlock();
            // The link text and the target URL come from global_data, and clicks go through
            // Hyperlink_RequestNavigate.
            Run run = new Run(global_data.kbarticle);
            Hyperlink link = new Hyperlink(run);
            // new Uri throws if the string is not an absolute URI.
            link.NavigateUri = new Uri(global_data.wmi_readKB);
            link.RequestNavigate += new RequestNavigateEventHandler(Hyperlink_RequestNavigate);
            txtbox.ToolTip = global_data.readkb_tooltip;
            txtbox.FontFamily = new System.Windows.Media.FontFamily("Segoe UI");
            txtbox.Height = 35;
            txtbox.Inlines.Add("  " + global_data.refer + " ");
            txtbox.Inlines.Add(link);
            txtbox.Inlines.Add(" " + global_data.wmi_resolve + " ");
            txtbox.HorizontalAlignment = HorizontalAlignment.Left;
            txtbox.VerticalAlignment = VerticalAlignment.Center;

            //Button on messagebox// i.e Link/ close button are created dynamically
            System.Windows.Controls.Button close_button = new System.Windows.Controls.Button();
            close_button.Name = "Close";
            close_button.ToolTip = global_data.closemb_tooltip;
            Image ig_close = new Image();
            ig_close.Source = new BitmapImage(global_data.close_icon);
            ig_close.Height = 6;
            ig_close.Width = 6;
            close_button.Content = ig_close;
            close_button.Click += new RoutedEventHandler(close_Click);
            close_button.Height = 6;
            close_button.Width = 6;
            close_button.Cursor = Cursors.Hand;
            close_button.VerticalAlignment = VerticalAlignment.Top;
            // Looks up the style in the application resources; as Style gives null if the resource
            // is not a Style.
            Style resbutton_style = System.Windows.Application.Current.FindResource("resbutton_style") as Style;
            close_button.Style = resbutton_style;


            // The start-service button is built from XAML text stored in the project resources and
            // parsed at run time. The first child of the parsed Grid must be a Button.
            string xamlstring = agent_troubleshooting_tool.Properties.Resources.linkbutton;
        
            //for style we need the dynamic creation  using xaml string
            Stream stream = GenerateStreamFromString(xamlstring);
          
            Grid newGrid = new Grid();
            // XamlReader.Load returns the parsed root, which replaces the Grid created on the line
            // above.
            newGrid = XamlReader.Load(stream) as Grid;
           
            System.Windows.Controls.Button start_service = (System.Windows.Controls.Button)newGrid.Children[0];
            start_service.Name = "start_service";
            start_service.Content = global_data.wmi_btn_strtsrv;
            start_service.FontFamily = new System.Windows.Media.FontFamily("Segoe UI");
            start_service.Foreground = System.Windows.Media.Brushes.Blue;
            start_service.ToolTip = global_data.wmi_btn_strtsrv_tooltip;
            // A click on this button starts the service through start_service_Click.
            start_service.Click += new RoutedEventHandler(start_service_Click);
            start_service.VerticalAlignment = VerticalAlignment.Top;
            start_service.HorizontalAlignment = HorizontalAlignment.Left;
            newGrid.VerticalAlignment = VerticalAlignment.Top;
            newGrid.HorizontalAlignment = HorizontalAlignment.Left;
          


           
            
            
            //-add items to messagebox
            int messagecol = 1;
            
           
            Grid.SetColumn(image, messagecol);
            Grid.SetRow(image, 1);
            message_box.Children.Add(image);
            messagecol += 1;


            Grid.SetColumn(txtbox, messagecol);
            Grid.SetRow(txtbox, 1);

            
            message_box.Children.Add(txtbox);
            messagecol += 1;

            Grid.SetColumn(newGrid, messagecol);           
            Grid.SetRow(newGrid, 1);
            
            
            message_box.Children.Add(newGrid);
            // Advances two columns, which leaves column 4 empty as a spacer before the close
            // button.
            messagecol +=2;

            Grid.SetColumn(close_button, messagecol);
            Grid.SetRow(close_button, 0);
            message_box.Children.Add(close_button);
            
            message_box.Visibility = Visibility.Visible;
            message_box.Width = 540;
            // Moves the grid's top margin from 78 to 150 to make room for the banner; close_Click
            // sets it back to 78.
            dataGrid1.Margin = new Thickness(12, 150, 0, 0);
        }

        //function to set the margin to normal for viewing other details after clicking close message box
        private void close_Click(object sender, RoutedEventArgs e)
        {
           
            // Hides the banner without removing its children.
            message_box.Visibility = Visibility.Hidden;
            dataGrid1.Margin = new Thickness(12, 78, 0, 0);
        }
        //- End of Event Handlers -#
        //-----------------------#



        //- Structure for datagridview itemsource
        //--------------------------------------#
        
        public struct WMI_info
        {
            /// <summary>
            /// Item and value pair with the same shape as a row of the wmi_info table.
            /// </summary>
            public string item { get; set; }
            public string value { get; set; }
        };




    }
}
