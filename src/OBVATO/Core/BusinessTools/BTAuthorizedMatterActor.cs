/*
 * Keeps each matter's automatic (non-user-defined) authorized actors in line with those
 * intervenors whose role counts as a reference-person role for the matter's type. SyncIntervenors
 * loads the matter's current authorized actors and adds any missing automatic entries. It then
 * drops automatic entries that are no longer referenced and user-defined entries that duplicate a
 * referenced actor, and saves the collection. FixAuthorizedMatterActor runs that sync over every
 * matter in pages of 999 ordered by Id. It stops and returns the first non-success status.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace OBVATO.Core.BusinessTools
{
    public class BTAuthorizedMatterActor
    {
        public static DataObjects.Status SyncIntervenors(DataObjects.Matter matter)
        {
            var entities = GetFromMatter(matter);

            // Intervenors without a role are skipped. This query is deferred, so it is evaluated
            // again each time the Contains checks below use it.
            var referenceIds = matter.Intervenors.Where(x => x.Role != null && BTIntervenor.IsIntervenorReferencePersonRole(x.Role, matter.MatterTypeSystemId))
                .Select(x => x.ActorId);

            foreach (var referenceId in referenceIds)
            {
                // The Any check also covers repeated actor ids among the reference intervenors,
                // because each entry added here joins the collection that the next check searches.
                if(!entities.Any(x => x.ActorId == referenceId && x.IsUserDefined == false))
                {
                    entities.Add(new DataObjects.AuthorizedMatterActor(matter.Context)
                    {
                        MatterId = matter.Id,
                        ActorId = referenceId
                    });
                }
            }

            // ToArray takes a snapshot so entries can be removed without breaking the enumeration.
            foreach (var entity in entities.Where(x => !referenceIds.Contains(x.ActorId) && x.IsUserDefined == false).ToArray())
            {
                entities.Remove(entity);
            }

            // A user-defined entry for an actor who is now a reference person is dropped, which
            // leaves only the automatic entry for that actor.
            foreach (var entity in entities.Where(x => referenceIds.Contains(x.ActorId) && x.IsUserDefined == true).ToArray())
            {
                entities.Remove(entity);
            }

            // All the additions and removals above are persisted by this single Save, and its
            // status is the method's result.
            return entities.Save();
        }

        private static DataObjects.AuthorizedMatterActorCollection GetFromMatter(DataObjects.Matter matter)
        {
            // Loads the authorized actors linked to this matter through the MatterId attribute, in
            // the matter's own context.
            DataObjects.AuthorizedMatterActorCollection entities = Utilities.Singleton<DataObjects.AuthorizedMatterActorCollectionCreator>.Instance.Create(
                    matter, DataObjects.AuthorizedMatterUserAttributes.MatterId, false, matter.Context);

            return entities;
        }



        public static DataObjects.Status FixAuthorizedMatterActor(DataObjects.Context context, Types.IJCProgress progress)
        {
            var result = DataObjects.Status.Success;
            UInt32 max = 999;

            if (progress != null)
            {
                progress.Reset(CoreStrings.StepAppOptimization);
                progress.IncrementValue(null, "Mise à jour des authorisations...");
            }

            // This first collection is used only to count the matters for the progress bar and the
            // page count.
            DataObjects.MatterCollection entities = new DataObjects.MatterCollection(context);
            var count = entities.QueryCount();

            if (progress != null)
            {
                progress.Value = 0;
                progress.Maximum = count;
            }

            // Example: 2000 matters give 2000/999 + 1 = 3 pages, at offsets 0, 999 and 1998. When
            // the count is an exact multiple of 999, the last page is empty.
            UInt32 x = (UInt32)(count / max) + 1;
            for (int i = 0; i < x; i++)
            {
                entities = new DataObjects.MatterCollection(context);
                // Sorting by Id ascending keeps the offset-based pages stable, so pages do not
                // overlap or skip matters.
                entities.SortDescriptor.Add(DataObjects.MatterEntity.Matter, DataObjects.StandardAttributes.Id, DataObjects.SortOrder.Ascending);
                result = entities.Load((UInt32)(i * max), max);
                if (result != DataObjects.Status.Success)
                    return result;

                // Handles the empty trailing page that the page-count formula can produce.
                if (entities.Count > 0)
                {
                    foreach (var entity in entities)
                    {
                        result = SyncIntervenors(entity);
                        if (result != DataObjects.Status.Success)
                            return result;

                        if (progress != null)
                            progress.Value = progress.Value + 1;
                    }
                }
            }

            // Holds the status of the last load or sync, which is Success whenever the method
            // reaches this point.
            return result;
        }

       
    }
}
