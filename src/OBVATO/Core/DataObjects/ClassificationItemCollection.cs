using System;
using OBVATO.Core.Filter;
using System.Linq;
using System.Collections.Generic;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Classification items: under a classification, its tree of items (the active ones unless
    /// the classification loads them all); under an item, its children.
    /// </summary>
    public class ClassificationItemCollection : HierarchicalBusinessObjectCollection<ClassificationItem, ClassificationItemCollection>
    {
        public ClassificationItemCollection(Context context = null) : base(context)
        {
        }

        public ClassificationItemCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
        }

        protected override IBusinessObjectCreator<ClassificationItem> InstanceCreator
        {
            get { return Singleton<ClassificationItemCreator>.Instance; }
        }

        protected override void AddDefaultWhere(QueryBuilder queryBuilder)
        {
            base.AddDefaultWhere(queryBuilder);
            ClassificationDef definition = Parent as ClassificationDef;
            if (definition != null && !definition.LoadAllItems)
            {
                queryBuilder.AppendWhereOrAnd();
                queryBuilder += ColumnName(ClassificationItemAttributes.IsActive) + "=" + queryBuilder.FormatParam(true);
            }
        }

        /// <summary>
        /// The first item of the tree (the items, then their children, depth first) that
        /// matches; null when none does.
        /// </summary>
        public ClassificationItem FindRecursively(Func<ClassificationItem, bool> predicate)
        {
            foreach (ClassificationItem item in this)
            {
                if (predicate(item))
                    return item;
                ClassificationItem found = item.Children != null ? item.Children.FindRecursively(predicate) : null;
                if (found != null)
                    return found;
            }
            return null;
        }

        /// <summary>
        /// The first item of the tree whose name, in French or in English, is the value; null when
        /// none is.
        /// </summary>
        public ClassificationItem Find(string value, StringComparison comparison)
        {
            return FindRecursively(x => x.Value != null && x.Value.IsEqual(value, comparison));
        }

        #region Bulk load

        /// <summary>
        /// The classifications of all the items, read in one query.
        /// </summary>
        public ClassificationDefCollection LoadRelatedClassificationDefs(IEnumerable<Enum> attributes = null)
        {
            return RelatedObjectsLoader.Load<ClassificationDefCollection, ClassificationDef>(new ClassificationDefCollection(Context), ListEntity.ClassificationDef, StandardAttributes.Id, this.Select(x => x.ClassificationDefId), attributes);
        }

        /// <summary>
        /// Gives each item its classification among those given, without reading it again.
        /// </summary>
        public void AssignClassificationDefs(IEnumerable<ClassificationDef> definitions)
        {
            Dictionary<int, ClassificationDef> byId = definitions.GroupBy(x => x.Id).ToDictionary(x => x.Key, x => x.First());
            foreach (ClassificationItem item in this)
            {
                ClassificationDef definition;
                if (byId.TryGetValue(item.ClassificationDefId, out definition))
                {
                    item.Tracker.Pause();
                    item.Definition = definition;
                    item.Tracker.Resume();
                }
            }
        }

        #endregion

        internal override DataAccessBase CreateDAInstance()
        {
            return new DAClassificationItem(Context.Storage);
        }
    }
}
