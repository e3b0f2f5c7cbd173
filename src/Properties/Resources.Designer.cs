namespace eDocPluginXML.Properties {
    
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Resources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("eDocPluginXML.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string CannotDetect {
            get {
                return ResourceManager.GetString("CannotDetect", resourceCulture);
            }
        }
        
        internal static string demoMark {
            get {
                return ResourceManager.GetString("demoMark", resourceCulture);
            }
        }
        
        internal static string InvalidEDocDriver {
            get {
                return ResourceManager.GetString("InvalidEDocDriver", resourceCulture);
            }
        }
        
        internal static string LicManMissing {
            get {
                return ResourceManager.GetString("LicManMissing", resourceCulture);
            }
        }
        
        internal static global::System.Drawing.Bitmap logo_edoc {
            get {
                object obj = ResourceManager.GetObject("logo_edoc", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string pluginTitle {
            get {
                return ResourceManager.GetString("pluginTitle", resourceCulture);
            }
        }
    }
}
