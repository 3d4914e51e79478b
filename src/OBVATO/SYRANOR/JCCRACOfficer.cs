/*
 * Models an officer role and a Quebec incorporation filing as change-notifying objects whose
 * validity is checked by rules registered with a ValidationManager. The incorporation owns child
 * objects (name, addresses, dates, director limits, people, establishments, other names);
 * setPropertyChanged forwards each child's change events as a change of the parent property, and
 * removePropertyChanged undoes that. Validation runs at two levels: ValidateDependencies asks each
 * child for IsValid(), while the registered rules check cross-object constraints such as
 * incorporator and director counts. Before sending, RemoveExludedEntities strips roles flagged
 * REQExclude and makes each kept officer or director copy its selected function names into
 * Functions. The factory at the end supplies a creation delegate for the incorporation type.
 */
using OBVATO.Core;
using OBVATO.Core.DataObjects;
using OBVATO.Core.SDCOMServices.DataContracts;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;

using Newtonsoft.Json;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

#region Using directives
#endregion Using directives
namespace OBVATO.SYRANOR {
    /// <summary>
    /// Officer or director role of one person. The user picks function entries in
    /// SelectedFunctions, and validation checks them unless REQExclude is set.
    /// UpdateFunctionsBeforeSendingToSYRANOR then copies the picks as plain strings into Functions.
    /// </summary>
    public class JCCRACOfficer : REQObject {

        #region Members

        /// <summary>
        /// When true, the role is left out: both validation rules skip their checks, and
        /// RemoveExludedEntities nulls the role on its entity.
        /// </summary>
        private bool m_REQExclude;
        /// <summary>
        /// Built lazily by AvailableFunctions. Once built, it is never rebuilt.
        /// </summary>
        private Dictionary<SYRANORDirigeantFunction, String> m_AvailableFunctions;
        /// <summary>
        /// Observable wrapper that lets edits to individual items raise a change of
        /// SelectedFunctions.
        /// </summary>
        private OBVATO.Utilities.ObservableItemCollection<JCCRACFunctionName> m_SelectedFunctions;
        /// <summary>
        /// Flattened, duplicate-free function names, filled only by
        /// UpdateFunctionsBeforeSendingToSYRANOR.
        /// </summary>
        private List<string> m_Functions;
        #endregion

        /// <summary>
        /// Adds two rules to the base registrations. The key strings are the names under which the
        /// ValidationManager stores the rules.
        /// </summary>
        protected override void InitializeValidationManager() {
            base.InitializeValidationManager();
            ValidationManager.Register("Functions", new ValidationRuleMethod(ValidateFunctions));
            ValidationManager.Register("OtherDescription", new ValidationRuleMethod(ValidateOtherDescription));
        }

        /// <summary>
        /// Only one message is set per run. An empty or null selection is reported first. Only when
        /// the selection is non-empty does a picked Undefined entry give the invalid-functions
        /// message. An excluded role produces no error at all.
        /// </summary>
        public void ValidateFunctions(ValidationResult result) {
            if (!REQExclude && (SelectedFunctions == null || SelectedFunctions.Count == 0)) {
                result.ErrorMessage = SYRANORStrings.Functions +" " + SYRANORStrings.IsMandatory;
            } else if (!REQExclude && SelectedFunctions.Any(x => x.Name == SYRANORDirigeantFunction.Undefined.ToString())) {
                result.ErrorMessage = SYRANORStrings.InvalidFunctionsOfficer;
            }
        }

        public void ValidateOtherDescription(ValidationResult result) {
            // The Where/FirstOrDefault test is true when any selected entry's Name equals the text
            // of PD. Only in that case is OtherDescription required.
            if (!REQExclude && SelectedFunctions != null && SelectedFunctions.Where(x => x.Name == SYRANORDirigeantFunction.PD.ToString()).FirstOrDefault() != null) {
                if (string.IsNullOrEmpty(OtherDescription)) {
                    result.ErrorMessage = SYRANORStrings.OtherDescriptionOfPrincipalDirector +" " + SYRANORStrings.IsMandatory;
                } else if (OtherDescription.Length > 50) {
                    result.ErrorMessage = SYRANORStrings.OtherDescriptionOfPrincipalDirector +" " + string.Format(SYRANORStrings.IsCharacterMax, 50); ;
                } else {

                }
            }
        }

        #region Propeties
        /// <summary>
        /// Setter raises the change notification only when the value actually changes.
        /// </summary>
        public Boolean REQExclude {
            get {
                return this.m_REQExclude;
            }
            set {
                if (m_REQExclude != value) {
                    m_REQExclude = value;
                    NotifyPropertyChanged("REQExclude");
                }
            }
        }

