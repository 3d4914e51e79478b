/*
 * Defines the data objects for a registration record: a shared base for names that may contain
 * words needing a precision, a corporate name and an other name built on that base, an
 * establishment with its activity and address, a mailing address, and an administrator's
 * functions. Each class keeps its state in fields behind notifying properties. Each class
 * registers property-named checks with the REQObject validation manager, and some also check
 * nested objects or pending words in ValidateDependencies. JCCRACNameToPrecise compares the name
 * held in CorporateNameAssociated, which the derived Name setters keep in step. Its IsNumeric flag
 * switches off both the precision checks and the need to validate the name again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Enums;
using OBVATO.Core;
using Newtonsoft.Json;

namespace OBVATO.SYRANOR
{
    /// <summary>
    /// Base for names submitted for validation. It tracks the last validated name and the list of
    /// words that may still need a precision, and supplies checks that derived classes register or
    /// call.
    /// </summary>
    public class JCCRACNameToPrecise : REQObject
    {
		#region Fields

		/// <summary>
		/// Last name value that went through validation. NameNeedsAnotherValidation compares it
		/// with CorporateNameAssociated to tell whether the current name must be validated again.
		/// </summary>
		private string m_LatestOfficalNameValidated;
        private string m_NameValidationRefNumber;
        private List<JCCRACWordsToPrecise> m_WordsToPrecise;
        private string m_NotAllowedWordsMsg;
        private string m_CorporateNameAssociated;
		/// <summary>
		/// When true, the name is treated as numeric and no precision or revalidation is asked for.
		/// </summary>
		private bool m_IsNumeric = false;
		#endregion

		#region Validation

		/// <summary>
		/// This is not an override. Derived classes call it from their own ValidateDependencies, so
		/// the object stays invalid while any listed word lacks a precision; words flagged as not
		/// allowed never block it.
		/// </summary>
		protected bool ValidateNameToPreciseDependencies()
        {
            bool result = true;

            if (NeedsPrecision)
            {
                var lstNonPreciseWords = GetNonPrecisedNames();
                if (lstNonPreciseWords.Count > 0)
                {
                    result = false;
                }
            }
            return result;
        }

        public void ValidateNamePrecision(ValidationResult result)
        {
            // The pending list is computed before the NeedsPrecision test. For a numeric name
            // WordsToPrecise has been cleared, so the list is empty and no message is set.
            var lstNonPreciseWords = GetNonPrecisedNames();
            if (NeedsPrecision && lstNonPreciseWords.Count > 0)
            {
                // One pending word uses the singular message with that word. Several words use the
                // plural message with the words joined by comma and space, so two words A and B
                // give "A, B". Both forms also receive the associated name.
                if (lstNonPreciseWords.Count == 1)
                {
                    result.ErrorMessage = string.Format(SYRANORStrings.CorporateNamePrecision, lstNonPreciseWords.First().Word, CorporateNameAssociated);
                }
                else
                    result.ErrorMessage = string.Format(SYRANORStrings.CorporateNamePrecisions, string.Join(", ", lstNonPreciseWords.Select(x => x.Word).ToArray()), CorporateNameAssociated);
            }
        }

        private List<JCCRACWordsToPrecise> GetNonPrecisedNames()
        {
            if (WordsToPrecise == null)
            {
                return new List<JCCRACWordsToPrecise>();
            }

            // A word is pending when no precision has been selected and it is not flagged as not
            // allowed. With a null WordsToPrecise an empty list is returned, so callers can test
            // Count without a null check.
            var lstNonPreciseWords = WordsToPrecise.Where(x => x.SelectedPrecision == null && !x.IsNotAllowed).ToList();
            return lstNonPreciseWords;
        }

        #endregion

        #region Properties

        public string LatestCorporateNameValidated
        {
            get { return m_LatestOfficalNameValidated; }
            set
            {
                m_LatestOfficalNameValidated = value;
                NotifyPropertyChanged("LatestOfficalNameValidated");
            }
        }

        /// <summary>
        /// Numeric names never need revalidation. Otherwise any difference between the last
        /// validated name and the current one asks for another validation, including null against a
        /// value.
        /// </summary>
        public bool NameNeedsAnotherValidation
        {
            get
            {
                if (IsNumeric)
                {
                    return false;
                }
                // This is an ordinal comparison, so a change in letter case or spacing also counts
                // as a new name.
                return LatestCorporateNameValidated != CorporateNameAssociated;
            }
        }

        public string NameValidationRefNumber
        {
            get { return m_NameValidationRefNumber; }
            set
            {
                m_NameValidationRefNumber = value;
                NotifyPropertyChanged("NameValidationRefNumber");
            }
        }

        public List<JCCRACWordsToPrecise> WordsToPrecise
        {
            get { return m_WordsToPrecise; }
            set
            {
                m_WordsToPrecise = value;
                NotifyPropertyChanged(nameof(WordsToPrecise));
                // NeedsPrecision is derived from this list, so its change is announced too.
                NotifyPropertyChanged(nameof(NeedsPrecision));
            }
        }

        /// <summary>
        /// True only for a non-numeric name with at least one listed word, whether or not those
        /// words already have a precision. A null or empty list gives false.
        /// </summary>
        public bool NeedsPrecision
        {
            get
            {
                if (IsNumeric)
                {
                    return false;
                }
                return WordsToPrecise != null && WordsToPrecise.Count > 0;
            }
        }

        public string NotAllowedWordsMsg
        {
            get
            {
                return m_NotAllowedWordsMsg;
            }
            set
            {
                // Notifies only when the text actually changes.
                if (m_NotAllowedWordsMsg != value)
                {
                    m_NotAllowedWordsMsg = value;
                    NotifyPropertyChanged(nameof(NotAllowedWordsMsg));
                }
            }
        }

        /// <summary>
        /// Protected and raises no notification. Derived classes copy their Name into it, so the
        /// precision messages and the revalidation test use the current name.
        /// </summary>
        protected string CorporateNameAssociated
        {
            get
            {
                return m_CorporateNameAssociated;
            }
            set
            {
                if (m_CorporateNameAssociated != value)
                {
                    m_CorporateNameAssociated = value;
                }
            }
        }

        protected bool IsNumeric
        {
            get
            {
                return m_IsNumeric;
            }
            set
            {
                if (m_IsNumeric != value)
                {
                    m_IsNumeric = value;

                    // Turning numeric on drops the word list through the property, which also
                    // announces WordsToPrecise and NeedsPrecision. Turning it off does not restore
                    // the list.
                    if (value)
                    {
                        WordsToPrecise = null;
                    }
                }
            }
        }

        #endregion
    }
    /// <summary>
    /// An establishment with its activity, address, name and flags. Activity and Address are
    /// created on first read, so their getters do not return null.
    /// </summary>
    public class REQBaseEtablishment : REQObject
    {
        #region Fields

        private REQActivity m_Activity;
        private REQAddress m_Addresse;
        private bool m_IsPrincipal;
        private string m_Name;
        private bool m_OffersArtificialTanning;
        private bool m_SellTobacco;

        private bool m_IsSameAsCorporateName;
        #endregion

        #region Validation

        /// <summary>
        /// Since the getters create the nested objects on demand, both are present here, and a
        /// freshly created empty one is checked like any other. Either one failing makes the
        /// establishment invalid.
        /// </summary>
        protected override bool ValidateDependencies()
        {
            bool result = true;

            if (Activity != null)
            {
                if (!Activity.IsValid())
                {
                    result = false;
                }
            }
            if (Address != null)
            {
                if (!Address.IsValid())
                {
                    result = false;
                }
            }

            return result;
        }

        protected override void InitializeValidationManager()
        {
            base.InitializeValidationManager();

            // The Address check runs the address's own validation and folds the address's messages
            // into this object's error text.
            ValidationManager.Register("Address", ValidateAddresse);
        }

        public void ValidateAddresse(ValidationResult result)
        {
            if (Address == null)
            {
                result.ErrorMessage = SYRANORStrings.Address + " " + SYRANORStrings.IsMandatory;
                return;
            }

            // The nested address's validation manager is asked to validate first, so the error
            // list read below comes from the current values.
            Address.ValidationManager.Validate(true);
            if (!Address.IsValid)
            {
                var lstErrors = new List<string>();

                // Two indent levels build a nested bulleted text: one bullet with the address
                // label, then one deeper bullet per address error. With two address errors the
                // message has three lines, each starting on a new line.
                string strVisibleItemBase = Environment.NewLine + "       • ";
                string strVisibleItempRopertyBase = Environment.NewLine + "             • ";

                var errorsOfAddress = Address.ValidationManager.GetErrorMessages().ToList();

                if (errorsOfAddress.Count > 0)
                {
                    string detailsError = "";
                    detailsError = strVisibleItemBase + SYRANORStrings.Address;
                    foreach (var item in errorsOfAddress)
                    {
                        detailsError += strVisibleItempRopertyBase + item.ToString();
                    }

                    // If the address is invalid but reports no messages, no error text is set
                    // here.
                    result.ErrorMessage = detailsError;
                }
            }

        }
        #endregion

        #region Properties

        public REQActivity Activity
        {
            get { if (m_Activity == null) m_Activity = new REQActivity(); return m_Activity; }
            // The notification fires on every assignment, even when the same instance is assigned
            // again. Assigning null makes the next read create a new empty activity; Address
            // behaves the same way.
            set { if (m_Activity != value) m_Activity = value; NotifyPropertyChanged(nameof(Activity)); }
        }
        public REQAddress Address
        {
            get { if (m_Addresse == null) m_Addresse = new REQAddress(); return m_Addresse; }
            set { if (m_Addresse != value) m_Addresse = value; NotifyPropertyChanged(nameof(Address)); }
        }
        public bool IsPrincipal
        {
            get { return m_IsPrincipal; }
            set
            {
                m_IsPrincipal = value;
                NotifyPropertyChanged(nameof(IsPrincipal));
            }
        }
        public String Name
        {
            get { return m_Name; }
            set { m_Name = value; NotifyPropertyChanged(nameof(Name)); }
        }
        public Boolean OffersArtificialTanning
        {
            get { return m_OffersArtificialTanning; }
            set { m_OffersArtificialTanning = value; NotifyPropertyChanged(nameof(OffersArtificialTanning)); }
        }
        public Boolean SellTobacco
        {
            get { return m_SellTobacco; }
            set { m_SellTobacco = value; NotifyPropertyChanged(nameof(SellTobacco)); }
        }
        public bool IsSameAsCorporateName
        {
            get
            {
                return m_IsSameAsCorporateName;
            }
            set
            {
                m_IsSameAsCorporateName = value;
                NotifyPropertyChanged(nameof(IsSameAsCorporateName));
            }
        }
        #endregion
    }
    /// <summary>
    /// A mailing address directed to a person by first and last name and to an enterprise, with a
    /// selectable list of addresses and a chosen one.
    /// </summary>
    public class REQMailingAddress : REQObject
    {
        #region Fields

        private string m_EntrepriseName;
        private string m_FirstName;
        private string m_LastName;
        private List<REQAddress> m_AvailableAddresses;
        private REQAddress m_Address;

        #endregion

        #region Validation

        /// <summary>
        /// An absent address is accepted. Only a present address that fails IsValid makes the
        /// object invalid.
        /// </summary>
        protected override bool ValidateDependencies()
        {
            bool result = true;

            if (Address != null)
            {
                if (!Address.IsValid())
                {
                    result = false;
                }
            }

            return result;
        }

        protected override void InitializeValidationManager()
        {
            base.InitializeValidationManager();

            // Registered by property name. All three names are mandatory and length-checked in the
            // methods below.
            ValidationManager.Register("FirstName", ValidateFirstName);
            ValidationManager.Register("LastName", ValidateLastName);
            ValidationManager.Register("EntrepriseName", ValidateEntrepriseName);

        }

        private void ValidateFirstName(ValidationResult result)
        {
            // Null or empty is reported as mandatory before any length test.
            if (string.IsNullOrEmpty(FirstName))
            {
                result.ErrorMessage = SYRANORStrings.FirstName + " " + SYRANORStrings.IsMandatory;
            }
            else if (FirstName.Length > 80)
            {
                result.ErrorMessage = SYRANORStrings.FirstName + " " + string.Format(SYRANORStrings.CannotBeMoreThan, 40);
            }
        }

        private void ValidateLastName(ValidationResult result)
        {
            if (string.IsNullOrEmpty(LastName))
            {
                result.ErrorMessage = SYRANORStrings.LastName + " " + SYRANORStrings.IsMandatory;
            }
            else if (LastName.Length > 80)
            {
                result.ErrorMessage = SYRANORStrings.LastName + " " + string.Format(SYRANORStrings.CannotBeMoreThan, 40);
            }
        }

        private void ValidateEntrepriseName(ValidationResult result)
        {
            if (string.IsNullOrEmpty(EntrepriseName))
            {
                result.ErrorMessage = SYRANORStrings.EntrepriseName + " " + SYRANORStrings.IsMandatory;
            }
            else if (EntrepriseName.Length > 80)
            {
                result.ErrorMessage = SYRANORStrings.EntrepriseName + " " + string.Format(SYRANORStrings.CannotBeMoreThan, 80);
            }
        }

        #endregion
        #region Properties

        public string EntrepriseName
        {
            get { return m_EntrepriseName; }
            set
            {
                m_EntrepriseName = value;
                NotifyPropertyChanged(nameof(EntrepriseName));
            }
        }
        public string FirstName
        {
            get { return m_FirstName; }
            set
            {
                m_FirstName = value;
                NotifyPropertyChanged(nameof(FirstName));
            }
        }

        public string LastName
        {
            get { return m_LastName; }
            set
            {
                m_LastName = value;
                NotifyPropertyChanged(nameof(LastName));
            }
        }
        /// <summary>
        /// Left out of JSON output. The getter creates an empty list on first read, so callers
        /// never get null.
        /// </summary>
        [JsonIgnore]
        public List<REQAddress> AvailableAddresses
        {
            get
            {
                if (m_AvailableAddresses == null)
                {
                    m_AvailableAddresses = new List<REQAddress>();
                }

                return m_AvailableAddresses;
            }
            set
            {
                if (m_AvailableAddresses != value)
                {
                    m_AvailableAddresses = value;
                    NotifyPropertyChanged(nameof(AvailableAddresses));
                }
            }
        }
        public REQAddress Address
        {
            get { return m_Address; }
            set
            {
                m_Address = value;
                NotifyPropertyChanged(nameof(Address));
            }
        }
        #endregion
    }
    /// <summary>
    /// Another name of the entity, checked for words needing a precision in the same way as the
    /// corporate name. Its origin is required only while such words are listed.
    /// </summary>
    public class JCCRACOtherName : JCCRACNameToPrecise
    {
        #region Fields

        private string m_Name;

        #endregion

        public JCCRACOtherName()
        {
            // Name has not been set at construction, so the associated name starts out null. The
            // Name setter keeps it in step afterward.
            CorporateNameAssociated = Name;
        }

        #region Validation

        /// <summary>
        /// Fails as soon as a listed word still lacks a precision. No nested objects are checked.
        /// </summary>
        protected override bool ValidateDependencies()
        {
            bool result = true;

            if (!ValidateNameToPreciseDependencies())
            {
                return false;
            }

            return result;
        }

        protected override void InitializeValidationManager()
        {
            base.InitializeValidationManager();
            ValidationManager.Register("WordsToPrecise", ValidateNamePrecision);
            ValidationManager.Register("NameOrigin", ValidateNameOrigin);
        }

        public void ValidateNameOrigin(ValidationResult result)
        {
            // Origin becomes mandatory only when words are listed for precision. With no words, or
            // for a numeric name, it may stay empty.
            if (NeedsPrecision && string.IsNullOrEmpty(NameOrigin))
            {
                result.ErrorMessage = SYRANORStrings.NameOrigin + " " + SYRANORStrings.IsMandatory;
            }
        }

        #endregion

        #region Properties

        public string Name
        {
            get { return m_Name; }
            set
            {
                // Only an actual change updates the associated name and notifies, so reassigning
                // the same text has no effect.
                if (m_Name != value)
                {
                    m_Name = value;
                    CorporateNameAssociated = value;
                    NotifyPropertyChanged(nameof(Name));
                }
            }
        }

        /// <summary>
        /// These auto-properties raise no change notification.
        /// </summary>
        public string NameOrigin { get; set; }
        public string NameOtherVersion { get; set; }

        #endregion
    }
    public class JCCRACAdministratorProperty : REQObject
    {
        #region Validation

        protected override void InitializeValidationManager()
        {
            base.InitializeValidationManager();
            ValidationManager.Register("Functions", ValidateFunctions);
            ValidationManager.Register("OtherDescription", ValidateOtherDescription);
        }

        private void ValidateFunctions(ValidationResult result)
        {
            // A null list passes. Only a list that exists but is empty is reported as mandatory.
            if(Functions != null && Functions.Count == 0)
            {
                result.ErrorMessage = SYRANORStrings.Functions + " " + SYRANORStrings.IsMandatory;
            }
        }

        private void ValidateOtherDescription(ValidationResult result)
        {
            // When the functions include the entry "AU", a description for that function becomes
            // mandatory. The match is exact and case-sensitive on each entry's text.
            if(Functions != null && Functions.Where(x => x.ToString() == "AU").FirstOrDefault() != null)
            {
                if (string.IsNullOrEmpty(OtherDescription))
                {
                    result.ErrorMessage = SYRANORStrings.OtherDescriptionFromOtherFunction + " " + SYRANORStrings.IsMandatory;
                }
            }
        }

        #endregion
        /// <summary>
        /// Plain auto-properties with no notifications. Of these, only Functions and
        /// OtherDescription are validated.
        /// </summary>
        public string Corporatename { get; set; }
        public DateTime? EffectiveDate { get; set; }
        public List<string> Functions { get; set; }
        public string OtherDescription { get; set; }
    }
    /// <summary>
    /// The corporate name with its origin, other version, activity description, signatory names and
    /// received values. Setting IsNumericName switches off the name, origin, signatory and
    /// precision checks.
    /// </summary>
    public class REQCorporateName : JCCRACNameToPrecise
    {
        #region Fields

        private bool m_IsNumericName;

        private string m_Name;
        private string m_NameOrigin;
        /// <summary>
        /// Starts as an empty string rather than null.
        /// </summary>
        private string m_NameOtherVersion = String.Empty;
        private string m_ActivityDescription;
        private bool m_WeWantStaffAssistedNameValidation = false;

        private int m_NameSearchId;

        #endregion

        public REQCorporateName()
        {
            // Name is unset here, so the associated name remains null until Name is assigned.
            CorporateNameAssociated = Name;
        }

        #region Validation

        protected override bool ValidateDependencies()
        {
            bool result = true;

            // The precision check is the only dependency; a pending word makes the whole name
            // invalid.
            if (!ValidateNameToPreciseDependencies())
            {
                return false;
            }

            return result;
        }

        protected override void InitializeValidationManager()
        {
            base.InitializeValidationManager();

            ValidationManager.Register("Name", ValidateName);
            ValidationManager.Register("NameOrigin", ValidateNameOrigin);
            ValidationManager.Register("MeansSignatoryFirstName", ValidateNameSignatoryFirstName);
            ValidationManager.Register("MeansSignatoryLastName", ValidateNameSignatoryLastName);
            // Pending words are reported under the WordsToPrecise key, next to the field checks
            // above.
            ValidationManager.Register("WordsToPrecise", ValidateNamePrecision);
        }

        private void ValidateNameOrigin(ValidationResult result)
        {
            // Each check in this region is skipped for a numeric name, so a numeric name needs no
            // name, origin or signatory names.
            if(!IsNumericName && string.IsNullOrEmpty(NameOrigin))
            {
                result.ErrorMessage = SYRANORStrings.NameOrigin + " " + SYRANORStrings.IsMandatory;
            }
        }

        private void ValidateName(ValidationResult result)
        {
            if (!IsNumericName && string.IsNullOrEmpty(Name))
            {
                result.ErrorMessage = SYRANORStrings.NameTxt + " " + SYRANORStrings.IsMandatory;
            }
        }

        private void ValidateNameSignatoryFirstName(ValidationResult result)
        {
            if (!IsNumericName && string.IsNullOrEmpty(MeansSignatoryFirstName))
            {
                result.ErrorMessage = SYRANORStrings.MeansSignatoryFirstName + " " + SYRANORStrings.IsMandatory + " " + SYRANORStrings.PhysicalActorOnly;
            }
        }

        private void ValidateNameSignatoryLastName(ValidationResult result)
        {
            if (!IsNumericName && string.IsNullOrEmpty(MeansSignatoryLastName))
            {
                result.ErrorMessage = SYRANORStrings.MeansSignatoryLastName + " " + SYRANORStrings.IsMandatory + " " + SYRANORStrings.PhysicalActorOnly;
            }
        }
        #endregion
        #region Properties

        public bool IsNumericName
        {
            get
            {
                return m_IsNumericName;
            }
            set
            {
                if (m_IsNumericName != value)
                {
                    m_IsNumericName = value;
                    NotifyPropertyChanged(nameof(IsNumericName));
                    // Also sets the base IsNumeric flag. On true, that clears WordsToPrecise and
                    // turns off NeedsPrecision and NameNeedsAnotherValidation.
                    IsNumeric = value;
                }
            }
        }

        public string Name
        {
            get { return m_Name; }
            set
            {
                if (m_Name != value)
                {
                    m_Name = value;
                    // Null or empty values are stored as given; any other value is stored without
                    // its surrounding spaces, so " ABC " is kept as "ABC".
                    if (!string.IsNullOrEmpty(m_Name))
                    {
                        m_Name = m_Name.Trim();
                    }
                    CorporateNameAssociated = value;
                    NotifyPropertyChanged(nameof(Name));
                }
            }
        }

        public string NameOrigin
        {
            get { return m_NameOrigin; }
            set
            {
                m_NameOrigin = value;
                NotifyPropertyChanged(nameof(NameOrigin));
            }
        }

		public string NameOtherVersion
		{
			get { return m_NameOtherVersion; }
			set {
				m_NameOtherVersion = value;
                NotifyPropertyChanged(nameof(NameOtherVersion));
			}
		}
	
        public string ActivityDescription
        {
            get { return m_ActivityDescription; }
            set
            {
                m_ActivityDescription = value;
                NotifyPropertyChanged(nameof(ActivityDescription));
            }
        }
        public bool WeWantStaffAssistedNameValidation
        {
            get
            {
                return m_WeWantStaffAssistedNameValidation;
            }
            set
            {
                m_WeWantStaffAssistedNameValidation = value;
                NotifyPropertyChanged("WeWantStaffAssistedNameValidation");
            }
        }

        public int NameSearchId
        {
            get
            {
                return m_NameSearchId;
            }
            set
            {
                // Notifies only when the id actually changes.
                if (m_NameSearchId != value)
                {
                    m_NameSearchId = value;
                    NotifyPropertyChanged("NameSearchId");
                }
            }
        }

        #region QuebecCustom

        /// <summary>
        /// Defaults to true until a caller clears it.
        /// </summary>
        private bool m_WeTookReasonableMeans = true;
        public bool WeTookReasonableMeans
        {
            get
            {
                return m_WeTookReasonableMeans;
            }
            set
            {
                m_WeTookReasonableMeans = value;
                NotifyPropertyChanged("WeTookReasonableMeans");
            }
        }

        private string m_MeansSignatoryFirstName;
        public string MeansSignatoryFirstName
        {
            get
            {
                return m_MeansSignatoryFirstName;
            }
            set
            {
                // Signatory names are trimmed on entry, so a value with surrounding spaces is
                // stored without them. Null and empty pass through unchanged.
                if (!string.IsNullOrEmpty(value)) { value = value.Trim(); }
                m_MeansSignatoryFirstName = value;
                NotifyPropertyChanged(nameof(MeansSignatoryFirstName));
            }
        }

        private string m_OriginalMeansSignatoryName;
        public string OriginalMeansSignatoryName
        {
            get
            {
                return m_OriginalMeansSignatoryName;
            }
            set
            {
                m_OriginalMeansSignatoryName = value;
                NotifyPropertyChanged("OriginalMeansSignatoryName");
            }
        }

        private string m_MeansSignatoryLastName;
        public string MeansSignatoryLastName
        {
            get
            {
                return m_MeansSignatoryLastName;
            }
            set
            {
                if (!string.IsNullOrEmpty(value)) { value = value.Trim(); }
                m_MeansSignatoryLastName = value;
                NotifyPropertyChanged(nameof(MeansSignatoryLastName));
            }
        }

        private string m_NEQReceived;
        public string NEQReceived
        {
            get
            {
                return m_NEQReceived;
            }
            set
            {
                m_NEQReceived = value;
                NotifyPropertyChanged(nameof(NEQReceived));
            }
        }

        private string m_NameReceived;
        public string NameReceived
        {
            get
            {
                return m_NameReceived;
            }
            set
            {
                m_NameReceived = value;
                NotifyPropertyChanged(nameof(NameReceived));
            }
        }
        
        #endregion
        #endregion
    }
}
