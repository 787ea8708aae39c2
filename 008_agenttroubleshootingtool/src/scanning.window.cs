/*
 * Runs the scanning page of the troubleshooting window. Window_loaded localizes the controls,
 * resets shared state in global_data and calls scan_nextComponent, while the check_* methods
 * attach a BackgroundWorker's DoWork and completion handlers and start it if it is idle. The
 * service check reads the agent's service name from the registry, takes its status from loaded
 * JSON results or a live query, records every status it gathers in global_data.service_status, and
 * reports Success or Failure, which the completion handler copies into Result. stop_scan cancels
 * whichever worker the running field names, and the rescan, details, image-view and home handlers
 * swap pages in the MainWindow's frame1, building fresh pages once a scan is stopped or completed.
 */
using Microsoft.Win32;
using Microsoft.CSharp.RuntimeBinder;
using Binder = Microsoft.CSharp.RuntimeBinder.Binder;
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Effects;
using System.Windows.Media.Animation;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Windows.Automation.Peers;
using System.ServiceProcess;
using System.DirectoryServices;
using System.ComponentModel;
using System.Management;
using System.Reflection;
using System.Timers;
using System.DirectoryServices.AccountManagement;
using Process_util;
using System.Windows.Markup;
using System.Collections;
namespace agent_troubleshooting_tool
{
    public partial class scanning : Window
    {
        /// <summary>
        /// Runs on the worker thread. e.Result is "Success" only when the agent service's status
        /// string equals "Running" exactly. Any other status, or an exception, gives "Failure".
        /// </summary>
        internal void servicebw_DoWork(object Sender, DoWorkEventArgs e)
		{
		  try {
				// Cancellation is checked only once, before any work. A CancelAsync request that
				// arrives after this point does not interrupt the check.
				if(!servicebw.CancellationPending) { 
				string service_running=null;
				string service_status=null;
				service_oper so=new service_oper();
				Registry_Oper read1 = new Registry_Oper();
				string sub_key = "ZenvaTix\\DesktopCentral\\DCAgent";
				String keyname1 = "AgentServiceName";
				// Enumerate_Key returns a Hashtable of value names and data. The loop keeps the
				// data for AgentServiceName, so value_data stays null when that value is absent.
				Hashtable result1=read1.Enumerate_Key(sub_key,keyname1);
				string value_data=null;
				foreach (DictionaryEntry entry in result1) 
				{
					if (entry.Key.ToString() == "AgentServiceName"  )
					{
						value_data = entry.Value.ToString();
					}
				}
				// When results were loaded from JSON, statuses are looked up by service name in
				// swcomplist["Service"] instead of being queried through service_oper.
				if(global_data.IsLoadFromJson) {
				  service_status=global_data.swcomplist["Service"][value_data];
				  // The remote control service status is read only when pmpordc is 1.
				  if(global_data.pmpordc == 1) {
				    service_running=global_data.swcomplist["Service"]["WelreRel UEMS - Remote Control"];
				  }
				} else {
				  service_status=so.get_status(value_data);
				}
				// The agent service's status is recorded under its own name before the optional
				// services are added.
				global_data.service_status.SyncAdd(value_data, service_status);
				// For pmpordc 1, the remote control status comes from the JSON lookup above or
				// from a live query, and is then stored under that service's name.
				if (global_data.pmpordc == 1) {
				if (!global_data.IsLoadFromJson)
				  service_running=so.get_status("WelreRel UEMS - Remote Control");
				global_data.service_status.SyncAdd("WelreRel UEMS - Remote Control", service_running);
				}
				// For these pmpordc values, the EDR service is always queried live through
				// service_oper, even when IsLoadFromJson is set.
				if (global_data.pmpordc == 10001 || global_data.pmpordc == 10002 || global_data.pmpordc == 10003 || global_data.pmpordc == 10004 || global_data.pmpordc == 10005 || global_data.pmpordc == 10004) {
				  service_running=so.get_status("WelreRel - EDR Service");
				  global_data.service_status.SyncAdd("WelreRel - EDR Service", service_running);
				}
				// Only the agent service decides the result; the remote control and EDR statuses
				// are recorded but ignored here. For example, a status of "Stopped" gives
				// "Failure" and puts siv_errmsg_srv into errors["service"].
				if (service_status == "Running" ) {
				e.Result="Success";
				}
				else {
				e.Result="Failure";
				global_data.errors["service"]=global_data.siv_errmsg_srv;
				}
				}
				else 
				{
				// Setting e.Cancel makes the completion event report Cancelled, so
				// servicebw_RunCompleted leaves Result unchanged.
				e.Cancel = true;
				}
			}
			catch (Exception err) {
			    // On any exception the check reports "Failure" and stores the message under
			    // "Retrieval Failure Cause", but errors["service"] is not set on this path.
			    e.Result="Failure";
			    global_data.service_status.SyncAdd("Retrieval Failure Cause", err.Message);
			}
		}

