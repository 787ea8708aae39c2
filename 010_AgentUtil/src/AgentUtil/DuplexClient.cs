/*
 * Runs request/reply exchanges over a NetMQ dealer socket connected to a port on the loopback
 * address. Initialize must succeed before any send, because every send path uses the socket it
 * creates; Close disposes that socket and the finalizer calls Close. Each request is sent through
 * NetMQUtil with a fresh Guid message id. The reply loop keeps receiving until a reply carries
 * that same id and drops replies with any other id. SendWithPoller also watches the socket's
 * Closed and Disconnected events through an inproc pair socket, so a dropped peer ends the wait
 * instead of blocking it.
 */
using netmq = NetMQ;
using sockets = NetMQ.Sockets;
using System;
using System.Text;
using System.Threading;

namespace AgentUtil
{
    class DuplexClient
    {
        /// <summary>
        /// Null until Initialize and set back to null by Close, so a second Close or the finalizer
        /// after Close does nothing.
        /// </summary>
        private sockets.DealerSocket Client;
        /// <summary>
        /// A new random Guid on each Initialize; its 16 bytes become the socket identity that a
        /// routing peer sees for this client.
        /// </summary>
        private Guid ClientId;
        /// <summary>
        /// Kept so Close can disconnect from the same endpoint it connected to.
        /// </summary>
        private string ClientAddress;

        public DuplexClient()
        {
            Client = null;
        }

        /// <summary>
        /// Lets an unclosed client still release its socket; Close copes with Client already being
        /// null.
        /// </summary>
        ~DuplexClient()
        {
            Close();
        }

        /// <summary>
        /// Returns true once the connect has been issued; any exception is logged and the method
        /// returns false.
        /// </summary>
        public bool Initialize(int portNumber)
        {
            try
            {
                Client = new sockets.DealerSocket();
                this.ClientId = Guid.NewGuid();
                // The identity is set before Connect, because identity options only take effect
                // for connections made after they are set.
                Client.Options.Identity = this.ClientId.ToByteArray();
                // Zero linger drops unsent messages when the socket is disposed instead of making
                // disposal wait for them.
                Client.Options.Linger = TimeSpan.Zero;
                this.ClientAddress = $"tcp://127.0.0.1:{portNumber}";
                Client.Connect(ClientAddress);

                // Connect returns before the TCP link exists; the 5 ms pause gives it a moment
                // before the caller's first send.
                Thread.Sleep(5);

                return true;
            }
            catch (netmq.NetMQException e)
            {
                LoggerUtil.ErrorLog($"NetMQException caught while initializing duplex client. Exception : {e}, HRESULT : {e.HResult}, ErrorCode : {e.ErrorCode}", "Initialize");
            }
            catch (Exception e)
            {
                LoggerUtil.ErrorLog($"NetMQException caught while initializing duplex client. Exception : {e}, HRESULT : {e.HResult}", "Initialize");
            }

            return false;
        }

        /// <summary>
        /// Disconnects, then disposes, and logs any failure rather than throwing; Client is nulled
        /// even when disposal throws.
        /// </summary>
        public void Close()
        {
            try
            {
                // When client stopped...
                if(Client != null)
                {
                    if (ClientAddress != null)
                    {
                        Client.Disconnect(ClientAddress);
                    }
                    Client.Dispose();
                }
            }
            catch (netmq.NetMQException e)
            {
                LoggerUtil.ErrorLog($"NetMQException caught while closing duplex client. Exception : {e}, HRESULT : {e.HResult}, ErrorCode : {e.ErrorCode}", "Close");
            }
            catch (Exception e)
            {
                LoggerUtil.ErrorLog($"Exception caught while closing duplex client. Exception : {e}, HRESULT : {e.HResult}", "Close");
            }

            Client = null;
        }

        /// <summary>
        /// responseData starts as an empty array, so callers get a non-null value on the
        /// send-failure path. Each receive gets the full timeout, so if mismatched replies keep
        /// arriving, the total wait can exceed timeout.
        /// </summary>
        public bool Send(int command, ref byte[] requestData, out byte[] responseData, TimeSpan timeout)
        {
            Guid requestMessageId = Guid.NewGuid();
            responseData = new byte[0];
            LoggerUtil.InfoLog($"MessageId : {requestMessageId}", "Send");

            // Send request.
            if (NetMQUtil.SendMessageParts(Client, requestMessageId, command, (uint)requestData.Length, ref requestData) == false)
            {
                LoggerUtil.ErrorLog($"Failed to send message parts", "Send");
                return false;
            }

            Guid responseMessageId;
            int receiveCommand;
            uint receiveLength;

            while (true)
            {
                // Receive response.
                if (NetMQUtil.ReceiveMessageParts(Client, out responseMessageId, out receiveCommand, out receiveLength, out responseData, timeout) == false)
                {
                    LoggerUtil.ErrorLog($"Failed to receive message parts", "Send");
                    return false;
                }

                LoggerUtil.InfoLog($"Response MessageId : {responseMessageId}", "Send");

                // Check message id.
                if (requestMessageId == responseMessageId)
                {
                    break;
                }

                // A stale reply, such as one for an earlier request that timed out, is logged and
                // skipped, and the loop waits again.
                LoggerUtil.ErrorLog($"Message id doesn't match", "Send");
            }

            return true;
        }

        /// <summary>
        /// Waits with NetMQ's infinite timeout, so it returns only on a matching reply or a failed
        /// send or receive.
        /// </summary>
        public bool Send(int command, ref byte[] requestData, out byte[] responseData)
        {
            return Send(command, ref requestData, out responseData, netmq.SendReceiveConstants.InfiniteTimeout);
        }

