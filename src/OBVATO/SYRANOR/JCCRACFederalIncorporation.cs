/*
 * Models a federal incorporation request as a tree of corporate name, head office address, mailing
 * address, director number limits and a collection of new entities; the getters create any missing
 * child, so they never return null. Validation has three parts: rules registered in
 * InitializeValidationManager check this object's own fields and the entity list as a whole,
 * ValidateDependencies asks each child to validate itself, and GetFedIncorporationChildErrors
 * gathers the children's messages into grouped text. After setPropertyChanged, child change events
 * are re-raised under this object's property names, so a change inside a director surfaces first
 * as the entity's Director change and then as NewEntity here.
 */
using OBVATO.Core;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.ComponentModel;
using OBVATO.Core.Algos;

namespace OBVATO.SYRANOR
{
    public class JCCRACFederalIncorporation : JCCRACIncorporation
    {
        #region Fields

        private JCCRACFedCorporateName m_CorporateName;
        private JCCRACFedHeadOfficeAddress m_HeadOfficeAddress;
        private JCCRACFedMinMaxAdmin m_MinMaxAdmin;
        private ObservableCollection<JCCRACFedNewEntity> m_NewEntity;
        private DateTime? m_IncorporationDate;
        private bool m_SendToSYRANOR;        
        private JCCRACFedMailingAddress m_MailingAddress;
        #endregion

        #region Constructors

        public JCCRACFederalIncorporation()
        {
        }
        #endregion

        #region Methods

        /// <summary>
        /// Subscribes to the current children and to the entities already in NewEntity; entities
        /// added afterwards, or children assigned through the setters, are not watched until
        /// removePropertyChanged and this method are called again around the change. Reading the
        /// properties here first creates any missing child.
        /// </summary>
        public void setPropertyChanged()
        {
            CorporateName.PropertyChanged += CorporateName_PropertyChanged;
            HeadOfficeAddress.PropertyChanged += HeadOfficeAddress_PropertyChanged;
            MinMaxAdmin.PropertyChanged += MinMaxDirector_PropertyChanged;
            MailingAddress.PropertyChanged += MailingAddress_PropertyChanged;
            
            foreach (JCCRACFedNewEntity entity in NewEntity)
            {
                entity.PropertyChanged += entity_PropertyChanged;
            }
        }

        /// <summary>
        /// Must see the same child instances that setPropertyChanged subscribed to, so call it
        /// before replacing a child or the NewEntity collection.
        /// </summary>
        public void removePropertyChanged()
        {            
            CorporateName.PropertyChanged -= CorporateName_PropertyChanged;
            HeadOfficeAddress.PropertyChanged -= HeadOfficeAddress_PropertyChanged;
            MinMaxAdmin.PropertyChanged -= MinMaxDirector_PropertyChanged;
            MailingAddress.PropertyChanged -= MailingAddress_PropertyChanged;
            
            foreach (JCCRACFedNewEntity entity in NewEntity)
            {
                entity.PropertyChanged -= entity_PropertyChanged;
            }
        
        }

        /// <summary>
        /// Any change in any entity, including one forwarded from its director or shareholder, is
        /// reported as a change of the whole NewEntity property.
        /// </summary>
        private void entity_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            NotifyPropertyChanged("NewEntity");
        }

