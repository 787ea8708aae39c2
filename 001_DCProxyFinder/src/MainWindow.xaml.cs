/*
 * Lets the user pick a proxy for reaching the server and test it. On load, Global_Data is
 * initialized, the window icon may be replaced from a registry setting, the window is placed, and
 * one of three modes is preselected from the entries in Global_Data.gv_ProxyList: "system", then
 * "auto", else manual. Changing the mode refills the text boxes from the matching entry. The close
 * button validates the input and runs ProxyHelper.CheckConnectivity with the chosen ProxyDetails.
 * On an "OK" status it saves the details and exits with code 0; otherwise it shows the error and
 * allows retries until Global_Data.gv_WindowCount reaches 3, then exits with code 1.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DCProxyFinder.Model;
using Microsoft.Win32;
using System.Windows.Media.Imaging;
using System.Windows.Interop;

namespace DCProxyFinder {
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow :Window {
        #region just Constructor
        public MainWindow() {
            InitializeComponent();
        }
        #endregion

        #region Function to Re-branding Status
        /// <summary>
        /// Reads the "iconPath" value from the agent key's "Settings" subkey and, if a file exists
        /// at that path under the install folder, uses it as the window icon.
        /// </summary>
        public void CheckRebradingStatus()
        {
            string icon = string.Empty;
            // The using block disposes the subkey handle. A missing subkey gives null, which the
            // check below turns into "no icon".
            using (RegistryKey path = Global_Data.r_AgentRegistry.OpenSubKey("Settings")) {
                try
                {
                    if (path != null)
                    {
                        object pathData = path.GetValue("iconPath");
                        if (pathData != null)
                        {
                            icon = pathData.ToString();
                            // Marks the agent as rebranded as soon as the value exists, even when
                            // the icon file checked below is missing.
                            Global_Data.isRebranded = true;
                        }
                    }
                }
                catch (Exception)
                {
                    // Any failure while reading leaves icon empty, so the window keeps its default
                    // icon.
                    icon = string.Empty;
                }
            }

            if (!icon.Equals(string.Empty))
            {
                // The value is appended with no separator added, so it must already fit onto the
                // end of agent_InstalledPath.
                string filePath = Global_Data.agent_InstalledPath + icon;
                if(File.Exists(filePath))
                {
                    var imgIcon = new BitmapImage();
                    // BitmapImage properties may only be set between BeginInit and EndInit; the
                    // image loads from UriSource when EndInit runs.
                    imgIcon.BeginInit();
                    imgIcon.CreateOptions = BitmapCreateOptions.IgnoreColorProfile;
                    imgIcon.UriSource = new Uri(filePath);
                    imgIcon.EndInit();
                    Icon = imgIcon;
                }
            }
        }
        #endregion

        #region Function to Validate Textboxes
        /// <summary>
        /// Returns false whenever the proxy address or the port box is empty, in every mode. The
        /// red alert labels are shown only in Manual mode, so in System or Auto mode the failure is
        /// silent.
        /// </summary>
        private Boolean ValidateTextBoxes() {
            txt_Alert1.Visibility = Visibility.Hidden;
            txt_Alert2.Visibility = Visibility.Hidden;

            // The both-empty case is tested first so both alerts appear together; the single
            // checks below would each show only one.
            if(txt_ProxyAddress.Text.Equals(string.Empty) && txt_Port.Text.Equals(string.Empty))
            {
                if(r_Manual.IsChecked ?? false)
                {
                    txt_Alert1.Visibility = Visibility.Visible;
                    txt_Alert2.Visibility = Visibility.Visible;
                }
                return false;
            }

            if(txt_ProxyAddress.Text.Equals(string.Empty))
            {
                if (r_Manual.IsChecked ?? false)
                {
                    txt_Alert1.Visibility = Visibility.Visible;                    
                }
                return false;
            }
            
            if(txt_Port.Text.Equals(string.Empty))
            {
                if (r_Manual.IsChecked ?? false)
                {
                    txt_Alert2.Visibility = Visibility.Visible;
                }
                return false;
            }
            
            return true;
        }
        #endregion

        #region Window Loaded Event
        /// <summary>
        /// Global_Data.Initialize must run first, because r_AgentRegistry and gv_ProxyList are read
        /// right after it.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e) {
            
            Global_Data.Initialize();
            if (Global_Data.r_AgentRegistry != null)
            {
                CheckRebradingStatus();
            }

            // Get Height and Width of primary Screen and set the Width and Height of the window
            var width = SystemParameters.PrimaryScreenWidth;
            var height = SystemParameters.PrimaryScreenHeight;

            var windowWidth = this.Width;
            var windowHeight = this.Height;

            // Centers the window horizontally: a 1920-wide screen and a 600-wide window give 960 -
            // 300 = 660.
            this.Left = width/2 - windowWidth/2;
            // height - (height - 100) is always 100, so the window sits 100 units below the top of
            // the screen.
            this.Top = (height) - (height - 100);

            txt_Port.ToolTip = "Default Ports: \nHTTPS: 443\nHTTP: 80";

            // Get list of Proxies detected and based on detection auto select any one..
            if (Global_Data.gv_ProxyList.Keys.Contains("system"))
            {
                // The detected system proxy is preferred over the auto-detected one; Manual is the
                // fallback when neither key exists.
                r_System.IsChecked = true;
            }
            else if (Global_Data.gv_ProxyList.Keys.Contains("auto"))
            {
                r_AutoDetected.IsChecked = true;
            }
            else
            {
                r_Manual.IsChecked = true;
            }
            WindowStyle = WindowStyle.None;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
        }
        #endregion

        #region Close Button Click Event
        /// <summary>
        /// Builds or picks the ProxyDetails for the checked mode, tests it against the server, and
        /// either saves it and exits, or reports the error and counts a failed attempt.
        /// </summary>
        private void btn_Close_Click(object sender, RoutedEventArgs e) {
            // Get the Proxy from the Manual Preparation...
            ProxyDetails pDetails = null;
            string _Result = string.Empty;

            // Validate textboxes (incase if Manual was selected) and proceed...
            if (!ValidateTextBoxes())
            {
                // In System or Auto mode the boxes were filled by r_Radio_Checked, so empty boxes
                // here mean no usable entry and the click does nothing.
                return;
            }
           
            if (r_System.IsChecked ?? false)
            {
                if (Global_Data.gv_ProxyList.Keys.Contains("system"))
                {
                    // pDetails is the object stored in gv_ProxyList, so the credentials set below
                    // also change that shared entry.
                    Global_Data.gv_ProxyList.TryGetValue("system", out pDetails);
                }
                // With no "system" entry pDetails stays null, _Result stays empty, and the code
                // falls through to the error path with an empty message, which counts as a failed
                // attempt.
                if (pDetails != null)
                {
                    pDetails.Username = txt_UserName.Text;
                    pDetails.Password = txt_password.Password;

                    // The window is hidden and the alert is shown modally. The connectivity check
                    // starts only after the user closes the alert, and the window reappears only
                    // on failure.
                    this.Hide();

                    AlertWindow aw = new AlertWindow("If any error, the popup will reappear in few seconds.. if not, client connected successfully to the server.");
                    aw.ShowDialog();

                    _Result = ProxyHelper.CheckConnectivity(pDetails);
                }
            }
            else if (r_AutoDetected.IsChecked ?? false)
            {
                if (Global_Data.gv_ProxyList.Keys.Contains("auto"))
                {
                    Global_Data.gv_ProxyList.TryGetValue("auto", out pDetails);
                }
                if (pDetails != null)
                {
                    pDetails.Username = txt_UserName.Text;
                    pDetails.Password = txt_password.Password;
                    this.Hide();

                    AlertWindow aw = new AlertWindow("If any error, the popup will reappear in few seconds.. if not, client connected successfully to the server.");
                    aw.ShowDialog();

                    _Result = ProxyHelper.CheckConnectivity(pDetails);
                }
            }
            else if (r_Manual.IsChecked ?? false)
            {
                int _port = 0;
                // A port that is not a number shows an error and returns before any request, so it
                // does not count as an attempt. For example, "80a" fails here, while " 8080 "
                // parses to 8080 after Trim.
                if (!Int32.TryParse(txt_Port.Text.Trim(), out _port))
                {
                    txt_Error_Block.Text = "Enter a valid Port number!";
                    txt_Error_Block.Visibility = Visibility.Visible;
                    errorGrid.Visibility = Visibility.Visible;
                    return;
                }

                pDetails = new ProxyDetails
                {
                    ProxyAddress = (txt_ProxyAddress.Text.Trim()),
                    Prot = _port,
                    Username = (txt_UserName.Text.Trim()),
                    Password = (txt_password.Password)
                };

                // Dictionary.Add throws on an existing key, so a previous manual entry is removed
                // first; each submit replaces it with the latest input.
                if (Global_Data.gv_ProxyList.Keys.Contains("manual"))
                {
                    Global_Data.gv_ProxyList.Remove("manual");
                }
                Global_Data.gv_ProxyList.Add("manual", pDetails);

                if (pDetails != null)
                {
                    this.Hide();
                    AlertWindow aw = new AlertWindow("If any error, the popup will reappear in few seconds.. if not, client connected successfully to the server.");
                    aw.ShowDialog();
                    _Result = ProxyHelper.CheckConnectivity(pDetails);
                }
            }

            // A successful response returns the status name "OK"; any other text is an error message.
            if (_Result.Equals("OK"))
            {
                if (pDetails != null)
                {
                    // The details are saved only after an "OK" status, and the process then ends
                    // with exit code 0.
                    Global_Data.UpdateAgentProxyDetails(pDetails);
                }

                Environment.Exit(0);
            }
            else {
                // Each failed check adds one to gv_WindowCount. While it is below 3 the user may
                // retry; once it reaches 3, the next failure exits with code 1.
                if (Global_Data.gv_WindowCount < 3)
                {
                    string str = string.Empty;

                    // A message containing "407" (HTTP Proxy Authentication Required) is replaced
                    // in the inline text by a credentials hint; the ErrorWindow below still shows
                    // the raw message.
                    if (_Result.ToString().ToLower().Contains("407"))
                    {
                        str = "Username/Password is incorrect. Enter a valid Username/Password. Or contact your system administrator.";
                    }
                    else
                    {
                        str = _Result.ToString();
                    }
                    ErrorWindow _eW = new ErrorWindow(_Result.ToString(), 3);
                    // The main window is shown again before the modal error dialog, so the user
                    // can correct the input and retry after closing it.
                    this.Show();
                    _eW.ShowDialog();

                    txt_Error_Block.Text = str;
                    txt_Error_Block.Visibility = Visibility.Visible;
                    errorGrid.Visibility = Visibility.Visible;
                    txt_Error_Block.HorizontalAlignment = HorizontalAlignment.Center;
                    txt_Error_Block.VerticalAlignment = VerticalAlignment.Center;

                    Global_Data.gv_WindowCount++;
                }
                else {
                    Environment.Exit(1);
                }
            }
            
        }
        #endregion

        #region Radiobutton Checked Event
        /// <summary>
        /// Shared mode-change handler. It first re-enables and clears every box and hides the
        /// error. For System or Auto it copies the stored entry into the boxes and locks the
        /// address and port, leaving the credentials editable. If the entry is missing or null, it
        /// locks all boxes, shows an error dialog and switches to Manual.
        /// </summary>
        private void r_Radio_Checked(object sender, RoutedEventArgs e) {
            ErrorWindow ew = null;
            
            // Set all controls Enabled to start with...
            txt_ProxyAddress.IsEnabled = true;
            txt_Port.IsEnabled = true;
            txt_UserName.IsEnabled = true;
            txt_password.IsEnabled = true;

            // Clear Error Message if any...
            errorGrid.Visibility = Visibility.Hidden;

            // Clear all text boxes to start with
            txt_ProxyAddress.Clear();
            txt_Port.Clear();
            txt_UserName.Clear();
            txt_password.Clear();

            if (r_System.IsChecked ?? false)
            {
                if (Global_Data.gv_ProxyList.Keys.Contains("system"))
                {
                    ProxyDetails proxyD = null;

                    // Key presence is checked before TryGetValue, yet the stored value can still
                    // be null, so both cases end in the same error branch.
                    Global_Data.gv_ProxyList.TryGetValue("system", out proxyD);
                    if(proxyD != null)
                    {
                        txt_ProxyAddress.Text = proxyD.ProxyAddress;
                        txt_Port.Text = proxyD.Prot.ToString();

                        // Set the controls as Disabled...
                        txt_ProxyAddress.IsEnabled = false;
                        txt_Port.IsEnabled = false;

                        txt_UserName.Text = proxyD.Username;
                        txt_password.Password = proxyD.Password;
                    }
                    else {
                        txt_ProxyAddress.IsEnabled = false;
                        txt_Port.IsEnabled = false;
                        txt_UserName.IsEnabled = false;
                        txt_password.IsEnabled = false;

                        errorGrid.Visibility = Visibility.Visible;

                        ew = new ErrorWindow("Error - No system proxy details detected, please try with auto detect/manual mode", 3);
                        ew.ShowDialog();
                        // Switches the selection to Manual so the user can type a proxy by hand.
                        r_Manual.IsChecked = true;
                    }                    
                }
                else {
                    txt_ProxyAddress.IsEnabled = false;
                    txt_Port.IsEnabled = false;
                    txt_UserName.IsEnabled = false;
                    txt_password.IsEnabled = false;

                    errorGrid.Visibility = Visibility.Visible;
                    
                    ew = new ErrorWindow("Error - No system proxy details detected, please try with auto detect/manual mode", 3);
                    ew.ShowDialog();
                    r_Manual.IsChecked = true;
                }
            }else if (r_AutoDetected.IsChecked ?? false)
            {
                if (Global_Data.gv_ProxyList.Keys.Contains("auto"))
                {
                    ProxyDetails proxyD = null;

                    Global_Data.gv_ProxyList.TryGetValue("auto", out proxyD);
                    if (proxyD != null)
                    {
                        txt_ProxyAddress.Text = proxyD.ProxyAddress;
                        txt_Port.Text = proxyD.Prot.ToString();

                        // Set the controls as Disabled...
                        txt_ProxyAddress.IsEnabled = false;
                        txt_Port.IsEnabled = false;                       

                        txt_UserName.Text = proxyD.Username;
                        txt_password.Password = proxyD.Password;
                    }
                    else
                    {
                        txt_ProxyAddress.IsEnabled = false;
                        txt_Port.IsEnabled = false;
                        txt_UserName.IsEnabled = false;
                        txt_password.IsEnabled = false;
                        
                        errorGrid.Visibility = Visibility.Visible;

                        ew = new ErrorWindow("Error - No proxy detected automatically, please try with auto system proxy/manual mode", 3);
                        ew.ShowDialog();
                        r_Manual.IsChecked = true;
                    }
                }
                else
                {
                    txt_ProxyAddress.IsEnabled = false;
                    txt_Port.IsEnabled = false;
                    txt_UserName.IsEnabled = false;
                    txt_password.IsEnabled = false;
                    
                    errorGrid.Visibility = Visibility.Visible;
                    ew = new ErrorWindow("Error - No proxy detected automatically, please try with auto system proxy/manual mode", 3);
                    ew.ShowDialog();
                    r_Manual.IsChecked = true;
                }
            }else if (r_Manual.IsChecked ?? false)
            {
                // Clear all text boxes
                txt_ProxyAddress.Clear();
                txt_Port.Clear();
                txt_UserName.Clear();
                txt_password.Clear();               
            }

            ew = null;
        }
        #endregion
    }
}
