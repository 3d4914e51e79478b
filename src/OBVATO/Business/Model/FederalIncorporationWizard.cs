/*
 * Drives a federal incorporation through a fixed series of steps. It saves the moral actor and its
 * corporation info, then saves a matter, then records name-search data, creates the incorporation
 * with the remote service, sends it, and polls its request status. ExecuteNextStep dispatches on
 * the persisted IncoStatus of IncorporationData, and each Save*Step does its work and then calls
 * SaveIncorporation to advance that status, so the stored status is what links one call to the
 * next. The Do*Step callbacks put the status back to the state that leads to a step, and the
 * CanDo*Step predicates gate them on the current status. MoralActor, CorpoInfo, Matter, Service
 * and the name-search collection are created on first read and cached in fields.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using OBVATO.Core;
using OBVATO.Core.Corporate.DataObjects;
using OBVATO.Core.DataObjects;
using OBVATO.Core.ThirdParty;
using OBVATO.Core.ThirdParty.DataObjects;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Business.Model
{
    public class FederalIncorporationWizard : IncorporationWizard
    {
        private OBVATO.SYRANOR.JCCRAC m_Service;

        private OBVATO.Core.DataObjects.MoralActor m_MoralActor;
        private OBVATO.Core.Corporate.DataObjects.CorporationInfo m_CorpoInfo;
        private CorporateBookMatterModel m_Matter;
        /// <summary>
        /// Underlying matter object wrapped by m_Matter; Matter, SetNewMatter and
        /// InitializeLegacyMatter assign both fields together, so they refer to the same matter.
        /// </summary>
        private OBVATO.Core.DataObjects.CorporateBookMatter m_legacyMatter;

        private ObservableCollection<OBVATO.Core.ThirdParty.DataObjects.NameSearchData> m_NameSearchDataCollection;

        private string m_ErrorMsg;

        public FederalIncorporationWizard(OBVATO.Core.DataObjects.Context context, int incorporationDataId = 0)
            : base(context, incorporationDataId)
        {
        }

        /// <summary>
        /// Runs the work for the current status and advances it by one step. For example, a record
        /// in ActorStepDone runs SaveMatterStep and on success is saved as RequestStepDone0, which
        /// the next call routes to the name validation step. Both Refusedincorpo and SendCorpo poll
        /// the service again. Any other status, such as Request or RefusedRequest, falls through
        /// and returns OK without doing anything.
        /// </summary>
        public override OBVATO.Core.DataObjects.Status ExecuteNextStep()
        {
            switch (IncorporationData.IncoStatus)
            {
                case JCIncorporationState.New:
                    return SaveActorStep();

                case JCIncorporationState.ActorStepDone:
                    return SaveMatterStep();

                case JCIncorporationState.RequestStepDone0:
                    return SaveNameValidationStep();

                case JCIncorporationState.MatterStepDone:
                    return SaveIncorpoFormStep();

                case JCIncorporationState.SetCorpo:
                    return SendIncorpoFormStep();

                case JCIncorporationState.Refusedincorpo:
                    return GetIncorpoStatusStep();

                case JCIncorporationState.SendCorpo:
                    return GetIncorpoStatusStep();
            }
            return Status.OK;
        }

        /// <summary>
        /// The reference number is present once SaveIncorpoFormStep has created the incorporation
        /// with the service; the earlier steps check this to skip re-saving their data after that
        /// point.
        /// </summary>
        public bool IncorpoCreated()
        {
            return !String.IsNullOrEmpty(FederalIncorporationInfo.SYRANORRefNumber);
        }

        /// <summary>
        /// Polls only while the request is Waiting and has a reference number. Otherwise it aligns
        /// a request already marked Refused or Cancelled with the matching wizard status, saving
        /// only when the status differs, so repeated calls don't save again.
        /// </summary>
        public Status UpdateRequestState()
        {
            if (IncorporationData.RequestStatus == JCRequestStatus.Waiting && !String.IsNullOrEmpty(IncorporationData.ServiceRefNumber))
            {
                // PollRequestStatus returns null when the service reports a status other than
                // Approved, Cancelled or Refused; that case is reported as OK, and the new request
                // status is only held in memory.
                return PollRequestStatus() ?? Status.OK;
            }
            else
            {
                if (IncorporationData.RequestStatus == JCRequestStatus.Refused && IncorporationData.IncoStatus != JCIncorporationState.Refusedincorpo)
                {
                    IncorporationData.IncoStatus = JCIncorporationState.Refusedincorpo;
                    return SaveIncorporation(JCIncorporationState.Refusedincorpo);
                }

                if (IncorporationData.RequestStatus == JCRequestStatus.Cancelled && IncorporationData.IncoStatus != JCIncorporationState.RefusedRequest)
                {
                    IncorporationData.IncoStatus = JCIncorporationState.RefusedRequest;
                    return SaveIncorporation(JCIncorporationState.RefusedRequest);
                }
            }
            return Status.OK;
        }

        public List<OBVATO.SYRANOR.JCCRACFinalDocument> GetFinalsDocuments(OBVATO.Core.DataObjects.Context context)
        {
            // Each returned file is converted to JCCRACFinalDocument with CastTo, keeping the
            // order of the list GetPDF returns.
            var pdfs = OBVATO.Core.Incorporation.BTCorpoRequest.GetPDF(this.IncorporationData, context);
            return pdfs
                .Select<OBVATO.Core.ThirdParty.IIncorpoFile, OBVATO.SYRANOR.JCCRACFinalDocument>(x => x.CastTo<OBVATO.SYRANOR.JCCRACFinalDocument>())
                .ToList();
        }

        public OBVATO.Core.DataObjects.Status SaveFinalDocument(List<OBVATO.SYRANOR.JCCRACFinalDocument> FinalDocuments)
        {
            // Only names that are not null or empty are appended to what FinalDocument already
            // holds; the record is then saved again with the wizard's State property as its
            // status.
            foreach (var f in FinalDocuments)
            {
                if (!String.IsNullOrEmpty(f.JCFileName)) FederalIncorporationInfo.FinalDocument.Add(f.JCFileName);
            }

            return SaveIncorporation(this.State);
        }

        public OBVATO.SYRANOR.JCCRAC Service
        {
            get
            {
                // Created on first read and reused by every later service call from this wizard.
                if (m_Service == null)
                {
                    m_Service = new OBVATO.SYRANOR.JCCRAC(m_Context, true, true);
                }
                return m_Service;
            }
        }

        public OBVATO.Core.DataObjects.MoralActor MoralActor
        {
            get
            {
                if (m_MoralActor == null)
                {
                    // An ActorId of 0 or less means no actor has been stored yet. When the lookup
                    // yields nothing or a non-moral actor, the as cast gives null and a fresh
                    // MoralActor is built instead, so the getter never returns null.
                    if (IncorporationData.ActorId > 0)
                    {
                        m_MoralActor = OBVATO.Utilities.Singleton<OBVATO.Core.DataObjects.ActorCreator>.Instance.Create(IncorporationData.ActorId, this.m_Context) as OBVATO.Core.DataObjects.MoralActor;
                    }
                    if (m_MoralActor == null)
                    {
                        m_MoralActor = new OBVATO.Core.DataObjects.MoralActor(m_Context, ActorType.Moral);
                    }
                }

                return m_MoralActor;
            }
            set
            {
                // Notifies only on a reference change; setting null makes the next read load or
                // build the actor again.
                if (m_MoralActor != value)
                {
                    m_MoralActor = value;
                    NotifyPropertyChanged("MoralActor");
                }
            }
        }

        public OBVATO.Core.Corporate.DataObjects.CorporationInfo CorpoInfo
        {
            get
            {
                // CorpoInfo is bound to the actor read when it is first created and then cached,
                // so replacing MoralActor later does not rebuild it. Stored data is loaded, keyed
                // by the actor's Id, only for an actor with Id above 0.
                if (m_CorpoInfo == null && MoralActor != null)
                {
                    m_CorpoInfo = new OBVATO.Core.Corporate.DataObjects.CorporationInfo(MoralActor, this.m_Context);
                    if (MoralActor.Id > 0)
                    {
                        m_CorpoInfo.Load(new OBVATO.Core.Filter.Criterion(CorporateEntities.CorporationInfo, CorporationInfoAttributes.ID, MoralActor.Id));
                    }
                }

                return m_CorpoInfo;
            }
            set
            {
                if (m_CorpoInfo != value)
                {
                    m_CorpoInfo = value;
                    NotifyPropertyChanged("CorpoInfo");
                }
            }
        }

        public CorporateBookMatterModel Matter
        {
            get
            {
                // There is no fallback here: with MatterId 0 the getter returns null until
                // SetNewMatter or InitializeLegacyMatter fills m_Matter, and each null read
                // repeats this check.
                if (m_Matter == null)
                {
                    OBVATO.Core.DataObjects.CorporateBookMatter matter = null;
                    if (IncorporationData.MatterId > 0)
                    {
                        matter = OBVATO.Utilities.Singleton<OBVATO.Core.DataObjects.MatterCreator>.Instance.Create(IncorporationData.MatterId, this.m_Context) as OBVATO.Core.DataObjects.CorporateBookMatter;
                        m_legacyMatter = matter;
                        m_Matter = new CorporateBookMatterModel(matter);                       
                    }
                }

                return m_Matter;
            }
        }

        /// <summary>
        /// Builds the matter after the actor step: a new matter derived from the actor when no
        /// MatterId is stored, otherwise the stored matter reloaded. For a saved actor whose matter
        /// model is still new, the actor's client record is fetched (and saved first if new). It is
        /// then set as client responsible, client respondant and matter responsible, followed by
        /// the next matter number and the actor's language. The result replaces any cached
        /// m_Matter.
        /// </summary>
        private void SetNewMatter()
        {
            OBVATO.Core.DataObjects.CorporateBookMatter matter = null;
            if (IncorporationData.MatterId == 0)
                matter = OBVATO.Core.BusinessTools.BTMatter.CreateMatterFromIncorporation(MoralActor, this.m_Context);
            else
                matter = OBVATO.Utilities.Singleton<OBVATO.Core.DataObjects.MatterCreator>.Instance.Create(IncorporationData.MatterId, this.m_Context) as OBVATO.Core.DataObjects.CorporateBookMatter;

            m_legacyMatter = matter;
            CorporateBookMatterModel model = new CorporateBookMatterModel(matter);

            if (MoralActor.Id > 0 && model.IsNew)
            {
                var client = OBVATO.Core.BusinessTools.BTActor.GetClientBO(MoralActor, true);
                if (client.IsNew)
                    client.Save();
                ClientModel clientModel = new ClientModel(client, MoralActor);

                model.ReferencePersonCollectionModel.SetClientResponsible(clientModel);
                model.ReferencePersonCollectionModel.SetClientRespondant(clientModel);
                model.ReferencePersonCollectionModel.SetMatterResponsible(clientModel);

                model.SetNextNumber();
                model.Language = MoralActor.Language;
            }

            m_Matter = model;
        }

        /// <summary>
        /// Temporary used by AlvoBex
        /// </summary>
        [Obsolete("Temporary used by AlvoBex")]
        public OBVATO.Core.DataObjects.CorporateBookMatter LegacyMatter
        {
            get
            {
                if (m_legacyMatter == null)
                {
                    // Reading Matter fills this field as a side effect when a MatterId exists; the
                    // local itself is discarded.
                    var matter = Matter;
                }
                return m_legacyMatter;
            }
        }

        /// <summary>
        /// Temporary used by AlvoBex
        /// </summary>
        [Obsolete("Temporary used by AlvoBex")]
        public void InitializeLegacyMatter(OBVATO.Core.DataObjects.Context context)
        {
            // Creates a fresh matter through BTMatter.CreateMatter with the argument 10 passed
            // as-is and replaces both cached matter fields. The model then has its custom metadata
            // validation turned off.
            m_legacyMatter = OBVATO.Core.BusinessTools.BTMatter.CreateMatter(10, context) as OBVATO.Core.DataObjects.CorporateBookMatter;
            m_Matter = MatterModel.Create(m_legacyMatter) as CorporateBookMatterModel;
            m_Matter.DisableMatterCustomMetaDataValidation = true;
        }

        public OBVATO.SYRANOR.JCCRACFederalIncorporation FederalIncorporationInfo
        {
            get
            {
                // Null when the stored Incorporation is not a JCCRACFederalIncorporation;
                // SaveIncorporation assigns this value back before saving.
                return IncorporationData.Incorporation as OBVATO.SYRANOR.JCCRACFederalIncorporation;
            }
        }

        public ObservableCollection<OBVATO.Core.ThirdParty.DataObjects.NameSearchData> NameSearchDataCollection
        {
            get
            {
                if (m_NameSearchDataCollection == null)
                {
                    // Built once from the incorporation and cached for the life of this wizard;
                    // SaveNameValidationStep writes this collection into the incorporation.
                    m_NameSearchDataCollection = OBVATO.SYRANOR.BTCRACIncoFed.GetNameSearchDataCollectionFromInco(this.FederalIncorporationInfo, this.m_Context);
                }
                return m_NameSearchDataCollection;
            }
        }

        public bool CanIncorporateWithLegalForm
        {
            get
            {
                // Returns true while either the matter or the corporation info is unavailable, so
                // the legal-form check only blocks once both exist.
                if (Matter == null || CorpoInfo == null)
                {
                    return true;
                }
                return OBVATO.SYRANOR.BTCRAC.CanIncorporateWithLegalForm(CorpoInfo.LegalForm);
            }
        }

        /// <summary>
        /// errorLevel is not read; the result is the last message assigned to ErrorMsg, or an empty
        /// string.
        /// </summary>
        public string GetErrorMsg(int errorLevel = 0)
        {
            string Msg = string.Empty;

            if (!string.IsNullOrEmpty(ErrorMsg))
            {
                return ErrorMsg;
            }

            return Msg;
        }

        protected string ErrorMsg
        {
            get
            {
                return m_ErrorMsg;
            }
            set
            {
                if (m_ErrorMsg != value)
                {
                    m_ErrorMsg = value;
                    this.NotifyPropertyChanged("ErrorMsg");
                }
            }
        }

        /// <summary>
        /// Each of the six steps pairs a display string with a Do action and a CanDo gate. The Do
        /// action resets IncoStatus to the state before that step, and the CanDo gate is keyed on
        /// the current IncoStatus.
        /// </summary>
        protected override List<WizardStep> CreateSteps()
        {
            List<WizardStep> steps = new List<WizardStep>();
            steps.Add(new WizardStep(ModelStrings.IncoWizardEntity, DoActorStep, CanDoActorStep));
            steps.Add(new WizardStep(ModelStrings.IncoWizardMatter, DoMatterStep, CanDoMatterStep));
            steps.Add(new WizardStep(ModelStrings.IncoWizardNameSearch, DoNameValidationStep, CanDoNameValidationStep));
            steps.Add(new WizardStep(ModelStrings.IncoWizardIncorporationForm, DoCreateIncorpoStep, CanDoCreateIncorpoStep));
            steps.Add(new WizardStep(ModelStrings.IncoWizardSendForm, DoSendIncorpoStep, CanDoSendIncorpoStep));
            steps.Add(new WizardStep(ModelStrings.IncoWizardGetStatus, DoShowStatusStep, CanDoShowStatusStep));

            return steps;
        }

        protected override OBVATO.Core.ThirdParty.DataObjects.IncorporationData CreateData()
        {
            return OBVATO.Core.Incorporation.BTIncorporation.CreateIncorporation(null, this.m_Context);
        }

        private Status SaveActorStep()
        {
            // Runs inside a storage transaction, so the actor, corporation info and incorporation
            // saves are grouped.
            return m_Context.Storage.Transaction(() =>
            {
                Status status = Status.OK;

                if (MoralActor != null && CorpoInfo != null)
                {
                    // Once the incorporation exists with the service, the actor and corporation
                    // info are not saved again; only the status advances.
                    if (!IncorpoCreated())
                    {
                        status = MoralActor.Save();

                        if (status == Status.OK)
                        {
                            // Evite de modifier la valeur de actorId dans la couche v5 lors du save d'un objet a cause de l'acteur (exemple: Matter.Save())
                            CorpoInfo.Actor = null;
                            CorpoInfo.Actor = MoralActor;

                            status = CorpoInfo.Save();
                        }

                        if (status != Status.OK)
                            ErrorMsg = OBVATO.Core.BusinessTools.BTActor.GetActorErrorMsg(m_Context, MoralActor, CorpoInfo);

                        // ActorId is copied whether or not the saves above succeeded.
                        IncorporationData.ActorId = MoralActor.Id;
                    }

                    if (status == Status.OK)
                    {
                        status = SaveIncorporation(JCIncorporationState.ActorStepDone);
                        // SetNewMatter runs after the status save whatever that save returned, so
                        // Matter is ready for the matter step.
                        SetNewMatter();
                    }

                    // The legal-form check comes after the saves. When it fails, the method
                    // returns Error with the invalid-legal-form message in ErrorMsg; the saves
                    // above are not undone by this method.
                    if (!this.CanIncorporateWithLegalForm)
                    {
                        ErrorMsg = OBVATO.SYRANOR.SYRANORStrings.InvalidLegalFormIncorporationError;
                        return Status.Error;
                    }
                }
                else
                {
                    throw new Exception("Moral actor and Corporation info must not be null.");
                }

                return status;
            });
        }

        private Status SaveMatterStep()
        {
            return m_Context.Storage.Transaction(() =>
            {
                Status status = Status.OK;

                // Matter is null when MatterId is 0 and neither SetNewMatter nor
                // InitializeLegacyMatter has run on this wizard, and that case throws below.
                if (Matter != null)
                {
                    if (!IncorpoCreated())
                    {
                        status = Matter.Save();
                        // MatterId is read after Save, so a newly saved matter's Id is the one
                        // stored.
                        IncorporationData.MatterId = Matter.Id;
                    }

                    if (status == Status.OK)
                    {
                        // Advances to RequestStepDone0, which ExecuteNextStep routes to the name
                        // validation step.
                        status = SaveIncorporation(JCIncorporationState.RequestStepDone0);
                    }
                }
                else
                {
                    throw new Exception("Matter must not be null.");
                }

                return status;
            });
        }

        private OBVATO.Core.DataObjects.Status SaveNameValidationStep()
        {
            if (!IncorpoCreated())
            {
                // Copies actor data and Matter.Number into the incorporation, then the cached
                // name-search collection; reading Matter.Number requires a loadable matter.
                OBVATO.SYRANOR.BTCRACIncoFed.UpdateIncorporation(FederalIncorporationInfo, MoralActor, Matter.Number, m_Context);

                OBVATO.SYRANOR.BTCRACIncoFed.SetNUANSCollectionInIncorporation(NameSearchDataCollection, FederalIncorporationInfo, m_Context);
            }

            // Advances to MatterStepDone, which ExecuteNextStep routes to the incorporation form
            // step.
            return SaveIncorporation(JCIncorporationState.MatterStepDone);
        }

        private OBVATO.Core.DataObjects.Status SaveIncorpoFormStep()
        {
            if (!IncorpoCreated())
            {
                // An invalid form returns Error without saving, so the status stays MatterStepDone
                // and the next call retries this step.
                if (FederalIncorporationInfo.IsValid())
                {
                    var response = OBVATO.SYRANOR.BTCRACIncoFed.CreateIncorporationQuebecToService(FederalIncorporationInfo, Service, m_Context);
                    if (response.HasError)
                    {
                        // Every service message's FullErrorMessage is carried in the exception
                        // along with the support message.
                        throw new OBVATO.Core.ExternalServiceException(SYRANOR.SYRANORStrings.ErrorContactSupportTechnique, response.Messages.Select(x => x.FullErrorMessage).ToArray());
                    }

                    // The reference number is copied so UpdateRequestState can poll. From here
                    // IncorpoCreated reports true, which makes the earlier steps skip their saves.
                    IncorporationData.ServiceRefNumber = FederalIncorporationInfo.SYRANORRefNumber;
                    IncorporationData.Ordered = DateTime.Now;
                }
                else
                {
                    return Status.Error;
                }
            }

            return SaveIncorporation(JCIncorporationState.SetCorpo);
        }

        private OBVATO.Core.DataObjects.Status SendIncorpoFormStep()
        {
            // Sended guards against a second send: once it has a value, a retry only saves
            // SendCorpo again.
            if (!IncorporationData.Sended.HasValue)
            {
                var response = OBVATO.SYRANOR.BTCRACIncoFed.SendIncorporation(FederalIncorporationInfo, Service);
                if (response.HasError)
                {
                    // The full service messages are exposed only when the client is in dev;
                    // otherwise a generic support message is thrown.
                    if (Service.IsJCClientInDev(m_Context))
                    {
                        throw new Exception(string.Join(Environment.NewLine, response.Messages.Select(x => x.FullErrorMessage)));
                    }
                    else
                    {
                        throw new Exception(OBVATO.SYRANOR.SYRANORStrings.ErrorContactSupportTechnique);
                    }
                }

                IncorporationData.Sended = DateTime.Now;
                // Waiting is the request status UpdateRequestState requires before it polls.
                IncorporationData.RequestStatus = JCRequestStatus.Waiting;
            }

            return SaveIncorporation(JCIncorporationState.SendCorpo);
        }

        private OBVATO.Core.DataObjects.Status GetIncorpoStatusStep()
        {
            // When the poll maps to no final state, the current status is saved again, which also
            // stores the request status set in memory by the poll.
            return PollRequestStatus() ?? SaveIncorporation(IncorporationData.IncoStatus);
        }

        /// <summary>
        /// Asks the service for the request's status and saves the state it maps to; null when
        /// nothing was saved.
        /// </summary>
        private OBVATO.Core.DataObjects.Status? PollRequestStatus()
        {
            var response = OBVATO.SYRANOR.BTCRACIncoFed.GetStatusOfIncorporation(IncorporationData, MoralActor, CorpoInfo, Service, m_Context);
            if (response.HasError)
            {
                throw new Exception(string.Join(Environment.NewLine, response.Messages.Select(x => x.FullErrorMessage)));
            }

            var data = response.Data as OBVATO.SYRANOR.JCCRACIncoStatus;

            // Set in memory before the switch, so it is stored by whichever save follows, here or
            // in the caller.
            IncorporationData.RequestStatus = data.IncoStatus;

            // Approved maps to Request, Cancelled to RefusedRequest and Refused to Refusedincorpo;
            // any other status, for example Waiting, returns null.
            switch (data.IncoStatus)
            {
                case JCRequestStatus.Approved:
                    return SaveIncorporation(JCIncorporationState.Request);

                case JCRequestStatus.Cancelled:
                    return SaveIncorporation(JCIncorporationState.RefusedRequest);

                case JCRequestStatus.Refused:
                    return SaveIncorporation(JCIncorporationState.Refusedincorpo);
            }

            return null;
        }

        private void DoActorStep()
        {
            // Each Do action sets the status to the state that ExecuteNextStep dispatches to that
            // step's work; the save result is discarded.
            SaveIncorporation(JCIncorporationState.New);
        }

        private void DoMatterStep()
        {
            SaveIncorporation(JCIncorporationState.ActorStepDone);
        }

        private void DoNameValidationStep()
        {
            SaveIncorporation(JCIncorporationState.RequestStepDone0);
        }

        private void DoCreateIncorpoStep()
        {
            SaveIncorporation(JCIncorporationState.MatterStepDone);
        }

        private void DoSendIncorpoStep()
        {
            SaveIncorporation(JCIncorporationState.SetCorpo);
        }

        private void DoShowStatusStep()
        {
            SaveIncorporation(JCIncorporationState.SendCorpo);
        }

        private bool CanDoActorStep()
        {
            return true;
        }

        private bool CanDoMatterStep()
        {
            // The gates follow the status order: a step opens once the status has moved past the
            // states before it. For example, name validation is closed only in New and
            // ActorStepDone.
            if (IncorporationData.IncoStatus == JCIncorporationState.New)
            {
                return false;
            }

            return true;
        }

        private bool CanDoNameValidationStep()
        {
            if (IncorporationData.IncoStatus == JCIncorporationState.New ||
                IncorporationData.IncoStatus == JCIncorporationState.ActorStepDone)
            {
                return false;
            }

            return true;
        }

        private bool CanDoCreateIncorpoStep()
        {
            if (IncorporationData.IncoStatus == JCIncorporationState.New ||
                IncorporationData.IncoStatus == JCIncorporationState.ActorStepDone ||
                IncorporationData.IncoStatus == JCIncorporationState.RequestStepDone0)
            {
                return false;
            }

            return true;
        }

        private bool CanDoSendIncorpoStep()
        {
            // Sending is allowed only from SetCorpo or SendCorpo.
            if (IncorporationData.IncoStatus == JCIncorporationState.SendCorpo ||
                IncorporationData.IncoStatus == JCIncorporationState.SetCorpo)
            {
                return true;
            }

            return false;
        }

        private bool CanDoShowStatusStep()
        {
            // Showing the status is allowed only from SendCorpo, so Request, RefusedRequest and
            // Refusedincorpo close this step.
            if (IncorporationData.IncoStatus == JCIncorporationState.SendCorpo)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Saves the given status together with the incorporation object. If Save doesn't return
        /// OK, IncoStatus in memory goes back to its previous value, so the wizard keeps
        /// dispatching the step that failed; for example, a failed SaveIncorporation(SendCorpo)
        /// from SetCorpo leaves IncoStatus at SetCorpo.
        /// </summary>
        public Status SaveIncorporation(JCIncorporationState state)
        {
            Status status = Status.OK;
            JCIncorporationState previousState = IncorporationData.IncoStatus;
            IncorporationData.IncoStatus = state;
            // Writes the cast incorporation back into IncorporationData so the same object is
            // saved with the status.
            IncorporationData.Incorporation = FederalIncorporationInfo;
            status = IncorporationData.Save();

            if (status != Status.OK)
            {
                IncorporationData.IncoStatus = previousState;
            }

            return status;
        }
    }
}
