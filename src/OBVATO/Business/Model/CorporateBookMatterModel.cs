using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using OBVATO.Core.DataObjects;
using OBVATO.Utilities;
using OBVATO.RENBEDOR;
using OBVATO.RENBEDOR.BusinessTool;
using OBVATO.Core;
using OBVATO.Core.BusinessTools;

namespace OBVATO.Business.Model
{
    /// <summary>
    /// Model for the corporate book matter data.
    /// </summary>
    public class CorporateBookMatterModel : MatterModel
    {
        #region attributes

        /// <summary>
        /// Cached cast of Data. It is reset in DetachData.
        /// </summary>
        private CorporateBookMatter m_CorporateBookMatter;
        #endregion

        #region constructors

        /// <summary>
        /// Constructs a new instance of the CorporateBookMatterModel class
        /// using a CorporateBookMatter object.
        /// </summary>
        /// <param name="matter">Corporate book matter object to work with.</param>
        public CorporateBookMatterModel(CorporateBookMatter matter) : base(matter)
        {
        }
        #endregion

        #region properties

        /// <summary>
        /// Gets or sets the moral actor of the corporate book matter.
        /// </summary>
        public int ForActorId
        {
            // These accessors dereference CorporateBookMatter with no null check, so Data must be
            // a CorporateBookMatter while they are in use.
            get { return CorporateBookMatter.ForActorId; }
            set
            {
                if (CorporateBookMatter.ForActorId != value)
                {
                    CorporateBookMatter.ForActorId = value;
                    NotifyPropertyChanged("ForActorId");
                    // ForActorName is derived from the actor, so it is notified together with the
                    // id.
                    NotifyPropertyChanged("ForActorName");
                }
            }
        }

        /// <summary>
        /// Gets the moral actor name of the corporate book matter.
        /// </summary>
        public string ForActorName
        {
            get
            {
                MoralActor actor = CorporateBookMatter.ForActor;
                return actor != null ? actor.DisplayName : string.Empty;
            }
        }

