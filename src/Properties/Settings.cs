/*
 * Generated settings class with one user-scoped bool, extractImages, whose default is true. It is
 * reached through the shared Default instance. The form binds its image checkbox to this value and
 * saves it on closing.
 */
namespace testDocX2Html.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "9.0.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        /// <summary>
        /// Synchronized wraps the instance so settings access from several threads is serialized.
        /// </summary>
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool extractImages {
            get {
                // The value comes back as an object from the settings store and is unboxed to
                // bool.
                return ((bool)(this["extractImages"]));
            }
            set {
                this["extractImages"] = value;
            }
        }
    }
}
