/*
 * Defines step 1.5 of the corporate schema. Its creation query appends the 1.5 table resource and
 * then its data resource, and it adds corporation type and status columns to the corporation info
 * mapping.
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
   class DACorporateSchema_1_5: DACorporateSchema_1_4
   {
      #region Attributes - Logging
      private Logger      m_logger;
      #endregion 


      #region Constructor
      public DACorporateSchema_1_5(DbStorage storage)
         : this(storage, new Version(1,5))
      {}

      public DACorporateSchema_1_5(DbStorage storage, Version version)
         : base (storage, version)
      {
      }
      #endregion
   
   
   
      #region DASchemaAbstract overloaded functions
      protected override QueryBuilder BuildCreateQuery()
      {
         // Tables come ahead of data in the builder.
         return Storage.CreateQueryBuilder() + CorporateSchemaRes_1_5.tables
                                             + CorporateSchemaRes_1_5.data;
      }
      #endregion

      #region Build data mappings

      /// <summary>
      /// Calls the base first so every column mapped by earlier steps stays in place, then adds the
      /// two new columns. A later override must also call the base to keep these columns.
      /// </summary>
      protected override void  BuildCorporationInfoMappings(StorageAttributesMapper mapper)
      {
         base.BuildCorporationInfoMappings(mapper);
         mapper.AddMapping(CorporationInfoAttributes.CorporationType, "corporation_type");
         mapper.AddMapping(CorporationInfoAttributes.CorporationStatus, "corporation_status");
      }
      #endregion
      
      private Logger Log
      {
         get 
         {
            // Created on first access and cached in this class's own field.
            if (m_logger==null)
               m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DACorporateSchema_1_5");

            return m_logger;
         }
      }
   }
}
