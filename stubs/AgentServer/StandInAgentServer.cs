// Stand-in for the agent's server (the management server the agent reports to), for runs and
// tests on this machine: a loopback HTTP listener that keeps what the agent's programs post and
// answers as they expect. Credentials are the ones it is given; it answers a credential request
// with those whose uuid or id was asked for.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace AgentServer
{
    public class StandInAgentServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly string postFolder;
        /// <summary>Each request as path and body, in arrival order.</summary>
        public readonly List<KeyValuePair<string, string>> Posts = new List<KeyValuePair<string, string>>();
        /// <summary>The credentials it serves, with the keys the agent's programs read.</summary>
        public JArray Credentials = new JArray();

        public StandInAgentServer(int port, string postFolder = null)
        {
            this.postFolder = postFolder;
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); } catch (Exception) { return; }
                string body;
                using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                {
                    body = reader.ReadToEnd();
                }
                string path = context.Request.RawUrl;
                lock (Posts)
                {
                    Posts.Add(new KeyValuePair<string, string>(path, body));
                    if (postFolder != null)
                    {
                        File.WriteAllText(Path.Combine(postFolder, Posts.Count + "_" + new string(path.TrimStart('/').TakeWhile(char.IsLetter).ToArray()) + ".json"), body);
                    }
                }
                Console.WriteLine("{0} {1}\n{2}", context.Request.HttpMethod, path, body);
                byte[] answer = Encoding.UTF8.GetBytes(Answer(path, body));
                context.Response.StatusCode = 200;
                context.Response.OutputStream.Write(answer, 0, answer.Length);
                context.Response.Close();
            }
        }

        private string Answer(string path, string body)
        {
            if (!path.TrimStart('/').StartsWith("permission"))
            {
                return string.Empty;
            }
            JObject request = JObject.Parse(body);
            JArray uuids = request["credentialUUIDs"] as JArray ?? new JArray();
            JArray ids = request["credentialIds"] as JArray ?? new JArray();
            IEnumerable<JToken> asked = Credentials.Where(c => uuids.Any(u => (string)u == (string)c["credential_uuid"]) || ids.Any(i => (string)i == (string)c["credential_id"]));
            return new JObject(new JProperty("credential", new JArray(asked))).ToString();
        }

        public void Dispose()
        {
            listener.Close();
        }

        /// <summary>
        /// AgentServer.exe &lt;port&gt; [&lt;credentials JSON array file&gt;] [&lt;folder for the posts&gt;]
        /// </summary>
        static void Main(string[] args)
        {
            StandInAgentServer server = new StandInAgentServer(int.Parse(args[0]), args.Length > 2 ? args[2] : null);
            if (args.Length > 1)
            {
                server.Credentials = JArray.Parse(File.ReadAllText(args[1]));
            }
            Console.WriteLine("Stand-in agent server on http://127.0.0.1:{0}/", args[0]);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
