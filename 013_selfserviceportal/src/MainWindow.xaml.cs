/*
 * Hosts the self-service portal's main window and a request-details dialog. On load, the window
 * sets its language and builds a tray icon. It exits if another copy is already running in the
 * same session. Otherwise it initializes the shared global_data, brands the header from registry
 * values, starts a mainthread worker and raises a click on the catalog button so the catalog shows
 * first. Closing while installs are queued or a collection is active can hide the window to the
 * tray instead, and unloading sets the shared global_data events. requested_info lists up to the
 * two newest requests and, on cancel, runs the cancel call on a BackgroundWorker, reporting the
 * outcome through software_catalog.Request_cancel_RtnValue and global_data.Request_cancel_notify.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using System.Windows.Shapes;
using System.Xaml;
using System.Windows.Markup;
using System.Diagnostics;
using System.ComponentModel;
using System.Windows.Media.Animation;
using System.IO;
using Microsoft.Win32;

namespace selfserviceportal
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Created in Window_Loaded. Window_StateChanged and Window_Closing dereference it, so they
        /// depend on the load having run first. It stays hidden until Window_Closing sends the
        /// window to the tray.
        /// </summary>
        private System.Windows.Forms.NotifyIcon MyNotifyIcon;
        /// <summary>
        /// Set on the first catalog click so the catalog view is built only once; later clicks
        /// reuse the cached content.
        /// </summary>
        private bool Sw_catalog_loaded = false;
       
        public MainWindow()
        {
            WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;

            InitializeComponent();            
        }

        /// <summary>
        /// Clicking the tray icon only restores the window state. Window_StateChanged reacts to
        /// that change by hiding the icon and showing the taskbar entry again, undoing what
        /// Window_Closing did.
        /// </summary>
        private void MyNotifyIcon_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            this.WindowState = System.Windows.WindowState.Normal;
        }

        private void Window_StateChanged(object sender, EventArgs e)
        {
            // Only a return to Normal is handled, so minimizing or maximizing leaves the tray icon
            // and taskbar setting as they are.
            if (this.WindowState == System.Windows.WindowState.Normal)
            {
                MyNotifyIcon.Visible = false;
                this.ShowInTaskbar = true;
                return;
            }
        }
        /// <summary>
        /// Reads the release number from the 32-bit registry view under HKLM and ends the process
        /// when CheckFor45DotVersion maps it below 450. Convert.ToInt32 turns a missing Release
        /// value (null) into 0, which maps to 0 and so also ends the process.
        /// </summary>
        private static void CheckRequiredDotnetVersion()
        {
            int requiredVersion = 450;
            string versionMessage = "To run this application, you first must install one of the following versions of the .NET Framework:v4.5. Contact your application publisher for instructions about obtaining the appropriate version of the .NET Framework.";
            using (RegistryKey ndpKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).OpenSubKey(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full\"))
            {
                int Release = Convert.ToInt32(ndpKey.GetValue("Release"));
                // Every nonzero result of the mapping is at least 450, so the message and Kill run
                // only when the mapping returned 0.
                if (requiredVersion > CheckFor45DotVersion(Release))
                {
                    MessageBox.Show(versionMessage);
                    Process.GetCurrentProcess().Kill();
                }
            }
        }
        /// <summary>
        /// Tests thresholds from highest to lowest, so the first match wins. Example: 379000 fails
        /// the 393273 and 379893 tests, passes 378675 and returns 451. Any value under 378389
        /// returns 0.
        /// </summary>
        private static int CheckFor45DotVersion(int releaseKey)
        {
            if (releaseKey >= 393273)
            {
                return 460;
            }
            if (releaseKey >= 379893)
            {
                return 452;
            }
            if (releaseKey >= 378675)
            {
                return 451;
            }
            if (releaseKey >= 378389)
            {
                return 450;
            }
            return 0;
        }
        
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
                // The OS-locale language is stored in global_data before it is applied here, so
                // other code reading applicationLang sees the same value as this window.
                global_data.applicationLang = XmlLanguage.GetLanguage(global_data.GetOSLocaleEx());

                this.Language = global_data.applicationLang;
                //initializing notify icon
                MyNotifyIcon = new System.Windows.Forms.NotifyIcon();
                System.IO.Stream iconStream = System.Windows.Application.GetResourceStream(new Uri("pack://application:,,,/selfserviceportal;component/Images/sspicon.ico")).Stream;
                MyNotifyIcon.Icon = new System.Drawing.Icon(iconStream);

                MyNotifyIcon.MouseClick +=
                    new System.Windows.Forms.MouseEventHandler(this.MyNotifyIcon_MouseClick);

                string message = "Application Running in Background." +
                            "Please invoke from Notification Area!";

                // Looks up processes by the entry assembly's file name. The result includes this
                // process itself, which is why more than one match is needed before searching for
                // another copy.
                Process[] ps = Process.GetProcessesByName(System.IO.Path.GetFileNameWithoutExtension(System.Reflection.Assembly.GetEntryAssembly().Location));

                Process current = Process.GetCurrentProcess();
                int sessionid = current.SessionId;
                int currentId = current.Id;

                bool processfound = false;
                bool focus = false;
                if (ps.Count() > 1)
                {
                    for (int index = 0; index < ps.Length; index++)
                    {
                        // Only copies in this session that are not this process count, so a copy
                        // running in another user's session does not stop this one.
                        if (ps[index].SessionId == sessionid && ps[index].Id != currentId)
                        {
                            processfound = true;
                            bool result = processutils.BringWindowToFront(ps[index].Id);
                            if (result)
                            {
                                focus = true;
                            }
                        }
                    }

                    // Example: another copy is found, but BringWindowToFront fails for it. The
                    // user is then told to use the notification area and this process is killed.
                    // If focusing succeeded, the next check kills this process silently instead.
                    // Either way, a found copy ends this process before global_data.initialize
                    // runs.
                    if (!focus)
                    {
                        if (processfound)
                        {
                            System.Windows.MessageBox.Show(message);
                            Process.GetCurrentProcess().Kill();
                        }
                    }

                    if (processfound == true)
                    {
                        Process.GetCurrentProcess().Kill();
                    }

                }


                // Runs only after the single-instance check and before LoadLogoandtitle, which
                // reads global_data.gv_agent_path to build image paths.
                global_data.initialize();
                
                LoadLogoandtitle();
                selfservice_text.Text = I18Handler.GetValueForKey("dc.agent.ssp.swcatalog.self_service_portal");

            string requestbuttonName = I18Handler.GetValueForKey("dc.agent.ssp.swcatalog.software_catalog");

            Sw_catalog_button.MenuText = requestbuttonName;

                mainthread mainthreadObj = new mainthread();
                mainthreadObj.start();
                // Raising Click goes through Sw_catalog_button_Click just as a user click would,
                // so the catalog is built and shown without user input.
                Sw_catalog_button.RaiseEvent(new RoutedEventArgs(System.Windows.Controls.Primitives.ButtonBase.ClickEvent));
                
        }
        /// <summary>
        /// Reads branding values from the agent's registry keys, under Wow6432Node on a 64-bit OS.
        /// From them it sets the title, logo, window icon and powered-by panel. Any key or value
        /// that is missing is skipped, leaving the defaults declared here.
        /// </summary>
        private void LoadLogoandtitle()
        {
            string subSetting = null;
            bool hidePoweredBy = false;
            string appPath = null;
            string serverInfoKey = null;
            bool isMSP = false;
            string brandName = "WelreRel Endpoint Central";
            string companyName = "";
            bool isRebranded = false;

            if (Environment.Is64BitOperatingSystem == true)
            {
                subSetting = @"SOFTWARE\Wow6432Node\ZenvaTix\DesktopCentral\DCAgent\Settings";
                appPath = @"SOFTWARE\Wow6432Node\ZenvaTix\DesktopCentral\DCAgent";
                serverInfoKey = @"SOFTWARE\Wow6432Node\ZenvaTix\DesktopCentral\DCAgent\ServerInfo";
            }
            else
            {
                subSetting = @"SOFTWARE\ZenvaTix\DesktopCentral\DCAgent\Settings";
                appPath = @"SOFTWARE\ZenvaTix\DesktopCentral\DCAgent";
                serverInfoKey = @"SOFTWARE\ZenvaTix\DesktopCentral\DCAgent\ServerInfo";

            }
            using (RegistryKey serverInfoKeyIn = Registry.LocalMachine.OpenSubKey(serverInfoKey))
            {
                if (serverInfoKeyIn != null)
                {
                    object temp = serverInfoKeyIn.GetValue("DCProductCode");
                    if (temp != null)
                    {
                        // The suffix is added only for this exact, case-sensitive product code. It
                        // is added before the company-name check, so on such installs the stored
                        // company name must equal the suffixed brand to avoid counting as
                        // rebranded.
                        if (string.Compare(temp.ToString(), "DCMSP") == 0)
                        {
                            isMSP = true;
                            brandName += " MSP";
                            Logo_text2.Text = brandName;                          
                        }
                    }
                }
            }
            using (RegistryKey registryKeyIn = Registry.LocalMachine.OpenSubKey(subSetting))
            {

                if (registryKeyIn != null)
                {

                    object temp = registryKeyIn.GetValue("companyName");
                    if (temp != null)
                    {
                        //Check whether control panel is branded or not. 
                        companyName = temp.ToString();
                        // Any stored company name that differs marks the install as rebranded,
                        // including an empty string. An empty or whitespace name still leaves
                        // brandName as the title below.
                        if (string.Compare(companyName, brandName) != 0)
                        {
                            isRebranded = true;
                        }
                    }
                }

            }
            using (RegistryKey registryKeyIn1 = Registry.LocalMachine.OpenSubKey(appPath))
            {

                if (registryKeyIn1 != null)
                {

                    object temp1 = registryKeyIn1.GetValue("HidePoweredBy");
                    if (temp1 != null)
                    {

                        string tempval = temp1.ToString();


                        // Only the exact text "1" hides the powered-by panel; other values such as
                        // "true" leave it shown.
                        if (string.Compare(tempval, "1") == 0)
                        {
                            hidePoweredBy = true;
                        }
                    }
                }

            }

            // The company name wins as the title whenever it has visible characters; otherwise
            // brandName is used, with the " MSP" suffix if it was added above.
            if (!string.IsNullOrWhiteSpace(companyName))
            {
                this.Title = companyName;
            }
            else
            {
                this.Title = brandName;
               
            }
            string temppath = null;
            string logoPath = "";
           

            if (Environment.Is64BitOperatingSystem == true)
            {
                temppath = @"SOFTWARE\Wow6432Node\ZenvaTix\DesktopCentral\DCAgent\Settings";
            }
            else
            {
                temppath = @"SOFTWARE\ZenvaTix\DesktopCentral\DCAgent\Settings";
            }
            if (isMSP)
            {
                // new Uri needs this to be an absolute path, so gv_agent_path must hold a full
                // folder path ending in a separator.
                string imagePath = global_data.gv_agent_path + "images\\dc_msp_image.png";

                // Create source.
                BitmapImage bi = new BitmapImage();
                // BitmapImage.UriSource must be in a BeginInit/EndInit block.
                bi.BeginInit();
                bi.CreateOptions = BitmapCreateOptions.IgnoreColorProfile;
                bi.UriSource = new Uri(imagePath);
                bi.EndInit();

                // Set Image.Source.
                Logo_image.Source = bi;
                Logo_image.Visibility = System.Windows.Visibility.Visible;
                // Showing Logo_image and hiding Dc_Logo_image swaps the default logo for the
                // loaded one; the same pair is set again if a custom logo follows.
                Dc_Logo_image.Visibility = System.Windows.Visibility.Hidden;
                

            }
            

            using (RegistryKey registryKeyIn = Registry.LocalMachine.OpenSubKey(temppath))
            {

                if (registryKeyIn != null)
                {

                    object temp = registryKeyIn.GetValue("iconPath");
                    if (temp != null)
                    {
                        logoPath = temp.ToString();
                        // Having any iconPath value counts as rebranding even when the file turns
                        // out to be missing, so the powered-by panel can appear while the default
                        // or MSP logo stays.
                        isRebranded = true;
                    }
                }

            }
            {

                

                string iconfullPath = global_data.gv_agent_path + logoPath;
                // A custom logo is applied only when the path is non-blank and the file exists
                // under the agent folder. It is loaded after the MSP image, so it replaces that
                // image and also becomes the window icon.
                if (!string.IsNullOrWhiteSpace(logoPath) && File.Exists(iconfullPath))
                {

                    string imagePath = iconfullPath;

                    // Create source.
                    BitmapImage bi = new BitmapImage();

                    // BitmapImage.UriSource must be in a BeginInit/EndInit block.
                    bi.BeginInit();
                    bi.CreateOptions = BitmapCreateOptions.IgnoreColorProfile;
                    bi.UriSource = new Uri(imagePath);
                    bi.EndInit();

                    // Set Image.Source.
                    Logo_image.Source = bi;
                    this.Icon = bi;
                    Logo_image.Visibility = System.Windows.Visibility.Visible;
                    Dc_Logo_image.Visibility = System.Windows.Visibility.Hidden;
                }
                // Example: HidePoweredBy absent and a differing company name gives a visible
                // powered-by panel. HidePoweredBy set to "1" keeps it hidden whatever the
                // branding.
                if (!hidePoweredBy)
                {

                    if (isRebranded == true)
                    {
                        rebranded_panel.Visibility = System.Windows.Visibility.Visible;
                        rebranded_image_grid.Visibility = System.Windows.Visibility.Visible;
                    }
                }
            }

        }

        /// <summary>
        /// Sets each shared notification event as the window unloads, with exitthread set again
        /// between groups; mainthreadnotify is set twice.
        /// </summary>
        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            //stop the main thread
            global_data.setprogressviewnotify.Set();
            global_data.exitthread.Set();
            global_data.setprogressdonenotify.Set();
            global_data.exitthread.Set();
            global_data.resetprogressviewnotify.Set();
            global_data.exitthread.Set();
            global_data.mainthreadnotify.Set();
            global_data.queuenotify.Set();
            global_data.exitthread.Set();
            global_data.mainthreadnotify.Set();
            global_data.updatenotify.Set();
            global_data.exitthread.Set();
            global_data.Updatecatalognotify.Set();
            global_data.exitthread.Set();
            global_data.Request_cancel_notify.Set();
            global_data.exitthread.Set();
        }
        /// <summary>
        /// The hidden software_catalog window whose content is borrowed; kept after it is closed.
        /// </summary>
        software_catalog catalog_view;
        /// <summary>
        /// Cached catalog content, reused by every later click.
        /// </summary>
        object sw_catalog_content;
        /// <summary>
        /// On the first click, creates a software_catalog window, takes its Content and runs its
        /// Window_Loaded by hand. It then clears Content and closes that window. Every click, first
        /// or later, puts the same cached object into mainframe.
        /// </summary>
        private void Sw_catalog_button_Click(object sender, RoutedEventArgs e)
        {
            if (Sw_catalog_loaded == false)
            {
                Sw_catalog_loaded = true;
                catalog_view = new software_catalog();
                sw_catalog_content = catalog_view.Content;
                catalog_view.Window_Loaded();
                Sw_catalog_button.IsSelected = true;
                // WPF lets an element have only one logical parent. Clearing Content frees the
                // element so assigning it to mainframe does not throw.
                catalog_view.Content = null;
                catalog_view.Close();
            }
            mainframe.Content = sw_catalog_content;
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // Hands the link's absolute URI to the shell, which opens it with the default handler;
            // setting Handled stops the hyperlink's own navigation.
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            e.Handled = true;
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // The prompt appears only while installs are queued or a collection is active;
            // otherwise the close goes ahead without a question.
            if (global_data.installqueue.Count > 0 || global_data.activeCollnId != null)
            {
                System.Windows.Forms.MessageBoxManager.Yes = "Continue";
                System.Windows.Forms.MessageBoxManager.No = "Abort";
                // MessageBoxManager relabels the Yes and No buttons as Continue and Abort. It is
                // registered just before Show and unregistered after it, so only this box is
                // relabelled.
                System.Windows.Forms.MessageBoxManager.Register();
                MessageBoxResult messageBoxResult = System.Windows.MessageBox.Show(global_data.window_close_message, global_data.info_heading, System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Exclamation);
                if (messageBoxResult == MessageBoxResult.Yes)
                {
                    // Continue cancels the close, minimizes the window, removes the taskbar entry
                    // and shows the tray icon with a balloon. Clicking the icon later restores the
                    // window through MyNotifyIcon_MouseClick.
                    e.Cancel = true;
                    this.WindowState = System.Windows.WindowState.Minimized;
                    this.ShowInTaskbar = false;
                    MyNotifyIcon.Visible = true;
                    MyNotifyIcon.BalloonTipTitle = "Minimized to System Tray";
                    MyNotifyIcon.BalloonTipText = "Self service portal running in background..";
                    MyNotifyIcon.ShowBalloonTip(50);
                }
                else if (messageBoxResult == MessageBoxResult.No)
                {
                    // Abort ends the process at once, so neither the Unregister call below nor
                    // Window_Unloaded runs on this path.
                    Process.GetCurrentProcess().Kill();
                }

                System.Windows.Forms.MessageBoxManager.Unregister();
            }
        }
    }
    public partial class requested_info : UserControl
    {
        protected int _rtnValue;
        public int RtnValue
        {
            get { return _rtnValue; }
            set { _rtnValue = value; }
        }

        /// <summary>
        /// Longest software name shown. Longer names are cut to 47 characters plus "...", giving
        /// 50. It is also the panel height threshold used in InitializeHistoryView.
        /// </summary>
        private const int swName_request_cancel_size = 50;
        /// <summary>
        /// Characters per reason line; at most two lines are shown.
        /// </summary>
        private const int reason_text_length = 65;
        string request_reason_string = " ";
        string cancel_error_message = " ";
        /// <summary>
        /// This field initializer runs before the constructor body, so it captures the request
        /// count at the moment the dialog is created.
        /// </summary>
        int history_count = global_data.requestHistory.Request_count;
        /// <summary>
        /// Extra height per shown history entry. InitializeHistoryView may raise it to 50 or 70,
        /// and the constructor adds 30 when two entries show.
        /// </summary>
        int panel_size = 30;
        public requested_info()
        {
            InitializeComponent();
            // Built before the sizing below because it can change panel_size, which that sizing
            // uses.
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
            SwName.ToolTip = global_data.swName_request_cancel;
            Cancel_Request.Content = global_data.cancelrequest;
            Close.Content = global_data.close;
            cancel_error_message = software_catalog.cancel_error;
            // Counts at or above MAX_REQUEST_COUNT are treated as 2, matching the two-entry cap in
            // InitializeHistoryView.
            if (history_count >= global_data.MAX_REQUEST_COUNT)
            {
                history_count = 2;
            }
            if (history_count >= 2)
            {
                panel_size += 30;
            }
            // Example: two entries, each with a wrapped reason and a response time.
            // InitializeHistoryView takes panel_size from 30 to 50 to 70, the two-entry step adds
            // 30 to make 100, and the dialog grows by 200. The buttons below are moved down by the
            // same amount so they stay under the history.
            this.Height += history_count * panel_size;
            requested_info_grid.Height += history_count * panel_size;
            Historypanel.Height += history_count * panel_size;
            Cancel_Request.Margin = new Thickness(Cancel_Request.Margin.Left, Cancel_Request.Margin.Top + history_count * panel_size, Cancel_Request.Margin.Right, Cancel_Request.Margin.Bottom);
            Style cancel_request_style = (Style)App.Current.Resources["Cancel_request_Button"];
            Cancel_Request.Style = cancel_request_style;

            Close.Margin = new Thickness(Close.Margin.Left, Close.Margin.Top + history_count * panel_size, Close.Margin.Right, Close.Margin.Bottom);
            Style close_style = (Style)App.Current.Resources["CloseButton"];
            Close.Style = close_style;

            // Gives keyboard focus to Close rather than Cancel_Request, so a keypress does not
            // cancel the request by accident.
            Close.Focus();
        }
        /// <summary>
        /// Adds rows for the newest requests first, at most two. Example: with a count of 5, start
        /// is 3 and i runs 5 then 4, reading array entries 4 and 3. A count of 0 adds nothing. Each
        /// entry gets a numbered heading, then optional time, reason and response rows, then a
        /// blank spacer.
        /// </summary>
        public void InitializeHistoryView()
        {

            int request_count = global_data.requestHistory.Request_count;
            int start = global_data.requestHistory.Request_count < 2 ? 0 : global_data.requestHistory.Request_count - 2;
            for (int i = request_count; i > start; i--)
            {
                string requestbuttonName = global_data.raiserequestbuttonName + " " + i;

                StackPanel panel_request = new StackPanel()
                {
                    Orientation = Orientation.Horizontal
                };

                Historypanel.Children.Add(panel_request);


                panel_request.Children.Add(new Label()
                {
                    Content = requestbuttonName,
                    Name = "Request_label",
                    FontWeight = FontWeights.Bold
                });



                // When RequestAt or Request_Reason is non-null, it must hold at least
                // request_count entries, since index i-1 is read without a length check.
                if (global_data.requestHistory.RequestAt != null)
                {
                    string request_time = global_data.requestHistory.RequestAt[i - 1];

                    StackPanel Panel_time = new StackPanel()
                    {
                        Orientation = Orientation.Horizontal
                    };
                    Historypanel.Children.Add(Panel_time);

                    Panel_time.Children.Add(new Label()
                    {
                        Content = (global_data.requested_time + " :"),
                        Name = "Request_time_label",
                        HorizontalContentAlignment = HorizontalAlignment.Right,
                        VerticalContentAlignment = VerticalAlignment.Center,
                        Width = 100,
                        Height = 35
                    });
                    Panel_time.Children.Add(new Label()
                    {
                        Content = request_time,
                        Name = "Request_time_value",
                        VerticalContentAlignment = VerticalAlignment.Center,
                        Height = 35
                    });
                    var brushConverter = new BrushConverter();
                    Panel_time.Background = (Brush)brushConverter.ConvertFromString("#05000000");



                }
                if (global_data.requestHistory.Request_Reason != null)
                {
                    string request_reason = global_data.requestHistory.Request_Reason[i - 1];

                    StackPanel panel_reason = new StackPanel()
                    {
                        Orientation = Orientation.Horizontal
                    };
                    Historypanel.Children.Add(panel_reason);
                    string request_reason_part_1 = String.Empty;
                    string request_reason_part_2 = String.Empty;

                    // Example: a 150-character reason gives line one as characters 0 to 64 and
                    // line two as 65 to 129 plus "...". A 100-character reason gives a
                    // 35-character second line without the ellipsis. Sixty-five characters or
                    // fewer stay on one line.
                    if (request_reason.Length > reason_text_length)
                    {
                        request_reason_part_1 = request_reason.Substring(0, reason_text_length);
                        if (request_reason.Length > reason_text_length * 2)
                        {
                            request_reason_part_2 = request_reason.Substring(reason_text_length, reason_text_length) + "...";
                        }
                        else
                        {
                            request_reason_part_2 = request_reason.Substring(reason_text_length);
                        }
                    }
                    else
                    {
                        request_reason_part_1 = request_reason;
                    }

                    panel_reason.Children.Add(new Label()
                    {
                        Content = (global_data.reason + " :"),
                        Name = "Request_reason_label",
                        HorizontalContentAlignment = HorizontalAlignment.Right,
                        VerticalContentAlignment = VerticalAlignment.Center,
                        Width = 100,
                        Height = 30
                    });


                    // The tooltip carries the full reason, so text cut off on either line can
                    // still be read.
                    panel_reason.Children.Add(new Label()
                    {
                        Content = request_reason_part_1,
                        Name = "Request_reason_value",
                        ToolTip = request_reason,
                        VerticalContentAlignment = VerticalAlignment.Center,
                        Height = 30
                    });
                    if (request_reason_part_2.Length > 0)
                    {
                        StackPanel panel_reason_1 = new StackPanel()
                        {
                            Orientation = Orientation.Horizontal
                        };

                        // This blank 100-wide label indents the second reason line under the value
                        // column of the row above.
                        panel_reason_1.Children.Add(new Label()
                        {
                            Content = " ",
                            HorizontalContentAlignment = HorizontalAlignment.Right,
                            Width = 100,
                            VerticalContentAlignment = VerticalAlignment.Center,
                            Height = 30
                        });
                        panel_reason_1.Children.Add(new Label()
                        {
                            Content = request_reason_part_2,
                            Name = "Request_reason_value_1",
                            ToolTip = request_reason,
                            VerticalContentAlignment = VerticalAlignment.Center,
                            Height = 30
                        });
                        Historypanel.Children.Add(panel_reason_1);
                        var brushConverter1 = new BrushConverter();
                        panel_reason_1.Background = (Brush)brushConverter1.ConvertFromString("#05000000");
                        // A second reason line needs a taller row. panel_size becomes 50 the first
                        // time and 70 once it is already 50 or more, and it never falls back
                        // within one dialog.
                        panel_size = panel_size >= swName_request_cancel_size ? 70 : swName_request_cancel_size;
                    }
                    var brushConverter2 = new BrushConverter();
                    panel_reason.Background = (Brush)brushConverter2.ConvertFromString("#05000000");

                }

                if (global_data.requestHistory.RespondedAt != null)
                {
                    // RespondedAt is bounds-checked, so a request with no response entry at its
                    // index simply gets no response row.
                    if (i <= global_data.requestHistory.RespondedAt.Length)
                    {
                        // Same growth step as for a wrapped reason, so an entry with both a
                        // wrapped reason and a response time reaches 70.
                        panel_size = panel_size >= swName_request_cancel_size ? 70 : swName_request_cancel_size;
                        string respond_time = global_data.requestHistory.RespondedAt[i - 1];
                        StackPanel panel_respond = new StackPanel()
                        {
                            Orientation = Orientation.Horizontal
                        };
                        Historypanel.Children.Add(panel_respond);
                        panel_respond.Children.Add(new Label()
                        {
                            Content = (global_data.responded_time + " :"),
                            Name = "Respond_time_label",
                            VerticalContentAlignment = VerticalAlignment.Center,
                            Height = 30
                        });
                        panel_respond.Children.Add(new Label()
                        {
                            Content = respond_time,
                            Name = "Respond_time_value",
                            VerticalContentAlignment = VerticalAlignment.Center,
                            Height = 30
                        });

                        var brushConverter = new BrushConverter();
                        panel_respond.Background = (Brush)brushConverter.ConvertFromString("#05000000");
                    }

                }
                // The blank spacer row separates one request entry from the next.
                StackPanel panel_space_label = new StackPanel()
                {
                    Orientation = Orientation.Horizontal
                };

                Historypanel.Children.Add(panel_space_label);
                panel_space_label.Children.Add(new Label()
                {
                    Content = "  ",
                    Name = "empty_label"
                });

            }

        }
        /// <summary>
        /// Runs on the worker thread and sends CANCEL_REQUEST for the current session, pack type
        /// and pack id, with request_reason_string (a single space) as the reason. A nonzero return
        /// shows the error and records FAILED; zero records SUCCESS. Either way
        /// Request_cancel_notify is set, so a waiter can read Request_cancel_RtnValue.
        /// </summary>
        private void Cancelworker_DoWork(Object Sender, DoWorkEventArgs e)
        {

            if (SoftwareConfig.RaiseSoftwareRequest(global_data.gv_CursessionID, global_data.curapprovePackType, global_data.curapprovePackId, request_reason_string, software_catalog.CANCEL_REQUEST) != 0)
            {
                MessageBox.Show(cancel_error_message, global_data.info_heading, MessageBoxButton.OK, MessageBoxImage.Error);
                software_catalog.Request_cancel_RtnValue = software_catalog.CANCEL_REQUEST_FAILED;
                global_data.Request_cancel_notify.Set();
            }
            else
            {

                software_catalog.Request_cancel_RtnValue = software_catalog.CANCEL_REQUEST_SUCCESS;
                global_data.Request_cancel_notify.Set();
            }
        }

        private void Cancelworker_RunCompleted(Object Sender,
                                  RunWorkerCompletedEventArgs e)
        {

        }


        private void Cancel_Request_Click(object sender, RoutedEventArgs e)
        {
            // STARTED is recorded and signalled before the worker runs, so a listener sees the
            // cancel in progress before either outcome arrives.
            software_catalog.Request_cancel_RtnValue = software_catalog.CANCEL_REQUEST_STARTED;
            global_data.Request_cancel_notify.Set();
            BackgroundWorker cancelworker = new BackgroundWorker();
            cancelworker.WorkerSupportsCancellation = true;
            cancelworker.DoWork += new DoWorkEventHandler(Cancelworker_DoWork);
            cancelworker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(Cancelworker_RunCompleted);
            if (cancelworker.IsBusy != true)
            {
                cancelworker.RunWorkerAsync();
            }
            else
            {
                Console.WriteLine("Exception");
            }
            dclogger.InfoLog("Cancel_Request_Click : cancelworker thread started..");
            // The dialog closes right away while the worker keeps running and reports its result
            // later through software_catalog.Request_cancel_RtnValue.
            Window.GetWindow(this).Close();
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            // Closes the hosting window without sending anything.
            Window.GetWindow(this).Close();
        }
    }
     /// <summary>
     /// OS identifiers numbered 0 through 7 in release order, with -1 for an unknown OS, so two
     /// identifiers can be compared by size. WINDOWS_CREATOR_BUILD is a separate value outside that
     /// sequence.
     /// </summary>
     internal static class Constants
    {
        public const int WINDOWS_2000 = 0;
        public const int WINDOWS_XP = 1;
        public const int WINDOWS_VISTA = 2;
        public const int WINDOWS_7 = 3;
        public const int WINDOWS_8 = 4;
        public const int WINDOWS_8_1 = 5;
        public const int WINDOWS_10 = 6;
        public const int WINDOWS_LATEST = 7;
        public const int UNKNOWN_OS = -1;
        public const int WINDOWS_CREATOR_BUILD = 15063;

    }
}
