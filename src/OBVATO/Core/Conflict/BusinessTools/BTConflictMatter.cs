/*
 * Loads conflict matters, either by entity and a list of external ids or by entity and matter
 * number, and builds a raw SQL criterion for change detection. That criterion is a correlated
 * EXISTS subquery over a matter and its matter-actor rows, actors, relations and entity. It only
 * works when added to a query whose FROM names the matter table by its plain table name.
 */
using OBVATO.Core.Conflict.DataAccess;
using OBVATO.Core.Conflict.DataObjects;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Security;
using OBVATO.Core.Storage;
using System;
using System.Linq;

namespace OBVATO.Core.Conflict.BusinessTools
{
    public static class BTConflictMatter
    {
        /// <summary>
        /// Returns null when the load fails; otherwise the entity's matters whose external id is in
        /// the list, which may be none.
        /// </summary>
        public static ConflictMatterCollection GetMatters(int entityId, int[] externalIds, Context context)
        {
            ConflictMatterCollection _;

            Criteria criteria = new Criteria();
            criteria.Add(new Criterion(ConflictEntities.Matter, ConflictMatterAttributes.EntityId, entityId));
            criteria.Add(new Criterion(ConflictEntities.Matter, ConflictMatterAttributes.ExternalId, externalIds, Criterion.Operators.In), Criteria.LogicalOperartors.And);

            if ((_ = new ConflictMatterCollection(context)).Load(criteria) != Status.NoError)
                return null;
            else
                return _;

        }


