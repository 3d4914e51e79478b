namespace OBVATO.Core.SOQUIJ.Resources {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class SoquijStrings {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal SoquijStrings() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("OBVATO.Core.SOQUIJ.Resources.SoquijStrings", typeof(SoquijStrings).Assembly);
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
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The SOQUIJ module could not be loaded..
        /// </summary>
        public static string ErrorSoquijModule {
            get {
                return ResourceManager.GetString("ErrorSoquijModule", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Outlays were imported for {0} of {1} accounts..
        /// </summary>
        public static string ImportationCountAccount {
            get {
                return ResourceManager.GetString("ImportationCountAccount", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The court number is not valid..
        /// </summary>
        public static string InvalidCourtNumber {
            get {
                return ResourceManager.GetString("InvalidCourtNumber", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to outlay(s) imported.
        /// </summary>
        public static string OutlayImported {
            get {
                return ResourceManager.GetString("OutlayImported", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Accessed on {0}.
        /// </summary>
        public static string PdfAccessed {
            get {
                return ResourceManager.GetString("PdfAccessed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Court number: {0}.
        /// </summary>
        public static string PdfHeaderCour {
            get {
                return ResourceManager.GetString("PdfHeaderCour", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Matter {0}.
        /// </summary>
        public static string PdfHeaderMatter {
            get {
                return ResourceManager.GetString("PdfHeaderMatter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Page &amp;p;.
        /// </summary>
        public static string PdfPage {
            get {
                return ResourceManager.GetString("PdfPage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to SOQUIJ docket.
        /// </summary>
        public static string PdfPlumitifTitle {
            get {
                return ResourceManager.GetString("PdfPlumitifTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to SOQUIJ roll.
        /// </summary>
        public static string PdfRoleTitle {
            get {
                return ResourceManager.GetString("PdfRoleTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The import of SOQUIJ outlays is finished..
        /// </summary>
        public static string SoquijOutlayImportFinish {
            get {
                return ResourceManager.GetString("SoquijOutlayImportFinish", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Unable to connect to SOQUIJ..
        /// </summary>
        public static string SoquijUnableToConnect {
            get {
                return ResourceManager.GetString("SoquijUnableToConnect", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to SOQUIJ answered with an unknown error..
        /// </summary>
        public static string SoquijUnknownError {
            get {
                return ResourceManager.GetString("SoquijUnknownError", resourceCulture);
            }
        }
        /// <summary>
        ///   Looks up a localized string similar to The SOQUIJ service version ({0}) is not supported by this program (supported version: {1})..
        /// </summary>
        public static string SoquijVersionNotSupported {
            get {
                return ResourceManager.GetString("SoquijVersionNotSupported", resourceCulture);
            }
        }
    }
}
