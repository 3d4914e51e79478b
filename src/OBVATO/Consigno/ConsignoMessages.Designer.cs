namespace OBVATO.Consigno {
    /// <summary>
    ///   Une classe de ressource fortement typée destinée, entre autres choses, à la consultation des chaînes localisées.
    /// </summary>
    // Cette classe a été générée automatiquement par la classe StronglyTypedResourceBuilder
    // à l'aide d'un outil, tel que ResGen ou Visual Studio.
    // Pour ajouter ou supprimer un membre, modifiez votre fichier .ResX, puis réexécutez ResGen
    // avec l'option /str ou régénérez votre projet VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class ConsignoMessages {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal ConsignoMessages() {
        }
        
        /// <summary>
        ///   Retourne l'instance ResourceManager mise en cache utilisée par cette classe.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("OBVATO.Consigno.ConsignoMessages", typeof(ConsignoMessages).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Remplace la propriété CurrentUICulture du thread actuel pour toutes les
        ///   recherches de ressources à l'aide de cette classe de ressource fortement typée.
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
        ///   Recherche une chaîne localisée semblable à The username or password provided in the request is invalid.
        /// </summary>
        internal static string AunthenticationFailed {
            get {
                return ResourceManager.GetString("AunthenticationFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Duplicate document names are not allowed.
        /// </summary>
        internal static string ErrDuplicateDocNames {
            get {
                return ResourceManager.GetString("ErrDuplicateDocNames", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à You have to login as user in order to perform this operation.
        /// </summary>
        internal static string MustLoginAsUser {
            get {
                return ResourceManager.GetString("MustLoginAsUser", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à No API host defined for Consigno account definition.
        /// </summary>
        internal static string NoAPIHostDefined {
            get {
                return ResourceManager.GetString("NoAPIHostDefined", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à No API key defined in Consigno account definition.
        /// </summary>
        internal static string NoAPIKey {
            get {
                return ResourceManager.GetString("NoAPIKey", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à No API secret key defined in Consigno account definition.
        /// </summary>
        internal static string NoAPISecret {
            get {
                return ResourceManager.GetString("NoAPISecret", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à No API user name defined in Consigno account definition.
        /// </summary>
        internal static string NoAPIUserName {
            get {
                return ResourceManager.GetString("NoAPIUserName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à No API user password defined in Consigno account definition.
        /// </summary>
        internal static string NoAPIUserPassword {
            get {
                return ResourceManager.GetString("NoAPIUserPassword", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à No Certifio certificate found.
        /// </summary>
        internal static string NoCertifioCertificateFound {
            get {
                return ResourceManager.GetString("NoCertifioCertificateFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à No signer was created with Certifio.
        /// </summary>
        internal static string NoSignerWithCertifio {
            get {
                return ResourceManager.GetString("NoSignerWithCertifio", resourceCulture);
            }
        }
    }
}
