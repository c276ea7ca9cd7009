/*
 * Gives one access point to the service settings and upgrades or resets them together with the
 * connection status.
 */
using Services.Password;
using Services.Synchronization;


namespace Services
{
    public static class ServicesSettingsManager
    {
        /// <summary>
        /// Both properties return the shared Default instance, so edits made through them reach the
        /// same settings object.
        /// </summary>
        public static PasswordServiceSettings PasswordServiceSettings { get => PasswordServiceSettings.Default; }
        public static SynchronizedDirectoryServiceSettings SynchronizedDirectoryServiceSettings { get => SynchronizedDirectoryServiceSettings.Default; }

        /// <summary>
        /// Each settings object is upgraded and then saved before the next one, and the connection
        /// status comes last.
        /// </summary>
        public static void Upgrade()
        {
            PasswordServiceSettings.Upgrade();
            PasswordServiceSettings.Save();

            SynchronizedDirectoryServiceSettings.Upgrade();
            SynchronizedDirectoryServiceSettings.Save();

            API.Connection.ConnectionStatus.Upgrade();
        }

        /// <summary>
        /// Same order as Upgrade, but restoring default values.
        /// </summary>
        public static void Reset()
        {
            PasswordServiceSettings.Reset();
            PasswordServiceSettings.Save();

            SynchronizedDirectoryServiceSettings.Reset();
            SynchronizedDirectoryServiceSettings.Save();

            API.Connection.ConnectionStatus.Reset();
        }
    }
}
