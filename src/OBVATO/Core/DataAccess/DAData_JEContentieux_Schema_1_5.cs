/*
 * Defines step 1.5 of the JEContentieux data schema on top of step 1.4. It registers no tables and
 * changes no mappings, and its creation query consists only of the 1.5 data resource.
 */
using System;
using OBVATO.Core.DataAccess.Schema.Data.JE;
using OBVATO.Core.DataObjects;
using OBVATO.Core.HistoryManagement;
using OBVATO.Core.Migration;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Helpers;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataAccess
{
   internal class DAData_JEContentieux_Schema_1_5 : DAData_JEContentieux_Schema_1_4
   {
      #region Attributes - Logging
      private Logger      m_logger;
      #endregion 

      #region Constructor
      /// <summary>
      /// Forwards with version 1.5; in this class the version argument comes before the storage.
      /// </summary>
      public DAData_JEContentieux_Schema_1_5(DbStorage storage)
         : this(new Version(1, 5), storage)
      {}

      public DAData_JEContentieux_Schema_1_5(Version version, DbStorage storage)
         : base (version, storage)
      {
      }
      #endregion
   
   
   
      #region DASchemaAbstract overloaded functions
      protected override QueryBuilder BuildCreateQuery()
      {
         // Only data is appended for this step.
         return Storage.CreateQueryBuilder() + Data_JE_SchemaRes_1_5.data;
      }
      #endregion

      private Logger Log
      {
         get 
         {
            // Created on first access and cached in this class's own field.
            if (m_logger==null)
               m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAData_JEContentieux_Schema_1_5");

            return m_logger;
         }
      }
   }
}
