using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Microsoft.Win32;
using Xunit;

// The programs keep their settings in statics (GlobalVariables, LoggerUtil): tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AgentClientApps.Tests
{
    /// <summary>
    /// A fresh temporary folder, path ending in '\' as the agent's paths do (MONO_IOMAP=all maps it).
    /// </summary>
    sealed class TempFolder : IDisposable
    {
        /// <summary>
        /// The trailing '\' lets File and callers append names directly.
        /// </summary>
        public readonly string Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "agenttest_" + Guid.NewGuid().ToString("N")) + "\\";

        public TempFolder() { Directory.CreateDirectory(Path); }

        public string File(string name, string text)
        {
            string path = Path + name;
            // With '\' turned into '/', GetDirectoryName finds the parent on Unix, so names with
            // subfolders get their folders created.
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(path.Replace('\\', '/')));
            System.IO.File.WriteAllText(path, text);
            return path;
        }

        /// <summary>
        /// An IOException here, such as from a file still held open, must not fail the test.
        /// </summary>
        public void Dispose() { try { Directory.Delete(Path, true); } catch (IOException) { } }
    }

    /// <summary>
    /// The agent's registry key on the (file-backed, under Mono) registry, removed afterwards.
    /// </summary>
    sealed class AgentRegistryKey : IDisposable
    {
        public static readonly string KeyPath = AgentUtil.GlobalVariables.bIs64Bit
            ? @"SOFTWARE\WOW6432Node\ZenvaTix\DesktopCentral\DCAgent" : @"SOFTWARE\ZenvaTix\DesktopCentral\DCAgent";

        /// <summary>
        /// Removes any key left by an earlier run, so each test starts without it.
        /// </summary>
        public AgentRegistryKey() { Dispose(); }

        /// <summary>
        /// subKey is appended as given, so a non-empty one must begin with '\'.
        /// </summary>
        public void Set(string name, object value, string subKey = "")
        {
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(KeyPath + subKey))
            {
                key.SetValue(name, value);
            }
        }

        /// <summary>
        /// With false, a missing key is not an error, so disposing twice is fine.
        /// </summary>
        public void Dispose() { Registry.LocalMachine.DeleteSubKeyTree(KeyPath, false); }
    }

    /// <summary>
    /// A loopback HTTP server answering each request with a fixed status and body, keeping the last
    /// request it got.
    /// </summary>
    sealed class LoopbackHttpServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        /// <summary>
        /// The OS picks an unused loopback port, which is released again for the HttpListener.
        /// </summary>
        public readonly int Port = FreePort();
        public int StatusCode = 200;
        public string ResponseBody = "";
        public string LastMethod, LastPath, LastBody, LastAuthorization;

        public LoopbackHttpServer()
        {
            listener.Prefixes.Add("http://127.0.0.1:" + Port + "/");
            listener.Start();
            // A background thread, so a thread still blocked in GetContext does not keep the test
            // process alive.
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public static int FreePort()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                // GetContext throws once Dispose closes the listener; returning ends the thread.
                try { context = listener.GetContext(); } catch (Exception) { return; }
                using (StreamReader reader = new StreamReader(context.Request.InputStream))
                {
                    // All Last* fields are set before the response is closed, so a client holding
                    // its reply can read them.
                    LastBody = reader.ReadToEnd();
                }
                LastMethod = context.Request.HttpMethod;
                LastPath = context.Request.RawUrl;
                LastAuthorization = context.Request.Headers["Authorization"];
                byte[] body = Encoding.UTF8.GetBytes(ResponseBody);
                context.Response.StatusCode = StatusCode;
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }

        public void Dispose() { listener.Close(); }
    }
}
