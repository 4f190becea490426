/*
 * States for restart and stand-by cycles, numbered 0 to 6; an unset value reads NOTHING_TO_DO.
 */
namespace DorteTia.AppConfiguration.DataModel
{
    public enum MefRestartStatus
    {
        NOTHING_TO_DO = 0,
        RESTART_ASKED = 1,
        RESTARTING = 2,
        STOPPING_SERVICES_BEFORE_RESTART = 3,
        STAND_BY_ASKED = 4,
        STAND_BY = 5,
        STOPPING_SERVICES_BEFORE_STAND_BY = 6
    }
}
