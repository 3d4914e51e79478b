namespace OBVATO.SYRANOR {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class SYRANORStrings {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal SYRANORStrings() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("OBVATO.SYRANOR.SYRANORStrings", typeof(SYRANORStrings).Assembly);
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
        ///   Looks up a localized string similar to Activities.
        /// </summary>
        public static string Activities {
            get {
                return ResourceManager.GetString("Activities", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The main activity code is mandatory.
        /// </summary>
        public static string ActivityCode1 {
            get {
                return ResourceManager.GetString("ActivityCode1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to An activity is required for a name validation by the registry staff.
        /// </summary>
        public static string ActivityRequiredForNameValidation {
            get {
                return ResourceManager.GetString("ActivityRequiredForNameValidation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Address.
        /// </summary>
        public static string Address {
            get {
                return ResourceManager.GetString("Address", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to At least one phone number is required for each person.
        /// </summary>
        public static string AtLeastOnePhoneNumberForFedEntity {
            get {
                return ResourceManager.GetString("AtLeastOnePhoneNumberForFedEntity", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Business name.
        /// </summary>
        public static string BusinessName {
            get {
                return ResourceManager.GetString("BusinessName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to cannot be more than {0} characters.
        /// </summary>
        public static string CannotBeMoreThan {
            get {
                return ResourceManager.GetString("CannotBeMoreThan", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The date of ceasing to exist cannot be in the past.
        /// </summary>
        public static string CeaseToExistDateGreatherThanNow {
            get {
                return ResourceManager.GetString("CeaseToExistDateGreatherThanNow", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Corporation.
        /// </summary>
        public static string Corporation {
            get {
                return ResourceManager.GetString("Corporation", resourceCulture);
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
        ///   Looks up a localized string similar to The word &quot;{0}&quot; of the name &quot;{1}&quot; needs a precision.
        /// </summary>
        public static string CorporateNamePrecision {
            get {
                return ResourceManager.GetString("CorporateNamePrecision", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The words &quot;{0}&quot; of the name &quot;{1}&quot; need a precision.
        /// </summary>
        public static string CorporateNamePrecisions {
            get {
                return ResourceManager.GetString("CorporateNamePrecisions", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The signatory of the name must be one of the incorporators.
        /// </summary>
        public static string CorporateNameSignatoryNotIncorporator {
            get {
                return ResourceManager.GetString("CorporateNameSignatoryNotIncorporator", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The description of the main activity .
        /// </summary>
        public static string DescActivityCode1 {
            get {
                return ResourceManager.GetString("DescActivityCode1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The description of the secondary activity .
        /// </summary>
        public static string DescActivityCode2 {
            get {
                return ResourceManager.GetString("DescActivityCode2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Designated person.
        /// </summary>
        public static string DesignatedPerson {
            get {
                return ResourceManager.GetString("DesignatedPerson", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Director.
        /// </summary>
        public static string Director {
            get {
                return ResourceManager.GetString("Director", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to At least one director, officer or shareholder is mandatory.
        /// </summary>
        public static string EntitiesMandatory {
            get {
                return ResourceManager.GetString("EntitiesMandatory", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Person.
        /// </summary>
        public static string Entity {
            get {
                return ResourceManager.GetString("Entity", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Company.
        /// </summary>
        public static string EntityCIE {
            get {
                return ResourceManager.GetString("EntityCIE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Natural person.
        /// </summary>
        public static string EntityPHY {
            get {
                return ResourceManager.GetString("EntityPHY", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Partnership.
        /// </summary>
        public static string EntitySOC {
            get {
                return ResourceManager.GetString("EntitySOC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Type of person.
        /// </summary>
        public static string EntityType {
            get {
                return ResourceManager.GetString("EntityType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Enterprise name.
        /// </summary>
        public static string EntrepriseName {
            get {
                return ResourceManager.GetString("EntrepriseName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The service returned an error. Please contact technical support..
        /// </summary>
        public static string ErrorContactSupportTechnique {
            get {
                return ResourceManager.GetString("ErrorContactSupportTechnique", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Establishments.
        /// </summary>
        public static string Establishements {
            get {
                return ResourceManager.GetString("Establishements", resourceCulture);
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
        ///   Looks up a localized string similar to First name of the signatory.
        /// </summary>
        public static string FirstNameSignature {
            get {
                return ResourceManager.GetString("FirstNameSignature", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Director.
        /// </summary>
        public static string FunctionAdministrateur {
            get {
                return ResourceManager.GetString("FunctionAdministrateur", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Other.
        /// </summary>
        public static string FunctionAutre {
            get {
                return ResourceManager.GetString("FunctionAutre", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Curator.
        /// </summary>
        public static string FunctionCurateur {
            get {
                return ResourceManager.GetString("FunctionCurateur", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Trustee.
        /// </summary>
        public static string FunctionFiduciaire {
            get {
                return ResourceManager.GetString("FunctionFiduciaire", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Liquidator.
        /// </summary>
        public static string FunctionLiquidateur {
            get {
                return ResourceManager.GetString("FunctionLiquidateur", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to President.
        /// </summary>
        public static string FunctionPresident {
            get {
                return ResourceManager.GetString("FunctionPresident", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Chief executive officer.
        /// </summary>
        public static string FunctionPrincipalDirigeant {
            get {
                return ResourceManager.GetString("FunctionPrincipalDirigeant", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Secretary.
        /// </summary>
        public static string FunctionSecretaire {
            get {
                return ResourceManager.GetString("FunctionSecretaire", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Secretary-treasurer.
        /// </summary>
        public static string FunctionSecretaireTresorier {
            get {
                return ResourceManager.GetString("FunctionSecretaireTresorier", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Sequestrator.
        /// </summary>
        public static string FunctionSequestre {
            get {
                return ResourceManager.GetString("FunctionSequestre", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Trustee in bankruptcy.
        /// </summary>
        public static string FunctionSyndic {
            get {
                return ResourceManager.GetString("FunctionSyndic", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Treasurer.
        /// </summary>
        public static string FunctionTresorier {
            get {
                return ResourceManager.GetString("FunctionTresorier", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Vice-president.
        /// </summary>
        public static string FunctionVicePresident {
            get {
                return ResourceManager.GetString("FunctionVicePresident", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Functions.
        /// </summary>
        public static string Functions {
            get {
                return ResourceManager.GetString("Functions", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Head office address.
        /// </summary>
        public static string HeadOfficeAddress {
            get {
                return ResourceManager.GetString("HeadOfficeAddress", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Incorporation act.
        /// </summary>
        public static string IncorporationAct {
            get {
                return ResourceManager.GetString("IncorporationAct", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Incorporation date.
        /// </summary>
        public static string IncorporationDate {
            get {
                return ResourceManager.GetString("IncorporationDate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The incorporation date cannot be later than the date of ceasing to exist.
        /// </summary>
        public static string IncorporationDateGreatherThanCeaseToExistDate {
            get {
                return ResourceManager.GetString("IncorporationDateGreatherThanCeaseToExistDate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The incorporation date cannot be in the past.
        /// </summary>
        public static string IncorporationDateGreatherThanNow {
            get {
                return ResourceManager.GetString("IncorporationDateGreatherThanNow", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The incorporation date cannot have a time.
        /// </summary>
        public static string IncorporationDateHasHour {
            get {
                return ResourceManager.GetString("IncorporationDateHasHour", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to One shareholder must hold the majority of the shares.
        /// </summary>
        public static string IncorporationOneShareholderShareMajorityError {
            get {
                return ResourceManager.GetString("IncorporationOneShareholderShareMajorityError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to An incorporation needs at least one initial shareholder.
        /// </summary>
        public static string IncorporationWithInitialShareholderError {
            get {
                return ResourceManager.GetString("IncorporationWithInitialShareholderError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The name of the establishment &quot;{0}&quot; is not valid.
        /// </summary>
        public static string InvalidEstablishementName {
            get {
                return ResourceManager.GetString("InvalidEstablishementName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The functions of this officer are not valid.
        /// </summary>
        public static string InvalidFunctionsOfficer {
            get {
                return ResourceManager.GetString("InvalidFunctionsOfficer", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to This legal form cannot be incorporated through the service.
        /// </summary>
        public static string InvalidLegalFormIncorporationError {
            get {
                return ResourceManager.GetString("InvalidLegalFormIncorporationError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to cannot be more than {0} characters.
        /// </summary>
        public static string IsCharacterMax {
            get {
                return ResourceManager.GetString("IsCharacterMax", resourceCulture);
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
        ///   Looks up a localized string similar to Last name of the signatory.
        /// </summary>
        public static string LastNameSignature {
            get {
                return ResourceManager.GetString("LastNameSignature", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Mailing address.
        /// </summary>
        public static string MailingAddress {
            get {
                return ResourceManager.GetString("MailingAddress", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to First name of the person who took the reasonable means.
        /// </summary>
        public static string MeansSignatoryFirstName {
            get {
                return ResourceManager.GetString("MeansSignatoryFirstName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Last name of the person who took the reasonable means.
        /// </summary>
        public static string MeansSignatoryLastName {
            get {
                return ResourceManager.GetString("MeansSignatoryLastName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The minimum number of directors cannot be greater than the maximum.
        /// </summary>
        public static string MinDirectorGreaterThanMax {
            get {
                return ResourceManager.GetString("MinDirectorGreaterThanMax", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Number of directors.
        /// </summary>
        public static string MinMaxDirector {
            get {
                return ResourceManager.GetString("MinMaxDirector", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} must be between {1} and {2}.
        /// </summary>
        public static string MinMaxLength {
            get {
                return ResourceManager.GetString("MinMaxLength", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 5000 and more.
        /// </summary>
        public static string MoreThan5000 {
            get {
                return ResourceManager.GetString("MoreThan5000", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Only one establishment can be the principal one.
        /// </summary>
        public static string MoreThanOnePrincipalEstablishement {
            get {
                return ResourceManager.GetString("MoreThanOnePrincipalEstablishement", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Origin of the name.
        /// </summary>
        public static string NameOrigin {
            get {
                return ResourceManager.GetString("NameOrigin", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Other version of the name.
        /// </summary>
        public static string NameOtherVersion {
            get {
                return ResourceManager.GetString("NameOtherVersion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Name.
        /// </summary>
        public static string NameTxt {
            get {
                return ResourceManager.GetString("NameTxt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Not applicable.
        /// </summary>
        public static string NonApplicableFunction {
            get {
                return ResourceManager.GetString("NonApplicableFunction", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to None.
        /// </summary>
        public static string None {
            get {
                return ResourceManager.GetString("None", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to These words are not allowed in the name:.
        /// </summary>
        public static string NotAllowedWordSentence {
            get {
                return ResourceManager.GetString("NotAllowedWordSentence", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to NUANS report date.
        /// </summary>
        public static string NuansDate {
            get {
                return ResourceManager.GetString("NuansDate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to NUANS report number.
        /// </summary>
        public static string NuansNumber {
            get {
                return ResourceManager.GetString("NuansNumber", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The number of directors does not match the number given.
        /// </summary>
        public static string NumberOfEntitiesDoesntMatch {
            get {
                return ResourceManager.GetString("NumberOfEntitiesDoesntMatch", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Officer.
        /// </summary>
        public static string Officer {
            get {
                return ResourceManager.GetString("Officer", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to At least one director is required.
        /// </summary>
        public static string OneDirectorMin {
            get {
                return ResourceManager.GetString("OneDirectorMin", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to At least one incorporator is required.
        /// </summary>
        public static string OneIncorporatorMin {
            get {
                return ResourceManager.GetString("OneIncorporatorMin", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Description of the other function.
        /// </summary>
        public static string OtherDescriptionFromOtherFunction {
            get {
                return ResourceManager.GetString("OtherDescriptionFromOtherFunction", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Description of the other function of the chief executive officer.
        /// </summary>
        public static string OtherDescriptionOfPrincipalDirector {
            get {
                return ResourceManager.GetString("OtherDescriptionOfPrincipalDirector", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Other name.
        /// </summary>
        public static string OtherName {
            get {
                return ResourceManager.GetString("OtherName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Date of the other NUANS report.
        /// </summary>
        public static string OtherNuansDate {
            get {
                return ResourceManager.GetString("OtherNuansDate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Person.
        /// </summary>
        public static string PersonneTxt {
            get {
                return ResourceManager.GetString("PersonneTxt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to (a natural person only).
        /// </summary>
        public static string PhysicalActorOnly {
            get {
                return ResourceManager.GetString("PhysicalActorOnly", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Reference number.
        /// </summary>
        public static string RefNumber {
            get {
                return ResourceManager.GetString("RefNumber", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Representative.
        /// </summary>
        public static string RepresentantTxt {
            get {
                return ResourceManager.GetString("RepresentantTxt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Shareholder.
        /// </summary>
        public static string Shareholder {
            get {
                return ResourceManager.GetString("Shareholder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Signatory.
        /// </summary>
        public static string Signatory {
            get {
                return ResourceManager.GetString("Signatory", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to There are too many incorporators.
        /// </summary>
        public static string TooMuchIncorporator {
            get {
                return ResourceManager.GetString("TooMuchIncorporator", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Trademark.
        /// </summary>
        public static string Trademark {
            get {
                return ResourceManager.GetString("Trademark", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Other provisions.
        /// </summary>
        public static string TxtAnnexeAutreDispositions {
            get {
                return ResourceManager.GetString("TxtAnnexeAutreDispositions", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Share capital.
        /// </summary>
        public static string TxtAnnexeCapitalAction {
            get {
                return ResourceManager.GetString("TxtAnnexeCapitalAction", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Restrictions on share transfers.
        /// </summary>
        public static string TxtAnnexeTransfertTitreAction {
            get {
                return ResourceManager.GetString("TxtAnnexeTransfertTitreAction", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Fixed number of directors.
        /// </summary>
        public static string TxtFixedDirector {
            get {
                return ResourceManager.GetString("TxtFixedDirector", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Maximum number of directors.
        /// </summary>
        public static string TxtMaxDirector {
            get {
                return ResourceManager.GetString("TxtMaxDirector", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Minimum number of directors.
        /// </summary>
        public static string TxtMinDirector {
            get {
                return ResourceManager.GetString("TxtMinDirector", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Not declared.
        /// </summary>
        public static string TxtNonDeclare {
            get {
                return ResourceManager.GetString("TxtNonDeclare", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to None.
        /// </summary>
        public static string TxtNone {
            get {
                return ResourceManager.GetString("TxtNone", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Undefined.
        /// </summary>
        public static string TxtUndefined {
            get {
                return ResourceManager.GetString("TxtUndefined", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} cannot be both a director and an officer.
        /// </summary>
        public static string ValidateBothDirectorAdministrator {
            get {
                return ResourceManager.GetString("ValidateBothDirectorAdministrator", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Restrictions on the activities.
        /// </summary>
        public static string TxtAnnexeLimiteActivité {
            get {
                return ResourceManager.GetString("TxtAnnexeLimiteActivité", resourceCulture);
            }
        }
    }
}
