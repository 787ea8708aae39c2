/*
 * Shows server connectivity results in a WPF window and reruns the check on request. A rescan
 * clears global_data.dc_http and starts http_dcWorker, which starts the nested http_dcbw worker
 * and then polls the private Result field every 500 ms. http_dcbw_DoWork gathers per-server status
 * from the registry, the service's helper utility or stored JSON, and appends rows; its completion
 * handler sets Result, and the outer completion handler updates the tree icon and rebuilds the
 * page. Window_loaded fills dataGrid1 through http_check and may start a background task that
 * shows an authentication-parameter banner. Most state is shared through global_data.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using System.Security.Principal;
using System.Threading;
using System.Runtime.InteropServices;
using System.Data;
using Process_util;
using System.ComponentModel;
using System.Net;
using System.Net.Sockets;
using System.Windows.Threading;
using System.DirectoryServices;
using System.Net.NetworkInformation;
using Microsoft.Win32;
using System.Threading.Tasks;
using System.ServiceProcess;
using System.Management;
using System.IO.Pipes;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using System.Runtime.Serialization.Json;
using System.Diagnostics.CodeAnalysis;
namespace agent_troubleshooting_tool
{
    /// <summary>
    /// Interaction logic for connectivity_dc.xaml
    /// </summary>
    public partial class connectivity_dc : Window
    {
        /// <summary>
        /// Handshake between the two workers: http_dcbw_RunCompleted sets it to "Success" or
        /// "Failure", and the polling loop in http_dcWorker_DoWork reads it and sets it back to
        /// null so the next rescan starts from null.
        /// </summary>
        private String Result;                                   //Variable to compare returned status
        /// <summary>
        /// 0 until the install button is pressed once in the current scan. Button_Click_1 sets it
        /// to 1 so later presses start no second thread, and Button_Click puts it back to 0 on each
        /// rescan.
        /// </summary>
        private int CertificateInstall;                          //To install the Certificate only once

        /// <summary>
        /// Outer worker that only waits for the inner one. Button_Click replaces both workers
        /// before each rescan because check_http_dc and http_dcWorker_DoWork add their handlers
        /// with += every time, and a reused worker would run each handler once for every earlier
        /// scan.
        /// </summary>
        BackgroundWorker http_dcWorker = new BackgroundWorker();
        BackgroundWorker http_dcbw = new BackgroundWorker();
        /// <summary>
        /// Turns the colour strings kept in global_data into brushes for addMessageBox.
        /// </summary>
        private BrushConverter converter = new BrushConverter();
        
        public connectivity_dc()
        {
            InitializeComponent();
            // Each listed value of global_data.pmpordc selects one pair of header strings. Because
            // the values all differ, at most one branch runs, and any other value keeps whatever
            // InitializeComponent set.
            if (global_data.pmpordc == 2)
            {
                this.textBlock3.Text = global_data.cdc_textBlock3_pmp;
                this.textBlock1.Text = global_data.cdc_textBlock1_pmp;
            }
            if (global_data.pmpordc == 3)
            {
                this.textBlock3.Text = global_data.cdc_textBlock3_rap;
                this.textBlock1.Text = global_data.cdc_textBlock1_rap;
            }
            if (global_data.pmpordc == 4)
            {
                this.textBlock3.Text = global_data.cdc_textBlock3_vmp;
                this.textBlock1.Text = global_data.cdc_textBlock1_vmp;
            }
            if (global_data.pmpordc == 1)
            {
                this.textBlock3.Text = global_data.cdc_textBlock3_dc;
                this.textBlock1.Text = global_data.cdc_textBlock1_dc;
            }
            if (global_data.pmpordc == 5)
            {
                this.textBlock3.Text = global_data.cdc_textBlock3_ues;
                this.textBlock1.Text = global_data.cdc_textBlock1_ues;
            }
            if (global_data.pmpordc == 10)
            {
                this.textBlock3.Text = global_data.cdc_textBlock3_acp;
                this.textBlock1.Text = global_data.cdc_textBlock1_acp;
            }
            if (global_data.pmpordc == 15)
            {
                this.textBlock3.Text = global_data.cdc_textBlock3_dlp;
                this.textBlock1.Text = global_data.cdc_textBlock1_dlp;
            }

            else if (global_data.pmpordc == 11)
            {
                this.textBlock3.Text = global_data.cdc_textBlock3_dcp;
                this.textBlock1.Text = global_data.cdc_textBlock1_dcp;
            }
            // Both numbers of a pair select the same strings.
            if (global_data.pmpordc == 0x2711 || global_data.pmpordc == 0x2712)
            {
                this.textBlock3.Text = global_data.cdc_textBlock3_rpp;
                this.textBlock1.Text = global_data.cdc_textBlock1_rpp;
            }
            if (global_data.pmpordc == 0x2713 || global_data.pmpordc == 0x2714)
            {
                this.textBlock3.Text = global_data.cdc_textBlock3_mpp;
                this.textBlock1.Text = global_data.cdc_textBlock1_mpp;
            }
            if (global_data.pmpordc == 0x2715 || global_data.pmpordc == 0x2716)
            {
                this.textBlock3.Text = global_data.cdc_textBlock3_epp;
                this.textBlock1.Text = global_data.cdc_textBlock1_epp;
            }
            if (global_data.pmpordc == 0x2717 || global_data.pmpordc == 0x2718)
            {
                this.textBlock3.Text = global_data.cdc_textBlock3_ea;
                this.textBlock1.Text = global_data.cdc_textBlock1_ea;
            }
            

        }

        /// <summary>
        /// Decodes Base64 text into a UTF-8 string, so "aGk=" becomes "hi".
        /// Convert.FromBase64String throws FormatException for text that is not valid Base64 and
        /// ArgumentNullException for null.
        /// </summary>
        public static string Base64Decode(string base64EncodedData)
        {
            var base64EncodedBytes = System.Convert.FromBase64String(base64EncodedData);
            return System.Text.Encoding.UTF8.GetString(base64EncodedBytes);
        }

        /// <summary>
        /// Inserts spaces at word boundaries in joined identifiers. The pattern matches only
        /// zero-width positions, so Replace adds a space at each boundary and removes no character.
        /// </summary>
        public string splitString(string s)
        {
            // The three alternatives mark the end of a capital run that is followed by a
            // capitalised word, any capital that follows a non-capital, and a letter followed by a
            // non-letter. Traced on "DCServerName", the first rule fires between C and S and the
            // second between r and N, giving "DC Server Name"; "Port8383" becomes "Port 8383".
            // IgnorePatternWhitespace lets the pattern span several lines.
            System.Text.RegularExpressions.Regex r = new System.Text.RegularExpressions.Regex(@"
                (?<=[A-Z])(?=[A-Z][a-z]) |
                 (?<=[^A-Z])(?=[A-Z]) |
                 (?<=[A-Za-z])(?=[^A-Za-z])", System.Text.RegularExpressions.RegexOptions.IgnorePatternWhitespace);
            return r.Replace(s, " ");
        }

        /// <summary>
        /// Plain holder for an item name and its value.
        /// </summary>
        public struct dcserver_info
        {
            public string Item { get; set; }
            public string Value { get; set; }
        }

        public struct dcserver_conn
        {
            public string domain { get; set; }
            public string remarks { get; set; }
            public string KbLink { get; set; }
        }

        /// <summary>
        /// Sets global_data.dc_dnsWarning when the DCServerName or DCServerFlatName row in
        /// global_data.dc_http has status "Failed". This method only ever sets the flag to true;
        /// http_dcWorker_RunCompleted clears it after a successful rescan. With secure
        /// communication enabled, no row is checked.
        /// </summary>
        public void check_dcDNSWarning()
        {
            string domain_name = null;
            string status = null;
            if (!global_data.SC_Enabled)
            {
                foreach (DataRow httprow in global_data.dc_http.Rows)
                {
                    domain_name = httprow["domain_name"].ToString();
                    status = httprow["status"].ToString();

                    // Both the domain_name and status comparisons are exact and case-sensitive.
                    if (domain_name == "DCServerName" && status == "Failed")
                    {
                        global_data.dc_dnsWarning = true;
                    }
                    if (domain_name == "DCServerFlatName" && status == "Failed")
                    {
                        global_data.dc_dnsWarning = true;
                    }
                }
            }
        }

        /// <summary>
        /// Reads the server certificate type and root-certificate path from the agent's
        /// Certificates registry key and shows them as one line in SC_CertCA. For example, type 2
        /// with a common name longer than 10 characters gives "Third party, " followed by that
        /// name. Any exception, such as a non-numeric type or an unreadable certificate file, sets
        /// SC_CertCA to "Enabled" and leaves global_data.SC_ServerCN unchanged.
        /// </summary>
        public void GetSecureCommunicationDetails()
        {
            Logger.DEBUGMSG("@@@@ Inside connectivity_dc :GetSecureCommunicationDetails @@@@ ");

            String svcRegName = null;
            try
            {
                // WOW6432Node holds the registry's 32-bit view on 64-bit Windows. The choice
                // follows the bitness of the OS, not of this process.
                if (Environment.Is64BitOperatingSystem)
                {
                    svcRegName = "SOFTWARE\\WOW6432Node\\ZenvaTix\\DesktopCentral\\DCAgent\\Certificates";
                }
                else
                {
                    svcRegName = "SOFTWARE\\ZenvaTix\\DesktopCentral\\DCAgent\\Certificates";
                }

                String sCertCA = "", ActualServCertCA = "";
                sCertCA = NativeRegistryInterop.ReadValueAsString(NativeRegistryInterop.HKEY_LOCAL_MACHINE, svcRegName, "currentCertificateType", "0", 512);
                if (sCertCA != null)
                {
                    // int.Parse throws on non-numeric text, which lands in the catch and shows
                    // "Enabled". Numbers other than 1, 2 and 3, including 0, also show "Enabled".
                    int numCertCA = int.Parse(sCertCA);
                    if (numCertCA == 1)
                    {
                        ActualServCertCA = "Self signed";
                    }
                    else if (numCertCA == 2)
                    {
                        ActualServCertCA = "Third party";
                        // Only the third-party type sets global_data.CurrentServCertType.
                        // http_dcbw_DoWork later uses that value to drop the server-name rows from
                        // the scan; the other types leave it unchanged.
                        global_data.CurrentServCertType = 1;
                    }
                    else if (numCertCA == 3)
                    {
                        ActualServCertCA = "Enterprise";
                    }
                    else
                    {
                        ActualServCertCA = "Enabled";
                    }
                }
                else
                {
                    ActualServCertCA = "Enabled";
                }

                String CertPath = NativeRegistryInterop.ReadValueAsString(NativeRegistryInterop.HKEY_LOCAL_MACHINE, svcRegName, "ServerRootCertPath", "0", 512);
                // A path of "0" is treated the same as no path, so no certificate file is opened.
                if (CertPath != null && !CertPath.Equals("0"))
                {
                    var certificate = new X509Certificate2(CertPath);
                    String ServerCN = certificate.GetNameInfo(X509NameType.SimpleName, false);
                    // Common names of 10 characters or fewer are not appended.
                    if (ServerCN != null && ServerCN.Length > 10)
                    {
                        ActualServCertCA += ", ";
                        ActualServCertCA += ServerCN;
                    }
                }
                SC_CertCA.Text = ActualServCertCA;
                // Stores the whole combined text in global_data.SC_ServerCN, type label included,
                // not only the common name.
                global_data.SC_ServerCN = ActualServCertCA;
                Logger.DEBUGMSG("GetSecureCommunicationDetails : CurrentCertificateType - " + sCertCA + " ; ServerRootCertPath - " + CertPath);
            }
            catch (Exception e)
            {
                SC_CertCA.Text = "Enabled";
                Logger.USERMSG("connectivity_dc:GetSecureCommunicationDetails -> exception occured : {0} ", e.Message);
            }
        }
        /// <summary>
        /// Sets the UI language, loads texts, shows the secure-communication and closed-network
        /// lines when they apply, and fills the grid through http_check. It then decides whether
        /// the authentication banner task is needed. The grid is filled from whatever
        /// global_data.dc_http holds at that moment; with no rows, the scan-incomplete text is
        /// shown instead.
        /// </summary>
        public void Window_loaded()
        {
            // The OS locale becomes both the shared application language and this window's
            // Language, which WPF uses for culture-dependent formatting.
            global_data.applicationLang = System.Windows.Markup.XmlLanguage.GetLanguage(global_data.GetOSLocaleEx());
            this.Language = global_data.applicationLang;
            global_data.LoadRquiredTexts();
            this.textBlock4.Text = global_data.cdc_textBlock4;
            // Shown only when secure communication is enabled and isCloud is not 1. Button_Click
            // hides these lines during a rescan, and they are shown again here.
            if(global_data.SC_Enabled && global_data.isCloud != 1)
            {
                SC_param.Visibility = Visibility.Visible;
                SC_CertCA.Visibility = Visibility.Visible;
                SC_param.Text = "Trusted Communication:";
                GetSecureCommunicationDetails();
            }
            // isDSRouteEnabled is compared with the exact string "true", so "True" would not
            // match.
            if (global_data.isDSRouteEnabled.Equals("true"))
            {
                ClosedNetwork.Visibility = Visibility.Visible;
                ClosedNetwork.Text = "Agent present in a closed network";
            }
            rescan.Content = global_data.btn_rescan;
            rescan.ToolTip = global_data.btn_rescan_tooltip;
            // http_check runs before the banner decision, so the row count tested next reflects
            // the deduplicated table.
            http_check();
            /* Rhythm of doing task Start */
            bool isDataAvailable = global_data.dc_http.Rows.Count > 0 ? true : false;
            Logger.DEBUGMSG("DC : AuthParamBannerErrorLevel :  "+ global_data.DCAuthParamBannerErrorLevel + " isDataAvailable : "+ isDataAvailable);
            try
            {
                // The banner task starts only when there are results and the level is neither 0
                // nor 4. Levels 1 and 2, or any other value, start it.
                if (isDataAvailable                                &&
                    global_data.DCAuthParamBannerErrorLevel !=0    &&
                    global_data.DCAuthParamBannerErrorLevel !=4    )          /*If it's not success & not retry status then call task*/
                {
                    // CheckAndDisplayAuthBanner may sleep in 15-second steps, so it runs as a
                    // thread-pool task instead of on the UI thread.
                    Task<bool> CheckAndDisplayBannerTask = Task.Factory.StartNew(() => CheckAndDisplayAuthBanner());
                    // TaskScheduler.FromCurrentSynchronizationContext runs the continuation on the
                    // UI thread, which DCSwitchHomePage needs because it replaces frame content.
                    // That call must itself be made on the UI thread, otherwise it throws
                    // InvalidOperationException.
                    CheckAndDisplayBannerTask.ContinueWith((task) =>
                    {
                        // InitiateRecoveryScan works as a once-only switch. The first continuation
                        // that sees the parameters present sets it to 1 and opens the scanning
                        // page; later ones do nothing while it stays 1.
                        if (task.Result && global_data.InitiateRecoveryScan == 0)
                        {
                            global_data.InitiateRecoveryScan = 1;
                            DCSwitchHomePage(null, new RoutedEventArgs());
                        }
                    }, TaskScheduler.FromCurrentSynchronizationContext());
                }
            }
            catch (Exception e)
            {
                Logger.USERMSG("DC : Error occured while dispalying warning/error banner : " + e.Message);
                // When starting the task fails, the banner is hidden and the grid shown.
                DCUpdateBannerVisiblity(0);
            }
            /* Rhythm of doing task End */
        }

        /// <summary>
        /// Finds the main window's frame, closes the current scanning view and shows a new view's
        /// content in the frame. If several MainWindow instances are open, the last one enumerated
        /// is used, and m_frame stays null when none is open.
        /// </summary>
        void DCSwitchHomePage(object sender, RoutedEventArgs e)
        {
            Logger.DEBUGMSG("DCSwitchHomePage : Inside switchHomePage");
            Frame m_frame = null;
            foreach (Window w in Application.Current.Windows)
            {
                if (w.GetType() == typeof(MainWindow))
                {
                    m_frame = ((MainWindow)w).frame1;
                }
            }
            // Content is cleared before Close so the old view lets go of its visual tree.
            global_data.scanning_image_obj.Content = null;
            global_data.scanning_image_obj.Close();
            /*create new object to avoid weird memory location and exceptions from some race conditions*/
            global_data.scanning_image_obj = new scanning_imageview();
            global_data.scanning_image_content = global_data.scanning_image_obj.Content;
            m_frame.Content = global_data.scanning_image_content;
            // main_frame_content records, by name, which view the frame is showing.
            global_data.main_frame_content = "scanning_imageview";
            Logger.DEBUGMSG("DCSwitchHomePage : End of switchHomePage");
        }

        /// <summary>
        /// Shows the banner, checks once for the authentication parameters and waits while the warning level stays
        /// </summary>
        /// <returns>Whether all authentication parameters were found</returns>
        public bool CheckAndDisplayAuthBanner()
        {
            bool isAuthParamsPresent = false;
            Logger.DEBUGMSG("CheckAndDisplayAuthBanner : Inside of CheckAndDisplayAuthBanner");
            // Only a caller that finds DCDisplayAuthParamBannerLock false queries the service.
            // Nothing in this class clears the flag, so later callers go straight to drawing the
            // banner and waiting.
            if (!global_data.DCDisplayAuthParamBannerLock)
            {
                global_data.DCDisplayAuthParamBannerLock = true;
                Logger.USERMSG("DisplayAuthParamWarning - Going to display the warning banner & Checking if Auth params are recived");
                DCUpdateBannerText();
                // Either outcome moves the level off 1. Parameters that are found give level 4,
                // which hides the banner; missing ones turn every level-1 view into level 2, an
                // error banner.
                isAuthParamsPresent = CheckForAuthParamsPresent();
                if (isAuthParamsPresent)
                {
                    Logger.USERMSG("DisplayAuthParamWarning - AuthParams Found going to reinitiate TS-Scan");
                    global_data.DCAuthParamBannerErrorLevel = 4;
                }
                else
                {
                    Logger.USERMSG("DisplayAuthParamWarning - Going to display the error banner. AuthParams not available");
                    UpdateErrorBannersInViews();
                }
            }
            // Redraws the banner for the level just set; at level 4 this hides it.
            DCUpdateBannerText();
            // Waits while the level is 1. For the caller that ran the check, this has already
            // ended. Other callers check every 15 seconds until other code changes the level, and
            // block their thread-pool thread for the whole time.
            while (global_data.DCAuthParamBannerErrorLevel == 1)
            {
                Thread.Sleep(15000);
            }
            DCUpdateBannerText();
            Logger.DEBUGMSG("CheckAndDisplayAuthBanner : End of CheckAndDisplayAuthBanner");
            // Callers that skipped the check return false, so only the caller that ran the check
            // can trigger the switch to the scanning page.
            return isAuthParamsPresent;
        }

        /// <summary>
        /// Asks the service whether the authentication parameters are present
        /// </summary>
        public bool CheckForAuthParamsPresent()
        {
            // Starts false, so a stopped service, a null reply, a reply that does not parse to a
            // dictionary, an "Error" object or a missing key all give false.
            bool areAllAuthParamsPresent = false;
            if (global_data.isServiceRunning())
            {
                // The service is sent control code 220 before the helper utility is asked with
                // "-authparams".
                global_data.SendControlCodeToService(220);
                string utilResponse = global_data.getResponseFromATTUtil("-authparams");
                Logger.USERMSG("CheckForAuthParamsPresent : Response from TSToolUtil - " + utilResponse);
                if (utilResponse != null)
                {
                    // The as-cast gives null when the parsed root is not a Dictionary<string,
                    // object>, and all the checks below are then skipped.
                    var parsedResponseJSON = global_data.Parse(utilResponse) as Dictionary<string, object>;
                    if (parsedResponseJSON != null)
                    {
                        Logger.USERMSG("CheckForAuthParamsPresent : Parsed JSON response from TSToolUtil");
                        var TSToolUtilError = parsedResponseJSON.ContainsKey("Error") ? parsedResponseJSON["Error"] as Dictionary<string, object> : null;
                        if (TSToolUtilError != null)
                        {
                            string Error_string = TSToolUtilError.ContainsKey("ErrorString") ? TSToolUtilError["ErrorString"] as string : "Unknown error from TSToolUtil";
                            Logger.USERMSG("CheckForAuthParamsPresent : Error received from TSToolUtil - " + Error_string);
                        }
                        else
                        {
                            var authParamsInfo = parsedResponseJSON.ContainsKey("AuthParamsInfo") ? parsedResponseJSON["AuthParamsInfo"] as Dictionary<string, object> : null;
                            // Each flag is the key's value converted with Convert.ToInt32 and
                            // compared with 0, so 1 or any other non-zero number means present. A
                            // value that cannot convert, such as "yes", throws FormatException.
                            areAllAuthParamsPresent = (authParamsInfo != null && authParamsInfo.ContainsKey("areAllAuthParamsPresent")) ? Convert.ToInt32(authParamsInfo["areAllAuthParamsPresent"]) != 0 : false;
                            // Side effect: IsCSRPresent and IsAuthTokenPresent in global_data are
                            // overwritten, and they become false when AuthParamsInfo or the key is
                            // missing.
                            global_data.IsCSRPresent = (authParamsInfo != null && authParamsInfo.ContainsKey("isCSRPresent")) ? Convert.ToInt32(authParamsInfo["isCSRPresent"]) != 0 : false;
                            global_data.IsAuthTokenPresent = (authParamsInfo != null && authParamsInfo.ContainsKey("isAuthTokenPresent")) ? Convert.ToInt32(authParamsInfo["isAuthTokenPresent"]) != 0 : false;
                            Logger.USERMSG("CheckForAuthParamsPresent : CSR Present - " + global_data.IsCSRPresent + " AuthToken Present - " + global_data.IsAuthTokenPresent + " Are All Auth Params Present - " + areAllAuthParamsPresent);
                        }
                    }
                }
            }
            else
            {
                Logger.USERMSG("CheckForAuthParamsPresent : Service is not running. Cannot check for authentication parameters.");
            }
            Logger.USERMSG("CheckForAuthParamsPresent : Returning value - " + areAllAuthParamsPresent);
            return areAllAuthParamsPresent;
        }

        /// <summary>
        /// Display the text in warning/error banner
        /// </summary>
        public void DCUpdateBannerText()
        {
            Logger.DEBUGMSG("DCUpdateBannerText :  DCAuthParamBannerErrorLevel - " + global_data.DCAuthParamBannerErrorLevel);
            // Levels 0 and 4 hide the banner and any other level shows it. This method is called
            // from a background task, so every UI change goes through
            // Application.Current.Dispatcher.Invoke, which blocks until the UI thread has run the
            // action.
            if (global_data.DCAuthParamBannerErrorLevel != 0
                && global_data.DCAuthParamBannerErrorLevel != 4)
            {
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Render, new Action(
                    () =>
                    {
                        LinearGradientBrush myBrush = new LinearGradientBrush();
                        Color gradientStartColor = new Color(), gradientEndColor = new Color();
                        Brush fontColor = Brushes.Black;
                        // Level 1 is the amber warning and level 2 uses the error colours from
                        // global_data. Any other shown level keeps the old text and gets a
                        // gradient made from two default Color values, which are fully
                        // transparent.
                        switch (global_data.DCAuthParamBannerErrorLevel)
                        {
                            case (0):
                                break;
                            case (1):
                                // The warning text is a fixed prefix plus
                                // global_data.authParamsWarningMessage; the error text is "Alert:
                                // " plus authParamsErrorMessage.
                                AgentInitAlert.Text = "Warning: Central " + global_data.authParamsWarningMessage;
                                gradientStartColor = (Color)ColorConverter.ConvertFromString("#FFFCEFE2");
                                gradientEndColor = (Color)ColorConverter.ConvertFromString("#FFFAE0D0");
                                fontColor = new SolidColorBrush(Color.FromRgb(80, 55, 0));
                                break;
                            case (2):
                                AgentInitAlert.Text = "Alert: " + global_data.authParamsErrorMessage;
                                gradientStartColor = (Color)ColorConverter.ConvertFromString(global_data.error_topColour);
                                gradientEndColor = (Color)ColorConverter.ConvertFromString(global_data.error_bottomColour);
                                fontColor = Brushes.DarkRed;
                                break;
                        }
                        // Start and end points at (0.5,0) and (0.5,1) run the gradient from top to
                        // bottom in relative coordinates.
                        myBrush.StartPoint = new Point(0.5, 0);
                        myBrush.EndPoint = new Point(0.5, 1);
                        myBrush.GradientStops.Add(new GradientStop(gradientStartColor, 0));
                        myBrush.GradientStops.Add(new GradientStop(gradientEndColor, 1.0));
                        AgentInitAlertBorder.Background = myBrush;
                        AgentInitAlert.Foreground = fontColor;
                    }));
                // Visibility and layout are set in a separate step, which also moves the controls
                // below the banner.
                DCUpdateBannerVisiblity(1);
            }
            else
            {
                DCUpdateBannerVisiblity(0);
            }
            Logger.DEBUGMSG("DCUpdateBannerText :  End of DCUpdateBannerText");
        }

        /// <summary>
        /// Display/Hide the warning/error banner
        /// </summary>
        /// <param name="visiblity"></param>
        public void DCUpdateBannerVisiblity(uint visiblity)
        {
            Logger.DEBUGMSG("DCUpdateBannerVisiblity : Visiblity - " + visiblity);
            // 0 hides the banner and shows the grid. 1 shows the banner and hides the grid while
            // the level is 1 or 4, otherwise it keeps the grid visible. Any other value changes
            // nothing.
            switch (visiblity)
            {
                case 0:
                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Render, new Action(
                        () =>
                        {
                            // Hidden keeps the banner's layout space, unlike Collapsed;
                            // DCUpdateBannerAlignment(false) moves the controls back up.
                            AgentInitAlert.Visibility = Visibility.Hidden;
                            AgentInitAlertBorder.Visibility = Visibility.Hidden;
                            dataGrid1.Visibility = Visibility.Visible;
                        }));
                    // Alignment is recalculated after each visibility change so the margins match
                    // whether or not the banner is on screen.
                    DCUpdateBannerAlignment(false);
                    break;
                case 1:
                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Render, new Action(
                        () =>
                        {
                            AgentInitAlert.Visibility = Visibility.Visible;
                            AgentInitAlertBorder.Visibility = Visibility.Visible;
                            if (global_data.DCAuthParamBannerErrorLevel == 1
                                || global_data.DCAuthParamBannerErrorLevel == 4)
                            {
                                dataGrid1.Visibility = Visibility.Hidden;
                            }
                            else
                            {
                                dataGrid1.Visibility = Visibility.Visible;
                            }
                        }));
                    DCUpdateBannerAlignment(true);
                    break;
                default:
                    break;
            }
            Logger.DEBUGMSG("DCUpdateBannerVisiblity :  End of DCUpdateBannerVisiblity");
        }

        /// <summary>
        /// Update controls alignment based on the banner visiblity
        /// </summary>
        /// <param name="showBanner">Is banner being displayed</param>
        public void DCUpdateBannerAlignment(bool showBanner)
        {
            Logger.DEBUGMSG("DCUpdateBannerAlignment :  ShowBanner - " + showBanner);
            // With the banner shown, each control moves down by the banner border's rendered
            // height plus 7. A rendered height of 33 gives an offset of 40, so the top margins
            // become 120 for textBlock4, 145 for SC_param and SC_CertCA, and 200 for dataGrid1.
            // Without the banner the offset is 0.
            double bannerHeight = 0;
            if (showBanner)
            {             
                // RenderSize is read on the UI thread through Invoke with a Func<double>. Invoke
                // returns object, hence the cast, and a border that has not been laid out yet
                // reports 0, giving an offset of 7.
                bannerHeight = (double)Application.Current.Dispatcher.Invoke(DispatcherPriority.Render, new Func<double>(() => AgentInitAlertBorder.RenderSize.Height)) + 7;
                Logger.DEBUGMSG("DCUpdateBannerAlignment :  BannerHeight - " + bannerHeight);
            }
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Render, new Action(
                    () =>
                    {
                        // Base tops with no banner are 80, 105, 105 and 160.
                        textBlock4.Margin = new Thickness(12, 80 + bannerHeight, 0, 0);
                        SC_param.Margin = new Thickness(12, 105 + bannerHeight, 0, 0);
                        SC_CertCA.Margin = new Thickness(158, 105 + bannerHeight, 0, 0);
                        dataGrid1.Margin = new Thickness(12, 160 + bannerHeight, 0, 0);
                    }));
            Logger.DEBUGMSG("DCUpdateBannerAlignment :  Updated Alignment");
        }

        /// <summary>
        /// Turns every warning level (1) into an error level (2) for the four views whose levels
        /// are kept in global_data. Other levels, including 0 and 4, are left alone.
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

        /// <summary>
        /// Returns the cell at a row and column index, scrolling to realise virtualised containers
        /// when needed. It returns null when no row container can be obtained. The presenter is
        /// found by searching the row's visual tree, so the row must already be rendered.
        /// </summary>
        public DataGridCell GetCell(int row, int column)
        {
            DataGridRow rowContainer = GetRow(row);

            if (rowContainer != null)
            {
                System.Windows.Controls.Primitives.DataGridCellsPresenter presenter = GetVisualChild<System.Windows.Controls.Primitives.DataGridCellsPresenter>(rowContainer);

                // try to get the cell but it may possibly be virtualized
                DataGridCell cell = (DataGridCell)presenter.ItemContainerGenerator.ContainerFromIndex(column);
                // Cells can be virtualised too, so ScrollIntoView with that column realises the
                // cell before the second lookup.
                if (cell == null)
                {
                    // now try to bring into view and retreive the cell
                    dataGrid1.ScrollIntoView(rowContainer, dataGrid1.Columns[column]);
                    cell = (DataGridCell)presenter.ItemContainerGenerator.ContainerFromIndex(column);
                }
                return cell;
            }
            return null;
        }

        /// <summary>
        /// ContainerFromIndex returns null for rows that UI virtualisation has not created.
        /// UpdateLayout and ScrollIntoView force the row to be generated before the second attempt,
        /// and an index outside Items makes Items[index] throw.
        /// </summary>
        public DataGridRow GetRow(int index)
        {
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
        /// Depth-first search of the visual tree. Each child is tested before the search goes into
        /// it, and the first descendant of type T is returned, or null when none exists.
        /// </summary>
        public static T GetVisualChild<T>(Visual parent) where T : Visual
        {
            T child = default(T);

            int numVisuals = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < numVisuals; i++)
            {
                Visual v = (Visual)VisualTreeHelper.GetChild(parent, i);
                // as gives null for a child of another type, which starts the recursive search
                // under that child.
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
        /// <summary>
        /// Fills dataGrid1 from global_data.dc_http, one item per row, after removing rows with
        /// duplicate domain_name values. With no rows, it shows the scan-incomplete text instead of
        /// the grid.
        /// </summary>
        public void http_check()
        {
            textBlock4.Visibility = System.Windows.Visibility.Visible;
            dataGrid1.IsReadOnly = true;
            dataGrid1.CanUserSortColumns = true;
            // The deduplicated table replaces the shared one, so later readers, such as the banner
            // check in Window_loaded, see the reduced row count.
            global_data.dc_http = global_data.RemoveDuplicateRows(global_data.dc_http, "domain_name");
            // The summary is refreshed at most once per rescan. Button_Click sets IsUpdateSummary
            // to true and it is reset here after updateSummary runs; results loaded from JSON skip
            // this step.
            if ((!global_data.IsLoadFromJson) && (global_data.IsUpdateSummary))
            {
                global_data.updateSummary();
                global_data.IsUpdateSummary = false;
            }
            if (global_data.dc_http.Rows.Count > 0)
            {
                dataGrid1.Visibility = System.Windows.Visibility.Visible;
                textBlock2.Visibility = System.Windows.Visibility.Hidden; ;
                viewbox1.Visibility = System.Windows.Visibility.Hidden;
                rescan.Visibility = System.Windows.Visibility.Visible;
                foreach (DataRow row in global_data.dc_http.Rows)
                {
                    // If the Uri constructor below throws, the item keeps this fixed URI and the
                    // message is logged.
                    var uri_nologo = new Uri("https://10.1.1.1:8383//");
                    try
                    {
                        uri_nologo = new Uri(row[3]+"://"+row[1]+":"+row[2]);
                    }
                    catch(Exception e)
                    {
                        Logger.USERMSG(e.Message);
                    }
                    
                    string learnmorevar="",isTrustedCA="0", button="", buttonToolTip="";
                    learnmorevar = string.Empty;
                    // A non-empty KB column (index 6) makes the link text global_data.kbarticle;
                    // otherwise the link text stays empty.
                    if (!string.IsNullOrEmpty(row[6].ToString()))
                    {
                        learnmorevar = global_data.kbarticle;
                    }
                   foreach (string trustedCN in global_data.GetTrustedCNList())
                    {
                        // Contains is case-sensitive and matches any substring of the remarks. Any
                        // match flags the row with IsTrustedCA "1" and replaces the link text with
                        // "[" + LearnMore + "]"; several matches give the same result.
                        if (row["remarks"].ToString().Contains(trustedCN))
                        {
                            isTrustedCA = "1";
                            learnmorevar = "[";
                            learnmorevar += global_data.LearnMore;
                            learnmorevar += "]";
                        }
                    }
                    buttonToolTip = global_data.certInstallationButtonToolTip;                        
                    button = global_data.certInstallationButton;
                    // Items are added directly to Items, which WPF allows only while ItemsSource
                    // is null; Button_Click sets ItemsSource to null before clearing.
                    dataGrid1.Items.Add(new { URI = uri_nologo, Value=row[4], Error_string=row[5], KBarticle=row[6].ToString(), LearnMore = learnmorevar, IsTrustedCA = isTrustedCA, ToolTip=buttonToolTip, Button = button });
                }
            }
            else
            {
                textBlock2.Visibility = System.Windows.Visibility.Visible;
                textBlock2.Text = global_data.scanincomplete;
            }
        }
        /// <summary>
        /// When a KB link exists, shows the first row's remarks cell text in a message box. It then
        /// rewrites that cell as the same text followed by a read-KB hyperlink chosen by
        /// global_data.pmpordc. Column 5 is the cell index inside the row's presenter, and both
        /// lookups expect the cell to exist and hold a TextBlock.
        /// </summary>
        public void add_ReadKB()
        {
            if (global_data.dcServer_readKB != null || global_data.pmp_Server_readKB != null)
            {
                // Adding content to show/highlight error description in the grid
                DataGridCell cell = GetCell(0, 5);
                TextBlock l_DescriptionRead = cell.Content as TextBlock;
                
                System.Windows.MessageBox.Show(l_DescriptionRead.Text);
                // Adding content to show/highlight error description in the grid
                TextBlock tb = new TextBlock();
                Run RunText = new Run(global_data.readkb);
                Hyperlink kb_read = new Hyperlink(RunText);
                // Values 1 and 3 share a link, 2, 10, 15 and 11 each have their own, and every
                // other value falls to the last link.
                if (global_data.pmpordc == 1 || global_data.pmpordc == 3)
                {
                    kb_read.NavigateUri = new Uri("http://www.welrerel.com/products/desktop-central/knowledge-base.html");
                }
                else if (global_data.pmpordc == 2)
                {
                    kb_read.NavigateUri = new Uri("https://www.welrerel.com/patch-management/knowledge-base/");
                }
                else if (global_data.pmpordc == 10)
                {
                    kb_read.NavigateUri = new Uri("https://www.welrerel.com/application-control/knowledge-base/");
                }
                else if (global_data.pmpordc == 15)
                {
                    kb_read.NavigateUri = new Uri("https://www.welrerel.com/endpoint-dlp/knowledge-base/");
                }
                else if (global_data.pmpordc == 11)
                {
                    kb_read.NavigateUri = new Uri("https://www.welrerel.com/device-control/knowledge-base/");
                }
                else
                {
                    kb_read.NavigateUri = new Uri("https://www.welrerel.com/vulnerability-management/knowledge-base/");
                }
                // The handler opens the link in a browser, because a Hyperlink outside a
                // navigation host does not navigate by itself.
                kb_read.RequestNavigate += new RequestNavigateEventHandler(Hyperlink_RequestNavigate);
                tb.ToolTip = global_data.readkb_tooltip;
                tb.Inlines.Add(l_DescriptionRead.Text);
                tb.Inlines.Add("  ");
                tb.Inlines.Add(kb_read);
                cell.Content = tb;
            }
        }


        /// <summary>
        /// Rescan handler. It hides the banner, message box and rescan button, replaces both
        /// workers, clears the Result handshake, the grid and global_data.dc_http, shows the
        /// progress text and viewbox, and starts the scan. InstallCertificateCall also calls it,
        /// with a null sender, after a certificate install.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Lets http_check refresh the summary once for the new results.
            global_data.IsUpdateSummary = true;
            message_box.Visibility = System.Windows.Visibility.Hidden;
            DCUpdateBannerVisiblity(0);
            rescan.Visibility = System.Windows.Visibility.Hidden;
            // New workers drop the handlers added during the last scan.
            http_dcWorker = new BackgroundWorker();
            http_dcbw = new BackgroundWorker();
            Result = null;
            // ItemsSource is cleared before Items.Clear so the grid is in direct-items mode, where
            // Clear and later Add are allowed.
            dataGrid1.ItemsSource = null;
            dataGrid1.Items.Clear();
            dataGrid1.Visibility = System.Windows.Visibility.Hidden;
            // Re-arms the certificate button for the new scan.
            CertificateInstall = 0;

            Logger.USERMSG("Rescanning to check Destop Central Server HTTP Connectivity...");
            textBlock2.Visibility = System.Windows.Visibility.Visible;
            viewbox1.Visibility = System.Windows.Visibility.Visible;
            // Removes the rows from the last scan so they do not mix with the new rows.
            global_data.dc_http.Clear();

            this.textBlock4.Visibility = System.Windows.Visibility.Hidden;
            SC_param.Visibility = System.Windows.Visibility.Hidden;
            SC_CertCA.Visibility = System.Windows.Visibility.Hidden;
            ClosedNetwork.Visibility = System.Windows.Visibility.Hidden;

            check_http_dc();
        }

        /// <summary>
        /// Subscribes the outer worker's handlers and starts it unless it is still running.
        /// Exceptions from this setup are ignored.
        /// </summary>
        public void check_http_dc()
        {
            try
            {
                // WorkerSupportsCancellation must be true, otherwise CancelAsync throws
                // InvalidOperationException.
                http_dcWorker.WorkerSupportsCancellation = true;
                http_dcWorker.DoWork += new DoWorkEventHandler(http_dcWorker_DoWork);
                http_dcWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(http_dcWorker_RunCompleted);

                // RunWorkerAsync on a busy worker throws InvalidOperationException, so IsBusy is
                // tested first and the busy case is only logged.
                if (!http_dcWorker.IsBusy)
                    http_dcWorker.RunWorkerAsync();
                else
                    Logger.USERMSG("Exception");
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Runs on a worker thread. It starts the inner worker and polls every 500 ms for the
        /// Result value that the inner worker's completion handler writes. Cancelling this worker
        /// also cancels the inner one.
        /// </summary>
        private void http_dcWorker_DoWork(object Sender, DoWorkEventArgs e)
        {
            try
            {
                http_dcbw.WorkerSupportsCancellation = true;
                http_dcbw.DoWork += new DoWorkEventHandler(http_dcbw_DoWork);
                http_dcbw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(http_dcbw_RunCompleted);

                // http_dcbw is started from this worker thread, and its handlers are attached just
                // before the start.
                http_dcbw.RunWorkerAsync();

                while (true)
                {
                    if (http_dcWorker.CancellationPending)
                    {
                        e.Cancel = true;
                        http_dcbw.CancelAsync();
                        break;
                    }

                    // Result is reset to null once read, so a later scan does not see a stale
                    // value.
                    if (Result == "Success")
                    {
                        /* Rhythm Scan success scenario*/
                        if (global_data.DCAuthParamBannerErrorLevel != 0)
                        {
                            global_data.DCAuthParamBannerErrorLevel = 4;
                        }
                        Logger.USERMSG("Removing-banner since connection between DC-Tool is established.");
                        /* Rhythm  Scan success scenario*/
                        e.Result = "Success";
                        Result = null;
                        break;
                    }
                    else if (Result == "Failure")
                    {
                        e.Result = "Failure";
                        Result = null;
                        break;
                    }
                    // The half-second sleep keeps the poll from busy-spinning.
                    System.Threading.Thread.Sleep(500);
                }
            }
            catch (Exception)
            {
                // Any exception marks the scan as failed.
                e.Result = "Failure";
            }
        }

        /// <summary>
        /// Runs when the outer worker ends. Success sets the tree icon to 1 and clears
        /// is_dcServer_readKB; failure sets the icon to -1 and sets that flag. Both write results
        /// through global_data.writeResult and rebuild the page.
        /// </summary>
        private void http_dcWorker_RunCompleted(object Sender, RunWorkerCompletedEventArgs e)
        {
            // RunWorkerCompletedEventArgs.Result throws InvalidOperationException when Cancelled
            // is true, so the cancel check must come before any read of e.Result.
            if (e.Cancelled)
            {
                http_dcbw.CancelAsync();
            }
            else
            {
                // A run that was not cancelled leaves "Success" or "Failure" in e.Result.
                if (e.Result.ToString() == "Success")
                {
                    // A successful rescan clears the DNS warning, so the tree icon becomes 1.
                    global_data.dc_dnsWarning = false;
                    if (global_data.dc_dnsWarning)
                    {
                        global_data.treeview_icons["dc"] = 3;
                        global_data.warnings["dc"] = "Check DNS Mapping";
                    }
                    if (!(global_data.dc_dnsWarning))
                    {
                        global_data.treeview_icons["dc"] = 1;
                    }
                    global_data.is_dcServer_readKB = false;
                    Logger.USERMSG("Endpoint Central Connectivity Rescan Complete...");
                    global_data.writeResult(global_data.logger);
                    Window_Reload();
                }
                else if (e.Result.ToString() == "Failure")
                {
                    global_data.treeview_icons["dc"] = -1;
                    global_data.is_dcServer_readKB = true;
                    Logger.USERMSG("Endpoint Central Connectivity Rescan Complete...");
                    global_data.writeResult(global_data.logger);
                    Window_Reload();
                }
            }
        }

        /// <summary>
        /// Builds a details view for "connectivity_dc", moves its content into each MainWindow's
        /// frame and shows the home button. Content is set to null before Close because a WPF
        /// element can have only one logical parent, and the frame can take it only after it leaves
        /// the details window.
        /// </summary>
        public void Window_Reload()
        {
            foreach (Window w in Application.Current.Windows)
            {
                if (w.GetType() == typeof(MainWindow))
                {
                    string file_name = "connectivity_dc";
                    details home_page = new details(file_name);
                    var window_content = home_page.Content;
                    home_page.Content = null;
                    home_page.Close();
                    global_data.main_frame_content = "view_details";
                    ((MainWindow)w).frame1.Content = window_content;
                    ((MainWindow)w).home.Opacity = 1;
                    ((MainWindow)w).home.Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Inner worker body. It collects status for each server, appends one row per non-empty
        /// name to global_data.dc_http through Http_dcbw_successorfailureStatusUpdate, and sets
        /// e.Result from dcStatus. Cloud setups (isCloud 1) check the main, CDN, download and patch
        /// database servers. Other setups check up to five names or addresses of the main server,
        /// read from the distribution server's registry values when the DS route is enabled.
        /// </summary>
        private void http_dcbw_DoWork(object Sender, DoWorkEventArgs e)
        {
            string domain = null;
            string port = null;
            string Protocol = null;
            string Error_string = null;
            Logger.DEBUGMSG("@@@@ Inside connectivity_dc:http_dcbw_DoWork @@@@ ");
            try
            {
                int dcStatus = 0;
                bool IsDefaultCDN = true;
                String proxy_val = null;
                Registry_Oper reg_oper = new Registry_Oper();
                String productKey = "ZenvaTix\\DesktopCentral\\DCAgent";
                String port_protocol = null;
                reg_oper = new Registry_Oper();
                productKey = "ZenvaTix\\DesktopCentral\\DCAgent\\ServerInfo";
                // ServerInfo values supply server names, ports, protocol and proxy fields; the
                // Proxy subkey supplies ProxyEnabled.
                Hashtable dc_key_entities = reg_oper.Enumerate_Key(productKey);
                Hashtable proxy_key_entities = reg_oper.Enumerate_Key(productKey, "Proxy");
                foreach (DictionaryEntry de in proxy_key_entities)
                {
                    if (de.Key.ToString() == "ProxyEnabled")
                    {
                        proxy_val = de.Value.ToString().ToLower();
                    }
                }
                // An enabled proxy marks the proxy tree node as 1 and sets
                // global_data.proxy_isenabled. The value was lower-cased, so "Yes" also matches.
                if (proxy_val == "yes")
                {
                    global_data.proxy_isenabled = "yes";
                    global_data.treeview_icons["proxy"] = 1;
                    foreach (DictionaryEntry de in dc_key_entities)
                    {
                        if (de.Key.ToString() == "ProxyServerName")
                        {
                            String hostname = de.Value.ToString();
                        }
                        if (de.Key.ToString() == "ProxyUserName")
                        {
                            String username = de.Value.ToString();
                        }
                        if (de.Key.ToString() == "ProxyByPass")
                        {
                            String bypass = de.Value.ToString();
                        }
                    }
                }
                proxy_key_entities.Clear();
                http_oper request_call = new http_oper();
                // DCServerProtocol picks which registry value holds the port: "https" uses
                // DCServerSecurePort and "http" uses DCServerPort. Any other protocol leaves
                // port_protocol null, so no value matches it and the on-premises port stays null.
                foreach (DictionaryEntry de in dc_key_entities)
                {
                    if (de.Key.ToString() == "DCServerProtocol")
                    {
                        Protocol = de.Value.ToString();
                        if (Protocol == "https")
                        {
                            port_protocol = "DCServerSecurePort";
                        }
                        else if (Protocol == "http")
                        {
                            port_protocol = "DCServerPort";
                        }
                    }
                }

                if (global_data.isCloud == 1)
                {
                    // Both branches wrap their work in a while loop that ends with break. The body
                    // therefore runs at most once, and it is skipped when cancellation was already
                    // requested.
                    while (!http_dcbw.CancellationPending)
                    {
                        string dc_server_name = "";
                        string lastaccesserror = "";
                        int dc_serrcode = 0;
                        string ds_server_name = "";
                        string dlserror = "";
                        int dl_errcode = 0;
                        string cdn_server_name = "";
                        string cdnerror = "";
                        string cdn_host = string.Empty;
                        string cdn_port = string.Empty;
                        string cdn_filename = string.Empty;
                        int cdn_filecode = 0;
                        string patchdb1 = "patchdb.welrerel.com";
                        string patch1error = "";
                        int patch1Status = 0;
                        string patchdb2 = "patchdatabase.welrerel.com";
                        string patch2error = "";
                        int patch2Status = 0;
                        // This "443" is the port of the patch database rows.
                        string downloadserver_name = "443";
                        port = "443";
                        // Cloud results start as success, and any component reporting error code 0
                        // sets dcStatus to 0. A component absent from the reply leaves it
                        // unchanged, but one present without ErrorCode counts as 0.
                        dcStatus = 1;
                        productKey = "ZenvaTix\\DesktopCentral\\DCAgent";
                        Hashtable agent_reg_entry = reg_oper.Enumerate_Key(productKey);
                        Hashtable serverinfo_reg_entry = reg_oper.Enumerate_Key(productKey + "\\ServerInfo");
                        // m_Params supplies the starting ds_server_name and the port later used
                        // for the download server row.
                        global_data.DownloadServerParams m_Params = new global_data.DownloadServerParams();
                        ds_server_name = m_Params.domain;
                        foreach (DictionaryEntry de in agent_reg_entry)
                        {
                            // Value names in this branch are compared case-insensitively, unlike
                            // the exact matches in the on-premises branch.
                            if (String.Compare(de.Key.ToString(), "CDNBaseUrl", true) == 0)
                            {
                                try
                                {
                                    Uri cdnurl = new Uri(de.Value.ToString());
                                    cdn_host = cdnurl.Host;
                                    cdn_server_name = cdn_host;
                                    // Uri.Port is -1 only when the URL has no port and its scheme
                                    // has no default; an https URL without a port already reports
                                    // 443.
                                    if (cdnurl.Port == -1)
                                        cdn_port = "443";
                                    else
                                        cdn_port = Convert.ToString(cdnurl.Port);
                                    cdn_filename = cdnurl.PathAndQuery;
                                    cdn_filename += "/agent/config.txt";
                                }
                                catch (Exception ex)
                                {
                                    // An unparsable URL clears the CDN host, and cdn_server_name
                                    // keeps its earlier empty value, so no CDN row is added unless
                                    // the utility names a CDN server.
                                    cdn_host = string.Empty;
                                    cdn_port = "443";
                                    cdn_filename = string.Empty;
                                }
                            }
                            if (String.Compare(de.Key.ToString(), "EnableDistributionServer", true) == 0)
                            {
                                try
                                {
                                    // "yes" in any case sets IsDefaultCDN true; any other value
                                    // sets it false, which later allows the patch database rows.
                                    if (String.Compare(de.Value.ToString(), "yes", true) == 0)
                                    {
                                        IsDefaultCDN = true;
                                    }
                                    else
                                    {
                                        IsDefaultCDN = false;
                                    }
                                }
                                catch (Exception ex)
                                {
                                    IsDefaultCDN = true;
                                }
                            }
                        }
                        foreach (DictionaryEntry de in serverinfo_reg_entry)
                        {
                            if (String.Compare(de.Key.ToString(), "DCServerName", true) == 0)
                            {
                                try
                                {
                                    dc_server_name = de.Value.ToString();
                                }
                                catch (Exception ex)
                                {
                                    dc_server_name = string.Empty;
                                }
                            }
                            if (String.Compare(de.Key.ToString(), "DCServerPort", true) == 0)
                            {
                                try
                                {
                                    port = de.Value.ToString();
                                }
                                catch (Exception ex)
                                {
                                    port = "443";
                                }
                            }
                        }
                        Logger.USERMSG("isloadfromjson: {0}", global_data.IsLoadFromJson);
                        if (!global_data.IsLoadFromJson)
                        {
                            // Control code 215 is sent to the service before the "-cloud" request.
                            // The reply is JSON with one object per component, each holding Name,
                            // ErrorString and ErrorCode.
                            if (global_data.isServiceRunning())
                            {
                                global_data.SendControlCodeToService(215);
                                string utilResponse = global_data.getResponseFromATTUtil("-cloud");
                                if (utilResponse != null)
                                {
                                    var parsedResponseJSON = global_data.Parse(utilResponse) as Dictionary<string, object>;
                                    if (parsedResponseJSON != null)
                                    {
                                        var TSToolUtilError = parsedResponseJSON.ContainsKey("Error") ? parsedResponseJSON["Error"] as Dictionary<string, object> : null;
                                        // A top-level Error object fails the whole scan. Every
                                        // component gets the same message and dcStatus becomes 0,
                                        // while names keep their registry values, so each named
                                        // component is still listed as Failed.
                                        if (TSToolUtilError != null)
                                        {
                                            Error_string = TSToolUtilError.ContainsKey("ErrorString") ? TSToolUtilError["ErrorString"] as string : "Unknown error from TSToolUtil";
                                            e.Result = "Failure";
                                            global_data.errors["dc"] = Error_string;
                                            dcStatus = 0;
                                            lastaccesserror = Error_string;
                                            cdnerror = Error_string;
                                            dlserror = Error_string;
                                            patch1error = Error_string;
                                            patch2error = Error_string;
                                        }
                                        else
                                        {
                                            // Component keys are "Server Name", "CDN Server Name",
                                            // "Download Server Name", "Patch DB1 Server Name" and
                                            // "Patch DB2 Server Name".
                                            var serverConnectivityInfo = parsedResponseJSON.ContainsKey("Server Name") ? parsedResponseJSON["Server Name"] as Dictionary<string, object> : null;
                                            var cdnConnectivityInfo = parsedResponseJSON.ContainsKey("CDN Server Name") ? parsedResponseJSON["CDN Server Name"] as Dictionary<string, object> : null;
                                            var dsConnectivityInfo = parsedResponseJSON.ContainsKey("Download Server Name") ? parsedResponseJSON["Download Server Name"] as Dictionary<string, object> : null;
                                            var patchdb1ConnecitivityInfo = parsedResponseJSON.ContainsKey("Patch DB1 Server Name") ? parsedResponseJSON["Patch DB1 Server Name"] as Dictionary<string, object> : null;
                                            var patchdb2ConnectivityInfo = parsedResponseJSON.ContainsKey("Patch DB2 Server Name") ? parsedResponseJSON["Patch DB2 Server Name"] as Dictionary<string, object> : null;

                                            if (serverConnectivityInfo != null)
                                            {
                                                // A missing Name key sets the name to null, which
                                                // drops that component's row later.
                                                dc_server_name = serverConnectivityInfo.ContainsKey("Name") ? serverConnectivityInfo["Name"] as string : null;
                                                lastaccesserror = serverConnectivityInfo.ContainsKey("ErrorString") ? serverConnectivityInfo["ErrorString"] as string : null;
                                                // Convert.ToInt32 accepts a number or a numeric
                                                // string. ErrorCode 1 shows Success, while 0 shows
                                                // Failed and sets dcStatus to 0.
                                                dc_serrcode = serverConnectivityInfo.ContainsKey("ErrorCode") ? Convert.ToInt32(serverConnectivityInfo["ErrorCode"]) : 0;
                                                if(dc_serrcode == 0)
                                                {
                                                    dcStatus = 0;
                                                }
                                            }
                                            if (cdnConnectivityInfo != null)
                                            {
                                                cdn_server_name = cdnConnectivityInfo.ContainsKey("Name") ? cdnConnectivityInfo["Name"] as string : null;
                                                cdnerror = cdnConnectivityInfo.ContainsKey("ErrorString") ? cdnConnectivityInfo["ErrorString"] as string : null;
                                                cdn_filecode = cdnConnectivityInfo.ContainsKey("ErrorCode") ? Convert.ToInt32(cdnConnectivityInfo["ErrorCode"]) : 0;
                                                if(cdn_filecode == 0)
                                                {
                                                    dcStatus = 0;
                                                }
                                            }
                                            if (dsConnectivityInfo != null)
                                            {
                                                ds_server_name = dsConnectivityInfo.ContainsKey("Name") ? dsConnectivityInfo["Name"] as string : null;
                                                dlserror = dsConnectivityInfo.ContainsKey("ErrorString") ? dsConnectivityInfo["ErrorString"] as string : null;
                                                dl_errcode = dsConnectivityInfo.ContainsKey("ErrorCode") ? Convert.ToInt32(dsConnectivityInfo["ErrorCode"]) : 0;
                                                if(dl_errcode == 0)
                                                {
                                                    dcStatus = 0;
                                                }
                                            }
                                            if (patchdb1ConnecitivityInfo != null)
                                            {
                                                patchdb1 = patchdb1ConnecitivityInfo.ContainsKey("Name") ? patchdb1ConnecitivityInfo["Name"] as string : null;
                                                patch1error = patchdb1ConnecitivityInfo.ContainsKey("ErrorString") ? patchdb1ConnecitivityInfo["ErrorString"] as string : null;
                                                patch1Status = patchdb1ConnecitivityInfo.ContainsKey("ErrorCode") ? Convert.ToInt32(patchdb1ConnecitivityInfo["ErrorCode"]) : 0;
                                                if(patch1Status == 0)
                                                {
                                                    dcStatus = 0;
                                                }
                                            }
                                            if (patchdb2ConnectivityInfo != null)
                                            {
                                                patchdb2 = patchdb2ConnectivityInfo.ContainsKey("Name") ? patchdb2ConnectivityInfo["Name"] as string : null;
                                                patch2error = patchdb2ConnectivityInfo.ContainsKey("ErrorString") ? patchdb2ConnectivityInfo["ErrorString"] as string : null;
                                                patch2Status = patchdb2ConnectivityInfo.ContainsKey("ErrorCode") ? Convert.ToInt32(patchdb2ConnectivityInfo["ErrorCode"]) : 0;
                                                if(patch2Status == 0)
                                                {
                                                    dcStatus = 0;
                                                }
                                            }
                                        }

                                    }
                                }
                                else
                                {
                                    // A null reply, and further below a stopped service, mark the
                                    // scan failed and copy the same message into every component's
                                    // error text.
                                    Logger.USERMSG("No response received from the TS Tool utility.");
                                    e.Result = "Failure";
                                    Error_string = "No response received from the TS Tool utility.";
                                    global_data.errors["dc"] = Error_string;
                                    dcStatus = 0;
                                    lastaccesserror = Error_string;
                                    cdnerror = Error_string;
                                    dlserror = Error_string;
                                    patch1error = Error_string;
                                    patch2error = Error_string;
                                }
                            }
                            else
                            {
                                Logger.USERMSG("Service is not running; unable to verify EC Cloud connectivity.");
                                e.Result = "Failure";
                                Error_string = "Service is not running; unable to verify EC Cloud connectivity.";
                                global_data.errors["dc"] = Error_string;
                                dcStatus = 0;
                                lastaccesserror = Error_string;
                                cdnerror = Error_string;
                                dlserror = Error_string;
                                patch1error = Error_string;
                                patch2error = Error_string;
                            }
                        }
                        else
                        {
                            Logger.USERMSG("Loading DC Cloud connectivity results from JSON.");
                            // Stored results give a code and an error text for each component,
                            // while the names still come from the registry values read above.
                            dc_serrcode = global_data.getRetValandError("Endpoint_Central_Server_Connectivity", "DCServerName", out lastaccesserror);
                            cdn_filecode = global_data.getRetValandError("Endpoint_Central_Server_Connectivity", "CDN Server Name", out cdnerror);
                            dl_errcode = global_data.getRetValandError("Endpoint_Central_Server_Connectivity", "Download Server Name", out dlserror);
                            patch1Status = global_data.getRetValandError("Endpoint_Central_Server_Connectivity", "Patch DB1 Server Name", out patch1error);
                            patch2Status = global_data.getRetValandError("Endpoint_Central_Server_Connectivity", "Patch DB2 Server Name", out patch2error);
                        }
                        // A row is added only for a non-empty name and only while no cancellation
                        // is pending, so a cancelled scan stops adding rows part-way.
                        if ((!String.IsNullOrEmpty(dc_server_name)) && (!http_dcbw.CancellationPending))
                        {
                            Http_dcbw_successorfailureStatusUpdate("DCServerName", dc_server_name, port, Protocol, lastaccesserror, dc_serrcode);
                        }
                        if ((!String.IsNullOrEmpty(cdn_server_name)) && (!http_dcbw.CancellationPending))
                        {
                            // The CDN row uses the port parsed from CDNBaseUrl.
                            Http_dcbw_successorfailureStatusUpdate("CDN Server Name", cdn_server_name, cdn_port, Protocol, cdnerror, cdn_filecode);
                        }
                        if ((!String.IsNullOrEmpty(ds_server_name)) && (!http_dcbw.CancellationPending))
                        {
                            // The download server row uses m_Params.port, not the port read from
                            // the registry.
                            Http_dcbw_successorfailureStatusUpdate("Download Server Name", ds_server_name, m_Params.port, Protocol, dlserror, dl_errcode);
                        }
                        // Patch database rows appear only when the distribution server setting is
                        // not "yes" and pmpordc is 1 or 2.
                        if (!IsDefaultCDN)
                        {
                            if (global_data.pmpordc == 1 || global_data.pmpordc == 2)
                            {
                                if ((!String.IsNullOrEmpty(patchdb1)) && (!http_dcbw.CancellationPending))
                                {
                                    Http_dcbw_successorfailureStatusUpdate("Patch DB1 Server Name", patchdb1, downloadserver_name, Protocol, patch1error, patch1Status);
                                }
                                if ((!String.IsNullOrEmpty(patchdb2)) && (!http_dcbw.CancellationPending))
                                {
                                    Http_dcbw_successorfailureStatusUpdate("Patch DB2 Server Name", patchdb2, downloadserver_name, Protocol, patch2error, patch2Status);
                                }
                            }
                        }
                        agent_reg_entry.Clear();
                        serverinfo_reg_entry.Clear();
                        break;
                    }
                }
                else
                {
                    string DCLastAccess = "";
                    string DCServerName = "";
                    string DCServerIPAddress = "";
                    string DCServerFlatName = "";
                    string DCServerSecIPAddress = "";
                    string DCLastAccesserror = "";
                    string DCServerNameerror = "";
                    string DCServerIPAddresserror = "";
                    string DCServerFlatNameerror = "";
                    string DCServerSecIPAddresserror = "";
                    string ConnErrorcomb = "";
                    // Statuses stay null until a value arrives, and GetValueOrDefault later turns
                    // null into 0, which shows as Failed.
                    int? DCLastAccessStatus = null;
                    int? DCServerNameStatus = null;
                    int? DCServerIPAddressStatus = null;
                    int? DCServerFlatNameStatus = null;
                    int? DCServerSecIPAddressStatus = null;
                    while (!http_dcbw.CancellationPending)
                    {
                        foreach (DictionaryEntry de in dc_key_entities)
                        {
                            // With the DS route enabled, the Distribution* registry values fill
                            // the same five slots, so the rows keep the DC labels whichever server
                            // was read.
                            if (!(global_data.isDSRouteEnabled.Equals("true")))
                            {
                                if (de.Key.ToString() == "DCLastAccessName")
                                {
                                    DCLastAccess = de.Value.ToString();
                                }
                                if (de.Key.ToString() == "DCServerName")
                                {
                                    DCServerName = de.Value.ToString();
                                }
                                if (de.Key.ToString() == "DCServerIPAddress")
                                {
                                    DCServerIPAddress = de.Value.ToString();
                                }
                                if (de.Key.ToString() == "DCServerFlatName")
                                {
                                    DCServerFlatName = de.Value.ToString();
                                }
                                if (de.Key.ToString() == "DCServerSecIPAddress")
                                {
                                    DCServerSecIPAddress = de.Value.ToString();
                                }
                            }
                            else
                            {
                                if (de.Key.ToString() == "DistributionLastAccessName")
                                {
                                    DCLastAccess = de.Value.ToString();
                                }
                                if (de.Key.ToString() == "DistributionServerName")
                                {
                                    DCServerName = de.Value.ToString();
                                }
                                if (de.Key.ToString() == "DistributionServerIPAddress")
                                {
                                    DCServerIPAddress = de.Value.ToString();
                                }
                                if (de.Key.ToString() == "DistributionServerFlatName")
                                {
                                    DCServerFlatName = de.Value.ToString();
                                }
                                if (de.Key.ToString() == "DistributionServerSecIPAddress")
                                {
                                    DCServerSecIPAddress = de.Value.ToString();
                                }
                            }
                            // port comes from the registry value chosen by the protocol test
                            // above.
                            if (de.Key.ToString() == port_protocol)
                            {
                                port = de.Value.ToString();
                            }
                        }
                        Logger.USERMSG("isloadfromjson: {0}", global_data.IsLoadFromJson);
                        if (!global_data.IsLoadFromJson)
                        {
                            if (global_data.isServiceRunning())
                            {
                                // Control code 213 is sent to the service before the "-dc" request
                                // to the utility.
                                global_data.SendControlCodeToService(213);
                                string utilResponse = global_data.getResponseFromATTUtil("-dc");
                                if (utilResponse != null)
                                {
                                    var parsedResponseJSON = global_data.Parse(utilResponse) as Dictionary<string, object>;
                                    if (parsedResponseJSON != null)
                                    {
                                        var TSToolUtilError = parsedResponseJSON.ContainsKey("Error") ? parsedResponseJSON["Error"] as Dictionary<string, object> : null;
                                        var utilRetrunedBannerError = parsedResponseJSON.ContainsKey("AuthParamBannerInfo") ? parsedResponseJSON["AuthParamBannerInfo"] as Dictionary<string, object> : null;
                                        // AuthParamBannerInfo, when present, sets the banner level
                                        // and the CSR and token flags in global_data, and missing
                                        // keys reset them to 0 or false. This is the level that
                                        // Window_loaded tests.
                                        if (utilRetrunedBannerError != null)
                                        {
                                            global_data.DCAuthParamBannerErrorLevel = utilRetrunedBannerError.ContainsKey("AuthParamBannerErrorLevel") ? Convert.ToUInt32(utilRetrunedBannerError["AuthParamBannerErrorLevel"]) : 0;
                                            // These flags use Convert.ToBoolean, unlike the zero
                                            // test in CheckForAuthParamsPresent. A bool or a
                                            // number converts, while a string other than "true" or
                                            // "false" throws FormatException.
                                            global_data.IsCSRPresent = utilRetrunedBannerError.ContainsKey("isCSRPresent") ? Convert.ToBoolean(utilRetrunedBannerError["isCSRPresent"]) : false;
                                            global_data.IsAuthTokenPresent = utilRetrunedBannerError.ContainsKey("isAuthTokenPresent") ? Convert.ToBoolean(utilRetrunedBannerError["isAuthTokenPresent"]) : false;
                                            global_data.IsDSAuthTokenPresent = utilRetrunedBannerError.ContainsKey("isDSAuthTokenPresent") ? Convert.ToBoolean(utilRetrunedBannerError["isDSAuthTokenPresent"]) : false;
                                        }

                                        if (TSToolUtilError != null)
                                        {
                                            Error_string = TSToolUtilError.ContainsKey("ErrorString") ? TSToolUtilError["ErrorString"] as string : "Unknown error from TSToolUtil";
                                            e.Result = "Failure";
                                            global_data.errors["dc"] = Error_string;
                                            DCLastAccesserror = Error_string;
                                            DCServerNameerror = Error_string;
                                            DCServerIPAddresserror = Error_string;
                                            DCServerFlatNameerror = Error_string;
                                            DCServerSecIPAddresserror = Error_string;
                                            dcStatus = 0;
                                        }
                                        else
                                        {
                                            // The reply's keys match the DC registry value names,
                                            // so each entry in the reply can replace the name read
                                            // from the registry.
                                            var DCLastAccessInfo = parsedResponseJSON.ContainsKey("DCLastAccessName") ? parsedResponseJSON["DCLastAccessName"] as Dictionary<string, object> : null;
                                            var ServerNameInfo = parsedResponseJSON.ContainsKey("DCServerName") ? parsedResponseJSON["DCServerName"] as Dictionary<string, object> : null;
                                            var IPAddressInfo = parsedResponseJSON.ContainsKey("DCServerIPAddress") ? parsedResponseJSON["DCServerIPAddress"] as Dictionary<string, object> : null;
                                            var FlatNameInfo = parsedResponseJSON.ContainsKey("DCServerFlatName") ? parsedResponseJSON["DCServerFlatName"] as Dictionary<string, object> : null;
                                            var SecIPAdrInfo = parsedResponseJSON.ContainsKey("DCServerSecIPAddress") ? parsedResponseJSON["DCServerSecIPAddress"] as Dictionary<string, object> : null;

                                            if (DCLastAccessInfo != null)
                                            {
                                                DCLastAccess = DCLastAccessInfo.ContainsKey("Name") ? DCLastAccessInfo["Name"] as string : null;
                                                DCLastAccesserror = DCLastAccessInfo.ContainsKey("ErrorString") ? DCLastAccessInfo["ErrorString"] as string : null;
                                                DCLastAccessStatus = DCLastAccessInfo.ContainsKey("ErrorCode") ? Convert.ToInt32(DCLastAccessInfo["ErrorCode"]) : 0;
                                                // dcStatus counts components with ErrorCode 1. Three
                                                // reachable entries out of five give 3 and a Success
                                                // result, while none gives 0 and Failure; codes
                                                // other than 1 are not counted.
                                                if (DCLastAccessStatus == 1) { dcStatus += (int)DCLastAccessStatus; }
                                            }
                                            if (ServerNameInfo != null)
                                            {
                                                DCServerName = ServerNameInfo.ContainsKey("Name") ? ServerNameInfo["Name"] as string : null;
                                                DCServerNameerror = ServerNameInfo.ContainsKey("ErrorString") ? ServerNameInfo["ErrorString"] as string : null;
                                                DCServerNameStatus = ServerNameInfo.ContainsKey("ErrorCode") ? Convert.ToInt32(ServerNameInfo["ErrorCode"]) : 0;
                                                if (DCServerNameStatus == 1) { dcStatus += (int)DCServerNameStatus; }
                                            }
                                            if (IPAddressInfo != null)
                                            {
                                                DCServerIPAddress = IPAddressInfo.ContainsKey("Name") ? IPAddressInfo["Name"] as string : null;
                                                DCServerIPAddresserror = IPAddressInfo.ContainsKey("ErrorString") ? IPAddressInfo["ErrorString"] as string : null;
                                                DCServerIPAddressStatus = IPAddressInfo.ContainsKey("ErrorCode") ? Convert.ToInt32(IPAddressInfo["ErrorCode"]) : 0;
                                                if (DCServerIPAddressStatus == 1) { dcStatus += (int)DCServerIPAddressStatus; }
                                            }
                                            if (FlatNameInfo != null)
                                            {
                                                DCServerFlatName = FlatNameInfo.ContainsKey("Name") ? FlatNameInfo["Name"] as string : null;
                                                DCServerFlatNameerror = FlatNameInfo.ContainsKey("ErrorString") ? FlatNameInfo["ErrorString"] as string : null;
                                                DCServerFlatNameStatus = FlatNameInfo.ContainsKey("ErrorCode") ? Convert.ToInt32(FlatNameInfo["ErrorCode"]) : 0;
                                                if (DCServerFlatNameStatus == 1) { dcStatus += (int)DCServerFlatNameStatus; }
                                            }
                                            if (SecIPAdrInfo != null)
                                            {
                                                DCServerSecIPAddress = SecIPAdrInfo.ContainsKey("Name") ? SecIPAdrInfo["Name"] as string : null;
                                                DCServerSecIPAddresserror = SecIPAdrInfo.ContainsKey("ErrorString") ? SecIPAdrInfo["ErrorString"] as string : null;
                                                DCServerSecIPAddressStatus = SecIPAdrInfo.ContainsKey("ErrorCode") ? Convert.ToInt32(SecIPAdrInfo["ErrorCode"]) : 0;
                                                if (DCServerSecIPAddressStatus == 1) { dcStatus += (int)DCServerSecIPAddressStatus; }
                                            }
                                        }

                                    }
                                }
                                else
                                {
                                    Logger.USERMSG("No response received from the TS Tool utility.");
                                    e.Result = "Failure";
                                    Error_string = "No response received from the TS Tool utility.";
                                    global_data.errors["dc"] = Error_string;
                                    DCLastAccesserror = Error_string;
                                    DCServerNameerror = Error_string;
                                    DCServerIPAddresserror = Error_string;
                                    DCServerFlatNameerror = Error_string;
                                    DCServerSecIPAddresserror = Error_string;
                                    dcStatus = 0;
                                }
                            }
                            else
                            {
                                Logger.USERMSG("Service is not running; unable to verify EC connectivity.");
                                e.Result = "Failure";
                                Error_string = "Service is not running; unable to verify EC connectivity.";
                                global_data.errors["dc"] = Error_string;
                                DCLastAccesserror = Error_string;
                                DCServerNameerror = Error_string;
                                DCServerIPAddresserror = Error_string;
                                DCServerFlatNameerror = Error_string;
                                DCServerSecIPAddresserror = Error_string;
                                dcStatus = 0;
                            }
                        }
                        else
                        {
                            Logger.USERMSG("Loading DC connectivity results from JSON.");
                            DCLastAccessStatus = global_data.getRetValandError("Endpoint_Central_Server_Connectivity", "DCLastAccessName", out DCLastAccesserror);
                            DCServerNameStatus = global_data.getRetValandError("Endpoint_Central_Server_Connectivity", "DCServerName", out DCServerNameerror);
                            DCServerIPAddressStatus = global_data.getRetValandError("Endpoint_Central_Server_Connectivity", "DCServerIPAddress", out DCServerIPAddresserror);
                            DCServerFlatNameStatus = global_data.getRetValandError("Endpoint_Central_Server_Connectivity", "DCServerFlatName", out DCServerFlatNameerror);
                            DCServerSecIPAddressStatus = global_data.getRetValandError("Endpoint_Central_Server_Connectivity", "DCServerSecIPAddress", out DCServerSecIPAddresserror);
                        }

                        // With secure communication enabled, isCloud not 1 and a third-party
                        // certificate (CurrentServCertType 1, set in
                        // GetSecureCommunicationDetails), the server-name and flat-name rows are
                        // dropped. When Is_Msp is set, the primary IP and last-access rows remain;
                        // otherwise the secondary IP and last-access rows remain.
                        if (global_data.SC_Enabled && global_data.isCloud != 1 && global_data.CurrentServCertType == 1)
                        {
                            if (global_data.Is_Msp)
                            {
                                DCServerSecIPAddress = null;
                                DCServerName = null;
                                DCServerFlatName = null;
                            }
                            else
                            {
                                DCServerIPAddress = null;
                                DCServerName = null;
                                DCServerFlatName = null;
                            }
                        }

                        // Up to five rows in a fixed order: last access name, server name, IP
                        // address, flat name and secondary IP address, all with the same port and
                        // protocol.
                        if ((!String.IsNullOrEmpty(DCLastAccess)) && (!http_dcbw.CancellationPending))
                        {
                            ConnErrorcomb = "DCLastAccessName";
                            // The label is the first value passed to SyncAdd. check_dcDNSWarning
                            // looks for the labels "DCServerName" and "DCServerFlatName" in the
                            // domain_name column.
                            Http_dcbw_successorfailureStatusUpdate(ConnErrorcomb, DCLastAccess, port, Protocol, DCLastAccesserror, DCLastAccessStatus.GetValueOrDefault());
                        }
                        if ((!String.IsNullOrEmpty(DCServerName)) && (!http_dcbw.CancellationPending))
                        {
                            ConnErrorcomb = "DCServerName";
                            Http_dcbw_successorfailureStatusUpdate(ConnErrorcomb, DCServerName, port, Protocol, DCServerNameerror, DCServerNameStatus.GetValueOrDefault());
                        }
                        if ((!String.IsNullOrEmpty(DCServerIPAddress)) && (!http_dcbw.CancellationPending))
                        {
                            ConnErrorcomb = "DCServerIPAddress";
                            Http_dcbw_successorfailureStatusUpdate(ConnErrorcomb, DCServerIPAddress, port, Protocol, DCServerIPAddresserror, DCServerIPAddressStatus.GetValueOrDefault());
                        }
                        if ((!String.IsNullOrEmpty(DCServerFlatName)) && (!http_dcbw.CancellationPending))
                        {
                            ConnErrorcomb = "DCServerFlatName";
                            Http_dcbw_successorfailureStatusUpdate(ConnErrorcomb, DCServerFlatName, port, Protocol, DCServerFlatNameerror, DCServerFlatNameStatus.GetValueOrDefault());
                        }

                        if ((!String.IsNullOrEmpty(DCServerSecIPAddress)) && (!http_dcbw.CancellationPending))
                        {
                            ConnErrorcomb = "DCServerSecIPAddress";
                            Http_dcbw_successorfailureStatusUpdate(ConnErrorcomb, DCServerSecIPAddress, port, Protocol, DCServerSecIPAddresserror, DCServerSecIPAddressStatus.GetValueOrDefault());
                        }
                        break;
                    }
                }
                // dcStatus decides the worker's result: 0 gives Failure, and any other value gives
                // Success.
                if (dcStatus == 0)
                    e.Result = "Failure";
                else
                    e.Result = "Success";
                dc_key_entities.Clear();
            }
            catch (Exception ex)
            {
                e.Result = "Failure";
                // On an exception, one Failed row carrying the latest error text is appended.
                global_data.dc_http.SyncAdd(domain, port, Protocol, "Failed", Error_string);
                Logger.USERMSG("connectivity_dc:http_dcbw_DoWork -> exception occured : {0} ", ex.Message);
            }
        }

        /// <summary>
        /// Appends one result row. Error code 1 means Success; any other code means Failed, with KB
        /// links looked up from the error text by GetDcCommunicationKbLinks. Exceptions are logged
        /// and the row is skipped, so one bad entry does not end the scan.
        /// </summary>
        public void Http_dcbw_successorfailureStatusUpdate(string ServerColoumn, string Serveraddress, string Port, string Protocol, string Error_string, int Errorcode)
        {
            try
            {
                if (Errorcode == 1)
                {
                    // Success rows carry no KB links.
                    global_data.dc_http.SyncAdd(ServerColoumn, Serveraddress, Port, Protocol, "Success", Error_string);
                }
                else
                {
                    global_data.dc_http.SyncAdd(ServerColoumn, Serveraddress, Port, Protocol, "Failed", Error_string,global_data.GetDcCommunicationKbLinks(Error_string));
                }
            }
            catch (Exception ex)
            {
                Logger.USERMSG("Http_dcbw_successorfailureStatusUpdate : Exception occured ->" + ex.Message);
            }
        }

        /// <summary>
        /// Copies the inner worker's outcome into Result for the polling loop. A cancelled or
        /// faulted run leaves Result unchanged, and e.Result is read only after both checks because
        /// reading it in those cases throws.
        /// </summary>
        private void http_dcbw_RunCompleted(object Sender, RunWorkerCompletedEventArgs e)
        {
            if ((!e.Cancelled) && (e.Error == null))
            {
                if (e.Result.ToString() == "Success")
                {
                    Result = "Success";
                }
                if (e.Result.ToString() == "Failure")
                {
                    Result = "Failure";
                }
            }
        }

        /// <summary>
        /// Opens the link's absolute URI outside the app: through
        /// ProcessExtensions.OpenUrlFromSysProc when running as a system process, otherwise with
        /// Process.Start. Handled is set so WPF does not try to navigate by itself.
        /// </summary>
        public void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            if (global_data.isSystemProcess)
            {
                ProcessExtensions.OpenUrlFromSysProc(e.Uri.AbsoluteUri);
            }
            else
            {
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(e.Uri.AbsoluteUri));
            }
            e.Handled = true;
        }

        /// <summary>
        /// Sends control code 156 to the agent service when a service name is found and the service
        /// is running, then waits 5 seconds in every case. It runs on the thread started by
        /// Button_Click_1, so the wait does not block the UI.
        /// </summary>
        public void InstallCertificate()
        {
            String serviceName = null;
            global_data.GetServiceName(out serviceName);
            System.ServiceProcess.ServiceController service = new System.ServiceProcess.ServiceController();
            if (!String.IsNullOrEmpty(serviceName))
            {
                service.ServiceName = serviceName;
                // ServiceController.Status throws InvalidOperationException when no service with
                // that name exists.
                if (service.Status == ServiceControllerStatus.Running)
                {
                    //Start the certificate installation
                    global_data.SendControlCodeToService(156);
                }
            }
            Thread.Sleep(5000);
        }


        /// <summary>
        /// Column headers are set only when the grid has items. Column 2, the remarks, takes the
        /// remaining width through a star size.
        /// </summary>
        private void dataGrid1_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.dataGrid1.Items.Count > 0)
            {
                this.dataGrid1.Columns[0].Header = global_data.dn;
                this.dataGrid1.Columns[1].Header = global_data.status;
                this.dataGrid1.Columns[2].Header = global_data.remarks;
                this.dataGrid1.Columns[3].Header = global_data.knownledge_base;
                this.dataGrid1.Columns[2].Width = new DataGridLength(1, DataGridLengthUnitType.Star);
                this.dataGrid1.Visibility = System.Windows.Visibility.Visible;
            }
        }

        /// <summary>
        /// Builds an error or warning strip in message_box: a gradient background, a status icon, a
        /// text line with a KB hyperlink chosen by pmpordc, and a close button. It then moves
        /// textBlock4 and dataGrid1 down. Each call adds rows, columns and children to the grid
        /// without removing earlier ones.
        /// </summary>
        public void addMessageBox(string messageType)
        {
            LinearGradientBrush myBrush = new LinearGradientBrush();
            myBrush.StartPoint = new Point(0.5, 0);
            myBrush.EndPoint = new Point(0.5, 1);
            message_box.Height = 40;

            // The strip has two rows, 15 and 40 units high, and five columns of 10, 20, 420, 40
            // and 20 units.
            RowDefinition rd = new RowDefinition();
            rd.Height = new GridLength(15.0);
            message_box.RowDefinitions.Add(rd);

            rd = new RowDefinition();
            rd.Height = new GridLength(40);
            message_box.RowDefinitions.Add(rd);

            ColumnDefinition col1 = new ColumnDefinition();
            col1.Width = new GridLength(10);
            message_box.ColumnDefinitions.Add(col1);

            ColumnDefinition col2 = new ColumnDefinition();
            col2.Width = new GridLength(20);
            message_box.ColumnDefinitions.Add(col2);

            ColumnDefinition col3 = new ColumnDefinition();
            col3.Width = new GridLength(420);
            message_box.ColumnDefinitions.Add(col3);

            ColumnDefinition col4 = new ColumnDefinition();
            col4.Width = new GridLength(40);
            message_box.ColumnDefinitions.Add(col4);

            ColumnDefinition col5 = new ColumnDefinition();
            col5.Width = new GridLength(20);
            message_box.ColumnDefinitions.Add(col5);

            // The 17 by 17 icon is aligned to the top of its cell.
            Image image = new Image();
            image.Height = 17;
            image.Width = 17;
            image.VerticalAlignment = VerticalAlignment.Top;



            // ConvertFromString on a colour string yields a SolidColorBrush, whose Color becomes a
            // gradient stop. A messageType other than "error" or "warning" leaves no background
            // and no icon.
            if (messageType == "error")
            {
                Brush firstbrush = (Brush)converter.ConvertFromString(global_data.error_topColour);
                Color topEarthColor = ((System.Windows.Media.SolidColorBrush)firstbrush).Color;

                Brush secondbrush = (Brush)converter.ConvertFromString(global_data.error_bottomColour);
                Color bottomEarthColor = ((System.Windows.Media.SolidColorBrush)secondbrush).Color;

                myBrush.GradientStops.Add(new GradientStop(topEarthColor, 0));
                myBrush.GradientStops.Add(new GradientStop(bottomEarthColor, 1.0));
                message_box.Background = myBrush;
                image.Source = new BitmapImage(global_data.failed_icon);
            }
            else if (messageType == "warning")
            {
                Brush firstbrush = (Brush)converter.ConvertFromString(global_data.warning_topColour);
                Color topEarthColor = ((System.Windows.Media.SolidColorBrush)firstbrush).Color;

                Brush secondbrush = (Brush)converter.ConvertFromString(global_data.warning_bottomColour);
                Color bottomEarthColor = ((System.Windows.Media.SolidColorBrush)secondbrush).Color;

                myBrush.GradientStops.Add(new GradientStop(topEarthColor, 0));
                myBrush.GradientStops.Add(new GradientStop(bottomEarthColor, 1.0));
                message_box.Background = myBrush;
                image.Source = new BitmapImage(global_data.warning_icon);
            }



            //First Textblock
            TextBlock tb = new TextBlock();
            Run tb_run = new Run(global_data.kbarticle);
            Hyperlink kb_readdc = new Hyperlink(tb_run);
            // The link target follows the same pmpordc mapping as add_ReadKB, except that value 5
            // has its own entry here; other values use vmp_Server_readKB. A null or invalid string
            // makes the Uri constructor throw.
            if (global_data.pmpordc == 1 || global_data.pmpordc == 3)
            {
                kb_readdc.NavigateUri = new Uri(global_data.dcServer_readKB);
            }
            else if (global_data.pmpordc == 2)
            {
                kb_readdc.NavigateUri = new Uri(global_data.pmp_Server_readKB);
            }
            else if (global_data.pmpordc == 10)
            {
                kb_readdc.NavigateUri = new Uri(global_data.acp_Server_readKB);
            }
            else if (global_data.pmpordc == 15)
            {
                kb_readdc.NavigateUri = new Uri(global_data.dlp_Server_readKB);
            }
            else if (global_data.pmpordc == 5)
            {
                kb_readdc.NavigateUri = new Uri(global_data.ues_Server_readKB);
            }
            else if (global_data.pmpordc == 11)
            {
                kb_readdc.NavigateUri = new Uri(global_data.dcp_Server_readKB);
            }
            else
            {
                kb_readdc.NavigateUri = new Uri(global_data.vmp_Server_readKB);
            }
            kb_readdc.RequestNavigate += new RequestNavigateEventHandler(Hyperlink_RequestNavigate);
            tb.ToolTip = global_data.readkb_tooltip;
            tb.FontFamily = new FontFamily("Segoe UI");
            tb.Height = 35;
            tb.Inlines.Add("  "+global_data.refer + " ");
            tb.Inlines.Add(kb_readdc);
            // For the paired values, the link uses the last entry above while the closing text has
            // its own entry here.
            if (global_data.pmpordc == 1 || global_data.pmpordc == 3)
            {
                tb.Inlines.Add(" "+global_data.cdc_resolvedc);
            }
            else if (global_data.pmpordc == 2)
            {
                tb.Inlines.Add(" "+global_data.cdc_resolvepmp);
            }
            else if (global_data.pmpordc == 10)
            {
                tb.Inlines.Add(" "+global_data.cdc_resolveacp);
            }
            else if (global_data.pmpordc == 15)
            {
                tb.Inlines.Add(" "+global_data.cdc_resolvedlp);
            }
            else if (global_data.pmpordc == 5)
            {
                tb.Inlines.Add(" "+global_data.cdc_resolveues);
            }
            else if (global_data.pmpordc == 11)
            {
                tb.Inlines.Add(" "+global_data.cdc_resolvedcp);
            }
            else if (global_data.pmpordc == 0x2711 || global_data.pmpordc == 0x2712)
            {
                tb.Inlines.Add(" "+global_data.cdc_resolverpp);
            }
            else if (global_data.pmpordc == 0x2713 || global_data.pmpordc == 0x2714)
            {
                tb.Inlines.Add(" "+global_data.cdc_resolvempp);
            }
            else if (global_data.pmpordc == 0x2715 || global_data.pmpordc == 0x2716)
            {
                tb.Inlines.Add(" "+global_data.cdc_resolveepp);
            }
            else if (global_data.pmpordc == 0x2717 || global_data.pmpordc == 0x2718)
            {
                tb.Inlines.Add(" "+global_data.cdc_resolveea);
            }
            else
            {
                tb.Inlines.Add(" "+global_data.cdc_resolvevmp);
            }
            tb.HorizontalAlignment = HorizontalAlignment.Left;
            tb.VerticalAlignment = VerticalAlignment.Center;
            

            //Second Close button
            Button btnclose = new Button();
            btnclose.Name = "Close";
            btnclose.ToolTip = global_data.closemb_tooltip;
            Image closeImage = new Image();
            closeImage.Source = new BitmapImage(global_data.close_icon);
            closeImage.Height = 6;
            closeImage.Width = 6;
            btnclose.Content = closeImage;
            btnclose.Click += new RoutedEventHandler(close_Click);
            btnclose.Height = 6;
            btnclose.Width = 6;
            btnclose.Cursor = System.Windows.Input.Cursors.Hand;
            btnclose.VerticalAlignment = VerticalAlignment.Top;
            // resbutton_style must exist in the application resources; otherwise FindResource
            // throws ResourceReferenceKeyNotFoundException.
            Style ress = System.Windows.Application.Current.FindResource("resbutton_style") as Style;
            btnclose.Style = ress;

            // colno steps through 1, 2 and then 4. The icon goes in column 1 of the lower row, the
            // text in column 2 of the lower row, and the close button in column 4 of the top row,
            // leaving column 3 as a gap.
            int colno = 1;
            Grid.SetColumn(image, colno);
            Grid.SetRow(image, 1);
            message_box.Children.Add(image);
            colno = colno + 1;
            Grid.SetColumn(tb, colno);
            Grid.SetRow(tb, 1);
            message_box.Children.Add(tb);
            colno = colno + 2;
            Grid.SetColumn(btnclose, colno);
            Grid.SetRow(btnclose, 0);
            message_box.Children.Add(btnclose);
            message_box.Visibility = System.Windows.Visibility.Visible;
            message_box.Width = 510;
            // Moves the text and the grid down to make room for the strip; close_Click moves them
            // back.
            textBlock4.Margin = new Thickness(12, 130, 0, 0);
            dataGrid1.Margin = new Thickness(12, 160, 0, 0);
        }

        /// <summary>
        /// Hides the strip and puts textBlock4 and dataGrid1 back at top margins of 80 and 110.
        /// </summary>
        void close_Click(object sender, RoutedEventArgs e)
        {
            message_box.Visibility = System.Windows.Visibility.Hidden;
            textBlock4.Margin = new Thickness(12, 80, 0, 0);
            dataGrid1.Margin = new Thickness(12, 110, 0, 0);
        }

        /// <summary>
        /// Same behaviour as Hyperlink_RequestNavigate, kept under a separate handler name.
        /// </summary>
        public void WebPageClick(object sender, RequestNavigateEventArgs e)
        {
            if (global_data.isSystemProcess)
            {
                ProcessExtensions.OpenUrlFromSysProc(e.Uri.AbsoluteUri);
            }
            else
            {
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(e.Uri.AbsoluteUri));
            }
            e.Handled = true;
        }

        /// <summary>
        /// Certificate install button. It disables itself, turns green and shows the in-progress
        /// text, then starts the install on a new thread the first time it is pressed in a scan.
        /// The sender must be a Button whose Content is a TextBlock.
        /// </summary>
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            Button swc = sender as Button;
            swc.IsEnabled = false;
            swc.Background = Brushes.Green;
            TextBlock sw = swc.Content as TextBlock;
            sw.Text = global_data.certInstallationInProgress;
            sw.FontWeight = FontWeights.Bold;
            if (CertificateInstall == 0)
            {
                // A separate thread keeps the 5-second wait in InstallCertificate off the UI
                // thread. It is a foreground thread, so it keeps the process alive until it ends.
                ThreadStart remoteTask = new ThreadStart(InstallCertificateCall);
                Thread t = new Thread(remoteTask);
                t.Start();
                CertificateInstall = 1;
            }
            else
            {
                Logger.USERMSG(" Skipped Certificate Install...");
            }
        }

        /// <summary>
        /// After the install request, Dispatcher.Invoke runs Button_Click on the UI thread to start
        /// a rescan, because WPF elements can be changed only from the thread that owns them.
        /// </summary>
        void InstallCertificateCall()
        {
            Logger.USERMSG(" Initiating Certificate Installation service Call\n");
            InstallCertificate();
            Logger.USERMSG(" Certificate Installation service Call success\n");
            this.Dispatcher.Invoke((Action)(() =>
            {
                Button_Click(null, new RoutedEventArgs());

            }));
            Logger.USERMSG("Windows reloaded\n");
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {

        }

        [DllImport("UEMSAgentCryptoHandler.dll")]
        public static extern uint _DLL_RetrieveSecureData(IntPtr vault_DataSpaceId, IntPtr vault_DataID, ref IntPtr vault_Data);
    }
}
