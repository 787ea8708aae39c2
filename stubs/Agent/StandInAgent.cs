// Stand-in for the agent's local endpoints that the DLP add-in talks to (the agent service is not
// part of this code), for the example and the tests here. It binds the agent's duplex, content-scan
// and simplex channels on loopback, publishes their ports where the add-in looks for them (named
// shared memory, so it must run in the host's process under Mono), classifies what it is asked
// about from the rules the run sets, and records what it is sent.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Text;
using AgentUtil;
using CommonStructuresNET;
using Edlp.DataClassification;
using Google.Protobuf;
using NetMQ;
using NetMQ.Sockets;

namespace StandIn
{
    public class StandInAgent : IDisposable
    {
        /// <summary>The policy version the agent's classifications carry.</summary>
        public long PolicyVersion;
        /// <summary>The label a content scan gives a file whose text holds SensitiveMarker.</summary>
        public int SensitiveLabelId;
        public string SensitiveMarker = "CONFIDENTIAL";
        /// <summary>The label the agent has on record for a file (GetScanResult).</summary>
        public Func<string, int> FileLabel = path => 0;
        /// <summary>Simplex messages: command and JSON.</summary>
        public readonly List<KeyValuePair<int, string>> SimplexMessages = new List<KeyValuePair<int, string>>();
        /// <summary>Names of the files the content scanner was asked about.</summary>
        public readonly List<string> ScannedFiles = new List<string>();

        private readonly RouterSocket duplex = new RouterSocket();
        private readonly RouterSocket scan = new RouterSocket();
        private readonly PullSocket simplex = new PullSocket();
        private readonly List<MemoryMappedFile> portBlocks = new List<MemoryMappedFile>();
        private NetMQPoller poller;

        public void Start()
        {
            Publish(PortIds.MedlpDuplex, duplex.BindRandomPort("tcp://127.0.0.1"));
            Publish(DotNetUI.Ports.EXTERNAL_INPUTPORT, scan.BindRandomPort("tcp://127.0.0.1"));
            Publish(PortIds.LorroriaSimplex, simplex.BindRandomPort("tcp://127.0.0.1"));
            duplex.ReceiveReady += (sender, e) => Answer(duplex, DuplexReply);
            scan.ReceiveReady += (sender, e) => Answer(scan, ScanReply);
            simplex.ReceiveReady += (sender, e) =>
            {
                int command;
                uint length;
                byte[] data;
                if (NetMQUtil.ReceiveMessageParts(simplex, out command, out length, out data, TimeSpan.FromSeconds(1)))
                {
                    lock (SimplexMessages)
                    {
                        SimplexMessages.Add(new KeyValuePair<int, string>(command, Encoding.UTF8.GetString(data).TrimEnd('\0')));
                    }
                }
            };
            poller = new NetMQPoller { duplex, scan, simplex };
            poller.RunAsync();
        }

        private void Publish(string portId, int port)
        {
            MemoryMappedFile block = MemoryMappedFile.CreateNew("Global\\" + portId, 4);
            using (MemoryMappedViewAccessor view = block.CreateViewAccessor())
            {
                view.Write(0, port);
            }
            portBlocks.Add(block);
        }

        /// <summary>
        /// A ROUTER gets the caller's identity first; the answer goes back to it with the request's id.
        /// </summary>
        private static void Answer(RouterSocket socket, Func<int, byte[], KeyValuePair<int, byte[]>> reply)
        {
            byte[] identity = socket.ReceiveFrameBytes();
            Guid messageId;
            int command;
            uint length;
            byte[] data;
            if (!NetMQUtil.ReceiveMessageParts(socket, out messageId, out command, out length, out data, TimeSpan.FromSeconds(1)))
            {
                return;
            }
            KeyValuePair<int, byte[]> answer = reply(command, data);
            byte[] body = answer.Value;
            socket.SendMoreFrame(identity);
            NetMQUtil.SendMessageParts(socket, messageId, answer.Key, (uint)body.Length, ref body);
        }

        private KeyValuePair<int, byte[]> DuplexReply(int command, byte[] data)
        {
            if (command == CommandConstants.GetScanResult)
            {
                string path = Encoding.UTF8.GetString(data);
                ClassificationWrapper1 result = new ClassificationWrapper1 { MetaData = new MetaData { LabelId = FileLabel(path), PolicyVersion = PolicyVersion } };
                return new KeyValuePair<int, byte[]>(command, result.ToByteArray());
            }
            // IsServerResponsive, and anything else, gets an empty answer.
            return new KeyValuePair<int, byte[]>(command, new byte[0]);
        }

        private KeyValuePair<int, byte[]> ScanReply(int command, byte[] data)
        {
            if (command != (int)ContentScanAdsId.ScanRequest)
            {
                return new KeyValuePair<int, byte[]>(command, new byte[0]);
            }
            string path = Encoding.UTF8.GetString(data);
            lock (ScannedFiles)
            {
                ScannedFiles.Add(Path.GetFileName(path));
            }
            bool sensitive = File.ReadAllText(path).Contains(SensitiveMarker);
            ClassificationWrapper2 result = new ClassificationWrapper2 { MetaData = new MetaData { LabelId = sensitive ? SensitiveLabelId : 0, PolicyVersion = PolicyVersion } };
            return new KeyValuePair<int, byte[]>((int)ContentScanAdsId.ScanResponse, result.ToByteArray());
        }

        public void Dispose()
        {
            if (poller != null)
            {
                poller.Stop();
                poller.Dispose();
                poller = null;
            }
            duplex.Dispose();
            scan.Dispose();
            simplex.Dispose();
            portBlocks.ForEach(block => block.Dispose());
            portBlocks.Clear();
        }
    }
}
