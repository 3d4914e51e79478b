/*
 * Holds a proposed corporation name and checks it through validation rules that are registered per
 * property. Whether the name is an Ontario numbered corporation decides which rule applies. When
 * it is numbered, the identification name must contain a legal ending. Otherwise an English name
 * is required, and so is a French name when the filing is bilingual. Setting
 * IsOntarioNumberedCorporation to true clears the English and French names and turns Bilingual
 * off, so the name-based rules no longer apply.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Strings;

namespace OBVATO.RENBEDOR
{
    public class JCESCCorporationName : JCESCObject
    {
        string m_CorporationNameEnglish = null;
        string m_CorporationNameFrench = null;
        string m_CorporationIdentificationName = null;
        bool m_Bilingual = false;
        bool m_IsOntarioNumberedCorporation = false;
        string m_CorporationNameType;

        /// <summary>
        /// Calls the base first, then ties each validator to the property name under which its
        /// error is reported.
        /// </summary>
        protected override void InitializeValidationManager()
        {
            base.InitializeValidationManager();
            ValidationManager.Register("CorporationNameFrench", new ValidationRuleMethod(this.ValidateCorporationNameFrench));
            ValidationManager.Register("CorporationNameEnglish", new ValidationRuleMethod(this.ValidateCorporationNameEnglish));
            
        }

        /// <summary>
        /// The length limit covers the English and French names together: 80 + 31 = 111 characters
        /// fails, and a null French name counts as 0.
        /// </summary>
        void ValidateCorporationNameEnglish(ValidationResult result)
        {
            if (this.IsOntarioNumberedCorporation == true)
            {
                // The check is a case-sensitive substring test. "1234567 Ontario Limited" passes
                // on "Limited", but "Acme corp" fails because "Corp." needs a capital C and a
                // period.
                if (string.IsNullOrEmpty(CorporationIdentificationName) || !CorporationIdentificationNameList.Any(s => CorporationIdentificationName.Contains(s)))
                {
                    // The error lists every accepted ending, one per line.
                    result.ErrorMessage = String.Format(RENBEDORStrings.CorporationNameMustHaveWord, string.Join( Environment.NewLine, CorporationIdentificationNameList));
                }
            }
            else
            {
                if (string.IsNullOrEmpty(this.CorporationNameEnglish))
                {
                    result.ErrorMessage = RENBEDORStrings.CorporationNameEnglish + " " + RENBEDORStrings.IsMandatory;
                }
                else if (this.CorporationNameEnglish.Length + (this.CorporationNameFrench ?? string.Empty).Length > 110)
                {
                    // The length error is reported against the English property only, even when
                    // the French name causes it.
                    result.ErrorMessage = string.Format(RENBEDORStrings.StringLengthError, RENBEDORStrings.CorporationName, 1, 110);
                }
            }
        }

        void ValidateCorporationNameFrench(ValidationResult result)
        {
            // A French name is required only for bilingual names that are not numbered
            // corporations. Numbered corporations skip this rule, and their setter also clears
            // Bilingual.
            if (this.IsOntarioNumberedCorporation == false && this.Bilingual )
            {
                if (string.IsNullOrEmpty(this.CorporationNameFrench))
                {
                    result.ErrorMessage = RENBEDORStrings.CorporationNameFrench + " " +RENBEDORStrings.IsMandatory;
                }
            }
        }
        public string CorporationNameEnglish
        {
            get { return m_CorporationNameEnglish; }
            set
            {
                if (m_CorporationNameEnglish != value)
                {
                    m_CorporationNameEnglish = value;
                    NotifyPropertyChanged("CorporationNameEnglish");
                }
            }
        }
        public string CorporationNameFrench
        {
            get { return m_CorporationNameFrench; }
            set
            {
                if (m_CorporationNameFrench != value)
                {
                    m_CorporationNameFrench = value;
                   NotifyPropertyChanged("CorporationNameFrench");
                }
            }
        }
        public string CorporationIdentificationName
        {
            get { return m_CorporationIdentificationName; }
            set
            {
                if (m_CorporationIdentificationName != value)
                {
                    m_CorporationIdentificationName = value;
                    NotifyPropertyChanged("CorporationIdentificationName");
                }
            }
        }
        public bool Bilingual
        {
            get { return m_Bilingual; }
            set
            {
                if (m_Bilingual != value)
                {
                    m_Bilingual = value;
                    NotifyPropertyChanged("Bilingual");
                }
            }
        }
        /// <summary>
        /// Read-only and null until IsOntarioNumberedCorporation is first set. The setter then
        /// fills it with one of two display labels.
        /// </summary>
        public string CorporationNameType
        {
            get { return m_CorporationNameType; }
        }
        public bool IsOntarioNumberedCorporation
        {
            get { return m_IsOntarioNumberedCorporation; }
            set
            {
                // The flag is stored before the names are cleared, so any handler reacting to
                // those changes already sees the corporation as numbered.
                m_IsOntarioNumberedCorporation = value;
                if (value == true)
                {
                    m_CorporationNameType = "Ontario Numbered Corporation";
                    // The names are cleared through their public setters, so each raises its own
                    // change event when it was not already empty.
                    this.CorporationNameEnglish = string.Empty;
                    this.CorporationNameFrench = string.Empty;
                    this.Bilingual = false;
                }
                else
                {
                    m_CorporationNameType = "Corporation Name";
                }
                // Both events fire on every set, even when the flag keeps its value.
                NotifyPropertyChanged("CorporationNameType");
                NotifyPropertyChanged("IsOntarioNumberedCorporation");
            }
        }

        /// <summary>
        /// A new list is built on each read, so changes made by callers are not kept. The English
        /// validator reads it twice, once to match and once to format the message.
        /// </summary>
        public List<string> CorporationIdentificationNameList
        {
            get
            {
                return new List<string>() { "Limited", "Limitee", "Ltd.", "Ltee", "Incorporated", "Incorporee", "Inc.", "Corporation", "Corp." };
            }
        }

        public bool CheckIfNameAvailable
        {
            get
            {
                // Returns true for every name, with no lookup.
                return true;
            }
        }
    }
}
