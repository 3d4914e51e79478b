namespace OBVATO.DataImporter {
    /// <summary>
    ///   Une classe de ressource fortement typée destinée, entre autres, à la consultation des chaînes localisées.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class ImporterUIStrings {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal ImporterUIStrings() {
        }
        
        /// <summary>
        ///   Retourne l'instance ResourceManager mise en cache utilisée par cette classe.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("OBVATO.DataImporter.ImporterUIStrings", typeof(ImporterUIStrings).Assembly);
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

        /// <summary>
        ///   Recherche une chaîne localisée semblable à Impossible de se connecter à la base de données Maître : {0}.
        /// </summary>
        public static string ErrMaitreConnect {
            get {
                return ResourceManager.GetString("ErrMaitreConnect", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à Importer les dossiers de Maître.
        /// </summary>
        public static string MaitreImportMatter {
            get {
                return ResourceManager.GetString("MaitreImportMatter", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à Le client du dossier importé est invalide.
        /// </summary>
        public static string XmlImporterClientActorInvalid {
            get {
                return ResourceManager.GetString("XmlImporterClientActorInvalid", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à Employé introuvable : .
        /// </summary>
        public static string XmlImporterEmployeeNotFound {
            get {
                return ResourceManager.GetString("XmlImporterEmployeeNotFound", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à Le dossier importé est invalide : .
        /// </summary>
        public static string XmlImporterInvalidMatter {
            get {
                return ResourceManager.GetString("XmlImporterInvalidMatter", resourceCulture);
            }
        }
    }
}
