/*
 * Asks a local scanning service for a file's classification result and turns that result into a
 * yes, no or unknown answer. The service's port is read from shared memory, and the file path goes
 * over a duplex client as UTF-8. The protobuf reply is merged into a ClassificationWrapper1.
 * IsFileWork builds on GetFileScanResult and checks, under the shared policy lock, whether the
 * stored metadata still holds for the current policy version.
 */
using AgentUtil;
using System;
using Edlp.DataClassification;
using Google.Protobuf;

namespace DLPOutlookAddIn
{
    class CommonUtil
    {
        /// <summary>
        /// Every failure is logged and ends in the empty wrapper rather than an exception: no port,
        /// client setup failing, an unresponsive server, a failed send or a thrown exception.
        /// Callers must therefore test MetaData instead of catching.
        /// </summary>
        public static ClassificationWrapper1 GetFileScanResult(string filePath)
        {
            var fileInfo = new ClassificationWrapper1();
            try
            {
                int portNumber;
                if(!NetMQUtil.ReadPortNumberFromSharedMemory(PortIds.MedlpDuplex, -1, out portNumber))
                {
                    LoggerUtil.ErrorLog("Failed to read port number");
                    return fileInfo;
                }

                var client = new DuplexClient();
                if(!client.Initialize(portNumber))
                {
                    LoggerUtil.ErrorLog("Failed to initialize duplex client");
                    return fileInfo;
                }

                if(!client.IsServerResponsive())
                {
                    LoggerUtil.ErrorLog("Server is not responsive");
                    return fileInfo;
                }

                // Now send file path to server and receive the scan result
                var sendBuffer = System.Text.Encoding.UTF8.GetBytes(filePath);

                byte[] recvBuffer;                
                LoggerUtil.InfoLog("Sending get request to server...");
                // The path bytes go out with the GetScanResult command, and recvBuffer is only
                // read when the send reports success.
                var is_success = client.SendWithPoller(CommandConstants.GetScanResult, ref sendBuffer, out recvBuffer, -1);
                LoggerUtil.InfoLog($"Send finished. Result : {is_success}");
                if(is_success) 
                {
                    // Parses recvBuffer as a protobuf message into the wrapper, so an unsuccessful
                    // send leaves it with no MetaData.
                    fileInfo.MergeFrom(recvBuffer);
                }
            }
            catch(Exception ex)
            {
                LoggerUtil.ErrorLog($"Exception caught : {ex}");
            }
           
            return fileInfo;
        }

        /// <summary>
        /// Returns null when the answer is unknown: a network path, no metadata, or an active scan
        /// still needed. Otherwise it returns true for a nonzero LabelId and false for 0. fileInfo
        /// is null only in the network-path case.
        /// </summary>
        public static bool? IsFileWork(string filePath, out ClassificationWrapper1 fileInfo)
        {
            if (SystemUtil.IsNetworkPath(filePath))
            {
                LoggerUtil.InfoLog("Network path : " + filePath);
                fileInfo = null;
                return null;
            }

            fileInfo = CommonUtil.GetFileScanResult(filePath);

            // Util.Policy is read under Util.PolicyLock, so its PolicyVersion is taken under the
            // same lock other users of the policy hold.
            lock (Util.PolicyLock)
            {
                if (fileInfo.MetaData == null ||
                        AgentUtil.AgentUtil.IsActiveScanRequired(filePath, fileInfo.MetaData, Util.Policy.PolicyVersion))
                {
                    return null;
                }
            }

            return fileInfo.MetaData.LabelId != 0;
        }
    }
}
