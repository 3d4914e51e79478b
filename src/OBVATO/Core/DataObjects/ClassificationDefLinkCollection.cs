using System;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Filter;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Links of classifications to classes; under a classification, the classes it is given to.
    /// </summary>
    public class ClassificationDefLinkCollection : BusinessObjectCollection<ClassificationDefLink>
    {
        private const double c_CacheExpiration = 15;

        public ClassificationDefLinkCollection(Context context = null) : base(context)
        {
        }

        public ClassificationDefLinkCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
        }

        /// <summary>
        /// The links of the classifications given to the class, read once and kept in the cache
        /// for a while.
        /// </summary>
        public static ClassificationDefLinkCollection Get(int objectClassId, Context context)
        {
            string key = JCCache.Instance.ComputeKey(typeof(ClassificationDefLink), "ClassificationDefLinkCollection.Get_" + objectClassId, context);
            return JCCache.Instance.AddOrGetExisting<ClassificationDefLinkCollection>(key, c_CacheExpiration, () =>
            {
                ClassificationDefLinkCollection links = new ClassificationDefLinkCollection(context);
                links.Load(new Criterion(ListEntity.ClassificationDefLink, ClassificationDefLinkAttributes.ObjectClassId, objectClassId));
                return links;
            });
        }

        /// <summary>
        /// Drops the cached links of the class: the next Get reads them again.
        /// </summary>
        public static void RemoveInCache(int objectClassId, Context context)
        {
            JCCache.Instance.Remove(JCCache.Instance.ComputeKey(typeof(ClassificationDefLink), "ClassificationDefLinkCollection.Get_" + objectClassId, context));
        }

        protected override IBusinessObjectCreator<ClassificationDefLink> InstanceCreator
        {
            get { return Singleton<ClassificationDefLinkCreator>.Instance; }
        }

        /// <summary>
        /// A link read under its classification refers to it without reading it again.
        /// </summary>
        protected override void InitializeInstance(ClassificationDefLink instance)
        {
            if (Parent is ClassificationDef)
                instance.Definition = (ClassificationDef)Parent;
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DAClassificationDefLink(Context.Storage);
        }
    }
}