        /// <summary>
        /// timeout is in milliseconds, and -1 waits without limit. Returns true only when a reply
        /// with the request's id arrives; a poll timeout, a failed receive, or a close or
        /// disconnect event gives false.
        /// </summary>
        public bool SendWithPoller(int command, ref byte[] requestData, out byte[] responseData, long timeout = -1)
        {
            sockets.PairSocket monitorSocket = null;
            // A new inproc address per call keeps each call's monitor endpoint distinct.
            string monitorAddress = string.Format("inproc://{0}", Guid.NewGuid());
            responseData = new byte[0];

            try
            {
                bool result = false;
                Guid requestMessageId = Guid.NewGuid();
                netmq.SocketEvents monitorEvents = netmq.SocketEvents.Closed | netmq.SocketEvents.Disconnected;
                
                LoggerUtil.InfoLog($"Message-Id : {requestMessageId}", "SendWithPoller");

                // Set monitor socket for client.
                Client.Monitor(monitorAddress, monitorEvents);

                // Create monitor socket and connect.
                monitorSocket = new sockets.PairSocket();
                monitorSocket.Options.Linger = TimeSpan.Zero;
                monitorSocket.Connect(monitorAddress);

                // Send request.
                result = NetMQUtil.SendMessageParts(Client, requestMessageId, command, (uint)requestData.Length, ref requestData);
                if (result == false)
                {
                    LoggerUtil.ErrorLog($"Failed to send message parts", "SendWithPoller");
                    return false;
                }
                
                // Poll client and monitor socket.
                netmq.NetMQSelector selector = new netmq.NetMQSelector();
                // Index 0 is the client and index 1 the monitor; the checks below rely on this
                // order.
                netmq.NetMQSelector.Item[] items = new netmq.NetMQSelector.Item[] { new netmq.NetMQSelector.Item(Client, netmq.PollEvents.PollIn), 
                                                                                    new netmq.NetMQSelector.Item(monitorSocket, netmq.PollEvents.PollIn) };

                while (true)
                {
                    LoggerUtil.InfoLog($"Polling messages...", "SendWithPoller");

                    // Poll available sockets.
                    result = selector.Select(items, items.Length, timeout);

                    // Failed to poll.
                    if (result == false)
                    {
                        LoggerUtil.ErrorLog($"Polling failed", "SendWithPoller");
                        break;
                    }

                    // The client is checked first, so if both sockets are ready, the reply is
                    // handled and the monitor event waits for a later round.
                    if (items[0].ResultEvent == netmq.PollEvents.PollIn)
                    {
                        Guid responseMessageId;
                        int receiveCommand;
                        uint receiveLength;

                        // Receive message.
                        result = NetMQUtil.ReceiveMessageParts(items[0].Socket, out responseMessageId, out receiveCommand, out receiveLength, out responseData, netmq.SendReceiveConstants.InfiniteTimeout);
                        if (result == true)
                        {
                            LoggerUtil.InfoLog($"Response MessageId : {responseMessageId}", "SendWithPoller");

                            // Check message id.
                            if (requestMessageId == responseMessageId)
                            {
                                break;
                            }

                            // On a mismatch, result stays true and the loop polls again with the
                            // full timeout.
                            LoggerUtil.ErrorLog($"Message id doesn't match", "SendWithPoller");
                        }
                        else
                        {
                            LoggerUtil.ErrorLog($"Failed to receive message parts", "SendWithPoller");
                            break;
                        }
                    }
                    else if (items[1].ResultEvent == netmq.PollEvents.PollIn)
                    {
                        LoggerUtil.InfoLog($"Socket closed or disconnected", "SendWithPoller");

                        // Discards up to 1000 queued monitor frames, stopping as soon as none is
                        // left.
                        for (int i = 0; i < 1000; ++i)
                        {
                            if(netmq.ReceivingSocketExtensions.TrySkipFrame(items[1].Socket) == false)
                            {
                                break;
                            }
                        }
                        
                        result = false;
                        break;
                    }
                }

                return result;
            }
            catch (netmq.NetMQException e)
            {
                LoggerUtil.ErrorLog($"NetMQException caught while closing duplex client. Exception : {e}, HRESULT : {e.HResult}, ErrorCode : {e.ErrorCode}", "SendWithPoller");
                return false;
            }
            catch (Exception e)
            {
                LoggerUtil.ErrorLog($"Exception caught while closing duplex client. Exception : {e}, HRESULT : {e.HResult}", "SendWithPoller");
                return false;
            }
            finally
            {
                // Runs on every exit, including the early return after a failed send, so the pair
                // socket is always disposed once created.
                if(monitorSocket != null)
                {
                    monitorSocket.Disconnect(monitorAddress);
                    monitorSocket.Dispose();
                }
            }
        }

        /// <summary>
        /// Appends a NUL terminator and encodes as UTF-8; for example, "ab" is sent as the three
        /// bytes 0x61 0x62 0x00.
        /// </summary>
        public bool SendWithPoller(int command, string requestData, out byte[] responseData, long timeout = -1)
        {
            // Add nullptr at the end.
            requestData += "\0";

            UTF8Encoding encoding = new UTF8Encoding();
            byte[] byteData = encoding.GetBytes(requestData);

            return SendWithPoller(command, ref byteData, out responseData, timeout);
        }

        public bool IsServerResponsive(TimeSpan timeout)
        {
            byte[] requestData = new byte[0];
            byte[] responseData;

            // Sends an empty payload; a 5-second TimeSpan becomes 5000 ms for the poller.
            return SendWithPoller(CommandConstants.IsServerResponsive, ref requestData, out responseData, (long)timeout.TotalMilliseconds);
        }

        public bool IsServerResponsive()
        {
            return IsServerResponsive(NetMQConstants.ServerResponseCheckTimeout);
        }
    }
}