		private void servicebw_RunCompleted(object Sender, RunWorkerCompletedEventArgs e)
		{
			// The Cancelled check must come first. RunWorkerCompletedEventArgs.Result throws when
			// the run was cancelled, so reading it here would fail. Results other than "Success"
			// or "Failure" leave Result unchanged.
			if (e.Cancelled == false )
			{
                             if (e.Result.ToString() == "Success") {
                                Result = "Success";
                             }
                             else if (e.Result.ToString() == "Failure") {
			        Result = "Failure";
                             }
			

			}
		}


		//check dist connectivity
		public bool distServer_isAvailable ()
		{
			// Returns false only when EnableDistributionServer holds exactly "NO". A missing
			// value, or any other text including "no" in lower case, gives true.
			Registry_Oper read = new Registry_Oper();
			string sub_key = "ZenvaTix\\DesktopCentral\\DCAgent";
			String keyname = "EnableDistributionServer";
			Hashtable result= read.Enumerate_Key(sub_key,keyname);
			string enabled=null;
			foreach (DictionaryEntry entry in result) 
			{
				if (entry.Key.ToString() == "EnableDistributionServer" )
				{
					enabled = entry.Value.ToString();
				}
			}
			result.Clear();
			if(enabled == "NO")
			{
				return false;
			}
			return true;
		}
		
		public void Window_loaded()
		{
		// The window language follows the OS locale. LoadRquiredTexts must run before the label
		// and tooltip strings below are read from global_data.
		global_data.applicationLang = XmlLanguage.GetLanguage(global_data.GetOSLocaleEx());
		this.Language = global_data.applicationLang;
		global_data.LoadRquiredTexts();
		stop.Content = global_data.scanning_btn_stop;
		stop.ToolTip = global_data.scanning_btn_stop_tooltip;
		Rescan.Content = global_data.btn_rescan;
		Rescan.ToolTip = global_data.btn_rescan_tooltip;
		
		home.ToolTip = global_data.scanning_btn_home_tooltip;
		 
		image_view.ToolTip= global_data.scanning_btn_imgview_tooltip;
		
		ViewDetails.Content = global_data.scanning_btn_viewdetails;
		ViewDetails.ToolTip = global_data.scanning_btn_viewdetails_tooltip;

		// The warning and summary controls reuse the view-details tooltip, because clicking either
		// one opens a details page.
		warning.ToolTip=global_data.scanning_btn_viewdetails_tooltip;
		summary.ToolTip=global_data.scanning_btn_viewdetails_tooltip;
		textBlock2.Text = global_data.scanning_textBlock2;
		textBlock3.Text = global_data.scanning_textBlock3;
        	
                //main function to start running all the modules - agent/tcp/http(dc and dist)/wmi/crash
                
                global_data.Clear();
                // Shared scan state is cleared first, then the process list and tree icons are
                // added, and only then does scan_nextComponent start the first component check.
                global_data.add_processes();
                global_data.add_treeview_icons();
                scan_nextComponent();
                
            
		}
		
