using System;
using OBVATO.Classes;
using OBVATO.Core.Filter;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class IdNumberDescriptorCollection : BusinessObjectCollection<IdNumberDescriptor>
    {
        public IdNumberDescriptorCollection(Context context = null) : base(context)
        {
        }

        public IdNumberDescriptorCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
        }

        /// <summary>
        /// The id number descriptors of the objects of the class, read once and kept in the cache
        /// for a while (RemoveInCache forgets them).
        /// </summary>
        public static IdNumberDescriptorCollection Get(int objectClassId, Context context)
        {
            return JCCache.Instance.AddOrGetExisting<IdNumberDescriptorCollection>(GetCacheKey(objectClassId, context), c_CacheExpiration, () =>
            {
                IdNumberDescriptorCollection descriptors = new IdNumberDescriptorCollection(context);
                descriptors.Load(new Criterion(BusinessEntity.IdNumberDescriptor, IdNumberDescriptorAttributes.ObjectClassId, objectClassId));
                return descriptors;
            });
        }

        public static IdNumberDescriptorCollection Get(Type objectType, Context context)
        {
            return Get(ClassIds.Get(objectType), context);
        }

        /// <summary>
        /// Forgets the cached descriptors of the class (after they were edited).
        /// </summary>
        public static void RemoveInCache(int objectClassId, Context context)
        {
            JCCache.Instance.Remove(GetCacheKey(objectClassId, context));
        }

        private static string GetCacheKey(int objectClassId, Context context)
        {
            return JCCache.Instance.ComputeKey(typeof(IdNumberDescriptor), "IdNumberDescriptorCollection.Get_" + objectClassId, context);
        }

        private const double c_CacheExpiration = 15;

        protected override IBusinessObjectCreator<IdNumberDescriptor> InstanceCreator
        {
            get { return Singleton<IdNumberDescriptorCreator>.Instance; }
        }

        /// <summary>
        /// A descriptor read by the collection carries its own values only.
        /// </summary>
        protected override void InitializeInstance(IdNumberDescriptor instance)
        {
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DAIdNumberDescriptor(Context.Storage);
        }
    }
}
