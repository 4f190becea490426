/*
 * Finds configuration database files in the shared program-data folder and reads single settings
 * through a SettingService. Each getter makes its own SettingService, awaits one call on it, and
 * returns null when that call does not succeed.
 */
using DorteTia.AppConfiguration.DataModel;
using DorteTia.AppConfiguration.Services;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace DorteTia.Toolkit.Configuration.Helpers;

public static class DorteTiaConfigurationHelper
{
    /// <summary>
    /// GetFiles runs as soon as this is called, but the Where and Distinct filters run only when
    /// the caller enumerates the result. The ".db" check is case-sensitive, so ".DB" files are
    /// dropped.
    /// </summary>
    public static IEnumerable<string> GetDorteTiaDbConfigFilePathList()
    {
        // GetFiles throws DirectoryNotFoundException when the program-data folder is absent. Name
        // filter example: "DorteTia.Config.db" splits into 3 parts and "DorteTia.Config.Site.db"
        // into 4; five or more parts are dropped.
        var liste = Directory.GetFiles(Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
            "Welnetix",
            "DorteTiaDesktop"), "DorteTia.Config.*")
          .Where(p => p.EndsWith(".db"))
          .Where(f => Path.GetFileName(f).Split(".").Length == 3 || Path.GetFileName(f).Split(".").Length == 4)
          .Distinct();
        return liste;
    }

    public async static Task<DorteTiaConfiguration?> GetDorteTiaLocalConfiguration()
    {
        // The using declaration disposes the service when the method returns, which is after the
        // awaited call has finished.
        using var localSettings = new SettingService();
        var ret = await localSettings.RetrieveDorteTiaConfiguration();
        // A failed result becomes null, so callers get no detail about why it failed.
        if (!ret.IsSuccess)
        {
            return null;
        }

        return ret.Result;
    }

    public async static Task<string?> GetDirectApiUrl(bool addVersionIfNextLevel)
    {
        using var localSettings = new SettingService();
        // The flag is passed on as it is.
        var ret = await localSettings.GetDirectApiUrl(addVersionIfNextLevel);
        if (!ret.IsSuccess)
        {
            return null;
        }

        return ret.Result;
    }

    public async static Task<string?> GetSynchroApiUrl(bool addVersion)
    {
        using var localSettings = new SettingService();
        var ret = await localSettings.GetSynchroApiUrl(addVersion);
        if (!ret.IsSuccess)
        {
            return null;
        }

        return ret.Result;
    }

    public async static Task<string?> GetCurrentVersionSync()
    {
        using var localSettings = new SettingService();
        var ret = await localSettings.RetrieveCurrentVersion();
        if (!ret.IsSuccess)
        {
            return null;
        }

        return ret.Result;
    }

    /// <summary>
    /// The nullable bool lets null mean failure while false still means cloud inactive.
    /// </summary>
    public async static Task<bool?> GetIsCloudActive()
    {
        using var localSettings = new SettingService();
        var ret = await localSettings.RetrieveIsCloudActive();
        if (!ret.IsSuccess)
        {
            return null;
        }

        return ret.Result;
    }
}