		public void check_agent()
                {
                    try
                    {
                        // Same pattern as every check_* method: the handlers are attached, and the
                        // worker starts only if it is idle. If it is busy, "Exception" is logged
                        // and nothing starts. Exceptions are logged, not rethrown.
                        agentWorker.WorkerSupportsCancellation = true;
                        agentWorker.DoWork += new DoWorkEventHandler(agentWorker_DoWork);
                        agentWorker.RunWorkerCompleted +=new RunWorkerCompletedEventHandler(agentWorker_RunCompleted);
                        if (!agentWorker.IsBusy)
                            agentWorker.RunWorkerAsync();
                        else
                            Logger.USERMSG("Exception");
                    }
                   catch(Exception ex)
                        {
                                Logger.USERMSG(ex.Message);
                        }
               }
               public void check_tcp()
                {
                    try
                        {
                        // Starts the TCP connectivity worker using the same
                        // attach-then-start-if-idle pattern.
                        MyWorker.WorkerSupportsCancellation = true;
                        MyWorker.DoWork += new DoWorkEventHandler(MyWorker_DoWork);
                        MyWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(MyWorker_RunCompleted);
                        if (!MyWorker.IsBusy)
                            MyWorker.RunWorkerAsync();
                        else
                            Logger.USERMSG("Exception");


                       }
                   catch(Exception ex)
                        {
                                Logger.USERMSG(ex.Message);

                        }
                }

                public void check_image()
                {
                try
                {
                   // Starts the image check worker. A busy worker is not restarted.
                   imageWorker.WorkerSupportsCancellation = true;
                   imageWorker.DoWork += new DoWorkEventHandler(imageWorker_DoWork);
                   imageWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(imageWorker_RunCompleted);
                   if (!imageWorker.IsBusy)
                    imageWorker.RunWorkerAsync();
                   else
                    Logger.USERMSG("Exception");
                     
                      }
                    catch(Exception ex)
                       {
                            Logger.USERMSG(ex.Message);
                       }
            }

                public void check_http_dc()
                {
                try
                {
                   // Starts the HTTP check against the DC server. Any exception is only logged.
                   http_dcWorker.WorkerSupportsCancellation = true;
                   http_dcWorker.DoWork += new DoWorkEventHandler(http_dcWorker_DoWork);
                   http_dcWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(http_dcWorker_RunCompleted);
                   if (!http_dcWorker.IsBusy)
                    http_dcWorker.RunWorkerAsync();
                   else
                    Logger.USERMSG("Exception");
                 }
                    catch(Exception ex)
                        {
                            Logger.USERMSG(ex.Message);
                    }
             }

                public void check_http_dist()
                {
                    try
                        {
                                // When isDSRouteEnabled is "true", the distribution HTTP check is
                                // skipped and dist_isavailable is set to "no". A null
                                // isDSRouteEnabled throws here, and the catch logs it.
                                if(!global_data.isDSRouteEnabled.Equals("true"))
                                {
                                   http_distWorker.WorkerSupportsCancellation = true;
                                   http_distWorker.DoWork += new DoWorkEventHandler(http_distWorker_DoWork);
                                   http_distWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(http_distWorker_RunCompleted);
                                   if (!http_distWorker.IsBusy)
                                    http_distWorker.RunWorkerAsync();
                                   else
                                    Logger.USERMSG("Exception");
                                }else{
                                       global_data.dist_isavailable="no";
                                }
                           }
                     catch(Exception ex)
                        {
                            Logger.USERMSG(ex.Message);
                        }
              }
             public void check_wmi()
                {
                    try
                    {
                    // Starts the WMI worker with the same start-if-idle rule.
                    wmiWorker.WorkerSupportsCancellation = true;
                    wmiWorker.DoWork += new DoWorkEventHandler(wmiWorker_DoWork);
                    wmiWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(wmiWorker_RunCompleted);
                    if (!wmiWorker.IsBusy)
                    wmiWorker.RunWorkerAsync();
                    else
                    Logger.USERMSG("Exception");
                    }
                    catch(Exception ex)
                    {
                             Logger.USERMSG(ex.Message);
                    }
               }
		public void check_ad()
                {
                     try
                    {
                        // Starts the AD worker with the same start-if-idle rule.
                        adWorker.WorkerSupportsCancellation = true;
                        adWorker.DoWork += new DoWorkEventHandler(adWorker_DoWork);
                        adWorker.RunWorkerCompleted +=new RunWorkerCompletedEventHandler(adWorker_RunCompleted);
                        if (!adWorker.IsBusy)
                            adWorker.RunWorkerAsync();
                        else
                            Logger.USERMSG("Exception");
                    }
                    catch(Exception ex)
                        {
                                Logger.USERMSG(ex.Message);
                        }
               }

