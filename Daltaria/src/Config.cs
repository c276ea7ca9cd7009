/*
 * Thin logging wrapper over the generated user settings. Each operation writes a log line first;
 * `Save` swallows any exception, so a failed save loses changes silently, and `Reset` persists
 * nothing until `Save` is called.
 */
using System;

namespace Daltaria
{
    public static class Config
    {
        internal static Properties.Settings Property => Properties.Settings.Default;

        public static void Save()
        {
            Log.File("Config.Save()");

            try
            {
                Properties.Settings.Default.Save();
            }
            catch (Exception)
            {
            }
        }

        public static void Reset()
        {
            Log.File("Config.Reset()");
            Properties.Settings.Default.Reset();
        }

        internal static void Upgrade()
        {
            Log.File("Config.Upgrade()");
            Properties.Settings.Default.Upgrade();
        }
    }
}