        /// <summary>
        /// Gets if the moral actor is registered ontario.
        /// </summary>
        public bool IsOntarioRegistered
        {
            // Loads the actor on every read. Returns false when the id is not positive, when the
            // actor is not a moral actor, or when the actor has no Ontario enterprise number.
            get
            {
                if (this.CorporateBookMatter.ForActorId > 0)
                {
                    MoralActor moralActor = ActorCreator.Instance.Create(this.CorporateBookMatter.ForActorId,
                        this.Context) as MoralActor;
                    if (moralActor != null)
                    {
                        return moralActor.IdNumbers.Any(x => x.Descriptor.SystemId ==
                            MoralActorIdNumbersSystemIds.OntarioEnterpriseNumber);
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Gets or sets the published file definition id of the corporate book matter.
        /// </summary>
        public int? PublishedFileDefinitionId
        {
            get { return CorporateBookMatter.PublishedFileDefinitionId; }
            set
            {
                if (CorporateBookMatter.PublishedFileDefinitionId != value)
                {
                    CorporateBookMatter.PublishedFileDefinitionId = value;
                    NotifyPropertyChanged("PublishedFileDefinitionId");
                    NotifyPropertyChanged("PublishedFileDefinitionName");
                }
            }
        }

        /// <summary>
        /// Gets the published file definition name of the corporate book matter.
        /// </summary>
        public string PublishedFileDefinitionName
        {
            // Prefers the name localized for the model's language and falls back to the plain
            // Name. Both a null id and an id of zero give an empty string.
            get
            {
                if (this.PublishedFileDefinitionId.GetValueOrDefault(0) != 0)
                {
                    FileDefinition fileDefinition = FileDefinitionCreator.Instance.Create(
                        this.PublishedFileDefinitionId.Value, this.Context);
                    if (fileDefinition != null)
                    {
                        string languageCode = this.Language.Code;
                        return fileDefinition.LocalizableName != null
                               && fileDefinition.LocalizableName.Values.ContainsKey(languageCode)
                                   ? fileDefinition.LocalizableName.Values[languageCode]
                                   : fileDefinition.Name;
                    }
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Gets or sets the selected log books ids of the corporate book matter.
        /// </summary>
        public int[] CheckedRegisterIds
        {
            // The setter compares array references rather than contents, so assigning a new array
            // with equal ids still raises a notification.
            get { return CorporateBookMatter.CheckedRegisterIds; }
            set
            {
                if (CorporateBookMatter.CheckedRegisterIds != value)
                {
                    CorporateBookMatter.CheckedRegisterIds = value;
                    NotifyPropertyChanged("CheckedRegisterIds");
                }
            }
        }

        /// <summary>
        /// Sends a data extract request to the the Online Enterprise Registry (OLER) service.
        /// This method also build and send the JCESC result object.
        /// </summary>
        /// <param name="RENBEDORClient">RENBEDOR client object to use.</param>
        /// <returns>A JCESCResult object representing the result of the request.</returns>
        public JCESCResult SendDataExtract(OBVATO.RENBEDOR.RENBEDOR RENBEDORClient)
        {
            // Returns null when there is no client or when the actor is not a moral actor. In that
            // case no request is sent.
            if (RENBEDORClient == null) return null;
            MoralActor actor = ActorCreator.Instance.Create(this.CorporateBookMatter.ForActorId, this.Context) as MoralActor;
            if (actor != null)
            {
                return BTInitialReturn.SubmitDataExtract(actor, this.CorporateBookMatter.Id, RENBEDORClient, Context);
            }
            return null;
        }

        /// <summary>
        /// Gets or sets the Legal Form of the corporate book matter.
        /// </summary>
        public int LegalFormId
        {
            get { return CorporateBookMatter.LegalFormId; }
            set
            {
                if (CorporateBookMatter.LegalFormId != value)
                {
                    CorporateBookMatter.LegalFormId = value;
                    NotifyPropertyChanged("LegalFormId");
                    NotifyPropertyChanged("LegalFormName");
                }
            }
        }
        /// <summary>
        /// Gets the Legal Form name of the corporate book matter.
        /// </summary>
        public LocalizableString LegalFormName
        {
            // Looked up on every read. An id of zero is passed through as it stands.
            get { return LocalizableStringManager.Instance.GetLocalizableString("corpo_legal_form", LegalFormId, Context, false); }
        }

        /// <summary>
        /// Gets or sets the Legal System Id of the corporate book matter.
        /// </summary>
        public int CurrentLegalSystemId
        {
            get { return CorporateBookMatter.CurrentLegalSystemId; }
            set
            {
                if (CorporateBookMatter.CurrentLegalSystemId != value)
                {
                    CorporateBookMatter.CurrentLegalSystemId = value;
                    NotifyPropertyChanged("CurrentLegalSystemId");
                    NotifyPropertyChanged("CurrentLegalSystemName");
                }
            }
        }
        /// <summary>
        /// Gets the Legal System infos of the corporate book matter.
        /// </summary>
        public LocalizableString CurrentLegalSystemName
        {
            get { return LocalizableStringManager.Instance.GetLocalizableString("corpo_legal_system", CurrentLegalSystemId, Context, false); }
        }

        #endregion

        #region methods

        /// <summary>
        /// Lazily casts Data. It is null when the data is of another type.
        /// </summary>
        protected CorporateBookMatter CorporateBookMatter
        {
            get
            {
                if (m_CorporateBookMatter == null)
                {
                    m_CorporateBookMatter = Data as CorporateBookMatter;
                }
                return m_CorporateBookMatter;
            }
        }

        /// <summary>
        /// Only the actor-related properties are announced here. The legal form, legal system,
        /// published file and register properties are not.
        /// </summary>
        protected override void AttachData()
        {
            base.AttachData();

            NotifyPropertyChanged("ForActorId");
            NotifyPropertyChanged("ForActorName");
            NotifyPropertyChanged("IsOntarioRegistered");
        }

        protected override void DetachData()
        {
            base.DetachData();
            m_CorporateBookMatter = null;
        }

        /// <summary>
        /// IsNew must be captured before base.Save, because after a successful save the data
        /// presumably no longer reports itself as new.
        /// </summary>
        public override OBVATO.Core.DataObjects.Status Save()
        {
            bool isNew = Data.IsNew;
            OBVATO.Core.DataObjects.Status status = OBVATO.Core.DataObjects.Status.Error;

            status = base.Save();

            // Defaults are applied only on the first successful save of a new matter, never on
            // later saves.
            if (status == OBVATO.Core.DataObjects.Status.Ok && isNew)
                SetDefaultCorporationInfoProperties(this.ForActorId);

            return status;
        }

        protected override void InitializeValidationManager()
        {
            base.InitializeValidationManager();
            ValidationManager.Register("ForActorId", ValidateForActorId);
            ValidationManager.Register("LegalFormId", ValidateLegalFormId);
            ValidationManager.Register("CurrentLegalSystemId", ValidateCurrentLegalSystemId);
        }

        //The data validation methods
        private void ValidateForActorId(ValidationResult result)
        {
            if (CorporateBookMatter != null)
            {
                CorporateBookMatter.ValidateForActor(result);
            }
        }

        /// <summary>
        /// A legal form is required only while the matter is new. Existing matters with an id of
        /// zero still pass validation.
        /// </summary>
        private void ValidateLegalFormId(ValidationResult result)
        {
            if (CorporateBookMatter != null && CorporateBookMatter.IsNew && this.LegalFormId == 0)
            {
                result.ErrorMessage = CoreStrings.ErrorLegalFormNotDefined;
            }
        }

        private void ValidateCurrentLegalSystemId(ValidationResult result)
        {
            if (CorporateBookMatter != null && CorporateBookMatter.IsNew && this.CurrentLegalSystemId == 0)
            {
                result.ErrorMessage = CoreStrings.ErrorLegalSystemNotDefined;
            }
        }

        /// <summary>
        /// Fills in missing corporation info for the actor. Each First call throws if the expected
        /// entry is absent from its list.
        /// </summary>
        private void SetDefaultCorporationInfoProperties(int actorId)
        {
            // Get the auto generated data
            Core.Corporate.DataObjects.CorporationInfo corpoInfo = BTCorpo.GetCorpoInfoFromActorId(actorId, Context);

            // The first number of employees
            LocalizableStringList numberEmployees = LocalizableStringManager.Instance.GetStringList("corpo_number_employees", Context);
            // The number of employees is overwritten unconditionally, unlike the other fields,
            // which are set only when empty.
            corpoInfo.NumberEmployees = numberEmployees.First(x => x.SystemId == 1);

            // The first corporation type
            LocalizableStringList corporationType = LocalizableStringManager.Instance.GetStringList("corporation_type", Context);
            if (corpoInfo.CorporationType == null && corporationType != null)
                corpoInfo.CorporationType = corporationType.First(x => x.SystemId == 0);

            // Legal Form
            if (!corpoInfo.LegalFormLSId.HasValue || corpoInfo.LegalFormLSId.Value == 0)
            {
                LocalizableStringList LegalForms = LocalizableStringManager.Instance.GetStringList("corpo_legal_form", this.Context);
                if (this.LegalFormId == 0)
                {
                    corpoInfo.LegalForm = LegalForms.First(x => x.SystemId == 0);
                }
                else
                {
                    corpoInfo.LegalForm = LegalForms.First(x => x.Id == this.LegalFormId);
                }
            }

            // If the client is in ONTARIO, by default, we set the the CurrenLegalSystem and InitialLegalSystem to ONTARIO 
            InfoBureau infoBureau = Context.GetCurrentInfoBureau();
            // The legal-system defaults are set only when the office address is a North American
            // address with a division; the defaults are saved in every case.
            if (infoBureau.AddressRef is NorthAmericanAddress
                && (infoBureau.AddressRef as NorthAmericanAddress).Division != null)
            {
                string divisionAbbreviation = (infoBureau.AddressRef as NorthAmericanAddress).Division.Abbreviation.ToLower();
                LocalizableStringList stringList = LocalizableStringManager.Instance.GetStringList("corpo_legal_system", Context);
                LocalizableStringList stringList2 = LocalizableStringManager.Instance.GetStringList("corpo_legal_system", Context);
                // Both sides are lowercased, so "on", "On" and "ON" all match.
                if (divisionAbbreviation == "ON".ToLower())
                {

                    // An existing current legal system is kept. Otherwise the matter's chosen
                    // system is used, or the entry with SystemId 7 for Ontario and SystemId 0
                    // elsewhere.
                    if (corpoInfo.CurrentLegalSystem == null)
                    {
                        if (this.CurrentLegalSystemId == 0)
                        {
                            corpoInfo.CurrentLegalSystem = stringList2.First(x => x.SystemId == 7);
                        }
                        else
                        {
                            corpoInfo.CurrentLegalSystem = stringList2.First(x => x.Id == this.CurrentLegalSystemId);

                        }

                    }

                }
                else
                {

                    if (corpoInfo.CurrentLegalSystem == null)
                    {
                        if (this.CurrentLegalSystemId == 0)
                        {
                            corpoInfo.CurrentLegalSystem = stringList2.First(x => x.SystemId == 0);
                        }
                        else
                        {
                            corpoInfo.CurrentLegalSystem = stringList2.First(x => x.Id == this.CurrentLegalSystemId);
                        
                        }

                    }
                }

                // The initial legal system defaults to the current one, so the two match on a
                // newly created corporation.
                if (corpoInfo.IntialLegalSystem == null)
                {
                    corpoInfo.IntialLegalSystem = corpoInfo.CurrentLegalSystem;
                }
            }

            corpoInfo.Save();
        }
        #endregion

    }
}
