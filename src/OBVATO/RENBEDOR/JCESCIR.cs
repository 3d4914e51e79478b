/*
 * Holds two sections of a corporation return form as bindable objects: the corporation's identity
 * and its mailing address. Both derive from JCESCObject, register per-property validators in
 * InitializeValidationManager, and raise NotifyPropertyChanged from their setters, which for most
 * properties happens only when the value actually changes. In the corporation section, the
 * one-letter Language and FormNoticeType codes are derived from the IsEnglish and IsInitialReturn
 * flags. In the mailing section, whether an address is required, and whether it is checked,
 * depends on MailingChoice.
 */
using OBVATO.Core.DataObjects;
using System;
using System.Collections.Generic;
using System.Linq;

namespace OBVATO.RENBEDOR
{
    /// <summary>
    /// Identity section of the return: name, Ontario corporation number, incorporation date,
    /// non-profit flag, status, filing language and notice type, each with its own registered
    /// validator.
    /// </summary>
    public class JCESCIRCorporationName : JCESCObject
    {
        /// <summary>
        /// One-letter notice type codes stored in FormNoticeType by the IsInitialReturn setter.
        /// </summary>
        private const string c_InitialReturn = "I";
        private const string c_NoticeofChange = "C";

        /// <summary>
        /// Public language codes written into Language by the IsEnglish setter; true gives "E" and
        /// false gives "F".
        /// </summary>
        public const string c_EnglishLangTag = "E";
        public const string c_FrenchLangTag = "F";

        /// <summary>
        /// Has no setter of its own, so it stays null, and fails ValidateLanguage, until IsEnglish
        /// is assigned at least once, even if assigned false.
        /// </summary>
        private string m_Language;
        //Français =F, English=E
        private bool m_IsEnglish;
        //I for an initial return, C for a notice of change
        private string m_FormNoticeType;
        //boolean representing the previous one
        private bool m_IsInitialReturn;

        private string m_CorporationName;
        /// <summary>
        /// Built lazily by CorporationStatusAvailable and then kept for the object's lifetime.
        /// </summary>
        private List<JCESCIRCorporationStatus> m_CorporationStatusAvailable;
        private string m_OntarioCorporationNumber;
        private DateTime m_DateOfIncorporation;
        private bool m_IsNonProfitCie;

        private JCESCIRCorporationStatus m_SelectedCorpoStatus;

        /// <summary>
        /// Passed to every status object created in CorporationStatusAvailable, so it must be set
        /// before that list is first read; the constructor guarantees this.
        /// </summary>
        private Context m_Context;

        public JCESCIRCorporationName(Context context)
        {
            m_Context = context;
        }
        /// <summary>
        /// Calls the base registration first, then maps property names to validators; the string
        /// keys are the names the validation manager reports on.
        /// </summary>
        protected override void InitializeValidationManager()
        {
            base.InitializeValidationManager();
            ValidationManager.Register("DateOfIncorporation", ValidateIncoDate);
            ValidationManager.Register("Language", ValidateLanguage);
            ValidationManager.Register("FormNoticeType", ValidateFormNoticeType);
            ValidationManager.Register("SelectedCorpoStatus", ValidateCorpoStatus);
            // Requires a name of 1 to 168 characters; the same bounds are formatted into the error
            // text, so a change must update both places.
            ValidationManager.Register("CorporationName", x => ValidationManager.ValidateStringLength(CorporationName, string.Format(RENBEDORStrings.StringLengthError, RENBEDORStrings.CorporateName, 1, 168), x, 168, 1));
            // Registered under "OntarioCorporationNumber" but reads the CorporationNumber
            // property, requiring 1 to 9 characters.
            ValidationManager.Register("OntarioCorporationNumber", x => ValidationManager.ValidateStringLength(CorporationNumber, string.Format(RENBEDORStrings.StringLengthError, RENBEDORStrings.CorporationNumber, 1, 9), x, 9, 1));
        }

        /// <summary>
        /// Compares against the local clock at validation time; an unset date (DateTime's default)
        /// is in the past and passes.
        /// </summary>
        public void ValidateIncoDate(ValidationResult result)
        {
            if (DateOfIncorporation > DateTime.Now)
                result.ErrorMessage = "Date of Incorporation must be in the past";
        }

