using System;
using System.ServiceProcess;

namespace Shared.Service
{
    /// <summary>
    /// Starts, stops and reports a Windows service, waiting for each change to finish.
    /// </summary>
    public class ServiceControllerEx
    {
        private ServiceController controller_;

        public ServiceControllerEx(string serviceName)
        {
            controller_ = new ServiceController(serviceName);
        }

        public ServiceControllerStatus status()
        {
            controller_.Refresh();
            return controller_.Status;
        }

        public string getServiceStatus()
        {
            return status().ToString();
        }

        /// <summary>
        /// Throws when the service is not running after timeout.
        /// </summary>
        public void startService(TimeSpan timeout)
        {
            controller_.Start();
            controller_.WaitForStatus(ServiceControllerStatus.Running, timeout);
        }

        public void stopService(TimeSpan timeout)
        {
            controller_.Stop();
            controller_.WaitForStatus(ServiceControllerStatus.Stopped, timeout);
        }

        public void restartService(TimeSpan timeout)
        {
            if (status() != ServiceControllerStatus.Stopped)
                stopService(timeout);
            startService(timeout);
        }
    }
}
