/*
 * Sends a status code and optional source path to a client by acting as the server end of the
 * named pipe "dcpservice", writing the text "code|srcPath" as UTF-8 bytes.
 */
using System;
using System.Text;
using System.ServiceProcess;
using AgentUtil;
using System.IO.Pipes;
using System.Security.Principal;


namespace AgentUtil
{
    class ServiceUtil

    {
        public static void SendStatusToService(string serviceName, int code, string srcPath = "")

        {

            try

            {

                string result = code.ToString() + "|" + srcPath;



                byte[] message = Encoding.UTF8.GetBytes(result);

                using (NamedPipeServerStream serverpipe = new NamedPipeServerStream("dcpservice"))

                {

                    // Blocks the caller with no timeout until a client connects; any pipe failure
                    // is only logged.
                    serverpipe.WaitForConnection();

                    serverpipe.Write(message, 0, message.Length);

                }

            }

            catch (Exception ex)

            {

                LoggerUtil.ErrorLog("SendStatusToService : Exception caught while sending StatusCode [ " + code.ToString() + " ] to Service : " + ex.Message);

            }

        }

    }
}
