/*
 * Runs a receiver thread that subscribes to every message published on a local TCP port and passes
 * each command and payload to OnSimplexMessageCallback. Initialize starts the thread and blocks
 * until it reports through InitializationFinishedEvent and IsInitializationSuccess, which the two
 * threads share. The receiver watches its subscriber socket with a monitor. On a disconnect or
 * close event, it asks OnPortQueryCallback for a port again and rebuilds its sockets. Close stops
 * the receiver by sending an empty frame to the dealer socket the receiver binds at DealerAddress.
 */
using NetMQ;
using NetMQ.Sockets;
using System;
using System.Threading;

namespace AgentUtil
{
    class Subscriber
    {
        /// <summary>
        /// A unique inproc endpoint chosen on each Initialize. If it is still empty, Initialize
        /// never ran, and Close returns early.
        /// </summary>
        private String DealerAddress;
        /// <summary>
        /// The receiver thread sets this when its sockets are ready or when it gives up. Close
        /// disposes and nulls it, so the receiver sets it only through ?.
        /// </summary>
        private ManualResetEvent InitializationFinishedEvent;
        private bool IsInitializationSuccess;
        /// <summary>
        /// Called on the receiver thread before each connection attempt. Returning -1 makes the
        /// receiver report failure and exit.
        /// </summary>
        public OnPortQueryCallbackFunction OnPortQueryCallback;
        /// <summary>
        /// Called on the receiver thread for each received message. An exception thrown from it
        /// ends the receiver thread.
        /// </summary>
        public OnSimplexMessageCallbackFunction OnSimplexMessageCallback;

        public delegate int OnPortQueryCallbackFunction();

        public delegate void OnSimplexMessageCallbackFunction(int command, ref byte[] data);

        public Subscriber()
        {
            DealerAddress = string.Empty;
            InitializationFinishedEvent = new ManualResetEvent(false);
            IsInitializationSuccess = false;
        }

        ~Subscriber()
        {
            Close();
        }

        /// <summary>
        /// Returns true only when the receiver has set up its sockets within
        /// NetMQConstants.InitializeCodeCheckTimeout. On a timeout the thread is not stopped and
        /// may still finish setup later.
        /// </summary>
        public bool Initialize(OnPortQueryCallbackFunction onPortQueryCallback, OnSimplexMessageCallbackFunction onSimplexMessageCallback)
        {
            try
            {
                bool retValue = false;

                OnPortQueryCallback = onPortQueryCallback;
                OnSimplexMessageCallback = onSimplexMessageCallback;

                // A fresh GUID on each call keeps this endpoint distinct from one bound by an
                // earlier receiver.
                DealerAddress = string.Format("inproc://{0}", Guid.NewGuid());

                // Cleared before the thread starts, so a signal it gives at once is kept.
                IsInitializationSuccess = false;
                InitializationFinishedEvent.Reset();

                // A new Thread is a foreground thread by default, so the process stays alive while
                // the receiver runs until Close stops it.
                Thread MessageReceiverThread = new Thread(MessageReceiver);
                MessageReceiverThread.Start();

                LoggerUtil.InfoLog("Waiting for intialization to finish...", "Initialize");

                if (InitializationFinishedEvent.WaitOne(NetMQConstants.InitializeCodeCheckTimeout))
                {
                    LoggerUtil.InfoLog("Received signale from the event", "Initialize");
                    // Read only after the event is set, because the receiver writes the flag
                    // before it sets the event.
                    retValue = IsInitializationSuccess;
                }

                else
                {
                    LoggerUtil.ErrorLog("Wait failed. Unable to get intialization status", "Initialize");
                    retValue = false;
                }

                return retValue;
            }
            catch (NetMQException nEx)
            {
                LoggerUtil.ErrorLog($"NetMQException caught while initializing simplex client. Exception : {nEx}, HRESULT : {nEx.HResult}, ErrorCode : {nEx.ErrorCode}", "Initialize");
            }
            catch (Exception ex)
            {
                LoggerUtil.ErrorLog($"NetMQException caught while initializing simplex client. Exception : {ex}, HRESULT : {ex.HResult}", "Initialize");
            }

            return false;
        }

