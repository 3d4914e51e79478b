/*
 * Manages conflict actors and the one-level master/slave mappings between them. A mapping row
 * stores the master in ActorId and the slave in OtherActorId. Lookups build Criteria filters and
 * load collections, returning null when a load fails. CanBeMapped and CanBeUnMapped only check;
 * MapActors and UnmapActors do the writes and do not call those checks. Merge resolves actors by
 * external id within a registry entity and passes their internal ids to a data-access merge query
 * run in a storage transaction.
 */
using OBVATO.Core.Conflict.DataAccess;
using OBVATO.Core.Conflict.DataObjects;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using System;
using System.Collections.Generic;
using System.Linq;

namespace OBVATO.Core.Conflict.BusinessTools
{
    public static class BTConflictActor
    {
        /// <summary>
        /// Returns null only when the load fails; otherwise it returns the entity's actors whose
        /// external id is in the list, which may be none.
        /// </summary>
        public static ConflictActorCollection GetActors(int entityId, int[] externalIds, Context context)
        {
            ConflictActorCollection _;

            Criteria criteria = new Criteria();
            criteria.Add(new Criterion(ConflictEntities.Actor, ConflictActorAttributes.EntityId, entityId));
            criteria.Add(new Criterion(ConflictEntities.Actor, ConflictActorAttributes.ExternalId, externalIds, Criterion.Operators.In), Criteria.LogicalOperartors.And);

            if ((_ = new ConflictActorCollection(context)).Load(criteria) != Status.NoError)
                return null;
            else
                return _;
             
        }

        /// <summary>
        /// Returns 0 when no actor matches. The mapping methods reject 0 as a master id. If several
        /// rows match, the first id from GetIds is used.
        /// </summary>
        public static int GetActorId(int externalId, int entityId, Context context)
        {
            var _Collection = new ConflictActorCollection(context);

            Criteria _Criteria = new Criteria();
            _Criteria.Add(new Criterion(ConflictEntities.Actor, ConflictActorAttributes.EntityId, entityId));
            _Criteria.Add(new Criterion(ConflictEntities.Actor, ConflictActorAttributes.ExternalId, externalId), Criteria.LogicalOperartors.And);

            var _Ids = _Collection.GetIds(StandardAttributes.Id, _Criteria);
            if (_Ids == null || _Ids.Count == 0) return 0;

            return _Ids.First();
        } 
            

        /// <summary>
        /// Keeps mappings one level deep: the master must not already be a slave, and no slave may
        /// already be a master. A failed load gives null, which counts as no mappings. Bad
        /// arguments return UnknownError with an empty msg.
        /// </summary>
        public static Status CanBeMapped(int masterId, int[] slavesIds, Context context, out string msg)
        {
            msg = string.Empty;
            if (context == null || slavesIds == null || !slavesIds.Any() || masterId == 0)
            {
                return Status.UnknownError;
            }

            var mappedSlaveActors = GetMappedSlaveActors(new List<int> { masterId }.ToArray(), context);
            if (mappedSlaveActors != null && mappedSlaveActors.Count > 0)
            {
                msg = CoreStrings.NotPossibleAssociatePerson;
                return Status.UnknownError;
            }

            List<int> uniqueIds = new();
            uniqueIds.AddRange(slavesIds);
            // The master is removed from the slave list before the second check, so listing it
            // among its own slaves is allowed. For master 5 and slaves [5, 7, 9], only 7 and 9 are
            // tested.
            uniqueIds.Remove(masterId);
            var mappedMasterActors = GetMappedMasterActors(uniqueIds.ToArray(), context);
            if (mappedMasterActors != null && mappedMasterActors.Count > 0)
            {
                msg = CoreStrings.NotPossibleAssociatePerson;
                return Status.UnknownError;
            }

            return Status.NoError;
        }

