/*
 * Describes version 1.0 of the web cache schema. The constructor registers the WebCache entity
 * against the web.cache table, with BuildWebCache as its column mapper, and BuildCreateQuery
 * supplies the creation SQL from the WebCacheSchemaRsc_1_0 resource. The protected constructor and
 * virtual builder let a derived class pass a later version or change the mappings.
 */
using System;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;
using Schemas = OBVATO.Web.CoreContext.DataAccess.Schemas;

namespace OBVATO.Core.DataAccess
{
   internal class DAWebCacheSchema_1_0 : DASchema
   {
      private Logger m_logger;
      private static string c_name = @"web\cache";

      protected DAWebCacheSchema_1_0(DbStorage storage, Version version)
         : base(typeof(WebCacheEntity), c_name, version, storage)
      {
         // Register tables/mappings
         RegisterTable(WebCacheEntity.WebCache, "web.cache", BuildWebCache);
      }

      public DAWebCacheSchema_1_0(DbStorage storage)
         : this(storage, new Version(1, 0))
      { }

      #region Protected Methods
      protected override QueryBuilder BuildCreateQuery()
      {
         return Storage.CreateQueryBuilder() + Schemas.WebCacheSchemaRsc_1_0.tables;
      }

      /// <summary>
      /// Each attribute maps to one column. DAWebCache multiplies ExtendLifetime by one minute when
      /// it pushes ExpiresOn forward, and it deletes rows whose ExpiresOn has passed.
      /// </summary>
      protected virtual void BuildWebCache(StorageAttributesMapper mapper)
      {
         mapper.AddMapping(StandardAttributes.Id, "id");
         mapper.AddMapping(TrackingAttributes.CreatedOn, "created_on");
         mapper.AddMapping(TrackingAttributes.CreatedBy, "created_by");
         mapper.AddMapping(TrackingAttributes.ModifiedOn, "modified_on");
         mapper.AddMapping(TrackingAttributes.ModifiedBy, "modified_by");
         mapper.AddMapping(WebCacheAttributes.Key, "cache_key");
         mapper.AddMapping(WebCacheAttributes.ExpiresOn, "expires_on");
         mapper.AddMapping(WebCacheAttributes.ExtendLifetime, "extend_lifetime");
         mapper.AddMapping(WebCacheAttributes.JsonData, "json_data");
      }
      #endregion

      #region Private Properties
      private Logger Log
      {
         get
         {
            if(m_logger == null)
               m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAWebCacheSchema_1_0");
            return m_logger;
         }
      }
      #endregion
   }
}
