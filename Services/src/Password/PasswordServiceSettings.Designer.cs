namespace Services.Password {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "16.1.0.0")]
    public sealed class PasswordServiceSettings : global::System.Configuration.ApplicationSettingsBase {
        
        private static PasswordServiceSettings defaultInstance = ((PasswordServiceSettings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new PasswordServiceSettings())));
        
        public static PasswordServiceSettings Default {
            get {
                return defaultInstance;
            }
        }

        /// <summary>
        ///  Hash to client face password to validate if client face local password has been inputed corrected in a later stadge.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string LocalPasswordHash {
            get {
                return ((string)(this["LocalPasswordHash"]));
            }
            set {
                this["LocalPasswordHash"] = value;
            }
        }

        /// <summary>
        /// Salt for client face local password.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string LocalPasswordSalt {
            get {
                return ((string)(this["LocalPasswordSalt"]));
            }
            set {
                this["LocalPasswordSalt"] = value;
            }
        }
    }
}
