/*
 * Builds step 1.5 of the Jaltetro schema on top of step 1.4. The versioned constructor registers
 * the mapping table under business.gdemapping after the base constructors have registered the
 * earlier tables. The creation query is assembled step by step, and an edition check decides
 * whether the last resource is included.
 */
using System;
using OBVATO.Core.DataAccess.Schema.Jaltetro;
using OBVATO.Core.DataObjects;
using OBVATO.Core.HistoryManagement;
using OBVATO.Core.Storage;
using OBVATO.Utilities;
using OBVATO.Utilities.Helpers;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataAccess
{
   /// <summary>
   /// Jaltetro schema step 1.5. It adds the gdemapping table, a folder column on documents, and common
   /// plus edition-specific seed data.
   /// </summary>
   public class DAJaltetroSchema_1_5: DAJaltetroSchema_1_4
   {
      #region Attributes - Logging
      private Logger      m_logger;
      #endregion 


      #region Constructor
      public DAJaltetroSchema_1_5(DbStorage storage)
         : this (new Version(1,5), storage)
      {}
      public DAJaltetroSchema_1_5(Version version, DbStorage storage)
         : base (version, storage)
      {
         RegisterTable(JaltetroEntity.JaltetroMapping, "business.gdemapping", BuildJaltetroMappingMapping);
      }
      #endregion




      #region DASchemaAbstract overloaded functions
      protected override QueryBuilder BuildCreateQuery()
      {
         // Starts from an empty builder; tables and then common data are always appended, in that
         // order.
         QueryBuilder query = Storage.CreateQueryBuilder();
         
         query += JaltetroSchemaRes_1_5.tables;
         query += JaltetroSchemaRes_1_5.data;

         // The product id is read when the query is built. The JE resource is included only when
         // the running product is JE; for any other product the query ends after the common data.
         if (Singleton<ProductID>.Instance.ID(null) == ProductID.Product.JE)
            query += JaltetroSchemaRes_1_5.dataJE;

         return query;
      }
      #endregion

      #region Build data mappings


      /// <summary>
      /// Calls the base first so earlier document columns stay mapped, then adds folder.
      /// </summary>
      protected override void  BuildJaltetroDocMapping(StorageAttributesMapper mapper)
      {
         base.BuildJaltetroDocMapping(mapper);
         mapper.AddMapping(JaltetroDocAttributes.Folder,"folder");
      }

      /// <summary>
      /// Registered from the constructor as a method group. Because it is virtual, step 1.6's
      /// override runs for a 1.6 instance and adds the name column.
      /// </summary>
      protected virtual void  BuildJaltetroMappingMapping(StorageAttributesMapper mapper)
      {
         mapper.AddMapping(StandardAttributes.Id, "id");
         AddTrackingMappings(mapper);
         mapper.AddMapping(JaltetroMappingAttributes.ObjectClassId, "object_class_id");
         mapper.AddMapping(JaltetroMappingAttributes.ObjectId, "object_id");
         mapper.AddMapping(JaltetroMappingAttributes.Path, "mapping_path");
      }
      #endregion


      private Logger Log
      {
         get 
         {
            if (m_logger==null)
               m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAJaltetroSchema_1_5");

            return m_logger;
         }
      }
   }
}
