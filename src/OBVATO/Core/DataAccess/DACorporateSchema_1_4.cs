/*
 * Defines step 1.4 of the corporate schema. Its only change is the 1.4 table resource in its
 * creation query, and it registers no tables or mappings.
 */
using System;
using OBVATO.Core.DataObjects;
using OBVATO.Core.HistoryManagement;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;
using OBVATO.Core.DataAccess.Schema.Corporate;

namespace OBVATO.Core.DataAccess
{
   class DACorporateSchema_1_4: DACorporateSchema_1_3
   {
      #region Attributes - Logging
      private Logger      m_logger;
      #endregion 


      #region Constructor
      /// <summary>
      /// Defaults the version to 1.4. Subclasses use the second constructor to pass their own
      /// higher version through.
      /// </summary>
      public DACorporateSchema_1_4(DbStorage storage)
         : this(storage, new Version(1,4))
      {}

      public DACorporateSchema_1_4(DbStorage storage, Version version)
         : base (storage, version)
      {
      }
      #endregion
      #region DASchemaAbstract overloaded functions
      protected override QueryBuilder BuildCreateQuery()
      {
         // Only the table resource is appended; there is no data resource for this step.
         return Storage.CreateQueryBuilder() + CorporateSchemaRes_1_4.tables;
      }
      #endregion

      private Logger Log
      {
         get 
         {
            if (m_logger==null)
               m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DACorporateSchema_1_4");

            return m_logger;
         }
      }
   }
}