        /// <summary>
        /// Contains four entries (PD, PR, SE, Undefined), each mapped to its enum description text.
        /// Undefined is offered here even though ValidateFunctions rejects a selection that
        /// contains it.
        /// </summary>
        public Dictionary<SYRANORDirigeantFunction, String> AvailableFunctions {
            get {
                if (m_AvailableFunctions == null) {
                    m_AvailableFunctions = new Dictionary<SYRANORDirigeantFunction, string>();
                    m_AvailableFunctions.Add(SYRANORDirigeantFunction.PD, SYRANORDirigeantFunction.PD.GetEnumDescription());
                    m_AvailableFunctions.Add(SYRANORDirigeantFunction.PR, SYRANORDirigeantFunction.PR.GetEnumDescription());
                    m_AvailableFunctions.Add(SYRANORDirigeantFunction.SE, SYRANORDirigeantFunction.SE.GetEnumDescription());
                    m_AvailableFunctions.Add(SYRANORDirigeantFunction.Undefined, SYRANORDirigeantFunction.Undefined.GetEnumDescription());
                }
                return m_AvailableFunctions;
            }
        }

        /// <summary>
        /// The setter never stores the caller's list itself. It wraps the list in a new observable
        /// collection, so later changes made directly to the caller's list are not seen.
        /// </summary>
        public IList<JCCRACFunctionName> SelectedFunctions {
            get {
                return m_SelectedFunctions;
            }
            set {
                if (m_SelectedFunctions != value) {
                    // Unhook the old wrapper before replacing it, so the discarded collection no
                    // longer raises notifications on this object.
                    if (m_SelectedFunctions != null)
                        m_SelectedFunctions.CollectionItemModified -= m_SelectedFunctions_CollectionItemModified;
                    m_SelectedFunctions = new OBVATO.Utilities.ObservableItemCollection<JCCRACFunctionName>(value);
                    if(m_SelectedFunctions!=null)
                        m_SelectedFunctions.CollectionItemModified += m_SelectedFunctions_CollectionItemModified;
                    NotifyPropertyChanged("SelectedFunctions");
                }
            }
        }

        /// <summary>
        /// Turns a change to any one item into a change of the whole SelectedFunctions property, so
        /// validation bound to that key runs again.
        /// </summary>
        private void m_SelectedFunctions_CollectionItemModified(object sender, CollectionItemModifiedEventArgs e) {
            NotifyPropertyChanged("SelectedFunctions");
        }

        /// <summary>
        /// Setter compares by reference. Assigning a new list, even one with the same contents,
        /// still raises the notification.
        /// </summary>
        public List<string> Functions {
            get {
                return m_Functions;
            }
            set {
                if (m_Functions != value) {
                    this.m_Functions = value;
                    NotifyPropertyChanged("Functions");
                }
            }
        }

        public List<string> JEFunctions { get; set; }
        public String OtherDescription { get; set; }
        #endregion

        /// <summary>
        /// Copies the Name of each selected function into a new list, keeping only the first
        /// occurrence of each name and preserving order. For example, selections PD, SE, PD give
        /// Functions = ["PD", "SE"]. A null selection gives an empty list rather than null. Called
        /// by RemoveExludedEntities for kept directors and officers.
        /// </summary>
        public void UpdateFunctionsBeforeSendingToSYRANOR() {
            List<string> functions = new List<string>();
            if (this.SelectedFunctions != null) {
                foreach (var funct in this.SelectedFunctions) {
                    // Duplicate test is a linear scan. This is fine for the few function kinds
                    // that exist.
                    if (functions.Any(x => x == funct.Name)) {
                        continue;
                    }
                    functions.Add(funct.Name);
                }
            }
            // Always a new list instance, so the Functions setter always raises its notification.
            this.Functions = functions;
        }
    }

    /// <summary>
    /// Name holds the enum member's name as text. Validation compares it to ToString() of
    /// SYRANORDirigeantFunction values.
    /// </summary>
    public class JCCRACFunctionName : JCBaseModel {
        private string m_Name;


        /// <summary>
        /// Assigns through the property, so construction also raises a Name change notification.
        /// </summary>
        public JCCRACFunctionName(string text){
            this.Name = text;
        }

        #region Properties
        /// <summary>
        /// Setter raises the change notification only when the text differs.
        /// </summary>
        public string Name {
            get {
                return m_Name;
            }
            set {
                if (m_Name != value) {
                    m_Name = value;
                    NotifyPropertyChanged("Name");
                }
            }
        }
        #endregion
    }


    /// <summary>
    /// Incorporation filing with lazily created child objects. Children other than
    /// HeadOfficeAddress are created on first read, so their getters never return null.
    /// IsWithInitial widens validation to activity, establishments, other names, mailing address
    /// and shareholders.
    /// </summary>
    public class JCCRACQuebecIncorporation : JCCRACIncorporation {

