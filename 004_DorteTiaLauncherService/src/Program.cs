/*
 * Entry point that hosts LauncherService through ServiceBase.Run, blocking until stopped.
 */
using System.ServiceProcess;

namespace DorteTia.LauncherService
{
  internal class Program
  {
    private static void Main(string[] args)
    {
      ServiceBase.Run(new LauncherService());
    }
  }
}
