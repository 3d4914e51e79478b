/*
 * Builds step 1.7 of the Jaltetro schema, which registers nothing and changes no mappings. What
 * its creation query contains depends on the running product edition.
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
   /// Jaltetro schema step 1.7. Its only content is seed data for one product edition.
   /// </summary>
   public class DAJaltetroSchema_1_7: DAJaltetroSchema_1_6
   {
      #region Attributes - Logging
      private Logger      m_logger;
      #endregion 


      #region Constructor
      public DAJaltetroSchema_1_7(DbStorage storage)
         : this (new Version(1,7), storage)
      {}
      public DAJaltetroSchema_1_7(Version version, DbStorage storage)
         : base (version, storage)
      {
      }
      #endregion


      #region DASchemaAbstract overloaded functions
      protected override QueryBuilder BuildCreateQuery()
      {
         // The builder starts empty and gets content only from the check below.
         QueryBuilder query = Storage.CreateQueryBuilder();

         // For JE, the 1.7 JE data resource is appended. For any other product the returned query
         // stays empty, so this step contributes nothing.
         if (Singleton<ProductID>.Instance.ID(null) == ProductID.Product.JE)
            query += JaltetroSchemaRes_1_7.dataJE;

         return query;
      }
      #endregion
   
   

      private Logger Log
      {
         get 
         {
            if (m_logger==null)
               m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAJaltetroSchema_1_7");

            return m_logger;
         }
      }
   }
}
