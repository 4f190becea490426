/*
 * Holds the application file names read from the launcher's JSON configuration file.
 */
using System.Collections.Generic;

namespace DorteTia.LauncherService.Core.Data
{
    public class LauncherServiceConfiguration
    {
        public List<string> ApplicationsToLaunch { get; set; }
    }
}
