/*
 * Windows service that every 10 seconds checks a fixed list of services and starts any found
 * stopped, logging a warning before each start. OnStart creates the timer, sets the service names
 * and registers the log key; each tick walks the list; OnStop disposes the timer to end the
 * checks.
 */
using DorteTia.Toolkit.Logger;
using System;
using System.ServiceProcess;

namespace DorteTia.ServiceWatcher
{
    public class WatcherService : ServiceBase
    {
        string _logKey;
        System.Threading.Timer _timer;
        string[] _services;

        protected override void OnStart(string[] args)
        {
            base.OnStart(args);
            _logKey = "WatcherService";
            _timer = new System.Threading.Timer(OnTick, null, TimeSpan.FromSeconds(10), TimeSpan.FromSeconds(10));
            _services = new string[] { "DorteTia.ServiceProvider", "DorteTia.ApiService" };
            LogHelper.RegisterLog(_logKey, "DorteTia." + _logKey);
        }
        private void OnTick(object state)
        {
            foreach (var s in _services)
            {
                CheckService(s);
            }
        }

        private void CheckService(string serviceName)
        {
            try
            {
                using var controller = new ServiceController(serviceName);
                // Only the Stopped state triggers a start; pending or paused states are left
                // alone.
                if (controller.Status == ServiceControllerStatus.Stopped)
                {
                    LogHelper.Log(@$"Le service '{serviceName}' n'est pas lancé. Ce dernier va être redémarré.", LogHelper.Level.Warning, _logKey);
                    controller.Start();
                }
            }
            catch (Exception ex)
            {
                // Catching inside each check lets the loop in OnTick go on to the next name when
                // one fails.
                LogHelper.LogError(ex, _logKey, true);
            }
        }

        protected override void OnStop()
        {
            _timer.Dispose();
        }
    }
}