        void MailingAddress_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            NotifyPropertyChanged("MailingAddress");
        }        

        void MinMaxDirector_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The name raised here is "MinMaxAdmin", the name the validation rule is registered
            // under.
            NotifyPropertyChanged("MinMaxAdmin");
        }

       

        void IncorporationDate_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            NotifyPropertyChanged("IncorporationDate");
        }

        void HeadOfficeAddress_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            NotifyPropertyChanged("HeadOfficeAddress");
        }

        void CorporateName_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            NotifyPropertyChanged("CorporateName");
        }

        /// <summary>
        /// Checks all children even after one fails, so each child runs its own validation; the
        /// result is false if any one of them is invalid.
        /// </summary>
        protected override bool ValidateDependencies()
        {
            bool isValid = true;
            if (CorporateName != null)
            {
                if (!CorporateName.IsValid())
                    isValid = false;
            }
            if (HeadOfficeAddress != null)
            {
                if (!HeadOfficeAddress.IsValid())
                    isValid = false;
            }
            if (MinMaxAdmin != null)
            {
                if (!MinMaxAdmin.IsValid())
                    isValid = false;
            }
            if (NewEntity != null)
            {
                foreach (JCCRACFedNewEntity entity in NewEntity)
                {
                    if (!entity.IsValid())
                        isValid = false;
                }
            }
            if (MailingAddress != null)
            {
                if (!MailingAddress.IsValid())
                    isValid = false;
            }
            
            return isValid;
        }

        /// <summary>
        /// The director limits, date, entity list and reference number rules belong to this object,
        /// while the corporate name and addresses are validated by their own objects through
        /// ValidateDependencies.
        /// </summary>
        protected override void InitializeValidationManager()
        {
            base.InitializeValidationManager();

            ValidationManager.Register("MinMaxAdmin", this.ValidateMinMaxDirector);
            ValidationManager.Register("IncorporationDate", this.ValidateIncorporationDate);
            ValidationManager.Register("NewEntity", this.ValidateEntities);
            ValidationManager.Register("RefNumber", this.ValidateRefNumber);
        }


        /// <summary>
        /// Builds one text block for each section that has messages: the section heading, then each
        /// message on its own indented, bulleted line. Sections come in the order corporate name,
        /// head office, mailing address, director limits, then each entity. It reads the messages
        /// that the children's validation managers report and returns an empty list when none has
        /// any.
        /// </summary>
        public List<string> GetFedIncorporationChildErrors()
        {
            List<string> errors = new List<string>();
            // With two corporate name errors, the block is the heading, then a new line with seven
            // spaces, a bullet and the first message, then the same for the second message.
            string separator = System.Environment.NewLine + "       • ";

            List<string> corporateNameErrors = CorporateName.ValidationManager.GetErrorMessages().ToList();
            if (corporateNameErrors.Count > 0)
            {
                string fullErrorMessages = "";
                fullErrorMessages = SYRANORStrings.CorporateName;
                foreach (string t in corporateNameErrors)
                {
                    fullErrorMessages += separator + t.ToString();
                }
                errors.Add(fullErrorMessages);
            }

            List<string> headOfficeAddress = HeadOfficeAddress.ValidationManager.GetErrorMessages().ToList();
            // Merges the wrapper's own messages with those of the chosen address, so both a
            // missing address and an invalid address appear under the one head office heading.
            if (HeadOfficeAddress.Address != null)
            {
                List<string> validateAddress = HeadOfficeAddress.Address.ValidationManager.GetErrorMessages().ToList(); ;
                headOfficeAddress.AddRange(validateAddress);
            }
            if (headOfficeAddress.Count > 0)
            {
                string fullErrorMessages = "";
                fullErrorMessages = SYRANORStrings.HeadOfficeAddress;
                foreach (string t in headOfficeAddress)
                {
                    fullErrorMessages += separator + t.ToString();
                }
                errors.Add(fullErrorMessages);
            }

            List<string> mailingAddress = MailingAddress.ValidationManager.GetErrorMessages().ToList();

            if (mailingAddress.Count > 0)
            {
                string fullErrorMessages = "";
                fullErrorMessages = SYRANORStrings.MailingAddress;
                foreach (string t in mailingAddress)
                {
                    fullErrorMessages += separator + t.ToString();
                }
                errors.Add(fullErrorMessages);
            }

            List<string> minMaxDirectorErrors = new List<string>();
            minMaxDirectorErrors = MinMaxAdmin.ValidationManager.GetErrorMessages().ToList();
            if (minMaxDirectorErrors.Count > 0)
            {
                string fullErrorMessages = "";
                fullErrorMessages = SYRANORStrings.MinMaxDirector;
                foreach (string t in minMaxDirectorErrors)
                {
                    fullErrorMessages += separator + t.ToString();
                }
                errors.Add(fullErrorMessages);
            }

            List<string> entityErrors = new List<string>();
            if (NewEntity.Count > 0)
            {
                foreach (JCCRACFedNewEntity entity in NewEntity)
                {
                    // Reassigned for each entity so that messages never carry over; the entity's
                    // own messages are followed by its director, shareholder and address messages,
                    // under a heading with the entity's display name.
                    entityErrors = entity.ValidationManager.GetErrorMessages().ToList();
                    if (entity.Director != null)
                    {
                        List<string> validateDirector = entity.Director.ValidationManager.GetErrorMessages().ToList();
                        entityErrors.AddRange(validateDirector);
                    }
                    if (entity.Shareholder != null)
                    {
                        List<string> validateShareholder = entity.Shareholder.ValidationManager.GetErrorMessages().ToList();
                        entityErrors.AddRange(validateShareholder);
                    }
                    if (entity.Address != null)
                    {
                        List<string> validateAddress = entity.Address.ValidationManager.GetErrorMessages().ToList();
                        entityErrors.AddRange(validateAddress);
                    }
                    if (entityErrors.Count > 0)
                    {
                        string fullErrorMessages = "";
                        fullErrorMessages = SYRANORStrings.Entity + " - " + entity.DisplayName;
                        foreach (string t in entityErrors)
                        {
                            fullErrorMessages += separator + t.ToString();
                        }
                        errors.Add(fullErrorMessages);
                    }
                }
            }
            return errors;
        }

        private void ValidateMinMaxDirector(ValidationResult result)
        {
            // Fails only when none of the fixed, minimum and maximum director numbers is set; any
            // one of them satisfies this rule, and ValidateEntities checks the numbers against the
            // actual directors.
            if (MinMaxAdmin.DirectorFixedNumber == null && MinMaxAdmin.DirectorMaxNumber == null && MinMaxAdmin.DirectorMinNumber == null)
            {
                result.ErrorMessage = SYRANORStrings.MinMaxDirector + " " + SYRANORStrings.IsMandatory;
            }
        }

        private void ValidateIncorporationDate(ValidationResult result)
        {
            if (IncorporationDate == null)
            {
                result.ErrorMessage = SYRANORStrings.IncorporationDate + " " + SYRANORStrings.IsMandatory;
            }
            else
            {
                DateTime now = DateTime.Now;

                // Compares with the current date and time, so a value earlier than this moment
                // fails; for example, a date of today at midnight is rejected once the day has
                // begun.
                if (IncorporationDate.Value < now)
                    result.ErrorMessage = SYRANORStrings.IncorporationDateGreatherThanNow;
            }
        }
        private void ValidateEntities(ValidationResult result)
        {
            // Each check below overwrites ErrorMessage, so when several fail only the last one's
            // message remains; for example, a list with no incorporator and no phone number
            // reports only the phone number message.
            if (NewEntity.Count == 0)
            {
                result.ErrorMessage = SYRANORStrings.EntitiesMandatory;
            }
            else
            {  
                JCCRACFedNewEntity incorporator = NewEntity.Where(x => x.IsIncorporator).FirstOrDefault();
                if (incorporator == null)
                {
                    result.ErrorMessage = SYRANORStrings.OneIncorporatorMin;
                }

                JCCRACFedNewEntity directors = NewEntity.Where(x => x.Director != null).FirstOrDefault();
                if (directors == null)
                {
                    result.ErrorMessage = SYRANORStrings.OneDirectorMin;
                }

                // Up to four incorporators are allowed, so five fail; zero is already flagged by
                // the incorporator check above.
                int incorporatorLenght = NewEntity.Where(x => x.IsIncorporator).Count();
                if (incorporatorLenght > 4)
                {
                    result.ErrorMessage = SYRANORStrings.TooMuchIncorporator;
                }
                // An entity counts as a director whenever its Director object is set, whatever
                // that object holds.
                int directorsLenght = NewEntity.Where(x => x.Director != null).Count();

                // Fixed mode needs the count to equal the fixed number, and min-max mode needs it
                // within both bounds: with bounds 1 and 3, four directors fail. The mode comes
                // from the flags on MinMaxAdmin, not from which numbers are filled in, and with
                // neither flag set the count is not checked.
                if (MinMaxAdmin.IsFixedDirector && MinMaxAdmin.DirectorFixedNumber != directorsLenght)
                {
                    result.ErrorMessage = SYRANORStrings.NumberOfEntitiesDoesntMatch;
                }
                else if (MinMaxAdmin.IsMinMaxDirector && (directorsLenght < MinMaxAdmin.DirectorMinNumber || directorsLenght > MinMaxAdmin.DirectorMaxNumber))
                {
                    result.ErrorMessage = SYRANORStrings.NumberOfEntitiesDoesntMatch;
                }

                // At least one entity must have a non-empty phone number.
                JCCRACFedNewEntity entityPhoneNumber = NewEntity.Where(x =>!String.IsNullOrEmpty(x.PhoneNumber)).FirstOrDefault();
                if (entityPhoneNumber == null)
                {
                    result.ErrorMessage = SYRANORStrings.AtLeastOnePhoneNumberForFedEntity;
                }
            }
        }

        private void ValidateRefNumber(ValidationResult result)
        {
            if (string.IsNullOrEmpty(RefNumber))
            {
                result.ErrorMessage = SYRANORStrings.RefNumber + " " + SYRANORStrings.IsMandatory;
            }
        }
        
        #endregion

        #region Properties

        /// <summary>
        /// Creates an empty corporate name on first read, which lets GetFedIncorporationChildErrors
        /// and setPropertyChanged dereference it directly; the other lazily created children work
        /// the same way.
        /// </summary>
        public JCCRACFedCorporateName CorporateName
        {
            get 
            {
                if (m_CorporateName == null)
                {
                    m_CorporateName = new JCCRACFedCorporateName();
                }
                return m_CorporateName; 
            }
            set
            {
                m_CorporateName = value;
                NotifyPropertyChanged("CorporateName");
            }
        }

        public JCCRACFedHeadOfficeAddress HeadOfficeAddress
        {
            get 
            {
                if (m_HeadOfficeAddress == null)
                {
                    m_HeadOfficeAddress = new JCCRACFedHeadOfficeAddress();
                }
                return m_HeadOfficeAddress; 
            }
            set
            {
                if (m_HeadOfficeAddress != value)
                {
                    m_HeadOfficeAddress = value;
                    NotifyPropertyChanged("HeadOfficeAddress");
                }
            }
        }

        public JCCRACFedMinMaxAdmin MinMaxAdmin
        {
            get
            {
                if (m_MinMaxAdmin == null)
                {
                    m_MinMaxAdmin = new JCCRACFedMinMaxAdmin();
                }
                return m_MinMaxAdmin;
            }
            set
            {
                m_MinMaxAdmin = value;
                // Raised as "MinMaxAdmin", the same name the child's changes are forwarded
                // under.
                NotifyPropertyChanged("MinMaxAdmin");
            }
        }

        /// <summary>
        /// Replacing the collection leaves the handlers on the old entities and none on the new
        /// ones until the subscriptions are redone.
        /// </summary>
        public ObservableCollection<JCCRACFedNewEntity> NewEntity
        {
            get 
            {
                if (m_NewEntity == null)
                {
                    m_NewEntity = new ObservableCollection<JCCRACFedNewEntity>();
                }
                return m_NewEntity; 
            }
            set
            {
                m_NewEntity = value;
                NotifyPropertyChanged("NewEntity");
            }
        }

        public DateTime? IncorporationDate
        {
            get
            {
                return m_IncorporationDate;
            }
            set
            {
                if (m_IncorporationDate != value)
                {
                    m_IncorporationDate = value;
                    NotifyPropertyChanged("IncorporationDate");
                }
            }
        }

        public bool SendToSYRANOR
        {
            get
            {
                return this.m_SendToSYRANOR;
            }
            set
            {
                m_SendToSYRANOR = value;
                NotifyPropertyChanged("SendToSYRANOR");
            }
        }

        public JCCRACFedMailingAddress MailingAddress
        {
            get
            {
                if (m_MailingAddress == null)
                {
                    m_MailingAddress = new JCCRACFedMailingAddress();                    
                }
                return m_MailingAddress;
            }
            set
            {
                m_MailingAddress = value;
                NotifyPropertyChanged("MailingAddress");
            }
        }

        #endregion
    }

    /// <summary>
    /// This class is used to load an instance of this element.
    /// </summary>
    public class JCCRACFederalIncorporationFactory : MetaDataFactoryRegister<JCCRACFederalIncorporation>
    {
        /// <summary>
        /// Registers a delegate that builds a new, empty incorporation each time it is invoked; the
        /// children are created on first access.
        /// </summary>
        public JCCRACFederalIncorporationFactory()
            : base(() => new JCCRACFederalIncorporation())
        {

        }
    }
}