        /// <summary>
        /// Will return a criterion that can be added to a conflict Matter criteria, to also filter Matter by lastmodifiedOn date of it's sub objects relation, actor and matteractor. 
        /// </summary>
        /// <param name="context"></param>
        /// <param name="lastModifiedOn">DateTime of entitytracking.ModifiedOn to compare with.</param>
        /// <returns></returns>
        public static Criterion GetLastModifiedOnCriterion(Context context, DateTime lastModifiedOn)
        {
            // The attribute mappers turn logical attributes into column names, and TableName gives
            // the physical tables, so the SQL follows the storage mapping.
            var _StorageAttributesMapperMatter = context.Storage.GetAttributesMapping(ConflictEntities.Matter);
            var _StorageAttributesMapperMatterActor = context.Storage.GetAttributesMapping(ConflictEntities.MatterActor);
            var _StorageAttributesMapperRelation = context.Storage.GetAttributesMapping(ConflictEntities.Relation);
            var _StorageAttributesMapperActor = context.Storage.GetAttributesMapping(ConflictEntities.Actor);
            var _StorageAttributesMapperEntity = context.Storage.GetAttributesMapping(ConflictEntities.Entity);

            var _MatterTable = context.Storage.TableName(ConflictEntities.Matter);
            var _MatterActorTable = context.Storage.TableName(ConflictEntities.MatterActor);
            var _RelationTable = context.Storage.TableName(ConflictEntities.Relation);
            var _ActorTable = context.Storage.TableName(ConflictEntities.Actor);
            var _EntityTable = context.Storage.TableName(ConflictEntities.Entity);

            var _QueryBuilder = context.Storage.CreateQueryBuilder();
            _QueryBuilder.Append("(EXISTS (SELECT 1 ");
            _QueryBuilder.Append($" FROM {_MatterTable} as othermatter ");
            // Left joins keep the matter row even when it has no matter actors, relations or
            // entity. A missing row's ModifiedOn is NULL, so its comparison is not true and the
            // other rows decide.
            _QueryBuilder.Append($" LEFT JOIN {_MatterActorTable} as othermatteractor ");
            _QueryBuilder.Append($" ON othermatter.{_StorageAttributesMapperMatter.Get(StandardAttributes.Id)} = othermatteractor.{_StorageAttributesMapperMatterActor.Get(ConflictMatterActorAttributes.MatterId)}");
            _QueryBuilder.Append($" LEFT JOIN {_ActorTable} as otheractor ");
            // An actor row joins if it is the matter actor's actor or from-actor, or the matter's
            // ErdId or ClientActorId, so a change to any of those actors counts.
            _QueryBuilder.Append($" ON otheractor.{_StorageAttributesMapperActor.Get(StandardAttributes.Id)} = othermatteractor.{_StorageAttributesMapperMatterActor.Get(ConflictMatterActorAttributes.ActorId)} OR otheractor.{_StorageAttributesMapperActor.Get(StandardAttributes.Id)} = othermatteractor.{_StorageAttributesMapperMatterActor.Get(ConflictMatterActorAttributes.FromActorId)}");
            _QueryBuilder.Append($" OR otheractor.{_StorageAttributesMapperActor.Get(StandardAttributes.Id)} = othermatter.{_StorageAttributesMapperMatter.Get(ConflictMatterAttributes.ErdId)} OR otheractor.{_StorageAttributesMapperActor.Get(StandardAttributes.Id)} = othermatter.{_StorageAttributesMapperMatter.Get(ConflictMatterAttributes.ClientActorId)}");
            _QueryBuilder.Append($" LEFT JOIN {_RelationTable} as otherrelation "); 
            // Relations join through either the matter actor's RelationId or its PositionId.
            _QueryBuilder.Append($" ON otherrelation.{_StorageAttributesMapperRelation.Get(StandardAttributes.Id)} = othermatteractor.{_StorageAttributesMapperMatterActor.Get(ConflictMatterActorAttributes.RelationId)} OR otherrelation.{_StorageAttributesMapperRelation.Get(StandardAttributes.Id)} = othermatteractor.{_StorageAttributesMapperMatterActor.Get(ConflictMatterActorAttributes.PositionId)}");
            _QueryBuilder.Append($" LEFT JOIN {_EntityTable} as otherentity ON otherentity.{_StorageAttributesMapperEntity.Get(StandardAttributes.Id)} = othermatter.{_StorageAttributesMapperMatter.Get(ConflictMatterAttributes.EntityId)}");
            // This ties the subquery to the outer row through the unaliased matter table name, so
            // the outer query has to refer to that table by this name.
            _QueryBuilder.Append($" WHERE othermatter.{_StorageAttributesMapperMatter.Get(StandardAttributes.Id)} = {_MatterTable}.{_StorageAttributesMapperMatter.Get(StandardAttributes.Id)} AND ");

            // The matter matches when any of the five joined rows has a ModifiedOn strictly later
            // than lastModifiedOn. A row modified exactly at that moment does not count.
            _QueryBuilder.Append($" (othermatter.{_StorageAttributesMapperMatter.Get(TrackingAttributes.ModifiedOn)} > {_QueryBuilder.FormatParam(lastModifiedOn, false)} OR ");
            _QueryBuilder.Append($" othermatteractor.{_StorageAttributesMapperMatterActor.Get(TrackingAttributes.ModifiedOn)} > {_QueryBuilder.FormatParam(lastModifiedOn, false)} OR ");
            _QueryBuilder.Append($" otheractor.{_StorageAttributesMapperActor.Get(TrackingAttributes.ModifiedOn)} > {_QueryBuilder.FormatParam(lastModifiedOn, false)} OR ");
            _QueryBuilder.Append($" otherrelation.{_StorageAttributesMapperRelation.Get(TrackingAttributes.ModifiedOn)} > {_QueryBuilder.FormatParam(lastModifiedOn, false)} OR ");
            _QueryBuilder.Append($" otherentity.{_StorageAttributesMapperEntity.Get(TrackingAttributes.ModifiedOn)} > {_QueryBuilder.FormatParam(lastModifiedOn, false)})))");

            // A trailing semicolon from CommandText is trimmed so the text can sit inside a larger
            // WHERE clause as a Literal criterion with no entity or attribute.
            var _Criterion = new Criterion(null, null, new Litteral (_QueryBuilder.CommandText.TrimEnd(';')), Criterion.Operators.Literal, null);
            return _Criterion;

        }

        /// <summary>
        /// Null means either a failed load or no match. When several matters share the number, the
        /// first one loaded is returned.
        /// </summary>
        public static ConflictMatter GetMatter(Context context, int entityId, string matterNumber)
        {
            ConflictMatterCollection _;

            Criteria _Criteria = new Criteria();
            _Criteria.Add(new Criterion(ConflictEntities.Matter, ConflictMatterAttributes.EntityId, entityId));
            _Criteria.Add(new Criterion(ConflictEntities.Matter, ConflictMatterAttributes.MatterNumber, matterNumber), Criteria.LogicalOperartors.And);

            if ((_ = new ConflictMatterCollection(context)).Load(_Criteria) != Status.NoError)
                return null;
            else
                return _.FirstOrDefault();
        }
    }
}
