/*
 * Describes version 1.0 of the web session schema. It registers the WebSession entity against the
 * web.mapping table, mapped by BuildWebSession, and takes its creation SQL from the
 * WebSessionSchemaRsc_1_01 resource. Derived classes can pass another version to the protected
 * constructor or override the mapping.
 */
using System;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;
using Schemas = OBVATO.Web.CoreContext.DataAccess.Schemas;

namespace OBVATO.Core.DataAccess
{
   internal class DAWebSessionSchema_1_0 : DASchema
   {
      private Logger m_logger;
      private static string c_name = @"web\mapping";

      protected DAWebSessionSchema_1_0(DbStorage storage, Version version)
         : base(typeof(WebSessionEntity), c_name, version, storage)
      {
         // Register tables/mappings
         RegisterTable(WebSessionEntity.WebSession, "web.mapping", BuildWebSession);
      }

      public DAWebSessionSchema_1_0(DbStorage storage)
         : this(storage, new Version(1, 0))
      { }

      #region Protected Methods
      protected override QueryBuilder BuildCreateQuery()
      {
         return Storage.CreateQueryBuilder() + Schemas.WebSessionSchemaRsc_1_01.tables;
      }

      /// <summary>
      /// Only the id, creation time and session key are mapped, so a session row carries no
      /// modifier tracking or expiry columns.
      /// </summary>
      protected virtual void BuildWebSession(StorageAttributesMapper mapper)
      {
         mapper.AddMapping(StandardAttributes.Id, "id");
         mapper.AddMapping(TrackingAttributes.CreatedOn, "created_on");
         mapper.AddMapping(WebSessionAttributes.Key, "session_key");
      }
      #endregion

      #region Private Properties
      private Logger Log
      {
         get
         {
            if(m_logger == null)
               m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAWebSessionSchema_1_0");
            return m_logger;
         }
      }
      #endregion
   }
}
