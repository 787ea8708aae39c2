/*
 * Runs a WPF window that shows the progress and outcome of a set of agent troubleshooting checks
 * as labelled, animated items. The constructor picks the agent label from global_data.pmpordc and,
 * when global_data.InitiateRecoveryScan is 1, queues do_Rescan_framecopy on the dispatcher.
 * display_results fills captions and labels from global_data strings and turns each treeview_icons
 * status code into an update_result_inUI call, which forwards to stop_animation, while
 * start_animation begins one named storyboard per component. State is shared through the static
 * global_data class, so the values read here must be set before these methods run. Base64Decode,
 * GenerateStreamFromString and getOS are standalone helpers.
 */
using System;


using System.Linq;

using System.Text;



using System.Windows;

using System.Windows.Controls;




using System.Windows.Media;



using System.IO;

using System.IO.Pipes;

using System.Diagnostics;

using System.ServiceProcess;


using System.ComponentModel;

using System.Windows.Forms;

using System.Data;

using System.Management;

using System.Security.Cryptography;


using System.Net.Sockets;


using System.Security.Principal;

using System.Windows.Threading;



using Microsoft.Win32;


using DataTable = System.Data.DataTable;

using DataRow = System.Data.DataRow;

using System.Windows.Media.Animation;

using System.DirectoryServices.AccountManagement;


using System.DirectoryServices;





namespace agent_troubleshooting_tool

{
    /// <summary>

    /// Interaction logic for scanning_imageview.xaml

    /// </summary>

    /// 

    public partial class scanning_imageview : System.Windows.Window

    {

        /// <summary>
        /// Base64 decode
        /// </summary>

        public static string Base64Decode(string base64EncodedData)
        {
            // Throws FormatException when the input is not valid Base64 and ArgumentNullException
            // on null; nothing is caught here, so the caller sees the exception.
            var base64EncodedBytes = System.Convert.FromBase64String(base64EncodedData);

            // The bytes are read as UTF-8, so invalid byte sequences come back as replacement
            // characters rather than an error.
            return System.Text.Encoding.UTF8.GetString(base64EncodedBytes);

        }


        /// <summary>
        /// Returns a readable stream over the text; the caller owns it and should dispose it.
        /// </summary>
        public Stream GenerateStreamFromString(string s)

        {

            MemoryStream stream = new MemoryStream();
            // The writer is never disposed on purpose: disposing a StreamWriter also closes the
            // MemoryStream it wraps, which would make the returned stream unusable.
            StreamWriter writer = new StreamWriter(stream);

            writer.Write(s);

            // Flush pushes the writer's buffered characters into the MemoryStream; without it the
            // stream could be empty or truncated.
            writer.Flush();

            // Rewinds to the start so the caller reads from the first byte instead of from the end
            // of the written data.
            stream.Position = 0;

            return stream;

        }

        public void Hyperlink_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)

        {

            // When the tool runs as a system process, the URL is handed to OpenUrlFromSysProc
            // instead of being started directly.
            if (global_data.isSystemProcess)
            {
                Process_util.ProcessExtensions.OpenUrlFromSysProc(e.Uri.AbsoluteUri);
            }
            else
            {
                System.Diagnostics.Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            }

            // Marks the routed event as handled so no other handler processes the same navigation.
            e.Handled = true;

        }


        /// <summary>
        /// Maps Environment.OSVersion to a short version label; any platform or version number not
        /// listed below returns an empty string.
        /// </summary>
        public string getOS()
       {
            OperatingSystem os = Environment.OSVersion;
            Version vs = os.Version;
            string OS = "";
           if (os.Platform == PlatformID.Win32Windows)
           {
                // For the Win32Windows platform the minor number alone picks the label: 0 gives
                // "95" and 90 gives "Me".
                switch (vs.Minor)
                {
                    case 0:
                        OS = "95";
                      
                        break;
                
                    case 10:
                        int result = Convert.ToInt32(vs.Revision);
                        if (result.ToString() == "2222A")
                           
                            OS = "98SE";                     
                        else
                            OS = "98";
                        break;
                    case 90:
                        OS = "Me";
                        break;
                }
            }
           else if (os.Platform == PlatformID.Win32NT)
           {
               // For Win32NT the major number picks the label and the minor number splits it. For
               // example, 5.0 gives "2000", 5.1 gives "XP", 6.0 gives "Vista", 6.1 or 6.2 gives
               // "7", and 10.0 matches no case and returns "".
               switch (vs.Major)
               {
                   case 3:
                       OS = "NT 3.51";
                   break;
                   case 4:
                       OS = "NT 4.0";
                   break;
                   case 5:
                       if (vs.Minor == 0)
                           OS = "2000";
                       else
                           OS = "XP";
                   break;
                   case 6:
                       if (vs.Minor == 0)
                           OS = "Vista";
                       else
                           OS = "7";
                   break;
               }
           }
            return OS;

       }

