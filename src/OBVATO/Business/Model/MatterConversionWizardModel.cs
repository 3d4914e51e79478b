/*
 * Drives a three-step wizard that converts an existing matter to another matter type. Step 0 needs
 * NewMatterType; it builds a working MatterModel for a new matter of that type, seeded from the
 * original matter, and pre-fills reference persons. Step 1 validates those persons and assigns
 * language and the related actor. Step 2 drops placeholder persons, numbers the working matter,
 * copies its fields back onto the original and changes the original's type through BTMatter, so
 * the original matter is the one converted. ExecuteNext runs the step for CurrentStepIndex and
 * advances only when that step succeeds.
 */
using OBVATO.Classes;
using OBVATO.Core;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace OBVATO.Business.Model
{
    public class MatterConversionWizardModel : WizardBaseModel
    {
        #region Members

        /// <summary>
        /// The type chosen for the conversion, which every step reads. It is distinct from
        /// m_MatterType, which only affects navigation.
        /// </summary>
        private ClassificationItem m_NewMatterType;

        protected Context m_Context;
        protected List<ClassificationItem> m_MatterTypeList;
        protected MatterModel m_MatterModel;
        /// <summary>
        /// Preset type given to a constructor; when set, CanNavigateTo keeps the user from
        /// returning to step 0.
        /// </summary>
        protected ClassificationItem m_MatterType;
        /// <summary>
        /// Optional actor used as client or supplier and as the source of responsible and
        /// respondent ids when default reference persons are added; without a value, those entries
        /// get ActorId 0.
        /// </summary>
        protected int? m_FromActorId;
        protected int m_OriginalMatterId;
        protected Matter m_OriginalMatter;

        #endregion

        #region Constructors

        public MatterConversionWizardModel( Context context, int originalMatterId, int? convertToTypeSystemId = null)
        {
            System.Diagnostics.Debug.Assert(context != null, "Context cannot be null");
            m_Context = context;
            // A system id that is null, 0 or negative leaves the preset type null, so navigating
            // back to the type step stays possible.
            m_MatterType = (convertToTypeSystemId.GetValueOrDefault() > 0) ? BTMatter.GetMatterTypeFromSystemId(convertToTypeSystemId.GetValueOrDefault(), context)
                                                                               : null;
            m_OriginalMatterId = originalMatterId;
        }
        public MatterConversionWizardModel( Context context, int originalMatterId, ClassificationItem matterType = null)
        {
            System.Diagnostics.Debug.Assert(context != null, "Context cannot be null");
            m_Context = context;
            m_MatterType = matterType;            
            m_OriginalMatterId = originalMatterId;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Fails without a chosen type or when no model results, which keeps the wizard on step 0.
        /// Reference persons are added only after the model is assigned, because
        /// AddDefautReferencePerson reads it through the MatterModel property.
        /// </summary>
        public bool ExecuteFirstStep()
        {
            if (NewMatterType == null)
                return false;
            MatterModel = CreateMatterModel();
            if (MatterModel == null)
                return false;
            AddDefautReferencePerson();
            return true;
        }

        public bool ExecuteSecondStep()
        {
            // Language and the related actor are assigned only after the reference persons pass
            // validation; a failure keeps the wizard on this step.
            if (!ValidatePersonReferences())
                return false;
            AssignLanguageToMatter();
            AssignRelatedTo();            
            return true;
        }

        public bool ExecuteThirdStep()
        {
            // Order matters here. Placeholders with ActorId 0 are removed before the intervenors
            // are copied back, and SetNextNumber runs before the copy so the original receives the
            // new number. Only then is the original's type changed; any status other than ccSaveOk
            // keeps the wizard on this step.
            RemoveDefaultEmptyIntervenor();
            MatterModel.SetNextNumber();
            UpdateOriginalMatterFromNewMatter(MatterModel.GetMatter(), OriginalMatter);
            var status = BTMatter.ChangeMatterType(OriginalMatter, Context, NewMatterType);
            if (status != Status.ccSaveOk)
                return false;
            return true;
        }

        public override bool ExecuteNext()
        {
            bool success = true;
            // Indices 0 to 2 match the order set in InitializeSteps. Any other index runs nothing
            // and still advances, since success stays true.
            switch (CurrentStepIndex)
            {
                case 0:
                    success = ExecuteFirstStep();
                    break;
                case 1:
                    success = ExecuteSecondStep();
                    break;
                case 2:
                    success = ExecuteThirdStep();
                    break;
            }
            //  Passer à l'étape suivante
            if (success)
                base.ExecuteNext();

            return success;
        }

        public override bool CanExecuteNext()
        {
            return true;
        }

        public override bool CanExecutePrevious()
        {
            return false;
        }

        public override bool ExecuteFinish()
        {
            // Returns true only on step 0 and performs no conversion itself.
            if (CurrentStepIndex == 0)
                return true;
            else
                return false;
        }

        public override bool CanExecuteFinish()
        {
            // Finish is offered only once the wizard has left the type step.
            return (CurrentStepIndex > 0);
        }

        public override bool CanNavigateTo(int stepIndex)
        {
            // A step is reachable only if the base allows it and it is the current or an earlier
            // step. Step 0 is also barred when a type was preset: with a preset type and
            // CurrentStepIndex 2, steps 1 and 2 are reachable but 0 is not.
            return base.CanNavigateTo(stepIndex) &&
                stepIndex <= CurrentStepIndex &&
                (m_MatterType == null || stepIndex != 0);
        }

        public string GetErrorMsg(int errorLevel = 0)
        {
            // Delegates to the matter model and returns an empty string until step 0 has created
            // one.
            string strErr = string.Empty;
            if (MatterModel != null)
            {
                strErr = MatterModel.GetErrorMsg(errorLevel);
            }
            return strErr;
        }
        #endregion

        #region Properties

        public Context Context
        {
            get { return m_Context; }
        }

        
        public Matter OriginalMatter
        {
            get
            {
                // Loaded once on first use; an id of 0 leaves it null.
                if ((m_OriginalMatter == null) && (m_OriginalMatterId != 0))
                {
                    m_OriginalMatter = Singleton<MatterCreator>.Instance.Create(m_OriginalMatterId, Context);
                }
                return m_OriginalMatter;
            }
        }
        public int OriginalMatterId
        {
            get { return m_OriginalMatterId; }
        }
        /// <summary>
        /// Both derived values fall back to 0 or an empty string when no type is chosen.
        /// </summary>
        public int NewMatterTypeSystemId { get { return (NewMatterType != null) ? BTMatter.GetMatterTypeSystemId(NewMatterType) : 0; } }
        public string NewMatterTypeName { get { return (NewMatterType != null) ? NewMatterType.Value.Value : ""; } }

        //  Le type de matière visé avant la conversion
        public ClassificationItem NewMatterType
        {
            get
            {
                return m_NewMatterType;
            }
            set
            {
                if (m_NewMatterType != value)
                {
                    m_NewMatterType = value;
                    NotifyPropertyChanged("NewMatterType");
                    // NewMatterTypeName is derived from this value, so its change is announced
                    // too.
                    NotifyPropertyChanged("NewMatterTypeName");
                }
            }
        }

        //  Liste des types de matières converties
        public List<ClassificationItem> MatterTypeList
        {
            get
            {
                if (m_MatterTypeList == null)
                {                   
                    // Fetched once and cached for the life of the wizard.
                    m_MatterTypeList = BTMatter.GetMatterTypeList(m_Context, 3);
                }
                return m_MatterTypeList;
            }
        }

        public MatterModel MatterModel
        {
            get { return m_MatterModel; }
            set
            {
                if (m_MatterModel != value)
                {
                    m_MatterModel = value;
                    NotifyPropertyChanged("MatterModel");
                }
            }
        }

        #endregion

        #region Private

        //  Methodes

        protected override void InitializeSteps()
        {
            // The order here defines the indices ExecuteNext switches on: type, reference persons,
            // then information.
            Steps.Add(new WizardStepModel(ModelStrings.MatterWizType));
            Steps.Add(new WizardStepModel(ModelStrings.MatterWizRefActor));
            Steps.Add(new WizardStepModel(ModelStrings.MatterWizInfo));
        }

        protected virtual MatterModel CreateMatterModel()
        {
            // The new matter only serves as the wizard's working matter;
            // InitializeMatterFromOriginal seeds it, so the user edits the original's values under
            // the new type.
            Matter matter = BTMatter.CreateMatter(NewMatterType, m_Context, null);
            InitializeMatterFromOriginal(matter, OriginalMatter);
            MatterModel matterModel = MatterModel.Create(matter, true);
            matterModel.DisableMatterCustomMetaDataValidation = true;
            return matterModel;

        }

        private bool ValidatePersonReferences()
        {
            //  Le modèle est invalide s'il manque au moins une personne intervenue
            if (MatterModel != null)
            {
                bool valid = true;
                var validationManager = MatterModel.ValidationManager;
                // True when the reference person group validates, or when the validator holds no
                // errors at all; the collection's own IsValid check can still turn it false.
                valid = validationManager.Validate("ReferencePersonCollectionModel") || !validationManager.HasErrors;
                if (!MatterModel.ReferencePersonCollectionModel.IsValid())
                    valid = false;
            return valid;
            }
            else
                return false;
        }

        private bool ValidateIntervenors()
        {
            if (MatterModel != null)
            {
                // Returns false when no model exists; otherwise returns the intervenor
                // collection's own validity.
                return MatterModel.IntervenorCollectionModel.IsValid();
            }
            else
                return false;
        }

        protected virtual void AddDefautReferencePerson()
        {
            if (MatterModel == null)
                return;
            CoreModule coreModule = CoreModule.GetCoreModule(Context);
            // Roles are those available for the new matter's type and its external flag; each
            // default person below is added only if its role appears in this list.
            List<ClassificationItem> roles = BTIntervenor.GetReferencePersonRoles(Context, MatterModel.TypeSystemId, MatterModel.IsExternal);
            ReferencePersonCollectionModel referencePersons = this.MatterModel.ReferencePersonCollectionModel;
            int responsibleId = 0;
            int respondantId = 0;
            //  Ajouter les rôles 'responsable' et 'répondant' si applicable
            if (MatterModel.TypeSystemId == 14)
            {
                if (coreModule.GetManageSuppliers())
                {
                    SupplierBO supplierBO = null;
                    if (m_FromActorId.HasValue)
                    {
                        // The responsible and respondent ids come from the supplier record of
                        // m_FromActorId when one exists; otherwise they stay 0.
                        supplierBO = BTActor.GetSupplierBO(Singleton<ActorCreator>.Instance.Create(m_FromActorId.Value, Context), false);
                        if (supplierBO != null)
                        {
                            if (supplierBO.ResponsibleId.HasValue)
                                responsibleId = supplierBO.ResponsibleId.Value;
                            if (supplierBO.RespondentId.HasValue)
                                respondantId = supplierBO.RespondentId.Value;
                        }
                    }
                    var role = roles.FirstOrDefault(x => x.SystemId == IntervenorRoleSystemIds.Supplier);
                    if (role != null)
                        referencePersons.Add(
                            new IntervenorCollectionItemModel(new Intervenor(this.Context) { ActorId = m_FromActorId.HasValue ? m_FromActorId.Value : 0, RoleId = role.Id }));
                    role = roles.FirstOrDefault(x => x.SystemId == IntervenorRoleSystemIds.SupplierResponsible);
                    if (role != null)
                        referencePersons.Add(
                            new IntervenorCollectionItemModel(new Intervenor(this.Context) { ActorId = responsibleId, RoleId = role.Id }));
                }
            }
            else 
            {
                if (coreModule.GetManageClients())
                {
                    ClientBO clientBO = null;
                    if (m_FromActorId.HasValue)
                    {
                        // Same as the supplier path, but the ids come from the actor's client
                        // record.
                        clientBO = BTActor.GetClientBO( Singleton<ActorCreator>.Instance.Create(m_FromActorId.Value, Context), false);
                        if (clientBO != null)
                        {
                            if (clientBO.ResponsibleId.HasValue)
                                responsibleId = clientBO.ResponsibleId.Value;
                            if (clientBO.RespondentId.HasValue)
                                respondantId = clientBO.RespondentId.Value;
                        }
                    }
                    var role = roles.FirstOrDefault(x => x.SystemId == IntervenorRoleSystemIds.Client);
                    if (role != null)
                        referencePersons.Add(
                            new IntervenorCollectionItemModel(new Intervenor(this.Context) { ActorId = m_FromActorId.HasValue ? m_FromActorId.Value : 0, RoleId = role.Id }));
                    role = roles.FirstOrDefault(x => x.SystemId == IntervenorRoleSystemIds.ClientResponsible);
                    if (role != null)
                        referencePersons.Add(
                            new IntervenorCollectionItemModel(new Intervenor(this.Context) { ActorId = responsibleId, RoleId = role.Id }));
                }
                else
                {
                    // Without client management, one entry is added for every available role
                    // listed in ClientsRoleIds, each pointing at m_FromActorId or 0.
                    var validRoles = from x in roles
                                     where IntervenorRoleSystemIds.ClientsRoleIds.Contains(x.SystemId)
                                     select x;
                    foreach (var role in validRoles)
                        referencePersons.Add(
                            new IntervenorCollectionItemModel(new Intervenor(this.Context) { ActorId = m_FromActorId.HasValue ? m_FromActorId.Value : 0, RoleId = role.Id }));
                }
            }
            

            // These two roles are added on every path, even when supplier management is off. With
            // no from-actor, client management on and all roles present, the result is four
            // entries, all with ActorId 0; they act as placeholders for the user to fill, and step
            // 2 removes any left empty.
            var roleRespon = roles.FirstOrDefault(x => x.SystemId == IntervenorRoleSystemIds.MatterResponsible);
            if (roleRespon != null)
                referencePersons.Add(
                    new IntervenorCollectionItemModel(new Intervenor(this.Context) { ActorId = responsibleId, RoleId = roleRespon.Id }));
            var roleRespond = roles.FirstOrDefault(x => x.SystemId == IntervenorRoleSystemIds.ClientRespondant);
            if (roleRespond != null)
                referencePersons.Add(
                    new IntervenorCollectionItemModel(new Intervenor(this.Context) { ActorId = respondantId, RoleId = roleRespond.Id }));
        }

        private void RemoveDefaultEmptyIntervenor()
        {
            if (MatterModel == null)
                return;
            // ToList takes a snapshot first, so entries can be removed from the collection without
            // changing it while it is being enumerated.
            var list = this.MatterModel.ReferencePersonCollectionModel.Where( x => x.ActorId == 0).ToList();
            foreach (var intervenor in list)
            {
                this.MatterModel.ReferencePersonCollectionModel.Remove(intervenor);
            }
        }

        private void AssignLanguageToMatter()
        {
            if (MatterModel == null)
                return;
            // Replaces the language copied from the original matter with the default computed for
            // the new matter.
            MatterModel.Language = BTMatter.GetDefaultLanguage(MatterModel.GetData() as Matter);
        }

        private void AssignRelatedTo()
        {
            // A related actor is recorded only on a CorporateBookMatterModel, and only when
            // m_FromActorId has a value.
            if (m_FromActorId.HasValue && MatterModel is CorporateBookMatterModel)
            {
                var corporateBook = MatterModel as CorporateBookMatterModel;
                corporateBook.ForActorId = m_FromActorId.Value;
            }
        }

        private void  InitializeMatterFromOriginal(Matter newMatter, Matter originalMatter )
        {
            newMatter.Number = originalMatter.Number;
            newMatter.Description = originalMatter.Description;
            newMatter.FixedPriceAmount = originalMatter.FixedPriceAmount;
            // The original's intervenors are appended to whatever the new matter already holds.
            newMatter.Intervenors.AddRange(originalMatter.Intervenors);
            newMatter.Language = originalMatter.Language;
            newMatter.PricingModeSystemId = originalMatter.PricingModeSystemId;
        }

        private void UpdateOriginalMatterFromNewMatter(Matter newMatter, Matter originalMatter)
        {
            originalMatter.Description = newMatter.Description;
            originalMatter.FixedPriceAmount = newMatter.FixedPriceAmount;
            // Clearing before appending leaves the original with exactly the new matter's
            // intervenors, so persons removed in the wizard disappear from it as well. The number
            // assigned by SetNextNumber replaces the original one.
            originalMatter.Intervenors.Clear();
            originalMatter.Intervenors.AddRange( newMatter.Intervenors );
            originalMatter.Language = newMatter.Language;
            originalMatter.PricingModeSystemId = newMatter.PricingModeSystemId;
            originalMatter.Number = newMatter.Number;
        }

        #endregion
    }
}
