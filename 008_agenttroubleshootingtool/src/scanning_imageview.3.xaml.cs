/*
 * Runs the distribution-server connectivity check and the WMI check for the scanning window on
 * BackgroundWorker threads. http_distbw_DoWork reads the agent's distribution settings from the
 * registry and asks the running service and its utility for a JSON verdict. It turns that verdict
 * into one status row per server address in global_data.dist_http, each marked Success or Failed.
 * Its outcome goes through e.Result to http_distbw_RunCompleted, which copies it into the shared
 * Result field. wmiWorker_DoWork starts a second worker, polls that same field until it reads
 * Success or Failure, and clears it afterwards, and wmiWorker_RunCompleted then updates the tree
 * and result views and starts the next scan step.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.Eventing.Reader;
using System.Linq;
using System.Management;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.ServiceProcess;
using System.Threading;
using System.Web.Script.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;

namespace agent_troubleshooting_tool
{
	/// <summary>
	/// Interaction logic for scanning_imageview.xaml
	/// </summary>
	public partial class scanning_imageview : Window, IComponentConnector
	{
		private void http_distbw_DoWork(object Sender, DoWorkEventArgs e)
		{
			Logger.DEBUGMSG("@@@@ Inside http_distbw_DoWork @@@@ ", new object[0]);
			string distributionLastAccessName = null;
			string distributionServerPort = null;
			string distributionServerProtocol = null;
			string errorString = null;
			string enableDistributionServer = null;
			string distributionEnabled = null;
			// In JSON-load mode the "enabled" flag of the component list is read, and it is only
			// used to decide whether to log the JSON-loading message.
			if (global_data.IsLoadFromJson)
			{
				distributionEnabled = global_data.swcomplist["Distribution_Server_Connectivity"]["enabled"];
				if (distributionEnabled.CompareTo("no") != 0)
				{
					Logger.USERMSG("Loading DS data from Json...", new object[0]);
				}
			}
			try
			{
				int connectionStatus = 0;
				Registry_Oper registry_Oper = new Registry_Oper();
				string key = "ZenvaTix\\DesktopCentral\\DCAgent";
				registry_Oper = new Registry_Oper();
				key = "ZenvaTix\\DesktopCentral\\DCAgent";
				// The check runs only when this value is exactly "yes". A missing value leaves
				// enableDistributionServer null, which falls to the Disabled branch below.
				Hashtable hashtable = registry_Oper.Enumerate_Key(key, "EnableDistributionServer");
				foreach (DictionaryEntry dictionaryEntry in hashtable)
				{
					if (dictionaryEntry.Key.ToString() == "EnableDistributionServer")
					{
						enableDistributionServer = dictionaryEntry.Value.ToString();
					}
				}
				hashtable.Clear();
				string response;
				Dictionary<string, object> errorInfo;
				Dictionary<string, object> bannerInfo;
				Dictionary<string, object> lastAccessInfo;
				Dictionary<string, object> serverNameInfo;
				Dictionary<string, object> serverIPAddressInfo;
				Dictionary<string, object> serverFlatNameInfo;
				Dictionary<string, object> serverSecIPAddressInfo;
				string lastAccessName;
				string lastAccessError;
				int? lastAccessCode;
				string serverName;
				string serverNameError;
				int? serverNameCode;
				string serverIPAddress;
				string serverIPAddressError;
				int? serverIPAddressCode;
				string serverFlatName;
				string serverFlatNameError;
				int? serverFlatNameCode;
				string serverSecIPAddress;
				string serverSecIPAddressError;
				int? serverSecIPAddressCode;
				string portKey;
				// The per-address names and errors start as empty strings, so a status row is only
				// emitted later when both a name and an error text have been filled in by the
				// registry or by the utility response.
				if (enableDistributionServer == "yes")
				{
					lastAccessName = "";
					lastAccessError = "";
					serverName = "";
					serverNameError = "";
					serverIPAddress = "";
					serverIPAddressError = "";
					serverFlatName = "";
					serverFlatNameError = "";
					serverSecIPAddress = "";
					serverSecIPAddressError = "";
					lastAccessCode = null;
					serverNameCode = null;
					serverIPAddressCode = null;
					serverFlatNameCode = null;
					serverSecIPAddressCode = null;
					// Every path through this body reaches a break, so it runs at most one pass.
					// If cancellation is already pending it runs none, connectionStatus stays 0
					// and the result becomes Failure.
					while (!this.http_distbw.CancellationPending)
					{
						global_data.dist_isavailable = "yes";
						portKey = null;
						registry_Oper = new Registry_Oper();
						key = "ZenvaTix\\DesktopCentral\\DCAgent\\ServerInfo";
						hashtable = registry_Oper.Enumerate_Key(key, "Distribution");
						new http_oper();
						foreach (DictionaryEntry serverEntry in hashtable)
						{
							// Every value under the ServerInfo key is copied as a key/value pair
							// into distserver_info, not only the distribution entries.
							global_data.distserver_info.SyncAdd(new object[]
							{
								serverEntry.Key.ToString(),
								serverEntry.Value.ToString()
							});
						}
						// The protocol picks which registry value holds the port: "https" selects
						// the secure port name and "http" the plain one. Any other protocol leaves
						// portKey null, no entry matches it, and distributionServerPort stays
						// null.
						foreach (DictionaryEntry protocolEntry in hashtable)
						{
							if (protocolEntry.Key.ToString() == "DistributionServerProtocol")
							{
								distributionServerProtocol = protocolEntry.Value.ToString();
								if (distributionServerProtocol == "https")
								{
									portKey = "DistributionServerSecurePort";
								}
								else if (distributionServerProtocol == "http")
								{
									portKey = "DistributionServerPort";
								}
							}
						}
						// These registry values are only the fallback; a successful utility
						// response below overwrites each address that it reports.
						foreach (DictionaryEntry addressEntry in hashtable)
						{
							if (addressEntry.Key.ToString() == "DistributionLastAccessName")
							{
								lastAccessName = addressEntry.Value.ToString();
							}
							if (addressEntry.Key.ToString() == "DistributionServerName")
							{
								serverName = addressEntry.Value.ToString();
							}
							if (addressEntry.Key.ToString() == "DistributionServerIPAddress")
							{
								serverIPAddress = addressEntry.Value.ToString();
							}
							if (addressEntry.Key.ToString() == "DistributionServerFlatName")
							{
								serverFlatName = addressEntry.Value.ToString();
							}
							if (addressEntry.Key.ToString() == "DistributionServerSecIPAddress")
							{
								serverSecIPAddress = addressEntry.Value.ToString();
							}
							if (addressEntry.Key.ToString() == portKey)
							{
								distributionServerPort = addressEntry.Value.ToString();
							}
						}
						if (global_data.isServiceRunning())
						{
							// The service is signalled with control code 214 before the utility's
							// "-dist" output is read, so the utility's answer follows that
							// request.
							global_data.SendControlCodeToService(214);
							response = global_data.getResponseFromATTUtil("-dist");
							if (response != null)
							{
								// If the response does not parse into a dictionary, nothing is set
								// here, connectionStatus stays 0 and the run ends as Failure.
								Dictionary<string, object> responseData = global_data.Parse(response) as Dictionary<string, object>;
								if (responseData != null)
								{
									errorInfo = (responseData.ContainsKey("Error") ? (responseData["Error"] as Dictionary<string, object>) : null);
									bannerInfo = (responseData.ContainsKey("AuthParamBannerInfo") ? (responseData["AuthParamBannerInfo"] as Dictionary<string, object>) : null);
									if (bannerInfo != null)
									{
										// A missing error level counts as 0 and missing flags
										// count as false.
										global_data.DSAuthParamBannerErrorLevel = ((!bannerInfo.ContainsKey("AuthParamBannerErrorLevel")) ? 0U : Convert.ToUInt32(bannerInfo["AuthParamBannerErrorLevel"]));
										global_data.IsCSRPresent = (bannerInfo.ContainsKey("isCSRPresent") && Convert.ToBoolean(bannerInfo["isCSRPresent"]));
										global_data.IsAuthTokenPresent = (bannerInfo.ContainsKey("isAuthTokenPresent") && Convert.ToBoolean(bannerInfo["isAuthTokenPresent"]));
									}
									// A top-level Error object overrides every per-address result:
									// the same message goes into all five error fields and into
									// errors["dist"], so each address that has a name gets a
									// Failed row.
									if (errorInfo != null)
									{
										errorString = (errorInfo.ContainsKey("ErrorString") ? (errorInfo["ErrorString"] as string) : "Unknown error from TSToolUtil");
										e.Result = "Failure";
										global_data.errors["dist"] = errorString;
										lastAccessError = errorString;
										serverNameError = errorString;
										serverIPAddressError = errorString;
										serverFlatNameError = errorString;
										serverSecIPAddressError = errorString;
										connectionStatus = 0;
									}
									else
									{
										// Each address section may be missing. When a section is
										// present, its Name replaces the registry value, even with
										// null.
										lastAccessInfo = (responseData.ContainsKey("DSLastAccessName") ? (responseData["DSLastAccessName"] as Dictionary<string, object>) : null);
										serverNameInfo = (responseData.ContainsKey("DSServerName") ? (responseData["DSServerName"] as Dictionary<string, object>) : null);
										serverIPAddressInfo = (responseData.ContainsKey("DSServerIPAddress") ? (responseData["DSServerIPAddress"] as Dictionary<string, object>) : null);
										serverFlatNameInfo = (responseData.ContainsKey("DSServerFlatName") ? (responseData["DSServerFlatName"] as Dictionary<string, object>) : null);
										serverSecIPAddressInfo = (responseData.ContainsKey("DSServerSecIPAddress") ? (responseData["DSServerSecIPAddress"] as Dictionary<string, object>) : null);
										if (lastAccessInfo != null)
										{
											lastAccessName = (lastAccessInfo.ContainsKey("Name") ? (lastAccessInfo["Name"] as string) : null);
											lastAccessError = (lastAccessInfo.ContainsKey("ErrorString") ? (lastAccessInfo["ErrorString"] as string) : null);
											// A missing ErrorCode counts as 0. connectionStatus is
											// the sum of all codes, so codes 1, 0, 0, 1, 0 give 2
											// and the run reports Success, while all zeros report
											// Failure.
											lastAccessCode = (lastAccessInfo.ContainsKey("ErrorCode") ? new int?(Convert.ToInt32(lastAccessInfo["ErrorCode"])) : new int?(0));
											connectionStatus += lastAccessCode.GetValueOrDefault();
										}
										if (serverNameInfo != null)
										{
											serverName = (serverNameInfo.ContainsKey("Name") ? (serverNameInfo["Name"] as string) : null);
											serverNameError = (serverNameInfo.ContainsKey("ErrorString") ? (serverNameInfo["ErrorString"] as string) : null);
											serverNameCode = (serverNameInfo.ContainsKey("ErrorCode") ? new int?(Convert.ToInt32(serverNameInfo["ErrorCode"])) : new int?(0));
											connectionStatus += serverNameCode.GetValueOrDefault();
										}
										if (serverIPAddressInfo != null)
										{
											serverIPAddress = (serverIPAddressInfo.ContainsKey("Name") ? (serverIPAddressInfo["Name"] as string) : null);
											serverIPAddressError = (serverIPAddressInfo.ContainsKey("ErrorString") ? (serverIPAddressInfo["ErrorString"] as string) : null);
											serverIPAddressCode = (serverIPAddressInfo.ContainsKey("ErrorCode") ? new int?(Convert.ToInt32(serverIPAddressInfo["ErrorCode"])) : new int?(0));
											connectionStatus += serverIPAddressCode.GetValueOrDefault();
										}
										if (serverFlatNameInfo != null)
										{
											serverFlatName = (serverFlatNameInfo.ContainsKey("Name") ? (serverFlatNameInfo["Name"] as string) : null);
											serverFlatNameError = (serverFlatNameInfo.ContainsKey("ErrorString") ? (serverFlatNameInfo["ErrorString"] as string) : null);
											serverFlatNameCode = (serverFlatNameInfo.ContainsKey("ErrorCode") ? new int?(Convert.ToInt32(serverFlatNameInfo["ErrorCode"])) : new int?(0));
											connectionStatus += serverFlatNameCode.GetValueOrDefault();
										}
										if (serverSecIPAddressInfo != null)
										{
											serverSecIPAddress = (serverSecIPAddressInfo.ContainsKey("Name") ? (serverSecIPAddressInfo["Name"] as string) : null);
											serverSecIPAddressError = (serverSecIPAddressInfo.ContainsKey("ErrorString") ? (serverSecIPAddressInfo["ErrorString"] as string) : null);
											serverSecIPAddressCode = (serverSecIPAddressInfo.ContainsKey("ErrorCode") ? new int?(Convert.ToInt32(serverSecIPAddressInfo["ErrorCode"])) : new int?(0));
											connectionStatus += serverSecIPAddressCode.GetValueOrDefault();
										}
									}
								}
							}
							else
							{
								Logger.USERMSG("No response received from the TS Tool utility.", new object[0]);
								e.Result = "Failure";
								errorString = "No response received from the TS Tool utility.";
								global_data.errors["dist"] = errorString;
								lastAccessError = errorString;
								serverNameError = errorString;
								serverIPAddressError = errorString;
								serverFlatNameError = errorString;
								serverSecIPAddressError = errorString;
								connectionStatus = 0;
							}
						}
						else
						{
							Logger.USERMSG("Service is not running; unable to verify DS connectivity.", new object[0]);
							e.Result = "Failure";
							errorString = "Service is not running; unable to verify DS connectivity.";
							global_data.errors["dist"] = errorString;
							lastAccessError = errorString;
							serverNameError = errorString;
							serverIPAddressError = errorString;
							serverFlatNameError = errorString;
							serverSecIPAddressError = errorString;
							connectionStatus = 0;
						}
						// A row is added only when both the address and its error text are
						// non-empty. The error text is passed along as the row message even when
						// the code marks success.
						if (!string.IsNullOrEmpty(lastAccessName) && !string.IsNullOrEmpty(lastAccessError))
						{
							// On the failure paths above the code fields are still null, so
							// GetValueOrDefault passes 0 and the row is recorded as Failed.
							this.Http_distbw_successorfailureStatusUpdate("DistributionLastAccessName", lastAccessName, distributionServerPort, distributionServerProtocol, lastAccessError, lastAccessCode.GetValueOrDefault());
						}
						if (!string.IsNullOrEmpty(serverName) && !string.IsNullOrEmpty(serverNameError))
						{
							this.Http_distbw_successorfailureStatusUpdate("DistributionServerName", serverName, distributionServerPort, distributionServerProtocol, serverNameError, serverNameCode.GetValueOrDefault());
						}
						if (!string.IsNullOrEmpty(serverIPAddress) && !string.IsNullOrEmpty(serverIPAddressError))
						{
							this.Http_distbw_successorfailureStatusUpdate("DistributionServerIPAddress", serverIPAddress, distributionServerPort, distributionServerProtocol, serverIPAddressError, serverIPAddressCode.GetValueOrDefault());
						}
						if (!string.IsNullOrEmpty(serverFlatName) && !string.IsNullOrEmpty(serverFlatNameError))
						{
							this.Http_distbw_successorfailureStatusUpdate("DistributionServerFlatName", serverFlatName, distributionServerPort, distributionServerProtocol, serverFlatNameError, serverFlatNameCode.GetValueOrDefault());
						}
						if (!string.IsNullOrEmpty(serverSecIPAddress) && !string.IsNullOrEmpty(serverSecIPAddressError))
						{
							this.Http_distbw_successorfailureStatusUpdate("DistributionServerSecIPAddress", serverSecIPAddress, distributionServerPort, distributionServerProtocol, serverSecIPAddressError, serverSecIPAddressCode.GetValueOrDefault());
							break;
						}
						break;
					}
					// A total of 0 means no address reported a nonzero code. errors["dist"] is
					// only replaced while it still holds "Unknown", so a message set earlier in
					// this run is kept.
					if (connectionStatus == 0)
					{
						e.Result = "Failure";
						if (global_data.errors["dist"] == "Unknown")
						{
							global_data.errors["dist"] = errorString ?? "The attempt to connect to the server failed.";
						}
					}
					else
					{
						e.Result = "Success";
					}
					hashtable.Clear();
				}
				else
				{
					// Any value other than "yes" marks the distribution server as unavailable and
					// reports Disabled instead of Failure.
					global_data.dist_isavailable = "no";
					e.Result = "Disabled";
				}
			}
			catch (Exception ex)
			{
				// errorString is still null if the exception is thrown before any error string is
				// assigned. In that case the exception message is used instead.
				errorString = errorString ?? ex.Message;
				if (errorString.CompareTo("Connection established.") != 0)
				{
					e.Result = "Failure";
					global_data.errors["dist"] = errorString;
					global_data.dist_http.SyncAdd(new object[]
					{
						"DistributionLastAccessName",
						distributionLastAccessName,
						distributionServerPort,
						distributionServerProtocol,
						"Failed",
						errorString,
						global_data.GetDcCommunicationKbLinks(errorString)
					});
				}
				else
				{
					e.Result = "Success";
				}
				Logger.USERMSG("http_distbw_DoWork -> Exception occrued : {0} ", new object[]
				{
					ex.Message
				});
			}
		}

		/// <summary>
		/// Errorcode 1 alone counts as success, and every other value, including 0, is recorded as
		/// Failed. Success rows hold six items, while Failed rows hold a seventh item: the help
		/// links looked up from the error text. Readers of dist_http must handle both lengths.
		/// </summary>
		public void Http_distbw_successorfailureStatusUpdate(string ServerColoumn, string Serveraddress, string Port, string Protocol, string Error_string, int Errorcode)
		{
			try
			{
				if (Errorcode == 1)
				{
					global_data.dist_http.SyncAdd(new object[]
					{
						ServerColoumn,
						Serveraddress,
						Port,
						Protocol,
						"Success",
						Error_string
					});
				}
				else
				{
					global_data.dist_http.SyncAdd(new object[]
					{
						ServerColoumn,
						Serveraddress,
						Port,
						Protocol,
						"Failed",
						Error_string,
						global_data.GetDcCommunicationKbLinks(Error_string)
					});
				}
			}
			catch (Exception ex)
			{
				Logger.USERMSG("Http_dcbw_successorfailureStatusUpdate : Exception occured ->" + ex.Message, new object[0]);
			}
		}

		/// <summary>
		/// Only the three known outcomes are copied into Result. A cancelled run, an errored run or
		/// any other value leaves Result unchanged, so a worker polling it keeps waiting.
		/// </summary>
		private void http_distbw_RunCompleted(object Sender, RunWorkerCompletedEventArgs e)
		{
			if (!e.Cancelled && e.Error == null)
			{
				if (e.Result.ToString() == "Success")
				{
					this.Result = "Success";
				}
				else if (e.Result.ToString() == "Failure")
				{
					this.Result = "Failure";
				}
				else if (e.Result.ToString() == "Disabled")
				{
					this.Result = "Disabled";
				}
			}
		}

		/// <summary>
		/// Runs on its own worker thread and starts wmibw, then waits for the shared Result field
		/// to become Success or Failure.
		/// </summary>
		private void wmiWorker_DoWork(object Sender, DoWorkEventArgs e)
		{
			try
			{
				// The handlers are attached here, each time this method runs, before the inner
				// worker is started.
				this.wmibw.WorkerSupportsCancellation = true;
				this.wmibw.DoWork += this.wmibw_DoWork;
				this.wmibw.RunWorkerCompleted += this.wmibw_RunCompleted;
				this.wmibw.RunWorkerAsync();
				while (true)
				{
					if (this.wmiWorker.CancellationPending)
					{
						e.Cancel = true;
						return;
					}
					// In JSON-load mode the loop polls without sleeping; otherwise it checks every
					// two seconds. Cancelling wmiWorker is noticed only at the top of each pass.
					if (!global_data.IsLoadFromJson)
					{
						Thread.Sleep(2000);
					}
					if (this.Result == "Success")
					{
						break;
					}
					if (this.Result == "Failure")
					{
						e.Result = "Failure";
						// Result is reset to null on both exits so a later check that polls the
						// same field does not see this outcome.
						this.Result = null;
						return;
					}
				}
				e.Result = "Success";
				this.Result = null;
			}
			catch (Exception ex)
			{
				Logger.USERMSG(ex.Message, new object[0]);
				e.Result = "Failure";
			}
		}

		/// <summary>
		/// A cancelled run passes the cancellation on to the inner wmibw worker and changes no UI.
		/// </summary>
		private void wmiWorker_RunCompleted(object Sender, RunWorkerCompletedEventArgs e)
		{
			if (e.Cancelled)
			{
				this.wmibw.CancelAsync();
				return;
			}
			if (e.Result.ToString() == "Success")
			{
				// The UI is updated and the scan moves on only while global_data.is_stopped is
				// "no". A stopped scan leaves the WMI entry unchanged and does not start the next
				// component.
				if (global_data.is_stopped == "no")
				{
					this.update_treeViewIconValue("wmi", "Success");
					this.update_result_inUI("wmi", "Success");
					this.scan_nextComponent();
					return;
				}
			}
			else if (e.Result.ToString() == "Failure" && global_data.is_stopped == "no")
			{
				this.update_treeViewIconValue("wmi", "Failure");
				this.update_result_inUI("wmi", "Failure");
				this.scan_nextComponent();
			}
		}
	}
}
