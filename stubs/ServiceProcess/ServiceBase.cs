// Stand-in for System.ServiceProcess.ServiceBase off Windows, where there is no service control
// manager: Run starts the service in this process and stops it on SIGTERM or Ctrl+C.
using System.Runtime.InteropServices;
using System.Threading;

namespace System.ServiceProcess
{
    public class ServiceBase
    {
        protected virtual void OnStart(string[] args)
        {
        }

        protected virtual void OnStop()
        {
        }

        /// <summary>
        /// Calls OnStart, blocks until SIGTERM or SIGINT, then calls OnStop.
        /// </summary>
        public static void Run(ServiceBase service)
        {
            using var stopRequested = new ManualResetEventSlim();
            void Stop(PosixSignalContext context)
            {
                context.Cancel = true;
                stopRequested.Set();
            }
            using var terminate = PosixSignalRegistration.Create(PosixSignal.SIGTERM, Stop);
            using var interrupt = PosixSignalRegistration.Create(PosixSignal.SIGINT, Stop);

            service.OnStart(Array.Empty<string>());
            stopRequested.Wait();
            service.OnStop();
        }
    }
}
