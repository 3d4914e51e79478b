/*
 * Copies a client's referencements onto a matter, and each copy points back at its source through
 * ParentId. The first overload finds the matter's client intervenor and passes its actor id to the
 * second. The second loads the client and adds the copies to matter.Referencements without saving
 * them. A null matter, a missing client or a null referencement list makes either call do nothing.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Utilities.Helpers;
using System.Linq;

namespace OBVATO.Core.BusinessTools
{
    public class BTReferencement
    {
        public static void AddReferencementFromClient(Matter matter, bool activeOnly = true)
        {
            if (matter == null)
            {
                return;
            }
            var client = BTIntervenor.GetClient(matter);
            if (client == null)
            {
                return;
            }
            BTReferencement.AddReferencementFromClient(matter, client.ActorId, activeOnly);
        }

        public static void AddReferencementFromClient(Matter matter, int actorId, bool activeOnly = true)
        {
            if (matter == null)
            {
                return;
            }

            ClientBO client = BTActor.GetClientBO(actorId, matter.Context, false);
            if (client == null)
            {
                return;
            }

            if (client.Referencements == null)
            {
                return;
            }

            foreach (Referencement referencement in client.Referencements)
            {
                bool canAdd = !activeOnly;

                // With activeOnly set, a referencement is copied only if its start-end range
                // touches the matter's range; without it, every referencement is copied.
                if (activeOnly)
                {
                    DateRange referencmentDataRange = new DateRange(referencement.Start, referencement.End);
                    DateRange matterDateRange = new DateRange(matter.Start, matter.End);
                    canAdd = referencmentDataRange.IsTouching(matterDateRange);
                }

                // Checking ParentId against the source id stops repeated calls from adding a
                // second copy of the same referencement.
                if (canAdd && !matter.Referencements.Any(x => x.ParentId == referencement.Id))
                {
                    var newReferencement = new Referencement(matter.Context);
                    // The owner fields are excluded from the copy and then set to the matter's
                    // class and id.
                    newReferencement.CopyFrom(referencement, false, ReferencementAttributes.ObjectClassId, ReferencementAttributes.ObjectId);
                    newReferencement.ObjectClassId = matter.ClassId;
                    newReferencement.ObjectId = matter.Id;
                    newReferencement.ParentId = referencement.Id;
                    matter.Referencements.Add(newReferencement);
                }

            }
        }
    }
}
