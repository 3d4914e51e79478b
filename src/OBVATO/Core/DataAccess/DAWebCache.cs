using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataAccess
{
   /// <summary>
   /// Data access for cached JSON entries. Every successful load pushes the loaded keys' expiry
   /// forward and then purges whatever has expired.
   /// </summary>
   internal class DAWebCache : DataAccessBase
   {
      private Logger m_logger;

      public DAWebCache(DbStorage storage) : base(WebCacheEntity.WebCache, storage)
      {
      }

      internal override Status DoLoad(QueryBuilder query, StorageAttributesMapper attributeMappings, out List<JCAttributeCollection> rows)
      {
         // Only a successful load extends and purges. On any other status the rows are left
         // untouched and the status is returned unchanged.
         Status status = base.DoLoad(query, attributeMappings, out rows);

         if(status == Status.NoError)
         {
            // Extend the cache expiration times for the cache entries that the user loaded.
            // Do this first because we then clean up any expire entries (to include the
            // cache that the user just vitally loaded).
            string[] cacheKeys = rows
               .Select(x => x[WebCacheAttributes.Key].CastTo<string>())
               .ToArray();

            // The guard skips an empty result, although ExtendCacheExpiration would also return
            // NoData for it.
            if(cacheKeys.Length > 0) ExtendCacheExpiration(cacheKeys);

            // Clean up cache rows that are expired
            CleanCache();
         }

         return status;
      }

      internal override Status DoLoad(QueryBuilder query, StorageAttributesMapper attributeMappings, JCAttributeCollection attributes)
      {
         // Single-entry load. The key is read from the attributes that the base load filled in.
         Status status = base.DoLoad(query, attributeMappings, attributes);

         if(status == Status.NoError)
         {
            // Extend the cache expiration times for the cache entry that the user loaded.
            // Do this first because we then clean up any expire entries (to include the
            // cache that the user just vitally loaded).
            ExtendCacheExpiration(new string[] { attributes[WebCacheAttributes.Key].CastTo<string>() });

            // Clean up cache rows that are expired
            CleanCache();
         }

         return status;
      }

      /// <summary>
      /// Deletes every entry whose expires_on is at or before the current UTC time. The comparison
      /// is inclusive, so an entry expiring exactly now is removed.
      /// </summary>
      public Status CleanCache()
      {
         DateTime now = DateTimeOffset.Now.UtcDateTime;

         QueryBuilder query = Storage.CreateQueryBuilder();
            query += "DELETE FROM " + TableName;
            query += " WHERE " + ColumnName(WebCacheAttributes.ExpiresOn) + " <= " + query.FormatParam(now, false) + "::timestamp";

         return ExecuteNonQuery(query);
      }

      /// <summary>
      /// Sets expires_on to now plus extend_lifetime minutes. For example, with extend_lifetime 30
      /// and now at 12:00 UTC, the new expiry is 12:30. Rows with a null extend_lifetime keep their
      /// fixed expiry.
      /// </summary>
      public Status ExtendCacheExpiration(string[] cacheKeys)
      {
         // A null or empty key list returns NoData and issues no query.
         if(cacheKeys == null || cacheKeys.Length == 0) return Status.NoData;

         DateTime now = DateTimeOffset.Now.UtcDateTime;

         QueryBuilder query = Storage.CreateQueryBuilder();
            query += "UPDATE " + TableName + " SET " + ColumnName(WebCacheAttributes.ExpiresOn) + " = " + query.FormatParam(now, false) + "::timestamp + (" + ColumnName(WebCacheAttributes.ExtendLifetime) + " * interval '1 minute')";
            query += " WHERE " + ColumnName(WebCacheAttributes.ExtendLifetime) + " IS NOT NULL";

            // One key is matched with equality, and several keys are matched with an IN list.
            if(cacheKeys.Length == 1)
            {
               query += " AND " + ColumnName(WebCacheAttributes.Key) + " = " + query.FormatParam(cacheKeys[0], false);
            }
            else
            {
               query += " AND " + ColumnName(WebCacheAttributes.Key) + " IN " + query.FormatParam(cacheKeys, true);
            }

         return ExecuteNonQuery(query);
      }

      #region Private Properties
      private Logger Log
      {
         get
         {
            if(m_logger == null)
               m_logger = Logger.GetLogger("OBVATO.Web.CoreContext.DataAccess.DAWebCache");
            return m_logger;
         }
      }
      #endregion

   }
}