		public void check_service()
                {
                    try
                    {
                        // Starts the service worker. Its DoWork handler decides the service check
                        // result.
                        serviceWorker.WorkerSupportsCancellation = true;
                    serviceWorker.DoWork += new DoWorkEventHandler(serviceWorker_DoWork);
                    serviceWorker.RunWorkerCompleted +=new RunWorkerCompletedEventHandler(serviceWorker_RunCompleted);
                    if (!serviceWorker.IsBusy)
                    serviceWorker.RunWorkerAsync();
                    else
                    Logger.USERMSG("Exception");
                    }
                    catch(Exception ex)
                        {
                           Logger.USERMSG(ex.Message);
                         }
              }
		

		
		public void check_crashInfo()
                {
                    try
                    {
                       // Starts the crash information worker with the same start-if-idle rule.
                       crashWorker.WorkerSupportsCancellation = true;
                    crashWorker.DoWork += new DoWorkEventHandler(crashWorker_DoWork);
                    crashWorker.RunWorkerCompleted +=new RunWorkerCompletedEventHandler(crashWorker_RunCompleted);
                    if (!crashWorker.IsBusy)
                    crashWorker.RunWorkerAsync();
                    else
                    Logger.USERMSG("Exception");
                    }
                    catch(Exception ex)
                        {
                            Logger.USERMSG(ex.Message);

                         }
            }

                //stop thread
                public void stop_scan()
                {
                // is_stopped is set before cancelling, so the page handlers treat the scan as
                // finished. CancelAsync only sets CancellationPending on the worker that running
                // names; a worker stops only where its DoWork checks that flag. An unrecognised
                // running value cancels nothing, but the UI is still updated.
                global_data.is_stopped= "yes";
                if(running=="agent")
                {
                       agentWorker.CancelAsync();
                }
                else if(running=="image")
                 {
                       imageWorker.CancelAsync();
                 }
                else if(running=="tcp")
                {
                         MyWorker.CancelAsync();
                }
                else if(running=="crash")
                {
                       crashWorker.CancelAsync();
                }
                else if(running=="http_dc")
                {
                       http_dcWorker.CancelAsync();
                }
                else if(running=="http_dist")
                {
                       http_distWorker.CancelAsync();
                }
                else if(running=="wmi")
                {
                       wmiWorker.CancelAsync();
                }
                else if(running=="ad")
                {
                       adWorker.CancelAsync();
                }
                else if(running=="service")
                {
                        serviceWorker.CancelAsync();

                }

                 update_stop_inUI();
                }

                //When stop button is pressed
                private void Button_Click(object sender, RoutedEventArgs e)
                {
                    // Stops both this text page and the image-view page, so both show the stopped
                    // state.
                    global_data.is_stopped = "yes";
                    stop_scan();
                   global_data.scanning_image_obj.stop_scan();
                }

                public void do_Rescan_framecopy()
                {
                    Logger.USERMSG("Rescanning...");
		    // Clears Skip_AD_query so the rescan queries AD again. In a system process the user is
		    // impersonated while the domain names are read. RevertToSysProc runs afterwards in
		    // every case.
		    global_data.Skip_AD_query=false;
		    if(global_data.isSystemProcess) {
		       Process_util.ProcessExtensions.ImpersonateUserInSystemProc();

		    }
                    // Removes double backslashes from the returned name: "\\\\server" becomes
                    // "server".
                    global_data.userDomainController = global_data.GetUserDomain().Replace(@"\\","");
		    global_data.computerDomainController = global_data.GetComputerDomain().Replace(@"\\","");
		    Process_util.ProcessExtensions.RevertToSysProc();
                    // The old page's Content is detached before the window is closed, so the new
                    // content can be hosted elsewhere. The new scanning window is never shown:
                    // Window_loaded starts the scan, and its Content is moved into frame1 and kept
                    // in global_data.
                    foreach (Window mainWindow in Application.Current.Windows)
                    {
                            if (mainWindow.GetType() == typeof(MainWindow))
                            {
			      global_data.scanning_text_obj.Content = null;
		              global_data.scanning_text_obj.Close();
                              scanning temp = new scanning();
                              temp.Window_loaded();
                              var temp_cont= temp.Content;
                              global_data.scanning_text_obj = temp;
                              global_data.scanning_content = temp_cont;
                              ((mainWindow as MainWindow).frame1).Content = temp_cont;
                              ((mainWindow as MainWindow).view_details).Visibility = Visibility.Visible;
                           }
               }

                }


