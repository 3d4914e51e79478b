/*
 * Builds step 1.6 of the Jaltetro schema. Its creation query is the 1.6 table resource, and it
 * overrides the mapping builder for the table registered in step 1.5 without registering that
 * table again.
 */
using System;
using OBVATO.Core.DataAccess.Schema.Jaltetro;
using OBVATO.Core.DataObjects;
using OBVATO.Core.HistoryManagement;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataAccess
{
   /// <summary>
   /// Jaltetro schema step 1.6. It adds a name column to the jaltetro mapping table.
   /// </summary>
   public class DAJaltetroSchema_1_6: DAJaltetroSchema_1_5
   {
      #region Attributes - Logging
      private Logger      m_logger;
      #endregion 


      #region Constructor
      /// <summary>
      /// Forwards with version 1.6 to the versioned constructor.
      /// </summary>
      public DAJaltetroSchema_1_6(DbStorage storage)
         : this (new Version(1,6), storage)
      {}
      public DAJaltetroSchema_1_6(Version version, DbStorage storage)
         : base (version, storage)
      {
      }
      #endregion




      #region DASchemaAbstract overloaded functions
      protected override QueryBuilder BuildCreateQuery()
      {
         return Storage.CreateQueryBuilder() + JaltetroSchemaRes_1_6.tables;
      }
      #endregion
   
   

      #region Build data mappings

      /// <summary>
      /// The table was registered in 1.5 with a delegate to this virtual method, so this override
      /// runs for a 1.6 instance. The base maps the id, tracking, class id, object id and path, and
      /// then name is appended as the last column.
      /// </summary>
      protected override void  BuildJaltetroMappingMapping(StorageAttributesMapper mapper)
      {
         base.BuildJaltetroMappingMapping(mapper);
         mapper.AddMapping(JaltetroMappingAttributes.Name,"name");
      }
      #endregion

      private Logger Log
      {
         get 
         {
            if (m_logger==null)
               m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAJaltetroSchema_1_6");

            return m_logger;
         }
      }
   }
}