        #region Members
        private REQCorporateName m_CorporateName;
        private List<REQAddress> m_AvailableAddresses;
        /// <summary>
        /// Not lazily created, so it can be null. Every use of it checks for null, and a null value
        /// fails ValidateHeadOfficeAddress.
        /// </summary>
        private REQAddress m_HeadOfficeAddress;
        private REQIncorporationDate m_IncorporationDate;
        /// <summary>
        /// Holds either a fixed director count or a min/max range. Read by both
        /// ValidateMinMaxDirector and ValidateEntities.
        /// </summary>
        private JCCRACMinMaxDirector m_MinMaxDirector;
        /// <summary>
        /// The people on the filing. Each one may carry incorporator, director, officer and
        /// shareholder roles, and each role can be separately excluded.
        /// </summary>
        private ObservableCollection<REQNewEntity> m_NewEntity;
        private REQActivity m_Activity;
        private DateTime? m_CeaseToExistDate;
        private ObservableCollection<REQBaseEtablishment> m_Establishment;
        private REQMailingAddress m_MailingAddress;
        /// <summary>
        /// A null value is never returned. The getter replaces it with the character '\0'.
        /// </summary>
        private char? m_NumberOfEmployeeGroupLetter;
        private ObservableCollection<JCCRACOtherName> m_OtherNames;
        private bool m_IsWithInitial;
        /// <summary>
        /// Plain flag with notification; no code shown here reads it.
        /// </summary>
        private Boolean m_SYRANORIsPayingGovFee;
        private Boolean m_PaymentRequired;
        #endregion // End of Members

        /// <summary>
        /// Subscribes this object to change events from each child that exists right now. Because
        /// the getters create missing children, only HeadOfficeAddress needs a null check. Items
        /// added to the collections afterwards are not hooked until this is called again. Each call
        /// adds another subscription, so a second call without removePropertyChanged would forward
        /// each change twice.
        /// </summary>
        public override void setPropertyChanged() {
            this.CorporateName.PropertyChanged += new PropertyChangedEventHandler(CorporateName_PropertyChanged);
            this.Activity.PropertyChanged += Activity_PropertyChanged;
            this.IncorporationDate.PropertyChanged += IncorporationDate_PropertyChanged;
            this.MinMaxDirector.PropertyChanged += MinMaxDirector_PropertyChanged;
            this.MailingAddress.PropertyChanged += MailingAddress_PropertyChanged;
            if (this.HeadOfficeAddress != null)
                this.HeadOfficeAddress.PropertyChanged += HeadOfficeAddress_PropertyChanged;
            foreach (REQBaseEtablishment est in this.Establishment) {
                est.PropertyChanged += etablissement_PropertyChanged;
            }

            foreach (JCCRACOtherName others in this.OtherNames) {
                others.PropertyChanged += otherN_PropertyChanged;
            }

            // New entities also wire their own children through their own setPropertyChanged,
            // mirroring what is done here.
            foreach (REQNewEntity entity in this.NewEntity) {
                entity.PropertyChanged += entity_PropertyChanged;
                entity.setPropertyChanged();
            }
            base.setPropertyChanged();
        }

        /// <summary>
        /// Exact mirror of setPropertyChanged. Run it before replacing a child or collection, so
        /// the old instances stop notifying this object. Removing with a newly created delegate
        /// works because C# delegates compare equal when their target and method match.
        /// </summary>
        public override void removePropertyChanged() {
            this.CorporateName.PropertyChanged -= new PropertyChangedEventHandler(CorporateName_PropertyChanged);
            this.Activity.PropertyChanged -= Activity_PropertyChanged;
            this.IncorporationDate.PropertyChanged -= IncorporationDate_PropertyChanged;
            this.MinMaxDirector.PropertyChanged -= MinMaxDirector_PropertyChanged;
            this.MailingAddress.PropertyChanged -= MailingAddress_PropertyChanged;
            if (this.HeadOfficeAddress != null)
                this.HeadOfficeAddress.PropertyChanged -= HeadOfficeAddress_PropertyChanged;
            foreach (REQBaseEtablishment est in this.Establishment) {
                est.PropertyChanged -= etablissement_PropertyChanged;
            }

            foreach (JCCRACOtherName others in this.OtherNames) {
                others.PropertyChanged -= otherN_PropertyChanged;
            }

            foreach (REQNewEntity entity in this.NewEntity) {
                entity.PropertyChanged -= entity_PropertyChanged;
                entity.removePropertyChanged();
            }
            base.removePropertyChanged();
        }

        private void IncorporationDate_PropertyChanged(object sender, PropertyChangedEventArgs e) {
            NotifyPropertyChanged("IncorporationDate");
        }

