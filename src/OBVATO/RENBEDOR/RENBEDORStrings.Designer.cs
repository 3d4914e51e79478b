namespace OBVATO.RENBEDOR {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class RENBEDORStrings {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal RENBEDORStrings() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("OBVATO.RENBEDOR.RENBEDORStrings", typeof(RENBEDORStrings).Assembly);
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
        ///   Looks up a localized string similar to Corporate incorporator.
        /// </summary>
        public static string CorporateIncorporator {
            get {
                return ResourceManager.GetString("CorporateIncorporator", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Corporate name.
        /// </summary>
        public static string CorporateName {
            get {
                return ResourceManager.GetString("CorporateName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Corporation name.
        /// </summary>
        public static string CorporationName {
            get {
                return ResourceManager.GetString("CorporationName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Corporation name (English).
        /// </summary>
        public static string CorporationNameEnglish {
            get {
                return ResourceManager.GetString("CorporationNameEnglish", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Corporation name (French).
        /// </summary>
        public static string CorporationNameFrench {
            get {
                return ResourceManager.GetString("CorporationNameFrench", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The corporation name must contain one of these words: {0}.
        /// </summary>
        public static string CorporationNameMustHaveWord {
            get {
                return ResourceManager.GetString("CorporationNameMustHaveWord", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Corporation number.
        /// </summary>
        public static string CorporationNumber {
            get {
                return ResourceManager.GetString("CorporationNumber", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cover letter.
        /// </summary>
        public static string CoverLetter {
            get {
                return ResourceManager.GetString("CoverLetter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to First NUANS report.
        /// </summary>
        public static string FirstNUANSReport {
            get {
                return ResourceManager.GetString("FirstNUANSReport", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to First name.
        /// </summary>
        public static string FirstName {
            get {
                return ResourceManager.GetString("FirstName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Individual directors and incorporators.
        /// </summary>
        public static string IndividualDirectorIncorporators {
            get {
                return ResourceManager.GetString("IndividualDirectorIncorporators", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Initial return.
        /// </summary>
        public static string InitialReturn {
            get {
                return ResourceManager.GetString("InitialReturn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0}: ceased on {1}.
        /// </summary>
        public static string InitialReturnCeaseDate {
            get {
                return ResourceManager.GetString("InitialReturnCeaseDate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Director.
        /// </summary>
        public static string InitialReturnDirector {
            get {
                return ResourceManager.GetString("InitialReturnDirector", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Other.
        /// </summary>
        public static string InitialReturnOther {
            get {
                return ResourceManager.GetString("InitialReturnOther", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to President.
        /// </summary>
        public static string InitialReturnPresident {
            get {
                return ResourceManager.GetString("InitialReturnPresident", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Secretary.
        /// </summary>
        public static string InitialReturnSecretary {
            get {
                return ResourceManager.GetString("InitialReturnSecretary", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0}: started on {1}.
        /// </summary>
        public static string InitialReturnStartDate {
            get {
                return ResourceManager.GetString("InitialReturnStartDate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Treasurer.
        /// </summary>
        public static string InitialReturnTreasurer {
            get {
                return ResourceManager.GetString("InitialReturnTreasurer", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to is mandatory.
        /// </summary>
        public static string IsMandatory {
            get {
                return ResourceManager.GetString("IsMandatory", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Last name.
        /// </summary>
        public static string LastName {
            get {
                return ResourceManager.GetString("LastName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Middle name.
        /// </summary>
        public static string MiddleName {
            get {
                return ResourceManager.GetString("MiddleName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Give either a minimum and maximum number of directors or a fixed number.
        /// </summary>
        public static string MinMaxDirectorOrFixedError {
            get {
                return ResourceManager.GetString("MinMaxDirectorOrFixedError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Notice of change.
        /// </summary>
        public static string NOC {
            get {
                return ResourceManager.GetString("NOC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to NUANS report with summary.
        /// </summary>
        public static string NUANSWithSummary {
            get {
                return ResourceManager.GetString("NUANSWithSummary", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to NUANS report without summary.
        /// </summary>
        public static string NUANSWithoutSummary {
            get {
                return ResourceManager.GetString("NUANSWithoutSummary", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to A start date is required for the other position.
        /// </summary>
        public static string OtherStartDateError {
            get {
                return ResourceManager.GetString("OtherStartDateError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to By name.
        /// </summary>
        public static string PreSearchName {
            get {
                return ResourceManager.GetString("PreSearchName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to By corporation number.
        /// </summary>
        public static string PreSearchNoCorpo {
            get {
                return ResourceManager.GetString("PreSearchNoCorpo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Staff assisted.
        /// </summary>
        public static string PreSearchStaffAssisted {
            get {
                return ResourceManager.GetString("PreSearchStaffAssisted", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Registered office address.
        /// </summary>
        public static string RegisteredOfficeAddress {
            get {
                return ResourceManager.GetString("RegisteredOfficeAddress", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Second NUANS report.
        /// </summary>
        public static string SecondNUANSReport {
            get {
                return ResourceManager.GetString("SecondNUANSReport", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Staff assisted search.
        /// </summary>
        public static string StaffAssisted {
            get {
                return ResourceManager.GetString("StaffAssisted", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} must be between {1} and {2} characters.
        /// </summary>
        public static string StringLengthError {
            get {
                return ResourceManager.GetString("StringLengthError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Terms and conditions.
        /// </summary>
        public static string TermsAndConditions {
            get {
                return ResourceManager.GetString("TermsAndConditions", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Address.
        /// </summary>
        public static string TxtAddresse {
            get {
                return ResourceManager.GetString("TxtAddresse", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Federal.
        /// </summary>
        public static string TxtFederal {
            get {
                return ResourceManager.GetString("TxtFederal", resourceCulture);
            }
        }
    }
}
