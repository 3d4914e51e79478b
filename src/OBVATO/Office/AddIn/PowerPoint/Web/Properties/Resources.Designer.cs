namespace OBVATO.Office.Addin.PowerPoint.Web.Properties {
    using System;


    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    // The strings of the PowerPoint web add-in, in Resources.resx beside this file.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }

        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("OBVATO.Office.Addin.PowerPoint.Web.Properties.Resources", typeof(Resources).Assembly);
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

        /// <summary>
        ///   Looks up a localized string similar to Présentation OpenDocument.
        /// </summary>
        internal static string OdpFilterName {
            get {
                return ResourceManager.GetString("OdpFilterName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to PDF.
        /// </summary>
        internal static string PdfFilterName {
            get {
                return ResourceManager.GetString("PdfFilterName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to PDF et présentation PowerPoint.
        /// </summary>
        internal static string PdfPresentationFilterName {
            get {
                return ResourceManager.GetString("PdfPresentationFilterName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Présentation PowerPoint prenant en charge les macros.
        /// </summary>
        internal static string PptmFilterName {
            get {
                return ResourceManager.GetString("PptmFilterName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Présentation PowerPoint.
        /// </summary>
        internal static string PptxFilterName {
            get {
                return ResourceManager.GetString("PptxFilterName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Enregistrer sous....
        /// </summary>
        internal static string SaveAsButtonLabel {
            get {
                return ResourceManager.GetString("SaveAsButtonLabel", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Votre document a été enregistré..
        /// </summary>
        internal static string TxtFileSaved {
            get {
                return ResourceManager.GetString("TxtFileSaved", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Document XPS.
        /// </summary>
        internal static string XpsFilterName {
            get {
                return ResourceManager.GetString("XpsFilterName", resourceCulture);
            }
        }
    }
}
