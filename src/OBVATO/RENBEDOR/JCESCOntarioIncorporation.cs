/*
 * Gathers every part of an Ontario articles of incorporation filing in one object and decides
 * whether it is complete enough to file. Most parts are created empty the first time they are
 * read, so callers and the checks below can use them without null tests. Only Context, the plain
 * values and TermsConditions can be null. Whole-object checks run in two layers: rules registered
 * in InitializeValidationManager report missing top-level data with their own messages, and
 * ValidateDependencies asks each part and each listed person to validate itself. The factory at
 * the end rebuilds the object from stored JSON through the parameterless constructor.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Newtonsoft.Json;
using OBVATO.Core.DataObjects;
using OBVATO.SYRANOR;

namespace OBVATO.RENBEDOR
{
    /// <summary>
    /// Articles of incorporation of an Ontario corporation, as sent to the registry service and stored with the incorporation request.
    /// </summary>
    public class JCESCOntarioIncorporation : JCESCIncorporationObject
    {
        /// <summary>
        /// Assigned only in the constructor that takes a context, and never changed afterwards.
        /// </summary>
        private Context m_Context;
        private DateTime? m_EffectiveFilingDate;
        private string m_ImportedTemplate;
        private JCESCCoverLetter m_CoverLetter;
        private JCESCCorporationName m_CorporationName;
        private JCESCCorporationInfo m_CorporationInformation;
        private JCESCNUANSReport m_FirstNUANSReservation;
        private JCESCNUANSReport m_SecondNUANSReservation;
        private JCESCRegisteredAddress m_RegisteredOfficeAddress;
        private JCCRACMinMaxDirector m_MinMaxFixedNumberOfDirectors;
        /// <summary>
        /// Holds every individual incorporator, whether or not a director; ValidateDirectors
        /// requires at least one entry marked as a director.
        /// </summary>
        private ObservableCollection<JCESCDirector> m_IndividualDirectorIncorporators;
        private ObservableCollection<JCESCIncorporator> m_CorporateIncorporator;
        private JCESCRestrictions m_Restrictions;
        private string m_ShareClasses;
        private JCESCShareCapital m_ShareProvisions;
        private JCESCShareCapital m_ShareTransfer;
        private JCESCTermCondition m_TermsConditions;

        /// <summary>
        /// Used by the factory below when stored JSON is read back. Context stays null, since it is
        /// ignored by the JSON serializer and has no setter to fill it.
        /// </summary>
        public JCESCOntarioIncorporation()
        {
        }

        public JCESCOntarioIncorporation(Context context)
        {
            m_Context = context;
        }

        /// <summary>
        /// Every part is checked, even after one fails, so each records its own errors. The
        /// terms, and a part left out, are checked only when present.
        /// </summary>
        protected override bool ValidateDependencies()
        {
            // Starts true and is only ever cleared, so the result is false if any single part
            // fails. With two directors where only the second is invalid, the loop still visits
            // both and returns false.
            bool valid = true;
            // Reading these parts creates any that are still null, so validating an untouched
            // filing checks freshly created empty parts instead of throwing.
            if (!CoverLetter.IsValid())
                valid = false;
            if (!CorporationName.IsValid())
                valid = false;
            if (!MinMaxFixedNumberOfDirectors.IsValid())
                valid = false;
            if (RegisteredOfficeAddress != null && !RegisteredOfficeAddress.IsValid())
                valid = false;
            if (!FirstNUANSReservation.IsValid())
                valid = false;
            if (!SecondNUANSReservation.IsValid())
                valid = false;
            // An empty list passes here; requiring at least one director is left to
            // ValidateDirectors.
            foreach (JCESCDirector director in IndividualDirectorIncorporators)
            {
                if (!director.IsValid())
                    valid = false;
            }
            // Corporate incorporators are optional: no check in this class requires this list to
            // have entries.
            foreach (JCESCIncorporator incorporator in CorporateIncorporator)
            {
                if (!incorporator.IsValid())
                    valid = false;
            }
            if (!Restrictions.IsValid())
                valid = false;
            // TermsConditions is the only part with no lazy getter, so it can really be null; its
            // absence is reported by ValidateTermsConditions instead.
            if (TermsConditions != null && !TermsConditions.IsValid())
                valid = false;
            return valid;
        }

        protected override void InitializeValidationManager()
        {
            base.InitializeValidationManager();
            // Each check reads the property it is registered under, except that the NUANS check
            // also depends on CorporationName.
            ValidationManager.Register("EffectiveFilingDate", ValidateEffectiveFilingDate);
            ValidationManager.Register("FirstNUANSReservation", ValidateFirstNUANSReservation);
            ValidationManager.Register("IndividualDirectorIncorporators", ValidateDirectors);
            ValidationManager.Register("TermsConditions", ValidateTermsConditions);
        }

        private void ValidateEffectiveFilingDate(ValidationResult result)
        {
            // Any date passes, past or future; only a missing value fails.
            if (!EffectiveFilingDate.HasValue)
                result.ErrorMessage = "Effective Filing Date " + RENBEDORStrings.IsMandatory;
        }

        /// <summary>
        /// A named corporation needs the NUANS report of its name; a numbered one does not.
        /// </summary>
        private void ValidateFirstNUANSReservation(ValidationResult result)
        {
            // With a named corporation and a report number of 0 the message is set, while the same
            // 0 passes when IsOntarioNumberedCorporation is true. Both getters create empty parts
            // if needed, so this line cannot hit null.
            if (!CorporationName.IsOntarioNumberedCorporation && FirstNUANSReservation.NUANSNumber <= 0)
                result.ErrorMessage = RENBEDORStrings.FirstNUANSReport + " " + RENBEDORStrings.IsMandatory;
        }

        private void ValidateDirectors(ValidationResult result)
        {
            // Any stops at the first director found. An empty list, or one holding only entries
            // whose IsDirector is false, sets the message.
            if (!IndividualDirectorIncorporators.Any(x => x.IsDirector))
                result.ErrorMessage = RENBEDORStrings.IndividualDirectorIncorporators + " " + RENBEDORStrings.IsMandatory;
        }

        private void ValidateTermsConditions(ValidationResult result)
        {
            if (TermsConditions == null)
                result.ErrorMessage = RENBEDORStrings.TermsAndConditions + " " + RENBEDORStrings.IsMandatory;
        }

        /// <summary>
        /// The context the filing was built in; not stored with it.
        /// </summary>
        [JsonIgnore]
        public Context Context
        {
            get { return m_Context; }
        }

        public DateTime? EffectiveFilingDate
        {
            get { return m_EffectiveFilingDate; }
            set
            {
                // The lifted != on DateTime? treats null and a date as different and two nulls as
                // equal, so clearing an already empty date raises nothing.
                if (m_EffectiveFilingDate != value)
                {
                    m_EffectiveFilingDate = value;
                    NotifyPropertyChanged("EffectiveFilingDate");
                }
            }
        }
        /// <summary>
        /// Name of the template the filing was filled from.
        /// </summary>
        public string ImportedTemplate
        {
            // Not read by any check here, so an empty or null template name never blocks validity.
            get { return m_ImportedTemplate; }
            set
            {
                if (m_ImportedTemplate != value)
                {
                    m_ImportedTemplate = value;
                    NotifyPropertyChanged("ImportedTemplate");
                }
            }
        }
        public JCESCCoverLetter CoverLetter
        {
            get
            {
                // Created without calling NotifyPropertyChanged, so merely reading a part never
                // reports a change.
                if (m_CoverLetter == null)
                    m_CoverLetter = new JCESCCoverLetter();
                return m_CoverLetter;
            }
            set
            {
                if (m_CoverLetter != value)
                {
                    m_CoverLetter = value;
                    NotifyPropertyChanged("CoverLetter");
                }
            }
        }
        public JCESCCorporationName CorporationName
        {
            get
            {
                if (m_CorporationName == null)
                    m_CorporationName = new JCESCCorporationName();
                return m_CorporationName;
            }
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
        /// No check in ValidateDependencies reads this part, so its content never affects whether
        /// the filing is valid.
        /// </summary>
        public JCESCCorporationInfo CorporationInformation
        {
            get
            {
                if (m_CorporationInformation == null)
                    m_CorporationInformation = new JCESCCorporationInfo();
                return m_CorporationInformation;
            }
            set
            {
                if (m_CorporationInformation != value)
                {
                    m_CorporationInformation = value;
                    NotifyPropertyChanged("CorporationInformation");
                }
            }
        }
        /// <summary>
        /// Created empty when read before being set, as is every part below.
        /// </summary>
        public JCESCNUANSReport FirstNUANSReservation
        {
            get
            {
                if (m_FirstNUANSReservation == null)
                    m_FirstNUANSReservation = new JCESCNUANSReport();
                return m_FirstNUANSReservation;
            }
            set
            {
                if (m_FirstNUANSReservation != value)
                {
                    m_FirstNUANSReservation = value;
                    NotifyPropertyChanged("FirstNUANSReservation");
                }
            }
        }
        /// <summary>
        /// Always validated by ValidateDependencies, but unlike the first report no registered rule
        /// requires its number.
        /// </summary>
        public JCESCNUANSReport SecondNUANSReservation
        {
            get
            {
                if (m_SecondNUANSReservation == null)
                    m_SecondNUANSReservation = new JCESCNUANSReport();
                return m_SecondNUANSReservation;
            }
            set
            {
                if (m_SecondNUANSReservation != value)
                {
                    m_SecondNUANSReservation = value;
                    NotifyPropertyChanged("SecondNUANSReservation");
                }
            }
        }
        public JCESCRegisteredAddress RegisteredOfficeAddress
        {
            get
            {
                if (m_RegisteredOfficeAddress == null)
                    m_RegisteredOfficeAddress = new JCESCRegisteredAddress();
                return m_RegisteredOfficeAddress;
            }
            set
            {
                if (m_RegisteredOfficeAddress != value)
                {
                    m_RegisteredOfficeAddress = value;
                    NotifyPropertyChanged("RegisteredOfficeAddress");
                }
            }
        }
        /// <summary>
        /// Number of directors: a minimum and maximum, or a fixed number.
        /// </summary>
        public JCCRACMinMaxDirector MinMaxFixedNumberOfDirectors
        {
            get
            {
                if (m_MinMaxFixedNumberOfDirectors == null)
                    m_MinMaxFixedNumberOfDirectors = new JCCRACMinMaxDirector();
                return m_MinMaxFixedNumberOfDirectors;
            }
            set
            {
                if (m_MinMaxFixedNumberOfDirectors != value)
                {
                    m_MinMaxFixedNumberOfDirectors = value;
                    NotifyPropertyChanged("MinMaxFixedNumberOfDirectors");
                }
            }
        }
        /// <summary>
        /// Adding or removing directors changes the collection itself, which does not go through
        /// this setter; only replacing the whole collection notifies under this name.
        /// </summary>
        public ObservableCollection<JCESCDirector> IndividualDirectorIncorporators
        {
            get
            {
                if (m_IndividualDirectorIncorporators == null)
                    m_IndividualDirectorIncorporators = new ObservableCollection<JCESCDirector>();
                return m_IndividualDirectorIncorporators;
            }
            set
            {
                if (m_IndividualDirectorIncorporators != value)
                {
                    m_IndividualDirectorIncorporators = value;
                    NotifyPropertyChanged("IndividualDirectorIncorporators");
                }
            }
        }
        /// <summary>
        /// The same holds here: list edits bypass the setter, so only swapping the collection
        /// raises a notification.
        /// </summary>
        public ObservableCollection<JCESCIncorporator> CorporateIncorporator
        {
            get
            {
                if (m_CorporateIncorporator == null)
                    m_CorporateIncorporator = new ObservableCollection<JCESCIncorporator>();
                return m_CorporateIncorporator;
            }
            set
            {
                if (m_CorporateIncorporator != value)
                {
                    m_CorporateIncorporator = value;
                    NotifyPropertyChanged("CorporateIncorporator");
                }
            }
        }
        public JCESCRestrictions Restrictions
        {
            get
            {
                if (m_Restrictions == null)
                    m_Restrictions = new JCESCRestrictions();
                return m_Restrictions;
            }
            set
            {
                if (m_Restrictions != value)
                {
                    m_Restrictions = value;
                    NotifyPropertyChanged("Restrictions");
                }
            }
        }
        /// <summary>
        /// A plain string kept beside the share parts below; it is not created on read and no check
        /// reads it.
        /// </summary>
        public string ShareClasses
        {
            get { return m_ShareClasses; }
            set
            {
                if (m_ShareClasses != value)
                {
                    m_ShareClasses = value;
                    NotifyPropertyChanged("ShareClasses");
                }
            }
        }
        /// <summary>
        /// ShareProvisions and ShareTransfer have the same type but are two separate instances,
        /// each created empty on first read.
        /// </summary>
        public JCESCShareCapital ShareProvisions
        {
            get
            {
                if (m_ShareProvisions == null)
                    m_ShareProvisions = new JCESCShareCapital();
                return m_ShareProvisions;
            }
            set
            {
                if (m_ShareProvisions != value)
                {
                    m_ShareProvisions = value;
                    NotifyPropertyChanged("ShareProvisions");
                }
            }
        }
        public JCESCShareCapital ShareTransfer
        {
            get
            {
                if (m_ShareTransfer == null)
                    m_ShareTransfer = new JCESCShareCapital();
                return m_ShareTransfer;
            }
            set
            {
                if (m_ShareTransfer != value)
                {
                    m_ShareTransfer = value;
                    NotifyPropertyChanged("ShareTransfer");
                }
            }
        }
        /// <summary>
        /// Null until the contact person is known.
        /// </summary>
        public JCESCTermCondition TermsConditions
        {
            // Unlike the parts above, the getter creates nothing, so a null here reaches
            // ValidateTermsConditions and sets its message.
            get { return m_TermsConditions; }
            set
            {
                if (m_TermsConditions != value)
                {
                    m_TermsConditions = value;
                    NotifyPropertyChanged("TermsConditions");
                }
            }
        }
    }

    /// <summary>
    /// Lets the stored JSON of a JCESCOntarioIncorporation (the filing of an incorporation
    /// request) be read back as one.
    /// </summary>
    public class JCESCOntarioIncorporationFactory : OBVATO.Core.MetaDataFactoryRegister<JCESCOntarioIncorporation>
    {
        /// <summary>
        /// Hands the base class a function that makes a new, context-free filing with the
        /// parameterless constructor.
        /// </summary>
        public JCESCOntarioIncorporationFactory()
            : base(() => new JCESCOntarioIncorporation())
        {
        }
    }
}
