/*
 * Defines step 1.6 of the corporate schema. It contributes only the 1.6 table resource to the
 * creation query and registers no tables or mappings. It passes its version argument through
 * unchanged, which lets step 1.7 build on it.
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
   class DACorporateSchema_1_6: DACorporateSchema_1_5
   {
      #region Attributes - Logging
      private Logger      m_logger;
      #endregion 


      #region Constructor
      /// <summary>
      /// Defaults the version to 1.6 through the second constructor.
      /// </summary>
      public DACorporateSchema_1_6(DbStorage storage)
         : this(storage, new Version(1,6))
      {}

      public DACorporateSchema_1_6(DbStorage storage, Version version)
         : base (storage, version)
      {
      }
      #endregion
   
   
   
      #region DASchemaAbstract overloaded functions
      protected override QueryBuilder BuildCreateQuery()
      {
         // Only a table resource is appended for this step.
         return Storage.CreateQueryBuilder() + CorporateSchemaRes_1_6.tables;
      }
      #endregion

      private Logger Log
      {
         get 
         {
            // Created on first access and cached in this class's own field.
            if (m_logger==null)
               m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DACorporateSchema_1_6");

            return m_logger;
         }
      }
   }
}
