/*
 * Runs the distribution server and WMI connectivity checks on background workers for a WPF
 * scanning window. http_distbw_DoWork reads the agent's registry to see whether the distribution
 * server is enabled and gathers its address values. It then asks a service-backed utility for a
 * result per address and adds one row per address to global_data.dist_http through
 * Http_distbw_successorfailureStatusUpdate. http_distbw_RunCompleted copies the outcome into the
 * shared Result field. wmiWorker_DoWork starts wmibw and polls that same field until it reads
 * Success or Failure. wmiWorker_RunCompleted then updates the tree view and result UI and advances
 * the scan.
 */
using global::System;
using global::System.CodeDom.Compiler;
using global::System.Collections;
using global::System.Collections.Generic;
using global::System.ComponentModel;
using global::System.Diagnostics;
using global::System.Diagnostics.CodeAnalysis;
using global::System.Dynamic;
using global::System.Globalization;
using global::System.IO;
using global::System.Linq;
using global::System.Net;
using global::System.Net.NetworkInformation;
using global::System.Net.Sockets;
using global::System.Runtime.CompilerServices;
using global::System.Runtime.InteropServices;
using global::System.ServiceProcess;
using global::System.Threading;
using global::System.Windows;
using global::System.Windows.Controls;
using global::System.Windows.Data;
using global::System.Windows.Documents;
using global::System.Windows.Forms;
using global::System.Windows.Input;
using global::System.Windows.Interop;
using global::System.Windows.Markup;
using global::System.Windows.Media;
using global::System.Windows.Media.Animation;
using global::Microsoft.CSharp.RuntimeBinder;
using global::agent_troubleshooting_tool;
namespace agent_troubleshooting_tool
{
	public partial class scanning_imageview : Window, IComponentConnector
	{
		/// <summary>
		/// Runs on the http_distbw worker thread and leaves "Success", "Failure" or "Disabled" in
		/// e.Result for http_distbw_RunCompleted to read.
		/// </summary>
		private void http_distbw_DoWork(object Sender, DoWorkEventArgs e)
		{
			Logger.DEBUGMSG("@@@@ Inside http_distbw_DoWork @@@@ ", new object[0]);
			string port = null;
			string protocol = null;
			string errorMessage = null;
			string dsEnabled = null;
			string jsonEnabled = null;
			// The JSON flag only decides whether the loading message is logged. The connectivity
			// check below runs either way.
			if (global_data.IsLoadFromJson)
			{
				jsonEnabled = global_data.swcomplist["Distribution_Server_Connectivity"]["enabled"];
				if (jsonEnabled.CompareTo("no") != 0)
				{
					Logger.USERMSG("Loading DS data from Json...", new object[0]);
				}
			}
			try
			{
				// Adds up the ErrorCode of every address entry in the utility response. A total of
				// zero at the end means Failure, and any other total means Success.
				int resultSum = 0;
				Registry_Oper registry_Oper = new Registry_Oper();
				string subkey = "ZenvaTix\\DesktopCentral\\DCAgent";
				registry_Oper = new Registry_Oper();
				subkey = "ZenvaTix\\DesktopCentral\\DCAgent";
				// dsEnabled stays null when the registry value is absent. Only the exact string
				// "yes" runs the check, and every other value takes the "Disabled" branch.
				Hashtable hashtable = registry_Oper.Enumerate_Key(subkey, "EnableDistributionServer");
				foreach (DictionaryEntry enableEntry in hashtable)
				{
					if (enableEntry.Key.ToString() == "EnableDistributionServer")
					{
						dsEnabled = enableEntry.Value.ToString();
					}
				}
				hashtable.Clear();
				if (dsEnabled == "yes")
				{
					string lastAccessName = "";
					string lastAccessError = "";
					string serverName = "";
					string serverNameError = "";
					string serverIP = "";
					string serverIPError = "";
					string flatName = "";
					string flatNameError = "";
					string secIP = "";
					string secIPError = "";
					int? lastAccessCode = null;
					int? serverNameCode = null;
					int? serverIPCode = null;
					int? flatNameCode = null;
					int? secIPCode = null;
					// The body always ends in break, so it runs at most once. If cancellation is
					// already pending, the body is skipped, resultSum stays 0 and the result
					// becomes Failure.
					while (!http_distbw.CancellationPending)
					{
						global_data.dist_isavailable = "yes";
						string portKey = null;
						registry_Oper = new Registry_Oper();
						subkey = "ZenvaTix\\DesktopCentral\\DCAgent\\ServerInfo";
						hashtable = registry_Oper.Enumerate_Key(subkey, "Distribution");
						http_oper http_oper = new http_oper();
						foreach (DictionaryEntry infoEntry in hashtable)
						{
							// Every entry returned from ServerInfo is appended to distserver_info
							// as a key/value pair, before any filtering by name.
							global_data.distserver_info.SyncAdd(new object[]
							{
								infoEntry.Key.ToString(),
								infoEntry.Value.ToString()
							});
						}
						// The protocol decides which registry value holds the port: "https" uses
						// the secure port value and "http" the plain one. For any other protocol
						// portKey stays null, no key matches it, and port stays null.
						foreach (DictionaryEntry protocolEntry in hashtable)
						{
							if (protocolEntry.Key.ToString() == "DistributionServerProtocol")
							{
								protocol = protocolEntry.Value.ToString();
								if (protocol == "https")
								{
									portKey = "DistributionServerSecurePort";
								}
								else if (protocol == "http")
								{
									portKey = "DistributionServerPort";
								}
							}
						}
						// These registry values are defaults. A valid utility response below
						// replaces them per address, including with null when its Name is missing.
						foreach (DictionaryEntry valueEntry in hashtable)
						{
							if (valueEntry.Key.ToString() == "DistributionLastAccessName")
							{
								lastAccessName = valueEntry.Value.ToString();
							}
							if (valueEntry.Key.ToString() == "DistributionServerName")
							{
								serverName = valueEntry.Value.ToString();
							}
							if (valueEntry.Key.ToString() == "DistributionServerIPAddress")
							{
								serverIP = valueEntry.Value.ToString();
							}
							if (valueEntry.Key.ToString() == "DistributionServerFlatName")
							{
								flatName = valueEntry.Value.ToString();
							}
							if (valueEntry.Key.ToString() == "DistributionServerSecIPAddress")
							{
								secIP = valueEntry.Value.ToString();
							}
							if (valueEntry.Key.ToString() == portKey)
							{
								port = valueEntry.Value.ToString();
							}
						}
						// The utility is only consulted while the service runs. Control code 214
						// is sent first, then the "-dist" output is read.
						if (global_data.isServiceRunning())
						{
							global_data.SendControlCodeToService(214);
							string responseFromATTUtil = global_data.getResponseFromATTUtil("-dist");
							if (responseFromATTUtil != null)
							{
								// If the output does not parse to a dictionary, nothing below
								// changes. The addresses keep their registry values with empty
								// errors, so no rows are added and resultSum stays 0.
								Dictionary<string, object> response = global_data.Parse(responseFromATTUtil) as Dictionary<string, object>;
								if (response != null)
								{
									Dictionary<string, object> errorInfo = response.ContainsKey("Error") ? (response["Error"] as Dictionary<string, object>) : null;
									Dictionary<string, object> bannerInfo = response.ContainsKey("AuthParamBannerInfo") ? (response["AuthParamBannerInfo"] as Dictionary<string, object>) : null;
									if (bannerInfo != null)
									{
										// A missing key gives 0 for the error level and false for
										// both presence flags.
										global_data.DSAuthParamBannerErrorLevel = (bannerInfo.ContainsKey("AuthParamBannerErrorLevel") ? Convert.ToUInt32(bannerInfo["AuthParamBannerErrorLevel"]) : 0u);
										global_data.IsCSRPresent = (bannerInfo.ContainsKey("isCSRPresent") && Convert.ToBoolean(bannerInfo["isCSRPresent"]));
										global_data.IsAuthTokenPresent = (bannerInfo.ContainsKey("isAuthTokenPresent") && Convert.ToBoolean(bannerInfo["isAuthTokenPresent"]));
									}
									// A top-level "Error" object overrides every per-address
									// result. Each address gets the same message and resultSum is
									// reset to 0, so the outcome is Failure.
									if (errorInfo != null)
									{
										// A present ErrorString that is not a string becomes null
										// through the as-cast.
										errorMessage = (errorInfo.ContainsKey("ErrorString") ? (errorInfo["ErrorString"] as string) : "Unknown error from TSToolUtil");
										e.Result = "Failure";
										global_data.errors["dist"] = errorMessage;
										lastAccessError = errorMessage;
										serverNameError = errorMessage;
										serverIPError = errorMessage;
										flatNameError = errorMessage;
										secIPError = errorMessage;
										resultSum = 0;
									}
									else
									{
										// Each DS* object carries Name, ErrorString and ErrorCode.
										// A missing ErrorCode counts as 0, and a missing Name or
										// ErrorString becomes null, which suppresses that
										// address's row.
										Dictionary<string, object> lastAccessInfo = response.ContainsKey("DSLastAccessName") ? (response["DSLastAccessName"] as Dictionary<string, object>) : null;
										Dictionary<string, object> serverNameInfo = response.ContainsKey("DSServerName") ? (response["DSServerName"] as Dictionary<string, object>) : null;
										Dictionary<string, object> serverIPInfo = response.ContainsKey("DSServerIPAddress") ? (response["DSServerIPAddress"] as Dictionary<string, object>) : null;
										Dictionary<string, object> flatNameInfo = response.ContainsKey("DSServerFlatName") ? (response["DSServerFlatName"] as Dictionary<string, object>) : null;
										Dictionary<string, object> secIPInfo = response.ContainsKey("DSServerSecIPAddress") ? (response["DSServerSecIPAddress"] as Dictionary<string, object>) : null;
										if (lastAccessInfo != null)
										{
											lastAccessName = (lastAccessInfo.ContainsKey("Name") ? (lastAccessInfo["Name"] as string) : null);
											lastAccessError = (lastAccessInfo.ContainsKey("ErrorString") ? (lastAccessInfo["ErrorString"] as string) : null);
											lastAccessCode = (lastAccessInfo.ContainsKey("ErrorCode") ? new int?(Convert.ToInt32(lastAccessInfo["ErrorCode"])) : new int?(0));
											// Example: codes 1, 0, 0, 1, 0 give a resultSum of 2,
											// which is Success. All five codes 0 give 0, which is
											// Failure.
											resultSum += lastAccessCode.GetValueOrDefault();
										}
										if (serverNameInfo != null)
										{
											serverName = (serverNameInfo.ContainsKey("Name") ? (serverNameInfo["Name"] as string) : null);
											serverNameError = (serverNameInfo.ContainsKey("ErrorString") ? (serverNameInfo["ErrorString"] as string) : null);
											serverNameCode = (serverNameInfo.ContainsKey("ErrorCode") ? new int?(Convert.ToInt32(serverNameInfo["ErrorCode"])) : new int?(0));
											resultSum += serverNameCode.GetValueOrDefault();
										}
										if (serverIPInfo != null)
										{
											serverIP = (serverIPInfo.ContainsKey("Name") ? (serverIPInfo["Name"] as string) : null);
											serverIPError = (serverIPInfo.ContainsKey("ErrorString") ? (serverIPInfo["ErrorString"] as string) : null);
											serverIPCode = (serverIPInfo.ContainsKey("ErrorCode") ? new int?(Convert.ToInt32(serverIPInfo["ErrorCode"])) : new int?(0));
											resultSum += serverIPCode.GetValueOrDefault();
										}
										if (flatNameInfo != null)
										{
											flatName = (flatNameInfo.ContainsKey("Name") ? (flatNameInfo["Name"] as string) : null);
											flatNameError = (flatNameInfo.ContainsKey("ErrorString") ? (flatNameInfo["ErrorString"] as string) : null);
											flatNameCode = (flatNameInfo.ContainsKey("ErrorCode") ? new int?(Convert.ToInt32(flatNameInfo["ErrorCode"])) : new int?(0));
											resultSum += flatNameCode.GetValueOrDefault();
										}
										if (secIPInfo != null)
										{
											secIP = (secIPInfo.ContainsKey("Name") ? (secIPInfo["Name"] as string) : null);
											secIPError = (secIPInfo.ContainsKey("ErrorString") ? (secIPInfo["ErrorString"] as string) : null);
											secIPCode = (secIPInfo.ContainsKey("ErrorCode") ? new int?(Convert.ToInt32(secIPInfo["ErrorCode"])) : new int?(0));
											resultSum += secIPCode.GetValueOrDefault();
										}
									}
								}
							}
							else
							{
								// A null utility response marks every known address as failed with
								// this message.
								Logger.USERMSG("No response received from the TS Tool utility.", new object[0]);
								e.Result = "Failure";
								errorMessage = "No response received from the TS Tool utility.";
								global_data.errors["dist"] = errorMessage;
								lastAccessError = errorMessage;
								serverNameError = errorMessage;
								serverIPError = errorMessage;
								flatNameError = errorMessage;
								secIPError = errorMessage;
								resultSum = 0;
							}
						}
						else
						{
							// Without the running service, the codes stay null and become 0 below,
							// so each registry-known address is reported as Failed.
							Logger.USERMSG("Service is not running; unable to verify DS connectivity.", new object[0]);
							e.Result = "Failure";
							errorMessage = "Service is not running; unable to verify DS connectivity.";
							global_data.errors["dist"] = errorMessage;
							lastAccessError = errorMessage;
							serverNameError = errorMessage;
							serverIPError = errorMessage;
							flatNameError = errorMessage;
							secIPError = errorMessage;
							resultSum = 0;
						}
						// A row is added only when both the address and its error string are
						// non-empty. A null code is passed as 0, which
						// Http_distbw_successorfailureStatusUpdate records as Failed.
						if (!string.IsNullOrEmpty(lastAccessName) && !string.IsNullOrEmpty(lastAccessError))
						{
							Http_distbw_successorfailureStatusUpdate("DistributionLastAccessName", lastAccessName, port, protocol, lastAccessError, lastAccessCode.GetValueOrDefault());
						}
						if (!string.IsNullOrEmpty(serverName) && !string.IsNullOrEmpty(serverNameError))
						{
							Http_distbw_successorfailureStatusUpdate("DistributionServerName", serverName, port, protocol, serverNameError, serverNameCode.GetValueOrDefault());
						}
						if (!string.IsNullOrEmpty(serverIP) && !string.IsNullOrEmpty(serverIPError))
						{
							Http_distbw_successorfailureStatusUpdate("DistributionServerIPAddress", serverIP, port, protocol, serverIPError, serverIPCode.GetValueOrDefault());
						}
						if (!string.IsNullOrEmpty(flatName) && !string.IsNullOrEmpty(flatNameError))
						{
							Http_distbw_successorfailureStatusUpdate("DistributionServerFlatName", flatName, port, protocol, flatNameError, flatNameCode.GetValueOrDefault());
						}
						if (!string.IsNullOrEmpty(secIP) && !string.IsNullOrEmpty(secIPError))
						{
							Http_distbw_successorfailureStatusUpdate("DistributionServerSecIPAddress", secIP, port, protocol, secIPError, secIPCode.GetValueOrDefault());
						}
						break;
					}
					// errors["dist"] is only overwritten while it still holds "Unknown". When
					// every code was 0 and no message was set, the generic connection message is
					// used.
					if (resultSum == 0)
					{
						e.Result = "Failure";
						if (global_data.errors["dist"] == "Unknown")
						{
							global_data.errors["dist"] = (errorMessage ?? "The attempt to connect to the server failed.");
						}
					}
					else
					{
						e.Result = "Success";
					}
					// After the loop has run, this clears the ServerInfo table. If the loop was
					// skipped, it clears the already-emptied EnableDistributionServer table.
					hashtable.Clear();
				}
				else
				{
					// A disabled server skips all checks and adds no rows to dist_http.
					global_data.dist_isavailable = "no";
					e.Result = "Disabled";
				}
			}
			catch (Exception ex)
			{
				// A message set before the exception is kept in preference to the exception's own
				// message.
				errorMessage = errorMessage ?? ex.Message;
				// A message equal to "Connection established." is treated as success. Any other
				// message adds a single Failed row with a null address and knowledge-base links.
				if (errorMessage.CompareTo("Connection established.") != 0)
				{
					e.Result = "Failure";
					global_data.errors["dist"] = errorMessage;
					global_data.dist_http.SyncAdd(new object[]
					{
						"DistributionLastAccessName",
						null,
						port,
						protocol,
						"Failed",
						errorMessage,
						global_data.GetDcCommunicationKbLinks(errorMessage)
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
		/// Adds one row to dist_http. Only an Errorcode of exactly 1 gives a six-element "Success"
		/// row. Any other value, such as 0, 2 or -1, gives a seven-element "Failed" row whose last
		/// element is built from the error string. Exceptions are logged and not rethrown.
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
		/// Result is updated only when the worker finished without cancellation or an exception.
		/// Any result string other than the three listed leaves Result unchanged.
		/// </summary>
		private void http_distbw_RunCompleted(object Sender, RunWorkerCompletedEventArgs e)
		{
			if (!e.Cancelled && e.Error == null)
			{
				if (e.Result.ToString() == "Success")
				{
					this.Result = "Success";
				}
				else
				{
					if (e.Result.ToString() == "Failure")
					{
						this.Result = "Failure";
					}
					else
					{
						if (e.Result.ToString() == "Disabled")
						{
							this.Result = "Disabled";
						}
					}
				}
			}
		}

		/// <summary>
		/// Subscribes the handlers and starts wmibw, then waits on the shared Result field, which
		/// any of these workers may set.
		/// </summary>
		private void wmiWorker_DoWork(object Sender, DoWorkEventArgs e)
		{
			try
			{
				this.wmibw.WorkerSupportsCancellation = true;
				this.wmibw.DoWork += new DoWorkEventHandler(this.wmibw_DoWork);
				this.wmibw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.wmibw_RunCompleted);
				this.wmibw.RunWorkerAsync();
				while (true)
				{
					bool cancellationPending = this.wmiWorker.CancellationPending;
					if (!cancellationPending)
					{
						// The 2000 ms pause applies only when not loading from JSON. In JSON mode
						// the loop checks again without pausing.
						if (!global_data.IsLoadFromJson)
						{
							Thread.Sleep(2000);
						}
						// Result is reset to null after it is read, so the next check that polls
						// it starts from an empty value. A value of "Disabled" matches neither
						// test, so the loop keeps waiting until it is cancelled.
						if (this.Result == "Success")
						{
							e.Result = "Success";
							this.Result = null;
							break;
						}
						if (this.Result == "Failure")
						{
							e.Result = "Failure";
							this.Result = null;
							break;
						}
					}
					else
					{
						// Setting e.Cancel makes wmiWorker_RunCompleted see Cancelled and pass the
						// cancellation on to wmibw.
						e.Cancel = true;
						break;
					}
				}
			}
			catch (Exception ex)
			{
				// Any exception, including one from starting wmibw, is reported as a WMI failure.
				e.Result = "Failure";
				Logger.USERMSG(ex.Message, new object[0]);
			}
		}

		private void wmiWorker_RunCompleted(object Sender, RunWorkerCompletedEventArgs e)
		{
			bool cancelled = e.Cancelled;
			if (cancelled)
			{
				// Cancellation only stops wmibw. The UI is not updated and the scan does not
				// advance.
				this.wmibw.CancelAsync();
			}
			else
			{
				if (e.Result.ToString() == "Success")
				{
					// The tree view, the result display and the next-component step all require
					// is_stopped to be "no". Otherwise the scan stops at this component.
					if (global_data.is_stopped == "no")
					{
						this.update_treeViewIconValue("wmi", "Success");
						this.update_result_inUI("wmi", "Success");
						this.scan_nextComponent();
					}
				}
				else
				{
					// Both Success and Failure advance the scan, so a failed WMI check does not
					// block the remaining components.
					if (e.Result.ToString() == "Failure" && global_data.is_stopped == "no")
					{
						this.update_treeViewIconValue("wmi", "Failure");
						this.update_result_inUI("wmi", "Failure");
						this.scan_nextComponent();
					}
				}
			}
		}
	}
}
