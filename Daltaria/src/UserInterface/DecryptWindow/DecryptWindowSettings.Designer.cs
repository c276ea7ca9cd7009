namespace Daltaria.UserInterface.DecryptWindow {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "16.3.0.0")]
    internal sealed partial class DecryptWindowSettings : global::System.Configuration.ApplicationSettingsBase {
        
        private static DecryptWindowSettings defaultInstance = ((DecryptWindowSettings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new DecryptWindowSettings())));
        
        public static DecryptWindowSettings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool LeaveEncryptedFile {
            get {
                return ((bool)(this["LeaveEncryptedFile"]));
            }
            set {
                this["LeaveEncryptedFile"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool LeaveEncryptedDirectory {
            get {
                return ((bool)(this["LeaveEncryptedDirectory"]));
            }
            set {
                this["LeaveEncryptedDirectory"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int PostDecryptionActionEnum {
            get {
                return ((int)(this["PostDecryptionActionEnum"]));
            }
            set {
                this["PostDecryptionActionEnum"] = value;
            }
        }
    }
}
