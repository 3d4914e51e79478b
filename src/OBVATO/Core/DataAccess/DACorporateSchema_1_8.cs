/*
 * Defines step 1.8 of the corporate schema. It registers an incorporator table that links an actor
 * to a corporation with a rank, and its creation query is the 1.8 table resource. Registration
 * happens in the versioned constructor, which the short constructor forwards to.
 */
using System;
using OBVATO.Core.DataAccess.Schema.Corporate;
using OBVATO.Core.DataObjects;
using OBVATO.Core.HistoryManagement;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;
using OBVATO.Core.DataAccess.Schema.Business;
using OBVATO.Core.Statistics;
using OBVATO.Utilities.Helpers;

namespace OBVATO.Core.DataAccess
{
   class DACorporateSchema_1_8: DACorporateSchema_1_7
   {
      #region Attributes - Logging
      private Logger      m_logger;
      #endregion 


      #region Constructor
      /// <summary>
      /// Forwards with version 1.8, so the incorporator table is registered on either path.
      /// </summary>
      public DACorporateSchema_1_8(DbStorage storage)
         : this(storage, new Version(1,8))
      {}

      public DACorporateSchema_1_8(DbStorage storage, Version version)
         : base (storage, version)
      {
         // Runs after every base constructor, so the tables from earlier corporate steps are
         // already registered.
         RegisterTable(CorporateEntities.Incorporator, "business.incorporator", BuildIncorporatorDataMapping);
      }
      #endregion
   
   
   
      #region DASchemaAbstract overloaded functions
      protected override QueryBuilder BuildCreateQuery()
      {
         return Storage.CreateQueryBuilder() + CorporateSchemaRes_1_8.tables;
      }
      #endregion

      #region dCorporateSchema
      /// <summary>
      /// Virtual and bound as a method group in the constructor, so an override in a later step
      /// decides this table's columns for that step's instances. It maps the id, the tracking
      /// columns, the actor, the corporation and the rank.
      /// </summary>
      protected virtual void  BuildIncorporatorDataMapping(StorageAttributesMapper mapper)
      {
         mapper.AddMapping(StandardAttributes.Id, "id");
         AddTrackingMappings(mapper);
         mapper.AddMapping(IncorporatorAttributes.ActorId,"actor_id");
         mapper.AddMapping(IncorporatorAttributes.CorporateId,"corporation_id");
         mapper.AddMapping(IncorporatorAttributes.Rank,"rank");
      }
      #endregion

      private Logger Log
      {
         get 
         {
            if (m_logger==null)
               m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DACorporateSchema_1_6");

            return m_logger;
         }
      }
   }
}
