/*
 * Duplicates all stenographies of one actor under another actor, inside a single storage
 * transaction.
 */
namespace OBVATO.Core.BusinessTools
{
    using System.Linq;
    using OBVATO.Core.DataAccess;
    using OBVATO.Core.DataObjects;
    using OBVATO.Core.Filter;
    using OBVATO.Core.Storage;

    public static class BTSteno
    {
        /// <summary>
        /// To copy the stenographies of an actor to another actor
        /// </summary>
        /// <param name="fromActorId">ActorId to copy from</param>
        /// <param name="toActorId">Actor id to copy to</param>
        /// <param name="context">Context for the two actors</param>
        /// <returns>Operation status</returns>
        public static Status CopyActorSteno(int fromActorId, int toActorId, Context context)
        {
            return context.Storage.Transaction(() =>
            {
                Status status = Status.Success;

                StenographyCollection stenographies = new StenographyCollection(context);
                // If no stenographies match, the loop does nothing and Success is returned.
                stenographies.Load(new Criterion(BusinessEntity.Stenography, StenographyAttributes.ActorId, fromActorId));

                foreach (Stenography stenography in stenographies)
                {
                    // A new object is saved for each source. It copies the classifications, the
                    // code and both definitions, and ActorId points at the target actor.
                    Stenography newStenography = new Stenography(context);
                    newStenography.ActorId = toActorId;
                    newStenography.Classifications.CopyFrom(stenography.Classifications);
                    newStenography.Code= stenography.Code;
                    newStenography.DefinitionEnglish = stenography.DefinitionEnglish;
                    newStenography.DefinitionFrench = stenography.DefinitionFrench;
                    status = newStenography.Save();
                    // The first failed save stops the loop, and its status is returned from the
                    // transaction delegate, so later stenographies are not copied.
                    if (status != Status.Success)
                    {
                        return status;
                    }
                }
                return status;
            }, false, true);

        }
    }
}