        /// <summary>
        /// Wakes the receiver by connecting a short-lived dealer to DealerAddress and sending one
        /// empty frame, which the receiver's responder treats as the stop signal. A second call
        /// finds the event already null, and if nothing is bound any more, it ignores the missing
        /// endpoint.
        /// </summary>
        public void Close()
        {
            DealerSocket dealerSocket = null;
            bool dealerSocketConnected = false;
            try
            {
                if (InitializationFinishedEvent != null)
                {
                    InitializationFinishedEvent.Dispose();
                    InitializationFinishedEvent = null;
                }

                if (string.IsNullOrEmpty(DealerAddress))
                {
                    return;
                }

                // EndpointNotFoundException means nothing is bound at DealerAddress, for example
                // because the receiver has already exited or is between reconnects. It is ignored.
                try
                {
                    dealerSocket = new DealerSocket();
                    // Five seconds of linger lets the empty frame still be delivered after the
                    // finally block disposes this socket.
                    dealerSocket.Options.Linger = TimeSpan.FromSeconds(5.0f);
                    dealerSocket.Connect(DealerAddress);
                    dealerSocketConnected = true;
                    // The frame's content is never read; only its arrival wakes the receiver's
                    // poll.
                    dealerSocket.SendFrameEmpty(false);
                }
                catch (EndpointNotFoundException)
                {
                }
            }
            catch (NetMQException nEx)
            {
                LoggerUtil.ErrorLog($"NetMQException caught while closing simplex client. Exception : {nEx}, HRESULT : {nEx.HResult}, ErrorCode : {nEx.ErrorCode}", "Close");
            }
            catch (Exception ex)
            {
                LoggerUtil.ErrorLog($"Exception caught while closing simplex client. Exception : {ex}, HRESULT : {ex.HResult}", "Close");
            }
            finally
            {
                if (dealerSocket != null)
                {
                    if (dealerSocketConnected)
                    {
                        dealerSocket.Disconnect(DealerAddress);
                    }

                    dealerSocket.Dispose();
                }
            }
        }

