/*
 * Reads the property definitions that belong to one object class. The static Get caches the loaded
 * collection under a key built from the class id and the context, for c_CacheExpiration. Later
 * calls with the same key return the cached collection instead of reading storage again. The Type
 * overload first turns a type into its class id with ClassIds.Get. Items are made by the shared
 * BusinessObjectPropertyDefCreator and get no setup from the collection.
 */
using System;
using OBVATO.Classes;
using OBVATO.Core.Filter;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class BusinessObjectPropertyDefCollection : BusinessObjectCollection<BusinessObjectPropertyDef>
    {
        public BusinessObjectPropertyDefCollection(Context context = null) : base(context)
        {
        }

        public BusinessObjectPropertyDefCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
        }

        /// <summary>
        /// The property definitions of the objects of the class, read once and kept in the cache
        /// for a while.
        /// </summary>
        public static BusinessObjectPropertyDefCollection Get(int objectClassId, Context context)
        {
            // The class id is part of the key. For example, class 7 gives the suffix
            // "BusinessObjectPropertyDefCollection.Get_7", so each class is cached apart, and
            // ComputeKey also brings in the context.
            string key = JCCache.Instance.ComputeKey(typeof(BusinessObjectPropertyDef), "BusinessObjectPropertyDefCollection.Get_" + objectClassId, context);
            return JCCache.Instance.AddOrGetExisting<BusinessObjectPropertyDefCollection>(key, c_CacheExpiration, () =>
            {
                BusinessObjectPropertyDefCollection definitions = new BusinessObjectPropertyDefCollection(context);
                // The factory runs only when the key is not yet cached. It loads every definition
                // whose ObjectClassId equals the given id.
                definitions.Load(new Criterion(BusinessEntity.BusinessObjectPropertyDef, BusinessObjectPropertyDefAttributes.ObjectClassId, objectClassId));
                return definitions;
            });
        }

        public static BusinessObjectPropertyDefCollection Get(Type objectType, Context context)
        {
            // Both overloads share one cache entry per class, because the Type is reduced to its
            // class id first.
            return Get(ClassIds.Get(objectType), context);
        }

        /// <summary>
        /// This is passed as the expiration of each cached entry. Its unit is set by JCCache.
        /// </summary>
        private const double c_CacheExpiration = 15;

        protected override IBusinessObjectCreator<BusinessObjectPropertyDef> InstanceCreator
        {
            get { return Singleton<BusinessObjectPropertyDefCreator>.Instance; }
        }

        /// <summary>
        /// A definition read by the collection carries its own values only.
        /// </summary>
        protected override void InitializeInstance(BusinessObjectPropertyDef instance)
        {
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DABusinessObjectPropertyDef(Context.Storage);
        }
    }
}
