/*
 * Models one new party in an incorporation, with an optional director role, an optional
 * shareholder role and a phone number, and validates its name and signature fields. Once
 * setPropertyChanged has subscribed to them, changes inside the Director or Shareholder objects
 * are re-raised as changes of this entity's Director or Shareholder property;
 * removePropertyChanged undoes that. The first and last name rules depend on IsMoralPerson, while
 * the signature, corporate name and incorporation act rules apply only when EntityType differs
 * from PHY. ValidateDependencies adds the validity of the address, director and shareholder
 * objects.
 */
using System.ComponentModel;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;

namespace OBVATO.SYRANOR
{
    public class JCCRACFedNewEntity : REQBaseEntity
    {
        #region fields

        private JCCRACFedDirector m_Director;
        private JCCRACFedShareholder m_Shareholder;
        private string m_PhoneNumber;

        #endregion

        #region Constructor

        public JCCRACFedNewEntity() : base()
        {
        }

        #endregion

        #region Methods

        /// <summary>
        /// Subscribes only to the Director and Shareholder present at the time of the call, so a
        /// role assigned later is not watched until this runs again; calling it twice attaches each
        /// handler twice.
        /// </summary>
        public override void setPropertyChanged()
        {                      
            if (Director != null) Director.PropertyChanged += Director_PropertyChanged;
            if (Shareholder != null) Shareholder.PropertyChanged += Shareholder_PropertyChanged;
            base.setPropertyChanged();
        }

        /// <summary>
        /// Detaches from the current Director and Shareholder, so call it before replacing either
        /// role; otherwise the handler stays attached to the old object, which keeps forwarding its
        /// changes here.
        /// </summary>
        public override void removePropertyChanged()
        {
            if (Director != null) Director.PropertyChanged -= Director_PropertyChanged;
            if (Shareholder != null) Shareholder.PropertyChanged -= Shareholder_PropertyChanged;
            base.removePropertyChanged();
        }

        private void Shareholder_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            NotifyPropertyChanged("Shareholder");
        }