        private void Activity_PropertyChanged(object sender, PropertyChangedEventArgs e) {
            NotifyPropertyChanged("Activity");
        }

        /// <summary>
        /// Each forwarding handler ignores which child property changed and re-raises the parent's
        /// property name. For example, editing any entity raises "NewEntity".
        /// </summary>
        void entity_PropertyChanged(object sender, PropertyChangedEventArgs e) {
            NotifyPropertyChanged("NewEntity");
        }

        private void otherN_PropertyChanged(object sender, PropertyChangedEventArgs e) {
            NotifyPropertyChanged("OtherNames");
        }

        private void etablissement_PropertyChanged(object sender, PropertyChangedEventArgs e) {
            NotifyPropertyChanged("Establishment");
        }

        private void MailingAddress_PropertyChanged(object sender, PropertyChangedEventArgs e) {
            NotifyPropertyChanged("MailingAddress");
        }

        private void HeadOfficeAddress_PropertyChanged(object sender, PropertyChangedEventArgs e) {
            NotifyPropertyChanged("HeadOfficeAddress");
        }

        private void MinMaxDirector_PropertyChanged(object sender, PropertyChangedEventArgs e) {
            NotifyPropertyChanged("MinMaxDirector");
        }


        private void CorporateName_PropertyChanged(object sender, PropertyChangedEventArgs e) {
            NotifyPropertyChanged("CorporateName");
        }

        /// <summary>
        /// Checks every non-null child without stopping at the first failure, so each child's
        /// IsValid() is always evaluated. Activity, establishments, other names and the mailing
        /// address count only when IsWithInitial is true. The other children are always checked.
        /// </summary>
        protected override Boolean ValidateDependencies() {
            bool isValid = true;
            if (CorporateName != null) {
                if (!CorporateName.IsValid()) {
                    isValid = false;
                }
            }

            if (HeadOfficeAddress != null) {
                if (!HeadOfficeAddress.IsValid()) {
                    isValid = false;
                }
            }

            if (IncorporationDate != null) {
                if (!IncorporationDate.IsValid()) {
                    isValid = false;
                }
            }

            if (NewEntity != null) {
                foreach (REQNewEntity entity in NewEntity) {
                    if (!entity.IsValid()) {
                        isValid = false;
                    }
                }
            }

            if (Activity != null && this.IsWithInitial) {
                if (!Activity.IsValid()) {
                    isValid = false;
                }
            }

            if (Establishment != null && this.IsWithInitial) {
                foreach (REQBaseEtablishment est in Establishment) {
                    if (!est.IsValid()) {
                        isValid = false;
                    }
                }
            }

            if (OtherNames != null && this.IsWithInitial) {
                foreach (JCCRACOtherName others in OtherNames) {
                    if (!others.IsValid()) {
                        isValid = false;
                    }
                }
            }

            if (MailingAddress != null && this.IsWithInitial) {
                if (!MailingAddress.IsValid()) {
                    isValid = false;
                }
            }


            return isValid;
        }

        /// <summary>
        /// Rule keys are plain strings. Each rule method sets result.ErrorMessage on failure and
        /// leaves it untouched on success.
        /// </summary>
        protected override void InitializeValidationManager() {
            base.InitializeValidationManager();
            ValidationManager.Register("RefNumber", new ValidationRuleMethod(ValidateRefNumber));
            ValidationManager.Register("CorporateName.MeansSignatoryFirstName", new ValidationRuleMethod(ValidateMeansSignatoryFirstName));
            ValidationManager.Register("NewEntity", new ValidationRuleMethod(ValidateEntities));
            ValidationManager.Register("Activities", new ValidationRuleMethod(ValidateActivitesForStaffAssistedSearch));
            ValidationManager.Register("Establishment", new ValidationRuleMethod(ValidateEstablishments));
            ValidationManager.Register("IncorporationDate", new ValidationRuleMethod(ValidateIncorporationDate));
            ValidationManager.Register("HeadOfficeAddress", new ValidationRuleMethod(ValidateHeadOfficeAddress));
            ValidationManager.Register("MinMaxDirector", new ValidationRuleMethod(ValidateMinMaxDirector));
        }

        private void ValidateIncorporationDate(ValidationResult result) {
            // Passes if the filing date is to be used, or if an explicit date is set. Fails only
            // when neither is true.
            if (!IncorporationDate.IsDateOfFiling && !IncorporationDate.Date.HasValue) {
                result.ErrorMessage = SYRANORStrings.IncorporationDate +" " + SYRANORStrings.IsMandatory;
            }
        }

