/*
 * Entry point that hands control to the Windows service runtime, which runs WatcherService.
 */
using System.ServiceProcess;

namespace DorteTia.ServiceWatcher
{
    class Program
    {
        static void Main(string[] args)
        {
            ServiceBase.Run(new WatcherService());
        }
    }
}