        /// <summary>
        /// Needs at least one mapping with masterId as master; an empty result gives
        /// InvalidArgument. If the load fails, ?.Count yields null, which is not equal to 0, so the
        /// check passes.
        /// </summary>
        public static Status CanBeUnMapped(int masterId, Context context, out string msg)
        {
            msg = string.Empty;
            if (context == null || masterId == 0)
            {
                return Status.UnknownError;
            }

            List<int> ids = new ();
            ids.Add(masterId);
            if (GetMappedMasterActors(ids.ToArray(), context)?.Count == 0)
            {
                msg = CoreStrings.UnLinkActorError;
                return Status.InvalidArgument;
            }

            return Status.NoError;
        }

        /// <summary>
        /// Loads only rows where actorId is the master; UnmapActors deletes exactly this set.
        /// </summary>
        public static ConflictMappedActorCollection GetAllMappings(int actorId, Context context)
        {
            ConflictMappedActorCollection _;

            Criteria comin_Filter = new Criteria().Add(new Criterion(ConflictEntities.MappedActor, ConflictMappedActorAttributes.ActorId, actorId));

            if ((_ = new ConflictMappedActorCollection(context)).Load(comin_Filter) != Status.NoError)
                return null;
            else
                return _;
        }

        /// <summary>
        /// First collects OtherActorId from each mapping where actorId is the master, then loads
        /// those actors with an IN filter. Null means either that no actors are mapped or that the
        /// second load failed.
        /// </summary>
        public static ConflictActorCollection GetMappedActors(int actorId, Context context)
        {
            ConflictMappedActorCollection _MappedActorCollection = new (context);
            var criteria = new Criteria().Add(new Criterion(ConflictEntities.MappedActor, ConflictMappedActorAttributes.ActorId, actorId));
            var ids = _MappedActorCollection.GetIds(ConflictMappedActorAttributes.OtherActorId, criteria);
            if (ids.Count == 0)
                return null;
            else
            {
                ConflictActorCollection _;
                criteria = new Criteria();
                criteria.Add(new Criterion(ConflictEntities.Actor, StandardAttributes.Id, ids.ToArray(), Criterion.Operators.In));
                if ((_ = new ConflictActorCollection(context)).Load(criteria) != Status.NoError)
                {
                    return null;
                }
                else
                {
                    return _;
                }
            }

        }

       

        
        /// <summary>
        /// Duplicates are collapsed first, and the number of ids found must equal the number of
        /// distinct ids. So [3, 4, 99] with 99 missing finds 2 of 3 and is rejected before any
        /// save.
        /// </summary>
        public static Status MapActors(int masterId, int[] SlavesIds, Context context)
        {
            //Verify not empty
            if (SlavesIds == null || SlavesIds.Length < 1 || context == null || masterId == 0)
            {
                return Status.UnknownError;
            }

            int[] uniqueIds = SlavesIds.ToHashSet().ToArray();

            //Validate actor ids
            ConflictActorCollection actorCollection = new ConflictActorCollection(context);
            Criteria criteria = new Criteria();
            criteria.Add(new Criterion(ConflictEntities.Actor, StandardAttributes.Id, uniqueIds, Criterion.Operators.In));
            var ids = actorCollection.GetIds(StandardAttributes.Id, criteria);

            if (uniqueIds.Length != ids.Count)
            {
                return Status.UnknownError;
            }

            // Saves one mapping per slave and skips the master, so the master is validated but
            // never mapped to itself. The loop stops at the first failing save and returns its
            // status.
            return context.Storage.Transaction(() =>
            {
                Status result = Status.NoError;
                for (int i = 0; i < uniqueIds.Length; i++)
                {
                    if (masterId != uniqueIds[i])
                    {
                        result = MapActors(masterId, uniqueIds[i], context);
                        if (result != Status.NoError)
                        {
                            return result;
                        }
                    }
                };
                return result;
            });
        }

       
        /// <summary>
        /// Saves one row with actorId as master, without any duplicate or CanBeMapped check.
        /// </summary>
        public static Status MapActors(int actorId, int otherActorId, Context context)
        {
            ConflictMappedActor mappedActor = new (context);
            mappedActor.ActorId = actorId;
            mappedActor.OtherActorId = otherActorId;
            
            return mappedActor.Save();
        }

