/*
 * Company link model for an actor editor. When it looks for existing actors, it swaps its data for
 * a matching stored company and copies company details onto the owning person.
 */
using OBVATO.Core.BusinessTools;
using OBVATO.Core.Corporate.DataObjects;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Types;
using OBVATO.Core.UI;
using OBVATO.Core.UI.Customizing;
using OBVATO.Classes;
using OBVATO.Core.DistributedLogObjects;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Business.UI
{
    public class JCCompanyModel : JCMoralActorLinkModel<Actor>
    {
        public JCCompanyModel(MoralActor moralActor, JCEditActorModel modelOwner, JCContainerManager containerManager = null)
            : base(moralActor, modelOwner, containerManager)
        {
        }
        protected override void LookForExistingActors()
        {
            // Only a match that is a MoralActor is used; any other result, or no match at all,
            // leaves Data and the owner unchanged.
            MoralActor existingActor = ActorHelper.LookForSimilarActor(Context, Data, null) as MoralActor;
            if (existingActor != null)
            {
                Data = existingActor;

                PhysicalActor myPhysicalParent = m_ModelOwner.Data as PhysicalActor;
                if (myPhysicalParent != null)
                {
                    BTActor.AssignCompanyAddresses(myPhysicalParent);
                    BTActor.AssignCompanyPhones(myPhysicalParent);
                }
            }
        }
    }
}
