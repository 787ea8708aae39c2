/*
 * Drives the image view of the agent scan window. The constructor labels the window with the agent
 * name chosen from the product code in global_data, and display_results fills buttons and text
 * from global_data strings. display_results also turns each check's stored status code into a
 * Success, Failure, Disabled or Warning call to update_result_inUI, which hands it to
 * stop_animation. start_animation begins the matching storyboard resource for a check and reveals
 * its label. When global_data asks for a recovery scan, the constructor queues do_Rescan_framecopy
 * on the dispatcher so that it runs after construction.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Text;
using System.Web.Script.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Windows.Shell;
using System.ServiceProcess;
using Process_util;
using ActivationXmlTags;


namespace agent_troubleshooting_tool
{
    public partial class scanning_imageview : Window
    {
        String Result;
        private DispatcherTimer _popupTimer;
        int success, failed, warnings, tcp;
        string first_error, first_warning, running;
        int row_number;
        
        /// <summary>
        /// Decodes Base64 text and reads the resulting bytes as UTF-8; for example "aGk=" yields
        /// "hi". Convert.FromBase64String throws FormatException on malformed input and
        /// ArgumentNullException on null, and neither is caught here.
        /// </summary>
        public static string Base64Decode(string base64EncodedData)
        {
             var base64EncodedBytes = System.Convert.FromBase64String(base64EncodedData);
             return System.Text.Encoding.UTF8.GetString(base64EncodedBytes);
        }
        /// <summary>
        /// Writes s into a new MemoryStream using StreamWriter's default UTF-8 encoding and returns
        /// the stream rewound to its start. The writer is left undisposed because disposing a
        /// StreamWriter also closes its underlying stream. The caller owns the returned stream and
        /// must dispose it.
        /// </summary>
        public System.IO.Stream GenerateStreamFromString(string s)
        {
            var stream = new MemoryStream();
            var writer = new StreamWriter(stream);
            writer.Write(s);
            // Flush pushes the writer's buffered characters into the stream; without it the stream
            // could still be empty when it is returned.
            writer.Flush();
            // Rewinds so a reader starts at the first byte instead of at the end of what was just
            // written.
            stream.Position = 0;
            return stream;
        }

        /// <summary>
        /// Static, so one value is shared by every instance of this window.
        /// </summary>
        private static NamedPipeServerStream _server = null;
        /// <summary>
        /// Opens a clicked link outside the window. When global_data marks the tool as running as a
        /// system process, the URL goes to ProcessExtensions.OpenUrlFromSysProc. Otherwise
        /// Process.Start launches it, and on .NET Framework this goes through the shell, so the
        /// default handler for the URL opens it.
        /// </summary>
        public void Hyperlink_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            if(global_data.isSystemProcess == true)
            {
                ProcessExtensions.OpenUrlFromSysProc(e.Uri.AbsoluteUri);
            }
            else
            {
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(e.Uri.AbsoluteUri));
            }
            // Marking the event handled stops the Hyperlink from attempting its own navigation
            // after the link has been opened.
            e.Handled = true;
        }

        /// <summary>
        /// Maps Environment.OSVersion to a short Windows name. Win9x platforms are told apart by
        /// the minor number (0, 10, 90) and NT platforms by the major number. On NT the minor
        /// number splits 5 into 2000 or XP and 6 into Vista or 7; for example, version 6.1 returns
        /// "7". Any other platform or number returns the empty string.
        /// </summary>
        public string getOS()
        {
            OperatingSystem os = Environment.OSVersion;
            Version osInfo = os.Version;
            string os_version = "";
            if (os.Platform == PlatformID.Win32Windows)
            {
                switch (osInfo.Minor)
                {
                    case 0:
                        os_version = "95";
                        break;
                    case 10:
                        if (osInfo.Revision.ToString() == "2222A")
                            os_version = "98SE";
                        else
                            os_version = "98";
                        break;
                    case 90:
                        os_version = "Me";
                        break;
                    default:
                        break;
                }
            }
            else if (os.Platform == PlatformID.Win32NT)
            {
                switch (osInfo.Major)
                {
                    case 3:
                        os_version = "NT 3.51";
                        break;
                    case 4:
                        os_version = "NT 4.0";
                        break;
                    case 5:
                        if (osInfo.Minor == 0)
                            os_version = "2000";
                        else
                            os_version = "XP";
                        break;
                    // Every 6.x other than 6.0 returns "7", so 6.2 and 6.3 also return "7".
                    case 6:
                        if (osInfo.Minor == 0)
                            os_version = "Vista";
                        else
                            os_version = "7";
                        break;
                    default:
                        break;
                }
            }
            return os_version;
        }

        /// <summary>
        /// These workers, and the second set below, are created as field initialisers, so they
        /// exist before the constructor body runs.
        /// </summary>
        BackgroundWorker agentWorker = new BackgroundWorker();
        BackgroundWorker imageWorker = new BackgroundWorker();
        BackgroundWorker rdsWorker = new BackgroundWorker();
        BackgroundWorker MyWorker = new BackgroundWorker();
        BackgroundWorker wmiWorker = new BackgroundWorker();
        BackgroundWorker http_dcWorker = new BackgroundWorker();
        BackgroundWorker http_distWorker = new BackgroundWorker();
        BackgroundWorker adWorker = new BackgroundWorker();
        BackgroundWorker serviceWorker = new BackgroundWorker();
        BackgroundWorker crashWorker = new BackgroundWorker();


        private BackgroundWorker agentbw = new BackgroundWorker();
        private BackgroundWorker bw = new BackgroundWorker();
        private BackgroundWorker imagebw = new BackgroundWorker();
        private BackgroundWorker rdsbw = new BackgroundWorker();
        private BackgroundWorker http_dcbw = new BackgroundWorker();
        private BackgroundWorker http_distbw = new BackgroundWorker();
        private BackgroundWorker wmibw = new BackgroundWorker();
        private BackgroundWorker adbw = new BackgroundWorker();
        private BackgroundWorker servicebw = new BackgroundWorker();
        private BackgroundWorker crashbw = new BackgroundWorker();

        /// <summary>
        /// Converts colour strings into Brush objects for the window's elements.
        /// </summary>
        System.Windows.Media.BrushConverter converter = new System.Windows.Media.BrushConverter();

        /// <summary>
        /// Builds the window and fills agent_name from global_data.pmpordc. Each listed code, or
        /// pair of codes, picks one agent name string, code 5 uses a fixed label, and any unlisted
        /// code falls through to siv_vmpagent_name. Exceptions from building or filling the window
        /// are logged rather than rethrown, so construction still completes.
        /// </summary>
        public scanning_imageview()
        {
            Logger.DEBUGMSG("@@@@ Inside scanning_imageview @@@@ ");

            try
            {
                // InitializeComponent must run first; it creates agent_name and the other named
                // elements that the rest of the window uses.
                this.InitializeComponent();

                if(global_data.pmpordc == 1 && global_data.pmpordc != 2)
                {
                    this.agent_name.Text = global_data.siv_dcagent_name;
                }
                else if(global_data.pmpordc == 2)
                {
                    this.agent_name.Text = global_data.siv_pmpagent_name;
                }
                else if(global_data.pmpordc == 10)
                {
                    this.agent_name.Text = global_data.siv_acpagent_name;
                }
                else if(global_data.pmpordc == 15)
                {
                    this.agent_name.Text = global_data.siv_dlpagent_name;
                }
                else if(global_data.pmpordc == 5)
                {
                    this.agent_name.Text = "Unified Endpoint Security Agent";
                }
                else if(global_data.pmpordc == 11)
                {
                    this.agent_name.Text = global_data.siv_dcpagent_name;
                }
                else if(global_data.pmpordc == 3)
                {
                    this.agent_name.Text = global_data.siv_rapagent_name;
                }
                else if(global_data.pmpordc == 10001 || global_data.pmpordc == 10002)
                {
                    this.agent_name.Text = global_data.siv_rppagent_name;
                }
                else if(global_data.pmpordc == 10003 || global_data.pmpordc == 10004)
                {
                    this.agent_name.Text = global_data.siv_mppagent_name;
                }
                else if(global_data.pmpordc == 10005 || global_data.pmpordc == 10006)
                {
                    this.agent_name.Text = global_data.siv_eppagent_name;
                }
                else if(global_data.pmpordc == 10007 || global_data.pmpordc == 10008)
                {
                    this.agent_name.Text = global_data.siv_eaagent_name;
                }
                else
                {
                    this.agent_name.Text = global_data.siv_vmpagent_name;
                }
                
                /* UST-8 : To start the recovery scan, if required */
                if(global_data.InitiateRecoveryScan == 1)
                {
                    // The flag moves from 1 to 2 before the rescan is queued, so constructing the
                    // window again does not queue a second recovery scan while the flag stays at
                    // 2.
                    global_data.InitiateRecoveryScan = 2;
                    // BeginInvoke queues do_Rescan_framecopy at Render priority and returns at
                    // once. The rescan therefore starts only after this constructor has finished
                    // and the window's elements exist.
                    Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Render, (Action)(() =>
                    {
                        do_Rescan_framecopy();
                    }));
                }
            }
            catch(Exception ex)
            {
                Logger.USERMSG("scanning_imageview -> Exception occured: {0}"+ ex.Message);
            }
        }

        /// <summary>
        /// Redraws a finished scan from stored state. It sets button captions, tooltips and labels
        /// from global_data strings, then replays each check's result. In treeview_icons, 1 means
        /// Success and -1 means Failure for every check. A 0 gives Disabled only for ad, dist and
        /// rds, and a 3 gives Warning only for dist, dc and crash. Any other code leaves that check
        /// unchanged.
        /// </summary>
        public void display_results()
        {
            stop.Content = global_data.scanning_btn_stop;
            stop.ToolTip = global_data.scanning_btn_stop_tooltip;
            Rescan.Content = global_data.btn_rescanonly;
            Rescan.ToolTip = global_data.btn_rescan_tooltip;

            this.home.ToolTip = global_data.scanning_btn_home_tooltip;
            this.image_view.ToolTip = global_data.scanning_btn_imgview_tooltip;

            this.ViewDetails.Content = global_data.scanning_btn_viewdetails;
            this.ViewDetails.ToolTip = global_data.scanning_btn_viewdetails_tooltip;
            this.warning.ToolTip = global_data.scanning_btn_viewdetails_tooltip;
            this.summary.ToolTip = global_data.scanning_btn_viewdetails_tooltip;

            this.textBlock2.Text = global_data.scanning_textBlock2;
            this.os_name.Text = global_data.siv_os_name;
            this.wmi_name.Text = global_data.details_wmi_name;
            this.ad_name.Text = global_data.siv_ad_name;
            this.service_name.Text = global_data.siv_service_name;
            this.crash_name.Text = global_data.siv_crash_name;
            
            // Inlines are appended, not replaced, so every call builds this sentence around the
            // readkb element again.
            readkb_tb.Inlines.Add("  " + global_data.refer + " ");
            readkb_tb.Inlines.Add(readkb);
            readkb_tb.Inlines.Add(" " + global_data.toresolve + " ");

            // Store keys differ from component names here: sys_info feeds agent, img_info feeds os
            // and ns_client feeds ns.
            if (global_data.treeview_icons["sys_info"] == 1)
            {
                update_result_inUI("agent", "Success");
            }
            else if (global_data.treeview_icons["sys_info"] == -1)
            {
                update_result_inUI("agent", "Failure");
            }

            if (global_data.treeview_icons["img_info"] == 1)
            {
                update_result_inUI("os", "Success");
            }
            else if (global_data.treeview_icons["img_info"] == -1)
            {
                update_result_inUI("os", "Failure");
            }

            if (global_data.treeview_icons["ad"] == 1)
            {
                update_result_inUI("ad", "Success");
            }
            else if (global_data.treeview_icons["ad"] == -1)
            {
                update_result_inUI("ad", "Failure");
            }
            else if (global_data.treeview_icons["ad"] == 0)
            {
                update_result_inUI("ad", "Disabled");
            }

            if (global_data.treeview_icons["service"] == 1)
            {
                update_result_inUI("service", "Success");
            }
            else if (global_data.treeview_icons["service"] == -1)
            {
                update_result_inUI("service", "Failure");
            }

            if (global_data.treeview_icons["wmi"] == 1)
            {
                update_result_inUI("wmi", "Success");
            }
            else if (global_data.treeview_icons["wmi"] == -1)
            {
                update_result_inUI("wmi", "Failure");
            }

            if (global_data.treeview_icons["dist"] == 1)
            {
                update_result_inUI("dist", "Success");
            }
            else if (global_data.treeview_icons["dist"] == -1)
            {
                update_result_inUI("dist", "Failure");
            }
            else if (global_data.treeview_icons["dist"] == 0)
            {
                update_result_inUI("dist", "Disabled");
            }
            else if (global_data.treeview_icons["dist"] == 3)
            {
                update_result_inUI("dist", "Warning");
            }

            if (global_data.treeview_icons["dc"] == 1)
            {
                update_result_inUI("dc", "Success");
            }
            else if (global_data.treeview_icons["dc"] == -1)
            {
                update_result_inUI("dc", "Failure");
            }
            else if (global_data.treeview_icons["dc"] == 3)
            {
                update_result_inUI("dc", "Warning");
            }

            if (global_data.treeview_icons["crash"] == 1)
            {
               update_result_inUI("crash", "Success");
            }
            else if (global_data.treeview_icons["crash"] == -1)
            {
               update_result_inUI("crash", "Failure");
            }
            else if (global_data.treeview_icons["crash"] == 3)
            {
               update_result_inUI("crash", "Warning");
            }

            if (global_data.treeview_icons["ns_client"] == 1)
            {
                update_result_inUI("ns", "Success");
            }
            else if (global_data.treeview_icons["ns_client"] == -1)
            {
                update_result_inUI("ns", "Failure");
            }

            if (global_data.treeview_icons["rds"] == 0)
            {
                update_result_inUI("rds", "Disabled");
            }
            else if (global_data.treeview_icons["rds"] == 1)
            {
                update_result_inUI("rds", "Success");
            }
            else if (global_data.treeview_icons["rds"] == -1)
            {
                update_result_inUI("rds", "Failure");
            }

            // is_stopped is compared as text. "no" shows the scan as complete and "yes" as
            // stopped; any other value, null included, shows neither.
            if (global_data.is_stopped == "no")
            {
                update_scancomplete_inUI();
            }
            else if (global_data.is_stopped == "yes")
            {
                update_stop_inUI();
            }
        }

        /// <summary>
        /// Single entry point for posting a check result. It passes the component and result
        /// straight to stop_animation, using the same component names as start_animation.
        /// </summary>
        public void update_result_inUI(string component, string result)
        {
            stop_animation(component, result);
        }

        /// <summary>
        /// Starts the storyboard for a check while that check runs. Each component name maps to one
        /// storyboard resource, for example "wmi" to anim3 and "rds" to anim10. Every case except
        /// agent first sets its label's Opacity to 1 so the name becomes visible. An unknown name
        /// matches no case and does nothing, and FindResource throws if a named resource is absent.
        /// </summary>
        public void start_animation(string component)
        {
            switch (component)
            {
                case "agent":
                    Storyboard levelTwoStoryboard0 = (Storyboard)this.FindResource("anim0");
                    levelTwoStoryboard0.Begin();
                    break;

                case "os":
                    this.os_name.Opacity = 1;
                    Storyboard levelTwoStoryboard7 = (Storyboard)this.FindResource("anim7");
                    levelTwoStoryboard7.Begin();
                    break;

                case "ad":
                    this.ad_name.Opacity = 1;
                    Storyboard levelTwoStoryboard2 = (Storyboard)this.FindResource("anim2");
                    levelTwoStoryboard2.Begin();
                    break;

                case "service":
                    this.service_name.Opacity = 1;
                    Storyboard levelTwoStoryboard8 = (Storyboard)this.FindResource("anim8");
                    levelTwoStoryboard8.Begin();
                    break;

                case "wmi":
                    this.wmi_name.Opacity = 1;
                    Storyboard levelTwoStoryboard3 = (Storyboard)this.FindResource("anim3");
                    levelTwoStoryboard3.Begin();
                    break;

                case "crash":
                    this.crash_name.Opacity = 1;
                    Storyboard levelTwoStoryboard1 = (Storyboard)this.FindResource("anim1");
                    levelTwoStoryboard1.Begin();
                    break;

                // dc, ns and rds also take their label text from global_data here, so each label
                // shows the current text when it appears.
                case "dc":
                    this.dc_name.Text = global_data.dc_nametext;
                    this.dc_name.Opacity = 1;
                    Storyboard levelTwoStoryboard5 = (Storyboard)this.FindResource("anim5");
                    levelTwoStoryboard5.Begin();
                    break;

                case "dist":
                    this.ds_name.Opacity = 1;
                    Storyboard levelTwoStoryboard4 = (Storyboard)this.FindResource("anim4");
                    levelTwoStoryboard4.Begin();
                    break;

                case "ns":
                    this.ns_name.Text = global_data.ns_nametext;
                    this.ns_name.Opacity = 1;
                    Storyboard levelTwoStoryboard6 = (Storyboard)this.FindResource("anim6");
                    levelTwoStoryboard6.Begin();
                    break;

                case "rds":
                    this.rds_name.Text = global_data.rds_nametext;
                    this.rds_name.Opacity = 1;
                    Storyboard levelTwoStoryboard10 = (Storyboard)this.FindResource("anim10");
                    levelTwoStoryboard10.Begin();
                    break;
            }
            return;
        }
    }
}
