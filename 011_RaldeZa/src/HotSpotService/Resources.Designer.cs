namespace HotSpotService {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("HotSpotService.Resources", typeof(Resources).Assembly);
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
        
        internal static string CertBackup {
            get {
                return ResourceManager.GetString("CertBackup", resourceCulture);
            }
        }
        
        internal static string CertData {
            get {
                return ResourceManager.GetString("CertData", resourceCulture);
            }
        }
        
        internal static string CertData1117 {
            get {
                return ResourceManager.GetString("CertData1117", resourceCulture);
            }
        }
        
        internal static string CertData18 {
            get {
                return ResourceManager.GetString("CertData18", resourceCulture);
            }
        }
        
        internal static string CertData19 {
            get {
                return ResourceManager.GetString("CertData19", resourceCulture);
            }
        }
        
        internal static string CertDataOld {
            get {
                return ResourceManager.GetString("CertDataOld", resourceCulture);
            }
        }
    }
}
