/*
 * Defines step 1.10 of the matter schema, which registers no tables, changes no mappings and adds
 * nothing to the creation query.
 */
using System;
using OBVATO.Core.DataAccess.Schema.Matter;
using OBVATO.Core.DataObjects;
using OBVATO.Core.HistoryManagement;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataAccess
{
   public class DAMatterSchema_1_10: DAMatterSchema_1_9
   {
      #region Attributes - Logging
      private Logger      m_logger;
      #endregion

      #region Constructor
      /// <summary>
      /// Forwards with version 1.10 to the versioned constructor.
      /// </summary>
      public DAMatterSchema_1_10(DbStorage storage)
         : this(storage, new Version(1,10))
      {
      }

      public DAMatterSchema_1_10(DbStorage storage, Version version)
         : base(storage, version)
      {

      }
      #endregion 
   
   
   
   
      #region DASchemaAbstract overloaded functions
      protected override QueryBuilder BuildCreateQuery()
      {
         // Returns a fresh builder with nothing appended, so this step's creation query is empty.
         // Step 1.11 derives from this class.
         return Storage.CreateQueryBuilder();
      }
      #endregion


      private Logger Log
      {
         get 
         {
            if (m_logger==null)
               m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAMatterSchema_1_10");

            return m_logger;
         }
      }
   }
}
