using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Classes;
using OBVATO.Core.DataObjects;
using OBVATO.Core;
using OBVATO.Core.Utils;
using Newtonsoft.Json;

namespace OBVATO.SYRANOR
{
    /// <summary>
    /// Profile
    /// </summary>
    public class REQEnterpriseInfoProfile : REQObject
    {
        /// <summary>
        /// Backing list for Warnings; it is created lazily by the getter, so it can stay null until
        /// first read.
        /// </summary>
        private List<string> m_Warnings;

        /// <summary>
        /// EN : Class constructor
        /// </summary>
        public REQEnterpriseInfoProfile()
        {
        }

        /// <summary>
        /// EN : Gets or sets the enterprise number.
        /// </summary>
        public string NEQNumber
        {
            get;
            set;
        }
        
        /// <summary>
        /// EN : Gets or sets the list of sended errors
        /// </summary>
        public List<string> Errors
        {
            get;
            set;
        }

        /// <summary>
        /// EN : Gets or sets the date of data obtained
        /// </summary> 
        public DateTime DateofData
        {
            get;
            set;
        }

        /// <summary>
        /// EN : Gets or sets the name and new corporate names for the company
        /// </summary>
        public REQCorporateName CorporateName
        {
            get;
            set;
        }

        /// <summary>
        /// EN : Gets or sets the subject company 
        /// </summary>
        public string SubjectCompany
        {
            get;
            set;
        }
        
        /// <summary>
        /// EN : Gets or sets the source of the head office address
        /// </summary>
        public string HeadOfficeAddressSource
        {
            get;
            set;
        }

        /// <summary>
        /// Head office address; it may be null when the register gives none.
        /// </summary>
        public REQAddress HeadOfficeAddress
        {
            get;
            set;
        }

        /// <summary>
        /// EN : Gets or sets the mailing address source
        /// </summary>
        public string MailingAddressSource
        {
            get;
            set;
        }

        /// <summary>
        /// Mailing address; it may be null when the register gives none.
        /// </summary>
        public REQMailingAddress MailingAddress
        {
            get;
            set;
        }

        /// <summary>
        /// EN : Gets the registration date.
        /// </summary>
        public DateTime RegistrationDate
        {
            get;
            set;
        }

        /// <summary>
        /// EN : Gets the registration state.
        /// </summary>
        public string RegistrationStatus
        {
            get;
            set;
        }

        /// <summary>
        /// EN : Gets the registration activation date.
        /// </summary>
        public DateTime RegistrationActivationDate
        {
            get;
            set;
        }

        /// <summary>
        /// EN : Gets the enterprise end date.
        /// </summary>
        public DateTime? RegistrationEndDate
        {
            get;
            set;
        }

        /// <summary>
        /// EN: Gets the consigned date limited liability
        /// </summary>
        public string LegalEntitieConsigneLimitedResponsability
        {
            get;
            set;
        }

        /// <summary>
        ///EN: Gets the date limited responsibility
        /// </summary>
        public DateTime? LegalEntitieDateLimitedReesponsability
        {
            get;
            set;
        }

        /// <summary>
        /// EN : Gets the forme juridique
        /// </summary>
        public string LegalEntitie
        {
            get;
            set;
        }

        /// <summary>
        /// EN : Gets the creation date
        /// </summary>
        public REQIncorporationDate CreateDate
        {
            get;
            set;
        }

        /// <summary>
        /// EN : Gets the status legal form.
        /// </summary>
        public string LegalStatus
        {
            get;
            set;
        }

        /// <summary>
        /// EN : Gets the legal status of date.
        /// </summary>
        public string LegalStatusDate
        {
            get;
            set;
        }

        /// <summary>
        /// EN : Gets the place of incorporation.
        /// </summary>
        public string IncorporationPlace
        {
            get;
            set;
        }

        /// <summary>
        /// EN : Gets the act of incorporation.
        /// </summary>
        public string IncorporationAct
        {
            get;
            set;
        }

        /// <summary>
        /// EN : Gets the current act.
        /// </summary>
        public string CurrentAct
        {
            get;
            set;
        }

        /// <summary>
        /// EN: Gets the subject voluntarily or not.
        /// </summary>
        public string SubjectVoluntarily
        {
            get;
            set;
        }

        public string LegalDetails
        {
            get;
            set;
        }

        /// <summary>
        /// EN : Gets the date of the latest update.
        /// </summary>
        public DateTime? LastChangeDate
        {
            get;
            set;
        }

        /// <summary>
        /// EN : Gets the last date of the annual statement.
        /// </summary>
        public DateTime? LastAnnualDeclarationDate
        {
            get;
            set;
        }

        /// <summary>
        /// EN: Get end of fiscal year.
        /// </summary>
        public string EndAnnualDeclarationPeriod
        {
            get;
            set;
        }

        /// <summary>
        /// Key/value pairs for the end-of-period choices; the list is not created here, so it can
        /// be null.
        /// </summary>
        public List<KeyValuePair<string, string>> EndAnnualDeclarationPeriodList
        {
            get;
            set;
        }
        /// <summary>
        /// Gets the entreprise bankruptcy status 
        /// </summary>
        public bool Bankruptcy
        {
            get;
            set;
        }

        /// <summary>
        /// EN : Gets the list of links with other companies
        /// </summary>
        public List<REQLinkedEntreprise> LinkedEnterprises
        {
            get;
            set;
        }

        /// <summary>
        /// EN : Gets the list of transformations
        /// </summary>
        public List<JCCRACContinuationTransformation> ContinuationTransformation
        {
            get;
            set;
        }

