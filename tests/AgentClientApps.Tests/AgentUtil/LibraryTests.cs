/*
 * Runs xUnit tests over the agent utility library: the file logger's levels, message formatting,
 * rotation and recovery after a failed write, string lookups from a properties file and locale
 * files, agent variables loaded from the registry or a JSON file, epoch time conversion, the HTTP
 * wrapper against a loopback server and proxy, the NetMQ duplex client against a router socket,
 * and the registry and file helpers. Most tests write static GlobalVariables or LoggerUtil fields
 * before calling the code under test, so the tests share that state and each sets the fields its
 * calls read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using AgentUtil;
using NetMQ;
using NetMQ.Sockets;
using Xunit;

namespace AgentClientApps.Tests.AgentUtilTests
{
    public class LoggerTests
    {
        [Fact]
        public void LogLinesGoToThePathAndTheFileRotatesPastItsSize()
        {
            using (TempFolder folder = new TempFolder())
            {
                GlobalVariables.logFilePath = folder.Path + "logs\\";
                GlobalVariables.logFileName = "test_agent.log";
                // Level 2 lets InfoLog through and holds DebugLog back, which the two asserts
                // below check.
                GlobalVariables.agentLogLevel = 2;
                LoggerUtil.initialize();
                LoggerUtil.InfoLog("Copied {0} files", 3);
                LoggerUtil.DebugLog("below the level");
                string log = File.ReadAllText(folder.Path + "logs\\test_agent.log");
                // The argument is substituted, so "Copied {0} files" with 3 gives "Copied 3
                // files", and the entry ends with a bare \n after the bracketed level.
                Assert.Contains("] [ INFO ] Copied 3 files\n", log);
                Assert.DoesNotContain("below the level", log);

                // Appending logFileSize characters pushes the file past its size limit whatever it
                // already held, so the next initialize has a file to rotate.
                File.AppendAllText(folder.Path + "logs\\test_agent.log", new string('x', (int)LoggerUtil.logFileSize));
                // Initialize moves the oversized file to test_agent1.log and starts a new
                // test_agent.log; uninitialize comes before the file reads below.
                LoggerUtil.initialize();
                LoggerUtil.uninitialize();
                Assert.True(new FileInfo(folder.Path + "logs\\test_agent1.log").Length > LoggerUtil.logFileSize);
                // The new file opens with a log entry, not with the x padding.
                Assert.StartsWith("[ ", File.ReadAllText(folder.Path + "logs\\test_agent.log"));
            }
        }

        [Fact]
        public void AMessageWithBracesIsWrittenAsItIs()
        {
            using (TempFolder folder = new TempFolder())
            {
                GlobalVariables.logFilePath = folder.Path;
                GlobalVariables.logFileName = "braces.log";
                GlobalVariables.agentLogLevel = 2;
                LoggerUtil.initialize();
                // One argument and a literal {1} in the message: the expected line keeps {1} as
                // written and puts the argument after a space.
                LoggerUtil.ErrorLog("Failed to scan report{1}.docx", "ScanAttachments");
                LoggerUtil.uninitialize();
                Assert.Contains("[ ERROR ] Failed to scan report{1}.docx ScanAttachments", File.ReadAllText(folder.Path + "braces.log"));
            }
        }

        /// <summary>
        /// Runs the failing call on a thread that stays alive until the other thread has had its
        /// turn (a thread that ends gives up its mutexes), and tells whether that turn ended.
        /// </summary>
        private static bool OtherThreadGetsThrough(Action failing, Action other)
        {
            // The second event keeps the holder thread alive after the failure, so anything it
            // still owns stays owned while the other thread runs.
            using (ManualResetEvent failed = new ManualResetEvent(false))
            using (ManualResetEvent checkedOther = new ManualResetEvent(false))
            {
                // The holder swallows the expected exception, signals, then blocks until the check
                // is done.
                Thread holder = new Thread(() => { try { failing(); } catch (Exception) { } failed.Set(); checkedOther.WaitOne(); });
                holder.Start();
                failed.WaitOne();
                Thread next = new Thread(() => { try { other(); } catch (Exception) { } });
                next.Start();
                // Five seconds bound the wait; false means the other thread had not finished by
                // then.
                bool through = next.Join(5000);
                // Releasing the holder lets it end; the unbounded joins keep both threads from
                // outliving the events that the using blocks dispose.
                checkedOther.Set();
                holder.Join();
                next.Join();
                return through;
            }
        }

        [Fact]
        public void AWriteOrRotationThatFailsLeavesTheLogToTheOtherThreads()
        {
            using (TempFolder folder = new TempFolder())
            {
                GlobalVariables.logFilePath = folder.Path;
                GlobalVariables.logFileName = "shared.log";
                GlobalVariables.agentLogLevel = 2;
                LoggerUtil.initialize();
                string log = folder.Path + "shared.log";

                // A folder standing where the log file goes makes the append throw.
                File.Delete(log);
                // A folder with the log file's name makes the next append to that path throw.
                Directory.CreateDirectory(log);
                // The failing InfoLog runs first; the other thread then removes the folder and
                // must still be able to write to the log.
                Assert.True(OtherThreadGetsThrough(() => LoggerUtil.InfoLog("lost"), () => { Directory.Delete(log); LoggerUtil.InfoLog("written"); }));
                Assert.Contains("written", File.ReadAllText(log));

                // A folder standing where the first backup goes makes the rotation's move throw.
                File.AppendAllText(log, new string('x', (int)LoggerUtil.logFileSize));
                // The log already exceeds logFileSize, so RotateLog tries to move it to
                // shared1.log, where this folder is in the way.
                Directory.CreateDirectory(folder.Path + "shared1.log");
                Assert.True(OtherThreadGetsThrough(LoggerUtil.RotateLog, () => { Directory.Delete(folder.Path + "shared1.log"); LoggerUtil.RotateLog(); }));
                LoggerUtil.uninitialize();
                // After the second RotateLog, the padded file sits in shared1.log.
                Assert.True(new FileInfo(folder.Path + "shared1.log").Length > LoggerUtil.logFileSize);
            }
        }
    }

    public class StringResourceTests
    {
        [Fact]
        public void PropertiesFileGivesTextAndUnknownKeysComeBackAsThemselves()
        {
            using (TempFolder folder = new TempFolder())
            {
                // The file holds a comment line, a lone quote as a value, a quoted value under a
                // bracketed key, a value containing '=', and a repeated key.
                string file = folder.File("AgentApplicationResources.properties",
                    "# comment\nquote=\"\n[i18n]Title[/i18n]=\"Agent Details\"\nformula=a=b\nformula=second\n");
                PropertyFileLoader loader = new PropertyFileLoader(file);
                // ConvertToI18NKey gives the bracketed form of Title that the file uses, and the
                // quotes around Agent Details are removed.
                Assert.Equal("Agent Details", loader.GetI18NValue(loader.ConvertToI18NKey("Title")));
                // Only the first '=' splits key from value, and the first formula line wins over
                // the second.
                Assert.Equal("a=b", loader.GetI18NValue("formula"));
                // A lone quote is not stripped, so the value stays one quote character.
                Assert.Equal("\"", loader.GetI18NValue("quote"));
                // An unknown key comes back unchanged rather than empty or null.
                Assert.Equal("missing", loader.GetI18NValue("missing"));
            }
        }

        [Fact]
        public void I18HandlerFallsBackToTheKeyWhenNoLocaleCanBeRead()
        {
            // With no readable locale file, a lookup returns the converted key itself.
            I18Handler.LoadI18Files();
            Assert.Equal(I18Handler.ConvertToI18NKey("Agent Version"), I18Handler.GetI18NValue(I18Handler.ConvertToI18NKey("Agent Version")));
        }
    }

    public class GlobalVariablesTests
    {
        [Fact]
        public void AgentVariablesComeFromTheRegistryKeyAndItsServerInfo()
        {
            using (AgentRegistryKey key = new AgentRegistryKey())
            {
                key.Set(AgentConstants.REGVAL_DC_AGENT_INSTALLED_DIR, @"C:\Program Files\UEMS_Agent");
                key.Set(AgentConstants.REGVAL_AGENT_RESOURCEID, "301");
                key.Set(AgentConstants.REGVAL_BASEPATH, @"C:\Program Files\UEMS_Agent\");
                key.Set(AgentConstants.REGVAL_SERVER_NAME, "Server.corp.local", @"\ServerInfo");
                key.Set(AgentConstants.REGVAL_SERVER_FLATNAME, "server", @"\ServerInfo");
                key.Set(AgentConstants.REGVAL_SERVER_IPADDRESS, "10.0.0.5", @"\ServerInfo");
                key.Set(AgentConstants.REGVAL_SERVER_PORT, "8020", @"\ServerInfo");
                key.Set(AgentConstants.REGVAL_SERVER_PROTOCOL, "http", @"\ServerInfo");

                GlobalVariables.Initialize();
                // InitializeAgentVariables reads the values written above from the key and from
                // its ServerInfo subkey.
                GlobalVariables.InitializeAgentVariables();

                Assert.Equal(@"C:\Program Files\UEMS_Agent\", GlobalVariables.agentDirectoryPath);
                Assert.Equal(@"C:\Program Files\UEMS_Agent\", GlobalVariables.GetbaseFilePath());
                Assert.Equal("301", GlobalVariables.agentResourceID);
                Assert.Equal("8020", GlobalVariables.serverPort);
                // serverIps lists the IP address, then the flat name, then the full name, all
                // lower-cased: Server.corp.local becomes server.corp.local.
                Assert.Equal(new List<string> { "10.0.0.5", "server", "server.corp.local" }, GlobalVariables.serverIps);
                Assert.True(GlobalVariables.IsAgentVariablesInitialized);
            }
        }

        [Fact]
        public void AgentVariablesComeFromTheJsonFileTheKeyNames()
        {
            using (TempFolder folder = new TempFolder())
            using (AgentRegistryKey key = new AgentRegistryKey())
            {
                string json = folder.File("agent_variables.json", @"{ ""agent_installed_dir"": ""D:\\Agent\\"", ""agent_log_level"": 1,
                    ""server_name"": ""Name"", ""server_flatName"": ""FLAT"", ""server_ip_address"": ""10.0.0.5"",
                    ""server_sec_ip_address"": ""10.0.0.6"", ""server_protocol"": ""https"", ""server_sec_port"": ""8383"",
                    ""ProxyEnabled"": ""Yes"", ""ProxyServerName"": ""proxy:3128"" }");
                // The registry value holds only the path of the JSON file, whose keys supply the
                // variables.
                key.Set(AgentConstants.REGVAL_GV_JSON_PATH, json);
                // Clearing the flag lets the assert below show that loading the JSON sets it
                // again.
                GlobalVariables.IsAgentVariablesInitialized = false;

                GlobalVariables.LoadGlobalVariablesJSON();

                Assert.Equal(@"D:\Agent\", GlobalVariables.agentDirectoryPath);
                Assert.Equal(1, GlobalVariables.agentLogLevel);
                Assert.Equal("8383", GlobalVariables.serverSecurePort);
                // ProxyEnabled given as "Yes" turns the proxy flag on.
                Assert.True(GlobalVariables.isProxyEnabled);
                // Here the list is the IP, the secondary IP, then the flat name and the name, both
                // lower-cased: FLAT becomes flat.
                Assert.Equal(new List<string> { "10.0.0.5", "10.0.0.6", "flat", "name" }, GlobalVariables.serverIps);
                Assert.True(GlobalVariables.IsAgentVariablesInitialized);
                // The file set the log level to 1; both fields go back to 2 for the other tests
                // that share these statics.
                LoggerUtil.loglevel = 2;
                GlobalVariables.agentLogLevel = 2;
            }
        }

        [Fact]
        public void TimesAreUnixEpochMillisecondsAndSeconds()
        {
            DateTime instant = new DateTime(2026, 12, 14, 10, 0, 0, DateTimeKind.Utc);
            // The seconds string is the millisecond count divided by 1000, the same digits without
            // the last three zeros; the instant is UTC, so no local offset enters.
            Assert.Equal("1797242400000", GlobalVariables.DateTimeToMillisecondsString(instant));
            Assert.Equal("1797242400", GlobalVariables.DateTimeToSecondsString(instant));
            // Converting the milliseconds back yields the same UTC instant.
            Assert.Equal(instant, GlobalVariables.MilliSecondsToDateTime("1797242400000"));
        }
    }

    public class HttpWrapperTests
    {
        /// <summary>
        /// Sends every request to the given hosts, in list order, over plain http, with fixed
        /// resource id and computer name, empty domain and ids, no proxy, and the variables marked
        /// initialized.
        /// </summary>
        private static void PointAt(params string[] hosts)
        {
            GlobalVariables.serverProtocol = "http";
            GlobalVariables.serverIps = new List<string>(hosts);
            GlobalVariables.agentResourceID = "301";
            GlobalVariables.computerName = "PC 1";
            GlobalVariables.domainName = GlobalVariables.customerId = GlobalVariables.remoteOfficeId = "";
            GlobalVariables.isProxyEnabled = false;
            GlobalVariables.IsAgentVariablesInitialized = true;
        }

        [Fact]
        public void GetAndPostReachTheServerWithTheAgentsQuery()
        {
            using (LoopbackHttpServer server = new LoopbackHttpServer())
            {
                PointAt("127.0.0.1");
                GlobalVariables.serverPort = server.Port.ToString();
                server.ResponseBody = "{\"policy\":1}";

                string data = "";
                // GetUrl with an action adds actionToCall to the query.
                Assert.True(HttpWrapper.InternetGetDataEx(HttpWrapper.GetUrl("agent/policy", "get"), ref data));
                Assert.Equal("{\"policy\":1}", data);
                Assert.Equal("GET", server.LastMethod);
                // The query carries the resource id twice and the computer name with its space
                // encoded as +.
                Assert.EndsWith("/agent/policy?&actionToCall=get&resourceid=301&computer=PC+1&agentResourceIdentifier=301", server.LastPath);
                Assert.StartsWith("Basic ", server.LastAuthorization);

                HttpStatus status = new HttpStatus();
                Assert.True(HttpWrapper.InternetSendDataEx(HttpWrapper.GetUrl("agent/status"), "{\"a\":1}", ref status));
                Assert.Equal(HttpStatusCode.OK, status.httpStatusCode);
                Assert.Equal("POST", server.LastMethod);
                Assert.Equal("{\"a\":1}", server.LastBody);
            }
        }

        [Fact]
        public void AnHttpErrorFailsWithTheServersStatus()
        {
            using (LoopbackHttpServer server = new LoopbackHttpServer())
            {
                PointAt("127.0.0.1");
                GlobalVariables.serverPort = server.Port.ToString();
                server.StatusCode = 403;

                HttpStatus status = new HttpStatus();
                // A 403 answer makes the send fail, while status still records Forbidden.
                Assert.False(HttpWrapper.InternetSendData(HttpWrapper.GetUrl("agent/status"), "x", ref status));
                Assert.Equal(HttpStatusCode.Forbidden, status.httpStatusCode);
                string data = "";
                Assert.False(HttpWrapper.InternetGetData(HttpWrapper.GetUrl("agent/policy"), ref data));
            }
            // With the server gone, a host name containing a space cannot be reached, and the get
            // returns false.
            PointAt("bad host");
            string noData = "";
            Assert.False(HttpWrapper.InternetGetData(HttpWrapper.GetUrl("agent/policy"), ref noData));
        }

        [Fact]
        public void AProxyWithoutCredentialsStillCarriesTheRequests()
        {
            // The proxy answers with the status line it is given.
            using (DCProxyFinderTests.LoopbackProxy proxy = new DCProxyFinderTests.LoopbackProxy("HTTP/1.1 200 OK"))
            {
                PointAt("dcserver.corp.local");
                GlobalVariables.serverPort = "8020";
                GlobalVariables.isProxyEnabled = true;
                GlobalVariables.ProxyServer = "127.0.0.1:" + proxy.Port;
                GlobalVariables.ProxyUserName = GlobalVariables.ProxyPassword = "";

                string data = "";
                Assert.True(HttpWrapper.InternetGetData(HttpWrapper.GetUrl("agent/policy"), ref data));
                // Through the proxy, the request line holds the server's full URL with host and
                // port.
                Assert.StartsWith("GET http://dcserver.corp.local:8020/", proxy.RequestLine);
            }
        }

        [Fact]
        public void AnUnreachableServerIsSkippedForTheNextInTheList()
        {
            using (LoopbackHttpServer server = new LoopbackHttpServer())
            {
                // The first host fails, and the same request then goes to the next host in
                // serverIps.
                PointAt("127.0.0.2", "127.0.0.1");
                GlobalVariables.serverPort = server.Port.ToString();

                HttpStatus status = new HttpStatus();
                Assert.True(HttpWrapper.InternetSendData(HttpWrapper.GetUrl("agent/status"), "x", ref status));
                Assert.Equal("x", server.LastBody);
            }
        }
    }

    public class DuplexClientTests
    {
        [Fact]
        public void ARequestGetsTheReplyWithItsOwnIdAndOthersAreDropped()
        {
            using (RouterSocket agent = new RouterSocket())
            {
                // The router socket plays the agent's side: it binds a free port, and the client
                // connects to that port.
                int port = agent.BindRandomPort("tcp://127.0.0.1");
                Thread peer = new Thread(() =>
                {
                    NetMQMessage request = agent.ReceiveMultipartMessage();
                    // Five frames reach the router: the client's identity, the request id, the
                    // message type, a frame before the payload, and the payload.
                    Assert.Equal(5, request.FrameCount);
                    Assert.Equal(7, BitConverter.ToInt32(request[2].Buffer, 0));
                    Assert.Equal("ping", Encoding.UTF8.GetString(request[4].Buffer));
                    // Two replies go out, first one under a fresh id and then one under the
                    // request's id; only the second matches, so the client must skip the first.
                    foreach (Guid id in new[] { Guid.NewGuid(), new Guid(request[1].Buffer) })
                    {
                        // The text names whether the id matches, giving "pong False" for the fresh
                        // id and "pong True" for the request's own.
                        byte[] reply = Encoding.UTF8.GetBytes(id == Guid.Empty ? "" : "pong " + (id == new Guid(request[1].Buffer)));
                        agent.SendMoreFrame(request[0].Buffer).SendMoreFrame(id.ToByteArray()).SendMoreFrame(BitConverter.GetBytes(7))
                             .SendMoreFrame(BitConverter.GetBytes((uint)reply.Length)).SendFrame(reply);
                    }
                });
                peer.Start();

                DuplexClient client = new DuplexClient();
                Assert.True(client.Initialize(port));
                byte[] request = Encoding.UTF8.GetBytes("ping");
                // SendWithPoller waits up to 5000 ms and returns the payload of the reply whose id
                // matches.
                Assert.True(client.SendWithPoller(7, ref request, out byte[] response, 5000));
                Assert.Equal("pong True", Encoding.UTF8.GetString(response));
                peer.Join();
                client.Close();
            }
        }

        [Fact]
        public void ASilentAgentIsNotResponsive()
        {
            using (RouterSocket agent = new RouterSocket())
            {
                DuplexClient client = new DuplexClient();
                Assert.True(client.Initialize(agent.BindRandomPort("tcp://127.0.0.1")));
                // Nothing reads or answers on the router socket, so no reply arrives within 300
                // ms.
                Assert.False(client.IsServerResponsive(TimeSpan.FromMilliseconds(300)));
                client.Close();
            }
        }
    }

    public class RegistryAndFileTests
    {
        [Fact]
        public void RegistryValuesAreWrittenAndReadBackAndMissingOnesGiveTheDefault()
        {
            using (AgentRegistryKey key = new AgentRegistryKey())
            {
                // Writes 1 as a DWord value under AgentRegistryKey.KeyPath in HKLM.
                Assert.True(RegistryUtil.WriteRegistryValue(Microsoft.Win32.RegistryHive.LocalMachine, AgentRegistryKey.KeyPath, "AgentSyncFlag", 1, Microsoft.Win32.RegistryValueKind.DWord, false));
                Assert.Equal(1, RegistryUtil.ReadRegistryValue(@"HKEY_LOCAL_MACHINE\" + AgentRegistryKey.KeyPath, "AgentSyncFlag", 0));
                // A missing value yields the default that was passed in.
                Assert.Equal("none", RegistryUtil.ReadRegistryValue(@"HKEY_LOCAL_MACHINE\" + AgentRegistryKey.KeyPath, "Missing", "none"));
                Assert.True(RegistryUtil.IsRegistryValueAvailable(Microsoft.Win32.RegistryHive.LocalMachine, AgentRegistryKey.KeyPath, "AgentSyncFlag"));
            }
        }

        [Fact]
        public void FilesAreWrittenAndReadAndAMissingFileReadsEmpty()
        {
            using (TempFolder folder = new TempFolder())
            {
                FileUtil.ConvertStringToFile("{\"a\":1}", folder.Path + "c.json");
                Assert.Equal("{\"a\":1}", FileUtil.ConvertFileToString(folder.Path + "c.json"));
                // A missing file reads as an empty string.
                Assert.Equal("", FileUtil.ConvertFileToString(folder.Path + "missing.json"));
            }
        }
    }
}
