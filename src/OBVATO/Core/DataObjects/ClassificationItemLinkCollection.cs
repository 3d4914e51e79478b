using System;
using OBVATO.Core.Filter;
using System.Linq;
using System.Collections.Generic;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Classification links; under a parent, the items given to it (its class and id), in their
    /// rank order. DisableObligatoryRule lets a parent be saved without the items of its
    /// obligatory classifications.
    /// </summary>
    public class ClassificationItemLinkCollection : RankableBusinessObjectCollection<ClassificationItemLink>
    {
        public ClassificationItemLinkCollection(Context context = null) : base(ListEntity.ClassificationItemLink, context)
        {
        }

        public ClassificationItemLinkCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(ListEntity.ClassificationItemLink, parent, parentIdAttribute, assignParentTracker, context)
        {
        }

        public bool DisableObligatoryRule { get; set; }

        /// <summary>
        /// The classifications that the parent's class may be given.
        /// </summary>
        /// <summary>
        /// The classifications given to the class of the parent (cached list). Setting null drops
        /// the list, and its cache, so the next read loads it again.
        /// </summary>
        public ClassificationDefLinkCollection DefLinkCollection
        {
            get
            {
                if (m_DefLinkCollection == null)
                    m_DefLinkCollection = Parent != null ? ClassificationDefLinkCollection.Get(Parent.ClassId, Context) : new ClassificationDefLinkCollection(Context);
                return m_DefLinkCollection;
            }
            set
            {
                if (value == null && Parent != null)
                    ClassificationDefLinkCollection.RemoveInCache(Parent.ClassId, Context);
                m_DefLinkCollection = value;
            }
        }

        private ClassificationDefLinkCollection m_DefLinkCollection;

        protected override IBusinessObjectCreator<ClassificationItemLink> InstanceCreator
        {
            get { return Singleton<ClassificationItemLinkCreator>.Instance; }
        }

        /// <summary>
        /// A link read under a parent is about that parent's class.
        /// </summary>
        protected override void InitializeInstance(ClassificationItemLink instance)
        {
            if (Parent != null)
                instance.ObjectClassId = Parent.ClassId;
        }

        /// <summary>
        /// Under a parent, the parent id filter of the base applies to the links of its class only.
        /// </summary>
        protected override void AddDefaultWhere(QueryBuilder queryBuilder)
        {
            base.AddDefaultWhere(queryBuilder);
            if (Parent != null && ParentIdAttribute != null)
                queryBuilder += "AND " + ColumnName(ClassificationItemLinkAttributes.ObjectClassId) + "=" + ComputeQueryValue(ClassificationItemLinkAttributes.ObjectClassId, Parent.ClassId);
        }

        /// <summary>
        /// The links take the related object's class as well as its id.
        /// </summary>
        public override void SyncWithRelatedObject(BusinessObject relatedObject, Enum itemAttribute)
        {
            base.SyncWithRelatedObject(relatedObject, itemAttribute);
            if (relatedObject != null)
            {
                foreach (ClassificationItemLink link in this)
                    link.ObjectClassId = relatedObject.ClassId;
            }
        }

        #region Bulk load

        /// <summary>
        /// The classification items of all the links, read in one query.
        /// </summary>
        public ClassificationItemCollection LoadRelatedClassificationItems(IEnumerable<Enum> attributes = null)
        {
            ClassificationItemCollection items = new ClassificationItemCollection(Context) { LoadFlat = true };
            return RelatedObjectsLoader.Load<ClassificationItemCollection, ClassificationItem>(items, ListEntity.ClassificationItem, StandardAttributes.Id, this.Select(x => x.ClassificationItemId), attributes);
        }

        /// <summary>
        /// Adds links to the items of the source's links (not deleted), with their ranks: the
        /// owner of this collection then holds the same classifications.
        /// </summary>
        public void CopyFrom(ClassificationItemLinkCollection source)
        {
            foreach (ClassificationItemLink link in source.Where(x => !x.IsDeleted).ToList())
            {
                ClassificationItemLink copy = new ClassificationItemLink(Context);
                copy.ClassificationItemId = link.ClassificationItemId;
                copy.Rank = link.Rank;
                if (Parent != null)
                    copy.ObjectClassId = Parent.ClassId;
                Add(copy);
            }
        }

        /// <summary>
        /// Gives each link its classification item among those given, without reading it again.
        /// </summary>
        public void AssignClassificationItems(IEnumerable<ClassificationItem> items)
        {
            Dictionary<int, ClassificationItem> byId = items.GroupBy(x => x.Id).ToDictionary(x => x.Key, x => x.First());
            foreach (ClassificationItemLink link in this)
            {
                ClassificationItem item;
                if (byId.TryGetValue(link.ClassificationItemId, out item))
                {
                    link.Tracker.Pause();
                    link.ClassificationItem = item;
                    link.Tracker.Resume();
                }
            }
        }

        #endregion

        internal override DataAccessBase CreateDAInstance()
        {
            return new DAClassificationItemLink(Context.Storage);
        }
    }
}
