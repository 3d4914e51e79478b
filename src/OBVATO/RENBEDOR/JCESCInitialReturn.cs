/*
 * Models an initial return as a set of parts: corporation name, registered office and mailing
 * addresses, person filings and a list of director officers. Each part property creates an empty
 * part on first read, so callers and validation never see null. Each setter raises
 * NotifyPropertyChanged only when a different object is assigned. ValidateDependencies checks
 * every part for the base class's validation, and the factory registers a parameterless way to
 * create instances.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;
using OBVATO.Utilities.Validation;
using System;
using System.Collections.ObjectModel;

namespace OBVATO.RENBEDOR
{
    public class JCESCInitialReturn : JCESCIncorporationObject
    {
        #region member

        private JCESCIRCorporationName m_CorporationName;
        private JCESCRegisteredAddress m_RegisteredOfficeAddress;
        private JCESCIRMailingAddress m_MailingAddress;
        private ObservableCollection<JCESCIRDirectorOfficer> m_DirectorOfficers;
        private JCESCIRPersonFilings m_PersonFilings;
        private Boolean m_IsFromRENBEDORService;
        private Context m_Context = null;

        #endregion

        #region Constructor

        /// <summary>
        /// The constructor assigns CorporationName through its setter, so a change notification is
        /// raised during construction. The new name is marked as an initial return.
        /// </summary>
        public JCESCInitialReturn(Context context = null, Boolean IsInitialReturn = true, Boolean IsFromRENBEDORService = false) : base()
        {
            CorporationName = new JCESCIRCorporationName(context);
            CorporationName.IsInitialReturn = true;
            m_IsFromRENBEDORService = IsFromRENBEDORService;
        }
        #endregion


        public void setPropertyChanged()
        {
            
        }

        public void removePropertyChanged()
        {

        }

        #region Data Validation
        /// <summary>
        /// Every part is validated even after one fails, because IsValid is set to false rather
        /// than returned early. An empty DirectorOfficers list adds no check. Reading the
        /// properties here creates any missing part, so an unset address is validated as a new
        /// empty one.
        /// </summary>
        protected override Boolean ValidateDependencies()
        {
            Boolean IsValid = true;
            if (!CorporationName.IsValid())
                IsValid = false;
            if (!RegisteredOfficeAddress.IsValid())
                IsValid = false;
            if (!MailingAddress.IsValid())
                IsValid = false;
            if (!PersonFilings.IsValid())
                IsValid = false;
            foreach (JCESCIRDirectorOfficer director in DirectorOfficers)
            {
                if (!director.IsValid())
                    IsValid = false;
            }
            return IsValid;
        }
        #endregion

        #region Validation
        protected override void InitializeValidationManager()
        {
            base.InitializeValidationManager();
        }


        #endregion

        #region Members

        public JCESCIRCorporationName CorporationName
        {
            get
            {
                if (m_CorporationName == null)
                {
                    m_CorporationName = new JCESCIRCorporationName(m_Context);
                }
                return m_CorporationName;
            }

            // Assigning null clears the part and notifies; the next read builds a new empty part
            // in its place. The other part properties behave the same way.
            set
            {
                if (!object.ReferenceEquals(m_CorporationName, value))
                {
                    m_CorporationName = value;
                    NotifyPropertyChanged("CorporationName");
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
                if (!object.ReferenceEquals(m_RegisteredOfficeAddress, value))
                {
                    m_RegisteredOfficeAddress = value;
                    NotifyPropertyChanged("RegisteredOfficeAddress");
                }
            }
        }

        public JCESCIRMailingAddress MailingAddress
        {
            get
            {
                if (m_MailingAddress == null)
                    m_MailingAddress = new JCESCIRMailingAddress();
                return m_MailingAddress;
            }
            set
            {
                if (!object.ReferenceEquals(m_MailingAddress, value))
                {
                    m_MailingAddress = value;
                    NotifyPropertyChanged("MailingAddress");
                }
            }
        }

        /// <summary>
        /// Only replacing the collection through the setter raises NotifyPropertyChanged here;
        /// adding or removing directors in the existing collection does not.
        /// </summary>
        public ObservableCollection<JCESCIRDirectorOfficer> DirectorOfficers
        {
            get
            {
                if (m_DirectorOfficers == null)
                {
                    m_DirectorOfficers = new ObservableCollection<JCESCIRDirectorOfficer>();
                }
                return m_DirectorOfficers;
            }
            set
            {
                if (!object.ReferenceEquals(m_DirectorOfficers, value))
                {
                    m_DirectorOfficers = value;
                    NotifyPropertyChanged("DirectorOfficers");
                }
            }
        }


        public JCESCIRPersonFilings PersonFilings
        {
            get
            {
                if (m_PersonFilings == null)
                    m_PersonFilings = new JCESCIRPersonFilings();
                return m_PersonFilings;
            }
            set
            {
                if (!Object.ReferenceEquals(m_PersonFilings, value))
                {
                    m_PersonFilings = value;
                    NotifyPropertyChanged("PersonFilings");
                }
            }
        }

        /// <summary>
        /// Read-only: set once from the constructor argument and false by default.
        /// </summary>
        public Boolean IsFromRENBEDORService
        {
            get
            {
                return m_IsFromRENBEDORService;
            }
        }

        #endregion


    }
    /// <summary>
    /// Registers JCESCInitialReturn with the metadata factory through a delegate that calls the
    /// constructor with all defaults.
    /// </summary>
    public class JCESCInitialReturnFactory : OBVATO.Core.MetaDataFactoryRegister<JCESCInitialReturn>
    {
        /// <summary>
        /// Instances made by the factory have a null context and IsFromRENBEDORService false.
        /// </summary>
        public JCESCInitialReturnFactory()
            : base(() => new JCESCInitialReturn())
        { }
    }

}
