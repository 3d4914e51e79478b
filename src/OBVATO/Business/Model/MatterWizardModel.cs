using System.Collections.Generic;
using System.Linq;
using OBVATO.Classes;
using OBVATO.Core;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;

namespace OBVATO.Business.Model
{
    /// <summary>
    /// The steps of the creation of a matter: its type (the matter model is made for it, with its
    /// default reference persons), its reference persons, then its data; going past the last step
    /// saves the matter, which then gets its number.
    /// </summary>
    public class MatterWizardModel : WizardBaseModel
    {
        #region Members

        private ClassificationItem m_NewMatterType;
        private MatterModel m_MatterModel;
        private List<ClassificationItem> m_MatterTypeList;

        protected Context m_Context;
        protected ClassificationItem m_MatterType;
        protected int? m_FromActorId;

        #endregion

        #region Constructors

        /// <summary>
        /// Only a positive system id names a type; otherwise the wizard starts on the type step.
        /// </summary>
        public MatterWizardModel(Context context, int? matterTypeSystemId = null, int? fromActorId = null)
            : this(context, matterTypeSystemId.GetValueOrDefault() > 0 ? BTMatter.GetMatterTypeFromSystemId(matterTypeSystemId.Value, context) : null, fromActorId)
        {
        }

        /// <summary>
        /// fromActorId: the client (the supplier for a supplier matter) the matter is made for.
        /// </summary>
        public MatterWizardModel(Context context, ClassificationItem matterType = null, int? fromActorId = null)
        {
            m_Context = context;
            m_MatterType = matterType;
            m_FromActorId = fromActorId;
        }

        #endregion

        #region Steps

        /// <summary>
        /// The matter model is made for the chosen type, with its default reference persons.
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

        /// <summary>
        /// The reference persons must be valid; the language of the matter then follows its client.
        /// </summary>
        public bool ExecuteSecondStep()
        {
            if (MatterModel == null)
                return false;
            bool valid = MatterModel.ValidationManager.Validate("ReferencePersonCollectionModel");
            if (!MatterModel.ReferencePersonCollectionModel.IsValid())
                valid = false;
            if (!valid)
                return false;

            MatterModel.Language = BTMatter.GetDefaultLanguage(MatterModel.GetMatter());
            if (m_FromActorId.HasValue && MatterModel is CorporateBookMatterModel)
                ((CorporateBookMatterModel)MatterModel).ForActorId = m_FromActorId.Value;
            return true;
        }

        /// <summary>
        /// The reference persons left without an actor are dropped and the matter is saved; it then
        /// gets the next number of its expression, which may not be the one shown if another
        /// matter took it in the meantime.
        /// </summary>
        public bool ExecuteThirdStep()
        {
            if (MatterModel == null)
                return false;

            var emptyPersons = MatterModel.ReferencePersonCollectionModel.Where(x => x.ActorId == 0).ToList();
            foreach (var person in emptyPersons)
                MatterModel.ReferencePersonCollectionModel.Remove(person);

            bool automaticNumber = string.IsNullOrEmpty(MatterModel.Number);
            string expectedNumber = automaticNumber && MatterModel.NumberParts != null ? MatterModel.NumberParts.Number : null;

            if (MatterModel.Save() != Status.Success)
                return false;

            // The new matter gets its own copy of the default folders, with their roles.
            BTJaltetroFolder.CreateDefaultFolders(m_Context, MatterModel.GetMatter());

            MatterAutomaticNumberChanged = automaticNumber && expectedNumber != null && expectedNumber != MatterModel.Number;
            return true;
        }

        public override bool ExecuteNext()
        {
            bool success = true;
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
            if (success)
                base.ExecuteNext();
            return success;
        }

        /// <summary>
        /// Next goes past the last step too: that saves the matter.
        /// </summary>
        public override bool CanExecuteNext()
        {
            return CurrentStepIndex < Steps.Count;
        }

        /// <summary>
        /// Each step changes the matter model: there is no going back but by choosing a step.
        /// </summary>
        public override bool CanExecutePrevious()
        {
            return false;
        }

        /// <summary>
        /// Only the steps already reached; not the type step when the type was given.
        /// </summary>
        public override bool CanNavigateTo(int stepIndex)
        {
            return base.CanNavigateTo(stepIndex) &&
                stepIndex <= CurrentStepIndex &&
                (m_MatterType == null || stepIndex != 0);
        }

        public string GetErrorMsg(int errorLevel = 0)
        {
            return MatterModel != null ? MatterModel.GetErrorMsg(errorLevel) : string.Empty;
        }

        protected override void InitializeSteps()
        {
            Steps.Add(new WizardStepModel(ModelStrings.MatterWizType));
            Steps.Add(new WizardStepModel(ModelStrings.MatterWizRefActor));
            Steps.Add(new WizardStepModel(ModelStrings.MatterWizInfo));
        }

