namespace OBVATO.Core.Conflict {
    /// <summary>
    /// Texts of the conflict search (labels, filters, CSV import messages), read from
    /// ConflictStrings.resx in the current UI culture (French in ConflictStrings.fr.resx).
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class ConflictStrings {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal ConflictStrings() {
        }

        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("OBVATO.Core.Conflict.ConflictStrings", typeof(ConflictStrings).Assembly);
                }
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        public static string AdversePartyLabel {
            get {
                return ResourceManager.GetString("AdversePartyLabel", resourceCulture);
            }
        }

        public static string Associate {
            get {
                return ResourceManager.GetString("Associate", resourceCulture);
            }
        }

        public static string CSVColumnDoesNotMatch {
            get {
                return ResourceManager.GetString("CSVColumnDoesNotMatch", resourceCulture);
            }
        }

        public static string CSVConflictBadFormat {
            get {
                return ResourceManager.GetString("CSVConflictBadFormat", resourceCulture);
            }
        }

        public static string CSVInvalidBoolean {
            get {
                return ResourceManager.GetString("CSVInvalidBoolean", resourceCulture);
            }
        }

        public static string CSVInvalidDateFormat {
            get {
                return ResourceManager.GetString("CSVInvalidDateFormat", resourceCulture);
            }
        }

        public static string CSVInvalidDelimiter {
            get {
                return ResourceManager.GetString("CSVInvalidDelimiter", resourceCulture);
            }
        }

        public static string CSVInvalidPersonType {
            get {
                return ResourceManager.GetString("CSVInvalidPersonType", resourceCulture);
            }
        }

        public static string CSVValueRequired {
            get {
                return ResourceManager.GetString("CSVValueRequired", resourceCulture);
            }
        }

        public static string CaseworkerLabel {
            get {
                return ResourceManager.GetString("CaseworkerLabel", resourceCulture);
            }
        }

        public static string ClientLabel {
            get {
                return ResourceManager.GetString("ClientLabel", resourceCulture);
            }
        }

        public static string ClientRespondantLabel {
            get {
                return ResourceManager.GetString("ClientRespondantLabel", resourceCulture);
            }
        }

        public static string Entity {
            get {
                return ResourceManager.GetString("Entity", resourceCulture);
            }
        }

        public static string ErrorConflictIsInactive {
            get {
                return ResourceManager.GetString("ErrorConflictIsInactive", resourceCulture);
            }
        }

        public static string MatterDescriptionLabel {
            get {
                return ResourceManager.GetString("MatterDescriptionLabel", resourceCulture);
            }
        }

        public static string MatterLabel {
            get {
                return ResourceManager.GetString("MatterLabel", resourceCulture);
            }
        }

        public static string Relation {
            get {
                return ResourceManager.GetString("Relation", resourceCulture);
            }
        }

        public static string RoleFilter {
            get {
                return ResourceManager.GetString("RoleFilter", resourceCulture);
            }
        }

        public static string SimilarLabel {
            get {
                return ResourceManager.GetString("SimilarLabel", resourceCulture);
            }
        }

        public static string TextLabel {
            get {
                return ResourceManager.GetString("TextLabel", resourceCulture);
            }
        }
    }
}
