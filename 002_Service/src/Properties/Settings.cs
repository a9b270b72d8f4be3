/*
 * Typed, application-scoped settings shared through one instance. Each property reads its value by
 * name from the base class indexer, which falls back to the attribute's default when configuration
 * supplies none.
 */
namespace BravoRo.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "9.0.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        /// <summary>
        /// ApplicationSettingsBase.Synchronized wraps the instance so concurrent requests can read
        /// it from many threads.
        /// </summary>
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        /// <summary>
        /// Read-only setting marked as a web service address. The getter casts the stored value to
        /// string, and the indexer key must match the property name exactly.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("http://sharepoint.example:82/_vti_bin/Lists.asmx")]
        [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.WebServiceUrl)]
        public string BravoRo_Service_SharePointLists_Lists {
            get {
                return ((string)(this["BravoRo_Service_SharePointLists_Lists"]));
            }
        }
        
        /// <summary>
        /// Same pattern for the second service address.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("http://sharepoint.example:82/_vti_bin/People.asmx")]
        [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.WebServiceUrl)]
        public string BravoRo_Service_SharePointPeople_People {
            get {
                return ((string)(this["BravoRo_Service_SharePointPeople_People"]));
            }
        }
    }
}
