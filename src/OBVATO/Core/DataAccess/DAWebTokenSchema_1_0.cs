/*
 * Describes version 1.0 of the web token schema. It registers the RefreshToken entity against
 * web.refresh_token, with BuildRefreshToken as its mapper, and takes the creation SQL from the
 * WebTokenSchemaRsc_1_0 resource. BTRefreshToken loads tokens by TokenId through this entity, and
 * DARefreshToken deletes rows whose ExpiresAt is earlier than the current UTC time.
 */
using System;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;
using Schemas = OBVATO.Web.CoreContext.DataAccess.Schemas;

namespace OBVATO.Core.DataAccess
{
   internal class DAWebTokenSchema_1_0 : DASchema
   {
      private Logger m_logger;
      private static string c_name = @"web\token";

      protected DAWebTokenSchema_1_0(DbStorage storage, Version version)
         : base(typeof(WebToken), c_name, version, storage)
      {
         // Register tables/mappings
         RegisterTable(WebToken.RefreshToken, "web.refresh_token", BuildRefreshToken);
      }

      public DAWebTokenSchema_1_0(DbStorage storage)
         : this(storage, new Version(1, 0))
      { }

      #region Protected Methods
      protected override QueryBuilder BuildCreateQuery()
      {
         return Storage.CreateQueryBuilder() + Schemas.WebTokenSchemaRsc_1_0.tables;
      }

      /// <summary>
      /// TokenId is the lookup key used by BTRefreshToken.Get, and Duplicate gives each copy a
      /// fresh GUID of 32 hex digits there. The expires_at column is the one the refresh cleanup
      /// compares with the current time.
      /// </summary>
      protected virtual void BuildRefreshToken(StorageAttributesMapper mapper)
      {
         mapper.AddMapping(StandardAttributes.Id, "id");
         mapper.AddMapping(TrackingAttributes.CreatedOn, "created_on");
         mapper.AddMapping(TrackingAttributes.CreatedBy, "created_by");
         mapper.AddMapping(TrackingAttributes.ModifiedOn, "modified_on");
         mapper.AddMapping(TrackingAttributes.ModifiedBy, "modified_by");
         mapper.AddMapping(RefreshTokenAttributes.TokenId, "token_id");
         mapper.AddMapping(RefreshTokenAttributes.UserName, "user_name");
         mapper.AddMapping(RefreshTokenAttributes.Ticket, "ticket");
         mapper.AddMapping(RefreshTokenAttributes.IssuedOn, "issued_on");
         mapper.AddMapping(RefreshTokenAttributes.ExpiresAt, "expires_at");
      }
      #endregion

      #region Private Properties
      private Logger Log
      {
         get
         {
            if(m_logger == null)
               m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAWebTokenSchema_1_0");
            return m_logger;
         }
      }
      #endregion
   }
}