        private void ValidateActivitesForStaffAssistedSearch(ValidationResult result) {
            // Activity becomes required only when staff-assisted name validation is requested, and
            // only then is its validity checked here.
            if (CorporateName.WeWantStaffAssistedNameValidation) {
                if (!Activity.IsValid()) {
                    result.ErrorMessage = SYRANORStrings.ActivityRequiredForNameValidation;
                }
            }
        }

        private void ValidateHeadOfficeAddress(ValidationResult result) {
            if (HeadOfficeAddress != null) {
                // Forces the address to revalidate before its messages are read, so the result
                // reflects the current field values.
                HeadOfficeAddress.ValidationManager.Validate(true);
                if (!HeadOfficeAddress.IsValid) {
                    // The result has the section title followed by one bullet line per error. For
                    // example, with two errors it reads "<HeadOfficeAddress>", newline and bullet
                    // "err1", then newline and bullet "err2".
                    string separator = System.Environment.NewLine + "       • ";
                    List<string> allErros = HeadOfficeAddress.ValidationManager.GetErrorMessages().ToList<string>();
                    if (allErros.Count > 0) {
                        String errorMsg = "";
                        errorMsg = SYRANORStrings.HeadOfficeAddress;
                        foreach (string error in allErros) {
                            errorMsg += separator + error.ToString();
                        }

                        result.ErrorMessage = errorMsg;
                    }
                }
            } else {
                result.ErrorMessage = SYRANORStrings.HeadOfficeAddress +" " + SYRANORStrings.IsMandatory;
            }
        }


        private void ValidateMeansSignatoryFirstName(ValidationResult result) {

            // Skipped when the corporate name itself is invalid or numeric. Otherwise a
            // non-excluded incorporator must exist whose DisplayName exactly equals first name,
            // one space, last name. For example, signatory "Ann" "Lee" must match a DisplayName of
            // exactly "Ann Lee", with the same case and spacing.
            if (CorporateName.IsValid() && !CorporateName.IsNumericName) {
                REQNewEntity entity = NewEntity.Where(x => x.IsIncorporator && !x.IncorporatorREQExclude && x.DisplayName == CorporateName.MeansSignatoryFirstName +" " + CorporateName.MeansSignatoryLastName).FirstOrDefault();
                if (entity == null) {
                    result.ErrorMessage = SYRANORStrings.CorporateNameSignatoryNotIncorporator;
                }
            }
        }

        private void ValidateMinMaxDirector(ValidationResult result) {
            // A fixed count that is null or 0 counts as missing. GetValueOrDefault(0) treats null
            // and 0 the same.
            if (MinMaxDirector.IsFixedDirector && MinMaxDirector.DirectorFixedNumber.GetValueOrDefault(0) == 0) {
                result.ErrorMessage = SYRANORStrings.MinMaxDirector +" " + SYRANORStrings.IsMandatory;
            } else if (!MinMaxDirector.IsFixedDirector) {
                // The range cases are tested in this order: both missing, max missing, min
                // missing, and finally min above max. For example, min 3 and max 2 gives
                // MinDirectorGreaterThanMax, while min 0 and max 2 gives the min-missing message.
                if (MinMaxDirector.DirectorMaxNumber.GetValueOrDefault(0) == 0 && MinMaxDirector.DirectorMinNumber.GetValueOrDefault(0) == 0) {
                    result.ErrorMessage = SYRANORStrings.MinMaxDirector +" " + SYRANORStrings.TxtMinDirector.ToLower()+"/"+SYRANORStrings.TxtMaxDirector .ToLower()+"  "+ SYRANORStrings.IsMandatory;
                } else if (MinMaxDirector.DirectorMaxNumber.GetValueOrDefault(0) == 0) {
                    result.ErrorMessage = SYRANORStrings.MinMaxDirector +" " + SYRANORStrings.TxtMaxDirector.ToLower() +" "+ SYRANORStrings.IsMandatory;
                } else if (MinMaxDirector.DirectorMinNumber.GetValueOrDefault(0) == 0) {
                    result.ErrorMessage = SYRANORStrings.MinMaxDirector +" " + SYRANORStrings.TxtMinDirector.ToLower()+" "+ SYRANORStrings.IsMandatory;
                } else if (MinMaxDirector.DirectorMinNumber > MinMaxDirector.DirectorMaxNumber) {
                    result.ErrorMessage = SYRANORStrings.MinDirectorGreaterThanMax;
                }
            }

        }

