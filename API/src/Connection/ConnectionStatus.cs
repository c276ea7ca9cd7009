/*
 * Holds the client's connection state in user-scoped settings that persist between runs: the
 * offline flag, the re-authentication flag and the session token. The static ConnectionStatus
 * setters write through to the single ConnectionStatusSettings instance and save at once. Only a
 * real change of Offline raises OfflineChanged. DaltariaClient updates both flags after each
 * request, and the authentication endpoint stores the token.
 */
using System.Configuration;

namespace API.Connection
{
    public class ConnectionStatus
    {
        public delegate void BasicHandler();

        /// <summary>
        /// Fires after Offline changes and has been saved; handlers read Offline themselves, and
        /// Reset does not raise it.
        /// </summary>
        public static event BasicHandler OfflineChanged;

        public static bool Offline
        {
            get => ConnectionStatusSettings.Default.Offline;
            set
            {
                // Assigning the current value saves nothing and fires nothing, so the Offline =
                // false set after each response stays quiet while already online.
                if (ConnectionStatusSettings.Default.Offline != value)
                {
                    ConnectionStatusSettings.Default.Offline = value;
                    ConnectionStatusSettings.Default.Save();
                    OfflineChanged?.Invoke();
                }
            }
        }

        public static bool NeedAuthentication
        {
            // Always false while offline; the stored value shows again once Offline is false.
            get => !Offline && ConnectionStatusSettings.Default.NeedAuthentication;
            set
            {
                ConnectionStatusSettings.Default.NeedAuthentication = value;
                ConnectionStatusSettings.Default.Save();
            }
        }

        public static string AuthenticationToken
        {
            get => ConnectionStatusSettings.Default.AuthenticationToken;
            set
            {
                ConnectionStatusSettings.Default.AuthenticationToken = value;
                ConnectionStatusSettings.Default.Save();
            }
        }

        /// <summary>
        /// Restores the declared defaults (offline false, re-authentication needed true, empty
        /// token), then saves; OfflineChanged is not raised.
        /// </summary>
        public static void Reset()
        {
            ConnectionStatusSettings.Default.Reset();
            ConnectionStatusSettings.Default.Save();
        }

        public static void Upgrade()
        {
            ConnectionStatusSettings.Default.Upgrade();
            ConnectionStatusSettings.Default.Save();
        }
    }

    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "16.2.0.0")]
    internal sealed partial class ConnectionStatusSettings : global::System.Configuration.ApplicationSettingsBase
    {
        /// <summary>
        /// One process-wide instance wrapped by ApplicationSettingsBase.Synchronized, which every
        /// static ConnectionStatus property shares.
        /// </summary>
        private static ConnectionStatusSettings defaultInstance = ((ConnectionStatusSettings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new ConnectionStatusSettings())));

        public static ConnectionStatusSettings Default
        {
            get
            {
                return defaultInstance;
            }
        }

#nullable enable

        /// <summary>
        /// User-scoped, so the value is stored per user; the declared default applies until a save.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool Offline
        {
            get
            {
                return ((bool)(this["Offline"]));
            }
            set
            {
                this["Offline"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool NeedAuthentication
        {
            get
            {
                return ((bool)(this["NeedAuthentication"]));
            }
            set
            {
                this["NeedAuthentication"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string AuthenticationToken
        {
            get
            {
                return ((string)(this["AuthenticationToken"]));
            }
            set
            {
                this["AuthenticationToken"] = value;
            }
        }
#nullable disable
    }
}
