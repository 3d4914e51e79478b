namespace OBVATO.Office.AddIn.Excel.Web.Properties {
    using System;


    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    // The strings of the Excel web add-in, in Resources.resx beside this file.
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
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("OBVATO.Office.AddIn.Excel.Web.Properties.Resources", typeof(Resources).Assembly);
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
        ///   Looks up a localized string similar to Gestion documentaire.
        /// </summary>
        internal static string DocManagementGroup {
            get {
                return ResourceManager.GetString("DocManagementGroup", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Gestion de modèle.
        /// </summary>
        internal static string ModelManagementGroup {
            get {
                return ResourceManager.GetString("ModelManagementGroup", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Gestion de modèle.
        /// </summary>
        internal static string ModelManagementLabel {
            get {
                return ResourceManager.GetString("ModelManagementLabel", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Feuille de calcul OpenDocument.
        /// </summary>
        internal static string OdsFilterName {
            get {
                return ResourceManager.GetString("OdsFilterName", resourceCulture);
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
        ///   Looks up a localized string similar to PDF et classeur Excel.
        /// </summary>
        internal static string PdfWorkbookFilterName {
            get {
                return ResourceManager.GetString("PdfWorkbookFilterName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Enregistrer.
        /// </summary>
        internal static string SaveButtonLabel {
            get {
                return ResourceManager.GetString("SaveButtonLabel", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Enregistrer le modèle.
        /// </summary>
        internal static string SaveModelButtonLabel {
            get {
                return ResourceManager.GetString("SaveModelButtonLabel", resourceCulture);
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
        ///   Looks up a localized string similar to Classeur Excel 97-2003.
        /// </summary>
        internal static string XlsFilterName {
            get {
                return ResourceManager.GetString("XlsFilterName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Classeur Excel prenant en charge les macros.
        /// </summary>
        internal static string XlsmFilterName {
            get {
                return ResourceManager.GetString("XlsmFilterName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Classeur Excel.
        /// </summary>
        internal static string XlsxFilterName {
            get {
                return ResourceManager.GetString("XlsxFilterName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Modèle Excel 97-2003.
        /// </summary>
        internal static string XltFilterName {
            get {
                return ResourceManager.GetString("XltFilterName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Modèle Excel prenant en charge les macros.
        /// </summary>
        internal static string XltmFilterName {
            get {
                return ResourceManager.GetString("XltmFilterName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Modèle Excel.
        /// </summary>
        internal static string XltxFilterName {
            get {
                return ResourceManager.GetString("XltxFilterName", resourceCulture);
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