        /// <summary>
        /// EN : Gets the continuation transformation date
        /// </summary>
        public DateTime? ContinuationTransformationDate
        {
            get;
            set;
        }

        /// <summary>
        /// EN : Gets the act transformation establishment
        /// </summary>
        public string ContinuationTransformationAct
        {
            get;
            set;
        }

        /// <summary>
        /// EN : Gets the place establishment continuation
        /// </summary>
        public string ContinuationTransformationPlace
        {
            get;
            set;
        }

        /// <summary>
        /// EN : Gets the liquidation or dissolution status
        /// </summary>
        public JCCRACLiquidationDissolution LiquidationDissolution
        {
            get;
            set;
        }

        /// <summary>
        /// EN: Gets the liquidation or dissolution date.
        /// </summary>
        public DateTime? LiquidationDissolutionDate
        {
            get;
            set;
        }

        /// <summary>
        /// EN : Gets the activity description
        /// </summary>
        public REQActivityInformation Activity
        {
            get;
            set;
        }
        /// <summary>
        /// EN : Gets the number of employee
        /// </summary>
        public char NbEmployee
        {
            // Single letter class from the register; NbEmployeeTxt turns it into display text.
            get;
            set;
        }

        /// <summary>
        /// EN : Get the Number of employee class. For UI purpose.
        /// </summary>
        public string NbEmployeeTxt
        {
            get
            {
                // Recomputed on every read from the current letter, so it never goes stale after
                // NbEmployee changes.
                return BTCRAC.getNumberOfEmployeeFromSYRANORLetter(this.NbEmployee);
            }
        }

        /// <summary>
        /// EN : Gets the status of the establishment C.U.A 
        /// </summary>
        public bool? HasCUA
        {
            get;
            set;
        }

        /// <summary>
        /// EN: Gets the list of the companies linked to the actors.
        /// </summary>
        public List<REQEntity> Entities { get; set; }

        /// <summary>
        /// EN: Gets the Partners associated company.
        /// </summary>
        public List<JCCRACPartner> Partners { get; set; }

        /// <summary>
        /// EN : Gets the list of the establishments
        /// </summary>
        public List<REQEtablishment> Establishments
        {
            get;
            set;
        }

        /// <summary>
        /// EN : Gets the list of document
        /// </summary>
        public List<JCCRACDocument> Documents
        {
            get;
            set;
        }

        /// <summary>
        /// EN : Gets the list of the archived documents.
        /// </summary>
        public List<JCCRACDocument> ArchivedDocuments
        {
            get;
            set;
        }

        /// <summary>
        /// EN : Gets the name list.
        /// </summary>
        public List<REQName> NameList
        {
            get;
            set;
        }

        /// <summary>
        /// EN : Gets the other names.
        /// </summary>
        public List<REQName> OtherNames
        {
            get;
            set;
        }

        /// <summary>
        /// EN : Gets the last updated date for names.
        /// </summary>
        public DateTime? NameDateMAJ
        {
            get;
            set;
        }
        /// <summary>
        /// EN : Gets whether errors were sent
        /// </summary>
        public bool HasError
        {
            // Null and empty both count as no error, so callers never need to null-check Errors
            // first.
            get { return this.Errors != null && this.Errors.Count > 0; }
        }



        /// <summary>
        /// EN: Gets if list has warnings.
        /// </summary>
        public bool HasWarning
        {
            get
            {
                // CheckWarnings skips warnings already present, so repeated reads of HasWarning do
                // not grow the list.
                this.CheckWarnings();
                return this.Warnings.Count > 0;
            }
        }

        /// <summary>
        /// EN: Gets the warnings.
        /// </summary>
        public List<string> Warnings
        {
            get
            {
                // Lazy creation means Warnings never returns null, even after a null was assigned
                // through the setter.
                if (this.m_Warnings == null)
                    this.m_Warnings = new List<string>();

                return this.m_Warnings;
            }
            set
            {
                this.m_Warnings = value;
            }
        }

        /// <summary>
        /// EN : Adds a warning when names have an invalid date format
        /// </summary>
        public void CheckWarnings()
        {
            // Null lists are skipped. At most one warning is added per list, because the loop
            // breaks on the first bad name.
            if (this.NameList != null)
            {
                foreach (REQName name in this.NameList)
                {
                    if (name.InvalidDateFormatBySYRANOR)
                    {
                        if (!this.Warnings.Contains("Invalide format de date pour les noms utilisés"))
                            this.Warnings.Add("Invalide format de date pour les noms utilisés");
                        break;
                    }
                }
            }

            if (this.OtherNames != null)
            {
                foreach (REQName name in this.OtherNames)
                {
                    if (name.InvalidDateFormatBySYRANOR)
                    {
                        if (!this.Warnings.Contains("Invalide format de date pour les autres noms"))
                            this.Warnings.Add("Invalide format de date pour les autres noms");
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// EN : Get the REQNewEntity Corresponding to the actor ID
        /// </summary>
        /// <param name="identifier">Actor Identifier.</param>
        /// <returns>REQ Entity.</returns>
        public REQEntity GetCorrespondingEntity(string identifier)
        {
            // A null or empty identifier returns null before Entities is touched. Otherwise
            // Entities must not be null, and matching uses ActorId.ToString() compared exactly
            // with identifier.
            return string.IsNullOrEmpty(identifier) ? null : this.Entities.FirstOrDefault(x => x.ActorId.ToString() == identifier);
        }
    }
}
