/*
 * Checks connectivity to the remote desktop gateway and shows the results in this page's grid, in
 * one of two modes chosen by global_data.isCloud. When isCloud is not 1, a rescan starts an outer
 * BackgroundWorker that starts an inner one running the scanning view's rds_DoWork. The outer
 * worker polls the shared Result field until the inner worker's completion handler sets it, then
 * refreshes the tree icon and calls Window_loaded, which renders global_data.rds_dataTable into
 * dataGrid1. In cloud mode, Window_loaded calls LoadAssistTSToolSummaryData, which either runs an
 * external tool that exports a JSON summary or falls back to a service-based check that fills
 * rds_dataTable. The JSON is cached in static fields and drawn by ParseAndDisplaySummaryData as
 * one labelled grid per top-level key. Alongside this, a banner driven by
 * global_data.RDSAuthParamBannerErrorLevel warns about missing authentication parameters and can
 * send the app back to the scanning view.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Script.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Navigation;
using System.Windows.Threading;

namespace agent_troubleshooting_tool
{
    /// <summary>
    /// This is a customer class which has functions to check the connectivity between the client machine and
    /// RDS Gateway.
    /// </summary>
    public partial class connectivity_rds : Window
    {
        /// <summary>
        /// Static, so it is shared by every instance of this page. It is true while a summary
        /// worker is running: LoadAssistTSToolSummaryData returns early while it is set, and
        /// Window_loaded shows the spinner instead of starting a second export.
        /// </summary>
        private static bool AssistRDSSummaryLoading = false;
        /// <summary>
        /// Set to true together with cachedSummaryJson only after a summary file has been read
        /// successfully. Window_loaded then redraws from the cache without running the export tool
        /// again, and the cloud branch of Button_Click clears both fields to force a reload.
        /// </summary>
        private static bool AssistRDSSummaryDataLoaded = false;
        /// <summary>
        /// Holds the raw JSON text of the last summary that loaded successfully. It stays null
        /// after a failed load or a fallback check, so those cases are retried the next time the
        /// page loads.
        /// </summary>
        private static string cachedSummaryJson = null;

        public static readonly string programFilesX86 = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86);
        /// <summary>
        /// Whether this executable exists decides whether the summary worker runs a real export or
        /// the fallback connectivity check.
        /// </summary>
        public static readonly string summaryExePath = Path.Combine(programFilesX86, "EvdezaMeeting", "AgentTroubleshootingTool.exe");

        public static readonly string localAppData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
        /// <summary>
        /// Used in two places: it is passed to the export tool as its destination, and afterwards
        /// it is read back as the summary. If the file already exists, it is reused unless a
        /// regeneration is forced.
        /// </summary>
        public static readonly string summaryFilePath = Path.Combine(localAppData, "DesktopCentral_Agent", "AssistTroubleShootingRDSSummary.json");

        /// <summary>
        /// The export path is wrapped in quotes so that it reaches the tool as a single argument
        /// even when the local application data folder contains spaces.
        /// </summary>
        public static readonly string summaryExportArguments = "-export_summary -export_path=\"" + summaryFilePath + "\"";

        #region - Global Variables Declaration -

        /// <summary>
        /// The outer worker. It runs rdsWorker_DoWork, which starts the inner worker and waits for
        /// its outcome, and its completion handler updates the tree icon and redraws the page.
        /// </summary>
        BackgroundWorker http_rdsWorker = new BackgroundWorker();
        /// <summary>
        /// The inner worker. It runs the scanning view's rds_DoWork, and its completion handler
        /// rds_RunCompleted reports "Success" or "Failure" through the Result field.
        /// </summary>
        BackgroundWorker http_rdsbw = new BackgroundWorker();
        /// <summary>
        /// Passes the inner worker's outcome to the outer worker's polling loop. The value is
        /// "Success", "Failure" or null, and the loop resets it to null after reading it so the
        /// next rescan does not see an old result.
        /// </summary>
        string Result;

        #endregion

        #region - DLLImport -

        /// <summary>
        /// This function is used to import the functions from a specifed DLL file
        /// </summary>
        /// <param name="vault_DataSpaceId"></param>
        /// <param name="vault_DataID"></param>
        /// <param name="vault_Data"></param>
        /// <returns></returns>
        [DllImport("UEMSAgentCryptoHandler.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern UInt32 _DLL_RetrieveSecureData(IntPtr vault_DataSpaceId, IntPtr vault_DataID, ref IntPtr vault_Data);
        #endregion

        /// <summary>
        /// This is a default constructor which initializes all the visible attributes
        /// that are defined in the design view(XAML).
        /// </summary>
        public connectivity_rds()
        {
            InitializeComponent();
            // Other code reaches this page through this global. The summary worker's completion
            // handler also uses it instead of this, so results go to the instance that was
            // constructed most recently.
            global_data.rds_page_obj = this;
        }

        #region - Default Functions and Events -
        /// <summary>
        /// This function is called when clicking on the webpage link that is available in the datarow of a datagrid.
        /// This is done by launching an instance of URI(Uniform Resource Identifier) using the input link.
        /// This way, we can let the user know that, the connection cannot be established because he/she has
        /// not not allowed the connection.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void WebPageClick(object sender, RequestNavigateEventArgs e)
        {
            // Opens the link with the shell's default handler. Setting Handled stops the Hyperlink
            // from also trying to navigate inside the WPF frame.
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            e.Handled = true;
        }

        /// <summary>
        /// This function is used to get the specific cell of a datagrid using the specified
        /// row and column values.
        /// </summary>
        /// <param name="row"></param>
        /// <param name="column"></param>
        /// <returns></returns>
        public DataGridCell GetCell(int row, int column)
        {
            // GetRow may scroll the grid to create a virtualized row, so calling this method can
            // change the scroll position.
            DataGridRow rowContainer = GetRow(row);

            if (rowContainer != null)
            {
                // The row's cells live under a DataGridCellsPresenter, which is found with a
                // depth-first search of the row's visual tree.
                DataGridCellsPresenter presenter = GetVisualChild<DataGridCellsPresenter>(rowContainer);

                // try to get the cell but it may possibly be virtualized
                DataGridCell cell = (DataGridCell)presenter.ItemContainerGenerator.ContainerFromIndex(column);

                // With column virtualization, cells for columns that are off screen have no
                // container yet. Scrolling the column into view creates the cell, and then the
                // lookup is repeated once. The method can still return null.
                if (cell == null)
                {
                    //now try to bring into view and retreive the cell
                    dataGrid1.ScrollIntoView(rowContainer, dataGrid1.Columns[column]);
                    cell = (DataGridCell)presenter.ItemContainerGenerator.ContainerFromIndex(column);
                }
                return cell;
            }
            return null;
        }

        /// <summary>
        /// This function is uses GetRow() function to retrieve the row visual element from a specified row number.
        /// For this function, our function expects that the specified row is not accessible(firstly).
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public DataGridRow GetRow(int index)
        {
            // ContainerFromIndex returns null when the row has not been generated, for example
            // because it is virtualized out of view.
            DataGridRow row = (DataGridRow)dataGrid1.ItemContainerGenerator.ContainerFromIndex(index);

            if (row == null)
            {
                // may be virtualized, bring into view and try again
                dataGrid1.UpdateLayout();
                dataGrid1.ScrollIntoView(dataGrid1.Items[index]);
                row = (DataGridRow)dataGrid1.ItemContainerGenerator.ContainerFromIndex(index);
            }

            return row;
        }

        /// <summary>
        /// This function is used to get the visual child of a visual element.
        /// This function is used to get the cell of a datagrid datarow.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="parent"></param>
        /// <returns></returns>
        public static T GetVisualChild<T>(Visual parent) where T : Visual
        {
            // Searches depth-first in pre-order and returns the first descendant of type T, or
            // null (the default for T) when there is none. A direct child is tested before any of
            // its own children are searched.
            T child = default(T);

            int numVisuals = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < numVisuals; i++)
            {
                Visual v = (Visual)VisualTreeHelper.GetChild(parent, i);
                child = v as T;

                if (child == null)
                {
                    child = GetVisualChild<T>(v);
                }

                if (child != null)
                {
                    break;
                }
            }
            return child;
        }
        #endregion

        #region - User Defined Functions and Events -

        /// <summary>
        /// This function is executed when clicking the 'Rescan' button in this page.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Cloud mode: the cached summary and its loaded flag are cleared so that the call
            // below with forceRegenerate set to true runs the export tool again, even if a summary
            // file already exists.
            if (global_data.isCloud == 1)
            {
                Logger.USERMSG("Rescanning to reload summary data...");
                AssistRDSSummaryDataLoaded = false;
                cachedSummaryJson = null;
                summaryContainer.Children.Clear();
                summaryContainer.Visibility = Visibility.Collapsed;
                // The table must be emptied here because the fallback check fills it. If rows were
                // left over, Window_loaded would show the table instead of the summary.
                global_data.rds_dataTable.Clear();
                dataGrid1.Items.Clear();
                dataGrid1.Visibility = Visibility.Collapsed;
                // Starts the background load. While it runs, the spinner is shown and the rescan
                // button is hidden.
                LoadAssistTSToolSummaryData(true);
            }
            else
            {
                // Mode that is not cloud: the banner, message and rescan button are hidden while
                // the scan runs. Window_loaded shows the rescan button again once rows exist.
                RDSUpdateBannerVisiblity(0);
                message_box.Visibility = System.Windows.Visibility.Hidden;
                rescan.Visibility = System.Windows.Visibility.Hidden;


                // ItemsSource is cleared first because WPF does not allow changes to Items while
                // ItemsSource is set, and Items.Clear would throw.
                dataGrid1.ItemsSource = null;
                dataGrid1.Items.Clear();
                dataGrid1.Visibility = System.Windows.Visibility.Hidden;

                Logger.USERMSG("Rescanning to check RDS gateway Connectivity...");
                // Shows the scanning text and the spinner, which Window_loaded hides again when
                // results are shown.
                textBlock2.Visibility = Visibility.Visible;
                viewbox1.Visibility = Visibility.Visible;
                global_data.rds_dataTable.Clear();
                check_rds();
            }

        }

        /// <summary>
        /// This function is used to check the RDS Gateway Connectivity
        /// by invoking the utility method.
        /// </summary>
        public void check_rds()
        {
            try
            {
                // Resets the label to the gateway name followed by a new line so that each scan
                // builds its label from scratch. rdsWorker_RunCompleted later copies this text
                // into the scanning view.
                global_data.rds_nametext = global_data.gd_rds_name + Environment.NewLine;

                global_data.rds_dataTable.Clear();
                http_rdsWorker.WorkerSupportsCancellation = true;
                // The handlers are removed and then added again so that repeated rescans keep
                // exactly one subscription each. Without the removal, every call would add another
                // handler and the work would run several times per start.
                http_rdsWorker.DoWork -= rdsWorker_DoWork;
                http_rdsWorker.RunWorkerCompleted -= rdsWorker_RunCompleted;
                http_rdsWorker.DoWork += rdsWorker_DoWork;
                http_rdsWorker.RunWorkerCompleted += rdsWorker_RunCompleted;
                // If a scan is already running, the new request is only logged and no second scan
                // is started.
                if (!http_rdsWorker.IsBusy)
                {
                    http_rdsWorker.RunWorkerAsync();
                }
                else
                {
                    Logger.USERMSG("Exception");
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// This function is worker function that executes the specified process(execute the utility method).
        /// </summary>
        /// <param name="Sender"></param>
        /// <param name="e"></param>
        private void rdsWorker_DoWork(object Sender, DoWorkEventArgs e)
        {
            try
            {
                http_rdsbw.WorkerSupportsCancellation = true;
                // The same remove-then-add pattern keeps one DoWork handler on the inner worker.
                // The handler is a method of the scanning view object held in global_data.
                http_rdsbw.DoWork -= global_data.scanning_image_obj.rds_DoWork;
                http_rdsbw.RunWorkerCompleted -= rds_RunCompleted;
                http_rdsbw.DoWork += global_data.scanning_image_obj.rds_DoWork;
                http_rdsbw.RunWorkerCompleted += rds_RunCompleted;
                http_rdsbw.RunWorkerAsync();
                // Polls every 500 ms. The loop ends when rds_RunCompleted sets Result to "Success"
                // or "Failure", or when cancellation is requested on the outer worker.
                while (true)
                {
                    if (http_rdsWorker.CancellationPending != true)
                    {
                        if (Result == "Success")
                        {
                            // A nonzero banner level is moved to 4, which the banner code treats
                            // like 0 (banner hidden, no auth check). This also ends the 15-second
                            // wait loop in CheckAndDisplayAuthBanner, which continues only while
                            // the level is 1.
                            if (global_data.RDSAuthParamBannerErrorLevel != 0)
                                global_data.RDSAuthParamBannerErrorLevel = 4;

                            Logger.USERMSG("Removing-banner since connection between RDS-Tool is established.");
                            e.Result = "Success";
                            // Result is cleared after it is copied into e.Result so that the next
                            // scan starts without an answer already waiting for it.
                            Result = null;
                            break;
                        }
                        else if (Result == "Failure")
                        {
                            e.Result = "Failure";
                            Result = null;
                            break;
                        }
                        else
                        {
                            //Do nothing
                        }
                    }
                    else
                    {
                        // Setting Cancel makes rdsWorker_RunCompleted see Cancelled, so the tree
                        // icon keeps its previous state.
                        e.Cancel = true;
                        break;
                    }
                    Thread.Sleep(500);
                }
            }
            catch (Exception ex)
            {
                Logger.USERMSG(ex.Message);
            }
        }

        /// <summary>
        /// This function is a worker process function that is executed once the thread process works correctly and normally without any error.
        /// </summary>
        /// <param name="Sender"></param>
        /// <param name="e"></param>
        private void rds_RunCompleted(object Sender, RunWorkerCompletedEventArgs e)
        {
            // Result is set only when the inner worker finished without cancellation or error and
            // returned exactly "Success" or "Failure". In any other case Result stays null, and
            // the polling loop keeps waiting until cancellation.
            if ((!(e.Cancelled)) && (e.Error == null))
            {
                if (e.Result.ToString() == "Success")
                { Result = "Success"; }
                else if (e.Result.ToString() == "Failure")
                { Result = "Failure"; };
            }
        }

        private void rdsWorker_RunCompleted(object Sender, RunWorkerCompletedEventArgs e)
        {
            // Runs on the thread that started the outer worker (the UI thread), so it can write to
            // controls in the scanning view directly.
            global_data.scanning_image_obj.rds_name.Text = global_data.rds_nametext;

            // The tree icon is 1 on success and -1 on failure or a missing result. A cancelled
            // scan leaves the icon as it was.
            if (!(e.Cancelled))
            {
                if (e.Result != null && e.Result.ToString() == "Success")
                {
                    global_data.treeview_icons["rds"] = 1;
                }
                else
                {
                    global_data.treeview_icons["rds"] = -1;
                }
            }
            Logger.USERMSG("RDS gateway Rescan Complete...");

            global_data.writeResult(global_data.logger);

            // Redraws the page from rds_dataTable, which the scan has filled by now.
            Window_loaded();
        }


        /// <summary>
        /// This function is executed when loading the page. This function is used to display
        /// the corresponding functions based on the previous pages results:
        /// # If the check succeeded, this will be caused on no-agent issues(since
        /// the check is performed-to agent related data)
        /// # If the check failed, this function will display the relevant information about the
        /// identified error.
        /// </summary>
        public void Window_loaded()
        {
            // The language and the localized texts are loaded again on every call, so the labels
            // and headers set below follow the current OS locale.
            global_data.applicationLang = System.Windows.Markup.XmlLanguage.GetLanguage(global_data.GetOSLocaleEx());
            this.Language = global_data.applicationLang;
            global_data.LoadRquiredTexts();
            textBlock1.Text = global_data.rds_textBlock1;
            textBlock3.Text = global_data.rds_textBlock3;
            string remarks, kblink;

            dataGrid1.Items.Clear();
            dataGrid1.IsReadOnly = true;
            // If the table has rows, they are shown in the grid. Otherwise, cloud mode shows the
            // JSON summary and the other mode shows a plain explanatory text.
            if (global_data.rds_dataTable.Rows.Count > 0)
            {
                textBlock1.Visibility = Visibility.Visible;
                textBlock3.Visibility = Visibility.Visible;
                textBlock2.Visibility = Visibility.Hidden;
                summaryContainer.Visibility = Visibility.Collapsed;
                dataGrid1.Visibility = Visibility.Visible;
                rescan.Content = global_data.btn_rescan;
                rescan.ToolTip = global_data.btn_rescan_tooltip;
                rescan.Visibility = Visibility.Visible;
                viewbox1.Visibility = Visibility.Hidden;
                foreach (DataRow row in global_data.rds_dataTable.Rows)

                {

                    remarks = string.Empty;
                    // Builds the first column from row[1] and row[2]. An empty row[1] gives an
                    // empty cell. A row[2] of at most one character gives row[1] alone. Otherwise
                    // both are joined with a colon. For example, the fallback's App server row
                    // with port "443" shows as "host:443", while the components row, whose port is
                    // " ", shows only its name.
                    if (String.Compare(row[1].ToString(), string.Empty) == 0)
                    {
                        remarks = string.Empty;
                    }
                    else if (row[2].ToString().Length <= 1)
                    {
                        remarks = row[1].ToString();
                    }
                    else
                    {
                        remarks = row[1].ToString() + ":" + row[2].ToString();
                    }
                    kblink = string.Empty;
                    // The knowledge-base text appears for any row whose column 5 (status text) is
                    // not empty, so a row whose text is "Successful" gets it too. The link target
                    // itself comes from column 6.
                    if (!string.IsNullOrEmpty(row[5].ToString()))
                    {
                        kblink = global_data.rdsKbArticle;
                    }
                    // The anonymous object's property names are the paths that the grid's column
                    // bindings read.
                    dataGrid1.Items.Add(new { dn = remarks, status = row[4], remarks = row[5], url = row[6].ToString(), kblink = kblink });
                    Logger.DEBUGMSG("RDSAuthParamBannerErrorLevel :  " + global_data.RDSAuthParamBannerErrorLevel);
                    try
                    {
                        // This check sits inside the row loop, so more than one banner task can be
                        // started. The global RDSDisplayAuthParamBannerLock lets only the first
                        // task query the auth parameters; the others only refresh the banner and
                        // wait.
                        if (global_data.RDSAuthParamBannerErrorLevel != 0 && global_data.RDSAuthParamBannerErrorLevel != 4)
                        {
                            // The task runs on the thread pool because CheckAndDisplayAuthBanner
                            // blocks and sleeps. The continuation runs on the UI thread through
                            // FromCurrentSynchronizationContext, which is needed because switching
                            // pages touches windows. The InitiateRecoveryScan flag, set from 0 to
                            // 1, makes the switch happen only once.
                            Task.Factory.StartNew(() => CheckAndDisplayAuthBanner()).ContinueWith(
                           (task) =>
                           {
                               if (task.Result && global_data.InitiateRecoveryScan == 0)
                               {
                                   global_data.InitiateRecoveryScan = 1;
                                   RDSSwitchHomePage(null, new RoutedEventArgs());
                               }
                           }, TaskScheduler.FromCurrentSynchronizationContext());
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.USERMSG("Error occured while dispalying warning/error banner : " + ex.Message);
                        // If scheduling the banner task throws, the banner is hidden so that an
                        // incomplete banner does not remain on screen.
                        RDSUpdateBannerVisiblity(0);
                    }
                }

                // Headers are set only when there are at least four columns, because indexes 0 to
                // 3 are used. The remarks column gets Star width so it takes up the remaining
                // space.
                if (dataGrid1.Items.Count > 0 && dataGrid1.Columns.Count > 3)
                {
                    dataGrid1.Columns[0].Header = global_data.dn;
                    dataGrid1.Columns[1].Header = global_data.status;
                    dataGrid1.Columns[2].Header = global_data.remarks;
                    dataGrid1.Columns[3].Header = global_data.knownledge_base;
                    dataGrid1.Columns[2].Width = new DataGridLength(1.0, DataGridLengthUnitType.Star);
                }
            }
            else
            {
                // Cloud mode with no table rows: all controls of the other mode are hidden and the
                // summary path is used instead.
                if (global_data.isCloud == 1)
                {
                    textBlock1.Visibility = System.Windows.Visibility.Collapsed;
                    textBlock2.Visibility = Visibility.Collapsed;
                    textBlock3.Visibility = System.Windows.Visibility.Collapsed;
                    viewbox1.Visibility = System.Windows.Visibility.Collapsed;
                    dataGrid1.Visibility = Visibility.Collapsed;
                    message_box.Visibility = System.Windows.Visibility.Collapsed;
                    RDSAgentInitAlertBorder.Visibility = System.Windows.Visibility.Collapsed;
                    rescan.Content = global_data.btn_rescan;
                    rescan.ToolTip = global_data.btn_rescan_tooltip;
                    rescan.Visibility = Visibility.Visible;

                    // Three cases: a cached summary is redrawn immediately; a load that is already
                    // running only shows the spinner; otherwise a load is started without forcing
                    // regeneration, so an existing summary file is reused.
                    if (AssistRDSSummaryDataLoaded && cachedSummaryJson != null)
                    {
                        ParseAndDisplaySummaryData(cachedSummaryJson);
                    }
                    else if (AssistRDSSummaryLoading)
                    {
                        viewbox1.Visibility = Visibility.Visible;
                        rescan.Visibility = Visibility.Hidden;
                    }
                    else
                    {
                        LoadAssistTSToolSummaryData(false);
                    }

                }
                else
                {
                    // Mode that is not cloud with no rows: only the explanatory text is shown.
                    textBlock2.Visibility = Visibility.Visible;
                    textBlock2.Text = global_data.rds_textBlock2;
                }

            }
        }

        /// <summary>
        /// Replaces the scanning view with a new instance, so that a scan runs again after the auth
        /// parameters have arrived.
        /// </summary>
        private void RDSSwitchHomePage(Object sender, RoutedEventArgs e)
        {
            Logger.DEBUGMSG("RDSSwitchHomePage : Inside switchHomePage");
            Frame main_frame = null;
            // Takes frame1 from the MainWindow instance found among the open windows. If there are
            // several, the last one found is used.
            foreach (Window win in Application.Current.Windows)
            {
                if (win.GetType() == typeof(MainWindow))
                {
                    main_frame = (win as MainWindow).frame1;
                }
            }
            // The old scanning view is emptied and closed before the new one is created. The
            // global references are then pointed at the new instance so that other code, including
            // rdsWorker_DoWork, uses it.
            global_data.scanning_image_obj.Content = null;
            global_data.scanning_image_obj.Close();
            scanning_imageview scanning_imageview_obj = new scanning_imageview();
            global_data.scanning_image_obj = scanning_imageview_obj;
            // The new scanning window is not shown itself; only its content element is placed in
            // the main frame, and main_frame_content records which page the frame now shows.
            global_data.scanning_image_content = scanning_imageview_obj.Content;
            main_frame.Content = global_data.scanning_image_content;
            global_data.main_frame_content = "scanning_imageview";
            Logger.DEBUGMSG("RDSSwitchHomePage : End of switchHomePage");
        }

        /// <summary>
        /// Runs on a thread-pool thread. Only the caller that takes the global lock shows the
        /// warning and then asks the service whether auth parameters exist. If they exist, the
        /// level becomes 4 (the banner is cleared); if not, every view still at warning level 1 is
        /// raised to alert level 2. Only the caller that took the lock can return true.
        /// </summary>
        public bool CheckAndDisplayAuthBanner()
        {
            bool flag = false;
            Logger.DEBUGMSG("Inside of RDSCheckAndDisplayAuthBanner");
            if (!global_data.RDSDisplayAuthParamBannerLock)
            {
                global_data.RDSDisplayAuthParamBannerLock = true;
                Logger.USERMSG("RDSCheckAndDisplayAuthBanner - Going to display the warning banner & Checking if Auth params are recived");
                RDSUpdateBannerText();
                flag = CheckForAuthParamsPresent();

                if (flag)
                {
                    Logger.USERMSG("RDSCheckAndDisplayAuthBanner - AuthParams Found going to reinitiate TS-Scan");
                    global_data.RDSAuthParamBannerErrorLevel = 4;
                }
                else
                {
                    Logger.USERMSG("RDSCheckAndDisplayAuthBanner - Going to display the error banner. AuthParams not available");
                    UpdateErrorBannersInViews();
                }
            }
            // Every caller refreshes the banner here, including callers that did not get the lock,
            // so the banner reflects whatever level the lock holder has set.
            RDSUpdateBannerText();

            // Blocks for as long as the level stays at the warning value 1, checking every 15
            // seconds. Another path must change the level, for example a successful rescan setting
            // 4 or the alert promotion setting 2.
            while (global_data.RDSAuthParamBannerErrorLevel == 1)
            {
                Thread.Sleep(15000);
            }
            RDSUpdateBannerText();
            Logger.DEBUGMSG("End of CheckAndDisplayAuthBanner");
            return flag;
        }

        /// <summary>
        /// Returns true only if the service is running and the helper's JSON reports
        /// areAllAuthParamsPresent as nonzero. For example,
        /// {"AuthParamsInfo":{"areAllAuthParamsPresent":0,"isCSRPresent":1,"isAuthTokenPresent":0}}
        /// returns false and sets IsCSRPresent to true and IsAuthTokenPresent to false.
        /// </summary>
        public bool CheckForAuthParamsPresent()
        {
            string errorString;
            bool flag = false;

            if (global_data.isServiceRunning())
            {
                // A control code is sent to the service before the helper is queried with the
                // "-authparams" switch. The response is then read as JSON.
                global_data.SendControlCodeToService(220);
                string output = global_data.getResponseFromATTUtil("-authparams");
                Logger.USERMSG("CheckForAuthParamsPresent : Response from TSToolUtil - " + output);

                if (output != null)
                {
                    Dictionary<string, object> json = global_data.Parse(output) as Dictionary<string, object>;

                    if (json != null)
                    {
                        Logger.USERMSG("CheckForAuthParamsPresent : Parsed JSON response from TSToolUtil");
                        // A JSON "Error" object means the helper failed. Its ErrorString is only
                        // logged; the function returns false and the global CSR and token flags
                        // are left unchanged.
                        Dictionary<string, object> error = json.ContainsKey("Error") ? json["Error"] as Dictionary<string, object> : null;
                        if (error != null)
                        {
                            errorString = error.ContainsKey("ErrorString") ? error["ErrorString"] as string : "Unknown error from TSToolUtil";
                            Logger.USERMSG("CheckForAuthParamsPresent : Error received from TSToolUtil - " + errorString);
                        }
                        else
                        {
                            Dictionary<string, object> authParamsInfo = json.ContainsKey("AuthParamsInfo") ? json["AuthParamsInfo"] as Dictionary<string, object> : null;
                            // Each flag is true only when its key exists and converts to a nonzero
                            // integer. A missing AuthParamsInfo object or a missing key counts as
                            // false.
                            flag = authParamsInfo != null && authParamsInfo.ContainsKey("areAllAuthParamsPresent") ? (Convert.ToInt32(authParamsInfo["areAllAuthParamsPresent"]) != 0) : false;
                            global_data.IsCSRPresent = authParamsInfo != null && authParamsInfo.ContainsKey("isCSRPresent") ? (Convert.ToInt32(authParamsInfo["isCSRPresent"]) != 0) : false;
                            global_data.IsAuthTokenPresent = authParamsInfo != null && authParamsInfo.ContainsKey("isAuthTokenPresent") ? (Convert.ToInt32(authParamsInfo["isAuthTokenPresent"]) != 0) : false;
                            Logger.USERMSG("CheckForAuthParamsPresent : CSR Present - " + global_data.IsCSRPresent + " AuthToken Present - " + global_data.IsAuthTokenPresent + " Are All Auth Params Present - " + flag);
                        }
                    }
                }
            }
            else
            {
                Logger.USERMSG("CheckForAuthParamsPresent : Service is not running. Cannot check for authentication parameters.");
            }
            Logger.USERMSG("CheckForAuthParamsPresent : Returning value - " + flag);

            return flag;
        }


        /// <summary>
        /// May be called from worker threads, so every change to a control goes through a
        /// synchronous Dispatcher.Invoke on the application dispatcher. Levels 0 and 4 hide the
        /// banner. Level 1 shows a warning and level 2 an alert, each with its own text and colors.
        /// </summary>
        public void RDSUpdateBannerText()
        {
            Logger.DEBUGMSG("RDSUpdateBannerText :  RDSAuthParamBannerErrorLevel - " + global_data.RDSAuthParamBannerErrorLevel);

            if (global_data.RDSAuthParamBannerErrorLevel != 0 && global_data.RDSAuthParamBannerErrorLevel != 4)
            {
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Render, new Action(() =>
                {
                    var gradientBrush = new LinearGradientBrush();
                    // If the switch matches neither case, both gradient stops keep default(Color)
                    // and the text color stays black.
                    Color colorTop = default(Color), colorBottom = default(Color);
                    Brush fontColor = Brushes.Black;
                    switch (global_data.RDSAuthParamBannerErrorLevel)
                    {
                        case 1:
                            RDSAgentInitAlert.Text = "Warning: RDS " + global_data.authParamsWarningMessage;
                            // The warning colors are literal values here, while the alert colors
                            // come from shared settings in global_data.
                            colorTop = (Color)ColorConverter.ConvertFromString("#FFFCEFE2");   // "#FFFCEFE2" For Warning
                            colorBottom = (Color)ColorConverter.ConvertFromString("#FFFAE0D0");//#FFFAE0D0
                            fontColor = new SolidColorBrush(System.Windows.Media.Color.FromRgb(80, 55, 0)); //#503700 Dark yellow
                            break;
                        case 2:
                            RDSAgentInitAlert.Text = "Alert: " + global_data.authParamsErrorMessage;
                            colorTop = (Color)ColorConverter.ConvertFromString(global_data.error_topColour);
                            colorBottom = (Color)ColorConverter.ConvertFromString(global_data.error_bottomColour);
                            fontColor = Brushes.DarkRed;
                            break;
                    }
                    // With the start and end points at x 0.5 and y 0 to 1, the gradient runs
                    // vertically from colorTop at the top edge to colorBottom at the bottom edge.
                    gradientBrush.StartPoint = new System.Windows.Point(0.5, 0);
                    gradientBrush.EndPoint = new System.Windows.Point(0.5, 1);
                    gradientBrush.GradientStops.Add(new GradientStop(colorTop, 0));
                    gradientBrush.GradientStops.Add(new GradientStop(colorBottom, 1));
                    RDSAgentInitAlertBorder.Background = gradientBrush;
                    RDSAgentInitAlert.Foreground = fontColor;
                }));

                RDSUpdateBannerVisiblity(1);
            }
            else
            {
                RDSUpdateBannerVisiblity(0);
            }
            Logger.DEBUGMSG("RDSUpdateBannerText :  End of RDSUpdateBannerText");
        }

        /// <summary>
        /// Visibility 0 hides the banner and shows the grid. Visibility 1 shows the banner, and
        /// hides the grid when the level is 1 or 4. Any other value does nothing. The alignment is
        /// updated outside the Invoke calls because RDSUpdateBannerAlignment marshals to the UI
        /// thread itself.
        /// </summary>
        public void RDSUpdateBannerVisiblity(uint visiblity)
        {
            Logger.DEBUGMSG("RDSUpdateBannerVisiblity :  visiblity - " + visiblity);
            switch (visiblity)
            {
                case 0:
                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Render, new Action(() =>
                    {
                        RDSAgentInitAlert.Visibility = Visibility.Hidden;
                        RDSAgentInitAlertBorder.Visibility = Visibility.Hidden;
                        dataGrid1.Visibility = Visibility.Visible;
                    }));
                    RDSUpdateBannerAlignment(false);
                    break;
                case 1:
                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Render, new Action(() =>
                    {
                        RDSAgentInitAlert.Visibility = Visibility.Visible;
                        RDSAgentInitAlertBorder.Visibility = Visibility.Visible;
                        if (global_data.RDSAuthParamBannerErrorLevel == 1 || global_data.RDSAuthParamBannerErrorLevel == 4)
                        {
                            dataGrid1.Visibility = Visibility.Hidden;
                        }
                        else
                        {
                            dataGrid1.Visibility = Visibility.Visible;
                        }
                    }));
                    RDSUpdateBannerAlignment(true);
                    break;
                default:
                    break;
            }
            Logger.DEBUGMSG("RDSUpdateBannerVisiblity :  Updated Visiblity");
        }

        public void RDSUpdateBannerAlignment(bool showBanner)
        {
            Logger.DEBUGMSG("RDSUpdateBannerAlignment :  showBanner - " + showBanner);
            var bannerHeight = 0.0d;
            // Retrieve the banner height with adjusted margin
            if (showBanner)
            {
                // The banner height has to be read on the UI thread, so it is fetched with
                // Dispatcher.Invoke. It is the height from the last layout, plus a 7-pixel gap.
                // For example, a 30-pixel banner moves the grid's top margin from 80 to 117.
                bannerHeight = (double)Application.Current.Dispatcher.Invoke(new Func<double>(() => RDSAgentInitAlertBorder.RenderSize.Height)) + 7;
                Logger.DEBUGMSG("RDSUpdateBannerAlignment :  bannerHeight - " + bannerHeight);
            }

            Application.Current.Dispatcher.Invoke(DispatcherPriority.Render, new Action(() =>
            {
                dataGrid1.Margin = new Thickness(12, 80 + bannerHeight, 0, 0);
            }));
            Logger.DEBUGMSG("RDSUpdateBannerAlignment :  Updated Alignment");
        }

        /// <summary>
        /// Raises every view that is still at warning level 1 to alert level 2, including the RDS
        /// view, which also ends the wait loop in CheckAndDisplayAuthBanner. Views at any other
        /// level are left unchanged.
        /// </summary>
        public void UpdateErrorBannersInViews()
        {
            if (global_data.NSAuthParamBannerErrorLevel == 1)
            {
                global_data.NSAuthParamBannerErrorLevel = 2;
            }
            if (global_data.DSAuthParamBannerErrorLevel == 1)
            {
                global_data.DSAuthParamBannerErrorLevel = 2;
            }
            if (global_data.DCAuthParamBannerErrorLevel == 1)
            {
                global_data.DCAuthParamBannerErrorLevel = 2;
            }
            if (global_data.RDSAuthParamBannerErrorLevel == 1)
            {
                global_data.RDSAuthParamBannerErrorLevel = 2;
            }
        }

        private void dataGrid1_Loaded(object sender, RoutedEventArgs e)
        {
            // Sets the same headers as Window_loaded, but only checks that items exist. The
            // indexes 0 to 3 are assumed to be valid columns.
            if (dataGrid1.Items.Count > 0)
            {
                dataGrid1.Columns[0].Header = global_data.dn;
                dataGrid1.Columns[1].Header = global_data.status;
                dataGrid1.Columns[2].Header = global_data.remarks;
                dataGrid1.Columns[3].Header = global_data.knownledge_base;
                dataGrid1.Columns[2].Width = new DataGridLength(1.0, DataGridLengthUnitType.Star);
                dataGrid1.Visibility = Visibility.Visible;
            }
        }
        #endregion

        /// <summary>
        /// Runs on the summary worker's thread and does not touch controls. It only appends rows to
        /// rds_dataTable through SyncAdd and records messages in global_data.errors. Window_loaded
        /// then draws these rows when the worker completes.
        /// </summary>
        private void CheckRDSCloudConnectivityFallback()
        {
            Logger.USERMSG("CheckRDSCloudConnectivityFallback -> AgentTroubleshootingTool.exe not found, using fallback connectivity check.");

            global_data.rds_dataTable.Clear();

            // These server names are defaults. They are kept unless the helper's JSON provides a
            // Name, and a JSON object without a Name sets the name to null, which skips that row
            // below.
            string APP_RL_RDS_SERVER = "assist.evdeza.com";
            string APP_RL_RDS_SERVER_REASON = "";
            string RL_RDS_GATEWAY = "gateway.zohoassist.com";
            string RL_RDS_GATEWAY_REASON = "";
            string protocol = "https";
            string port = "443";
            string errorString = null;
            int appErrorCode = 0;
            int gwErrorCode = 0;

            // Appends the server and port lines, plus a proxy line when a proxy is enabled, to the
            // label that the scan started.
            global_data.rds_nametext = global_data.rds_nametext + "IP: " + APP_RL_RDS_SERVER + "\nPort: " + port;

            if (global_data.proxy_isenabled == "yes")
            {
                global_data.rds_nametext = global_data.rds_nametext + "\n" + global_data.siv_viaproxy + " " + global_data.proxy_isenabled;
            }

            if (global_data.isServiceRunning())
            {
                // Sends a control code to the service and then reads the helper's "-rds" output.
                // The expected JSON has either an "Error" object or "App Server" and "Gateway
                // Server" objects with Name, ErrorString and ErrorCode fields.
                global_data.SendControlCodeToService(216);
                string output = global_data.getResponseFromATTUtil("-rds");

                if (output != null)
                {
                    Dictionary<string, object> json = global_data.Parse(output) as Dictionary<string, object>;

                    if (json != null)
                    {
                        Dictionary<string, object> error = json.ContainsKey("Error") ? json["Error"] as Dictionary<string, object> : null;
                        if (error != null)
                        {
                            // On a helper error, both servers get the same reason. Their error
                            // codes stay 0, so both are listed below as Failed.
                            errorString = error.ContainsKey("ErrorString") ? error["ErrorString"] as string : "Unknown error from TSToolUtil";
                            global_data.errors["rds"] = errorString;
                            RL_RDS_GATEWAY_REASON = errorString;
                            APP_RL_RDS_SERVER_REASON = errorString;
                        }
                        else
                        {
                            Dictionary<string, object> app_server = json.ContainsKey("App Server") ? json["App Server"] as Dictionary<string, object> : null;
                            Dictionary<string, object> gateway_server = json.ContainsKey("Gateway Server") ? json["Gateway Server"] as Dictionary<string, object> : null;

                            if (app_server != null)
                            {
                                APP_RL_RDS_SERVER = app_server.ContainsKey("Name") ? app_server["Name"] as string : null;
                                APP_RL_RDS_SERVER_REASON = app_server.ContainsKey("ErrorString") ? app_server["ErrorString"] as string : null;
                                appErrorCode = app_server.ContainsKey("ErrorCode") ? Convert.ToInt32(app_server["ErrorCode"]) : 0;
                            }

                            if (gateway_server != null)
                            {
                                RL_RDS_GATEWAY = gateway_server.ContainsKey("Name") ? gateway_server["Name"] as string : null;
                                RL_RDS_GATEWAY_REASON = gateway_server.ContainsKey("ErrorString") ? gateway_server["ErrorString"] as string : null;
                                gwErrorCode = gateway_server.ContainsKey("ErrorCode") ? Convert.ToInt32(gateway_server["ErrorCode"]) : 0;
                            }
                        }
                    }
                }
                else
                {
                    Logger.USERMSG("No response received from the TS Tool utility.");

                    // A missing response and a stopped service are handled like a helper error:
                    // both reasons get the message and both codes stay 0. For example, with the
                    // service stopped you get two Failed rows carrying that message, followed by
                    // the components row.
                    errorString = "No response received from the TS Tool utility.";
                    global_data.errors["rds"] = errorString;
                    RL_RDS_GATEWAY_REASON = errorString;
                    APP_RL_RDS_SERVER_REASON = errorString;
                }
            }
            else
            {
                Logger.USERMSG("Service is not running; unable to verify RDS Cloud connectivity.");

                errorString = "Service is not running; unable to verify RDS Cloud connectivity.";
                global_data.errors["rds"] = errorString;
                RL_RDS_GATEWAY_REASON = errorString;
                APP_RL_RDS_SERVER_REASON = errorString;
            }

            // An error code of 0, whether it was parsed or is still the default, adds a
            // seven-value row marked Failed with KB links and stores the reason as the page error.
            // A nonzero code adds a six-value row marked Successful. Each failing step overwrites
            // global_data.errors["rds"], so the last failure is the one that stays.
            if (!string.IsNullOrEmpty(APP_RL_RDS_SERVER))
            {
                if (appErrorCode == 0)
                {
                    global_data.errors["rds"] = APP_RL_RDS_SERVER_REASON;
                    global_data.rds_dataTable.SyncAdd(new object[] { "App server", APP_RL_RDS_SERVER, port, protocol, "Failed", APP_RL_RDS_SERVER_REASON, global_data.GetRDSCommunicationKbLinks() });
                }
                else
                {
                    errorString = "Successful";
                    global_data.rds_dataTable.SyncAdd(new object[] { "App server", APP_RL_RDS_SERVER, port, protocol, "Successful", errorString });
                }
            }

            if (!string.IsNullOrEmpty(RL_RDS_GATEWAY))
            {
                if (gwErrorCode == 0)
                {
                    global_data.errors["rds"] = RL_RDS_GATEWAY_REASON;
                    global_data.rds_dataTable.SyncAdd(new object[] { "Gateway server", RL_RDS_GATEWAY, port, protocol, "Failed", RL_RDS_GATEWAY_REASON, global_data.GetRDSCommunicationKbLinks() });
                }
                else
                {
                    errorString = "Successful";
                    global_data.rds_dataTable.SyncAdd(new object[] { "Gateway server", RL_RDS_GATEWAY, port, protocol, "Successful", errorString });
                }
            }

            var Providers_path = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86) + "\\EvdezaMeeting" + "\\";
            // The remote-control components count as installed only if both executables exist in
            // the program folder. The row uses " " as its port so that Window_loaded shows the
            // name alone.
            bool RDS_Installed = File.Exists(Providers_path + "\\" + "Connect.exe") && File.Exists(Providers_path + "\\" + "ZAService.exe");

            if (RDS_Installed)
            {
                errorString = "OK";
                global_data.rds_dataTable.SyncAdd(new object[] { "Remote control components", "Remote control components", " ", protocol, "Available", errorString, global_data.GetRDSCommunicationKbLinks() });
            }
            else
            {
                errorString = "RDS components not available";
                global_data.errors["rds"] = errorString;
                global_data.rds_dataTable.SyncAdd(new object[] { "Remote control components", "Remote control components", " ", protocol, "Not Found", errorString, global_data.GetRDSCommunicationKbLinks() });
            }
        }

        /// <summary>
        /// Runs the export tool without a shell and without a window, and blocks the calling thread
        /// until the tool exits. It is called only from the summary worker's DoWork, so the UI
        /// stays responsive. Any exception from Process.Start goes to the caller's catch block.
        /// </summary>
        private int RunSummaryExportProcess()
        {
            Logger.USERMSG("RunSummaryExportProcess -> Launching: " + summaryExePath + " " + summaryExportArguments);

            ProcessStartInfo startInfo = new ProcessStartInfo();
            startInfo.FileName = summaryExePath;
            startInfo.Arguments = summaryExportArguments;
            startInfo.UseShellExecute = false;
            startInfo.CreateNoWindow = true;
            startInfo.WindowStyle = ProcessWindowStyle.Hidden;

            using (Process proc = Process.Start(startInfo))
            {
                proc.WaitForExit();
                int exitCode = proc.ExitCode;
                Logger.USERMSG("RunSummaryExportProcess -> Process exited with code: " + exitCode);
                return exitCode;
            }
        }

        /// <summary>
        /// Must be called on the UI thread because it changes the spinner and the rescan button.
        /// The static loading flag rejects overlapping loads. A new worker is created for each
        /// call, and its result is "fallback", the JSON text, or null on any failure.
        /// </summary>
        public void LoadAssistTSToolSummaryData(bool forceRegenerate)
        {
            if (AssistRDSSummaryLoading)
            {
                viewbox1.Visibility = Visibility.Visible;
                return;
            }

            AssistRDSSummaryLoading = true;
            viewbox1.Visibility = Visibility.Visible;
            rescan.Visibility = Visibility.Hidden;

            BackgroundWorker worker = new BackgroundWorker();

            worker.DoWork += (s, args) =>
            {
                try
                {
                    // Check whether AgentTroubleshootingTool.exe is installed in the EvdezaMeeting folder
                    if (!File.Exists(summaryExePath))
                    {
                        // TS-Tool not installed — fall back to basic connectivity check from RDS-Tool itself
                        Logger.USERMSG("LoadAssistTSToolSummaryData -> AgentTroubleshootingTool.exe not found at: " + summaryExePath + ". Using fallback connectivity check.");
                        CheckRDSCloudConnectivityFallback();
                        args.Result = "fallback";
                        return;
                    }

                    // The tool is run only when regeneration is forced or no summary file exists.
                    // A nonzero exit code ends the load without reading an older file.
                    bool needToRegenerateTSToolSummaryFile = forceRegenerate || !File.Exists(summaryFilePath);

                    if (needToRegenerateTSToolSummaryFile)
                    {
                        int exitCode = RunSummaryExportProcess();
                        if (exitCode != 0)
                        {
                            Logger.USERMSG("LoadAssistTSToolSummaryData -> Process failed with exit code: " + exitCode);
                            args.Result = null;
                            return;
                        }
                    }
                    else
                    {
                        Logger.USERMSG("LoadAssistTSToolSummaryData -> Using existing summary file: " + summaryFilePath);
                    }

                    // Checked again after a successful export, because the tool can exit with 0
                    // and still not write the file. Without this check, ReadAllText would throw.
                    if (!File.Exists(summaryFilePath))
                    {
                        Logger.USERMSG("Summary file not found: " + summaryFilePath);
                        args.Result = null;
                        return;
                    }

                    string jsonContent = File.ReadAllText(summaryFilePath);
                    args.Result = jsonContent;
                }
                catch (Exception ex)
                {
                    Logger.USERMSG("LoadAssistTSToolSummaryData -> Error: " + ex.Message);
                    args.Result = null;
                }
            };

            worker.RunWorkerCompleted += (s, args) =>
            {
                // The loading flag is reset first, so a later load is allowed whichever path
                // follows. The global page object is used for all UI updates.
                AssistRDSSummaryLoading = false;
                connectivity_rds pageObj = global_data.rds_page_obj;
                pageObj.viewbox1.Visibility = Visibility.Collapsed;
                pageObj.rescan.Content = global_data.btn_rescan;
                pageObj.rescan.ToolTip = global_data.btn_rescan_tooltip;
                pageObj.rescan.Visibility = Visibility.Visible;
                // On failure the spinner is hidden and the rescan button is shown, but nothing
                // else is drawn and the cache is left unchanged, so the next Window_loaded starts
                // a new load.
                if (args.Error != null || args.Result == null)
                {
                    Logger.USERMSG("LoadAssistTSToolSummaryData -> Failed to load summary data.");
                    return;
                }

                // The fallback has filled rds_dataTable, so Window_loaded takes its table branch
                // and draws those rows.
                if ((string)args.Result == "fallback")
                {
                    Logger.USERMSG("LoadAssistTSToolSummaryData -> Fallback connectivity check completed. Refreshing UI.");
                    pageObj.Window_loaded();
                    return;
                }

                try
                {
                    string jsonContent = (string)args.Result;
                    // The JSON is cached before it is drawn, so a later Window_loaded redraws it
                    // even if this page instance is replaced.
                    cachedSummaryJson = jsonContent;
                    AssistRDSSummaryDataLoaded = true;
                    pageObj.ParseAndDisplaySummaryData(jsonContent);
                }
                catch (Exception ex)
                {
                    Logger.USERMSG("Error loading summary data: " + ex.Message);
                }
            };

            worker.RunWorkerAsync();
        }

        private string FormatSectionHeader(string key)
        {
            // Every underscore in the key becomes a space. For example, the key "Network_Details"
            // becomes the header "Summary - Network Details".
            return "Summary - " + key.Replace("_", " ");
        }

        /// <summary>
        /// Each top-level JSON key becomes a bold label followed by a read-only grid, added in the
        /// order the keys are enumerated. Sections that are empty, scalar or otherwise unusable get
        /// neither a label nor a grid. Any exception is logged, and the sections added before it
        /// stay in the container.
        /// </summary>
        private void ParseAndDisplaySummaryData(string jsonContent)
        {
            try
            {
                JavaScriptSerializer serializer = new JavaScriptSerializer();
                Dictionary<string, object> jsonObject = serializer.Deserialize<Dictionary<string, object>>(jsonContent);

                summaryContainer.Children.Clear();

                foreach (var item in jsonObject)
                {
                    DataTable dt = new DataTable();
                    List<string> columns = new List<string>();

                    ArrayList arr = item.Value as ArrayList;
                    Dictionary<string, object> obj = item.Value as Dictionary<string, object>;

                    // In an array section, the columns come from the keys of the first element.
                    // Later elements are matched to those columns, so extra keys are dropped and
                    // missing ones become "". For example,
                    // [{"name":"a","status":"ok"},{"name":"b"}] gives the row b with an empty
                    // status. If the first element is not an object, the whole section is skipped.
                    if (arr != null && arr.Count > 0)
                    {
                        var sample = arr[0] as Dictionary<string, object>;
                        if (sample == null) continue;
                        columns = new List<string>(sample.Keys);
                        foreach (var col in columns)
                        {
                            dt.Columns.Add(col, typeof(string));
                        }

                        foreach (var entry in arr)
                        {
                            var row = entry as Dictionary<string, object>;
                            if (row != null)
                            {
                                DataRow dr = dt.NewRow();
                                foreach (var col in columns)
                                {
                                    dr[col] = row.ContainsKey(col) && row[col] != null ? row[col].ToString() : "";
                                }
                                dt.Rows.Add(dr);
                            }
                        }
                    }
                    else if (obj != null && obj.Count > 0)
                    {
                        // An object section becomes a two-column name/value table with one row per
                        // property. Nested values are shown through their ToString text.
                        columns.Add("name");
                        columns.Add("value");
                        dt.Columns.Add("name", typeof(string));
                        dt.Columns.Add("value", typeof(string));

                        foreach (var pair in obj)
                        {
                            DataRow dr = dt.NewRow();
                            dr["name"] = pair.Key;
                            dr["value"] = pair.Value != null ? pair.Value.ToString() : "";
                            dt.Rows.Add(dr);
                        }
                    }
                    else
                    {
                        continue;
                    }

                    TextBlock sectionLabel = new TextBlock();
                    sectionLabel.Text = FormatSectionHeader(item.Key);
                    sectionLabel.Height = 28;
                    sectionLabel.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                    sectionLabel.Margin = new Thickness(12, 20, 0, 0);
                    sectionLabel.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                    sectionLabel.Width = 400;
                    sectionLabel.FontWeight = FontWeights.Bold;
                    sectionLabel.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#0a71a7"));
                    sectionLabel.FontFamily = new FontFamily("Segoe UI");
                    sectionLabel.FontSize = 14;

                    DataGrid dataGrid = new DataGrid();
                    dataGrid.AutoGenerateColumns = false;
                    dataGrid.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
                    dataGrid.Margin = new Thickness(12, 5, 12, 0);
                    dataGrid.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                    dataGrid.IsReadOnly = true;
                    dataGrid.CanUserSortColumns = false;
                    dataGrid.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
                    dataGrid.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
                    dataGrid.SelectionUnit = DataGridSelectionUnit.Cell;
                    dataGrid.HeadersVisibility = DataGridHeadersVisibility.Column;
                    dataGrid.GridLinesVisibility = DataGridGridLinesVisibility.All;
                    dataGrid.BorderBrush = Brushes.Gray;
                    dataGrid.BorderThickness = new Thickness(1);

                    Style cellStyle = new Style(typeof(DataGridCell));
                    cellStyle.Setters.Add(new Setter(FontFamilyProperty, new FontFamily("Segoe UI")));
                    cellStyle.Setters.Add(new Setter(FontSizeProperty, 12.0));

                    // Selected cells get a light gray background and black text, so a selection
                    // stays readable.
                    Trigger selectedTrigger = new Trigger
                    {
                        Property = DataGridCell.IsSelectedProperty,
                        Value = true
                    };
                    selectedTrigger.Setters.Add(new Setter(BackgroundProperty, Brushes.LightGray));
                    selectedTrigger.Setters.Add(new Setter(BorderBrushProperty, Brushes.LightGray));
                    selectedTrigger.Setters.Add(new Setter(ForegroundProperty, Brushes.Black));

                    cellStyle.Triggers.Add(selectedTrigger);
                    dataGrid.CellStyle = cellStyle;

                    foreach (var col in columns)
                    {
                        // A "kblink" column is drawn as a bold "KB Article" hyperlink whose
                        // NavigateUri is bound to the cell value. KbLinkTemplateSelector is given
                        // that template, an empty TextBlock template and the column name.
                        if (col == "kblink")
                        {
                            DataGridTemplateColumn templateColumn = new DataGridTemplateColumn();
                            templateColumn.Header = "KB Link";
                            templateColumn.MinWidth = 100;

                            FrameworkElementFactory hyperlinkContainer = new FrameworkElementFactory(typeof(TextBlock));
                            hyperlinkContainer.SetValue(System.Windows.FrameworkElement.HorizontalAlignmentProperty, System.Windows.HorizontalAlignment.Center);

                            FrameworkElementFactory hyperlinkFactory = new FrameworkElementFactory(typeof(Hyperlink));
                            hyperlinkFactory.SetBinding(Hyperlink.NavigateUriProperty, new System.Windows.Data.Binding(col));
                            hyperlinkFactory.AddHandler(Hyperlink.RequestNavigateEvent, new RequestNavigateEventHandler(SummaryHyperlink_RequestNavigate));

                            FrameworkElementFactory runFactory = new FrameworkElementFactory(typeof(Run));
                            runFactory.SetValue(Run.TextProperty, "KB Article");
                            runFactory.SetValue(TextElement.FontWeightProperty, FontWeights.Bold);
                            hyperlinkFactory.AppendChild(runFactory);

                            hyperlinkContainer.AppendChild(hyperlinkFactory);

                            DataTemplate contentTemplate = new DataTemplate();
                            contentTemplate.VisualTree = hyperlinkContainer;

                            DataTemplate defaultTemplate = new DataTemplate();
                            defaultTemplate.VisualTree = new FrameworkElementFactory(typeof(TextBlock));

                            templateColumn.CellTemplateSelector = new KbLinkTemplateSelector(contentTemplate, defaultTemplate, col);

                            dataGrid.Columns.Add(templateColumn);
                        }
                        else
                        {
                            DataGridTextColumn textColumn = new DataGridTextColumn();
                            // The header is the key with its first letter in upper case, for
                            // example "status" becomes "Status". Cell text wraps and has a little
                            // padding.
                            textColumn.Header = col.Substring(0, 1).ToUpper() + col.Substring(1);
                            textColumn.Binding = new System.Windows.Data.Binding(col);
                            textColumn.MinWidth = 100;

                            Style textStyle = new Style(typeof(TextBlock));
                            textStyle.Setters.Add(new Setter(TextBlock.TextWrappingProperty, TextWrapping.Wrap));
                            textStyle.Setters.Add(new Setter(TextBlock.PaddingProperty, new Thickness(4, 2, 4, 2)));
                            textColumn.ElementStyle = textStyle;

                            dataGrid.Columns.Add(textColumn);
                        }
                    }

                    ContextMenu cm = new ContextMenu();
                    // Because SelectionUnit is Cell, this menu's Copy command copies the selected
                    // cells.
                    cm.Items.Add(new MenuItem() { Command = System.Windows.Input.ApplicationCommands.Copy });
                    dataGrid.ContextMenu = cm;

                    if (dataGrid.Columns.Count > 0)
                    {
                        // The last column gets Star width so it fills the rest of the grid's
                        // width.
                        dataGrid.Columns[dataGrid.Columns.Count - 1].Width = new DataGridLength(1.0, DataGridLengthUnitType.Star);
                    }

                    // Binding to the DataView lets the string paths given to each column resolve
                    // against the DataTable's column names.
                    dataGrid.ItemsSource = dt.DefaultView;

                    summaryContainer.Children.Add(sectionLabel);
                    summaryContainer.Children.Add(dataGrid);
                }

                summaryContainer.Visibility = Visibility.Visible;
            }
            catch (Exception ex)
            {
                Logger.USERMSG("Error loading summary data: " + ex.Message);
            }
        }

        private void SummaryHyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // Only a link with a URI that is not empty opens in the shell's default handler.
            // Otherwise the event is left unhandled.
            if (e.Uri != null && !string.IsNullOrEmpty(e.Uri.ToString()))
            {
                Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
                e.Handled = true;
            }
        }
    }
}
