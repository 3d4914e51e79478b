using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Filter;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// The index row of one actor of one matter (table indexed_data.matter_actor): the kinds of
    /// link the actor has with the matter (StandardClassTypes: intervenor, intervenor relation...),
    /// the ids of those links (the Intervenor or IntervenorRelation ids) and their classifications.
    /// SyncMatter rebuilds the rows of a matter from its intervenors.
    /// </summary>
    public class IndexedMatterActor : BusinessObject
    {
        public IndexedMatterActor(Context context = null) : base(context)
        {
        }

        public IndexedMatterActor(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public IndexedMatterActor(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DAIndexedMatterActor(Context.Storage);
        }

        /// <summary>
        /// Brings the rows of the matter in line with its intervenors and their relations: one row
        /// an actor, updated in place when it exists, added when it is new; the rows of actors that
        /// are no longer linked are deleted. actorIds, when given, limits the sync to those actors.
        /// existing holds the rows already read for the matter (they are read when null).
        /// </summary>
        public static Status SyncMatter(Matter matter, Context context, int[] actorIds = null, IEnumerable<IndexedMatterActor> existing = null)
        {
            context = context ?? matter.Context;
            if (existing == null)
            {
                var loaded = new IndexedMatterActorCollection(context);
                if (matter.Id > 0)
                    loaded.Load(new Criterion(IndexedDataEntity.MatterActor, IndexedMatterActorAttributes.MatterId, matter.Id));
                existing = loaded;
            }

            // The links of each actor: (kind, link id, classifications).
            var links = new Dictionary<int, List<(StandardClassTypes Type, int Id, ClassificationItemLinkCollection Classifications)>>();
            void AddLink(int actorId, StandardClassTypes type, int id, ClassificationItemLinkCollection classifications)
            {
                if (actorId <= 0 || (actorIds != null && !actorIds.Contains(actorId)))
                    return;
                if (!links.TryGetValue(actorId, out var list))
                    links[actorId] = list = new List<(StandardClassTypes, int, ClassificationItemLinkCollection)>();
                // The index utilities read each link's item: a link without one (a migrated party
                // whose role did not come along) is left out.
                var withItems = new ClassificationItemLinkCollection(context);
                withItems.AddRange(classifications.Where(x => x.ClassificationItem != null));
                list.Add((type, id, withItems));
            }

            if (!matter.IsDeleted)
            {
                foreach (Intervenor intervenor in matter.Intervenors.Where(x => !x.IsDeleted))
                {
                    AddLink(intervenor.ActorId, StandardClassTypes.Intervenor, intervenor.Id, intervenor.Classifications);
                    foreach (IntervenorRelation relation in intervenor.Relations.Where(x => !x.IsDeleted))
                        AddLink(relation.RelatedToId, StandardClassTypes.IntervenorRelation, relation.Id, relation.Classifications);
                }
            }

            Status result = Status.Success;
            var rows = existing.Where(x => actorIds == null || actorIds.Contains(x.ActorId)).ToList();
            foreach (IndexedMatterActor row in rows.Where(x => !links.ContainsKey(x.ActorId)))
            {
                row.Delete();
                result = row.Save();
                if (result != Status.Success)
                    return result;
            }

            foreach (var pair in links)
            {
                IndexedMatterActor row = rows.FirstOrDefault(x => x.ActorId == pair.Key) ?? new IndexedMatterActor(context);
                row.MatterId = matter.Id;
                row.ActorId = pair.Key;
                row.MatterIsRestricted = matter.IsRestricted;
                row.RelationTypes = pair.Value.Select(x => (int)x.Type).Distinct().ToArray();
                row.RelationIds = pair.Value.Select(x => x.Id).ToArray();
                row.RelationClassItemIds = pair.Value.SelectMany(x => IndexedDataUtility.AddClassificationItemIds(x.Classifications) ?? new int[0]).Distinct().ToArray();
                row.RelationClassDefIds = pair.Value.SelectMany(x => IndexedDataUtility.AddClassificationDefIds(x.Classifications) ?? new int[0]).Distinct().ToArray();
                result = row.Save();
                if (result != Status.Success)
                    return result;
            }

            return result;
        }

        #region Properties

        public int ActorId
        {
            get { return Attributes[IndexedMatterActorAttributes.ActorId].CastTo<int>(); }
            set { SetAttribute(IndexedMatterActorAttributes.ActorId, value); }
        }

        public int MatterId
        {
            get { return Attributes[IndexedMatterActorAttributes.MatterId].CastTo<int>(); }
            set { SetAttribute(IndexedMatterActorAttributes.MatterId, value); }
        }

        /// <summary>
        /// The kinds of link (StandardClassTypes values).
        /// </summary>
        public int[] RelationTypes
        {
            get { return Attributes[IndexedMatterActorAttributes.RelationTypes] as int[]; }
            set { SetAttribute(IndexedMatterActorAttributes.RelationTypes, value); }
        }

        /// <summary>
        /// The ids of the links (Intervenor or IntervenorRelation ids).
        /// </summary>
        public int[] RelationIds
        {
            get { return Attributes[IndexedMatterActorAttributes.RelationIds] as int[]; }
            set { SetAttribute(IndexedMatterActorAttributes.RelationIds, value); }
        }

        public int[] RelationClassItemIds
        {
            get { return Attributes[IndexedMatterActorAttributes.RelationClassItemIds] as int[]; }
            set { SetAttribute(IndexedMatterActorAttributes.RelationClassItemIds, value); }
        }

        public int[] RelationClassDefIds
        {
            get { return Attributes[IndexedMatterActorAttributes.RelationClassDefIds] as int[]; }
            set { SetAttribute(IndexedMatterActorAttributes.RelationClassDefIds, value); }
        }

        public bool MatterIsRestricted
        {
            get { return Attributes[IndexedMatterActorAttributes.MatterIsRestricted].CastTo<bool>(); }
            set { SetAttribute(IndexedMatterActorAttributes.MatterIsRestricted, value); }
        }

        #endregion
    }
}
