using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Divisions, those of a country when built under it.
    /// </summary>
    public class DivisionCollection : BusinessObjectCollection<Division>
    {
        public DivisionCollection(Context context = null) : base(context)
        {
        }

        public DivisionCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
        }

        /// <summary>
        /// All the divisions, read once and kept in the cache for a while.
        /// </summary>
        public static DivisionCollection Get(Context context)
        {
            string key = JCCache.Instance.ComputeKey(typeof(Division), "DivisionCollection.Get", context);
            return JCCache.Instance.AddOrGetExisting<DivisionCollection>(key, c_CacheExpiration, () =>
            {
                DivisionCollection divisions = new DivisionCollection(context);
                divisions.Load();
                return divisions;
            });
        }

        private const double c_CacheExpiration = 15;

        protected override IBusinessObjectCreator<Division> InstanceCreator
        {
            get { return Singleton<DivisionCreator>.Instance; }
        }

        /// <summary>
        /// A division read under a country belongs to it.
        /// </summary>
        protected override void InitializeInstance(Division instance)
        {
            if (Parent is Country)
                instance.CountryId = Parent.Id;
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DADivision(Context.Storage);
        }
    }
}
