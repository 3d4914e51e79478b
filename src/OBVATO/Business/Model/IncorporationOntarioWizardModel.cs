/*
 * Sets up an Ontario incorporation wizard with five steps: entity, matter, incorporation form,
 * send form and get status. It maps the incorporation state to the step to show. ExecuteNext adds
 * no work of its own for any step. CreateIncorporationModel looks up an existing record by id or
 * creates an "ON" record.
 */
using OBVATO.Core.CAIJ.DataObjects;

using OBVATO.Business.Model;
using OBVATO.Core.ThirdParty.DataObjects;
using OBVATO.Core.Incorporation;

namespace OBVATO.Business.Model
{
    public class IncorporationOntarioWizardModel : IncorporationWizardModel
    {

        public IncorporationOntarioWizardModel(
              OBVATO.Core.DataObjects.Context context
         ) : base(context)
        {
        }

        public override bool ExecuteNext()
        {
            // Every case just breaks, so each step gets only the base behaviour; the base result
            // is then ignored and true is returned.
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

        protected override void InitializeSteps()
        {
            // The order of these steps fixes the indexes 0 to 4 that GetStepIndexFromState
            // returns.
            Steps.Add(new WizardStepModel(ModelStrings.IncoWizardEntity));
            Steps.Add(new WizardStepModel(ModelStrings.IncoWizardMatter));
            Steps.Add(new WizardStepModel(ModelStrings.IncoWizardIncorporationForm));
            Steps.Add(new WizardStepModel(ModelStrings.IncoWizardSendForm));
            Steps.Add(new WizardStepModel(ModelStrings.IncoWizardGetStatus));
        }

        protected override IncorporationModel CreateIncorporationModel(int id)
        {

            IncorporationData incorporataionData = null;
            // Only a positive id is looked up; an id of zero or less, a failed lookup or a record
            // of another type all fall back to a new record created with "ON".
            if (id > 0)
            {
                incorporataionData = OBVATO.Utilities.Singleton<OBVATO.Core.ThirdParty.DataObjects.ThirdPartyDataCreator>.Instance.Create(
                  id, Context
                ) as IncorporationData;
            }
            if (incorporataionData == null)
            {
                incorporataionData = BTIncorporation.CreateIncorporation("ON", Context);
            }
            return null;
        }

        public override int GetStepIndexFromState()
        {
            // For example, IncoCreated gives 3, the send step, and Sent shares index 4 with all
            // three outcomes. States not listed here, such as MatterCreated, give 0.
            switch (this.State)
            {
                case JCIncorporationState.New:
                    return 0;
                case JCIncorporationState.ActorCreated:
                    return 1;
                case JCIncorporationState.Form:
                    return 2;
                case JCIncorporationState.IncoCreated:
                    return 3;
                case JCIncorporationState.Sent:
                case JCIncorporationState.Refused:
                case JCIncorporationState.Approved:
                case JCIncorporationState.Adjourned:
                    return 4;
            }

            return 0;
        }
    }
}
