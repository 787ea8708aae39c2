using System;
using System.ServiceProcess;

namespace agent_troubleshooting_tool
{
    class service_oper
    {
        /// <summary>
        /// The service's status ("Running", "Stopped", ...), "Not Installed" when there is no such
        /// service (or no name).
        /// </summary>
        public string get_status(string serviceName)
        {
            try
            {
                using (ServiceController service = new ServiceController(serviceName))
                {
                    return service.Status.ToString();
                }
            }
            catch (Exception ex)
            {
                Logger.DEBUGMSG("service_oper.get_status : " + serviceName + " : " + ex.Message);
                return "Not Installed";
            }
        }

        /// <summary>
        /// Starts the service and waits up to timeoutMilliseconds; message tells why it is not
        /// running when it still is not.
        /// </summary>
        public void StartService(string serviceName, int timeoutMilliseconds, out string message)
        {
            message = string.Empty;
            try
            {
                using (ServiceController service = new ServiceController(serviceName))
                {
                    if (service.Status != ServiceControllerStatus.Running)
                    {
                        service.Start();
                        service.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromMilliseconds(timeoutMilliseconds));
                    }
                }
            }
            catch (Exception ex)
            {
                message = ex.InnerException != null ? ex.InnerException.Message : ex.Message;
                Logger.USERMSG("service_oper.StartService : " + serviceName + " : " + message);
            }
        }
    }
}
