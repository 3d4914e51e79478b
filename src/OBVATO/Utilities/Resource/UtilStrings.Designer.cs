#pragma warning disable 1591

namespace OBVATO.Utilities.Resource {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class UtilStrings {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal UtilStrings() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if ((resourceMan == null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("OBVATO.Utilities.Resource.UtilStrings", typeof(UtilStrings).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string TxtLongDateFirstDay {
            get {
                return ResourceManager.GetString("TxtLongDateFirstDay", resourceCulture);
            }
        }
        
        internal static string TxtLongDateSecondDay {
            get {
                return ResourceManager.GetString("TxtLongDateSecondDay", resourceCulture);
            }
        }
        
        internal static string TxtLongDateThirdDay {
            get {
                return ResourceManager.GetString("TxtLongDateThirdDay", resourceCulture);
            }
        }
        
        internal static string TxtLongDateNormalDay {
            get {
                return ResourceManager.GetString("TxtLongDateNormalDay", resourceCulture);
            }
        }
        
        internal static string TxtLongDateMonthYear {
            get {
                return ResourceManager.GetString("TxtLongDateMonthYear", resourceCulture);
            }
        }
        
        internal static string TxtLongDateMonthYearAbr {
            get {
                return ResourceManager.GetString("TxtLongDateMonthYearAbr", resourceCulture);
            }
        }
    }
}