        /// <summary>
        /// Runs several independent checks in sequence, each assigning result.ErrorMessage. When
        /// several fail, the message from the last failing check is the one left. An empty entity
        /// list reports only EntitiesMandatory.
        /// </summary>
        private void ValidateEntities(ValidationResult result) {
            if (NewEntity.Count == 0) {
                result.ErrorMessage = SYRANORStrings.EntitiesMandatory;
            } else {
                REQNewEntity entity = NewEntity.Where(x => x.IsIncorporator && !x.IncorporatorREQExclude).FirstOrDefault();
                if (entity == null) {
                    result.ErrorMessage = SYRANORStrings.OneIncorporatorMin;
                }

                REQNewEntity directorEntity = NewEntity.Where(x => x.Director != null && !x.Director.REQExclude).FirstOrDefault();
                if (directorEntity == null) {
                    result.ErrorMessage = SYRANORStrings.OneDirectorMin;
                }

                // Only non-excluded incorporators count. Up to 4 are accepted, so 5 gives
                // TooMuchIncorporator.
                int numberOfIncorporators = NewEntity.Where(x => x.IsIncorporator && !x.IncorporatorREQExclude).Count();
                if (numberOfIncorporators > 4) {
                    result.ErrorMessage = SYRANORStrings.TooMuchIncorporator;
                }
                int numberOfDirector = NewEntity.Where(x => x.Director != null && !x.Director.REQExclude).Count();
                // Counts non-excluded directors against the director setting. For example, a fixed
                // count of 3 with 2 directors fails, and a range of 1–2 with 3 directors fails. If
                // a range bound is null, the lifted comparison with it is false, so that side of
                // the range is not enforced.
                if (MinMaxDirector.IsFixedDirector && numberOfDirector != MinMaxDirector.DirectorFixedNumber) {
                    result.ErrorMessage = SYRANORStrings.NumberOfEntitiesDoesntMatch;
                } else if (MinMaxDirector.IsMinMaxDirector && (numberOfDirector < MinMaxDirector.DirectorMinNumber || numberOfDirector > MinMaxDirector.DirectorMaxNumber)) {
                    result.ErrorMessage = SYRANORStrings.NumberOfEntitiesDoesntMatch;
                }

                // Only non-excluded shareholders count. With IsWithInitial at least one is
                // required. Otherwise, more than one holder flagged with the share majority is an
                // error.
                IEnumerable<REQNewEntity> availableShareholder = NewEntity.Where(x => x.Shareholder != null && !x.Shareholder.REQExclude).ToList();
                if (this.IsWithInitial && !availableShareholder.Any()) {
                    result.ErrorMessage = SYRANORStrings.IncorporationWithInitialShareholderError;
                } else if (availableShareholder != null && availableShareholder.Where(x => !x.Shareholder.REQExclude && x.Shareholder.HasSharesMajority).Count() > 1) {
                    result.ErrorMessage = SYRANORStrings.IncorporationOneShareholderShareMajorityError;
                }

                // check if one entity can't be an admin and directeur
                IEnumerable<REQNewEntity> entitiesAremBothDirectorAndAdministrator = NewEntity.Where(x => x.Director != null && !x.Director.REQExclude && x.Officer != null && !x.Officer.REQExclude);
                // Every entity that is both an active director and an active officer is listed,
                // one line each, joined with newlines. This check runs last, so its message
                // replaces any set by earlier checks.
                if (entitiesAremBothDirectorAndAdministrator.Any()) {
                    List<String> directorAdminError = new List<string>();
                    foreach (REQNewEntity entity_director in entitiesAremBothDirectorAndAdministrator) {
                        directorAdminError.Add(String.Format(SYRANORStrings.ValidateBothDirectorAdministrator, entity_director.DisplayName));
                    }
                    result.ErrorMessage = String.Join(System.Environment.NewLine, directorAdminError.ToArray());
                }
            }
        }

        private void ValidateEstablishments(ValidationResult result) {
            // Only applies with IsWithInitial. Each establishment name must exactly match, with
            // case, the corporate name, its other version or one of the other names. The last
            // mismatching establishment determines the message.
            if (IsWithInitial) {
                List<string> allEntrepriseNames = getAllEntrepriseNames();

                foreach (REQBaseEtablishment est in Establishment) {
                    if (allEntrepriseNames.Where(x=>x.ToString()==est.Name).FirstOrDefault() == null) {
                        result.ErrorMessage = String.Format(SYRANORStrings.InvalidEstablishementName, est.Name);
                    }
                }

                // At most one establishment may be principal. This check comes after the name
                // checks, so its message wins over theirs.
                if (Establishment.Where(x => x.IsPrincipal).Count() > 1) {
                    result.ErrorMessage = SYRANORStrings.MoreThanOnePrincipalEstablishement;
                }
            }
        }

        /// <summary>
        /// RefNumber is inherited; the rule only rejects null or empty text.
        /// </summary>
        private void ValidateRefNumber(ValidationResult result) {
            if (String.IsNullOrEmpty(RefNumber)) {
                result.ErrorMessage = SYRANORStrings.RefNumber +" " + SYRANORStrings.IsMandatory;
            }
        }