        /// <summary>
        /// Reads through the SelectedCorpoStatus getter, which fills in the first available status
        /// whenever the field is null.
        /// </summary>
        public void ValidateCorpoStatus(ValidationResult result)
        {
            if (SelectedCorpoStatus == null)
                result.ErrorMessage = "Status of corporation is mandatory";
        }

        /// <summary>
        /// Language is only set through IsEnglish, so this flags objects whose language flag was
        /// never assigned.
        /// </summary>
        void ValidateLanguage(ValidationResult result)
        {
            if (string.IsNullOrEmpty(Language))
                result.ErrorMessage = "Language " + RENBEDORStrings.IsMandatory;
        }

        /// <summary>
        /// FormNoticeType is normally filled by the IsInitialReturn setter, but it can also be
        /// assigned directly.
        /// </summary>
        void ValidateFormNoticeType(ValidationResult result)
        {
            if (string.IsNullOrEmpty(FormNoticeType))
                result.ErrorMessage = "Form Notice Type " + RENBEDORStrings.IsMandatory;
        }

        public string Language
        {
            get { return m_Language; }
        }

        public bool IsEnglish
        {
            get { return m_IsEnglish; }
            // Unlike the other setters, this one has no equality check, so both notifications fire
            // on every assignment, even an unchanged one.
            set
            {
                m_IsEnglish = value;
                if (value)
                    m_Language = c_EnglishLangTag;
                else
                    m_Language = c_FrenchLangTag;
                // Language has no setter of its own, so its change is announced here, after the
                // field has already been updated.
                NotifyPropertyChanged("IsEnglish");
                NotifyPropertyChanged("Language");
            }
        }

        public string FormNoticeType
        {
            get { return m_FormNoticeType; }
            set
            {
                if (m_FormNoticeType != value)
                {
                    m_FormNoticeType = value;
                    NotifyPropertyChanged("FormNoticeType");
                }
            }
        }

        /// <summary>
        /// Reads the IsInitialReturn flag, not FormNoticeType; if FormNoticeType is assigned
        /// directly, the two can disagree. No change notification is raised for this property.
        /// </summary>
        public string FormNoticeTypeName
        {
            get
            {
                if (IsInitialReturn)
                    return RENBEDORStrings.InitialReturn;
                return RENBEDORStrings.NOC;
            }
        }

        public bool IsInitialReturn
        {
            get { return m_IsInitialReturn; }
            // Raises no notification for IsInitialReturn itself; the only event comes from the
            // FormNoticeType setter, and only when the code actually changes, e.g. false then true
            // moves "C" to "I".
            set
            {
                m_IsInitialReturn = value;
                if (value)
                    FormNoticeType = c_InitialReturn;
                else
                    FormNoticeType = c_NoticeofChange;
            }
        }

        public string CorporationName
        {
            get { return m_CorporationName; }
            set
            {
                if (m_CorporationName != value)
                {
                    m_CorporationName = value;
                    NotifyPropertyChanged("CorporationName");
                }
            }
        }

