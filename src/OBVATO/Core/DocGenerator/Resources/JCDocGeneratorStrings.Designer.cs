namespace OBVATO.Core.DocGenerator.Resources {
    /// <summary>
    ///   Une classe de ressource fortement typée destinée, entre autres, à la consultation des chaînes localisées.
    /// </summary>
    // Cette classe a été générée automatiquement par la classe StronglyTypedResourceBuilder
    // à l'aide d'un outil, tel que ResGen ou Visual Studio.
    // Pour ajouter ou supprimer un membre, modifiez votre fichier .ResX, puis réexécutez ResGen
    // avec l'option /str ou régénérez votre projet VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public partial class JCDocGeneratorStrings {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal JCDocGeneratorStrings() {
        }
        
        /// <summary>
        ///   Retourne l'instance ResourceManager mise en cache utilisée par cette classe.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("OBVATO.Core.DocGenerator.Resources.JCDocGeneratorStrings", typeof(JCDocGeneratorStrings).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Remplace la propriété CurrentUICulture du thread actuel pour toutes
        ///   les recherches de ressources à l'aide de cette classe de ressource fortement typée.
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
        
        public static string ContentTypeChain {
            get {
                return ResourceManager.GetString("ContentTypeChain", resourceCulture);
            }
        }
        
        public static string ContentTypeDoc {
            get {
                return ResourceManager.GetString("ContentTypeDoc", resourceCulture);
            }
        }
        
        public static string ContentTypeEmail {
            get {
                return ResourceManager.GetString("ContentTypeEmail", resourceCulture);
            }
        }
        
        public static string ContentTypeGroup {
            get {
                return ResourceManager.GetString("ContentTypeGroup", resourceCulture);
            }
        }
        
        public static string ContentTypePaper {
            get {
                return ResourceManager.GetString("ContentTypePaper", resourceCulture);
            }
        }
        
        public static string ContentTypeTemplate {
            get {
                return ResourceManager.GetString("ContentTypeTemplate", resourceCulture);
            }
        }
        
        public static string ContentTypeText {
            get {
                return ResourceManager.GetString("ContentTypeText", resourceCulture);
            }
        }
        
        public static string DataTypeFilter {
            get {
                return ResourceManager.GetString("DataTypeFilter", resourceCulture);
            }
        }
        
        public static string ExcelTemplateFilterGroup {
            get {
                return ResourceManager.GetString("ExcelTemplateFilterGroup", resourceCulture);
            }
        }
        
        public static string FamilyActivity {
            get {
                return ResourceManager.GetString("FamilyActivity", resourceCulture);
            }
        }
        
        public static string FamilyBarreauQc {
            get {
                return ResourceManager.GetString("FamilyBarreauQc", resourceCulture);
            }
        }
        
        public static string FamilyClient {
            get {
                return ResourceManager.GetString("FamilyClient", resourceCulture);
            }
        }
        
        public static string FamilyCorpo {
            get {
                return ResourceManager.GetString("FamilyCorpo", resourceCulture);
            }
        }
        
        public static string FamilyFinance {
            get {
                return ResourceManager.GetString("FamilyFinance", resourceCulture);
            }
        }
        
        public static string FamilyFinancialAnalysis {
            get {
                return ResourceManager.GetString("FamilyFinancialAnalysis", resourceCulture);
            }
        }
        
        public static string FamilyJurisMandat {
            get {
                return ResourceManager.GetString("FamilyJurisMandat", resourceCulture);
            }
        }
        
        public static string FamilyList {
            get {
                return ResourceManager.GetString("FamilyList", resourceCulture);
            }
        }
        
        public static string FamilyMinuteBook {
            get {
                return ResourceManager.GetString("FamilyMinuteBook", resourceCulture);
            }
        }
        
        public static string FamilyStats {
            get {
                return ResourceManager.GetString("FamilyStats", resourceCulture);
            }
        }
        
        public static string FamilySupplier {
            get {
                return ResourceManager.GetString("FamilySupplier", resourceCulture);
            }
        }
        
        public static string FamilyTEC {
            get {
                return ResourceManager.GetString("FamilyTEC", resourceCulture);
            }
        }
        
        public static string FamilyTrust {
            get {
                return ResourceManager.GetString("FamilyTrust", resourceCulture);
            }
        }
        
        public static string FamilyUndefined {
            get {
                return ResourceManager.GetString("FamilyUndefined", resourceCulture);
            }
        }
        
        public static string FieldInterProcAddress {
            get {
                return ResourceManager.GetString("FieldInterProcAddress", resourceCulture);
            }
        }
        
        public static string FieldNAProcAdress {
            get {
                return ResourceManager.GetString("FieldNAProcAdress", resourceCulture);
            }
        }
        
        public static string FieldNullProcAddress {
            get {
                return ResourceManager.GetString("FieldNullProcAddress", resourceCulture);
            }
        }
        
        public static string FieldPrivateProcAddress {
            get {
                return ResourceManager.GetString("FieldPrivateProcAddress", resourceCulture);
            }
        }
        
        public static string LibraryFilter {
            get {
                return ResourceManager.GetString("LibraryFilter", resourceCulture);
            }
        }
    }
}
