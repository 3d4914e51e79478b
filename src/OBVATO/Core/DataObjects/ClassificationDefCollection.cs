using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Classes;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Filter;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Classifications (definitions). Get gives them from the cache: all of them, or those given
    /// to a class of objects; ClearCache forgets what Get kept.
    /// </summary>
    public class ClassificationDefCollection : BusinessObjectCollection<ClassificationDef>
    {
        private const double c_CacheExpiration = 15;
        private static readonly HashSet<string> s_CacheKeys = new HashSet<string>();

        public ClassificationDefCollection(Context context = null) : base(context)
        {
        }

        public ClassificationDefCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
        }

        /// <summary>
        /// All the classifications, read once and kept in the cache for a while (for the whole
        /// database when useDatabaseName, else for the context's connection).
        /// </summary>
        public static ClassificationDefCollection Get(Context context, bool useDatabaseName)
        {
            return GetCached(GetCacheKey("all", context, useDatabaseName), () =>
            {
                ClassificationDefCollection definitions = new ClassificationDefCollection(context);
                definitions.Load();
                return definitions;
            });
        }

        /// <summary>
        /// The classifications given to the class of objects, read once and kept in the cache for
        /// a while.
        /// </summary>
        public static ClassificationDefCollection Get(int objectClassId, Context context)
        {
            return GetCached(GetCacheKey(objectClassId, context, false), () =>
            {
                ClassificationDefCollection definitions = new ClassificationDefCollection(context);
                int[] ids = ClassificationDefLinkCollection.Get(objectClassId, context).Select(x => x.DefinitionId).Distinct().ToArray();
                if (ids.Length > 0)
                    definitions.Load(new Criterion(ListEntity.ClassificationDef, StandardAttributes.Id, ids, Criterion.Operators.In));
                return definitions;
            });
        }

        public static ClassificationDefCollection Get(Type objectType, Context context)
        {
            return Get(ClassIds.Get(objectType), context);
        }

        /// <summary>
        /// Forgets the classifications kept by Get (after classifications were created or
        /// changed).
        /// </summary>
        public static void ClearCache(Context context, bool useDatabaseName)
        {
            lock (s_CacheKeys)
            {
                foreach (string key in s_CacheKeys)
                    JCCache.Instance.Remove(key);
                s_CacheKeys.Clear();
            }
        }

        private static string GetCacheKey(object identifier, Context context, bool useDatabaseName)
        {
            if (useDatabaseName && context.Storage.DbDescriptor != null)
                return JCCache.Instance.ComputeKey(typeof(ClassificationDef), identifier, context.Storage.DbDescriptor.Name);
            return JCCache.Instance.ComputeKey(typeof(ClassificationDef), identifier, context);
        }

        private static ClassificationDefCollection GetCached(string key, Func<ClassificationDefCollection> load)
        {
            lock (s_CacheKeys)
                s_CacheKeys.Add(key);
            return JCCache.Instance.AddOrGetExisting(key, c_CacheExpiration, load);
        }

        protected override IBusinessObjectCreator<ClassificationDef> InstanceCreator
        {
            get { return Singleton<ClassificationDefCreator>.Instance; }
        }

        /// <summary>
        /// A classification read by the collection carries its own values only.
        /// </summary>
        protected override void InitializeInstance(ClassificationDef instance)
        {
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DAClassificationDef(Context.Storage);
        }
    }
}
