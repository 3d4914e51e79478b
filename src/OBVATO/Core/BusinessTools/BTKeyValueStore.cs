/*
 * Static wrappers over context.Storage.KeyValueStore that store values as their ToString() text.
 * Add, Update and key-based Delete also pass the current user code. BuildGetIntValueQuery wraps
 * the store's get command as an integer-cast subquery for embedding in larger SQL.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Utilities;
using OBVATO.Utilities.Logging;
using System;
using System.Collections.Generic;
using System.Linq;

namespace OBVATO.Core.BusinessTools
{
    public class BTKeyValueStore
    {
        #region - Constants -
        private const int c_DefaultKeyLenght = 32;
        #endregion

        #region - Methods -
        /// <summary>
        /// Stores value.ToString() under a newly generated key and returns that key through out.
        /// keyLenght defaults to 32. A null value throws NullReferenceException at the ToString
        /// call.
        /// </summary>
        public static Status Add(object value, Context context, out string key, int keyLenght = c_DefaultKeyLenght)
        {
            return context.Storage.KeyValueStore.Add(value.ToString(), context.CurrentUserCode, keyLenght, out key);
        }
        public static Status Add(string key, object value, Context context)
        {
            return context.Storage.KeyValueStore.Add(key, value.ToString(), context.CurrentUserCode);
        }
       
        public static string Get(string key, Context context)
        {
            return context.Storage.KeyValueStore.Get(key);
        }

        public static Status Update(string key, object value, Context context)
        {
            return context.Storage.KeyValueStore.Update(key, value.ToString(), context.CurrentUserCode);
        }

        public static Status Delete(string key, Context context, bool hardDelete = false)
        {
            return context.Storage.KeyValueStore.Delete(key, context.CurrentUserCode, hardDelete);
        }

        public static Status Delete(ICriteria criteria, Context context, bool hardDelete = false)
        {
            return context.Storage.KeyValueStore.Delete(criteria, hardDelete);
        }

        /// <summary>
        /// Turns the store's get command into a parenthesized subquery with a PostgreSQL integer
        /// cast; for example, "SELECT ...;" becomes "(SELECT ...)::integer". Only the last ';' is
        /// removed, and only when it is not the first character.
        /// </summary>
        public static string BuildGetIntValueQuery(string key, Context context)
        {
            string getQuery = context.Storage.KeyValueStore.BuildGetCommand(key);
            int scIndex = getQuery.LastIndexOf(';');
            if (scIndex > 0) 
                getQuery = getQuery.Remove(scIndex); // remove the ';' at the end as it breaks the sql parenthesis call

            return $"({getQuery})::integer";
        }

        public static IEnumerable<KeyValueStoreItem> Find(ICriteria criteria, Context context)
        {
            return context.Storage.KeyValueStore.Find(criteria);
        }

        public static long Count(ICriteria criteria, Context context)
        {
            return context.Storage.KeyValueStore.Count(criteria);
        }

        #endregion
    }
}