        /// <summary>
        /// Returns the same list instance on every call, so a caller that adds or removes items
        /// changes it for every later reader of this object.
        /// </summary>
        public List<JCESCIRCorporationStatus> CorporationStatusAvailable
        {
            get
            {
                if (m_CorporationStatusAvailable == null)
                {
                    m_CorporationStatusAvailable = new List<JCESCIRCorporationStatus>();
                    // Each status takes a code, an English label, a French label and the context;
                    // there are 25 entries, in display order.
                    m_CorporationStatusAvailable.Add(new JCESCIRCorporationStatus("0", "ACTIVE", "PERSONNE JURIDIQUE EN VIGUEUR", m_Context));
                    m_CorporationStatusAvailable.Add(new JCESCIRCorporationStatus("F", "AMALGAMATED", "A FUSIONNÉ", m_Context));
                    m_CorporationStatusAvailable.Add(new JCESCIRCorporationStatus("6", "BANKRUPTCY (PROPOSAL)", "FAILLITE (PROPOSITION)", m_Context));
                    m_CorporationStatusAvailable.Add(new JCESCIRCorporationStatus("A", "CANC BY O.S.C.", "ANNULATION PAR LA C.V.M.O.", m_Context));
                    m_CorporationStatusAvailable.Add(new JCESCIRCorporationStatus("K", "CANC FOR CAUSE", "ANNULATION POUR MOTIF SUFFISANT", m_Context));
                    m_CorporationStatusAvailable.Add(new JCESCIRCorporationStatus("B", "CANC. BY C.T.", "ANNULATION PAR LA D.I.C.", m_Context));
                    m_CorporationStatusAvailable.Add(new JCESCIRCorporationStatus("C", "CANC. BY COMPANIES BRANCH", "ANNULAT PAR LA DIRECTION COMPAGN", m_Context));
                    m_CorporationStatusAvailable.Add(new JCESCIRCorporationStatus("3", "CANCELLATION PROCES S-C.D.", "PROCÉDURE D'ANNULATION - D.C.", m_Context));
                    m_CorporationStatusAvailable.Add(new JCESCIRCorporationStatus("2", "CANCELLATION PROCES S-C.T.", "PROCÉDURE D'ANNULATION - D.I.C.", m_Context));
                    m_CorporationStatusAvailable.Add(new JCESCIRCorporationStatus("1", "CANCELLATION PROCESS-OSC", "PROCÉDURE D'ANNULATION - C.V.M.O.", m_Context));
                    m_CorporationStatusAvailable.Add(new JCESCIRCorporationStatus("P", "CEASED IN ONTARIO", "CESSATION ACTIVITÉS EN ONTARIO", m_Context));
                    m_CorporationStatusAvailable.Add(new JCESCIRCorporationStatus("N", "CONDOMINIUM TERMINATION", "SYNDICAT COPROPR DISSOUS", m_Context));
                    m_CorporationStatusAvailable.Add(new JCESCIRCorporationStatus("7", "CONTINUED IN ONTARIO", "MAINTIEN EN ONTARIO", m_Context));
                    m_CorporationStatusAvailable.Add(new JCESCIRCorporationStatus("L", "DELETED/ERROR CORRECTION", "EFFACÉ/CORRECTION D'ERREUR", m_Context));
                    m_CorporationStatusAvailable.Add(new JCESCIRCorporationStatus("M", "DISSOLVING BOARDS ETC.", "AGENCE, COMMISS DISSOUTE", m_Context));
                    m_CorporationStatusAvailable.Add(new JCESCIRCorporationStatus("H", "DISSOLVING CO-OP", "COOPÉRATIVE DISSOUTE", m_Context));
                    m_CorporationStatusAvailable.Add(new JCESCIRCorporationStatus("W", "DISSOLVING CREDIT UNIONS", "CAISSE/CREDIT UNION DISSOUTE", m_Context));
                    m_CorporationStatusAvailable.Add(new JCESCIRCorporationStatus("G", "EP DOM CORP CEASED", "CESSAT ACTIVIT EN ONT (EXTRAPR CAN)", m_Context));
                    m_CorporationStatusAvailable.Add(new JCESCIRCorporationStatus("X", "Final Removal*Not Ontario", "DISSOLUTION ABSOLUE (EXTRAPR)", m_Context));
                    m_CorporationStatusAvailable.Add(new JCESCIRCorporationStatus("4", "INFORMATION NOTICE SENT", "AVIS ENVOYÉ (RENSEIGN DEMANDÉS) ", m_Context));
                    m_CorporationStatusAvailable.Add(new JCESCIRCorporationStatus("E", "TERMINATION OF EPL", "RÉSILIATION DU PERMIS EXTRAPROV", m_Context));
                    m_CorporationStatusAvailable.Add(new JCESCIRCorporationStatus("D", "VOLUNTARY DISSOLUTION", "DISSOLUTION VOLONTAIRE", m_Context));
                    m_CorporationStatusAvailable.Add(new JCESCIRCorporationStatus("V", "VOLUNTARY WINDING UP", "LIQUIDATION VOLONTAIRE", m_Context));
                    m_CorporationStatusAvailable.Add(new JCESCIRCorporationStatus("S", "DEFAULT PROCESS-MOF", "NON-CONFORMITÉ - MFO", m_Context));
                    m_CorporationStatusAvailable.Add(new JCESCIRCorporationStatus("U", "CANC. BY MOF", "ANNULÉ PAR MFO", m_Context));
                }
                // The first entry ("0", ACTIVE) is what SelectedCorpoStatus falls back to when
                // nothing has been selected.
                return m_CorporationStatusAvailable;
            }
        }
        public string CorporationNumber
        {
            get { return m_OntarioCorporationNumber; }
            set
            {
                if (m_OntarioCorporationNumber != value)
                {
                    m_OntarioCorporationNumber = value;
                    NotifyPropertyChanged("CorporationNumber");
                }
            }
        }
        public DateTime DateOfIncorporation
        {
            get { return m_DateOfIncorporation; }
            set
            {
                if (m_DateOfIncorporation != value)
                {
                    m_DateOfIncorporation = value;
                    NotifyPropertyChanged("DateOfIncorporation");
                }
            }
        }
        public bool IsNonProfitCie
        {
            get { return m_IsNonProfitCie; }
            set
            {
                if (m_IsNonProfitCie != value)
                {
                    m_IsNonProfitCie = value;
                    NotifyPropertyChanged("IsNonProfitCie");
                }
            }
        }
        public JCESCIRCorporationStatus SelectedCorpoStatus
        {
            get
            {
                // Lazily defaults to the first available status without raising
                // SelectedCorpoStatus, so a bound view sees the default only when it reads the
                // property.
                if (m_SelectedCorpoStatus == null)
                    m_SelectedCorpoStatus = CorporationStatusAvailable.First();
                return m_SelectedCorpoStatus;
            }
            set
            {
                // Compares with != on the status type, so whether two equal-looking statuses count
                // as the same depends on that type's equality.
                if (m_SelectedCorpoStatus != value)
                {
                    m_SelectedCorpoStatus = value;
                    NotifyPropertyChanged("SelectedCorpoStatus");
                }
            }
        }
    }

