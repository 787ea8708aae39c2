/*
 * Hosts the portal's main window. On load it sets the UI language from the OS locale, ends itself
 * if another copy already runs in the same session, applies title and logo branding read from the
 * agent's registry settings, starts the background worker, and opens the software catalog by
 * raising the catalog button's click. The catalog page is built once from a separate window, and
 * its content is moved into the frame. Closing while installs are queued or a collection is active
 * offers to keep running hidden with a tray icon, which a click restores. Unloading signals the
 * shared notifications held in global_data together with exitthread.
 */
using System;
using System.Linq;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Input;
using System.Diagnostics;
using System.Windows.Navigation;
using System.Net.Sockets;
using System.IO;
using System.Reflection;
using System.Windows.Markup;
using Microsoft.Win32;
using System.Web.UI;
using UIControls;
using Forms = System.Windows.Forms;

namespace selfserviceportal
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Guards Sw_catalog_button_Click so the catalog window is built only on the first click;
        /// later clicks reuse sw_catalog_content.
        /// </summary>
        private bool Sw_catalog_loaded = false;

        private software_catalog catalog_view;
        /// <summary>
        /// Content taken out of catalog_view; it outlives that window once it closes and is
        /// assigned to mainframe on every click.
        /// </summary>
        private object sw_catalog_content;

        /// <summary>
        /// Created in Window_Loaded; Window_Closing, Window_StateChanged and the tray click handler
        /// all use it, so they rely on loading having run first.
        /// </summary>
        private Forms.NotifyIcon MyNotifyIcon;
        
        public MainWindow()
        {
            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            this.InitializeComponent();

        }

        private void MyNotifyIcon_MouseClick(object sender, Forms.MouseEventArgs e)
        {
            // Returning to Normal raises Window_StateChanged, which hides the tray icon again and
            // brings back the taskbar button.
            this.WindowState = WindowState.Normal;

        }

        private void Window_StateChanged(object sender, EventArgs e)
        {
            // Only Normal is handled; it undoes what Window_Closing did when it hid the window in
            // the tray.
            if (this.WindowState == WindowState.Normal)
            {
                MyNotifyIcon.Visible = false;
                this.ShowInTaskbar = true;
            }
                       
        }

        /// <summary>  
        /// Check to see if .Net 4.5 or higher frameworks are installed  
        /// </summary>  
        static void CheckRequiredDotnetVersion()
        {
            int requiredFrameWorkVersion = 450;     // .net 4.5  
            string frameWorkVersionMessage = "To run this application, you first must install one of the following versions of the .NET Framework:" +
                                              "v4.5. Contact your application publisher for instructions about obtaining the appropriate version of the .NET Framework.";

            using (RegistryKey installedVersions = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32)
                                                      .OpenSubKey(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full\"))
            {
                // A missing Release value comes back as null, which Convert.ToInt32 turns into 0,
                // so the mapped version is 0 and the process is ended below.
                int releaseKey = Convert.ToInt32(installedVersions.GetValue("Release"));

                // Example: a Release of 379893 maps to 452, which is not below 450, so the process
                // keeps running; any value under the lowest threshold maps to 0 and fails.
                if (requiredFrameWorkVersion > CheckFor45DotVersion(releaseKey))
                {
                    MessageBox.Show(frameWorkVersionMessage);
                    // Kill ends the process outright, so no further startup or close handling
                    // runs.
                    Process.GetCurrentProcess().Kill();
                }
            }
        }

        // Checking the version using >= will enable forward compatibility.  
        static int CheckFor45DotVersion(int releaseKey)
        {

            // .net 4.6 -- this is the list @link [https://blogs.msdn.microsoft.com/dotnet/2015/07/20/net-framework-4-6-is-now-available/]  
            if (releaseKey >= 393273)
            {
                // Thresholds are tested from highest to lowest, so the first one reached decides;
                // e.g. 378675 fails the two higher tests and returns 451.
                return 460;
            }

            // .net 4.5.2  
            if (releaseKey >= 379893)
            {
                return 452;
            }

            // .net 4.5.1  
            if (releaseKey >= 378675)
            {
                return 451;
            }

            // .net 4.5  
            if (releaseKey >= 378389)
            {
                return 450;
            }

            // Below every threshold, including 0 from a missing value, the result is 0, less than
            // any required version.
            return 0;
        }

        /// <summary>
        /// Order matters: the duplicate-instance check runs before global_data.initialize and the
        /// worker start, so a second copy exits before doing either.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            global_data.applicationLang = XmlLanguage.GetLanguage(global_data.GetOSLocaleEx());
            this.Language = global_data.applicationLang;

            MyNotifyIcon = new Forms.NotifyIcon();
            // Icon is read from the embedded resource through a pack URI, so it needs no file on
            // disk.
            Stream iconStream = Application.GetResourceStream(new Uri("pack://application:,,,/selfserviceportal;component/Images/sspicon.ico")).Stream;
            MyNotifyIcon.Icon = new System.Drawing.Icon(iconStream);
            MyNotifyIcon.MouseClick += new Forms.MouseEventHandler(MyNotifyIcon_MouseClick);
            string application_running_self_service = "Application Running in Background.Please invoke from Notification Area!";
            // Matches processes by the entry assembly's file name without extension; the list
            // includes this process itself, hence the test for more than one.
            Process[] processCollection = Process.GetProcessesByName(System.IO.Path.GetFileNameWithoutExtension(Assembly.GetEntryAssembly().Location));
            Process current = Process.GetCurrentProcess();
            int sessionId = current.SessionId;
            int processId = current.Id;
            bool anyOtherProcessExists = false;
            bool bringToFrontSucceeded = false;
            if (processCollection.Count() > 1)
            {
                for (var i = 0; i < processCollection.Length; i++)
                {
                    // Only copies in the same logon session count, so other users' sessions do not
                    // block this one; the current process is skipped by Id.
                    if (processCollection[i].SessionId == sessionId && processCollection[i].Id != processId)
                    {
                        anyOtherProcessExists = true;
                        if (processutils.BringWindowToFront(processCollection[i].Id))
                        {
                            bringToFrontSucceeded = true;
                        }
                    }
                }
                // When an earlier copy exists but none could be brought forward, the user gets a
                // message before exit; when one was brought forward, the next check exits
                // silently.
                if (!bringToFrontSucceeded && anyOtherProcessExists)
                {
                    //If process is running as service, bring window to front will fail.So displaying a information mesage in console window then killing the process.
                    MessageBox.Show(application_running_self_service);
                    Process.GetCurrentProcess().Kill();
                }
                if (anyOtherProcessExists)
                {
                    Process.GetCurrentProcess().Kill();
                }
            }
            // Reached only in the instance that survived the check above.
            global_data.initialize();
            LoadLogoandtitle();
            selfservice_text.Text = I18Handler.GetValueForKey("dc.agent.ssp.swcatalog.self_service_portal");// NO I18N  

            string button_text = I18Handler.GetValueForKey("dc.agent.ssp.swcatalog.software_catalog");// NO I18N
            Sw_catalog_button.MenuText = button_text;

            // Background worker starts before the catalog is shown; the raised event runs
            // Sw_catalog_button_Click as if the user had pressed the button.
            mainthread t = new mainthread();
            t.start();
            Sw_catalog_button.RaiseEvent(new RoutedEventArgs(Menubutton.ClickEvent));
        }

        /// <summary>
        /// Reads three agent registry keys: the product code picks the MSP title and image,
        /// companyName sets the title and marks customization, HidePoweredBy suppresses the
        /// rebranded panel, and iconPath replaces the logo and window icon. Later steps override
        /// earlier ones, so a usable iconPath image wins over the MSP image.
        /// </summary>
        private void LoadLogoandtitle()
        {
            string uninstalllogoandtitleSubKey = null;
            bool hidepoweredbydesktopcentral = false;
            string SettingsRegistryPath = null;
            string ServerInfoPath = null;
            bool isMSPLogoandtitle = false;
            string title_default = "WelreRel Endpoint Central";
            string companyName = "";
            bool customized = false;

            // On a 64-bit OS the keys are read from the Wow6432Node branch, where registry
            // redirection stores a 32-bit program's settings.
            if (Environment.Is64BitOperatingSystem)
            {
                uninstalllogoandtitleSubKey = @"SOFTWARE\Wow6432Node\ZenvaTix\DesktopCentral\DCAgent\Settings";
                SettingsRegistryPath = @"SOFTWARE\Wow6432Node\ZenvaTix\DesktopCentral\DCAgent";
                ServerInfoPath = @"SOFTWARE\Wow6432Node\ZenvaTix\DesktopCentral\DCAgent\ServerInfo";
            }
            else
            {
                uninstalllogoandtitleSubKey = @"SOFTWARE\ZenvaTix\DesktopCentral\DCAgent\Settings";
                SettingsRegistryPath = @"SOFTWARE\ZenvaTix\DesktopCentral\DCAgent";
                ServerInfoPath = @"SOFTWARE\ZenvaTix\DesktopCentral\DCAgent\ServerInfo";
            }
            //Check if Managed by MSP
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(ServerInfoPath))
            {
                if (key != null)
                {
                    object o = key.GetValue("DCProductCode");
                    // Exact, case-sensitive match; the MSP suffix is added to title_default before
                    // the companyName comparison below, so that comparison uses the MSP title.
                    if (o != null && string.Compare(o.ToString(), "DCMSP") == 0)
                    {
                        isMSPLogoandtitle = true;
                        title_default += " MSP";
                        Logo_text2.Text = title_default;
                    }
                }
            }
            //Check if logo and title  are customized
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(uninstalllogoandtitleSubKey))
            {
                if (key != null)
                {
                    object o = key.GetValue("companyName");
                    if (o != null)
                    {
                        companyName = o.ToString();
                        // A company name equal to the default title does not count as
                        // customization.
                        if (string.Compare(companyName, title_default) != 0)
                        {
                            customized = true;
                        }
                    }
                }
            }

            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(SettingsRegistryPath))
            {
                if (key != null)
                {
                    object o = key.GetValue("HidePoweredBy");    // DEFAULT VALUE 0:Logo is displayed. 1(non zero):Logo is hidden
                    // Only the exact string "1" hides it; any other value, or none at all, leaves
                    // hidepoweredbydesktopcentral false.
                    if (o != null && string.Compare(o.ToString(), "1") == 0)// checking is hidePoweredBy==1(Logo is not displayed in UI part) 
                    {
                        hidepoweredbydesktopcentral = true;

                    }

                }
            }
            // A blank or whitespace companyName falls back to title_default, which may already
            // carry the MSP suffix.
            if (!string.IsNullOrWhiteSpace(companyName))
            {
                this.Title = companyName;
            }
            else
            {
                this.Title = title_default;
            }

            //For Rebranded logo and title
            string ReRegistryPath = null;
            string logoImagePath = "";
            if (Environment.Is64BitOperatingSystem)
            {
                ReRegistryPath = @"SOFTWARE\Wow6432Node\ZenvaTix\DesktopCentral\DCAgent\Settings";
            }
            else
            {
                ReRegistryPath = @"SOFTWARE\ZenvaTix\DesktopCentral\DCAgent\Settings";
            }
            // MSP image is built from gv_agent_path; the iconPath block below can replace it if
            // its file exists.
            if (isMSPLogoandtitle)
            {
                String imagePathRe = global_data.gv_agent_path + "images\\dc_msp_image.png";// NO I18N
                BitmapImage logo = new BitmapImage();
                logo.BeginInit();
                logo.CreateOptions = BitmapCreateOptions.IgnoreColorProfile;
                logo.UriSource = new Uri(imagePathRe);
                logo.EndInit();
                Logo_image.Source = logo;
                Logo_image.Visibility = Visibility.Visible;
                Dc_Logo_image.Visibility = Visibility.Hidden;
            }

            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(ReRegistryPath))
            {
                if (key != null)
                {
                    object o = key.GetValue("iconPath");
                    if (o != null)
                    {
                        logoImagePath = o.ToString();
                        // Any iconPath value marks the branding as customized, even if the file
                        // check below fails and the logo stays unchanged.
                        customized = true;
                    }
                }
            }
            string imagePath = global_data.gv_agent_path + logoImagePath;
            // iconPath is taken relative to gv_agent_path; the logo and window icon are swapped
            // only when the value is non-blank and the combined path exists.
            if (!string.IsNullOrWhiteSpace(logoImagePath) && File.Exists(imagePath))
            {
                BitmapImage logo = new BitmapImage();
                logo.BeginInit();
                logo.CreateOptions = BitmapCreateOptions.IgnoreColorProfile;
                logo.UriSource = new Uri(imagePath);
                logo.EndInit();
                Logo_image.Source = logo;
                this.Icon = logo;
                Logo_image.Visibility = Visibility.Visible;
                Dc_Logo_image.Visibility = Visibility.Hidden;
            }

            // Panel shows only when HidePoweredBy is not "1" and either companyName differs from
            // the default title or iconPath is set.
            if (!hidepoweredbydesktopcentral)
            {
                if (customized)
                {
                    rebranded_panel.Visibility = Visibility.Visible;
                    rebranded_image_grid.Visibility = Visibility.Visible;
                }
            }



        }

        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            // Each notification is Set together with exitthread, which is Set again after every
            // group; mainthreadnotify appears in two groups.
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

        private void Sw_catalog_button_Click(object sender, RoutedEventArgs e)
        {
            // Load the Software Catalog window only once...
            if (!Sw_catalog_loaded)
            {
                Sw_catalog_loaded = true;

                // Catalog is built as its own window only so its UI is constructed and its
                // Window_Loaded runs; its content is then moved into mainframe.
                catalog_view = new software_catalog();

                sw_catalog_content = catalog_view.Content;
                catalog_view.Window_Loaded();
                Sw_catalog_button.IsSelected = true;

                // Content has to be detached from catalog_view before mainframe can take it, since
                // a WPF element can have only one logical parent; the emptied window is then
                // closed while the content lives on in sw_catalog_content.
                catalog_view.Content = null;
                catalog_view.Close();
            }

            mainframe.Content = sw_catalog_content;
        }

  	    private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // Opens the link with the system's default handler; setting Handled keeps the window
            // from also navigating to it.
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            e.Handled = true;
        }

		 private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Closing is questioned only while installs are queued or a collection is active;
            // otherwise the window closes normally.
            if(global_data.installqueue.Count > 0 || global_data.activeCollnId != null){
                //Getting instance to set message box button 
	 	        System.Windows.Forms.MessageBoxManager.Yes = "Continue";// No I18N
		        System.Windows.Forms.MessageBoxManager.No = "Abort";// No I18N
		        // Register makes the next message box show Continue and Abort in place of Yes and
		        // No; Unregister below restores the default labels after the answer.
		        System.Windows.Forms.MessageBoxManager.Register();
                MessageBoxResult boxresult = MessageBox.Show(global_data.window_close_message, global_data.info_heading, MessageBoxButton.YesNo, MessageBoxImage.Warning);
                if (boxresult == MessageBoxResult.Yes)
                {
                    // Continue cancels the close and hides the app in the tray; a click on the
                    // tray icon later restores it through MyNotifyIcon_MouseClick.
                    e.Cancel = true;
                    this.WindowState = WindowState.Minimized;
                    this.ShowInTaskbar = false;
                    MyNotifyIcon.Visible = true;
                    MyNotifyIcon.BalloonTipTitle = "Minimized to System Tray";
                    MyNotifyIcon.BalloonTipText = "Self service portal running in background..";
                    MyNotifyIcon.ShowBalloonTip(50);
                }
                else if(boxresult == MessageBoxResult.No)
                {
                    // Abort ends the process outright instead of letting the close continue.
                    Process.GetCurrentProcess().Kill();
                }
                System.Windows.Forms.MessageBoxManager.Unregister();
            }
        }

        


    }
}
