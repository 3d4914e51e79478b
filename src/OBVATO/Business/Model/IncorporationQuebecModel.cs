/*
 * Wraps a Quebec incorporation record as a bindable model: each property reads or writes a field
 * of QuebecIncorporationInfo and raises a change notification. Role lists, establishments, other
 * names, activities and address choices are wrapped on first read and cached in fields. DetachData
 * clears these caches, and AttachData then re-notifies every property. The name-validation methods
 * call BTCRACIncoProv and build error text, and UpdateNameSearchStatus polls the service until a
 * linked name search is realized, which CanSendToGouv depends on. Validators registered in
 * InitializeValidationManager, IsValid and FillErrorMsg use these properties to check the record
 * and report its errors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.SYRANOR;
using OBVATO.SYRANOR.BusinessTool;
using OBVATO.SYRANOR.DataObjects;
using OBVATO.Core.DataObjects;
using OBVATO.Core.ThirdParty.BusinessTool;
using OBVATO.Core.ThirdParty.DataObjects;
using OBVATO.Core;
using OBVATO.Utilities;

namespace OBVATO.Business.Model
{
    /// <summary>
    /// Extends IncorporationModel. Service, Context, IncoStatus, MatterRefNumber, ValidationManager
    /// and NotifyPropertyChanged are used here but not declared in this class. Nearly every member
    /// reads its state through QuebecIncorporationInfo rather than keeping its own copy.
    /// </summary>
    public class IncorporationQuebecModel : IncorporationModel
    {
        #region Constants

        /// <summary>
        /// Returned unchanged by PaymentURL. No parameters or per-incorporation values are added to
        /// it.
        /// </summary>
        private const string c_PaymentURL = "http://www.registreentreprises.gouv.qc.ca/fr/sepf/services_ligne/paiement/S00442.aspx";

        #endregion
        #region Fields

        /// <summary>
        /// String forms of the available addresses, used as the choices for HeadOfficeAddress and
        /// MailingAddress. Both setters map the chosen text back to an address by comparing it with
        /// these same ToString() values.
        /// </summary>
        private List<String> m_AvailableAddresses;
        /// <summary>
        /// Each role list is built on first read by passing NewEntity through a BTCRAC filter, and
        /// it is cached. Null means not built yet. DetachData resets the list to null so that it is
        /// built again.
        /// </summary>
        private List<IncorporationQuebecEntityModel> m_AdministrateurCollection;
        private List<IncorporationQuebecEntityModel> m_DirigeantCollection;
        private List<IncorporationQuebecEntityModel> m_ActionnaireCollection;
        private List<IncorporationQuebecEntityModel> m_SignataireCollection;
        private List<IncorporationQuebecEntityModel> m_IncorporatorCollection;
        /// <summary>
        /// Cached wrappers for establishments, other names and activities, null until first read.
        /// ValidateOtherNamesPrecision also resets m_OtherNames so that it picks up the precision
        /// state after validation.
        /// </summary>
        private List<IncorporationQuebecEstablishmentModel> m_Establishments;
        private List<IncorporationQuebecOtherNameModel> m_OtherNames;
        private List<IncorporationQuebecActivityModel> m_Activities;
        /// <summary>
        /// Filled lazily by the NameSearch property. Only a non-null lookup result is stored here.
        /// </summary>
        private NameSearchData m_NameSearch;

        /// <summary>
        /// Hold the text built by the two precision-validation methods. Their property setters
        /// notify on every assignment, even when the value is unchanged.
        /// </summary>
        private string m_ValidationNameErrorMsg;
        private string m_ValidationOtherNameErrorMsg;

        #endregion
        #region Constructor

        /// <summary>
        /// QuebecIncorporationInfo casts IncorporationData.Incorporation with "as", so it is null
        /// when the incorporation is of another kind. In that case the actor lookup below is
        /// skipped.
        /// </summary>
        public IncorporationQuebecModel(IncorporationData incorporationData)
            : base(incorporationData)
        {
            // Sets the name-search type used during validation. This happens before any existing
            // actor information is copied into the incorporation.
            m_ValidationNameSearchTypeName = JCNameSearchTypeName.BTNameSearch;

            // Existing actor information is filled in only for a Quebec incorporation that is
            // linked to an actor. A non-moral actor is skipped without any error.
            if (QuebecIncorporationInfo != null && incorporationData.ActorId != 0)
            {
                MoralActor moralActor =
                    Singleton<ActorCreator>.Instance.Create(incorporationData.ActorId, Context)
                    as MoralActor;

                if (moralActor != null)
                {
                    // Copies details from the existing moral actor into the Quebec incorporation
                    // before any property or cached wrapper has been read, so later reads see the
                    // filled-in data.
                    BTCRACIncoProv.FillExistingInformations(QuebecIncorporationInfo, moralActor, Context);
                }
            }
        }

        /// <summary>
        /// Starts by clearing the previous message through the setter, then asks BTCRACIncoProv to
        /// check the corporate name with Service. Each error passes through
        /// ConvertGeneralException. Example: errors "Unauthorized" and "X" produce NewLine +
        /// ErrorServiceUnauthorized + NewLine + "X".
        /// </summary>
        public void ValidateNamePrecision()
        {
            ValidationNameErrorMsg = string.Empty;
            JCCRACResponseMessage response = BTCRACIncoProv.ValidateOfficialName(
                QuebecIncorporationInfo.CorporateName,
                Service);

            // A null response, or one without HasError, leaves the message empty after the clear
            // above.
            if (response != null && response.HasError)
            {
                string msg = "";
                foreach (var error in response.Messages)
                {
                    // Every error line begins with a newline, so a non-empty message starts with a
                    // blank first line.
                    msg += Environment.NewLine + ConvertGeneralException(error);
                }
                // The message is assigned once after the loop, so listeners see a single change
                // carrying the complete text.
                ValidationNameErrorMsg = msg;
            }

            // These notifications are raised even when validation reports no error, so the
            // precision validator and the header both refresh.
            NotifyPropertyChanged("CorporateNamePrecisions");
            NotifyPropertyChanged("CorporateNameDetailsHeader");
        }

        /// <summary>
        /// Each tuple pairs an other name with its service response. Responses are appended without
        /// checking HasError, so every returned pair adds its name header. Example: one pair "ABC"
        /// with a "Not Found" error produces "ABC:" NewLine ErrorServiceNotFound NewLine.
        /// </summary>
        public void ValidateOtherNamesPrecision()
        {
            ValidationOtherNameErrorMsg = string.Empty;
            List<Tuple<JCCRACOtherName, JCCRACResponseMessage>> validationResponses = BTCRACIncoProv.ValidateOthersName(
                QuebecIncorporationInfo.OtherNames,
                Service);

            // Each validation response adds a header line with the name, followed by its error
            // lines. An empty list leaves the message empty.
            foreach (var rep in validationResponses)
            {
                // Appending goes through the property setter, so a ValidationOtherNameErrorMsg
                // change is raised for each added line, not just once at the end.
                ValidationOtherNameErrorMsg += rep.Item1.Name + ":" + Environment.NewLine;
                foreach (var error in rep.Item2.Messages)
                {
                    ValidationOtherNameErrorMsg += ConvertGeneralException(error) + Environment.NewLine;
                }
            }

            // Clearing the cached wrappers forces OtherNames to rebuild from
            // QuebecIncorporationInfo, so the view shows the precision state updated by
            // validation.
            m_OtherNames = null;
            NotifyPropertyChanged("OtherNames");
        }

        /// <summary>
        /// Can be called repeatedly. Once the search is realized and saved, CanSendToGouv can
        /// return true for an incorporation whose corporate name is linked to a search.
        /// </summary>
        public void UpdateNameSearchStatus()
        {
            // Returns early once the search is realized, so the service is not polled again after
            // completion.
            if (NameSearch == null || NameSearch.RequestStatus == JCRequestStatus.Realized)
                return;

            // With no service there is nothing to query, so the stored status stays as it is.
            if (Service == null)
                return;

            JCCRACNameSearchStatus status = Service.getNameSearchStatus(
                Convert.ToInt32(NameSearch.ServiceRefNumber));
            // A null status reply leaves the name search unchanged, so the next call queries
            // again.
            if (status != null)
            {
                // The service status code 4 is the only value that marks the name search as
                // realized; any other status leaves it pending so it is polled again. The result
                // is persisted immediately with Save().
                if (status.Status == 4)
                {
                    NameSearch.RequestStatus = JCRequestStatus.Realized;
                    NameSearch.Save();
                }
            }
        }

        #endregion
        #region Propriétés

        // Date
        public DateTime? ConstitutionDate
        {
            // A null date means none was chosen. ValidateConstitutionDate rejects that unless
            // IsDateOfFiling is set.
            get { return QuebecIncorporationInfo.IncorporationDate.Date; }
            set
            {
                // This setter, like the others in this model, writes and notifies only on a real
                // change. Assigning the current value again raises no PropertyChanged.
                if (QuebecIncorporationInfo.IncorporationDate.Date != value)
                {
                    QuebecIncorporationInfo.IncorporationDate.Date = value;
                    NotifyPropertyChanged("ConstitutionDate");
                }
            }
        }

        public bool IsDateOfFiling
        {
            // When true, ValidateConstitutionDate skips both its missing-date check and its
            // future-date check.
            get { return QuebecIncorporationInfo.IncorporationDate.IsDateOfFiling; }
            set
            {
                if (QuebecIncorporationInfo.IncorporationDate.IsDateOfFiling != value)
                {
                    QuebecIncorporationInfo.IncorporationDate.IsDateOfFiling = value;
                    // The notified name differs from the property name, so bindings to
                    // IsDateOfFiling are not refreshed by this setter.
                    NotifyPropertyChanged("IsDateFiling");
                }
            }
        }

        // Name
        public bool CorporateNameIsNumeric
        {
            // When true, the name, origin and signatory checks are skipped and ShowNameValidation
            // returns false.
            get { return QuebecIncorporationInfo.CorporateName.IsNumericName; }
            set
            {
                if (QuebecIncorporationInfo.CorporateName.IsNumericName != value)
                {
                    QuebecIncorporationInfo.CorporateName.IsNumericName = value;
                    NotifyPropertyChanged("CorporateNameIsNumeric");
                }
            }
        }

        /// <summary>
        /// Read-only in this model. ValidateCorporateName requires a value only for non-numeric
        /// names.
        /// </summary>
        public string CorporateName
        {
            get { return QuebecIncorporationInfo.CorporateName.Name; }
        }

        public string CorporateNameOtherVersion
        {
            get { return QuebecIncorporationInfo.CorporateName.NameOtherVersion; }
            set
            {
                if (QuebecIncorporationInfo.CorporateName.NameOtherVersion != value)
                {
                    QuebecIncorporationInfo.CorporateName.NameOtherVersion = value;
                    NotifyPropertyChanged("CorporateNameOtherVersion");
                }
            }
        }

        public string CorporateNameOrigin
        {
            get { return QuebecIncorporationInfo.CorporateName.NameOrigin; }
            set
            {
                if (QuebecIncorporationInfo.CorporateName.NameOrigin != value)
                {
                    QuebecIncorporationInfo.CorporateName.NameOrigin = value;
                    NotifyPropertyChanged("CorporateNameOrigin");
                }
            }
        }

        public string CorporateNameActivityDescription
        {
            get { return QuebecIncorporationInfo.CorporateName.ActivityDescription; }
            set
            {
                if (QuebecIncorporationInfo.CorporateName.ActivityDescription != value)
                {
                    QuebecIncorporationInfo.CorporateName.ActivityDescription = value;
                    NotifyPropertyChanged("CorporateNameActivityDescription");
                }
            }
        }

        /// <summary>
        /// The &amp;&amp; short-circuits, so NeedsPrecision is read only for non-numeric names.
        /// </summary>
        public bool ShowNameValidation
        {
            get
            {
                return !QuebecIncorporationInfo.CorporateName.IsNumericName && 
                    (QuebecIncorporationInfo.CorporateName as JCCRACNameToPrecise).NeedsPrecision;
            }
        }

        /// <summary>
        /// Written by ValidateNamePrecision, which clears it first and then stores the joined error
        /// text.
        /// </summary>
        public string ValidationNameErrorMsg
        {
            get { return m_ValidationNameErrorMsg; }
            set
            {
                m_ValidationNameErrorMsg = value;
                NotifyPropertyChanged("ValidationNameErrorMsg");
            }
        }

        /// <summary>
        /// ValidateNamePrecision notifies this property, so the header reads NotAllowedWordsMsg
        /// again after each validation.
        /// </summary>
        public string CorporateNameDetailsHeader
        {
            get
            {
                if (QuebecIncorporationInfo == null)
                    return null;

                // Returns null when there is no incorporation, and an empty string when no
                // precision is needed.
                return (QuebecIncorporationInfo.CorporateName as JCCRACNameToPrecise).NeedsPrecision ?
                       (QuebecIncorporationInfo.CorporateName as JCCRACNameToPrecise).NotAllowedWordsMsg:
                       string.Empty;
            }
        }

        /// <summary>
        /// ValidateActivities reads this property: when staff-assisted validation is requested and
        /// there are no activities, it reports ActivityRequiredForNameValidation.
        /// </summary>
        public bool CorporateNameAskExternalValidation
        {
            get
            {
                return !QuebecIncorporationInfo.CorporateName.WeTookReasonableMeans &&
                        QuebecIncorporationInfo.CorporateName.WeWantStaffAssistedNameValidation;
            }
            set
            {
                // The two flags are always set as opposites. The getter returns true only for the
                // pair (no reasonable means, staff validation wanted), so any other stored pair
                // reads as false until it is set.
                if (CorporateNameAskExternalValidation != value)
                {
                    QuebecIncorporationInfo.CorporateName.WeTookReasonableMeans = !value;
                    QuebecIncorporationInfo.CorporateName.WeWantStaffAssistedNameValidation = value;
                    NotifyPropertyChanged("CorporateNameAskExternalValidation");
                }
            }
        }

        /// <summary>
        /// ValidateCorporateNameSignatoryName joins this value and the last name with one space and
        /// looks for an incorporator with exactly that Name.
        /// </summary>
        public string CorporateNameSignatoryFirstName
        {
            get { return QuebecIncorporationInfo.CorporateName.MeansSignatoryFirstName; }
            set
            {
                if (QuebecIncorporationInfo.CorporateName.MeansSignatoryFirstName != value)
                {
                    QuebecIncorporationInfo.CorporateName.MeansSignatoryFirstName = value;
                    NotifyPropertyChanged("CorporateNameSignatoryFirstName");
                }
            }
        }

        public string CorporateNameSignatoryLastName
        {
            get { return QuebecIncorporationInfo.CorporateName.MeansSignatoryLastName; }
            set
            {
                if (QuebecIncorporationInfo.CorporateName.MeansSignatoryLastName != value)
                {
                    QuebecIncorporationInfo.CorporateName.MeansSignatoryLastName = value;
                    NotifyPropertyChanged("CorporateNameSignatoryLastName");
                }
            }
        }

        /// <summary>
        /// Any stops at the first other name that needs another validation. The other names are not
        /// examined at all when the main name already needs one.
        /// </summary>
        public bool CorporateNameNeedAnotherValidation
        {
            get
            {
                // Other names are considered only for filings with a declaration. A null
                // OtherNames list would throw here when IsWithInitial is true.
                return (QuebecIncorporationInfo.CorporateName as JCCRACNameToPrecise).NameNeedsAnotherValidation ||
                       (this.IsWithInitial && // Seulement pour les inscrptions avec déclaration
                        QuebecIncorporationInfo.OtherNames.Any(x => (x as JCCRACNameToPrecise).NameNeedsAnotherValidation));
            }
        }

        public bool CorporateNameNeedsPrecision
        {
            get
            {
                return (QuebecIncorporationInfo.CorporateName as JCCRACNameToPrecise).NeedsPrecision;
            }
        }

        public string CorporateNameLatestOfficialNameValidated
        {
            get
            {
                return (QuebecIncorporationInfo.CorporateName as JCCRACNameToPrecise).LatestCorporateNameValidated;
            }
            set
            {
                if ((QuebecIncorporationInfo.CorporateName as JCCRACNameToPrecise).LatestCorporateNameValidated != value)
                {
                    (QuebecIncorporationInfo.CorporateName as JCCRACNameToPrecise).LatestCorporateNameValidated = value;
                    NotifyPropertyChanged("CorporateNameLatestOfficialNameValidated");
                }
            }
        }

        public string CorporateNameValidationRefNumber
        {
            get
            {
                return (QuebecIncorporationInfo.CorporateName as JCCRACNameToPrecise).NameValidationRefNumber;
            }
            set
            {
                if ((QuebecIncorporationInfo.CorporateName as JCCRACNameToPrecise).NameValidationRefNumber != value)
                {
                    (QuebecIncorporationInfo.CorporateName as JCCRACNameToPrecise).NameValidationRefNumber = value;
                    NotifyPropertyChanged("CorporateNameValidationRefNumber");
                }
            }
        }

        public string CorporateNameNotAllowedWordsMsg
        {
            get
            {
                return (QuebecIncorporationInfo.CorporateName as JCCRACNameToPrecise).NotAllowedWordsMsg;
            }
        }

        /// <summary>
        /// When there is no list yet, an empty one is created and stored on the name object. A
        /// binding therefore always gets a list, and items it adds go straight into the
        /// incorporation data.
        /// </summary>
        public List<JCCRACWordsToPrecise> CorporateNameWordsToPrecise
        {
            get
            {
                if ((QuebecIncorporationInfo.CorporateName as JCCRACNameToPrecise).WordsToPrecise == null)
                {
                    (QuebecIncorporationInfo.CorporateName as JCCRACNameToPrecise).WordsToPrecise = new List<JCCRACWordsToPrecise>();
                }
                return (QuebecIncorporationInfo.CorporateName as JCCRACNameToPrecise).WordsToPrecise;
            }
        }

        public List<String> AvailableAddresses
        {
            get
            {
                // Built once from AvailableAddresses. Later changes to that list are not reflected
                // until the cached value is cleared.
                if (m_AvailableAddresses == null)
                {
                    // Example: addresses A and B give [A.ToString(), B.ToString()], the exact
                    // strings the HeadOfficeAddress and MailingAddress setters compare against.
                    m_AvailableAddresses = QuebecIncorporationInfo.AvailableAddresses.Select(x => x.ToString()).ToList();
                }
                return m_AvailableAddresses;
            }
        }

        // HeadOfficeAddress
        public string HeadOfficeAddress
        {
            get
            {
                // Returns the same ToString() form used in AvailableAddresses, so the current
                // value matches one of the choices. It is empty when no address is set.
                if (QuebecIncorporationInfo.HeadOfficeAddress != null)
                    return QuebecIncorporationInfo.HeadOfficeAddress.ToString();
                return string.Empty;
            }
            set
            {
                // Comparing against the getter means that setting the text already shown,
                // including an empty string when no address is set, does nothing.
                if (HeadOfficeAddress != value)
                {
                    // The text must match the ToString() of an available address. Any other value,
                    // including an empty string, stores null.
                    QuebecIncorporationInfo.HeadOfficeAddress =
                        QuebecIncorporationInfo.AvailableAddresses.FirstOrDefault(x => x.ToString() == value);
                    NotifyPropertyChanged("HeadOfficeAddress");
                }
            }
        }

        // DirectorCount
        public bool DirectorCountIsFixed
        {
            // The director validators and ValidateAdministrateurs use this property to choose
            // between checking the fixed number and checking the min/max range.
            get
            {
                return !QuebecIncorporationInfo.MinMaxDirector.IsMinMaxDirector &&
                       QuebecIncorporationInfo.MinMaxDirector.IsFixedDirector;
            }
            set
            {
                // Fixed mode and min/max mode are written as exclusive flags. The getter requires
                // fixed mode and not min/max.
                if (DirectorCountIsFixed != value)
                {
                    QuebecIncorporationInfo.MinMaxDirector.IsMinMaxDirector = !value;
                    QuebecIncorporationInfo.MinMaxDirector.IsFixedDirector = value;
                    NotifyPropertyChanged("DirectorCountIsFixed");
                }
            }
        }

        /// <summary>
        /// Used only when the count is not fixed. ValidateDirectorCountMin requires it and rejects
        /// a value above the maximum, and ValidateAdministrateurs compares the number of active
        /// directors against it.
        /// </summary>
        public int? DirectorCountMin
        {
            get { return QuebecIncorporationInfo.MinMaxDirector.DirectorMinNumber; }
            set
            {
                if (QuebecIncorporationInfo.MinMaxDirector.DirectorMinNumber != value)
                {
                    QuebecIncorporationInfo.MinMaxDirector.DirectorMinNumber = value;
                    NotifyPropertyChanged("DirectorCountMin");
                }
            }
        }

        public int? DirectorCountMax
        {
            get { return QuebecIncorporationInfo.MinMaxDirector.DirectorMaxNumber; }
            set
            {
                if (QuebecIncorporationInfo.MinMaxDirector.DirectorMaxNumber != value)
                {
                    QuebecIncorporationInfo.MinMaxDirector.DirectorMaxNumber = value;
                    NotifyPropertyChanged("DirectorCountMax");
                }
            }
        }

        public int? DirectorCountFixed
        {
            get { return QuebecIncorporationInfo.MinMaxDirector.DirectorFixedNumber; }
            set
            {
                if (QuebecIncorporationInfo.MinMaxDirector.DirectorFixedNumber != value)
                {
                    QuebecIncorporationInfo.MinMaxDirector.DirectorFixedNumber = value;
                    NotifyPropertyChanged("DirectorCountFixed");
                }
            }
        }

        /// <summary>
        /// Wraps the entities returned by GetAdministrateurEntity, each with Context. The result
        /// stays null while there is no Quebec incorporation. Later changes to NewEntity are not
        /// seen until DetachData clears the cache.
        /// </summary>
        public List<IncorporationQuebecEntityModel> Administrateurs
        {
            get
            {
                if (m_AdministrateurCollection == null && QuebecIncorporationInfo != null)
                {
                    m_AdministrateurCollection = BTCRAC
                        .GetAdministrateurEntity(QuebecIncorporationInfo.NewEntity)
                        .Select(x => new IncorporationQuebecEntityModel(x, Context)).ToList();
                }

                return m_AdministrateurCollection;
            }
        }

        /// <summary>
        /// Built and cached the same way as Administrateurs, using GetDirigeantEntity. It is
        /// checked only by IsValid.
        /// </summary>
        public List<IncorporationQuebecEntityModel> Dirigeants
        {
            get
            {
                if (m_DirigeantCollection == null && QuebecIncorporationInfo != null)
                {
                    m_DirigeantCollection = BTCRAC
                        .GetDirigeantEntity(QuebecIncorporationInfo.NewEntity)
                        .Select(x => new IncorporationQuebecEntityModel(x, Context)).ToList();
                }

                return m_DirigeantCollection;
            }
        }

        /// <summary>
        /// Built and cached like Administrateurs, using GetActionnaireEntity. ValidateActionnaires
        /// counts these wrappers through their ShareholderREQExcluded and ShareMajority flags.
        /// </summary>
        public List<IncorporationQuebecEntityModel> Actionnaires
        {
            get
            {
                if (m_ActionnaireCollection == null && QuebecIncorporationInfo != null)
                {
                    m_ActionnaireCollection = BTCRAC
                        .GetActionnaireEntity(QuebecIncorporationInfo.NewEntity)
                        .Select(x => new IncorporationQuebecEntityModel(x, Context)).ToList();
                }

                return m_ActionnaireCollection;
            }
        }

        /// <summary>
        /// Built and cached like Administrateurs, using GetIncorporatorEntity. The incorporator
        /// count checks and the signatory-name match both use this list.
        /// </summary>
        public List<IncorporationQuebecEntityModel> Incorporators
        {
            get
            {
                if (m_IncorporatorCollection == null && QuebecIncorporationInfo != null)
                {
                    m_IncorporatorCollection = BTCRAC
                        .GetIncorporatorEntity(QuebecIncorporationInfo.NewEntity)
                        .Select(x => new IncorporationQuebecEntityModel(x, Context)).ToList();
                }

                return m_IncorporatorCollection;
            }
        }

        public List<IncorporationQuebecActivityModel> Activities
        {
            get
            {
                if (m_Activities == null && QuebecIncorporationInfo != null)
                {
                    // The index passed to the activity model selects which code it wraps. Example:
                    // CAE1 empty and CAE2 set gives one model with index 1, so Count is 1.
                    m_Activities = new List<IncorporationQuebecActivityModel>();
                    // At most two activities are exposed, at index 0 for CAE1 and index 1 for
                    // CAE2, and only when each code is non-empty.
                    if (!string.IsNullOrEmpty(QuebecIncorporationInfo.Activity.CAE1))
                    {
                        m_Activities.Add(new IncorporationQuebecActivityModel(QuebecIncorporationInfo.Activity, 0));
                    }
                    if (!string.IsNullOrEmpty(QuebecIncorporationInfo.Activity.CAE2))
                    {
                        m_Activities.Add(new IncorporationQuebecActivityModel(QuebecIncorporationInfo.Activity, 1));
                    }
                }

                return m_Activities;
            }
        }

        // Avec déclaration
        public bool IsWithInitial
        {
            // Turns on the declaration checks: shareholders, establishments, designated mailing
            // names, the activity requirement, the other names in
            // CorporateNameNeedAnotherValidation, and the establishment, signatory and other-name
            // checks in IsValid.
            get { return QuebecIncorporationInfo.IsWithInitial; }
            set
            {
                if (QuebecIncorporationInfo.IsWithInitial != value)
                {
                    QuebecIncorporationInfo.IsWithInitial = value;
                    NotifyPropertyChanged("IsWithInitial");
                }
            }
        }

        /// <summary>
        /// Optional. When set, ValidateCeaseToExistDate requires it to be in the future and later
        /// than ConstitutionDate.
        /// </summary>
        public DateTime? CeaseToExistDate
        {
            get { return QuebecIncorporationInfo.CeaseToExistDate; }
            set
            {
                if (QuebecIncorporationInfo.CeaseToExistDate != value)
                {
                    QuebecIncorporationInfo.CeaseToExistDate = value;
                    NotifyPropertyChanged("CeaseToExistDate");
                }
            }
        }

        public string NumberOfEmployee
        {
            get
            {
                // BTCRAC converts the stored group letter on every read; nothing is cached. The
                // result is empty when there is no Quebec incorporation.
                return (QuebecIncorporationInfo != null) ?
                    BTCRAC.getNumberOfEmployeeFromSYRANORLetter(QuebecIncorporationInfo.NumberOfEmployeeGroupLetter) :
                    string.Empty;
            }
        }

        public string MailingAddress
        {
            get
            {
                // Reads MailingAddress.Address, so the MailingAddress object must exist; only its
                // Address may be null, which gives an empty string.
                if (QuebecIncorporationInfo.MailingAddress.Address != null)
                    return QuebecIncorporationInfo.MailingAddress.Address.ToString();
                return string.Empty;
            }
            set
            {
                if (MailingAddress != value)
                {
                    // As with the head office address, text that matches no available address
                    // clears the mailing address to null.
                    QuebecIncorporationInfo.MailingAddress.Address =
                        QuebecIncorporationInfo.AvailableAddresses.FirstOrDefault(x => x.ToString() == value);
                    NotifyPropertyChanged("MailingAddress");
                }
            }
        }

        #region POST-203

        /// <summary>
        /// Read-only here. ValidateMailingAddressEntrepriseName requires it in every filing, unlike
        /// the designated names, which are required only with a declaration.
        /// </summary>
        public string MailingAddressEntrepriseName
        {
            get { return QuebecIncorporationInfo.MailingAddress.EntrepriseName; }
        }

        public string MailingAddressDesignatedFirstName
        {
            get { return QuebecIncorporationInfo.MailingAddress.FirstName; }
            set
            {
                if (QuebecIncorporationInfo.MailingAddress.FirstName != value)
                {
                    QuebecIncorporationInfo.MailingAddress.FirstName = value;
                    NotifyPropertyChanged("MailingAddressDesignatedFirstName");
                }
            }
        }

        public string MailingAddressDesignatedLastName
        {
            get { return QuebecIncorporationInfo.MailingAddress.LastName; }
            set
            {
                if (QuebecIncorporationInfo.MailingAddress.LastName != value)
                {
                    QuebecIncorporationInfo.MailingAddress.LastName = value;
                    NotifyPropertyChanged("MailingAddressDesignatedLastName");
                }
            }
        }



        #endregion

        /// <summary>
        /// Wraps each Establishment entry once. ValidateEstablishments counts IsPrincipal on these
        /// wrappers, and IsValid checks each wrapper when there is a declaration.
        /// </summary>
        public List<IncorporationQuebecEstablishmentModel> Establishments
        {
            get
            {
                if (m_Establishments == null && QuebecIncorporationInfo != null)
                {
                    m_Establishments = QuebecIncorporationInfo.Establishment.Select(x =>
                        new IncorporationQuebecEstablishmentModel(x)).ToList();
                }

                return m_Establishments;
            }
        }

        /// <summary>
        /// Checks for a null OtherNames list before calling Any, so a list cleared through the
        /// OtherNames setter simply hides the validation.
        /// </summary>
        public bool ShowOtherNamesValidation
        {
            get
            {
                return QuebecIncorporationInfo.OtherNames != null &&
                       QuebecIncorporationInfo.OtherNames.Any(x => (x as JCCRACNameToPrecise).NeedsPrecision);
            }
        }

        public string ValidationOtherNameErrorMsg
        {
            get { return m_ValidationOtherNameErrorMsg; }
            set
            {
                m_ValidationOtherNameErrorMsg = value;
                NotifyPropertyChanged("ValidationOtherNameErrorMsg");
            }
        }

        public List<IncorporationQuebecOtherNameModel> OtherNames
        {
            get
            {
                if (m_OtherNames == null && QuebecIncorporationInfo != null)
                {
                    // Rebuilt here after ValidateOtherNamesPrecision sets the field to null, so
                    // the wrappers reflect the current entries in
                    // QuebecIncorporationInfo.OtherNames.
                    m_OtherNames = QuebecIncorporationInfo.OtherNames.Select(x => new IncorporationQuebecOtherNameModel(x)).ToList();
                }

                return m_OtherNames;
            }
            set
            {
                // This compares references. Assigning the same list instance does nothing, while a
                // new list with the same items still replaces the underlying collection.
                if (m_OtherNames != value)
                {
                    m_OtherNames = value;
                    // The underlying OtherNames collection is replaced with a new collection built
                    // from the wrappers. Setting null clears it.
                    QuebecIncorporationInfo.OtherNames = m_OtherNames != null
                        ? new System.Collections.ObjectModel.ObservableCollection<JCCRACOtherName>(m_OtherNames.Select(x => x.OtherName))
                        : null;

                    NotifyPropertyChanged("OtherNames");
                }
            }
        }

        /// <summary>
        /// Built and cached like Administrateurs, using GetSignataireEntity. IsValid checks these
        /// wrappers only with a declaration, and FillErrorMsg summarizes them.
        /// </summary>
        public List<IncorporationQuebecEntityModel> Signataires
        {
            get
            {
                if (m_SignataireCollection == null && QuebecIncorporationInfo != null)
                {
                    m_SignataireCollection = BTCRAC
                        .GetSignataireEntity(QuebecIncorporationInfo.NewEntity)
                        .Select(x => new IncorporationQuebecEntityModel(x, Context)).ToList();
                }

                return m_SignataireCollection;
            }
        }

        public bool NoAnnexes
        {
            get { return QuebecIncorporationInfo.NoAnnexeChecked; }
            set
            {
                if (QuebecIncorporationInfo.NoAnnexeChecked != value)
                {
                    QuebecIncorporationInfo.NoAnnexeChecked = value;
                    NotifyPropertyChanged("NoAnnexes");
                }
            }
        }

        public bool SendToGouvIsReadOnly
        {
            get
            {
                // True means editable is disallowed only after sending: the flag is false once the
                // state is Sent or Realized, and true in every earlier state.
                if ((IncoStatus == JCIncorporationState.Sent) ||
                    (IncoStatus == JCIncorporationState.Realized))
                    return false;
                return true;
            }
        }

        public bool SendToSYRANOR
        {
            get { return QuebecIncorporationInfo.UserSelectSendToSYRANOR; }
            set
            {
                if (QuebecIncorporationInfo.UserSelectSendToSYRANOR != value)
                {
                    QuebecIncorporationInfo.UserSelectSendToSYRANOR = value;
                    NotifyPropertyChanged("SendToSYRANOR");
                }
            }
        }

        /// <summary>
        /// Example: NameSearchId 0 returns true without loading a search. A positive id with a
        /// pending search returns false until UpdateNameSearchStatus marks it Realized.
        /// </summary>
        public bool CanSendToGouv
        {
            get
            {
                // Sending is allowed when no name search is linked (NameSearchId 0), or when the
                // linked search has been realized.
                return QuebecIncorporationInfo != null && 
                    (QuebecIncorporationInfo.CorporateName.NameSearchId == 0 ||
                     (NameSearch != null && NameSearch.RequestStatus == JCRequestStatus.Realized));
            }
        }

        public bool SYRANORIsPayingGovFee
        {
            get { return QuebecIncorporationInfo.SYRANORIsPayingGovFee; }
            set
            {
                if (QuebecIncorporationInfo.SYRANORIsPayingGovFee != value)
                {
                    QuebecIncorporationInfo.SYRANORIsPayingGovFee = value;
                    NotifyPropertyChanged("SYRANORIsPayingGovFee");
                }
            }
        }

        public string GovRefNumber
        {
            get { return QuebecIncorporationInfo.GovRefNumber; }
        }

        public string NEQReceived
        {
            get { return QuebecIncorporationInfo.CorporateName.NEQReceived; }
        }

        public string NameReceived
        {
            get { return QuebecIncorporationInfo.CorporateName.NameReceived; }
        }

        public List<string> FinalDocuments
        {
            get { return QuebecIncorporationInfo.FinalDocument; }
        }

        public bool PaymentRequired
        {
            get
            {
                return QuebecIncorporationInfo.PaymentRequired;
            }
        }

        public bool ShowPaymentWarning
        {
            get
            {
                // The null check comes first, so the other conditions are read only when an
                // incorporation exists. The warning needs all three: not sent through SYRANOR,
                // state Validated, and payment required.
                return
                    QuebecIncorporationInfo != null &&
                    !QuebecIncorporationInfo.UserSelectSendToSYRANOR &&
                    IncoStatus == JCIncorporationState.Validated &&
                    QuebecIncorporationInfo.PaymentRequired;
            }
        }

        public string PaymentURL
        {
            get { return c_PaymentURL; }
        }

        #endregion
        #region Private properties

        /// <summary>
        /// Most getters dereference this without a null check, so they assume a Quebec
        /// incorporation is attached. The lazy collections, NumberOfEmployee, CanSendToGouv and a
        /// few others return null, empty or false instead.
        /// </summary>
        internal JCCRACQuebecIncorporation QuebecIncorporationInfo
        {
            get
            {
                return this.IncorporationData.Incorporation as JCCRACQuebecIncorporation;
            }
        }

        #endregion
        #region Methods

        protected override void DetachData()
        {
            base.DetachData();

            // Clears every cached wrapper so that the next access rebuilds from the newly attached
            // data. AttachData then raises a change for all properties, passing null to mean every
            // property.
            m_AvailableAddresses = null;
            m_AdministrateurCollection = null;
            m_DirigeantCollection = null;
            m_ActionnaireCollection = null;
            m_SignataireCollection = null;
            m_IncorporatorCollection = null;
            m_NameSearch = null;
            m_Establishments = null;
            m_OtherNames = null;
            m_Activities = null;
        }

        protected override void AttachData()
        {
            // Listeners are notified only after the base attach has run, so any read they make
            // sees the newly attached data and rebuilds the caches cleared by DetachData.
            base.AttachData();

            NotifyPropertyChanged(null);
        }

        protected override JCCRACResponseMessage GetStatusOfIncorporation()
        {
            // The status reply is returned unchanged to the caller. Only a JCCRACIncoStatus
            // reporting Realized also updates the stored document names.
            JCCRACResponseMessage result = BTCRACIncoProv.GetStatusOfIncorporation(QuebecIncorporationInfo, Service);
            if (result.Data is JCCRACIncoStatus && (result.Data as JCCRACIncoStatus).IncoStatus == JCRequestStatus.Realized)
            {
                // GRC F4695 Les rendre disponible de suite à la fin de l'incorporation pour que l'AR puisse les consulter.
                List<JCCRACFinalDocument> finalDocument = this.GetFinalsDocuments();
                // A null or empty list leaves any previously stored names in place. Otherwise only
                // the names are kept, and FinalDocuments returns them.
                if (finalDocument != null && finalDocument.Count > 0)
                    QuebecIncorporationInfo.FinalDocument = finalDocument.Select(x => x.Name).ToList();
            }
            return result;
        }

        protected override JCCRACResponseMessage CreateIncorporationToService()
        {
            // Unlike the send and status calls, creation also passes Context to BTCRACIncoProv.
            return BTCRACIncoProv.CreateIncorporationQuebecToService(QuebecIncorporationInfo, Service, Context);
        }

        protected override JCCRACResponseMessage SendIncorporationToService()
        {
            // Sends the current QuebecIncorporationInfo as it stands. The model does no validation
            // of its own before this call.
            return BTCRACIncoProv.SendIncorporation(QuebecIncorporationInfo, Service);
        }

        protected override void InitializeValidationManager()
        {
            // The base registrations come first, and then the Quebec checks are added. Each key is
            // the name the validator reports under; CorporateNamePrecisions, for example, is
            // raised by ValidateNamePrecision.
            base.InitializeValidationManager();

            ValidationManager.Register("CeaseToExistDate", ValidateCeaseToExistDate);
            ValidationManager.Register("ConstitutionDate", ValidateConstitutionDate);
            ValidationManager.Register("MatterRefNumber", ValidateMatterRefNumber);
            ValidationManager.Register("CorporateNameSignatoryName", ValidateCorporateNameSignatoryName);
            ValidationManager.Register("Incorporators", ValidateIncorporators);
            ValidationManager.Register("Administrateurs", ValidateAdministrateurs);
            ValidationManager.Register("Actionnaires", ValidateActionnaires);
            ValidationManager.Register("Activities", ValidateActivities);
            ValidationManager.Register("Establishments", ValidateEstablishments);
            ValidationManager.Register("MailingAddress", ValidateMailingAddress);

            #region POST-203

            ValidationManager.Register("MailingAddressEntrepriseName", ValidateMailingAddressEntrepriseName);
            ValidationManager.Register("MailingAddressDesignatedFirstName", ValidateMailingAddressDesignatedFirstName);
            ValidationManager.Register("MailingAddressDesignatedLastName", ValidateMailingAddressDesignatedLastName);

            #endregion

            ValidationManager.Register("HeadOfficeAddress", ValidateHeadOfficeAddress);
            ValidationManager.Register("CorporateName", ValidateCorporateName);
            ValidationManager.Register("CorporateNameOrigin", ValidateCorporateNameOrigin);
            ValidationManager.Register("CorporateNameSignatoryFirstName", ValidateCorporateNameSignatoryFirstName);
            ValidationManager.Register("CorporateNameSignatoryLastName", ValidateCorporateNameSignatoryLastName);
            ValidationManager.Register("CorporateNamePrecisions", ValidateCorporateNamePrecisions);
            ValidationManager.Register("DirectorCountMin", ValidateDirectorCountMin);
            ValidationManager.Register("DirectorCountMax", ValidateDirectorCountMax);
            ValidationManager.Register("DirectorCountFixed", ValidateDirectorCountFixed);
        }

        private void ValidateDirectorCountFixed(ValidationResult result)
        {
            // A fixed count of zero is treated the same as a missing one; GetValueOrDefault(0)
            // covers both null and 0.
            if (DirectorCountIsFixed && DirectorCountFixed.GetValueOrDefault(0) == 0)
            {
                result.ErrorMessage = SYRANORStrings.TxtFixedDirector + " " + SYRANORStrings.IsMandatory;
            }
        }

        private void ValidateDirectorCountMin(ValidationResult result)
        {
            // Example: Min 5 and Max 3 gives MinDirectorGreaterThanMax. Min 2 with Max null passes
            // here, and the missing Max is reported by ValidateDirectorCountMax instead.
            if (!this.DirectorCountIsFixed)
            {
                if (DirectorCountMin == null)
                {
                    result.ErrorMessage = SYRANORStrings.TxtMinDirector + " " + SYRANORStrings.IsMandatory;
                }
                else if (DirectorCountMax != null && DirectorCountMin > DirectorCountMax)
                {
                    result.ErrorMessage = SYRANORStrings.MinDirectorGreaterThanMax;
                }
            }
        }

        private void ValidateDirectorCountMax(ValidationResult result)
        {
            // Only the missing value is reported here. The relation between minimum and maximum is
            // checked in ValidateDirectorCountMin.
            if (!DirectorCountIsFixed && DirectorCountMax == null)
            {
                result.ErrorMessage = SYRANORStrings.TxtMaxDirector + " " + SYRANORStrings.IsMandatory;
            }
        }

        private void ValidateCorporateNamePrecisions(ValidationResult result)
        {
            (QuebecIncorporationInfo.CorporateName as JCCRACNameToPrecise).ValidateNamePrecision(result);
        }

        private void ValidateCorporateNameSignatoryLastName(ValidationResult result)
        {
            // Required only for non-numeric names. The message appends PhysicalActorOnly to the
            // mandatory text.
            if (!CorporateNameIsNumeric && string.IsNullOrEmpty(CorporateNameSignatoryLastName))
            {
                result.ErrorMessage = SYRANORStrings.MeansSignatoryLastName + " " + SYRANORStrings.IsMandatory + " " + SYRANORStrings.PhysicalActorOnly;
            }
        }

        private void ValidateCorporateNameSignatoryFirstName(ValidationResult result)
        {
            if (!CorporateNameIsNumeric && string.IsNullOrEmpty(CorporateNameSignatoryFirstName))
            {
                result.ErrorMessage = SYRANORStrings.MeansSignatoryFirstName + " " + SYRANORStrings.IsMandatory + " " + SYRANORStrings.PhysicalActorOnly;
            }
        }

        private void ValidateCorporateNameOrigin(ValidationResult result)
        {
            if (!CorporateNameIsNumeric && string.IsNullOrEmpty(CorporateNameOrigin))
            {
                result.ErrorMessage = SYRANORStrings.NameOrigin + " " + SYRANORStrings.IsMandatory;
            }
        }

        private void ValidateCorporateName(ValidationResult result)
        {
            if (!CorporateNameIsNumeric && string.IsNullOrEmpty(CorporateName))
            {
                result.ErrorMessage = SYRANORStrings.NameTxt + " " + SYRANORStrings.IsMandatory;
            }
        }

        private void ValidateHeadOfficeAddress(ValidationResult result)
        {
            // Unlike the mailing address, the head office address is required. When present it
            // must also pass IsValid, and then its own Error text is reported.
            REQAddress address = QuebecIncorporationInfo.HeadOfficeAddress;
            if (address == null)
                result.ErrorMessage = SYRANORStrings.HeadOfficeAddress + " " + SYRANORStrings.IsMandatory;
            else if (!address.IsValid())
                result.ErrorMessage = address.Error;
        }

        #region POST-203

        private void ValidateMailingAddressDesignatedLastName(ValidationResult result)
        {
            // Checked only with a declaration. An empty value is reported before any length check.
            if (IsWithInitial)
            {
                if (string.IsNullOrEmpty(MailingAddressDesignatedLastName))
                {
                    result.ErrorMessage = SYRANORStrings.LastName + " " + SYRANORStrings.IsMandatory;
                }
                else if (MailingAddressDesignatedLastName.Length > 80)
                {
                    result.ErrorMessage = SYRANORStrings.LastName + " " + string.Format(SYRANORStrings.CannotBeMoreThan, 40);
                }
            }
        }

        private void ValidateMailingAddressDesignatedFirstName(ValidationResult result)
        {
            if (IsWithInitial)
            {
                if (string.IsNullOrEmpty(MailingAddressDesignatedFirstName))
                {
                    result.ErrorMessage = SYRANORStrings.FirstName + " " + SYRANORStrings.IsMandatory;
                }
                else if (MailingAddressDesignatedFirstName.Length > 80)
                {
                    result.ErrorMessage = SYRANORStrings.FirstName + " " + string.Format(SYRANORStrings.CannotBeMoreThan, 40);
                }
            }
        }

        private void ValidateMailingAddressEntrepriseName(ValidationResult result)
        {
            // Required in every filing, whether or not there is a declaration.
            if (string.IsNullOrEmpty(MailingAddressEntrepriseName))
            {
                result.ErrorMessage = SYRANORStrings.EntrepriseName + " " + SYRANORStrings.IsMandatory;
            }
            else if (MailingAddressEntrepriseName.Length > 80)
            {
                result.ErrorMessage = SYRANORStrings.EntrepriseName + " " + string.Format(SYRANORStrings.CannotBeMoreThan, 80);
            }
        }

        #endregion

        private void ValidateMailingAddress(ValidationResult result)
        {
            REQAddress address = QuebecIncorporationInfo.MailingAddress.Address;
            // A missing mailing address is allowed; only an address that is present but invalid is
            // reported.
            if (address != null && !address.IsValid())
            {
                result.ErrorMessage = address.Error;
            }
        }

        private void ValidateEstablishments(ValidationResult result)
        {
            // With a declaration, at most one establishment may be marked principal. Having zero
            // principal establishments is not rejected.
            if (IsWithInitial &&
                Establishments.Count(x => x.IsPrincipal) > 1)
            {
                result.ErrorMessage = SYRANORStrings.MoreThanOnePrincipalEstablishement;
            }
        }

        private void ValidateActivities(ValidationResult result)
        {
            // An activity is required when a declaration is filed or staff-assisted name
            // validation is requested. With neither, having no activity passes.
            if (Activities.Count == 0)
            {
                if (IsWithInitial)
                {
                    result.ErrorMessage = SYRANORStrings.ActivityCode1;
                }
                // Checked after the IsWithInitial branch, so when both conditions hold this
                // message overwrites the activity-code message and only one error is shown.
                if (CorporateNameAskExternalValidation)
                {
                    result.ErrorMessage = SYRANORStrings.ActivityRequiredForNameValidation;
                }
            }
        }

        private void ValidateActionnaires(ValidationResult result)
        {
            // With a declaration there must be at least one shareholder that is not excluded. The
            // upper limit of three counts every shareholder, excluded ones included, so four
            // shareholders with two excluded still fail.
            if (IsWithInitial)
            {
                if (Actionnaires == null || Actionnaires.Where(x => !x.ShareholderREQExcluded).Count() == 0)
                {
                    result.ErrorMessage = SYRANORStrings.IncorporationWithInitialShareholderError;
                }
                else if (Actionnaires.Count > 3)
                {
                    result.ErrorMessage = SYRANORStrings.IncorporationWithInitialShareholderError;
                }
            }
            // Valider qu'il n'y a pas plus d'un actionnaire majoritaire
            if (Actionnaires != null && Actionnaires.Where(x => !x.ShareholderREQExcluded && x.ShareMajority).Count() > 1)
            {
                // This check runs for every filing and overwrites any count error above. Example:
                // two non-excluded shareholders that both have ShareMajority produce this message.
                result.ErrorMessage = SYRANORStrings.IncorporationOneShareholderShareMajorityError;
            }
        }

        private void ValidateAdministrateurs(ValidationResult result)
        {
            // Only directors not marked DirectorREQExcluded count toward the configured director
            // number. For example, three administrators with one excluded give 2.
            int adminNumber = 0;
            if (Administrateurs != null)
                adminNumber = Administrateurs.Where(x => !x.DirectorREQExcluded).Count();

            if (adminNumber == 0)
            {
                result.ErrorMessage = SYRANORStrings.OneDirectorMin;
            }
            else if (DirectorCountIsFixed &&
                     DirectorCountFixed != adminNumber)
            {
                result.ErrorMessage = SYRANORStrings.NumberOfEntitiesDoesntMatch;
            }
            else if (!DirectorCountIsFixed &&
                     DirectorCountMin > adminNumber)
            {
                result.ErrorMessage = SYRANORStrings.NumberOfEntitiesDoesntMatch;
            }
            else if (!DirectorCountIsFixed &&
                     DirectorCountMax < adminNumber)
            {
                result.ErrorMessage = SYRANORStrings.NumberOfEntitiesDoesntMatch;
            }

            // Runs even when an earlier branch already set ErrorMessage, so when both apply this
            // message replaces the count error. It is also not null-guarded: the count above
            // treats a null Administrateurs as zero, but this line would throw on null.
            var director = Administrateurs.Where(x => x.Entity.Director != null && !x.Entity.Director.REQExclude &&
                                                       x.Entity.Officer != null && !x.Entity.Officer.REQExclude);
            if (director.Any())
            {
                List<String> validationMsgList = new List<string>();
                // One formatted line per entity that is both an active director and an active
                // officer. Two such entities give two lines joined by a newline.
                foreach (var adm in director)
                {
                    validationMsgList.Add(string.Format(SYRANORStrings.ValidateBothDirectorAdministrator, adm.Entity.DisplayName));
                }

                result.ErrorMessage = string.Join(Environment.NewLine, validationMsgList.ToArray());
            }
        }

        private void ValidateIncorporators(ValidationResult result)
        {
            // Only incorporators that are not excluded are counted: at least one and at most four.
            // Example: five incorporators with one excluded count as four and pass.
            if (Incorporators == null ||
                Incorporators.Where(x => !x.IncorporatorREQExcluded).Count() == 0)
            {
                result.ErrorMessage = SYRANORStrings.OneIncorporatorMin;
            }
            else if (Incorporators.Where(x => !x.IncorporatorREQExcluded).Count() > 4)
            {
                result.ErrorMessage = SYRANORStrings.TooMuchIncorporator;
            }
        }

        private void ValidateCorporateNameSignatoryName(ValidationResult result)
        {
            if (!CorporateNameIsNumeric)
            {
                // The match is exact string equality on "First Last" joined by a single space, so
                // a difference in spacing or case between the incorporator's Name and the
                // signatory fields fails validation.
                if (Incorporators == null || Incorporators.Count == 0 ||
                    !Incorporators.Any(x => x.Name == CorporateNameSignatoryFirstName + " " + CorporateNameSignatoryLastName))
                {
                    result.ErrorMessage = SYRANORStrings.CorporateNameSignatoryNotIncorporator;
                }
            }
        }

        private void ValidateMatterRefNumber(ValidationResult result)
        {
            // MatterRefNumber is read from the base model. An empty string counts as missing, the
            // same as null.
            if (string.IsNullOrEmpty(MatterRefNumber))
            {
                result.ErrorMessage = SYRANORStrings.RefNumber + " " + SYRANORStrings.IsMandatory;
            }
        }

        private void ValidateConstitutionDate(ValidationResult result)
        {
            if (!IsDateOfFiling)
            {
                // A date equal to now or earlier is rejected, so the date must be strictly in the
                // future. With IsDateOfFiling set, no date is needed at all.
                if (ConstitutionDate == null)
                {
                    result.ErrorMessage = SYRANORStrings.IncorporationDate + " " + SYRANORStrings.IsMandatory;
                }
                else if (ConstitutionDate <= DateTime.Now)
                {
                    result.ErrorMessage = SYRANORStrings.IncorporationDateGreatherThanNow;
                }
            }
        }

        private void ValidateCeaseToExistDate(ValidationResult result)
        {
            if (CeaseToExistDate != null)
            {
                // The cease date is checked against the current moment first, and only then
                // against the constitution date.
                if (CeaseToExistDate <= DateTime.Now)
                {
                    result.ErrorMessage = SYRANORStrings.CeaseToExistDateGreatherThanNow;
                }
                else if (CeaseToExistDate <= ConstitutionDate)
                {
                    result.ErrorMessage = SYRANORStrings.IncorporationDateGreatherThanCeaseToExistDate;
                }
            }
        }

        public override bool IsValid()
        {
            // Starts from the base result and adds each wrapper collection's own IsValid. Every
            // check runs even after one has failed, and reading these properties builds any cache
            // that is still empty.
            bool valid = base.IsValid();

            if (Administrateurs != null && Administrateurs.Count > 0 &&
                !Administrateurs.All(x => x.IsValid()))
            {
                valid = false;
            }

            if (Dirigeants != null && Dirigeants.Count > 0 &&
                !Dirigeants.All(x => x.IsValid()))
            {
                valid = false;
            }

            if (Actionnaires != null && Actionnaires.Count > 0 &&
                !Actionnaires.All(x => x.IsValid()))
            {
                valid = false;
            }

            if (Incorporators != null && Incorporators.Count > 0 &&
                !Incorporators.All(x => x.IsValid()))
            {
                valid = false;
            }

            if (Activities != null && Activities.Count > 0 &&
                !Activities.All(x => x.IsValid()))
            {
                valid = false;
            }

            // Establishments, signatories and other names are checked only for filings with a
            // declaration. Empty collections always pass.
            if (IsWithInitial)
            {
                if (Establishments != null && Establishments.Count > 0 &&
                    !Establishments.All(x => x.IsValid()))
                {
                    valid = false;
                }

                if (Signataires != null && Signataires.Count > 0 &&
                    !Signataires.All(x => x.IsValid()))
                {
                    valid = false;
                }

                if (OtherNames != null && OtherNames.Count > 0 &&
                    !OtherNames.All(x => x.IsValid()))
                {
                    valid = false;
                }
            }

            return valid;
        }

        protected override void FillErrorMsg(List<string> errors, int errorLevel = 0)
        {
            // The indent widths set the nesting shown in the error list: collections at one level,
            // entity errors at two.
            const string c_oneLevelMsg = "      • ";
            const string c_twoLevelMsg = "             • ";

            base.FillErrorMsg(errors, errorLevel);

            // New wrappers are built from NewEntity on each call, so errors are listed once per
            // entity, independent of the cached role lists.
            List<IncorporationQuebecEntityModel> collection = this.QuebecIncorporationInfo.NewEntity
                .Select(x => new IncorporationQuebecEntityModel(x, Context))
                .ToList();

            foreach (var actor in collection)
            {
                if (!actor.IsValid())
                {
                    // Example: actor "A" with errors e1 and e2 produces "A", then e1 and e2, each
                    // on its own line after the two-level bullet.
                    errors.Add(actor.Name + Environment.NewLine + c_twoLevelMsg +
                               string.Join(Environment.NewLine + c_twoLevelMsg, actor.ValidationManager.GetErrorMessages()));
                }
            }

            // Each collection is summarized by GetCollectionErrorMsg with the one-level bullet.
            // Plural titles are made by appending "s" to the singular resource strings.
            errors.Add(GetCollectionErrorMsg(ModelStrings.Establishements, Establishments, c_oneLevelMsg, errorLevel));
            errors.Add(
                GetCollectionErrorMsg(CoreStrings.IncorporatorClassTypeName + "s", Incorporators, c_oneLevelMsg, errorLevel));
            errors.Add(
                GetCollectionErrorMsg(SYRANORStrings.OtherName + "s", OtherNames, c_oneLevelMsg, errorLevel));
            errors.Add(GetCollectionErrorMsg(SYRANORStrings.Signatory + "s", Signataires, c_oneLevelMsg, errorLevel));
        }

        private string ConvertGeneralException(JCCRACErrorMessage msg)
        {
            // Only the exact service texts "Unauthorized" and "Not Found" are translated; any
            // other message is passed through unchanged.
            if (msg.Message == "Unauthorized")
            {
                // These replacements are used by both precision-validation methods, so their
                // messages read the same way.
                return ModelStrings.ErrorServiceUnauthorized;
            }
            else if (msg.Message == "Not Found")
            {
                return ModelStrings.ErrorServiceNotFound;
            }
            return msg.Message;
        }

        private NameSearchData NameSearch
        {
            get
            {
                // The search is loaded only when a name search id is present. It is looked up by
                // the incorporation's SYRANOR reference number, not by that id. A null lookup result
                // is not cached, so the next access queries again.
                if (m_NameSearch == null &&
                    QuebecIncorporationInfo != null &&
                    QuebecIncorporationInfo.CorporateName != null &&
                    QuebecIncorporationInfo.CorporateName.NameSearchId > 0)
                {
                    // Requests other than NameSearchData are discarded by the "as" cast and leave
                    // the cache empty.
                    NameSearchData nameSearch = BTRequest.GetCorpoRequestByIncorpoRefNumber(QuebecIncorporationInfo.SYRANORRefNumber, Context) as NameSearchData;
                    if (nameSearch != null)
                        m_NameSearch = nameSearch;
                }

                return m_NameSearch;
            }
        }
        #endregion
    }
}