    /// <summary>
    /// Mailing address section of the return; the address is required and checked only when
    /// MailingChoice is AddressAsSpecified.
    /// </summary>
    public class JCESCIRMailingAddress : JCESCObject
    {
        private JCESCIncoAddress m_Address;
        private string m_CareOf;
        private ESCIRMailingChoice m_MailingChoice;

        /// <summary>
        /// Returns false when the mailing choice calls for an address and the address given fails
        /// its own rules; a missing one is reported by ValidateAddress.
        /// </summary>
        protected override bool ValidateDependencies()
        {
            bool valid = true;
            // A null address is skipped here so that it surfaces once, through the "Address"
            // validator; an address with other mailing choices is ignored even if invalid.
            if (MailingChoice == ESCIRMailingChoice.AddressAsSpecified && Address != null && !Address.IsValid())
            {
                valid = false;
            }
            return valid;
        }

        protected override void InitializeValidationManager()
        {
            base.InitializeValidationManager();
            ValidationManager.Register("Address", ValidateAddress);
        }

        void ValidateAddress(ValidationResult result)
        {
            // Both null and an empty address count as missing; with any other choice the address
            // may be absent.
            if (MailingChoice == ESCIRMailingChoice.AddressAsSpecified && (Address == null || Address.IsEmpty))
                result.ErrorMessage = "Addresse " + RENBEDORStrings.IsMandatory;            
        }

        public JCESCIncoAddress Address
        {
            get { return m_Address; }
            // Compares with != on the address type, so assigning another instance with identical
            // contents may still count as a change and raise a notification.
            set
            {
                if (m_Address != value)
                {
                    m_Address = value;
                    NotifyPropertyChanged("Address");
                }
            }
        }

        public string CareOf
        {
            get { return m_CareOf; }
            set
            {
                if (m_CareOf != value)
                {
                    m_CareOf = value;
                    NotifyPropertyChanged("CareOf");
                }
            }
        }

        /// <summary>
        /// Changing the choice raises only MailingChoice; it does not re-run or re-announce the
        /// Address validation that depends on it.
        /// </summary>
        public ESCIRMailingChoice MailingChoice
        {
            get { return m_MailingChoice; }
            set
            {
                if (m_MailingChoice != value)
                {
                    m_MailingChoice = value;
                    NotifyPropertyChanged("MailingChoice");
                }
            }
        }
    }
}