        /// <summary>
        /// Each pass of the outer loop builds one subscriber connection. The loop repeats only when
        /// the monitor reports that the subscriber disconnected or closed.
        /// </summary>
        private void MessageReceiver()
        {
            SubscriberSocket subscriberSocket = null;
            PairSocket connectorSocket = null;
            DealerSocket responderSocket = null;
            string subscriberAddress = null;
            string inprocAddress = null;
            bool responderSocketBound = false;
            bool subscriberSocketConnected = false;
            bool connectorSocketConnected = false;
            try
            {
                bool reconnecting = false;
                // Only these two monitor events are published, and either one triggers a
                // reconnect.
                SocketEvents socketEvents = SocketEvents.Disconnected | SocketEvents.Closed;

                while (true)
                {
                    // Queried again on every pass, so a reconnect can use a port that changed
                    // since Initialize.
                    var port = OnPortQueryCallback();
                    LoggerUtil.DebugLog(string.Format("Port : {0}", port), "MessageReceiver");

                    // On -1 the receiver reports failure and exits. This applies on reconnect
                    // passes too, where no sockets are rebuilt.
                    if (port == -1)
                    {
                        IsInitializationSuccess = false;
                        InitializationFinishedEvent?.Set();
                        return;
                    }

                    subscriberAddress = String.Format("tcp://127.0.0.1:{0}", port);
                    // A new inproc address on each pass, because each pass attaches a new monitor
                    // to a new subscriber socket.
                    inprocAddress = String.Format("inproc://{0}", Guid.NewGuid());

                    subscriberSocket = new SubscriberSocket();
                    // Zero linger drops pending messages on dispose, so teardown before a
                    // reconnect does not wait.
                    subscriberSocket.Options.Linger = TimeSpan.Zero;
                    // No topic filter, so every published message is received.
                    subscriberSocket.SubscribeToAnyTopic();
                    subscriberSocket.Connect(subscriberAddress);
                    subscriberSocketConnected = true;
                    // Monitor events for the subscriber are published at inprocAddress, where the
                    // pair socket below connects to read them.
                    subscriberSocket.Monitor(inprocAddress, socketEvents);

                    connectorSocket = new PairSocket();
                    connectorSocket.Options.Linger = TimeSpan.Zero;
                    connectorSocket.Connect(inprocAddress);
                    connectorSocketConnected = true;

                    responderSocket = new DealerSocket();
                    responderSocket.Options.Linger = TimeSpan.Zero;
                    // Bound again on every pass at the same DealerAddress, which is why the
                    // teardown below unbinds it before the next pass.
                    responderSocket.Bind(DealerAddress);
                    responderSocketBound = true;

                    // Reported only after all three sockets exist, so a true result from
                    // Initialize means Close can reach the responder. On reconnect passes the
                    // event is already set, so setting it again has no effect.
                    IsInitializationSuccess = true;
                    InitializationFinishedEvent?.Set();

                    var messageSelector = new NetMQSelector();

                    var items = new NetMQSelector.Item[]
                    {
                        new NetMQSelector.Item(subscriberSocket, PollEvents.PollIn),
                        new NetMQSelector.Item(connectorSocket, PollEvents.PollIn),
                        new NetMQSelector.Item(responderSocket, PollEvents.PollIn),
                    };

                    while (true)
                    {
                        LoggerUtil.DebugLog("Polling messages...", "MessageReceiver");

                        // A timeout of -1 blocks until a socket is readable. If the select fails,
                        // the receiver ends, because reconnecting stays false.
                        if (!messageSelector.Select(items, items.Length, -1L))
                        {
                            LoggerUtil.ErrorLog("Polling failed", "MessageReceiver");
                            break;
                        }

                        // Checked first, so a message that arrives in the same poll as a monitor
                        // event or stop signal is still delivered before the loop breaks.
                        if (items[0].ResultEvent == PollEvents.PollIn)
                        {
                            Int32 command;
                            UInt32 bytesToReceive;
                            Byte[] data;
                            // Reads the command, the byte count and the payload. The payload array
                            // is then passed by reference to the callback.
                            if (NetMQUtil.ReceiveMessageParts(items[0].Socket, out command, out bytesToReceive, out data, SendReceiveConstants.InfiniteTimeout))
                            {
                                LoggerUtil.InfoLog($"Command  : {command}", "MessageReceiver");
                                LoggerUtil.InfoLog($"DataSize : {bytesToReceive}", "MessageReceiver");
                                OnSimplexMessageCallback(command, ref data);
                            }

                            else
                            {
                                LoggerUtil.ErrorLog("Failed to receive message parts", "MessageReceiver");
                            }
                        }

                        if (items[1].ResultEvent == PollEvents.PollIn)
                        {
                            LoggerUtil.DebugLog("Socket closed or disconnected", "MessageReceiver");

                            // Reads off queued monitor frames without blocking, at most 1000,
                            // before the sockets are torn down.
                            for (int i = 0; i < 1000; ++i)
                            {
                                if (!items[1].Socket.TrySkipFrame())
                                {
                                    break;
                                }
                            }

                            // Makes the outer loop query the port again and rebuild all three
                            // sockets after teardown.
                            reconnecting = true;

                            break;
                        }

                        if (items[2].ResultEvent == PollEvents.PollIn)
                        {
                            LoggerUtil.InfoLog("Close signal received", "MessageReceiver");
                            // Consumes the empty stop frame. Because reconnecting stays false, the
                            // outer loop ends after teardown.
                            items[2].Socket.TrySkipFrame();
                            break;
                        }
                    }

                    // Teardown runs in the reverse order of setup. Each flag is reset and each
                    // variable nulled, so the finally block does not unbind, disconnect or dispose
                    // them again.
                    if (responderSocket != null)
                    {
                        if (responderSocketBound)
                        {
                            responderSocket.Unbind(DealerAddress);
                            responderSocketBound = false;
                        }

                        responderSocket.Dispose();
                        responderSocket = null;
                    }

                    if (connectorSocket != null)
                    {
                        if (connectorSocketConnected)
                        {
                            connectorSocket.Disconnect(inprocAddress);
                            connectorSocketConnected = false;
                        }

                        connectorSocket.Dispose();
                        connectorSocket = null;
                    }

                    if (subscriberSocket != null)
                    {
                        if (subscriberSocketConnected)
                        {
                            subscriberSocket.Disconnect(subscriberAddress);
                            subscriberSocketConnected = false;
                        }

                        subscriberSocket.Dispose();
                        subscriberSocket = null;
                    }

                    if (!reconnecting)
                    {
                        break;
                    }

                    reconnecting = false;
                }
            }
            catch (NetMQException nEx)
            {
                LoggerUtil.ErrorLog($"NetMQException caught in message receiver. Exception : {nEx}, HRESULT : {nEx.HResult}, ErrorCode : {nEx.ErrorCode}", "MessageReceiver");
                // Reporting failure here lets a waiting Initialize return false at once. If setup
                // had already succeeded, the flag just goes back to false.
                IsInitializationSuccess = false;
                InitializationFinishedEvent?.Set();
                return;
            }
            catch (Exception ex)
            {
                LoggerUtil.ErrorLog($"Exception caught in message receiver. Exception : {ex}, HRESULT : {ex.HResult}", "MessageReceiver");
                IsInitializationSuccess = false;
                InitializationFinishedEvent?.Set();
                return;
            }
            finally
            {
                // Cleans up sockets left by a pass that threw before its own teardown ran. After a
                // normal teardown all three are null and nothing happens here.
                if (responderSocket != null)
                {
                    if (responderSocketBound)
                    {
                        responderSocket.Unbind(DealerAddress);
                    }

                    responderSocket.Dispose();
                }

                if (connectorSocket != null)
                {
                    if (connectorSocketConnected)
                    {
                        connectorSocket.Disconnect(inprocAddress);
                    }

                    connectorSocket.Dispose();
                }

                if (subscriberSocket != null)
                {
                    if (subscriberSocketConnected)
                    {
                        subscriberSocket.Disconnect(subscriberAddress);
                    }

                    subscriberSocket.Dispose();
                }
            }
        }
    }
}
