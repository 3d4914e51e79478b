/*
 * Drives a six-step wizard for a federal incorporation, built on the base incorporation wizard
 * with this context and 0. The steps are added in a fixed order. GetStepIndexFromState maps the
 * incorporation State onto those step indexes, so the wizard can open at the step that matches
 * saved progress. ExecuteNext advances through the base class and returns true.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.Incorporation;
using OBVATO.Core.ThirdParty;
using OBVATO.Core.ThirdParty.DataObjects;
using OBVATO.Utilities;

namespace OBVATO.Business.Model
{
    public class IncorporationFederalWizardModel : IncorporationWizardModel
    {
        public IncorporationFederalWizardModel(Context context) : base(context, 0)
        {

        }

        /// <summary>
        /// GetStepIndexFromState returns indexes 0 to 5 into this list, so adding or reordering
        /// steps must be matched there.
        /// </summary>
        protected override void InitializeSteps()
        {
            Steps.Add(new WizardStepModel(ModelStrings.IncoWizardEntity));
            Steps.Add(new WizardStepModel(ModelStrings.IncoWizardMatter));
            Steps.Add(new WizardStepModel(ModelStrings.IncoWizardNameSearch));
            Steps.Add(new WizardStepModel(ModelStrings.IncoWizardIncorporationForm));
            Steps.Add(new WizardStepModel(ModelStrings.IncoWizardSendForm));
            Steps.Add(new WizardStepModel(ModelStrings.IncoWizardGetStatus));
        }
        protected override IncorporationModel CreateIncorporationModel(int id)
        {
            IncorporationData data = null;
            // Only positive ids are looked up. A zero or negative id, or a lookup result that is
            // not IncorporationData, leads to a newly created incorporation below.
            if (id > 0)
            {
                data = Singleton<ThirdPartyDataCreator>.Instance.Create(id, Context) as IncorporationData;
            }
            if (data == null)
            { 
                data = BTIncorporation.CreateIncorporation(null, Context);
            }
            return null;
        }

        public override bool ExecuteNext()
        {
            switch (CurrentStepIndex)
            {
                case 0:
                    break;
                case 1:
                    break;
                case 2:
                    break;
                case 3:
                    break;
                case 4:
                    break;
            }

            base.ExecuteNext();
            return true;
        }
        /// <summary>
        /// Verified maps to 2, the name-search step. Accepted, Aborted, Rejected and WaitToSend all
        /// map to 5, the get-status step. Any state not listed starts at step 0.
        /// </summary>
        public override int GetStepIndexFromState()
        {
            switch (State)
            {
                case JCIncorporationState.Initial: return 0;
                case JCIncorporationState.PartialData: return 1;
                case JCIncorporationState.Verified: return 2;
                case JCIncorporationState.SentToRC: return 3;
                case JCIncorporationState.Docs: return 4;
                case JCIncorporationState.Accepted:
                case JCIncorporationState.Aborted:
                case JCIncorporationState.Rejected:
                case JCIncorporationState.WaitToSend:
                    return 5;
                default: return 0;
            }
        }
    }
}
