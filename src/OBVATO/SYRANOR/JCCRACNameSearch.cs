using System;
using System.Collections.Generic;
using OBVATO.Core.DataObjects;
using OBVATO.Core.ThirdParty.DataObjects;

namespace OBVATO.SYRANOR
{
    /// <summary>
    /// A name search (and reservation) asked of the filing service: the name, its other version, the business location and activities, and the kind of search.
    /// </summary>
    public class JCCRACNameSearch : REQObject
    {
        private string m_Name;
        private string m_OtherNameVersion;
        private string m_BusinessLocation;
        private string m_Activities;
        private string m_RefNumberLinkService;
        private string m_ResearchType;
        private JCNameSearchTypeName m_ResearchTypeName = JCNameSearchTypeName.None;
        private List<JCCRACNameOwner> m_NameOwners;

        protected override void InitializeValidationManager()
        {
            base.InitializeValidationManager();
            ValidationManager.Register("Name", x => ValidationManager.ValidateStringNotEmpty(Name, SYRANORStrings.NameTxt + " " + SYRANORStrings.IsMandatory, x));
        }

        /// <summary>
        /// Every owned name is checked, so each records its own errors.
        /// </summary>
        protected override bool ValidateDependencies()
        {
            bool valid = true;
            if (NameOwners != null)
            {
                foreach (JCCRACNameOwner owner in NameOwners)
                {
                    if (!owner.IsValid())
                        valid = false;
                }
            }
            return valid;
        }

        /// <summary>
        /// Records the kind of search and returns the code the service knows it by (its name).
        /// </summary>
        public string getResearchTypecode(JCNameSearchTypeName researchType)
        {
            ResearchTypeName = researchType;
            return researchType.ToString();
        }

        public string Name
        {
            get { return m_Name; }
            set
            {
                if (m_Name != value)
                {
                    m_Name = value;
                    NotifyPropertyChanged("Name");
                }
            }
        }
        public string OtherNameVersion
        {
            get { return m_OtherNameVersion; }
            set
            {
                if (m_OtherNameVersion != value)
                {
                    m_OtherNameVersion = value;
                    NotifyPropertyChanged("OtherNameVersion");
                }
            }
        }
        /// <summary>
        /// Where the business is run ("country, city").
        /// </summary>
        public string BusinessLocation
        {
            get { return m_BusinessLocation; }
            set
            {
                if (m_BusinessLocation != value)
                {
                    m_BusinessLocation = value;
                    NotifyPropertyChanged("BusinessLocation");
                }
            }
        }
        /// <summary>
        /// The activity codes and their descriptions.
        /// </summary>
        public string Activities
        {
            get { return m_Activities; }
            set
            {
                if (m_Activities != value)
                {
                    m_Activities = value;
                    NotifyPropertyChanged("Activities");
                }
            }
        }
        /// <summary>
        /// Number of the incorporation the search is made for, at the filing service; null for a search of its own.
        /// </summary>
        public string RefNumberLinkService
        {
            get { return m_RefNumberLinkService; }
            set
            {
                if (m_RefNumberLinkService != value)
                {
                    m_RefNumberLinkService = value;
                    NotifyPropertyChanged("RefNumberLinkService");
                }
            }
        }
        /// <summary>
        /// Code of the kind of search sent to the service.
        /// </summary>
        public string ResearchType
        {
            get { return m_ResearchType; }
            set
            {
                if (m_ResearchType != value)
                {
                    m_ResearchType = value;
                    NotifyPropertyChanged("ResearchType");
                }
            }
        }
        /// <summary>
        /// The kind of search.
        /// </summary>
        public JCNameSearchTypeName ResearchTypeName
        {
            get { return m_ResearchTypeName; }
            set
            {
                if (m_ResearchTypeName != value)
                {
                    m_ResearchTypeName = value;
                    NotifyPropertyChanged("ResearchTypeName");
                }
            }
        }
        /// <summary>
        /// Names the applicant owns already; null when none.
        /// </summary>
        public List<JCCRACNameOwner> NameOwners
        {
            get { return m_NameOwners; }
            set
            {
                if (m_NameOwners != value)
                {
                    m_NameOwners = value;
                    NotifyPropertyChanged("NameOwners");
                }
            }
        }
    }
}
