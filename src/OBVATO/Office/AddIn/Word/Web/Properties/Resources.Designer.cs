namespace OBVATO.Office.AddIn.Word.Web.Properties {
    using System;


    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    // The strings of the Word web add-in, in Resources.resx beside this file.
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
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("OBVATO.Office.AddIn.Word.Web.Properties.Resources", typeof(Resources).Assembly);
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
        ///   Looks up a localized string similar to Dictionnaire.
        /// </summary>
        internal static string DictionaryLabel {
            get {
                return ResourceManager.GetString("DictionaryLabel", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Document Word 97-2003.
        /// </summary>
        internal static string DocFilterName {
            get {
                return ResourceManager.GetString("DocFilterName", resourceCulture);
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
        ///   Looks up a localized string similar to Document Word.
        /// </summary>
        internal static string DocxFilterName {
            get {
                return ResourceManager.GetString("DocxFilterName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Modèle Word 97-2003.
        /// </summary>
        internal static string DotFilterName {
            get {
                return ResourceManager.GetString("DotFilterName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Modèle Word.
        /// </summary>
        internal static string DotxFilterName {
            get {
                return ResourceManager.GetString("DotxFilterName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Insérer un accord.
        /// </summary>
        internal static string InsertAccordLabel {
            get {
                return ResourceManager.GetString("InsertAccordLabel", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Insérer un bloc.
        /// </summary>
        internal static string InsertBlockLabel {
            get {
                return ResourceManager.GetString("InsertBlockLabel", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Insérer un champ.
        /// </summary>
        internal static string InsertFieldLabel {
            get {
                return ResourceManager.GetString("InsertFieldLabel", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Insérer une liste.
        /// </summary>
        internal static string InsertListLabel {
            get {
                return ResourceManager.GetString("InsertListLabel", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Insérer une question.
        /// </summary>
        internal static string InsertQuestionLabel {
            get {
                return ResourceManager.GetString("InsertQuestionLabel", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Connexion.
        /// </summary>
        internal static string lblConnectButton {
            get {
                return ResourceManager.GetString("lblConnectButton", resourceCulture);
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
        ///   Looks up a localized string similar to Texte OpenDocument.
        /// </summary>
        internal static string OdtFilterName {
            get {
                return ResourceManager.GetString("OdtFilterName", resourceCulture);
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
        ///   Looks up a localized string similar to PDF et document Word.
        /// </summary>
        internal static string PdfWordFilterName {
            get {
                return ResourceManager.GetString("PdfWordFilterName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Aperçu.
        /// </summary>
        internal static string PreviewLabel {
            get {
                return ResourceManager.GetString("PreviewLabel", resourceCulture);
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
        ///   Looks up a localized string similar to Enregistre le modèle dans la bibliothèque.
        /// </summary>
        internal static string SaveModelButtonTooltip {
            get {
                return ResourceManager.GetString("SaveModelButtonTooltip", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Confirmation.
        /// </summary>
        internal static string TxtConfirmation {
            get {
                return ResourceManager.GetString("TxtConfirmation", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Les modifications du document seront perdues. Voulez-vous continuer ?.
        /// </summary>
        internal static string TxtConfirmCancel {
            get {
                return ResourceManager.GetString("TxtConfirmCancel", resourceCulture);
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
