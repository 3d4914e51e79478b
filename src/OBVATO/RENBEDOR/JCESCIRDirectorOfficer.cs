/*
 * Holds one director or officer record: names, Canadian residency, an address, and optional start
 * and cease dates for the director, president, secretary, treasurer and other roles. The notifying
 * setters raise a change notification only when the new value differs from the stored one.
 * Validation rules registered with the inherited validation manager check name lengths, require a
 * non-empty address, and require an other-role start date when the other title resolves to OTHER.
 * GetRENBEDORTitle turns the free OtherTitle value into a fixed title by looking it up in two
 * localized lists loaded through the context passed to the constructor. AllStartAndCeaseDateText
 * flattens the role dates into one multi-line text.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace OBVATO.RENBEDOR
{
    public class JCESCIRDirectorOfficer : JCESCObject
    {
        #region Const
        /// <summary>
        /// Fixed titles returned by GetRENBEDORTitle; c_Other is also the value
        /// ValidateOtherStartDate compares against to decide whether an other-role start date is
        /// required.
        /// </summary>
        private const string c_Chairman = "CHAIRMAN";
        private const string c_ViceChair = "VICE-CHAIR";
        private const string c_VicePresident = "VICE-PRESIDENT";
        private const string c_AssistantSecretary = "ASSISTANT SECRETARY";
        private const string c_Other = "OTHER";
        #endregion
        /// <summary>
        /// Context used by GetRENBEDORTitle when it loads the localized title lists.
        /// </summary>
        private Context m_Context;

        #region Attributes
        private int m_ActorId;
        private string m_FirstName;
        private string m_MiddleName;
        private string m_LastName;
        private bool m_ISCanadianResidency;
        /// <summary>
        /// Backing field for Address; it may be null, in which case the Address getter replaces it
        /// with a new empty address on the first read.
        /// </summary>
        private JCESCIncoAddress m_Address;
        /// <summary>
        /// Each role has a nullable start and cease date, where null means not set;
        /// AllStartAndCeaseDateText prints a cease date only when the matching start date is also
        /// set.
        /// </summary>
        private DateTime? m_DirectorStartDate;
        private DateTime? m_DirectorCeaseDate;
        private DateTime? m_PresidentStartDate;
        private DateTime? m_PresidentCeaseDate;
        private DateTime? m_SecretaryStartDate;
        private DateTime? m_SecretaryCeaseDate;
        private DateTime? m_TreasurerStartDate;
        private DateTime? m_TreasurerCeaseDate;
        private DateTime? m_OtherStartDate;
        private DateTime? m_OtherCeaseDate;
        /// <summary>
        /// Free value that GetRENBEDORTitle matches against the localized title lists.
        /// </summary>
        private string m_OtherTitle;
        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        public JCESCIRDirectorOfficer(Context context)
        {
            m_Context = context;
        }

        /// <summary>
        /// Fails only when the address itself fails its own IsValid check. Because the Address
        /// getter never returns null, the null test always passes, and reading Address here creates
        /// an empty address if none was set.
        /// </summary>
        protected override bool ValidateDependencies()
        {
            bool retval = true;
            // Validate address
            if (Address != null && !Address.IsValid())
            {
            	retval = false;
            }
            return retval;
        }
        
        
        /// <summary>
        /// Initialize the validation manager
        /// </summary>
        protected override void InitializeValidationManager()
        {
            base.InitializeValidationManager();
            // Each rule is registered under its property name. The error message is formatted
            // once, at registration, from the localized template and the field label; the trailing
            // numbers are the limits passed to ValidateStringLength itself.
            ValidationManager.Register("FirstName", x => ValidationManager.ValidateStringLength(
                        FirstName,
                        string.Format(RENBEDORStrings.StringLengthError,
                            RENBEDORStrings.FirstName,
                            1,
                            20),
                        x, 20, 1));
            ValidationManager.Register("MiddleName", x => ValidationManager.ValidateStringLength(
                        MiddleName,
                        string.Format(RENBEDORStrings.StringLengthError,
                            RENBEDORStrings.MiddleName,
                            1,
                            10),
                        x, 10, 0));
            ValidationManager.Register("LastName", x => ValidationManager.ValidateStringLength(
                        LastName,
                        string.Format(RENBEDORStrings.StringLengthError,
                            RENBEDORStrings.LastName,
                            1,
                            30),
                        x, 30, 1));
            // Address and OtherStartDate use the methods below, which set ErrorMessage on the
            // supplied result only when they find a problem.
            ValidationManager.Register("Address", ValidateAddresse);
            ValidationManager.Register("OtherStartDate", ValidateOtherStartDate);
        }

        private void ValidateAddresse(ValidationResult result)
        {
            // Address cannot be null here because its getter creates one on demand, so an unset
            // address is reported as empty instead of throwing.
            if (Address.IsEmpty)
            {
                result.ErrorMessage = RENBEDORStrings.TxtAddresse + " " + RENBEDORStrings.IsMandatory;
            }
        }

        private void ValidateOtherStartDate(ValidationResult result)
        {
            // Only records whose OtherTitle resolves to OTHER need an other start date. For
            // example, an OtherTitle matching a director-position entry with SystemId 6 gives
            // OTHER, so a null OtherStartDate sets OtherStartDateError; a match in the board list
            // never does. Every call reloads both title lists.
            if (GetRENBEDORTitle() == c_Other && !OtherStartDate.HasValue)
            {
                result.ErrorMessage = RENBEDORStrings.OtherStartDateError;
            }
        }

        public int ActorId
        {
            set
            {
                // Unlike the other setters, this one raises no change notification, so listeners
                // are not told when ActorId changes.
                if (m_ActorId != value)
                {
                    m_ActorId = value;
                }
            }
            get
            {
                return m_ActorId;
            }
        }
        
        public string FirstName
        {
            // Because of the inequality guard, assigning the same value again raises no
            // notification; every notifying setter below follows this pattern.
            set
            {
                if (m_FirstName != value)
                {
                    m_FirstName = value;
                    NotifyPropertyChanged("FirstName");
                }
            }
            get
            {
                return m_FirstName;
            }
        }
        public string MiddleName
        {
            set
            {
                if (m_MiddleName != value)
                {
                    m_MiddleName = value;
                    NotifyPropertyChanged("MiddleName");
                }
            }
            get
            {
                return m_MiddleName;
            }
        }
        public string LastName
        {
            set
            {
                if (m_LastName != value)
                {
                    m_LastName = value;
                    NotifyPropertyChanged("LastName");
                }
            }
            get
            {
                return m_LastName;
            }
        }
        public string FullName
        {
            get
            {
                // A null or empty middle name gives two parts. A null first or last name is
                // concatenated as empty, so a last name with no first name comes back with a
                // leading space.
                if (string.IsNullOrEmpty(MiddleName))
                {
                    return FirstName + " " + LastName;
                }

                return FirstName + " " + MiddleName + " " + LastName;
            }
        }


        /// <summary>
        /// Y/N form of ISCanadianResidency, computed on each read, with no setter or notification
        /// of its own.
        /// </summary>
        public string CDNResidence
        {
            get
            {
                if (ISCanadianResidency)
                    return "Y";
                return "N";
            }
        }
        public bool ISCanadianResidency
        {
            set
            {
                if (m_ISCanadianResidency != value)
                {
                    m_ISCanadianResidency = value;
                    NotifyPropertyChanged("ISCanadianResidency");
                }
            }
            get
            {
                return m_ISCanadianResidency;
            }
        }
        public JCESCIncoAddress Address
        {
            set
            {
                if (m_Address != value)
                {
                    m_Address = value;
                    NotifyPropertyChanged("Address");
                }
            }
            get
            {
                // Lazy creation means readers never see null, even after Address was set to null;
                // the new object is created without raising a notification.
                if (m_Address == null)
                    m_Address = new JCESCIncoAddress();
                return m_Address;
            }
        }

        public DateTime? DirectorStartDate
        {
            set
            {
                if (m_DirectorStartDate != value)
                {
                    m_DirectorStartDate = value;
                    NotifyPropertyChanged("DirectorStartDate");
                }
            }
            get
            {
                return m_DirectorStartDate;
            }
        }
        public DateTime? DirectorCeaseDate
        {
            set
            {
                if (m_DirectorCeaseDate != value)
                {
                    m_DirectorCeaseDate = value;
                    NotifyPropertyChanged("DirectorCeaseDate");
                }
            }
            get
            {
                return m_DirectorCeaseDate;
            }
        }
        public DateTime? PresidentStartDate
        {
            set
            {
                if (m_PresidentStartDate != value)
                {
                    m_PresidentStartDate = value;
                    NotifyPropertyChanged("PresidentStartDate");
                }
            }
            get
            {
                return m_PresidentStartDate;
            }
        }
        public DateTime? PresidentCeaseDate
        {
            set
            {
                if (m_PresidentCeaseDate != value)
                {
                    m_PresidentCeaseDate = value;
                    NotifyPropertyChanged("PresidentCeaseDate");
                }
            }
            get
            {
                return m_PresidentCeaseDate;
            }
        }
        public DateTime? SecretaryStartDate
        {
            set
            {
                if (m_SecretaryStartDate != value)
                {
                    m_SecretaryStartDate = value;
                    NotifyPropertyChanged("SecretaryStartDate");
                }
            }
            get
            {
                return m_SecretaryStartDate;
            }
        }
        public DateTime? SecretaryCeaseDate
        {
            set
            {
                if (m_SecretaryCeaseDate != value)
                {
                    m_SecretaryCeaseDate = value;
                    NotifyPropertyChanged("SecretaryCeaseDate");
                }
            }
            get
            {
                return m_SecretaryCeaseDate;
            }
        }
        public DateTime? TreasurerStartDate
        {
            set
            {
                if (m_TreasurerStartDate != value)
                {
                    m_TreasurerStartDate = value;
                    NotifyPropertyChanged("TreasurerStartDate");
                }
            }
            get
            {
                return m_TreasurerStartDate;
            }
        }
        public DateTime? TreasurerCeaseDate
        {
            set
            {
                if (m_TreasurerCeaseDate != value)
                {
                    m_TreasurerCeaseDate = value;
                    NotifyPropertyChanged("TreasurerCeaseDate");
                }
            }
            get
            {
                return m_TreasurerCeaseDate;
            }
        }
        public DateTime? OtherStartDate
        {
            set
            {
                if (m_OtherStartDate != value)
                {
                    m_OtherStartDate = value;
                    NotifyPropertyChanged("OtherStartDate");
                }
            }
            get
            {
                return m_OtherStartDate;
            }
        }
        public DateTime? OtherCeaseDate
        {
            set
            {
                if (m_OtherCeaseDate != value)
                {
                    m_OtherCeaseDate = value;
                    NotifyPropertyChanged("OtherCeaseDate");
                }
            }
            get
            {
                return m_OtherCeaseDate;
            }
        }

        /// <summary>
        /// Maps OtherTitle to one of the fixed titles, or returns an empty string when no mapping
        /// applies.
        /// </summary>
        public string GetRENBEDORTitle()
        {
            string title = string.Empty;

            // Both lists are fetched on every call, using the context passed to the constructor.
            LocalizableStringList boardTitlelist = Singleton<LocalizableStringManager>.Instance.GetStringList("board_position", m_Context);
            LocalizableStringList directorTitlelist = Singleton<LocalizableStringManager>.Instance.GetStringList("director_position", m_Context);

            // Entries are matched by exact, case-sensitive equality between Value and OtherTitle.
            LocalizableString boardTitle = boardTitlelist.FirstOrDefault(x => x.Value == OtherTitle);
            LocalizableString directorTitle = directorTitlelist.FirstOrDefault(x => x.Value == OtherTitle);
            // Change the title for RENBEDOR
            if (boardTitle != null)
            {
                // The board list takes precedence: if OtherTitle is found there, the director list
                // is not consulted. A board entry whose SystemId is neither 0 nor 1 leaves the
                // title empty, even if the director list would have matched.
                switch (boardTitle.SystemId)
                {
                    case 0:
                        title = c_Chairman;
                        break;
                    case 1:
                        title = c_ViceChair;
                        break;
                }
            }
            else if (directorTitle != null)
            {
                // Only SystemId 1, 4 and 6 are mapped; any other director entry, or no match in
                // either list, returns the empty string.
                switch (directorTitle.SystemId)
                {
                    case 1:
                        title = c_VicePresident;
                        break;
                    case 4:
                        title = c_AssistantSecretary;
                        break;
                    case 6:
                        title = c_Other;
                        break;
                }
            }

            return title;
        }

        public string OtherTitle
        {
            set
            {
                if (m_OtherTitle != value)
                {
                    m_OtherTitle = value;
                    NotifyPropertyChanged("OtherTitle");
                }
            }
            get
            {
                return m_OtherTitle;
            }
        }

        public string AllStartAndCeaseDateText
        {
            get
            {
                // Builds one line per set date in a fixed role order (director, president,
                // secretary, treasurer, other), with each start line followed by its cease line.
                List<string> texts = new List<string>();
                if (DirectorStartDate.HasValue)
                {
                    // Dates are cut to the day and printed as MM/dd/yyyy with the invariant
                    // culture, so the output does not change with the user's locale. The localized
                    // template receives the role label as argument 0 and the date as argument 1.
                    texts.Add(string.Format(RENBEDORStrings.InitialReturnStartDate, RENBEDORStrings.InitialReturnDirector, DirectorStartDate.Value.Date.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture)));
                    // A cease date is never printed for a role that has no start date.
                    if (DirectorCeaseDate.HasValue)
                    {
                        texts.Add(string.Format(RENBEDORStrings.InitialReturnCeaseDate, RENBEDORStrings.InitialReturnDirector, DirectorCeaseDate.Value.Date.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture)));
                    }
                }
                if (PresidentStartDate.HasValue)
                {
                    texts.Add(string.Format(RENBEDORStrings.InitialReturnStartDate, RENBEDORStrings.InitialReturnPresident, PresidentStartDate.Value.Date.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture)));
                    if (PresidentCeaseDate.HasValue)
                    {
                        texts.Add(string.Format(RENBEDORStrings.InitialReturnCeaseDate, RENBEDORStrings.InitialReturnPresident, PresidentCeaseDate.Value.Date.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture)));
                    }
                }
                if (SecretaryStartDate.HasValue)
                {
                    texts.Add(string.Format(RENBEDORStrings.InitialReturnStartDate, RENBEDORStrings.InitialReturnSecretary, SecretaryStartDate.Value.Date.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture)));
                    if (SecretaryCeaseDate.HasValue)
                    {
                        texts.Add(string.Format(RENBEDORStrings.InitialReturnCeaseDate, RENBEDORStrings.InitialReturnSecretary, SecretaryCeaseDate.Value.Date.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture)));
                    }
                }
                if (TreasurerStartDate.HasValue)
                {
                    texts.Add(string.Format(RENBEDORStrings.InitialReturnStartDate, RENBEDORStrings.InitialReturnTreasurer, TreasurerStartDate.Value.Date.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture)));
                    if (TreasurerCeaseDate.HasValue)
                    {
                        texts.Add(string.Format(RENBEDORStrings.InitialReturnCeaseDate, RENBEDORStrings.InitialReturnTreasurer, TreasurerCeaseDate.Value.Date.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture)));
                    }
                }
                if (OtherStartDate.HasValue)
                {
                    texts.Add(string.Format(RENBEDORStrings.InitialReturnStartDate, RENBEDORStrings.InitialReturnOther, OtherStartDate.Value.Date.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture)));
                    if (OtherCeaseDate.HasValue)
                    {
                        texts.Add(string.Format(RENBEDORStrings.InitialReturnCeaseDate, RENBEDORStrings.InitialReturnOther, OtherCeaseDate.Value.Date.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture)));
                    }
                }

                // With no start dates set, the list is empty and the result is an empty string.
                // Otherwise the lines are separated by the platform newline with no trailing
                // newline; for example, only director start and cease dates give exactly two
                // lines.
                return string.Join(System.Environment.NewLine, texts);
            }
        }
    }
}
