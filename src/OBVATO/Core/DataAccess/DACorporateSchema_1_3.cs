/*
 * Defines step 1.3 of the corporate schema, which registers no tables and changes no mappings. Its
 * creation query holds only the 1.3 data resource.
 */
using System;
using OBVATO.Core.DataObjects;
using OBVATO.Core.HistoryManagement;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;
using OBVATO.Core.DataAccess.Schema.Corporate;

namespace OBVATO.Core.DataAccess
{
   class DACorporateSchema_1_3: DACorporateSchema_1_2
   {
      #region Attributes - Logging
      private Logger      m_logger;
      #endregion 


      #region Constructor
      /// <summary>
      /// Forwards to the versioned constructor, which adds nothing beyond what the base constructor
      /// does.
      /// </summary>
      public DACorporateSchema_1_3(DbStorage storage)
         : this(storage, new Version(1,3))
      {}

      public DACorporateSchema_1_3(DbStorage storage, Version version)
         : base (storage, version)
      {
      }
      #endregion
   
   
   
      #region DASchemaAbstract overloaded functions
      protected override QueryBuilder BuildCreateQuery()
      {
         // Only data is appended; no table resource belongs to this step.
         return Storage.CreateQueryBuilder() + CorporateSchemaRes_1_3.data;
      }
      #endregion

      private Logger Log
      {
         get 
         {
            // Created on first access and cached in this class's own field.
            if (m_logger==null)
               m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DACorporateSchema_1_3");

            return m_logger;
         }
      }
   }
}
