using System.CodeDom.Compiler;
using System.Configuration;
using System.Diagnostics;

namespace Daltaria.UserInterface.EncryptWindow {
    [GeneratedCode("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "15.9.0.0")]
    internal sealed class EncryptWindow : ApplicationSettingsBase {

        private static EncryptWindow defaultInstance = (EncryptWindow)Synchronized(new EncryptWindow());

        public static EncryptWindow Default {
            get {
                return defaultInstance;
            }
        }

        [UserScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("True")]
        public bool KeepSourceAfterDecrypt {
            get {
                return (bool)this["KeepSourceAfterDecrypt"];
            }
            set {
                this["KeepSourceAfterDecrypt"] = value;
            }
        }

        [UserScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("False")]
        public bool CreateSharedDocument {
            get {
                return (bool)this["CreateSharedDocument"];
            }
            set {
                this["CreateSharedDocument"] = value;
            }
        }

        public EncryptWindow() {
        }
    }
}
