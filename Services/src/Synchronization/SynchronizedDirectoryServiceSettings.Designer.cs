namespace Services.Synchronization {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "16.1.0.0")]
    public sealed partial class SynchronizedDirectoryServiceSettings : global::System.Configuration.ApplicationSettingsBase {
        
        private static SynchronizedDirectoryServiceSettings defaultInstance = ((SynchronizedDirectoryServiceSettings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new SynchronizedDirectoryServiceSettings())));
        
        public static SynchronizedDirectoryServiceSettings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string SynchronizedDirectories {
            get {
                return ((string)(this["SynchronizedDirectories"]));
            }
            set {
                this["SynchronizedDirectories"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool SynchronizationEnabled {
            get {
                return ((bool)(this["SynchronizationEnabled"]));
            }
            set {
                this["SynchronizationEnabled"] = value;
            }
        }
    }
}