        #endregion

        #region Matter

        protected virtual MatterModel CreateMatterModel()
        {
            Actor actor = m_FromActorId.HasValue ? Singleton<ActorCreator>.Instance.Create(m_FromActorId.Value, m_Context) : null;
            Matter matter = BTMatter.CreateMatter(NewMatterType, m_Context, actor);
            return MatterModel.Create(matter, true);
        }

        /// <summary>
        /// The reference persons a new matter starts with: its client (its supplier for a supplier
        /// matter) with the responsible of the client's card, the matter responsible and the
        /// client's respondent. The actor the matter is made for fills them; a role that the type
        /// does not give is left out, and one without an actor stays to be filled.
        /// </summary>
        protected virtual void AddDefautReferencePerson()
        {
            if (MatterModel == null)
                return;
            CoreModule coreModule = CoreModule.GetCoreModule(Context);
            List<ClassificationItem> roles = BTIntervenor.GetReferencePersonRoles(Context, MatterModel.TypeSystemId, MatterModel.IsExternal);
            ReferencePersonCollectionModel referencePersons = MatterModel.ReferencePersonCollectionModel;
            Actor fromActor = m_FromActorId.HasValue ? Singleton<ActorCreator>.Instance.Create(m_FromActorId.Value, Context) : null;
            int fromActorId = fromActor != null ? fromActor.Id : 0;
            int responsibleId = 0;
            int respondentId = 0;

            if (MatterModel.TypeSystemId == MatterTypeSystemIds.Supplier)
            {
                if (coreModule.GetManageSuppliers())
                {
                    SupplierBO supplier = fromActor != null ? BTActor.GetSupplierBO(fromActor, false) : null;
                    if (supplier != null)
                    {
                        responsibleId = supplier.ResponsibleId.GetValueOrDefault();
                        respondentId = supplier.RespondentId.GetValueOrDefault();
                    }
                    AddReferencePerson(referencePersons, roles, IntervenorRoleSystemIds.Supplier, fromActorId);
                    AddReferencePerson(referencePersons, roles, IntervenorRoleSystemIds.SupplierResponsible, responsibleId);
                }
            }
            else if (coreModule.GetManageClients())
            {
                ClientBO client = fromActor != null ? BTActor.GetClientBO(fromActor, false) : null;
                if (client != null)
                {
                    responsibleId = client.ResponsibleId.GetValueOrDefault();
                    respondentId = client.RespondentId.GetValueOrDefault();
                }
                AddReferencePerson(referencePersons, roles, IntervenorRoleSystemIds.Client, fromActorId);
                AddReferencePerson(referencePersons, roles, IntervenorRoleSystemIds.ClientResponsible, responsibleId);
            }
            else
            {
                foreach (ClassificationItem role in roles.Where(x => IntervenorRoleSystemIds.ClientsRoleIds.Contains(x.SystemId)))
                    referencePersons.Add(new IntervenorCollectionItemModel(new Intervenor(Context) { ActorId = fromActorId, RoleId = role.Id }));
            }

            AddReferencePerson(referencePersons, roles, IntervenorRoleSystemIds.MatterResponsible, responsibleId);
            AddReferencePerson(referencePersons, roles, IntervenorRoleSystemIds.ClientRespondant, respondentId);
        }

        private void AddReferencePerson(ReferencePersonCollectionModel referencePersons, List<ClassificationItem> roles, int roleSystemId, int actorId)
        {
            ClassificationItem role = roles.FirstOrDefault(x => x.SystemId == roleSystemId);
            if (role != null)
                referencePersons.Add(new IntervenorCollectionItemModel(new Intervenor(Context) { ActorId = actorId, RoleId = role.Id }));
        }

        #endregion

        #region Properties

        public Context Context
        {
            get { return m_Context; }
        }

        /// <summary>
        /// The types of matters the user may create.
        /// </summary>
        public List<ClassificationItem> MatterTypeList
        {
            get
            {
                if (m_MatterTypeList == null)
                    m_MatterTypeList = BTMatter.GetMatterTypeList(m_Context, 3);
                return m_MatterTypeList;
            }
        }

        public ClassificationItem NewMatterType
        {
            get { return m_NewMatterType; }
            set
            {
                if (m_NewMatterType != value)
                {
                    m_NewMatterType = value;
                    NotifyPropertyChanged("NewMatterType");
                    NotifyPropertyChanged("NewMatterTypeName");
                }
            }
        }

        public string NewMatterTypeName
        {
            get { return NewMatterType != null ? NewMatterType.Value.Value : string.Empty; }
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

        /// <summary>
        /// Whether the saved matter got another number than the one shown.
        /// </summary>
        public bool MatterAutomaticNumberChanged { get; private set; }

        #endregion
    }
}
