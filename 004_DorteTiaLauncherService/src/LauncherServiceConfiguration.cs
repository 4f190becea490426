/*
 * Holds a settable list of application strings, null until assigned.
 */
using System.Collections.Generic;

namespace DorteTia.LauncherService
{
  public class LauncherServiceConfiguration
  {
    public List<string> ApplicationsToLaunch { get; set; }
  }
}
