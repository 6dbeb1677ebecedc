namespace VistaBatterySaver.Properties {
    
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Resources() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("VistaBatterySaver.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string strOn {
            get {
                return ResourceManager.GetString("strOn", resourceCulture);
            }
        }
        
        internal static string strOff {
            get {
                return ResourceManager.GetString("strOff", resourceCulture);
            }
        }
        
        internal static string msgSidebarNotRunningTitle {
            get {
                return ResourceManager.GetString("msgSidebarNotRunningTitle", resourceCulture);
            }
        }
        
        internal static string msgSidebarNotRunning {
            get {
                return ResourceManager.GetString("msgSidebarNotRunning", resourceCulture);
            }
        }
        
        internal static string msgAeroEnabled {
            get {
                return ResourceManager.GetString("msgAeroEnabled", resourceCulture);
            }
        }
        
        internal static string msgAeroDisabled {
            get {
                return ResourceManager.GetString("msgAeroDisabled", resourceCulture);
            }
        }
        
        internal static string msgHelp {
            get {
                return ResourceManager.GetString("msgHelp", resourceCulture);
            }
        }
        
        internal static System.Drawing.Bitmap checkMark {
            get {
                object obj = ResourceManager.GetObject("checkMark", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap Diaporama {
            get {
                object obj = ResourceManager.GetObject("Diaporama", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap sidebar {
            get {
                object obj = ResourceManager.GetObject("sidebar", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap elevated {
            get {
                object obj = ResourceManager.GetObject("elevated", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap onPlug {
            get {
                object obj = ResourceManager.GetObject("onPlug", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap onBat {
            get {
                object obj = ResourceManager.GetObject("onBat", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
    }
}
