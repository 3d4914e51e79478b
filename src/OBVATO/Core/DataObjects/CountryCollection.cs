/*
 * Holds Country items. Its static Get returns the whole list through JCCache instead of reading
 * storage on each call. CountryCreator builds each item, and DACountry supplies the rows through
 * Context.Storage.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.DataObjects
{
    public class CountryCollection : BusinessObjectCollection<Country>
    {
        public CountryCollection(Context context = null) : base(context)
        {
        }

        /// <summary>
        /// All the countries, read once and kept in the cache for a while.
        /// </summary>
        public static CountryCollection Get(Context context)
        {
            // The key combines the Country type, a fixed label and the context. The lambda below
            // builds the value that JCCache stores under this key.
            string key = JCCache.Instance.ComputeKey(typeof(Country), "CountryCollection.Get", context);
            return JCCache.Instance.AddOrGetExisting<CountryCollection>(key, c_CacheExpiration, () =>
            {
                // The list is built with the parentless constructor in the caller's context, then
                // loaded before it is handed to the cache.
                CountryCollection countries = new CountryCollection(context);
                countries.Load();
                return countries;
            });
        }

        /// <summary>
        /// Expiration passed to AddOrGetExisting for the cached list, in whatever unit JCCache
        /// takes.
        /// </summary>
        private const double c_CacheExpiration = 15;

        public CountryCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
        }

        protected override IBusinessObjectCreator<Country> InstanceCreator
        {
            get { return Singleton<CountryCreator>.Instance; }
        }

        /// <summary>
        /// A country read by a collection carries its own values only.
        /// </summary>
        protected override void InitializeInstance(Country instance)
        {
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DACountry(Context.Storage);
        }
    }
}