        // Global declarations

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
        BackgroundWorker agentbw = new BackgroundWorker();
        BackgroundWorker bw = new BackgroundWorker();
        BackgroundWorker imagebw = new BackgroundWorker();
        BackgroundWorker rdsbw = new BackgroundWorker();
        BackgroundWorker http_dcbw = new BackgroundWorker();
        BackgroundWorker http_distbw = new BackgroundWorker();
        BackgroundWorker wmibw = new BackgroundWorker();
        BackgroundWorker adbw = new BackgroundWorker();
        BackgroundWorker servicebw = new BackgroundWorker();

        BackgroundWorker crashbw = new BackgroundWorker();

        /// <summary>
        /// Starts as null; it is not created in the constructor.
        /// </summary>
        DispatcherTimer _popupTimer = null;

        string Result;
        /// <summary>
        /// Counters shared by the methods of this partial class.
        /// </summary>
        int success, failed, warnings, tcp, row_number;



        string first_error, first_warning, running;

        /// <summary>
        /// Static, so one pipe server reference is shared by every instance of this window.
        /// </summary>
        private static NamedPipeServerStream _server;

        /// <summary>
        /// Converts colour strings such as "#FF0000" into brushes for the UI.
        /// </summary>
        BrushConverter converter = new System.Windows.Media.BrushConverter();      

        // Defining constructor 

        public scanning_imageview()
        {
            Logger.DEBUGMSG("@@@@ Inside scanning_imageview @@@@ ");         

            try
            {
                // Must run before anything below, because readkb, agent_name and the other named
                // elements exist only after the XAML is loaded.
                InitializeComponent();
                // Wires the knowledge-base hyperlink to the shared navigation handler so clicking
                // it opens the link.
                readkb.RequestNavigate += Hyperlink_RequestNavigate;

                // The product code in pmpordc chooses the agent label. Codes in pairs, such as
                // 10001 and 10002, share one label, and any code not listed, including 0, falls to
                // the final else.
                if(global_data.pmpordc == 1 && global_data.pmpordc != 2)
                {
                    agent_name.Text = global_data.siv_dcagent_name;
                }
                else if(global_data.pmpordc == 2 )
                {
                    agent_name.Text = global_data.siv_pmpagent_name;
                }
                else if (global_data.pmpordc == 10)
                {
                    agent_name.Text = global_data.siv_acpagent_name;
                }
                else if(global_data.pmpordc == 15)
                {
                    agent_name.Text = global_data.siv_dlpagent_name;
                }
                else if (global_data.pmpordc == 5)
                {
                    agent_name.Text = "Unified Endpoint Security Agent";
                }
                else if (global_data.pmpordc == 11)
                {
                    agent_name.Text = global_data.siv_dcpagent_name;
                }
                else if (global_data.pmpordc == 3)
                {
                    agent_name.Text = global_data.siv_rapagent_name;
                }
                else if(global_data.pmpordc == 10001 || global_data.pmpordc == 10002)
                {
                    agent_name.Text = global_data.siv_rppagent_name;
                }
                else if(global_data.pmpordc == 10003 || global_data.pmpordc == 10004)
                {
                    agent_name.Text = global_data.siv_mppagent_name;
                }
                else if (global_data.pmpordc == 10005 || global_data.pmpordc == 10006)
                {
                    agent_name.Text = global_data.siv_eppagent_name;
                }
                else if (global_data.pmpordc == 10007 || global_data.pmpordc == 10008)
                {
                    agent_name.Text = global_data.siv_eaagent_name;
                }
                else
                {
                    agent_name.Text = global_data.siv_vmpagent_name;
                }



                // A pending recovery scan is flagged by 1. The flag is moved to 2 first so that
                // another window built later does not queue a second rescan.
                if(global_data.InitiateRecoveryScan == 1)
                {
                    global_data.InitiateRecoveryScan = 2;
                    // BeginInvoke at Render priority defers do_Rescan_framecopy until after the
                    // constructor returns and the window is set up, instead of running it inside
                    // the constructor.
                    System.Windows.Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Render, (Action)(() =>
                    {
                        do_Rescan_framecopy();
                    }));
                }
           

            }