        private void Director_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            NotifyPropertyChanged("Director");
        }

        protected override void InitializeValidationManager()
        {
            base.InitializeValidationManager();
            ValidationManager.Register("FirstName", this.ValidateFirstName);
            ValidationManager.Register("LastName", this.ValidateLastName);
            ValidationManager.Register("EntityType", this.ValidateEntityType);
            ValidationManager.Register("LastNameSignature", this.ValidateLastNameSignature);
            ValidationManager.Register("FirstNameSignature", this.ValidateFirstNameSignature);
            ValidationManager.Register("CorporateName", this.ValidateCorporateName);
            ValidationManager.Register("IncorporationAct", this.ValidateIncorporationAct);            
            ValidationManager.Register("FirstName", this.ValidateFirstName);
        }

        /// <summary>
        /// Checks every present child without stopping at the first failure, so each child's
        /// IsValid runs; a null child counts as valid.
        /// </summary>
        protected override bool ValidateDependencies()
        {

            bool isValid = true;
            if (Address != null)
            {
                if (!Address.IsValid())
                    isValid = false;
            }
            if (Director != null)
            {
                if (!Director.IsValid())
                    isValid = false;
            }
            
            if (Shareholder != null)
            {
                if (!Shareholder.IsValid())
                    isValid = false;
            }            
            return isValid;
        }

        private void ValidateFirstName(ValidationResult result)
        {
            // Applies only to a non-moral person: an empty value fails as mandatory, otherwise the
            // length must be 2 to 50, so "A" fails; a moral person is not checked at all.
            if (!IsMoralPerson && string.IsNullOrEmpty(FirstName))
            {
                result.ErrorMessage = SYRANORStrings.FirstName + " " + SYRANORStrings.IsMandatory;
            }
            else if (!IsMoralPerson && (FirstName.Length > 50 || FirstName.Length < 2))
            {
                result.ErrorMessage = string.Format(SYRANORStrings.MinMaxLength, SYRANORStrings.FirstName, 2, 50);
            }
        }

        private void ValidateLastName(ValidationResult result)
        {
            // Follows the same pattern as the first name, but with a range of 2 to 200 characters.
            if (!IsMoralPerson && string.IsNullOrEmpty(LastName))
            {
                result.ErrorMessage = SYRANORStrings.LastName + " " + SYRANORStrings.IsMandatory;
            }
            else if (!IsMoralPerson && (LastName.Length < 2 || LastName.Length > 200))
            {
                result.ErrorMessage = string.Format(SYRANORStrings.MinMaxLength,SYRANORStrings.LastName, 2, 200);
            }
        }

        private void ValidateEntityType(ValidationResult result)
        {
            // The signature, corporate name and incorporation act rules below all skip an empty
            // EntityType, so this is the rule that reports it.
            if (string.IsNullOrEmpty(EntityType))
            {
                result.ErrorMessage = SYRANORStrings.EntityType + " " + SYRANORStrings.IsMandatory;
            }
        }

        private void ValidateFirstNameSignature(ValidationResult result)
        {
            if (!string.IsNullOrEmpty(EntityType))
            {
                // Any entity type other than PHY needs a signature first name of at most 200
                // characters; for PHY this rule adds nothing.
                if (EntityType != JCCRACEntityType.PHY.ToString())
                {
                    if (string.IsNullOrEmpty(FirstNameSignature))
                    {
                        result.ErrorMessage = string.Format(SYRANORStrings.FirstNameSignature, SYRANORStrings.IsMandatory);
                    }
                    else if (FirstNameSignature.Length > 200)
                    {
                        result.ErrorMessage = string.Format(SYRANORStrings.FirstNameSignature, SYRANORStrings.CannotBeMoreThan, 200);
                    }
                }
            }
        }

        private void ValidateLastNameSignature(ValidationResult result)
        {
            if (!string.IsNullOrEmpty(EntityType))
            {
                if (EntityType != JCCRACEntityType.PHY.ToString())
                {
                    if (string.IsNullOrEmpty(LastNameSignature))
                    {
                        result.ErrorMessage = string.Format(SYRANORStrings.LastNameSignature, SYRANORStrings.IsMandatory);
                    }
                    else if (LastNameSignature.Length > 200)
                    {
                        result.ErrorMessage = string.Format(SYRANORStrings.LastNameSignature, SYRANORStrings.CannotBeMoreThan, 200);
                    }
                }
            }
           }

        private void ValidateCorporateName(ValidationResult result)
        {
            if (!string.IsNullOrEmpty(EntityType))
            {
                // For a non-PHY entity the corporate name is required and must have 2 to 200
                // characters, so a one-letter name fails with the range message.
                if (EntityType != JCCRACEntityType.PHY.ToString())
                {
                    if (string.IsNullOrEmpty(CorporateName))
                    {
                        result.ErrorMessage = SYRANORStrings.CorporateName + " " + SYRANORStrings.IsMandatory;
                    }
                    else if (CorporateName.Length < 2 || CorporateName.Length > 200)
                    {
                        result.ErrorMessage = string.Format(SYRANORStrings.MinMaxLength, SYRANORStrings.CorporateName, 2, 200);
                    }
                }
            }
        }

        private void ValidateIncorporationAct(ValidationResult result)
        {
            if (!string.IsNullOrEmpty(EntityType))
            {
                if (EntityType != JCCRACEntityType.PHY.ToString())
                {
                    if (string.IsNullOrEmpty(IncorporationAct))
                    {
                        result.ErrorMessage = string.Format(SYRANORStrings.IncorporationAct, SYRANORStrings.IsMandatory);
                    }
                }
            }
        }


        #endregion

        #region Properties

        public JCCRACFedDirector Director
        {
            get { return m_Director; }
            set
            {
                // The notification is raised on every assignment, even when the same director is
                // set again.
                if (m_Director != value)
                    m_Director = value;
                NotifyPropertyChanged("Director");
            }
        }

        public virtual JCCRACFedShareholder Shareholder
        {
            get { return m_Shareholder; }
            set
            {
                if (m_Shareholder != value)
                    m_Shareholder = value;
                NotifyPropertyChanged("Shareholder");
            }
        }

        /// <summary>
        /// There is no per-entity rule for the phone number here; the incorporation's entity rule
        /// requires that at least one entity in its list has one.
        /// </summary>
        public string PhoneNumber
        {
            get
            {
                return this.m_PhoneNumber;
            }
            set
            {
                if (m_PhoneNumber != value)
                    m_PhoneNumber = value;
                NotifyPropertyChanged("PhoneNumber");
            }
        }
        #endregion
    }
}