        /// <summary>
        /// Adds at most one entry to the caller's list: the section title followed by each message,
        /// each prefixed with subSeparator. It reads the messages the date's ValidationManager
        /// currently holds and does not revalidate first. Nothing is added when there are no
        /// messages.
        /// </summary>
        public void getIncorporationDateMsgErrors(List<string> errors, string subSeparator) {
            List<String> errorMsgsIncorporationDate = IncorporationDate.ValidationManager.GetErrorMessages().ToList<string>();
            if (errorMsgsIncorporationDate.Count() > 0) {
                String errorMsg = "";
                errorMsg = SYRANORStrings.IncorporationDate;
                foreach (string error in errorMsgsIncorporationDate) {
                    errorMsg += subSeparator + error.ToString();
                }
                errors.Add(errorMsg);
            }
        }

        #region Properties

        /// <summary>
        /// Created on first read. The setter raises its notification even when the same instance is
        /// assigned again.
        /// </summary>
        public REQCorporateName CorporateName {
            get {
                if (m_CorporateName == null) {
                    m_CorporateName = new REQCorporateName();
                }
                return m_CorporateName;
            }
            set {
                m_CorporateName = value;
                NotifyPropertyChanged("CorporateName");
            }
        }

        /// <summary>
        /// Excluded from Newtonsoft.Json serialization, so it never appears in the serialized
        /// filing.
        /// </summary>
        [JsonIgnore]
        public List<REQAddress> AvailableAddresses {
            get {
                if (m_AvailableAddresses == null) {
                    m_AvailableAddresses = new List<REQAddress>();
                }
                return m_AvailableAddresses;
            }
            set {
                if (m_AvailableAddresses != value) {
                    m_AvailableAddresses = value;
                    NotifyPropertyChanged("AvailableAddresses");
                }
            }
        }

        public REQAddress HeadOfficeAddress {
            get {
                return m_HeadOfficeAddress;
            }
            set {
                if (m_HeadOfficeAddress != value) {
                    m_HeadOfficeAddress = value;
                    NotifyPropertyChanged("HeadOfficeAddress");
                }
            }
        }

        /// <summary>
        /// Created on first read, so ValidateIncorporationDate and getIncorporationDateMsgErrors
        /// can use it without a null check.
        /// </summary>
        public REQIncorporationDate IncorporationDate {
            get {
                if (m_IncorporationDate == null) {
                    m_IncorporationDate = new REQIncorporationDate();
                }
                return m_IncorporationDate;
            }
            set {
                m_IncorporationDate = value;
                NotifyPropertyChanged("IncorporationDate");
            }
        }

        /// <summary>
        /// Created on first read, so both director rules can read it without a null check.
        /// </summary>
        public JCCRACMinMaxDirector MinMaxDirector {
            get {
                if (m_MinMaxDirector == null) {
                    m_MinMaxDirector = new JCCRACMinMaxDirector();
                }
                return m_MinMaxDirector;
            }
            set {
                m_MinMaxDirector = value;
                NotifyPropertyChanged("MinMaxDirector");
            }
        }

        /// <summary>
        /// Created on first read as an empty collection, which ValidateEntities reports as missing
        /// entities.
        /// </summary>
        public ObservableCollection<REQNewEntity> NewEntity {
            get {
                if (m_NewEntity == null) {
                    m_NewEntity = new ObservableCollection<REQNewEntity>();
                }
                return m_NewEntity;
            }
            set {
                m_NewEntity = value;
                NotifyPropertyChanged("NewEntity");
            }
        }

        public REQActivity Activity {
            get {
                if (m_Activity == null) {
                    m_Activity = new REQActivity();
                }
                return m_Activity;
            }
            set {
                m_Activity = value;
                NotifyPropertyChanged("Activity");
            }
        }

        public DateTime? CeaseToExistDate {
            get {
                return m_CeaseToExistDate;
            }
            set {
                m_CeaseToExistDate = value;
                NotifyPropertyChanged("CeaseToExistDate");
            }
        }

        public ObservableCollection<REQBaseEtablishment> Establishment {
            get {
                if (m_Establishment == null) {
                    m_Establishment = new ObservableCollection<REQBaseEtablishment>();
                }
                return m_Establishment;
            }
            set {
                m_Establishment = value;
                NotifyPropertyChanged("Establishment");
            }
        }