                /// <summary>
                /// Same rebuild as do_Rescan_framecopy, but it forces live queries by clearing
                /// IsLoadFromJson. It does not put the new content into frame1; the content is only
                /// stored in scanning_content.
                /// </summary>
                public void do_Rescan()
                {   
                    foreach (Window mainWindow in Application.Current.Windows)
                    {
                            if (mainWindow.GetType() == typeof(MainWindow))
                            {
                              global_data.IsLoadFromJson=false;
				global_data.scanning_text_obj.Content = null;
		              global_data.scanning_text_obj.Close();
                              scanning temp = new scanning();
                              temp.Window_loaded();
                              var temp_cont= temp.Content;
                              global_data.scanning_text_obj = temp;
                              global_data.scanning_content = temp_cont;
                              ((mainWindow as MainWindow).view_details).Visibility = Visibility.Visible;
                           }
               }
                }
		
		//rescan function
		private void Rescan_Click(object sender, RoutedEventArgs e)
                {
                  // This page is rebuilt first, then IsUpdateSummary is set, then the image view
                  // rescans. IsLoadFromJson is not reset on this path.
                  do_Rescan_framecopy();
		  global_data.IsUpdateSummary = true;
		   global_data.scanning_image_obj.do_Rescan();
		}

                //View details page diaplay by selecting any of the components
                private void component_Click(object sender, RoutedEventArgs e)
                {
                // Clicks are ignored, and not marked handled, unless the agent is installed.
                if (global_data.agent_installed)
	        {

                    foreach (Window mainWindow in Application.Current.Windows)
                    {
                            if (mainWindow.GetType() == typeof(MainWindow))
                            {
                                (mainWindow as MainWindow).unhighlight_background();
                                (mainWindow as MainWindow).highlight_background((mainWindow as MainWindow).view_details );
                            }

                    }
       		    string component=null;
		    details result_summary_java = null;
                                var source= e.Source as FrameworkElement;
                                string tag_string;
                                // The summary and warning controls choose their component through
                                // Tag, while every other control uses its Name. A source that is
                                // not a FrameworkElement causes a null dereference.
                                if(source.Name=="summary" || source.Name=="warning"){
				   tag_string = (string) source.Tag;
				}
				else {
				   tag_string = source.Name;
				}
				// Maps the control to a details page key, for example "wmi" to "wmi_info".
				// ViewDetails, summary and any unmatched name leave component null, which opens
				// the summary page.
				switch (tag_string)
				{
				    case "agent": component = "system_info"; break;
				    case "os": component = "os_image_details";break;
				    case "ad": component = "connectivity_ad";break;
				    case "service": component = "service";break;
				    case "wmi": component = "wmi_info";break;
				    case "dc": component = "connectivity_dc";break;
				    case "dist": component = "connectivity_dist";break;
				    case "ns": component = "connectivity_nsclient";break;
				    case "crash": component = "crash";break;
                                    case "av":component = "av";break;
                                    case "ViewDetails":component=null;break;
                                    case "summary":component=null;break;

				}
				
				foreach (Window mainWindow in Application.Current.Windows)
                               {
                                          if (mainWindow.GetType() == typeof(MainWindow))
                                          {
					     object result_summary_java_content=null;
                                             // Any previous details window is closed, with
                                             // result_summary cleared first, before a new one is
                                             // built. details(component) shows one component,
                                             // while details() shows the summary.
                                             if ( component != null)
						 {
                                                    
						    if(global_data.result_summary_obj!=null)
						    {
						    	global_data.result_summary=null;
							global_data.result_summary_obj.Close();
						    }
						    result_summary_java = new details(component);
						    global_data.result_summary_obj = result_summary_java;
						    result_summary_java_content = result_summary_java.Content;
						    global_data.result_summary= result_summary_java_content;
						}
						else if( component == null) {
						    // The summary page is built fresh each time, closing the previous
						    // details page, which may be a component's page.
						    if(global_data.result_summary_obj != null)
						    {
						    	global_data.result_summary=null;
							global_data.result_summary_obj.Close();
						    }
						     result_summary_java = new details();
						     global_data.result_summary_obj = result_summary_java;
						     result_summary_java_content = result_summary_java.Content;
						     global_data.result_summary= result_summary_java_content;
						}
                                                // The current frame content is saved before it is
                                                // replaced, so the home button can restore the
                                                // scanning page.
                                                global_data.scanning_content = (mainWindow as MainWindow).frame1.Content;
                                                global_data.main_frame_content = "view_details";
						(mainWindow as MainWindow).frame1.Content = result_summary_java_content;
                                                (mainWindow as MainWindow).home.Opacity=1;
                                                (mainWindow as MainWindow).home.Visibility = Visibility.Visible;
                                        }

                                 }
                // Marks the routed event handled so it does not bubble to parent elements.
                e.Handled = true;
                    }
               }


