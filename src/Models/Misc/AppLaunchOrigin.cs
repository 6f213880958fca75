/*
 * Enumerates where an app launch came from, with explicit integer values.
 */
namespace NorvoVo.Models.Misc
{
    public enum AppLaunchOrigin
    {
        TASKBAR = 0,
        SHORTCUT_KEY = 1,
        TASKTRAY = 2,
        OTHERS = 3,
        UNKNOWN = 4
    }
}