            catch (Exception ex)
            {
                // Any failure in construction is only logged, so the window can still be shown
                // with some labels unset.
                Logger.USERMSG("scanning_imageview -> Exception occured: {0}" + ex.Message);
            }
        }

       
        /// <summary>
        /// Expects global_data to hold the localized strings and the treeview_icons status codes of
        /// a finished or stopped scan.
        /// </summary>
        public void display_results() // Print the initial values from the list into the textboxes or timelines !!
        {
            stop.Content = global_data.scanning_btn_stop;
            stop.ToolTip = global_data.scanning_btn_stop_tooltip;

            Rescan.Content = global_data.btn_rescanonly;
            Rescan.ToolTip = global_data.btn_rescan_tooltip;

            home.ToolTip = global_data.scanning_btn_home_tooltip;
            image_view.ToolTip = global_data.scanning_btn_imgview_tooltip;

            ViewDetails.Content = global_data.scanning_btn_viewdetails;            
            ViewDetails.ToolTip = global_data.scanning_btn_viewdetails_tooltip;

            warning.ToolTip = global_data.scanning_btn_viewdetails_tooltip;
            summary.ToolTip = global_data.scanning_btn_viewdetails_tooltip;

            textBlock2.Text = global_data.scanning_textBlock2;
            os_name.Text = global_data.siv_os_name;
            wmi_name.Text = global_data.details_wmi_name;                            
            ad_name.Text = global_data.siv_ad_name;
            service_name.Text = global_data.siv_service_name;
            crash_name.Text = global_data.siv_crash_name;

            // Builds the line as text, then the hyperlink, then text, so the link sits between the
            // two phrases. Each call appends again, so calling display_results twice would repeat
            // the sentence.
            readkb_tb.Inlines.Add("  " + global_data.refer + " ");
            readkb_tb.Inlines.Add(readkb);
            readkb_tb.Inlines.Add(" " + global_data.toresolve + " ");

            // Status codes: 1 means Success, -1 means Failure, 0 means Disabled for ad, dist and
            // rds, and 3 means Warning for dist, dc and crash. A code with no branch leaves that
            // item as it was.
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
            else if (global_data.treeview_icons["ad"] == 0)
            {
                update_result_inUI("ad", "Not Processed");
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

            // The status key "ns_client" drives the component named "ns".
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


            // Only the exact values "no" and "yes" are handled; any other value updates neither
            // the completed state nor the stopped state.
            if (global_data.is_stopped == "no")
            {
                update_scancomplete_inUI();
            }
            else if (global_data.is_stopped == "yes")
            {
                update_stop_inUI();
            }
         
        }
      

        // Update the ui and state of each image
        public void update_result_inUI(string component, string result)
        {           
            stop_animation(component, result);        
        }

        /// <summary>
        /// Component names must match the cases below exactly; an unknown name does nothing.
        /// </summary>
        public void start_animation(string component) // Start the animation of each sub-item
        {           
                switch (component)
                {
                    // "agent" starts its storyboard without changing any label opacity.
                    case "agent":
                        // FindResource throws if the key is missing from the window's resources,
                        // so each storyboard key must exist in the XAML.
                        Storyboard sb0 = (Storyboard)this.FindResource("anim0");
                        sb0.Begin();
                        break;

                    case "os":
                        // Each label is made fully visible before its storyboard starts, so it
                        // shows while the animation runs.
                        os_name.Opacity = 1;
                        Storyboard sb7 = (Storyboard)this.FindResource("anim7");
                        sb7.Begin();
                        break;

                    case "ad":
                        ad_name.Opacity = 1;
                        Storyboard sb2 = (Storyboard)this.FindResource("anim2");
                        sb2.Begin();
                        break;

                    case "service":
                        service_name.Opacity = 1;
                        Storyboard sb8 = (Storyboard)this.FindResource("anim8");

                        sb8.Begin();
                        break;

                    case "wmi":
                        wmi_name.Opacity = 1;
                        Storyboard sb3 = (Storyboard)this.FindResource("anim3");

                        sb3.Begin();
                        break;

                    case "crash":
                        crash_name.Opacity = 1;
                        Storyboard sb1 = (Storyboard)this.FindResource("anim1");

                        sb1.Begin();
                        break;

                    case "dc":
                        // The dc, ns and rds labels also refresh their text from global_data here,
                        // so their wording can change between scans.
                        dc_name.Text = global_data.dc_nametext;
                        dc_name.Opacity = 1;
                        Storyboard sb5 = (Storyboard)this.FindResource("anim5");
                        sb5.Begin();
                        break;

                    case "dist":
                        ds_name.Opacity = 1;
                        Storyboard sb4 = (Storyboard)this.FindResource("anim4");
                        sb4.Begin();
                        break;

                    case "ns":
                        // The ns label uses its own storyboard key, anim6, like every other
                        // component.
                        ns_name.Text = global_data.ns_nametext;
                        ns_name.Opacity = 1;
                        Storyboard sb6 = (Storyboard)this.FindResource("anim6");
                        sb6.Begin();
                        break;

                    case "rds":
                        // rds uses the key anim10, not a number that follows the other keys in
                        // order.
                        rds_name.Text = global_data.rds_nametext;
                        rds_name.Opacity = 1;
                        Storyboard sb10 = (Storyboard)this.FindResource("anim10");
                        sb10.Begin();
                        break;
                }

            
      
            
        }
    }



}