        /// <summary>
        /// NoRecordFound comes only from a failed load; an empty mapping set is still passed to
        /// Delete.
        /// </summary>
        public static Status UnmapActors(int actorId, Context context)
        {

            var actorCollection = GetAllMappings(actorId, context);
            if(actorCollection == null)
            {
                return Status.NoRecordFound;
            }

            return actorCollection.Delete();
        }

        /// <summary>
        /// The message is null on success. Source actors missing from the entity are dropped
        /// without error.
        /// </summary>
        public static Tuple<Status, string>  Merge(int toActorExternalId, int[] fromActorExternalIds, string registryKey, Context context)
        {

            var entity = BTConflictEntity.GetFromKey(registryKey, context);
            if (entity == null)
            {
                return new Tuple<Status, string>(Status.InvalidArgument, $"Conflict entity {registryKey} is not found!");
            }

            var actorIds = fromActorExternalIds.ToHashSet();
            actorIds.Add(toActorExternalId); 
            var actors = BTConflictActor.GetActors(entity.Id, actorIds.ToArray(), context);
            var toActor = actors?.FirstOrDefault(x => x.ExternalId == toActorExternalId);
            if (toActor == null)
            {
                return new Tuple<Status, string>(Status.InvalidArgument, $"Actor with external id {toActorExternalId} is not found!");
            }
            // For target 10 and sources [10, 20, 30] where only 10 and 20 exist, this holds just
            // the internal id of actor 20.
            var fromActorIds = actors.Where(x => x.ExternalId != toActorExternalId).Select(x => x.Id).ToArray();

            var result = context.Storage.Transaction(() =>
            {
                var storage = new DAConflictActor(context.Storage);
                var query = storage.BuildMergeActorQuery(toActor.Id, fromActorIds);
                var result = storage.ExecuteNonQuery(query);
                return result;
            });

            if (result != Status.NoError)
            {
                return new Tuple<Status, string>(result , $"an error occured while merging actor in the conflict of interest.");
            }
            return new Tuple<Status, string>(result, null);
        }
        /// <summary>
        /// CanBeMapped passes the master here to learn whether it is already the slave side of some
        /// mapping.
        /// </summary>
        private static ConflictMappedActorCollection GetMappedSlaveActors(int[] slavesIds, Context context)
        {
            ConflictMappedActorCollection _;
            Criteria comin_Filter = new();
            comin_Filter.Add(new Criterion(ConflictEntities.MappedActor, ConflictMappedActorAttributes.OtherActorId, slavesIds, Criterion.Operators.In));

            if ((_ = new ConflictMappedActorCollection(context)).Load(comin_Filter) != Status.NoError)
                return null;
            else
                return _;
        }

        private static ConflictMappedActorCollection GetMappedMasterActors(int[] masterIds, Context context)
        {
            ConflictMappedActorCollection _;
            Criteria comin_Filter = new();
            comin_Filter.Add(new Criterion(ConflictEntities.MappedActor, ConflictMappedActorAttributes.ActorId, masterIds, Criterion.Operators.In));

            if ((_ = new ConflictMappedActorCollection(context)).Load(comin_Filter) != Status.NoError)
                return null;
            else
                return _;
        }


        /// <summary>
        /// A mapping in either direction matches, so rows (1, 2) and (2, 1) both count for actors 1
        /// and 2.
        /// </summary>
        private static bool IsAlreadyMapped(int actorId, int otherActorId, ConflictMappedActorCollection existingMappings)
        {
            return existingMappings.Any(x => 
                (x.ActorId == actorId && x.OtherActorId == otherActorId) ||
                (x.ActorId == otherActorId && x.OtherActorId == actorId));
        }

    }
}
