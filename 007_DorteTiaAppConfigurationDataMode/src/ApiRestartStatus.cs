/*
 * Restart states for the API, numbered 0 to 5; an unset value reads NOTHING_TO_DO.
 */
namespace DorteTia.AppConfiguration.DataModel
{
    public enum ApiRestartStatus
    {
        NOTHING_TO_DO = 0,
        RESTART_ASKED = 1,
        RESTARTING = 2,
        ERROR = 3,
        NEVER_STARTED = 4,
        WAITING_FOR_RESTART = 5
    }
}
