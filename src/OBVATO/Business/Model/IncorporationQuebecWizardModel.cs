/*
 * Drives a six-step Quebec incorporation wizard on top of the shared incorporation wizard base.
 * ExecuteNext runs the step method for the current index and moves forward through the base only
 * when that step returns Status.Ok. The steps save the entity actor, save the matter and
 * incorporation data in one storage transaction, then create, preview, send and refresh the
 * incorporation through the Quebec model. The step list built in InitializeSteps must stay in the
 * same order as the ExecuteNext switch, and GetStepIndexFromState maps a stored incorporation
 * state back to one of those step indexes.
 */
using System;
using OBVATO.Core.DataObjects;
using OBVATO.Core.ThirdParty.DataObjects;

namespace OBVATO.Business.Model
{
    public class IncorporationQuebecWizardModel : IncorporationWizardModel
    {
        public IncorporationQuebecWizardModel(Context context, Int32 incorporationDataId)
            : base(context, incorporationDataId)
        { }

        #region Propriétés
        /// <summary>
        /// The "as" cast gives null rather than throwing if the base's model is of another type.
        /// </summary>
        protected IncorporationQuebecModel IncorporationQuebecModel
        {
            get { return this.IncorporationModel as IncorporationQuebecModel; }
        }
        #endregion Propriétés

        #region Wizard methods
        public override Boolean ExecuteNext()
        {
            Status status = Status.Ok;
            // An index outside 0 to 5 leaves status at Ok, so the wizard still advances through
            // the base.
            switch (CurrentStepIndex)
            {
                case 0:
                    status = DoStep1();
                    break;
                case 1:
                    status = DoStep2();
                    break;
                case 2:
                    status = DoStep3();
                    break;
                case 3:
                    status = DoStep4();
                    break;
                case 4:
                    status = DoStep5();
                    break;
                case 5:
                    status = DoStep6();
                    break;
            }

            if (status != Status.Ok)
                return false;

            // The base advance runs only after the step succeeded; its return value is ignored and
            // true is returned.
            base.ExecuteNext();

            return true;
        }

        public Status DoStep1()
        {
            // A failed actor save is reported first, so the legal-form check runs only after a
            // successful save. A legal-form failure is returned as InvalidId with its own message.
            Status status = SaveActor();
            if (status != Status.Ok)
            {
                ErrorMsg = Core.BusinessTools.BTActor.GetActorErrorMsg(Context, MoralActor, CorpoInfo);
                return status;
            }
            else if (!CanIncorporateWithLegalForm)
            {
                this.ErrorMsg = SYRANOR.SYRANORStrings.InvalidLegalFormIncorporationError;
                return Status.InvalidId;
            }
            return status;
        }

        public Status DoStep2()
        {
            return SaveMatter();
        }

        public Status DoStep3()
        {
            return IncorporationModel.CreateIncorporation();
        }

        public OBVATO.Core.DataObjects.Status DoStep4()
        {
            return IncorporationModel.PreviewIncorporation();
        }

        public Status DoStep5()
        {
            return IncorporationModel.SendIncorporation();
        }

        public Status DoStep6()
        {
            return IncorporationModel.UpdateRequestState();
        }

        #endregion

        #region Inherited Methods
        /// <summary>
        /// The matter is saved only while the incorporation is not yet created, so a repeated pass
        /// only saves the incorporation data again, with state CreatingDocument. A null matter
        /// throws inside the transaction.
        /// </summary>
        protected override Status SaveMatter()
        {
            // Ajout de la transaction
            return Context.Storage.Transaction(delegate ()
                {
                    Status status = Status.Ok;
                    if (this.Matter != null)
                    {
                        // Pour éviter la création du dossier si l'incorporation est déjà créée.
                        if (!IncorporationModel.IncorpoCreated)
                        {
                            // Sauvegarde
                            status = Matter.Save();
                            // Links the incorporation to the saved matter by its id and reference
                            // number.
                            IncorporationModel.MatterId = this.Matter.Id;
                            IncorporationModel.MatterRefNumber = this.Matter.Number;
                        }

                        // Sauvegarde de l'information d'incorporation
                        if (status == Status.Ok)
                            status = SaveIncorporation(JCIncorporationState.CreatingDocument);
                    }
                    else
                        throw new Exception("Matter must not be null.");

                    return status;
                }, true, true);
        }

        protected override void InitializeSteps()
        {
            Steps.Add(new WizardStepModel(ModelStrings.IncoWizardEntity));
            Steps.Add(new WizardStepModel(ModelStrings.IncoWizardMatter));
            Steps.Add(new WizardStepModel(ModelStrings.IncoWizardIncorporationForm));
            Steps.Add(new WizardStepModel("Visualisation"));
            Steps.Add(new WizardStepModel(ModelStrings.IncoWizardSendForm));
            Steps.Add(new WizardStepModel(ModelStrings.IncoWizardGetStatus));
        }

        protected override IncorporationModel CreateIncorporationModel(Int32 id)
        {
            IncorporationData data = null;
            // A positive id loads existing data. If that lookup gives null or something other than
            // IncorporationData, or the id is zero or negative, a new "QC" incorporation is
            // created instead, so an id of 0 always starts a fresh record.
            if (id > 0)
            {
                data = Utilities.Singleton<ThirdPartyDataCreator>.Instance.Create(id, Context) as IncorporationData;
            }

            if (null == data)
            {
                data = Core.Incorporation.BTIncorporation.CreateIncorporation("QC", Context);
            }

            return new IncorporationQuebecModel(data);
        }

        public override Int32 GetStepIndexFromState()
        {
            // Example: SendingDocument gives 3, the preview step. Every state from FoundFromMCO
            // onward gives 5, the status step. Any unlisted state restarts at 0. Index 4, the send
            // step, is never returned.
            switch (this.State)
            {
                case JCIncorporationState.CreatingClient:
                    return 0;
                case JCIncorporationState.CreatingMatter:
                    return 1;
                case JCIncorporationState.CreatingDocument:
                    return 2;
                case JCIncorporationState.SendingDocument:
                    return 3;
                case JCIncorporationState.FoundFromMCO:
                case JCIncorporationState.CreatingScanning:
                case JCIncorporationState.Scanning:
                case JCIncorporationState.Closed:
                    return 5;
            }
            return 0;
        }

        /// <summary>
        /// Incorporation is allowed when there is no matter or no corporate info for the matter's
        /// actor. Only a known legal form is actually checked.
        /// </summary>
        public Boolean CanIncorporateWithLegalForm
        {
            get
            {
                if (Matter == null)
                {
                    return true;
                }

                var corpoInfo = Core.BusinessTools.BTCorpo.GetCorpoInfoFromActorId(Matter.ForActorId, Context);

                if(corpoInfo != null)
                {
                    return SYRANOR.BTCRAC.CanIncorporateWithLegalForm(corpoInfo.LegalForm);
                }
                else
                {
                    return true;
                }
            }
        }
        #endregion Inherited Methods
    }
}
