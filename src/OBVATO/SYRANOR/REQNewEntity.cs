/*
 * Describes the party creating a new entity and holds its administrator, director, officer,
 * signatory and shareholder sections. Personal names are checked unless IsMoralPerson is set.
 * Signature, corporate name and incorporation act are checked only when EntityType is set and is
 * not PHY. Address errors are gathered from the address's own ValidationManager into one message.
 * ValidateDependencies adds each section's own validity. setPropertyChanged and
 * removePropertyChanged attach and detach handlers that re-raise a section's change under that
 * section's property name. AllFunctions joins the director's or officer's JEFunctions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.DataObjects;
using OBVATO.SYRANOR;
using System.Resources;
using OBVATO.SYRANOR.Resources;

namespace OBVATO.SYRANOR
{
    /// <summary>
    /// Class representant l'appelant
    /// </summary>
    public class REQNewEntity : REQBaseEntity
    {
        public REQNewEntity()
        {
        }

        #region Members

        private JCCRACAdministratorProperty m_AdministratorProperty;    // Adminitrateur des biens
        private JCCRACDirector m_Director;                              // Directeur
        private JCCRACOfficer m_Officer;                                // Dirigeant
        private JCCRACSignatory m_Signatory;                            // Liste des signataires
        private JCCRACShareholder m_Shareholder;                        // Actionnaires

        #endregion

        #region propriétés
        protected override void InitializeValidationManager()
        {
            // The base registration runs first so its rules stay in place alongside the ones added
            // here.
            base.InitializeValidationManager();
            ValidationManager.Register("FirstName", ValidateFirstName);
            ValidationManager.Register("LastName", ValidateLastName);
            ValidationManager.Register("EntityType", ValidateEntityType);
            ValidationManager.Register("LastNameSignature", ValidateLastNameSignature);
            ValidationManager.Register("FirstNameSignature", ValidateFirstNameSignature);
            ValidationManager.Register("CorporateName", ValidateCorporateName);
            ValidationManager.Register("IncorporationAct", ValidateIncorporationAct);
            ValidationManager.Register("Address", ValidateAddresse);
        }

        /// <summary>
        /// Valider l'adresse qui est un objet complexe
        /// </summary>
        /// <param name="result"></param>
        public void ValidateAddresse(ValidationResult result)
        {
            // A missing address is reported only as mandatory; the nested validation below runs
            // only when one is set.
            if (Address == null)
            {
                result.ErrorMessage = SYRANORStrings.Address + " " + SYRANORStrings.IsMandatory;
            }
            else
            {
                // Runs the address's own rules first so that IsValid and GetErrorMessages reflect
                // its current values.
                Address.ValidationManager.Validate(true);

                if (!Address.IsValid)
                {
                    List<string> listErrors = new List<string>();

                    string firstMarginError = Environment.NewLine + "       • ";
                    string secondMarginError = Environment.NewLine + "             • ";
                    var parentList = Address.ValidationManager.GetErrorMessages().ToList(); // premier message general
                    if (parentList.Count > 0)
                    {
                        var message = "";

                        message = SYRANORStrings.Address; // envoyer le chemin vers ce element
                        foreach (string error in parentList)
                        {
                            // Example: address errors "X" and "Y" give the Address label, then "X"
                            // and "Y" each on a new line behind a deeper-indented bullet.
                            message += secondMarginError + error.ToString();
                        }

                        // An invalid address that reports no messages leaves no error here.
                        result.ErrorMessage = message;
                    }
                }
            }
        }


        public void ValidateFirstName(ValidationResult result)
        {
            // Both name rules are skipped for a moral person. Otherwise an empty name gets the
            // mandatory message first, so the length check only sees non-empty text.
            if (!IsMoralPerson && string.IsNullOrEmpty(FirstName))
            {
                result.ErrorMessage = SYRANORStrings.FirstName + " " + SYRANORStrings.IsMandatory;
            }
            else if (!IsMoralPerson && (FirstName.Length > 50 || FirstName.Length < 2))
            {
                // Example: "A" (length 1) or a 51-character first name gives MinMaxLength
                // formatted with the label, 2 and 50.
                result.ErrorMessage = string.Format(SYRANORStrings.MinMaxLength, SYRANORStrings.FirstName, 2, 50);
            }
        }

        public void ValidateLastName(ValidationResult result)
        {
            if (!IsMoralPerson && string.IsNullOrEmpty(LastName))
            {
                result.ErrorMessage = SYRANORStrings.LastName + " " + SYRANORStrings.IsMandatory;
            }
            else if (!IsMoralPerson && (LastName.Length < 2 || LastName.Length > 200))
            {
                // Last names allow up to 200 characters, unlike the 50 allowed for first names.
                result.ErrorMessage = string.Format(SYRANORStrings.MinMaxLength, SYRANORStrings.LastName, 2, 200);
            }
        }


        public void ValidateEntityType(ValidationResult result)
        {
            // Required whatever the person kind; the next four rules only run when it is set.
            if (string.IsNullOrEmpty(EntityType))
            {
                result.ErrorMessage = SYRANORStrings.EntityType + " " + SYRANORStrings.IsMandatory;
            }
        }

        public void ValidateFirstNameSignature(ValidationResult result)
        {
            // An empty EntityType or the PHY code skips this rule entirely.
            if (!string.IsNullOrEmpty(EntityType) && EntityType != JCCRACEntityType.PHY.ToString())
            {
                if (string.IsNullOrEmpty(FirstNameSignature))
                {
                    // The FirstNameSignature resource is the format string here, with the
                    // mandatory text as its argument. The length branch passes CannotBeMoreThan
                    // and 200 instead.
                    result.ErrorMessage = string.Format(SYRANORStrings.FirstNameSignature, SYRANORStrings.IsMandatory);
                }
                else if (FirstNameSignature.Length > 200)
                {
                    result.ErrorMessage = string.Format(SYRANORStrings.FirstNameSignature, SYRANORStrings.CannotBeMoreThan, 200);
                }
            }
        }

        public void ValidateLastNameSignature(ValidationResult result)
        {
            if (!string.IsNullOrEmpty(EntityType) && EntityType != JCCRACEntityType.PHY.ToString())
            {
                if (string.IsNullOrEmpty(LastNameSignature))
                {
                    // Same pattern as the first-name signature, using the LastNameSignature
                    // resource as the format string.
                    result.ErrorMessage = string.Format(SYRANORStrings.LastNameSignature, SYRANORStrings.IsMandatory);
                }
                else if (LastNameSignature.Length > 200)
                {
                    result.ErrorMessage = string.Format(SYRANORStrings.LastNameSignature, SYRANORStrings.CannotBeMoreThan, 200);
                }
            }
        }

        public void ValidateCorporateName(ValidationResult result)
        {
            if (!string.IsNullOrEmpty(EntityType) && EntityType != JCCRACEntityType.PHY.ToString())
            {
                if (string.IsNullOrEmpty(CorporateName))
                {
                    result.ErrorMessage = SYRANORStrings.CorporateName + " " + SYRANORStrings.IsMandatory;
                }
                else if (CorporateName.Length < 2 || CorporateName.Length > 200)
                {
                    // Same 2 to 200 bounds as LastName, so a one-character corporate name fails.
                    result.ErrorMessage = string.Format(SYRANORStrings.MinMaxLength, SYRANORStrings.CorporateName, 2, 200);
                }
            }
        }

        public void ValidateIncorporationAct(ValidationResult result)
        {
            if (!string.IsNullOrEmpty(EntityType) && EntityType != JCCRACEntityType.PHY.ToString())
            {
                if (string.IsNullOrEmpty(IncorporationAct))
                {
                    // Only presence is checked; there is no length limit.
                    result.ErrorMessage = string.Format(SYRANORStrings.IncorporationAct, SYRANORStrings.IsMandatory);
                }
            }
        }

        protected override bool ValidateDependencies()
        {
            // Every non-null section is checked even after one fails, since there is no early
            // return; a null section counts as valid.
            bool isValid = true;
            if (Address != null)
            {
                if (!Address.IsValid())
                {
                    isValid = false;
                }
            }

            if (AdministratorProperty != null)
            {
                if (!AdministratorProperty.IsValid())
                {
                    isValid = false;
                }
            }

            if (Director != null)
            {
                if (!Director.IsValid())
                {
                    isValid = false;
                }
            }

            if (Officer != null)
            {
                if (!Officer.IsValid())
                {
                    isValid = false;
                }
            }

            if (Shareholder != null)
            {
                if (!Shareholder.IsValid())
                {
                    isValid = false;
                }
            }

            if (Signatory != null)
            {
                if (!Signatory.IsValid())
                {
                    isValid = false;
                }
            }

            return isValid;
        }
        #endregion

        #region méthodes

        public override void setPropertyChanged()
        {
            // Each handler re-raises a section change under the section's property name, e.g. any
            // change in Director raises "Director". The section setters don't move these handlers,
            // so they stay on whichever sections were set when this ran.
            if (AdministratorProperty != null) AdministratorProperty.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(AdministratorProperty_PropertyChanged);
            if (Director != null) Director.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(Director_PropertyChanged);
            if (Officer != null) Officer.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(Officer_PropertyChanged);
            if (Signatory != null) Signatory.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(Signatory_PropertyChanged);
            if (Shareholder != null) Shareholder.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(Shareholder_PropertyChanged);

            base.setPropertyChanged();
        }

        public override void removePropertyChanged()
        {
            // Removing with a new delegate works because delegates to the same method on the same
            // instance compare equal. Call this before replacing a section so the old one stops
            // raising changes here.
            if (AdministratorProperty != null) AdministratorProperty.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(AdministratorProperty_PropertyChanged);
            if (Director != null) Director.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(Director_PropertyChanged);
            if (Officer != null) Officer.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(Officer_PropertyChanged);
            if (Signatory != null) Signatory.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(Signatory_PropertyChanged);
            if (Shareholder != null) Shareholder.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(Shareholder_PropertyChanged);

            base.removePropertyChanged();
        }

        void Shareholder_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            NotifyPropertyChanged("Shareholder");
        }

        void Signatory_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            NotifyPropertyChanged("Signatory");
        }

        void Officer_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            NotifyPropertyChanged("Officer");
        }

        void Director_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            NotifyPropertyChanged("Director");
        }

        void AdministratorProperty_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            NotifyPropertyChanged("AdministratorProperty");
        }

        /// <summary>
        /// Administrateur des biens
        /// </summary>
        public JCCRACAdministratorProperty AdministratorProperty
        {
            get { return m_AdministratorProperty; }
            set
            {
                // The notification fires on every set, including assigning the same section again.
                if (m_AdministratorProperty != value)
                    m_AdministratorProperty = value;
                NotifyPropertyChanged("AdministratorProperty");
            }
        }

        /// <summary>
        /// Directeur
        /// </summary>
        public JCCRACDirector Director
        {
            get { return m_Director; }
            set
            {
                if (m_Director != value)
                    m_Director = value;
                NotifyPropertyChanged("Director");
            }
        }

        /// <summary>
        /// Dirigeant
        /// </summary>
        public JCCRACOfficer Officer
        {
            get { return m_Officer; }
            set
            {
                if (m_Officer != value)
                    m_Officer = value;
                NotifyPropertyChanged("Officer");
            }
        }

        /// <summary>
        /// Liste des Signataire
        /// </summary>
        public JCCRACSignatory Signatory
        {
            get { return m_Signatory; }
            set
            {
                if (m_Signatory != value)
                    m_Signatory = value;
                NotifyPropertyChanged("Signatory");
            }
        }

        /// <summary>
        /// Liste des actionnaires
        /// </summary>
        public JCCRACShareholder Shareholder
        {
            get { return m_Shareholder; }
            set
            {
                if (m_Shareholder != value)
                    m_Shareholder = value;
                NotifyPropertyChanged("Shareholder");
            }
        }

        public string AllFunctions
        {
            get
            {
                // Director wins: Officer's functions are used only when Director is null. Entries
                // are joined with no separator, e.g. "AD" and "PR" give "ADPR"; with neither
                // section set the result is empty.
                string toReturn = string.Empty;

                if (Director != null)
                {
                    // JEFunctions must be set on the chosen section; JCCRACDirector never fills it
                    // itself.
                    foreach (var funct in Director.JEFunctions)
                    {
                        toReturn += funct;
                    }
                }
                else if (Officer != null)
                {
                    foreach (var funct in Officer.JEFunctions)
                    {
                        toReturn += funct;
                    }
                }

                return toReturn;
            }
        }
        #endregion
    }
}
