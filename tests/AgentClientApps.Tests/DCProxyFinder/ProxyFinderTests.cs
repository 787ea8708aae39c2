using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using DCProxyFinder;
using DCProxyFinder.Model;
using Microsoft.Win32;
using Xunit;

namespace AgentClientApps.Tests.DCProxyFinderTests
{
    /// <summary>
    /// A loopback HTTP proxy that answers every request itself with one status line, keeping the
    /// request line it was sent.
    /// </summary>
    sealed class LoopbackProxy : IDisposable
    {
        /// <summary>
        /// Port 0 lets the system pick a free port; Port reads it back after Start.
        /// </summary>
        private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        public string RequestLine;

        public LoopbackProxy(string statusLine)
        {
            listener.Start();
            // Only one connection is served, so each expected request needs its own LoopbackProxy.
            new Thread(() =>
            {
                // Stop during a pending AcceptTcpClient throws. The empty catch lets the thread
                // end quietly, and IsBackground keeps it from holding the process open.
                try
                {
                    using (TcpClient client = listener.AcceptTcpClient())
                    using (NetworkStream stream = client.GetStream())
                    {
                        StreamReader reader = new StreamReader(stream, Encoding.ASCII);
                        RequestLine = reader.ReadLine();
                        // Reads the remaining headers up to the blank line that ends them; a
                        // request body is not read.
                        while (!string.IsNullOrEmpty(reader.ReadLine())) { }
                        // Content-Length 0 and Connection: close let the client finish reading
                        // without waiting for more bytes.
                        byte[] reply = Encoding.ASCII.GetBytes(statusLine + "\r\nContent-Length: 0\r\nConnection: close\r\n\r\n");
                        stream.Write(reply, 0, reply.Length);
                    }
                }
                catch (Exception) { }
            }) { IsBackground = true }.Start();
        }

        public int Port { get { return ((IPEndPoint)listener.LocalEndpoint).Port; } }

        public void Dispose() { listener.Stop(); }
    }

    public class ProxyFinderTests
    {
        /// <summary>
        /// Fills the agent key as an installed agent would and reinitialises Global_Data from it.
        /// The empty server argument makes the registered server the one tested.
        /// </summary>
        private static void ServerFromRegistry(AgentRegistryKey key)
        {
            key.Set("DCAgentInstallDir", @"C:\Program Files\UEMS_Agent");
            key.Set("DCServerProtocol", "http", @"\ServerInfo");
            key.Set("DCServerName", "dcserver.corp.local", @"\ServerInfo");
            key.Set("DCServerPort", "8020", @"\ServerInfo");
            key.Set("DCServerSecurePort", "8383", @"\ServerInfo");
            Global_Data.gv_ServerAddressArgs = string.Empty;
            Global_Data.Initialize();
        }

        [Fact]
        public void TheServerComesFromTheAgentKeyAndTheWorkingProxyIsSavedForTheAgent()
        {
            using (AgentRegistryKey key = new AgentRegistryKey())
            {
                ServerFromRegistry(key);
                // The install path gains a trailing backslash. The URL uses the protocol, the name
                // and the plain port, not the secure one.
                Assert.Equal(@"C:\Program Files\UEMS_Agent\", Global_Data.agent_InstalledPath);
                Assert.Equal("http://dcserver.corp.local:8020/", Global_Data.gv_DCUrl);

                Global_Data.UpdateAgentProxyDetails(new ProxyDetails { ProxyAddress = "proxy.corp.local", Prot = 3128, Username = "alice", Password = "secret" });

                using (RegistryKey serverInfo = Registry.LocalMachine.OpenSubKey(AgentRegistryKey.KeyPath + @"\ServerInfo"))
                {
                    Assert.Equal("yes", serverInfo.GetValue("ProxyEnabled"));
                    Assert.Equal("proxy.corp.local:3128", serverInfo.GetValue("ProxyServerName"));
                    Assert.Equal("alice", serverInfo.GetValue("ProxyUserName"));
                    // The address is stored as host:port with the user name, but the password is
                    // not written to ServerInfo.
                    Assert.Null(serverInfo.GetValue("ProxyPassword"));
                }
            }
        }

        [Fact]
        public void TheServerIsReachedThroughTheProxyAndAFailingProxyGivesItsError()
        {
            using (AgentRegistryKey key = new AgentRegistryKey())
            {
                ServerFromRegistry(key);
                using (LoopbackProxy proxy = new LoopbackProxy("HTTP/1.1 200 OK"))
                {
                    Assert.Equal("OK", ProxyHelper.CheckConnectivity(new ProxyDetails { ProxyAddress = "127.0.0.1", Prot = proxy.Port, Username = "", Password = "" }));
                    // A proxy receives the absolute URL in the request line, which shows the
                    // request for the registered server went through the proxy.
                    Assert.Equal("GET http://dcserver.corp.local:8020/ HTTP/1.1", proxy.RequestLine);
                }
                using (LoopbackProxy proxy = new LoopbackProxy("HTTP/1.1 407 Proxy Authentication Required"))
                {
                    string result = ProxyHelper.CheckConnectivity(new ProxyDetails { ProxyAddress = "http://127.0.0.1", Prot = proxy.Port, Username = "alice", Password = "wrong" });
                    // On failure the result carries the proxy's status code instead of "OK".
                    Assert.Contains("407", result);
                }
            }
        }

        [Fact]
        public void TheServerGivenOnTheCommandLineIsTestedInsteadOfTheRegistered()
        {
            using (AgentRegistryKey key = new AgentRegistryKey())
            using (LoopbackProxy proxy = new LoopbackProxy("HTTP/1.1 200 OK"))
            {
                ServerFromRegistry(key);
                Global_Data.gv_ServerAddressArgs = "10.0.0.9";
                Assert.Equal("OK", ProxyHelper.CheckConnectivity(new ProxyDetails { ProxyAddress = "127.0.0.1", Prot = proxy.Port, Username = "", Password = "" }));
                // Only the host is replaced; the port still comes from the registry.
                Assert.Equal("GET http://10.0.0.9:8020/ HTTP/1.1", proxy.RequestLine);
                // Global_Data is static, and clearing the argument keeps it out of later tests.
                Global_Data.gv_ServerAddressArgs = string.Empty;
            }
        }

        [Fact]
        public void TheSystemsAutomaticProxyIsFoundForTheServer()
        {
            // http_proxy is process-wide, so the previous value is put back in finally.
            string previous = Environment.GetEnvironmentVariable("http_proxy");
            Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:3128");
            try
            {
                ProxyDetails auto = ProxyHelper.CheckAutoGlobalProxyForRequest(new Uri("http://dcserver.corp.local:8020/"));
                Assert.NotNull(auto);
                // Address and port are split out of the http_proxy value set above.
                Assert.Equal("127.0.0.1", auto.ProxyAddress);
                Assert.Equal(3128, auto.Prot);
            }
            finally
            {
                Environment.SetEnvironmentVariable("http_proxy", previous);
            }
        }
    }
}
