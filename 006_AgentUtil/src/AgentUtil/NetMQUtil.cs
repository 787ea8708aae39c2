using NetMQ;
using System;
using System.IO;
using System.IO.MemoryMappedFiles;

namespace AgentUtil
{
    /// <summary>
    /// The frames of one message between the agent and its clients: [message id (16 bytes)],
    /// command (4 bytes), data length (4 bytes), data. Numbers are little-endian.
    /// </summary>
    static class NetMQUtil
    {
        public static bool SendMessageParts(IOutgoingSocket socket, int command, uint length, ref byte[] data)
        {
            try
            {
                socket.SendMoreFrame(BitConverter.GetBytes(command)).SendMoreFrame(BitConverter.GetBytes(length)).SendFrame(data);
                return true;
            }
            catch (Exception e)
            {
                LoggerUtil.ErrorLog($"Exception caught while sending message parts. Exception : {e}", "SendMessageParts");
            }
            return false;
        }

        public static bool SendMessageParts(IOutgoingSocket socket, Guid messageId, int command, uint length, ref byte[] data)
        {
            try
            {
                socket.SendMoreFrame(messageId.ToByteArray());
                return SendMessageParts(socket, command, length, ref data);
            }
            catch (Exception e)
            {
                LoggerUtil.ErrorLog($"Exception caught while sending message parts. Exception : {e}", "SendMessageParts");
            }
            return false;
        }

        public static bool ReceiveMessageParts(IReceivingSocket socket, out int command, out uint length, out byte[] data, TimeSpan timeout)
        {
            command = 0;
            length = 0;
            data = new byte[0];
            byte[] commandFrame, lengthFrame;
            bool more;
            try
            {
                if (!socket.TryReceiveFrameBytes(timeout, out commandFrame, out more) || !more || commandFrame.Length != 4 ||
                    !socket.TryReceiveFrameBytes(timeout, out lengthFrame, out more) || !more || lengthFrame.Length != 4 ||
                    !socket.TryReceiveFrameBytes(timeout, out data, out more))
                {
                    LoggerUtil.ErrorLog("Timed out or unexpected frames while receiving message parts", "ReceiveMessageParts");
                    data = data ?? new byte[0];
                    return false;
                }
                // A message with more frames than expected is drained so the next one starts clean.
                if (more)
                {
                    socket.SkipMultipartMessage();
                    return false;
                }
                command = BitConverter.ToInt32(commandFrame, 0);
                length = BitConverter.ToUInt32(lengthFrame, 0);
                return true;
            }
            catch (Exception e)
            {
                LoggerUtil.ErrorLog($"Exception caught while receiving message parts. Exception : {e}", "ReceiveMessageParts");
            }
            return false;
        }

        public static bool ReceiveMessageParts(IReceivingSocket socket, out Guid messageId, out int command, out uint length, out byte[] data, TimeSpan timeout)
        {
            messageId = Guid.Empty;
            command = 0;
            length = 0;
            data = new byte[0];
            byte[] idFrame;
            bool more;
            try
            {
                if (!socket.TryReceiveFrameBytes(timeout, out idFrame, out more) || !more || idFrame.Length != 16)
                {
                    LoggerUtil.ErrorLog("Timed out or unexpected frames while receiving the message id", "ReceiveMessageParts");
                    if (more)
                    {
                        socket.SkipMultipartMessage();
                    }
                    return false;
                }
                messageId = new Guid(idFrame);
                return ReceiveMessageParts(socket, out command, out length, out data, timeout);
            }
            catch (Exception e)
            {
                LoggerUtil.ErrorLog($"Exception caught while receiving message parts. Exception : {e}", "ReceiveMessageParts");
            }
            return false;
        }

        /// <summary>
        /// The agent publishes each port in a named shared memory block "Global\" + port id, as an
        /// int at offset 0. False when the block does not exist (the agent is not running).
        /// </summary>
        public static bool ReadPortNumberFromSharedMemory(string portId, int reserved, out int port)
        {
            port = -1;
            try
            {
                using (MemoryMappedFile block = MemoryMappedFile.OpenExisting("Global\\" + portId, MemoryMappedFileRights.Read))
                using (MemoryMappedViewAccessor view = block.CreateViewAccessor(0, 4, MemoryMappedFileAccess.Read))
                {
                    port = view.ReadInt32(0);
                }
                return port > 0;
            }
            catch (Exception e)
            {
                LoggerUtil.ErrorLog($"Port {portId} not published. Exception : {e.Message}", "ReadPortNumberFromSharedMemory");
            }
            return false;
        }
    }
}
