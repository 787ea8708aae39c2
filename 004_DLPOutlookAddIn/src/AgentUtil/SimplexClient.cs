/*
 * Sends command-tagged messages one way to a local process over a NetMQ push socket on 127.0.0.1.
 * Initialize creates and connects the socket and must succeed before either Send overload is used.
 * Both overloads pass the command, byte count and payload to NetMQUtil.SendMessageParts. Close,
 * which the finalizer also runs, disconnects, disposes and clears the socket, so Initialize can be
 * called again afterwards.
 */
using NetMQ;
using NetMQ.Sockets;
using System;

namespace AgentUtil
{
    class SimplexClient
    {
        private PushSocket PushSocket;
        private string Address;

        public SimplexClient()
        {
        }

        ~SimplexClient()
        {
            Close();
        }

        public bool Initialize(int portNumber)
        {
            try
            {
                PushSocket = new PushSocket();
                // When the socket is disposed, unsent messages are kept for up to five seconds, so
                // a message sent just before Close can still be delivered.
                PushSocket.Options.Linger = TimeSpan.FromSeconds(5.0f);
                Address = String.Format("tcp://127.0.0.1:{0}", portNumber);
                PushSocket.Connect(Address);

                // Connecting does not wait for a peer, so true means the socket is set up, not
                // that something listens on the port.
                return true;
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

        public void Close()
        {
            try
            {
                if (PushSocket != null)
                {
                    if (Address != null)
                    {
                        PushSocket.Disconnect(Address);
                    }

                    PushSocket.Dispose();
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

            // Cleared even when disposal threw, so a later Close, including the finalizer's, skips
            // the socket.
            PushSocket = null;
        }

        public Boolean Send(Int32 command, ref Byte[] data)
        {
            LoggerUtil.InfoLog($"Command  : {command}", "Send");
            LoggerUtil.InfoLog($"DataSize : {data.Length}", "Send");
            return NetMQUtil.SendMessageParts(PushSocket, command, (UInt32)data.Length, ref data);
        }

        public Boolean Send(Int32 command, String data)
        {
            LoggerUtil.InfoLog($"Command       : {command}", "Send");
            LoggerUtil.InfoLog($"String.Length : {data.Length}", "Send");

            // The terminating NUL is added before encoding, so the byte count sent includes it.
            // For example, "abc" becomes 4 bytes, and "é" becomes 3: two for the letter and one
            // for the NUL.
            data += "\0";
            Byte[] dataInBytes = System.Text.Encoding.UTF8.GetBytes(data);

            LoggerUtil.InfoLog($"Data.Length   : {dataInBytes.Length}", "Send");

            return NetMQUtil.SendMessageParts(PushSocket, command, (UInt32)dataInBytes.Length, ref dataInBytes);
        }
    }
}
