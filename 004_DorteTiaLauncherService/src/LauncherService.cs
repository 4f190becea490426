/*
 * Runs as a Windows service that sets up logging on start and then starts two thread-pool timers.
 * One checks the watcher service every 20 seconds, starting at once, and starts it if it is
 * stopped. The other calls the app-launching helper every minute, after a 5-second delay. Each
 * callback logs exceptions instead of letting them escape, and OnStop disposes both timers.
 */
using System;
using System.Reflection;
using System.ServiceProcess;
using System.Threading;
using DorteTia.LauncherService.Core.Helpers;
using DorteTia.Toolkit.Logger;

namespace DorteTia.LauncherService
{
  internal class LauncherService : ServiceBase
  {
    private Timer _watcherHealthChecker;
    private Timer _appLauncherChecker;

    protected override void OnStart(string[] args)
    {
      base.OnStart(args);

      // Logging is registered before the timers exist, since both callbacks log.
      LogHelper.RegisterLog(string.Empty, Assembly.GetEntryAssembly().GetName().Name);
      LogHelper.Log("LauncherService starts");

      this._watcherHealthChecker =
        new Timer(this.OnWatcherHealthCheck, null, TimeSpan.FromSeconds(0), TimeSpan.FromSeconds(20));
      this._appLauncherChecker =
        new Timer(this.OnAppLauncherCheck, null, TimeSpan.FromSeconds(5), TimeSpan.FromMinutes(1));
    }

    private void OnAppLauncherCheck(object state)
    {
      try
      {
        LauncherServiceActionHelper.ManageAppsLaunching();
      }
      catch (Exception exception)
      {
        // An exception that escapes a timer callback would end the process.
        LogHelper.LogError(exception);
      }
    }

    private void OnWatcherHealthCheck(object state)
    {
      try
      {
        using ServiceController controller = new ServiceController(@"DorteTia.WatcherService");

        if (controller.Status == ServiceControllerStatus.Stopped)
        {
          LogHelper.Log(
            "Le service 'DorteTia.WatcherService' n'est pas lancé. Ce dernier va être redémarré.",
            LogHelper.Level.Warning);
          // Start only requests the start and does not wait for the service to be running.
          controller.Start();
        }
      }
      catch (Exception exception)
      {
        LogHelper.LogError(exception);
      }
    }

    protected override void OnStop()
    {
      base.OnStop();
      this._watcherHealthChecker.Dispose();
      this._appLauncherChecker.Dispose();
      LogHelper.Log("LauncherService stops");
    }
  }
}
