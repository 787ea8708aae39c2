/*
 * Shows the agent's connectivity to its management server in a WPF window: a grid with one row per
 * server address checked, a trusted-communication certificate line, and an
 * authentication-parameter banner. On load, http_check turns the shared global_data.dc_http table
 * into grid rows, and Window_loaded may start a background task that shows the banner and waits
 * while it is at warning level. A rescan (Button_Click) clears the table and runs two
 * BackgroundWorkers: the inner one reads registry values, asks the agent service for per-address
 * results and appends rows, while the outer one polls the shared Result field every 500 ms. When
 * the outer worker completes, the tree icon is updated, results are written and the view is
 * rebuilt through Window_Reload. Banner and layout changes go through the application dispatcher
 * so worker threads can call them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using System.Text;
using System.Text.RegularExpressions;
using System.Management;
using System.Windows.Threading;
using Microsoft.Win32;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using System.Data;
using System.ComponentModel;
using System.Diagnostics;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Process_util;
using System.ServiceProcess;
using System.Net.Sockets;
using System.Net;

namespace agent_troubleshooting_tool
{
	public partial class connectivity_dc : Window
	{
		/// <summary>
		/// Handoff between the two workers: http_dcbw_RunCompleted writes "Success" or "Failure",
		/// and the polling loop in http_dcWorker_DoWork reads it, copies it to its own result and
		/// sets it back to null.
		/// </summary>
		private string Result;
		/// <summary>
		/// Guard for the certificate install thread: 0 lets Button_Click_1 start it and then sets
		/// 1, so later clicks only log; Button_Click sets it back to 0 on every rescan.
		/// </summary>
		private int CertificateInstall;

		/// <summary>
		/// Native import using the stdcall convention; the third argument is passed by ref so the
		/// native side can write a pointer back into it.
		/// </summary>
		[DllImport("UEMSAgentCryptoHandler.dll", CallingConvention = CallingConvention.StdCall)]
		public static extern uint _DLL_RetrieveSecureData(IntPtr vault_DataSpaceId, IntPtr vault_DataID, ref IntPtr vault_Data);

		/// <summary>
		/// Plain value holder for a domain, its remarks text and a knowledge-base link.
		/// </summary>
		public struct dcserver_conn
		{
			public string domain { get; set; }
			public string remarks { get; set; }
			public string KbLink { get; set; }
		}

		/// <summary>
		/// Plain item/value pair holder.
		/// </summary>
		public struct dcserver_info
		{
			public string Item { get; set; }
			public string Value { get; set; }
		}

		/// <summary>
		/// Outer worker that waits for the inner one; Button_Click replaces it with a new instance
		/// before each rescan, so the += handler wiring in check_http_dc is never applied twice to
		/// the same object.
		/// </summary>
		private BackgroundWorker http_dcWorker = new BackgroundWorker();
		/// <summary>
		/// Inner worker that performs the actual check in http_dcbw_DoWork; it is also replaced on
		/// each rescan for the same reason.
		/// </summary>
		private BackgroundWorker http_dcbw = new BackgroundWorker();
		/// <summary>
		/// Used by addMessageBox to turn colour strings into SolidColorBrush values.
		/// </summary>
		BrushConverter converter = new BrushConverter();
		/// <summary>
		/// Chooses the two heading strings from global_data.pmpordc; each recognised value selects
		/// its own pair (10001 to 10008 are grouped two by two), and a value that matches none
		/// keeps whatever text the XAML gave the blocks.
		/// </summary>
		public connectivity_dc()
		{
			InitializeComponent();
			if (global_data.pmpordc == 2)
			{
				textBlock3.Text = global_data.cdc_textBlock3_pmp;
				textBlock1.Text = global_data.cdc_textBlock1_pmp;
			}
			if (global_data.pmpordc == 3)
			{
				textBlock3.Text = global_data.cdc_textBlock3_rap;
				textBlock1.Text = global_data.cdc_textBlock1_rap;
			}
			if (global_data.pmpordc == 4)
			{
				textBlock3.Text = global_data.cdc_textBlock3_vmp;
				textBlock1.Text = global_data.cdc_textBlock1_vmp;
			}
			if (global_data.pmpordc == 1)
			{
				textBlock3.Text = global_data.cdc_textBlock3_dc;
				textBlock1.Text = global_data.cdc_textBlock1_dc;
			}
			if (global_data.pmpordc == 5)
			{
				textBlock3.Text = global_data.cdc_textBlock3_ues;
				textBlock1.Text = global_data.cdc_textBlock1_ues;
			}
			if (global_data.pmpordc == 10)
			{
				textBlock3.Text = global_data.cdc_textBlock3_acp;
				textBlock1.Text = global_data.cdc_textBlock1_acp;
			}
			if (global_data.pmpordc == 15)
			{
				textBlock3.Text = global_data.cdc_textBlock3_dlp;
				textBlock1.Text = global_data.cdc_textBlock1_dlp;
			}
			else if (global_data.pmpordc == 11)
			{
				textBlock3.Text = global_data.cdc_textBlock3_dcp;
				textBlock1.Text = global_data.cdc_textBlock1_dcp;
			}
			if ((global_data.pmpordc == 10001) || (global_data.pmpordc == 10002))
			{
				textBlock3.Text = global_data.cdc_textBlock3_rpp;
				textBlock1.Text = global_data.cdc_textBlock1_rpp;
			}
			if ((global_data.pmpordc == 10003) || (global_data.pmpordc == 10004))
			{
				textBlock3.Text = global_data.cdc_textBlock3_mpp;
				textBlock1.Text = global_data.cdc_textBlock1_mpp;
			}
			if ((global_data.pmpordc == 10005) || (global_data.pmpordc == 10006))
			{
				textBlock3.Text = global_data.cdc_textBlock3_epp;
				textBlock1.Text = global_data.cdc_textBlock1_epp;
			}
			if ((global_data.pmpordc == 10007) || (global_data.pmpordc == 10008))
			{
				textBlock3.Text = global_data.cdc_textBlock3_ea;
				textBlock1.Text = global_data.cdc_textBlock1_ea;
			}
		}

		/// <summary>
		/// Decodes Base64 into bytes and reads them as UTF-8; Convert.FromBase64String throws
		/// FormatException for malformed input and ArgumentNullException for null.
		/// </summary>
		public static string Base64Decode(string base64EncodedData)
        {
            byte[] base64EncodedBytes = Convert.FromBase64String(base64EncodedData);
            return Encoding.UTF8.GetString(base64EncodedBytes);
        }

		/// <summary>
		/// Inserts a space at each word boundary of a camel-case identifier, for example
		/// "DCServerName" becomes "DC Server Name" and "Port443" becomes "Port 443".
		/// </summary>
		public string splitString(string s)
        {
            // Three zero-width alternatives: between an upper-case letter and an upper-then-lower
            // pair (the C|S in "DCServer"), before any capital that follows a non-capital (the r|N
            // in "ServerName"), and between a letter and a non-letter; IgnorePatternWhitespace
            // keeps the layout spaces and line breaks out of the pattern.
            var r = new Regex(@"
                (?<=[A-Z])(?=[A-Z][a-z]) |
                 (?<=[^A-Z])(?=[A-Z]) |
                 (?<=[A-Za-z])(?=[^A-Za-z])", RegexOptions.IgnorePatternWhitespace);
            return r.Replace(s, " ");
        }

		/// <summary>
		/// Raises global_data.dc_dnsWarning when the DCServerName or DCServerFlatName row has
		/// status "Failed", and only while trusted communication is off; it never sets the flag
		/// back to false, so a caller must clear it before a new evaluation.
		/// </summary>
		public void check_dcDNSWarning()
		{
			string domain = null, status = null;
			if (!global_data.SC_Enabled)
			{
				foreach (DataRow protocol in global_data.dc_http.Rows)
				{
					domain = protocol["domain_name"].ToString();
					status = protocol["status"].ToString();

					if (domain == "DCServerName" && status == "Failed")
					{	
						global_data.dc_dnsWarning = true;
					}
					if (domain == "DCServerFlatName" && status == "Failed")
					{
						global_data.dc_dnsWarning = true;
					}
				}
			}
		}

		/// <summary>
		/// Builds the certificate label from two registry values, shows it in SC_CertCA and stores
		/// the same text in global_data.SC_ServerCN; any exception leaves the label as "Enabled".
		/// </summary>
		public void GetSecureCommunicationDetails()
		{
			Logger.DEBUGMSG("@@@@ Inside connectivity_dc :GetSecureCommunicationDetails @@@@ ");
			string registryPath = null;
			try
			{
				// On a 64-bit OS the agent's values are read from the 32-bit registry view under
				// WOW6432Node.
				if (Environment.Is64BitOperatingSystem)
				{
					registryPath = @"SOFTWARE\WOW6432Node\ZenvaTix\DesktopCentral\DCAgent\Certificates";
				}
				else
				{
					registryPath = @"SOFTWARE\ZenvaTix\DesktopCentral\DCAgent\Certificates";
				}
				string currentCertificateType = "", ret_string;

				// The "0" default is returned when the value is missing, which parses to 0 and
				// falls to the "Enabled" branch; a non-numeric value makes int.Parse throw and
				// ends in the catch block.
				currentCertificateType = NativeRegistryInterop.ReadValueAsString(NativeRegistryInterop.HKEY_LOCAL_MACHINE, registryPath, "currentCertificateType", "0", 512u);

				if (currentCertificateType != null)
				{
					int cert_type = int.Parse(currentCertificateType);
					if (cert_type == 1)
					{
						ret_string = "Self signed";
					}
					else if (cert_type == 2)
					{
						ret_string = "Third party";
						// Only the third-party type sets CurrentServCertType to 1;
						// http_dcbw_DoWork uses that to drop the host name, flat name and one IP
						// row when trusted communication is on.
						global_data.CurrentServCertType = 1;
					}
					else if (cert_type == 3)
					{
						ret_string = "Enterprise";
					}
					else
					{
						// If the server cert type is some other valid value
						ret_string = "Enabled";
					}
				}
				else
				{
					ret_string = "Enabled";
				}

				string serverRootCertPath = NativeRegistryInterop.ReadValueAsString(NativeRegistryInterop.HKEY_LOCAL_MACHINE, registryPath, "ServerRootCertPath", "0", 512u);
				// "0" is the same default passed to the registry read, so it means no root
				// certificate path is stored.
				if (serverRootCertPath != null && !serverRootCertPath.Equals("0"))
				{
					// Loading the certificate file throws if the path does not point to a readable
					// certificate, which lands in the catch block and shows "Enabled".
					X509Certificate2 rootCertForServerCert = new X509Certificate2(serverRootCertPath);
					string CAName = rootCertForServerCert.GetNameInfo(X509NameType.SimpleName, false);
					// String.Length>10 tp avoid displaying Half CA Name
					if (CAName != null && CAName.Length > 10)
					{
						ret_string += ", ";
						ret_string += CAName;
					}
				}

				SC_CertCA.Text = ret_string;
				global_data.SC_ServerCN = ret_string;
				Logger.DEBUGMSG("GetSecureCommunicationDetails : CurrentCertificateType - " + currentCertificateType + " ; ServerRootCertPath - " + serverRootCertPath);
			}
			catch (Exception e)
			{
				SC_CertCA.Text = "Enabled";
				Logger.USERMSG("connectivity_dc:GetSecureCommunicationDetails -> exception occured : {0} ", e.Message);
			}
		}

		/// <summary>
		/// Prepares the page: localises it, shows the optional certificate and closed-network
		/// lines, fills the grid through http_check, and only then decides whether to start the
		/// auth-parameter banner task.
		/// </summary>
		public void Window_loaded()
		{

            // The window language is set from the OS locale before LoadRquiredTexts, and the
            // localized strings loaded there are what the following lines assign to controls.
            global_data.applicationLang = XmlLanguage.GetLanguage(global_data.GetOSLocaleEx());
            this.Language = global_data.applicationLang;
            global_data.LoadRquiredTexts();

			textBlock4.Text = global_data.cdc_textBlock4;
			// The certificate line is shown only with trusted communication on and outside the
			// cloud setup.
			if (global_data.SC_Enabled && global_data.isCloud != 1)
			{
				SC_param.Visibility = Visibility.Visible;
				SC_CertCA.Visibility = Visibility.Visible;
				SC_param.Text = "Trusted Communication:";
				GetSecureCommunicationDetails();
			}
			// isDSRouteEnabled is a string and must equal "true" exactly, case included.
			if (global_data.isDSRouteEnabled.Equals("true"))
			{
				ClosedNetwork.Visibility = Visibility.Visible;
				ClosedNetwork.Text = "Agent present in a closed network";
			}

			rescan.Content = global_data.btn_rescan;
			rescan.ToolTip = global_data.btn_rescan_tooltip;
			// http_check removes duplicate rows before filling the grid, so isDataAvailable is
			// computed on the de-duplicated table.
			http_check();
			bool isDataAvailable = global_data.dc_http.Rows.Count > 0;

			Logger.DEBUGMSG("DC : AuthParamBannerErrorLevel :  " +  global_data.DCAuthParamBannerErrorLevel + " isDataAvailable : " + isDataAvailable);
			try
			{
				// Levels 0 and 4 mean no banner; the check runs on a pool thread because
				// CheckAndDisplayAuthBanner can block in 15-second sleeps.
				if (isDataAvailable && global_data.DCAuthParamBannerErrorLevel != 0 && global_data.DCAuthParamBannerErrorLevel != 4)
				{
					Task.Factory.StartNew(() =>
					{
						return CheckAndDisplayAuthBanner();
					}).ContinueWith(task =>
					{
						// The continuation runs on the UI context; a true result means auth
						// parameters were found, and InitiateRecoveryScan makes the switch to the
						// scanning page happen only while it is still 0.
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
				DCUpdateBannerVisiblity(0);
			}
		}

        /// <summary>
        /// Replaces the scanning view with a freshly built one, shows its content in the main
        /// window's frame1 and records "scanning_imageview" as the current page name.
        /// </summary>
        private void DCSwitchHomePage( object sender, RoutedEventArgs e)
        {
            Logger.DEBUGMSG("DCSwitchHomePage : Inside switchHomePage");
            System.Windows.Controls.Frame switchpage_frame1 = null;

            // If several MainWindow instances exist, the frame of the last one enumerated is used.
            foreach (Window win in Application.Current.Windows)
            {
                if (win.GetType() == typeof(MainWindow))
                {
                    switchpage_frame1 = ((MainWindow)win).frame1;
                }
            }
            global_data.scanning_image_obj.Content = null;
            global_data.scanning_image_obj.Close();
            scanning_imageview scanning_img = new scanning_imageview();
            global_data.scanning_image_obj = scanning_img;
            global_data.scanning_image_content = scanning_img.Content;

            switchpage_frame1.Content = global_data.scanning_image_content;
            global_data.main_frame_content = "scanning_imageview";

            Logger.DEBUGMSG("DCSwitchHomePage : End of switchHomePage");
        }

        /// <summary>
        /// Shows the banner, asks the service whether auth parameters are present, and then blocks
        /// while the level stays at 1 (warning); returns true when the parameters were found, which
        /// the caller treats as a request to start the recovery scan.
        /// </summary>
        public bool CheckAndDisplayAuthBanner()
		{
			bool isRescanInitiated = false;
			Logger.DEBUGMSG("CheckAndDisplayAuthBanner : Inside of CheckAndDisplayAuthBanner");
			// The shared flag lets only the first caller run the service check; later callers just
			// refresh the banner and wait in the loop below.
			if (!global_data.DCDisplayAuthParamBannerLock)
			{
				global_data.DCDisplayAuthParamBannerLock = true;
				Logger.USERMSG("DisplayAuthParamWarning - Going to display the warning banner & Checking if Auth params are recived");
				DCUpdateBannerText();
				isRescanInitiated = CheckForAuthParamsPresent();
				if (isRescanInitiated)
				{
					Logger.USERMSG("DisplayAuthParamWarning - AuthParams Found going to reinitiate TS-Scan");
					// Level 4 hides the banner, which also ends the wait loop below at once.
					global_data.DCAuthParamBannerErrorLevel = 4;
				}
				else
				{
					Logger.USERMSG("DisplayAuthParamWarning - Going to display the error banner. AuthParams not available");
					// When the parameters are missing, every view still at warning level 1 is
					// raised to error level 2, so the loop below does not wait.
					UpdateErrorBannersInViews();
				}
			}
			DCUpdateBannerText();
			// Polls every 15 seconds until something else changes the level, for example
			// UpdateErrorBannersInViews raising it to 2 or a successful rescan setting it to 4.
			while (global_data.DCAuthParamBannerErrorLevel == 1)
			{
				System.Threading.Thread.Sleep(15000);
			}
			DCUpdateBannerText();
			Logger.DEBUGMSG("CheckAndDisplayAuthBanner : End of CheckAndDisplayAuthBanner");
			return isRescanInitiated;
		}

		/// <summary>
		/// Asks the agent service for the auth-parameter state and returns true only when the
		/// response reports all parameters present; it also stores whether the CSR and auth token
		/// are present.
		/// </summary>
		public bool CheckForAuthParamsPresent()
		{
			string errorStr, responseString;
			bool result = false;

			if (global_data.isServiceRunning())
			{
				// Control code 220 is sent to the service before the "-authparams" response is
				// read back through getResponseFromATTUtil.
				global_data.SendControlCodeToService(220);
				responseString = global_data.getResponseFromATTUtil("-authparams");
				Logger.USERMSG("CheckForAuthParamsPresent : Response from TSToolUtil - " + responseString);
				if (responseString != null)
				{
					Dictionary<string, object> result_dict = global_data.Parse(responseString) as Dictionary<string, object>;
					if (result_dict != null)
					{
						Logger.USERMSG("CheckForAuthParamsPresent : Parsed JSON response from TSToolUtil");
						Dictionary<string, object> Error = result_dict.ContainsKey("Error") ? result_dict["Error"] as Dictionary<string, object> : null;

						if (Error != null)
						{
							// An Error object in the response leaves the result false and the
							// presence flags unchanged.
							errorStr = Error.ContainsKey("ErrorString") ? Error["ErrorString"] as string : "Unknown error from TSToolUtil";
							Logger.USERMSG("CheckForAuthParamsPresent : Error received from TSToolUtil - " + errorStr);
						}
						else
						{
							Dictionary<string, object> AuthParamsInfo = result_dict.ContainsKey("AuthParamsInfo") ? result_dict["AuthParamsInfo"] as Dictionary<string, object> : null;
							// Numeric fields count as true when non-zero; a missing AuthParamsInfo
							// object or missing key counts as false.
							result = AuthParamsInfo != null && AuthParamsInfo.ContainsKey("areAllAuthParamsPresent") ? Convert.ToInt32(AuthParamsInfo["areAllAuthParamsPresent"]) != 0 : false;
							global_data.IsCSRPresent = AuthParamsInfo != null && AuthParamsInfo.ContainsKey("isCSRPresent") ? Convert.ToInt32(AuthParamsInfo["isCSRPresent"]) != 0 : false;
							global_data.IsAuthTokenPresent = AuthParamsInfo != null && AuthParamsInfo.ContainsKey("isAuthTokenPresent") ? Convert.ToInt32(AuthParamsInfo["isAuthTokenPresent"]) != 0 : false;
							Logger.USERMSG("CheckForAuthParamsPresent : CSR Present - " + global_data.IsCSRPresent + " AuthToken Present - " + global_data.IsAuthTokenPresent + " Are All Auth Params Present - " + result);
						}
					}
				}
			}
			else
			{
				Logger.USERMSG("CheckForAuthParamsPresent : Service is not running. Cannot check for authentication parameters.");
			}
			Logger.USERMSG("CheckForAuthParamsPresent : Returning value - " + result);
			return result;
		}

		/// <summary>
		/// Sets the banner text and colours for the current level and then shows or hides it;
		/// levels 0 and 4 hide it.
		/// </summary>
		public void DCUpdateBannerText()
		{
			Logger.DEBUGMSG("DCUpdateBannerText :  DCAuthParamBannerErrorLevel - " + global_data.DCAuthParamBannerErrorLevel);
			if (global_data.DCAuthParamBannerErrorLevel != 0 && global_data.DCAuthParamBannerErrorLevel != 4)
			{
				// Invoke is synchronous, so the banner is updated before the visibility change
				// below, and it lets this method run from the banner task's thread.
				Application.Current.Dispatcher.Invoke(DispatcherPriority.Render, (Action)delegate
				{
					LinearGradientBrush blueGradientBrush = new LinearGradientBrush();
					Color color1 = new Color(), color2 = new Color();
					Brush textColour = Brushes.Black;
					switch (global_data.DCAuthParamBannerErrorLevel)
					{
						// Level 1 is the warning banner with fixed light colours and dark brown
						// text; level 2 is the error banner with the shared error colours and dark
						// red text.
						case 1:
							AgentInitAlert.Text = "Warning: Central " + global_data.authParamsWarningMessage;
							color1 = (Color)ColorConverter.ConvertFromString("#FFFCEFE2");
							color2 = (Color)ColorConverter.ConvertFromString("#FFFAE0D0");
							textColour = new SolidColorBrush(System.Windows.Media.Color.FromRgb(80, 55, 0));
							break;
						case 2:
							AgentInitAlert.Text = "Alert: " + global_data.authParamsErrorMessage;
							color1 = (Color)ColorConverter.ConvertFromString(global_data.error_topColour);
							color2 = (Color)ColorConverter.ConvertFromString(global_data.error_bottomColour);
							textColour = Brushes.DarkRed;
							break;
					}
					// Start and end points at x 0.5 make the gradient run from top to bottom.
					blueGradientBrush.StartPoint = new System.Windows.Point(0.5, 0);
					blueGradientBrush.EndPoint = new System.Windows.Point(0.5, 1);
					blueGradientBrush.GradientStops.Add(new GradientStop(color1, 0));
					blueGradientBrush.GradientStops.Add(new GradientStop(color2, 1));
					AgentInitAlertBorder.Background = blueGradientBrush;
					AgentInitAlert.Foreground = textColour;
				});
				DCUpdateBannerVisiblity(1);
			}
			else
			{
				DCUpdateBannerVisiblity(0);
			}
			Logger.DEBUGMSG("DCUpdateBannerText :  End of DCUpdateBannerText");
		}

		/// <summary>
		/// Value 0 hides the banner and shows the grid, value 1 shows the banner; any other value
		/// only logs. Both cases then move the controls below to fit.
		/// </summary>
		public void DCUpdateBannerVisiblity(uint visiblity)
		{
			Logger.DEBUGMSG("DCUpdateBannerVisiblity : Visiblity - " + visiblity);
			switch (visiblity)
			{
				case 0:
					Application.Current.Dispatcher.Invoke(DispatcherPriority.Render, (Action)delegate ()
					{
						AgentInitAlert.Visibility = Visibility.Hidden;
						AgentInitAlertBorder.Visibility = Visibility.Hidden;
						dataGrid1.Visibility = Visibility.Visible;
					});
					DCUpdateBannerAlignment(false);
					break;
				case 1:
					Application.Current.Dispatcher.Invoke(DispatcherPriority.Render, (Action)delegate ()
					{
						AgentInitAlert.Visibility = Visibility.Visible;
						AgentInitAlertBorder.Visibility = Visibility.Visible;
						// The grid is hidden at levels 1 and 4; at level 2 the error banner and
						// the grid are shown together.
						if ((global_data.DCAuthParamBannerErrorLevel == 1) || (global_data.DCAuthParamBannerErrorLevel == 4))
						{
							dataGrid1.Visibility = Visibility.Hidden;
						}
						else
						{
							dataGrid1.Visibility = Visibility.Visible;
						}
					});
					DCUpdateBannerAlignment(true);
					break;
			}
			Logger.DEBUGMSG("DCUpdateBannerVisiblity :  End of DCUpdateBannerVisiblity");
		}

		/// <summary>
		/// Pushes the label, certificate and grid controls down by the banner's rendered height
		/// plus a 7-pixel gap, or back to their base positions when the banner is hidden.
		/// </summary>
		public void DCUpdateBannerAlignment(bool showBanner)
		{
			Logger.DEBUGMSG("DCUpdateBannerAlignment :  ShowBanner - " + showBanner);
			double bannerHeight = 0.0;
			if (showBanner)
			{
				// RenderSize has to be read on the UI thread; Invoke waits, so bannerHeight is set
				// before the margins are computed.
				Application.Current.Dispatcher.Invoke(DispatcherPriority.Render, (Action)delegate ()
				{
					bannerHeight = AgentInitAlertBorder.RenderSize.Height + 7;
				});
				Logger.DEBUGMSG("DCUpdateBannerAlignment :  BannerHeight - " + bannerHeight);
			}
			Application.Current.Dispatcher.Invoke(DispatcherPriority.Render, (Action)delegate ()
			{
				// Base tops are 80, 105 and 160; with a 33-pixel banner the offset is 40, giving
				// 120, 145 and 200.
				textBlock4.Margin = new Thickness(12, 80 + bannerHeight, 0, 0);
				SC_param.Margin = new Thickness(12, 105 + bannerHeight, 0, 0);
				SC_CertCA.Margin = new Thickness(158, 105 + bannerHeight, 0, 0);
				dataGrid1.Margin = new Thickness(12, 160 + bannerHeight, 0, 0);
			});
			Logger.DEBUGMSG("DCUpdateBannerAlignment :  Updated Alignment");
		}

		/// <summary>
		/// Escalates each of the four views' banners from warning (1) to error (2); any view at
		/// another level is left as is.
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
		/// Returns the cell at a row and column index, or null when the row has no container; the
		/// row is realised through GetRow and the cell is found through the row's
		/// DataGridCellsPresenter.
		/// </summary>
		public DataGridCell GetCell(int row, int column)
		{
			DataGridRow rowContainer = GetRow(row);

			if (rowContainer != null)
			{
				DataGridCellsPresenter presenter = GetVisualChild<DataGridCellsPresenter>(rowContainer);

				// try to get the cell but it my possibly not be available. 
				DataGridCell cell = (DataGridCell)presenter.ItemContainerGenerator.ContainerFromIndex(column);
				// A virtualised column has no container yet; scrolling it into view creates one,
				// and the lookup is repeated once.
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
		/// Returns the row container at an index; a virtualised row has none until layout is
		/// updated and the row is scrolled into view, after which the lookup is repeated once.
		/// </summary>
		public DataGridRow GetRow(int index)
		{
			DataGridRow row = (DataGridRow)dataGrid1.ItemContainerGenerator.ContainerFromIndex(index);
			if (row == null)
			{
				//row may be virtualized; bring into view and try again
				dataGrid1.UpdateLayout();
				// Items[index] throws ArgumentOutOfRangeException when the index is past the last
				// item.
				dataGrid1.ScrollIntoView(dataGrid1.Items[index]);
				row = (DataGridRow)dataGrid1.ItemContainerGenerator.ContainerFromIndex(index);


			}
			return row;
		}


		/// <summary>
		/// Depth-first search of the visual tree that returns the first descendant of type T, or
		/// null when none exists.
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
					child = GetVisualChild<T>(v);
				}
				if (child != null)
				{
					break;
				}
			}
			return child;
		}
	

		//TO GET THE CONNECTIVITY HTTP OF THE AGENT TO THE SERVER...
		public void http_check()
		{
			
			// Fills dataGrid1 from global_data.dc_http: one item per row with the connection URI,
			// status, remarks and KB text, or the "scan incomplete" text when the table is empty.
			textBlock4.Visibility = Visibility.Visible;

			dataGrid1.IsReadOnly = true;
			dataGrid1.CanUserSortColumns = true;

			//To Delete a Duplication row if exist.
			global_data.dc_http = global_data.RemoveDuplicateRows(global_data.dc_http, "domain_name");
			// The summary is refreshed only once per rescan, because IsUpdateSummary is cleared
			// here and set again by Button_Click; it is skipped when results come from a JSON
			// file.
			if (!global_data.IsLoadFromJson && global_data.IsUpdateSummary)
			{
				global_data.updateSummary();
				global_data.IsUpdateSummary = false;
			}

			if (global_data.dc_http.Rows.Count > 0)
			{
				dataGrid1.Visibility = Visibility.Visible;
				textBlock2.Visibility = Visibility.Hidden;
				viewbox1.Visibility = Visibility.Hidden;
				rescan.Visibility = Visibility.Visible;
				foreach (DataRow i in global_data.dc_http.Rows)
				{
					// Fallback URI kept for the row when the scheme, host and port below do not
					// form a valid Uri.
					Uri connectionLink = new Uri(@"https://10.1.1.1:8383//");
					try
					{
						connectionLink = new Uri(i[3].ToString() + "://" + i[1].ToString() + ":" + i[2].ToString());
					}
					catch (System.Exception ex)
					{
						Logger.USERMSG(ex.Message);
					}
					string kb = string.Empty;
					string showKBLink = "0";
					string showDtName = string.Empty;
					string ToolTipText = string.Empty;
					{
						// A non-empty column 6 (the KB link) shows the generic KB article text.
						if (!string.IsNullOrEmpty(i[6].ToString()))
						{
							kb = global_data.kbarticle;
						}
						string[] trustedCN = global_data.GetTrustedCNList();
						// When the remarks contain any trusted CN, the KB cell becomes "[" +
						// LearnMore + "]" and the show-link flag becomes "1"; several matches give
						// the same result.
						foreach (string cn in trustedCN)
						{
							if (i["remarks"].ToString().Contains(cn))
							{
								showKBLink = "1";
								kb = "[";
								kb += global_data.LearnMore;
								kb += "]";
							}
						}
						// Every row carries the same certificate-install tooltip and button text.
						ToolTipText = global_data.certInstallationButtonToolTip;
						showDtName = global_data.certInstallationButton;
						// Item fields in order: URI, status, remarks, KB link, KB text, show-link
						// flag, tooltip, button text.
						dataGrid1.Items.Add(new t<Uri, object, object, string, string, string, string, string>(connectionLink, i[4], i[5], i[6].ToString(), kb, showKBLink, ToolTipText, showDtName));
					}
				}
			}
			else
			{
				textBlock2.Visibility = Visibility.Visible;
				textBlock2.Text = global_data.scanincomplete;
			}
		}

		/// <summary>
		/// Appends a "read KB" hyperlink to the text of the first row's column 5 cell when a server
		/// KB value is set; the target URL depends on pmpordc.
		/// </summary>
		public void add_ReadKB()
		{
			if ((global_data.dcServer_readKB != null) || (global_data.pmp_Server_readKB != null))
			{
				DataGridCell cell = GetCell(0, 5);
				TextBlock cellContent = cell.Content as TextBlock;
				System.Windows.MessageBox.Show(cellContent.Text);

				TextBlock txtContent = new TextBlock();
				Run rn = new Run(global_data.readkb);
				Hyperlink hyperLink = new Hyperlink(rn);
				// True for pmpordc 1 or 3; the extra != 2 test does not change that.
				if (((global_data.pmpordc == 1) || (global_data.pmpordc == 3)) && (global_data.pmpordc != 2))
				{
					hyperLink.NavigateUri = new Uri(@"http://www.vendor.example/products/desktop-central/knowledge-base.html");
				}
				else if (((global_data.pmpordc == 2) && (global_data.pmpordc != 3)))
				{
					hyperLink.NavigateUri = new Uri(@"https://www.vendor.example/patch-management/knowledge-base/");
				}
				else if (global_data.pmpordc == 10)
				{
					hyperLink.NavigateUri = new Uri(@"https://www.vendor.example/application-control/knowledge-base/");
				}
				else if (global_data.pmpordc == 15)
				{
					hyperLink.NavigateUri = new Uri(@"https://www.vendor.example/endpoint-dlp/knowledge-base/");
				}
				else if (global_data.pmpordc == 11)
				{
					hyperLink.NavigateUri = new Uri(@"https://www.vendor.example/device-control/knowledge-base/");
				}
				else
				{
					hyperLink.NavigateUri = new Uri(@"https://www.vendor.example/vulnerability-management/knowledge-base/");
				}

				// The link is opened by Hyperlink_RequestNavigate instead of navigating inside the
				// window.
				hyperLink.RequestNavigate += new
				   RequestNavigateEventHandler(Hyperlink_RequestNavigate);
				txtContent.ToolTip = global_data.readkb_tooltip;
				txtContent.Inlines.Add(cellContent.Text);
				txtContent.Inlines.Add("  ");
				txtContent.Inlines.Add(hyperLink);

				cell.Content = txtContent;
			}
		}

		/// <summary>
		/// Starts a rescan: hides the banner and message box, clears the grid and the shared
		/// dc_http table, resets Result and CertificateInstall, and runs check_http_dc.
		/// </summary>
		private void Button_Click(object sender, RoutedEventArgs e)
		{
			global_data.IsUpdateSummary = true;
			message_box.Visibility = Visibility.Hidden;
			DCUpdateBannerVisiblity(0);
			rescan.Visibility = Visibility.Hidden;
			// New worker instances so the handlers attached in check_http_dc are not stacked on
			// top of the previous run's.
			http_dcWorker = new BackgroundWorker();
			http_dcbw = new BackgroundWorker();
			Result = null;

			dataGrid1.ItemsSource = null;
			dataGrid1.Items.Clear();
			dataGrid1.Visibility = Visibility.Hidden;

			CertificateInstall = 0;
			Logger.USERMSG("Rescanning to check Destop Central Server HTTP Connectivity...");
			textBlock2.Visibility = Visibility.Visible;
			viewbox1.Visibility = Visibility.Visible;
			// dc_http is cleared so the rows appended by the new scan do not mix with the old
			// ones.
			global_data.dc_http.Clear();
			textBlock4.Visibility = Visibility.Hidden;
			SC_param.Visibility = Visibility.Hidden;
			SC_CertCA.Visibility = Visibility.Hidden;
			ClosedNetwork.Visibility = Visibility.Hidden;
			check_http_dc();
		}

		/// <summary>
		/// Wires the outer worker's handlers and starts it; when it is already busy only a log line
		/// is written.
		/// </summary>
		public void check_http_dc()
		{

			try
			{
				http_dcWorker.WorkerSupportsCancellation = true;
				http_dcWorker.DoWork += new DoWorkEventHandler(http_dcWorker_DoWork);
				http_dcWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(http_dcWorker_RunCompleted);
				if (!http_dcWorker.IsBusy)
				{
					http_dcWorker.RunWorkerAsync();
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
		//To call the function which checks the http port connectivity
		private void http_dcWorker_DoWork(object Sender, DoWorkEventArgs e)
		{
			// Outer worker: starts the inner worker, then polls Result every 500 ms until it reads
			// "Success" or "Failure" or cancellation is requested.
			try
			{
				http_dcbw.WorkerSupportsCancellation = true;
				http_dcbw.DoWork += new DoWorkEventHandler(http_dcbw_DoWork);
				http_dcbw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(http_dcbw_RunCompleted);
				http_dcbw.RunWorkerAsync();

				while (true)
				{
					// Cancelling the outer worker also cancels the inner one and marks this run
					// cancelled.
					if (!http_dcWorker.CancellationPending)
					{
						if (Result == "Success")
						{
							// A successful connection removes any auth-parameter banner by setting
							// its level to 4.
							if (global_data.DCAuthParamBannerErrorLevel != 0)
							{
								global_data.DCAuthParamBannerErrorLevel = 4;
							}
							Logger.USERMSG("Removing-banner since connection between DC-Tool is established.");
							e.Result = "Success";
							// Result is cleared after being consumed so the next rescan starts
							// from null.
							Result = null;
							break;
						}
						else if (Result == "Failure")
						{
							e.Result = "Failure";
							Result = null;
							break;
						}
					}
					else
					{
						e.Cancel = true;
						http_dcbw.CancelAsync();
						break;
					}
					System.Threading.Thread.Sleep(500);
				}
			}
			catch (Exception)
			{

			}
		}
		//To perform actions after the DC port connectivity check.....
		private void http_dcWorker_RunCompleted(object Sender, RunWorkerCompletedEventArgs e)
		{
			// After cancellation the inner worker is cancelled again; otherwise the tree icon
			// becomes 1 on "Success" or -1 on "Failure", the read-KB flag is set for failure only,
			// results are written and the view is rebuilt.
			if (e.Cancelled)
			{
				http_dcbw.CancelAsync();
			}
			else
			{
				if (e.Result.ToString() == "Success")
				{
					global_data.dc_dnsWarning = false;
					if (global_data.dc_dnsWarning == true)
					{
						global_data.treeview_icons["dc"] = 3;
						global_data.warnings["dc"] = "Check DNS Mapping";
					}
					if (global_data.dc_dnsWarning == false)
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
		/// Rebuilds the connectivity page: a new details window is created for "connectivity_dc",
		/// its content is moved into the main window's frame1 and the home button is made visible
		/// again.
		/// </summary>
		public void Window_Reload()
		{

			foreach (Window win in Application.Current.Windows)
			{
				if (win.GetType() == typeof(MainWindow))
				{
					string curr_window = "connectivity_dc";
					details curr_obj = new details(curr_window);
					// The content is detached from its host window before the window closes,
					// because a WPF element can have only one logical parent and frame1 must take
					// it.
					object temp_content1 = curr_obj.Content;
					curr_obj.Content = null;
					curr_obj.Close();
					global_data.main_frame_content = "view_details";
					((MainWindow)win).frame1.Content = temp_content1;
					((MainWindow)win).home.Opacity = 1.0;
					((MainWindow)win).home.Visibility = Visibility.Visible;
				}
			}
		}

		//To perform the http port connectivity check...
		private void http_dcbw_DoWork(object Sender, DoWorkEventArgs e)
		{
			// Inner worker: reads server names, ports and protocol from the registry, asks the
			// agent service for per-address results (or loads them from JSON), appends one row per
			// non-empty address through Http_dcbw_successorfailureStatusUpdate, and sets e.Result
			// from sum_error_code.
			string domain_name = null, port_no = null, protocol = null, status = null, lastAccessError_String = null;

			Logger.DEBUGMSG("@@@@ Inside connectivity_dc:http_dcbw_DoWork @@@@ ");

			try
			{

				// The final result is "Failure" exactly when this ends at 0; the cloud and
				// non-cloud branches fill it in opposite ways, as noted below.
				int sum_error_code = 0;
				// In the cloud branch, false (distribution server not enabled) allows the patch
				// database rows.
				bool showW = true;
				string PROXY_ENABLED = null;
				Registry_Oper reg_proxy_obj = new Registry_Oper();
				string DS_BASENODE = @"ZenvaTix\DesktopCentral\DCAgent";
				string PROTOCOL_key = null;



				Registry_Oper dcRegObj = new Registry_Oper();
				string baseNode = @"ZenvaTix\DesktopCentral\DCAgent\ServerInfo";
				Hashtable DCAgentkeys = dcRegObj.Enumerate_Key(baseNode);
				Hashtable proxy_keys = dcRegObj.Enumerate_Key(baseNode, "Proxy");
				// Only the ProxyEnabled value of the Proxy subkey is read here.
				foreach (DictionaryEntry values in proxy_keys)
				{
					if (values.Key.ToString() == "ProxyEnabled")
					{
						PROXY_ENABLED = values.Value.ToString().ToLower();
					}
				}

				// The value is lower-cased first, so "Yes" and "YES" also count.
				if (PROXY_ENABLED == "yes")
				{
					global_data.proxy_isenabled = "yes";
					global_data.treeview_icons["proxy"] = 1;

					foreach (DictionaryEntry values in DCAgentkeys)
					{
						if (values.Key.ToString() == "ProxyServerName")
							values.Value.ToString();
						if (values.Key.ToString() == "ProxyUserName")
							values.Value.ToString();
						if (values.Key.ToString() == "ProxyByPass")
							values.Value.ToString();
					}
				}
				proxy_keys.Clear();


				http_oper sample_ref = new http_oper();

				foreach (DictionaryEntry values in DCAgentkeys)
				{
					// https selects the secure-port value and http the plain port value; any other
					// protocol leaves PROTOCOL_key null, and port_no is then not taken from the
					// registry.
					if (values.Key.ToString() == "DCServerProtocol")
					{
						protocol = values.Value.ToString();
						if (protocol == "https")
						{
							PROTOCOL_key = "DCServerSecurePort";
						}
						else if (protocol == "http")
						{
							PROTOCOL_key = "DCServerPort";
						}
					}
				}

				// Cloud setup: checks the server, CDN, download server and, in some cases, two
				// patch database hosts.
				if (global_data.isCloud == 1)
				{
					// The body ends with break, so it runs at most once, and not at all if
					// cancellation was already requested.
					while (!(http_dcbw.CancellationPending))
					{
						string configFileHostName = "";
						string cdnServer = "";
						int cdnError = 0;
						string cdnError_String = "";
						string downloadserver = "";
						string downloadserverError_String = "";
						int downloadserverError = 0;
						string cdnPort = string.Empty;
						string lastAccessError = string.Empty;
						string configFilePath = string.Empty;
						int lastAccessErrorCode = 0;
						// Default patch database hosts and port, kept unless the service response
						// supplies names.
						string patchdb1 = "patchdb.vendor.example";
						string patchdb1Error = "";
						int patchdb1ErrorCode = 0;
						string patchdb2 = "patchdatabase.vendor.example";
						string patchdb2Error = "";
						int patchdb2ErrorCode = 0;
						string patchDbPort = "443";


						string dcServerName = "";
						port_no = "443";

						// Starts at 1 in the cloud branch; any component that reports ErrorCode 0,
						// and any Error object or missing response, sets it to 0 and so makes the
						// result "Failure".
						sum_error_code = 1;
						DS_BASENODE = @"ZenvaTix\DesktopCentral\DCAgent";
						Hashtable http_details = dcRegObj.Enumerate_Key(DS_BASENODE);
						Hashtable server_info_details = dcRegObj.Enumerate_Key(DS_BASENODE + @"\ServerInfo");
						global_data.DownloadServerParams downloadServerParamsObj = new global_data.DownloadServerParams();
						downloadserver = downloadServerParamsObj.domain;

						foreach (DictionaryEntry http_detail in http_details)
						{
							if (String.Compare(http_detail.Key.ToString(), "CDNBaseUrl", true) == 0)
							{
								try
								{
									Uri cdnBaseUrlUriObj = new Uri(http_detail.Value.ToString());
									cdnServer = cdnBaseUrlUriObj.Host;
									configFileHostName = cdnServer;
									// Uri reports -1 when the scheme has no known default port and
									// none is given, and 443 is used then.
									if (cdnBaseUrlUriObj.Port == -1)
									{
										cdnPort = "443";
									}
									else
									{
										cdnPort = Convert.ToString(cdnBaseUrlUriObj.Port);
									}
									configFilePath = cdnBaseUrlUriObj.PathAndQuery;
									configFilePath += "/agent/config.txt";
								}
								catch (Exception)
								{
									cdnServer = string.Empty;
									cdnPort = "443";
									configFilePath = string.Empty;
								}

							}
							if (String.Compare(http_detail.Key.ToString(), "EnableDistributionServer", true) == 0)
							{
								try
								{
									// The comparison ignores case; any other value sets showW
									// false, and a read failure keeps it true.
									if (String.Compare(http_detail.Value.ToString(), "yes", true) == 0)
									{
										showW = true;
									}
									else
									{
										showW = false;
									}
								}
								catch (Exception)
								{
									showW = true;
								}
							}
						}
						foreach (DictionaryEntry server_info_detail in server_info_details)
						{
							if (String.Compare(server_info_detail.Key.ToString(), "DCServerName", true) == 0)
							{
								try
								{
									dcServerName = server_info_detail.Value.ToString();
								}
								catch (Exception)
								{
									dcServerName = string.Empty;
								}
							}
							if (String.Compare(server_info_detail.Key.ToString(), "DCServerPort", true) == 0)
							{
								try
								{
									port_no = server_info_detail.Value.ToString();
								}
								catch (Exception)
								{
									port_no = "443";
								}
							}
						}

						Logger.USERMSG("isloadfromjson: {0}", global_data.IsLoadFromJson);
						if (!global_data.IsLoadFromJson)
						{
							if (global_data.isServiceRunning())
							{
								// Control code 215 is sent to the service before the "-cloud"
								// response is read.
								global_data.SendControlCodeToService(215);
								string ret_string = global_data.getResponseFromATTUtil("-cloud");
								if (ret_string != null)
								{
									Dictionary<string, object> result_dict = global_data.Parse(ret_string) as Dictionary<string, object>;
									if (result_dict != null)
									{
										// An Error object gives every component the same error
										// text and forces failure.
										Dictionary<string, object> Error = result_dict.ContainsKey("Error") ? result_dict["Error"] as Dictionary<string, object> : null;
										if (Error != null)
										{
											lastAccessError_String = Error.ContainsKey("ErrorString") ? Error["ErrorString"] as string : "Unknown error from TSToolUtil";
											e.Result = "Failure";
											global_data.errors["dc"] = lastAccessError_String;
											sum_error_code = 0;
											lastAccessError = lastAccessError_String;
											cdnError_String = lastAccessError_String;
											downloadserverError_String = lastAccessError_String;
											patchdb1Error = lastAccessError_String;
											patchdb2Error = lastAccessError_String;
										}
										else
										{
											Dictionary<string, object> DCServerName = result_dict.ContainsKey("Server Name") ? result_dict["Server Name"] as Dictionary<string, object> : null;
											Dictionary<string, object> CDNServerName = result_dict.ContainsKey("CDN Server Name") ? result_dict["CDN Server Name"] as Dictionary<string, object> : null;
											Dictionary<string, object> DownloadServerName = result_dict.ContainsKey("Download Server Name") ? result_dict["Download Server Name"] as Dictionary<string, object> : null;
											Dictionary<string, object> PatchDB1ServerName = result_dict.ContainsKey("Patch DB1 Server Name") ? result_dict["Patch DB1 Server Name"] as Dictionary<string, object> : null;
											Dictionary<string, object> PatchDB2ServerName = result_dict.ContainsKey("Patch DB2 Server Name") ? result_dict["Patch DB2 Server Name"] as Dictionary<string, object> : null;

											if (DCServerName != null)
											{
												dcServerName = DCServerName.ContainsKey("Name") ? DCServerName["Name"] as string : null;
												lastAccessError = DCServerName.ContainsKey("ErrorString") ? DCServerName["ErrorString"] as string : null;
												// ErrorCode 1 means reachable here too;
												// Http_dcbw_successorfailureStatusUpdate marks only
												// code 1 as "Success".
												lastAccessErrorCode = DCServerName.ContainsKey("ErrorCode") ? Convert.ToInt32(DCServerName["ErrorCode"]) : 0;
												if (lastAccessErrorCode == 0)
												{
													sum_error_code = 0;
												}
											}
											if (CDNServerName != null)
											{
												configFileHostName = CDNServerName.ContainsKey("Name") ? CDNServerName["Name"] as string : null;
												cdnError_String = CDNServerName.ContainsKey("ErrorString") ? CDNServerName["ErrorString"] as string : null;
												cdnError = CDNServerName.ContainsKey("ErrorCode") ? Convert.ToInt32(CDNServerName["ErrorCode"]) : 0;
												if (cdnError == 0)
												{
													sum_error_code = 0;
												}
											}
											if(DownloadServerName != null)
											{
												downloadserver = DownloadServerName.ContainsKey("Name") ? DownloadServerName["Name"] as string : null;
												downloadserverError_String = DownloadServerName.ContainsKey("ErrorString") ? DownloadServerName["ErrorString"] as string : null;
												downloadserverError = DownloadServerName.ContainsKey("ErrorCode") ? Convert.ToInt32(DownloadServerName["ErrorCode"]) : 0;
												if (downloadserverError == 0)
												{
													sum_error_code = 0;
												}
											}
											if (PatchDB1ServerName != null)
                                            {
												patchdb1 = PatchDB1ServerName.ContainsKey("Name") ? PatchDB1ServerName["Name"] as string : null;
												patchdb1Error = PatchDB1ServerName.ContainsKey("ErrorString") ? PatchDB1ServerName["ErrorString"] as string : null;
												patchdb1ErrorCode = PatchDB1ServerName.ContainsKey("ErrorCode") ? Convert.ToInt32(PatchDB1ServerName["ErrorCode"]) : 0;
												if (patchdb1ErrorCode == 0)
												{
													sum_error_code = 0;
												}
											}
											if (PatchDB2ServerName != null)
                                            {
												patchdb2 = PatchDB2ServerName.ContainsKey("Name") ? PatchDB2ServerName["Name"] as string : null;
												patchdb2Error = PatchDB2ServerName.ContainsKey("ErrorString") ? PatchDB2ServerName["ErrorString"] as string : null;
												patchdb2ErrorCode = PatchDB2ServerName.ContainsKey("ErrorCode") ? Convert.ToInt32(PatchDB2ServerName["ErrorCode"]) : 0;
												if (patchdb2ErrorCode == 0)
												{
													sum_error_code = 0;
												}
											}
										}
									}
								}
								else
								{
									Logger.USERMSG("No response received from the TS Tool utility.");
									e.Result = "Failure";
									lastAccessError_String = "No response received from the TS Tool utility.";
									global_data.errors["dc"] = lastAccessError_String;
									sum_error_code = 0;
									lastAccessError = lastAccessError_String;
									cdnError_String = lastAccessError_String;
									downloadserverError_String = lastAccessError_String;
									patchdb1Error = lastAccessError_String;
									patchdb2Error = lastAccessError_String;
								}
							}
							else
							{
								Logger.USERMSG("Service is not running; unable to verify EC Cloud connectivity.");
								e.Result = "Failure";
								lastAccessError_String = "Service is not running; unable to verify EC Cloud connectivity.";
								global_data.errors["dc"] = lastAccessError_String;
								sum_error_code = 0;
								lastAccessError = lastAccessError_String;
								cdnError_String = lastAccessError_String;
								downloadserverError_String = lastAccessError_String;
								patchdb1Error = lastAccessError_String;
								patchdb2Error = lastAccessError_String;
							}
						}
						else
						{
							Logger.USERMSG("Loading DC Cloud connectivity results from JSON.");
							// When results come from JSON, the codes and error strings are read by
							// component name instead of asking the service.
							lastAccessErrorCode = global_data.getRetValandError("Endpoint_Central_Server_Connectivity", "DCServerName", out lastAccessError);
							cdnError = global_data.getRetValandError("Endpoint_Central_Server_Connectivity", "CDN Server Name", out cdnError_String);
							downloadserverError = global_data.getRetValandError("Endpoint_Central_Server_Connectivity", "Download Server Name", out downloadserverError_String);
							patchdb1ErrorCode = global_data.getRetValandError("Endpoint_Central_Server_Connectivity", "Patch DB1 Server Name", out patchdb1Error);
							patchdb2ErrorCode = global_data.getRetValandError("Endpoint_Central_Server_Connectivity", "Patch DB2 Server Name", out patchdb2Error);

						}

						// Rows are added only for non-empty names and stop being added once
						// cancellation is requested.
						if (!string.IsNullOrEmpty(dcServerName) && !http_dcbw.CancellationPending)
						{
							Http_dcbw_successorfailureStatusUpdate("DCServerName", dcServerName, port_no, protocol, lastAccessError, lastAccessErrorCode);
						}
						if (!string.IsNullOrEmpty(configFileHostName) && !http_dcbw.CancellationPending)
						{
							Http_dcbw_successorfailureStatusUpdate("CDN Server Name", configFileHostName, cdnPort, protocol, cdnError_String, cdnError);
						}
						if (!string.IsNullOrEmpty(downloadserver) && !http_dcbw.CancellationPending)
						{
							// The download server row uses the port from DownloadServerParams, not
							// port_no.
							Http_dcbw_successorfailureStatusUpdate("Download Server Name", downloadserver, downloadServerParamsObj.port, protocol, downloadserverError_String, downloadserverError);
						}
						// The patch database rows appear only when the distribution server is not
						// enabled and pmpordc is 1 or 2, both using port 443.
						if (!showW)
						{
							if (global_data.pmpordc == 1 || global_data.pmpordc == 2)
							{
								if (!string.IsNullOrEmpty(patchdb1) && !http_dcbw.CancellationPending)
								{
									Http_dcbw_successorfailureStatusUpdate("Patch DB1 Server Name", patchdb1, patchDbPort, protocol, patchdb1Error, patchdb1ErrorCode);
								}
								if (!string.IsNullOrEmpty(patchdb2) && !http_dcbw.CancellationPending)
								{
									Http_dcbw_successorfailureStatusUpdate("Patch DB2 Server Name", patchdb2, patchDbPort, protocol, patchdb2Error, patchdb2ErrorCode);
								}
							}
						}


						http_details.Clear();
						server_info_details.Clear();
						break;
					}
				}
				else
				{
					// Names, error strings and codes for the five addresses checked outside the
					// cloud setup.
					string lastAccessHostName = "", DCServerHostName = "", lastAccessIP = "", DCServerFlatName = "", DCServerSecIPAdrress = "";
					string lastAccessError = "", DCServerSecIPError = "", DCServerError = "", DCServerIPError = "", DCServerFlatError = "";
					int lastAccessErrorCode = 0, DCServerSecIPCode = 0, DCServerCode = 0, DCServerIPCode = 0, DCServerFlatCode = 0;


					// As in the cloud branch, every path through the body ends in break, so it
					// runs at most once.
					while (!(http_dcbw.CancellationPending))
					{
						foreach (DictionaryEntry http_detail in DCAgentkeys)
						{
							// With DS routing on, the distribution server values are read instead
							// of the server's own.
							if (!global_data.isDSRouteEnabled.Equals("true"))
							{
								if (http_detail.Key.ToString() == "DCLastAccessName")
								{
									lastAccessHostName = http_detail.Value.ToString();
								}
								if (http_detail.Key.ToString() == "DCServerName")
								{
									DCServerHostName = http_detail.Value.ToString();
								}
								if (http_detail.Key.ToString() == "DCServerIPAddress")
								{
									lastAccessIP = http_detail.Value.ToString();
								}
								if (http_detail.Key.ToString() == "DCServerFlatName")
								{
									DCServerFlatName = http_detail.Value.ToString();
								}
								if (http_detail.Key.ToString() == "DCServerSecIPAddress")
								{
									DCServerSecIPAdrress = http_detail.Value.ToString();
								}
							}
							else
							{
								if (http_detail.Key.ToString() == "DistributionLastAccessName")
								{
									lastAccessHostName = http_detail.Value.ToString();
								}
								if (http_detail.Key.ToString() == "DistributionServerName")
								{
									DCServerHostName = http_detail.Value.ToString();
								}
								if (http_detail.Key.ToString() == "DistributionServerIPAddress")
								{
									lastAccessIP = http_detail.Value.ToString();
								}
								if (http_detail.Key.ToString() == "DistributionServerFlatName")
								{
									DCServerFlatName = http_detail.Value.ToString();
								}
								if (http_detail.Key.ToString() == "DistributionServerSecIPAddress")
								{
									DCServerSecIPAdrress = http_detail.Value.ToString();
								}
							}
							// The port comes from whichever key was chosen from DCServerProtocol.
							if (http_detail.Key.ToString() == PROTOCOL_key)
							{
								port_no = http_detail.Value.ToString();
							}
						}

						Logger.USERMSG("isloadfromjson: {0}", global_data.IsLoadFromJson);
						if (!global_data.IsLoadFromJson)
						{
							if (global_data.isServiceRunning())
							{
								// Control code 213 is sent to the service before the "-dc"
								// response is read.
								global_data.SendControlCodeToService(213);
								string responseString = global_data.getResponseFromATTUtil("-dc");
								if (responseString != null)
								{
									Dictionary<string, object> result_dict = global_data.Parse(responseString) as Dictionary<string, object>;
									if (result_dict != null)
									{
										Dictionary<string, object> Error = result_dict.ContainsKey("Error") ? result_dict["Error"] as Dictionary<string, object> : null;
										// Banner info is applied before the Error check, so the
										// banner level and CSR/token flags are updated even when
										// the response also carries an error.
										Dictionary<string, object> AuthParamBannerInfo = result_dict.ContainsKey("AuthParamBannerInfo") ? result_dict["AuthParamBannerInfo"] as Dictionary<string, object> : null;
										if (AuthParamBannerInfo != null)
										{
											global_data.DCAuthParamBannerErrorLevel = (uint)(AuthParamBannerInfo.ContainsKey("AuthParamBannerErrorLevel") ? Convert.ToUInt32(AuthParamBannerInfo["AuthParamBannerErrorLevel"]) : 0);
											global_data.IsCSRPresent = AuthParamBannerInfo.ContainsKey("isCSRPresent") ? Convert.ToBoolean(AuthParamBannerInfo["isCSRPresent"]) : false;
											global_data.IsAuthTokenPresent = AuthParamBannerInfo.ContainsKey("isAuthTokenPresent") ? Convert.ToBoolean(AuthParamBannerInfo["isAuthTokenPresent"]) : false;
											global_data.IsDSAuthTokenPresent = AuthParamBannerInfo.ContainsKey("isDSAuthTokenPresent") ? Convert.ToBoolean(AuthParamBannerInfo["isDSAuthTokenPresent"]) : false;
										}
										if (Error != null)
										{
											lastAccessError_String = Error.ContainsKey("ErrorString") ? Error["ErrorString"] as string : "Unknown error from TSToolUtil";
											e.Result = "Failure";
											global_data.errors["dc"] = lastAccessError_String;
											lastAccessError = lastAccessError_String;
											DCServerError = lastAccessError_String;
											DCServerFlatError = lastAccessError_String;
											DCServerIPError = lastAccessError_String;
											DCServerSecIPError = lastAccessError_String;
											sum_error_code = 0;
										}
										else
										{
											Dictionary<string, object> DCLastAccessName = result_dict.ContainsKey("DCLastAccessName") ? result_dict["DCLastAccessName"] as Dictionary<string, object> : null;
											Dictionary<string, object> DCServerName = result_dict.ContainsKey("DCServerName") ? result_dict["DCServerName"] as Dictionary<string, object> : null;
											Dictionary<string, object> DCServerIPAddress = result_dict.ContainsKey("DCServerIPAddress") ? result_dict["DCServerIPAddress"] as Dictionary<string, object> : null;
											Dictionary<string, object> DCServerFlatNameInfo = result_dict.ContainsKey("DCServerFlatName") ? result_dict["DCServerFlatName"] as Dictionary<string, object> : null;
											Dictionary<string, object> DCServerSecIPAddress = result_dict.ContainsKey("DCServerSecIPAddress") ? result_dict["DCServerSecIPAddress"] as Dictionary<string, object> : null;

											if (DCLastAccessName != null)
											{
												lastAccessHostName = DCLastAccessName.ContainsKey("Name") ? DCLastAccessName["Name"] as string : null;
												lastAccessError = DCLastAccessName.ContainsKey("ErrorString") ? DCLastAccessName["ErrorString"] as string : null;
												lastAccessErrorCode = DCLastAccessName.ContainsKey("ErrorCode") ? Convert.ToInt32(DCLastAccessName["ErrorCode"]) : 0;
												// Outside the cloud setup each reachable address
												// adds 1: last-access name reachable, server name
												// not, IP reachable gives 2 and "Success"; only when
												// none is reachable does it stay 0.
												if (lastAccessErrorCode == 1)
												{
													sum_error_code += lastAccessErrorCode;
												}
											}
											if (DCServerName != null)
											{
												DCServerHostName = DCServerName.ContainsKey("Name") ? DCServerName["Name"] as string : null;
												DCServerError = DCServerName.ContainsKey("ErrorString") ? DCServerName["ErrorString"] as string : null;
												DCServerCode = DCServerName.ContainsKey("ErrorCode") ? Convert.ToInt32(DCServerName["ErrorCode"]) : 0;
												if (DCServerCode == 1)
												{
													sum_error_code += DCServerCode;
												}
											}
											if (DCServerIPAddress != null)
											{
												lastAccessIP = DCServerIPAddress.ContainsKey("Name") ? DCServerIPAddress["Name"] as string : null;
												DCServerIPError = DCServerIPAddress.ContainsKey("ErrorString") ? DCServerIPAddress["ErrorString"] as string : null;
												DCServerIPCode = DCServerIPAddress.ContainsKey("ErrorCode") ? Convert.ToInt32(DCServerIPAddress["ErrorCode"]) : 0;
												if (DCServerIPCode == 1)
												{
													sum_error_code += DCServerIPCode;
												}
											}
											if (DCServerFlatNameInfo != null)
											{
												DCServerFlatName = DCServerFlatNameInfo.ContainsKey("Name") ? DCServerFlatNameInfo["Name"] as string : null;
												DCServerFlatError = DCServerFlatNameInfo.ContainsKey("ErrorString") ? DCServerFlatNameInfo["ErrorString"] as string : null;
												DCServerFlatCode = DCServerFlatNameInfo.ContainsKey("ErrorCode") ? Convert.ToInt32(DCServerFlatNameInfo["ErrorCode"]) : 0;
												if (DCServerFlatCode == 1)
												{
													sum_error_code += DCServerFlatCode;
												}
											}
											if (DCServerSecIPAddress != null)
											{
												DCServerSecIPAdrress = DCServerSecIPAddress.ContainsKey("Name") ? DCServerSecIPAddress["Name"] as string : null;
												DCServerSecIPError = DCServerSecIPAddress.ContainsKey("ErrorString") ? DCServerSecIPAddress["ErrorString"] as string : null;
												DCServerSecIPCode = DCServerSecIPAddress.ContainsKey("ErrorCode") ? Convert.ToInt32(DCServerSecIPAddress["ErrorCode"]) : 0;
												if (DCServerSecIPCode == 1)
												{
													sum_error_code += DCServerSecIPCode;
												}
											}
										}
									}
								}
								else
								{
									Logger.USERMSG("No response received from the TS Tool utility.");
									e.Result = "Failure";
									lastAccessError_String = "No response received from the TS Tool utility.";
									global_data.errors["dc"] = lastAccessError_String;
									lastAccessError = lastAccessError_String;
									DCServerError = lastAccessError_String;
									DCServerFlatError = lastAccessError_String;
									DCServerIPError = lastAccessError_String;
									DCServerSecIPError = lastAccessError_String;
									sum_error_code = 0;
								}
							}
							else
							{
								Logger.USERMSG("Service is not running; unable to verify EC connectivity.");
								e.Result = "Failure";
								lastAccessError_String = "Service is not running; unable to verify EC connectivity.";
								global_data.errors["dc"] = lastAccessError_String;
								lastAccessError = lastAccessError_String;
								DCServerError = lastAccessError_String;
								DCServerFlatError = lastAccessError_String;
								DCServerIPError = lastAccessError_String;
								DCServerSecIPError = lastAccessError_String;
								sum_error_code = 0;
							}
						}
						else
						{
							Logger.USERMSG("Loading DC connectivity results from JSON.");
							lastAccessErrorCode = global_data.getRetValandError("Endpoint_Central_Server_Connectivity", "DCLastAccessName", out lastAccessError);
							DCServerCode = global_data.getRetValandError("Endpoint_Central_Server_Connectivity", "DCServerName", out DCServerError);
							DCServerIPCode = global_data.getRetValandError("Endpoint_Central_Server_Connectivity", "DCServerIPAddress", out DCServerIPError);
							DCServerFlatCode = global_data.getRetValandError("Endpoint_Central_Server_Connectivity", "DCServerFlatName", out DCServerFlatError);
							DCServerSecIPCode = global_data.getRetValandError("Endpoint_Central_Server_Connectivity", "DCServerSecIPAddress", out DCServerSecIPError);
						}

						// With trusted communication on a third-party certificate, the host name
						// and flat name rows are dropped, plus the secondary IP row for MSP and
						// the primary IP row otherwise; null names are skipped by the checks
						// below.
						if (global_data.SC_Enabled && global_data.isCloud != 1 && global_data.CurrentServCertType == 1)
						{
							if (global_data.Is_Msp)
							{
								DCServerSecIPAdrress = null;
								DCServerHostName = null;
								DCServerFlatName = null;
							}
							else
							{
								lastAccessIP = null;
								DCServerHostName = null;
								DCServerFlatName = null;
							}
						}

						if (!string.IsNullOrEmpty(lastAccessHostName) && !http_dcbw.CancellationPending)
						{
							status = "DCLastAccessName";
							Http_dcbw_successorfailureStatusUpdate(status, lastAccessHostName, port_no, protocol, lastAccessError, lastAccessErrorCode);
						}
						if (!string.IsNullOrEmpty(DCServerHostName) && !http_dcbw.CancellationPending)
						{
							status = "DCServerName";
							Http_dcbw_successorfailureStatusUpdate(status, DCServerHostName, port_no, protocol, DCServerError, DCServerCode);
						}
						if (!string.IsNullOrEmpty(lastAccessIP) && !http_dcbw.CancellationPending)
						{
							status = "DCServerIPAddress";
							Http_dcbw_successorfailureStatusUpdate(status, lastAccessIP, port_no, protocol, DCServerIPError, DCServerIPCode);
						}
						if (!string.IsNullOrEmpty(DCServerFlatName) && !http_dcbw.CancellationPending)
						{
							status = "DCServerFlatName";
							Http_dcbw_successorfailureStatusUpdate(status, DCServerFlatName, port_no, protocol, DCServerFlatError, DCServerFlatCode);
						}
						// The secondary IP is the last row, so an empty name or a cancellation
						// only needs to leave the loop.
						if (string.IsNullOrEmpty(DCServerSecIPAdrress) || http_dcbw.CancellationPending)
						{
							break;
						}
						status = "DCServerSecIPAddress";
						Http_dcbw_successorfailureStatusUpdate(status, DCServerSecIPAdrress, port_no, protocol, DCServerSecIPError, DCServerSecIPCode);
						break;
					}

				}

				// Overrides any e.Result set earlier in the branches.
				if (sum_error_code == 0)
				{
					e.Result = "Failure";
				}
				else
				{
					e.Result = "Success";
				}

				DCAgentkeys.Clear();
			}
			catch (Exception e3)
			{
				// Any exception records one "Failed" row holding the port, protocol and last error
				// string known at that point.
				e.Result = "Failure";
				global_data.dc_http.SyncAdd(domain_name, port_no, protocol, "Failed", lastAccessError_String);
				Logger.USERMSG("connectivity_dc:http_dcbw_DoWork -> exception occured : {0} ", e3.Message);
			}
		}

		/// <summary>
		/// Appends one row to dc_http: ErrorCode 1 gives "Success", every other code gives "Failed"
		/// plus the KB link that GetDcCommunicationKbLinks returns for the error text; exceptions
		/// are only logged.
		/// </summary>
		public void Http_dcbw_successorfailureStatusUpdate(string ServerColoumn, string Serveraddress, string Port, string Protocol, string Error_string, int Errorcode)
		{
			try
			{
				if (Errorcode == 1)
				{
					global_data.dc_http.SyncAdd(ServerColoumn, Serveraddress, Port, Protocol, "Success", Error_string);
				}
				else
				{
					global_data.dc_http.SyncAdd(ServerColoumn, Serveraddress, Port, Protocol, "Failed", Error_string, global_data.GetDcCommunicationKbLinks((Error_string)));
				}
			}
			catch (Exception ex)
			{
				Logger.USERMSG("Http_dcbw_successorfailureStatusUpdate : Exception occured ->" + ex.Message);
			}
		}

		/// <summary>
		/// Result is set only when the inner worker finished without cancellation or exception;
		/// otherwise it stays null and the outer loop keeps polling until it is cancelled.
		/// </summary>
		private void http_dcbw_RunCompleted(object Sender, RunWorkerCompletedEventArgs e)
		{
			if (!(e.Cancelled) && (e.Error == null))
			{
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
		/// <summary>
		/// Opens the link in an external browser, through ProcessExtensions.OpenUrlFromSysProc when
		/// running as a system process and through the shell otherwise; Handled stops the window
		/// from navigating itself.
		/// </summary>
		public void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
		{
			if (global_data.isSystemProcess)
			{
				ProcessExtensions.OpenUrlFromSysProc(e.Uri.AbsoluteUri);
			}
			else
			{
				Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
			}
			e.Handled = true;
		}
		/// <summary>
		/// Sends control code 156 to the agent service when it is running, then waits 5 seconds in
		/// every case; it blocks, so it is run on its own thread.
		/// </summary>
		public void InstallCertificate()
		{
			string generic_service_name;
			global_data.GetServiceName(out generic_service_name);
			ServiceController controller = new ServiceController();
			if (!(string.IsNullOrEmpty(generic_service_name)))
			{
				controller.ServiceName = generic_service_name;
				if (controller.Status == ServiceControllerStatus.Running)
				{
					global_data.SendControlCodeToService(156);

				}
			}
			System.Threading.Thread.Sleep(5000);
		}

		/// <summary>
		/// Sets localised headers for the first four columns and lets column 2 take the remaining
		/// width; with an empty grid nothing changes.
		/// </summary>
		private void dataGrid1_Loaded(object sender, RoutedEventArgs e)
		{
			if (dataGrid1.Items.Count > 0)
			{
				dataGrid1.Columns[0].Header = global_data.dn;
				dataGrid1.Columns[1].Header = global_data.status;
				dataGrid1.Columns[2].Header = global_data.remarks;
				dataGrid1.Columns[3].Header = global_data.knownledge_base;
				dataGrid1.Columns[2].Width = new DataGridLength(1, DataGridLengthUnitType.Star);
				dataGrid1.Visibility = Visibility.Visible;
			}
		}

		/// <summary>
		/// Builds the coloured message strip with an icon, the refer/KB link/resolve text and a
		/// close button, then pushes the label and grid down to make room for it.
		/// </summary>
		public void addMessageBox(string messageType)
		{
			LinearGradientBrush greenGradientBrush = new LinearGradientBrush();
			greenGradientBrush.StartPoint = new System.Windows.Point(0.5, 0);
			greenGradientBrush.EndPoint = new System.Windows.Point(0.5, 1);
			message_box.Height = 40;
			// Two rows: a 15-pixel row for the close button and a 40-pixel row for the icon and
			// text.
			RowDefinition Line1 = new RowDefinition();
			Line1.Height = new GridLength(15);
			message_box.RowDefinitions.Add(Line1);
			Line1 = new RowDefinition();
			Line1.Height = new GridLength(40);
			message_box.RowDefinitions.Add(Line1);
			// Column widths 10, 20, 420, 40 and 20 add up to 510, the width given to the strip at
			// the end.
			ColumnDefinition Col1 = new ColumnDefinition();
			Col1.Width = new GridLength(10);
			message_box.ColumnDefinitions.Add(Col1);
			ColumnDefinition Col2 = new ColumnDefinition();
			Col2.Width = new GridLength(20);
			message_box.ColumnDefinitions.Add(Col2);
			ColumnDefinition Col3 = new ColumnDefinition();
			Col3.Width = new GridLength(420);
			message_box.ColumnDefinitions.Add(Col3);
			ColumnDefinition Col4 = new ColumnDefinition();
			Col4.Width = new GridLength(40);
			message_box.ColumnDefinitions.Add(Col4);
			ColumnDefinition Col5 = new ColumnDefinition();
			Col5.Width = new GridLength(20);
			message_box.ColumnDefinitions.Add(Col5);
			Image img1 = new Image();
			img1.Height = 17;
			img1.Width = 17;
			img1.VerticalAlignment = VerticalAlignment.Top;
			// Only "error" and "warning" set the background and the icon; any other value leaves
			// both unset.
			if (messageType == "error")
			{
				//Colors
				var bc = converter.ConvertFromString(global_data.error_topColour);
				Color gcolor1 = (bc as SolidColorBrush).Color;
				var convertFromString = converter.ConvertFromString(global_data.error_bottomColour);
				Color gcolor2 = (convertFromString as SolidColorBrush).Color;
				greenGradientBrush.GradientStops.Add(new GradientStop(gcolor1, 0.0));
				greenGradientBrush.GradientStops.Add(new GradientStop(gcolor2, 1.0));
				message_box.Background = greenGradientBrush;
				img1.Source = new BitmapImage(global_data.failed_icon);
			}
			else if (messageType == "warning")
			{
				var colors = converter.ConvertFromString(global_data.warning_topColour);
				Color gcolor1 = (colors as SolidColorBrush).Color;
				var b = converter.ConvertFromString(global_data.warning_bottomColour);
				Color gcolor2 = (b as SolidColorBrush).Color;
				greenGradientBrush.GradientStops.Add(new GradientStop(gcolor1, 0.0));
				greenGradientBrush.GradientStops.Add(new GradientStop(gcolor2, 1.0));
				message_box.Background = greenGradientBrush;
				img1.Source = new BitmapImage(global_data.warning_icon);

			}
			TextBlock txtContent = new TextBlock();
			Run rn = new Run(global_data.kbarticle);
			Hyperlink hyperLink = new Hyperlink(rn);
			// The KB link target depends on pmpordc, and any value not listed falls to the last
			// branch's URL.
			if (((global_data.pmpordc == 1) || (global_data.pmpordc == 3)) && (global_data.pmpordc != 2))
			{
				hyperLink.NavigateUri = new Uri(global_data.dcServer_readKB);
			}
			else if (((global_data.pmpordc == 2) && (global_data.pmpordc != 3)))
			{
				hyperLink.NavigateUri = new Uri(global_data.pmp_Server_readKB);
			}
			else if (global_data.pmpordc == 10)
			{
				hyperLink.NavigateUri = new Uri(global_data.acp_Server_readKB);
			}
			else if (global_data.pmpordc == 15)
			{
				hyperLink.NavigateUri = new Uri(global_data.dlp_Server_readKB);
			}
			else if (global_data.pmpordc == 5)
			{
				// For UES
				hyperLink.NavigateUri = new Uri(global_data.ues_Server_readKB);
			}
			else if (global_data.pmpordc == 11)
			{
				hyperLink.NavigateUri = new Uri(global_data.dcp_Server_readKB);
			}
			else
			{
				hyperLink.NavigateUri = new Uri(global_data.vmp_Server_readKB);
			}

			hyperLink.RequestNavigate += new
			   RequestNavigateEventHandler(Hyperlink_RequestNavigate);
			txtContent.ToolTip = global_data.readkb_tooltip;
			txtContent.FontFamily = new FontFamily("Segoe UI");
			txtContent.Height = 35;
			txtContent.Inlines.Add("  " + global_data.refer + " ");
			txtContent.Inlines.Add(hyperLink);
			// The text after the link names the steps for the product chosen by pmpordc, with the
			// last branch's text for any other value.
			if (((global_data.pmpordc == 1) || (global_data.pmpordc == 3)) && (global_data.pmpordc != 2))
			{
				txtContent.Inlines.Add(" " + global_data.cdc_resolvedc);
			}
			else if (global_data.pmpordc == 2)
			{
				txtContent.Inlines.Add(" " + global_data.cdc_resolvepmp);
			}
			else if (global_data.pmpordc == 10)
			{
				txtContent.Inlines.Add(" " + global_data.cdc_resolveacp);
			}
			else if (global_data.pmpordc == 15)
			{
				txtContent.Inlines.Add(" " + global_data.cdc_resolvedlp);
			}
			else if (global_data.pmpordc == 5)
			{
				// For UES
				txtContent.Inlines.Add(" " + global_data.cdc_resolveues);
			}
			else if (global_data.pmpordc == 11)
			{
				txtContent.Inlines.Add(" " + global_data.cdc_resolvedcp);
			}
			else if ((global_data.pmpordc == 10001) || (global_data.pmpordc == 10002))
			{
				txtContent.Inlines.Add(" " + global_data.cdc_resolverpp);
			}
			else if ((global_data.pmpordc == 10003) || (global_data.pmpordc == 10004))
			{
				txtContent.Inlines.Add(" " + global_data.cdc_resolvempp);
			}
			else if ((global_data.pmpordc == 10005) || (global_data.pmpordc == 10006))
			{
				txtContent.Inlines.Add(" " + global_data.cdc_resolveepp);
			}
			else if ((global_data.pmpordc == 10007) || (global_data.pmpordc == 10008))
			{
				txtContent.Inlines.Add(" " + global_data.cdc_resolveea);
			}
			else
			{
				txtContent.Inlines.Add(" " + global_data.cdc_resolvevmp);
			}
			txtContent.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
			txtContent.VerticalAlignment = VerticalAlignment.Center;
			Button button1 = new Button();
			button1.Name = "Close";
			button1.ToolTip = global_data.closemb_tooltip;
			Image img2 = new Image();
			img2.Source = new BitmapImage(global_data.close_icon);
			img2.Height = 6;
			img2.Width = 6;
			button1.Content = img2;
			button1.Click += new RoutedEventHandler(close_Click);
			button1.Height = 6;
			button1.Width = 6;
            button1.Cursor = Cursors.Hand;
			button1.VerticalAlignment = VerticalAlignment.Top;
			Style MyButtonStyle = Application.Current.FindResource("resbutton_style") as Style;
			button1.Style = MyButtonStyle; // Use the defined style
			// i walks the columns: icon in column 1, text in column 2, then i += 2 puts the close
			// button in column 4, in the top row.
			int i = 1;
			Grid.SetColumn(img1, i); Grid.SetRow(img1, 1); message_box.Children.Add(img1); i++;
			Grid.SetColumn(txtContent, i); Grid.SetRow(txtContent, 1); message_box.Children.Add(txtContent); i += 2;
			Grid.SetColumn(button1, i); Grid.SetRow(button1, 0); message_box.Children.Add(button1);
            message_box.Visibility = Visibility.Visible;
			message_box.Width = 510;
			// Moves the label and grid down below the strip; close_Click moves them back.
			textBlock4.Margin = new Thickness(12, 130, 0, 0);
			dataGrid1.Margin = new Thickness(12, 160, 0, 0);
		}
		/// <summary>
		/// Hides the message strip and moves the label and grid back to the positions they had
		/// without it.
		/// </summary>
		private void close_Click(object sender, RoutedEventArgs e)
		{
            message_box.Visibility = Visibility.Hidden;
			textBlock4.Margin = new Thickness(12, 80, 0, 0);
			dataGrid1.Margin = new Thickness(12, 110, 0, 0);

		}
		/// <summary>
		/// Same browser-launch behaviour as Hyperlink_RequestNavigate.
		/// </summary>
		public void WebPageClick(object sender, RequestNavigateEventArgs e)
		{
			if (global_data.isSystemProcess)
			{
				ProcessExtensions.OpenUrlFromSysProc(e.Uri.AbsoluteUri);
			}
			else
			{
				Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
			}
			e.Handled = true;
		}

		/// <summary>
		/// Disables the clicked install button, shows the in-progress text, and starts the
		/// certificate install on a new thread only for the first click since the last rescan.
		/// </summary>
		private void Button_Click_1(object sender, RoutedEventArgs e)
		{
			Button btn = sender as Button;
			btn.IsEnabled = false;
			btn.Background = Brushes.Green;

			TextBlock txtContent = btn.Content as TextBlock;
			txtContent.Text = global_data.certInstallationInProgress;
			txtContent.FontWeight = FontWeights.Bold;

			if (CertificateInstall == 0)
			{
				System.Threading.Thread newThread = new System.Threading.Thread(new System.Threading.ThreadStart(
                   this.InstallCertificateCall));
				newThread.Start();
				CertificateInstall = 1;

			}
			else
			{
				Logger.USERMSG(" Skipped Certificate Install...");
			}
		}

		/// <summary>
		/// Runs the blocking install call on the worker thread, then starts a rescan so the grid
		/// shows the new state.
		/// </summary>
		private void InstallCertificateCall()
		{
			Logger.USERMSG(" Initiating Certificate Installation service Call\n");
			InstallCertificate();
			Logger.USERMSG(" Certificate Installation service Call success\n");

            // Button_Click touches controls, so it is marshalled to the UI thread; Invoke waits
            // until it returns.
            this.Dispatcher.Invoke(new Action(() =>
            {
                Button_Click(null, new RoutedEventArgs());
            }));

            Logger.USERMSG("Windows reloaded\n");
		}

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{

		}
	}
}