               //Event when View Image button is pressed
                internal void image_view_Click(object sender, RoutedEventArgs e)
                {
                    // Finds frame1 of the MainWindow. If there is no MainWindow, main_frame stays
                    // null and the assignments below throw.
                    image_view.Visibility = Visibility.Visible;
		     Frame main_frame=null;

                    foreach (Window mainWindow in Application.Current.Windows)
                    {
                            if (mainWindow.GetType() == typeof(MainWindow))
                            {
                                main_frame = (mainWindow as MainWindow).frame1;
                            }
                    }
			// The text page is saved only when it is what frame1 currently shows, so home_Click
			// can restore it with its progress intact.
			if(global_data.main_frame_content == "scanning_text"){
			   global_data.scanning_content = main_frame.Content ;
			}
			// While a scan is running, the existing image-view content is reused so its progress
			// continues. After a stop or completion, a fresh scanning_imageview is built and
			// display_results fills it. Values other than "yes" or "no" leave the frame unchanged.
			if(global_data.is_stopped=="no" && global_data.is_completed=="no")
			{ 
				main_frame.Content = global_data.scanning_image_content;
		    }
			else if(global_data.is_stopped=="yes" || global_data.is_completed == "yes"){
			   global_data.scanning_image_obj.Content = null;
		              global_data.scanning_image_obj.Close();
                              scanning_imageview temp_imageview = new scanning_imageview();
			      temp_imageview.display_results();
                              global_data.scanning_image_obj = temp_imageview;
                              global_data.scanning_image_content = temp_imageview.Content;
			   main_frame.Content = global_data.scanning_image_content;
			}
		    // Recorded even when neither branch ran, so later handlers treat the image view as the
		    // current page.
		    global_data.main_frame_content = "scanning_imageview";
                    
                }

                 //Event when Home button is pressed
                internal void home_Click(object sender, RoutedEventArgs e)
                {
                    // Mirrors image_view_Click in the other direction, switching from the image
                    // view back to the text scanning page.
                    Frame main_frame=null;

                    foreach (Window mainWindow in Application.Current.Windows)
                    {
                            if (mainWindow.GetType() == typeof(MainWindow))
                            {
                                main_frame = (mainWindow as MainWindow).frame1;

                            }
                    }
			// The image-view page is saved only when it is on screen, so switching back later
			// keeps its state.
			if(global_data.main_frame_content == "scanning_imageview") {
			   global_data.scanning_image_content = main_frame.Content;
			}
                    	// During a scan, the saved text page is restored. After a stop or
                    	// completion, a new scanning window is built, filled by display_results,
                    	// and stored as the current text page.
                    	if(global_data.is_stopped=="no" && global_data.is_completed=="no" )
			{
				main_frame.Content = global_data.scanning_content;
			}
			else if(global_data.is_stopped=="yes" || global_data.is_completed == "yes"){
			   global_data.scanning_text_obj.Content = null;
		              global_data.scanning_text_obj.Close();
                              scanning temp_scanning = new scanning();
			      temp_scanning.display_results();
                              global_data.scanning_text_obj = temp_scanning;
                              global_data.scanning_content = temp_scanning.Content;
			   main_frame.Content = global_data.scanning_content;
			}
			// The frame is now marked as the text page, and the image-view button stays visible so
			// the user can switch back.
			global_data.main_frame_content = "scanning_text";
		     image_view.Visibility = Visibility.Visible;
		  }
    }
}
