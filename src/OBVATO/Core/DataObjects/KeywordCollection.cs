using System;
using OBVATO.Classes;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Filter;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// The keywords of a class of objects (BOClassId) in a group.
    /// </summary>
    public class KeywordCollection : BusinessObjectCollection<Keyword>
    {
        private const double c_CacheExpiration = 15;

        public KeywordCollection(Context context = null) : base(context)
        {
        }

        public KeywordCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
        }

        /// <summary>
        /// The class of the objects that the keywords tag.
        /// </summary>
        public int BOClassId { get; set; }

        public int GroupId { get; set; }

        /// <summary>
        /// The keywords of the class in the group (for the current context; read once and kept in
        /// the cache for a while unless useCache is false).
        /// </summary>
        public static KeywordCollection GetKeysOfType(Type objectType, int groupId, bool useCache = true)
        {
            Context context = Contexts.Instance.CurrentContext;
            int classId = ClassIds.Get(objectType);
            if (!useCache)
                return Load(classId, groupId, context);
            return GetKeysOfType(classId, groupId, context);
        }

        /// <summary>
        /// The keywords of the class in the group, read once and kept in the cache for a while.
        /// </summary>
        public static KeywordCollection GetKeysOfType(int classId, int groupId, Context context)
        {
            string key = JCCache.Instance.ComputeKey(typeof(Keyword), "KeywordCollection.GetKeysOfType_" + classId + "_" + groupId, context);
            return JCCache.Instance.AddOrGetExisting<KeywordCollection>(key, c_CacheExpiration, () => Load(classId, groupId, context));
        }

        private static KeywordCollection Load(int classId, int groupId, Context context)
        {
            KeywordCollection keywords = new KeywordCollection(context) { BOClassId = classId, GroupId = groupId };
            Criteria criteria = new Criteria();
            criteria.Add(new Criterion(ListEntity.Keyword, KeywordAttributes.ObjectClassId, classId), Criteria.LogicalOperartors.And);
            criteria.Add(new Criterion(ListEntity.Keyword, KeywordAttributes.GroupId, groupId), Criteria.LogicalOperartors.And);
            keywords.Load(criteria);
            return keywords;
        }

        protected override IBusinessObjectCreator<Keyword> InstanceCreator
        {
            get { return Singleton<KeywordCreator>.Instance; }
        }

        /// <summary>
        /// A keyword read by the collection carries its own values only.
        /// </summary>
        protected override void InitializeInstance(Keyword instance)
        {
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DAKeyword(Context.Storage);
        }
    }
}