        public REQMailingAddress MailingAddress {
            get {
                if (m_MailingAddress == null) {
                    m_MailingAddress = new REQMailingAddress();
                }
                return m_MailingAddress;
            }
            set {
                m_MailingAddress = value;
                NotifyPropertyChanged("MailingAddress");
            }
        }
        /// <summary>
        /// The getter writes '\0' into the field on first read when it is unset. Setting null later
        /// has the same effect, and the next read yields '\0' again.
        /// </summary>
        public char? NumberOfEmployeeGroupLetter {
            get {
                if (!m_NumberOfEmployeeGroupLetter.HasValue) {
                    m_NumberOfEmployeeGroupLetter = '\0';
                }

                return m_NumberOfEmployeeGroupLetter;
            }
            set {
                m_NumberOfEmployeeGroupLetter = value;
                NotifyPropertyChanged("NumberOfEmployeeGroupLetter");
            }
        }

        public ObservableCollection<JCCRACOtherName> OtherNames {
            get {
                if (m_OtherNames == null) {
                    m_OtherNames = new ObservableCollection<JCCRACOtherName>();
                }
                return m_OtherNames;
            }
            set {
                if (m_OtherNames != value) {
                    m_OtherNames = value;
                    NotifyPropertyChanged("OtherNames");
                }
            }
        }
        /// <summary>
        /// Switches the wider validation on: ValidateDependencies' gated children,
        /// ValidateEstablishments, the shareholder requirement and the inclusion of other names in
        /// getAllEntrepriseNames.
        /// </summary>
        public bool IsWithInitial {
            get { return m_IsWithInitial; }
            set {
                m_IsWithInitial = value; NotifyPropertyChanged("IsWithInitial");
            }
        }


        public Boolean SYRANORIsPayingGovFee {
            get {
                return m_SYRANORIsPayingGovFee;
            }
            set {
                m_SYRANORIsPayingGovFee = value;
                NotifyPropertyChanged("SYRANORIsPayingGovFee");
            }
        }

        public Boolean PaymentRequired {
            get {
                return m_PaymentRequired;
            }
            set {
                m_PaymentRequired = value;
                NotifyPropertyChanged("PaymentRequired");
            }
        }

        #endregion End of Properties

        /// <summary>
        /// Changes the entities in place before sending. An excluded director, officer or
        /// shareholder role is set to null, and an excluded incorporator loses its flag. A kept
        /// director or officer gets its Functions list filled from its selections. For example, an
        /// entity with an excluded officer and a kept director ends with Officer null and
        /// Director.Functions populated.
        /// </summary>
        public void RemoveExludedEntities() {
            foreach (REQNewEntity entity in NewEntity) {
                if (entity.Director != null && entity.Director.REQExclude) {
                    entity.Director = null;
                }else if(entity.Director != null) {
                    entity.Director.UpdateFunctionsBeforeSendingToSYRANOR();
                }

                if (entity.Officer != null && entity.Officer.REQExclude) {
                    entity.Officer = null;
                }else if(entity.Officer != null) {
                    entity.Officer.UpdateFunctionsBeforeSendingToSYRANOR();
                }

                if (entity.Shareholder != null && entity.Shareholder.REQExclude) {
                    entity.Shareholder = null;
                }

                if (entity.IsIncorporator && entity.IncorporatorREQExclude) {
                    entity.IsIncorporator = false;
                }
            }
        }

        /// <summary>
        /// Builds the accepted establishment names. Other names are included, each with its other
        /// version when non-empty, but only under IsWithInitial. The corporate name is always
        /// added. Its other version is added only for a non-numeric name and when non-empty. Names
        /// are added as they are, even when empty.
        /// </summary>
        private List<string> getAllEntrepriseNames() {
            List<string> allEntrepriseNames = new List<string>();

            if (IsWithInitial && OtherNames != null) {
                foreach (JCCRACOtherName others in OtherNames) {
                    allEntrepriseNames.Add(others.Name);
                    if (!string.IsNullOrEmpty(others.NameOtherVersion)) {
                        allEntrepriseNames.Add(others.NameOtherVersion);
                    }
                }
            }

            allEntrepriseNames.Add(CorporateName.Name);
            if (!CorporateName.IsNumericName) {
                if (!string.IsNullOrEmpty(CorporateName.NameOtherVersion)) {
                    allEntrepriseNames.Add(CorporateName.NameOtherVersion);
                }
            }
            return allEntrepriseNames;
        }
    }

    /// <summary>
    /// This is the meta data factory class that is used to build the <value>JCCRACQuebecIncorporation</value> class.
    /// </summary>
    /// 
    public class JCCRACQuebecIncorporationFactory : OBVATO.Core.MetaDataFactoryRegister<JCCRACQuebecIncorporation> {

        #region Constructors 

        /// <summary>
        /// Gives the base a parameterless creation delegate. Each invocation yields a fresh
        /// incorporation whose lazily created children are not yet built.
        /// </summary>
        public JCCRACQuebecIncorporationFactory()
                : base(() => new JCCRACQuebecIncorporation()) {

        }
        #endregion
    }

}
