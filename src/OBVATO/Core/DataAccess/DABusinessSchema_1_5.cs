/*
 * Defines step 1.5 of the business schema, which registers no tables and changes no mappings. Its
 * creation query holds only the 1.5 data resource, and everything else is inherited unchanged from
 * step 1.4.
 */
using System;
using OBVATO.Core.DataObjects;
using OBVATO.Core.HistoryManagement;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;
using OBVATO.Core.DataAccess.Schema.Business;
using OBVATO.Core.Statistics;
using OBVATO.Utilities.Helpers;

namespace OBVATO.Core.DataAccess
{
   class DABusinessSchema_1_5: DABusinessSchema_1_4
   {
      #region Attributes - Logging
      private Logger      m_logger;
      #endregion 

      #region Constructor
      public DABusinessSchema_1_5(DbStorage storage)
         : base(new Version(1,5),storage)
      {}

      public DABusinessSchema_1_5(Version version, DbStorage storage)
         : base(version, storage)
      {
      }
      #endregion


      #region DASchemaAbstract overloaded functions
      protected override QueryBuilder BuildCreateQuery()
      {
         // No table resource is appended here, only data.
         return Storage.CreateQueryBuilder() + BusinessSchemaRes_1_5.data;
      }
      #endregion

      private Logger Log
      {
         get 
         {
            // Created on first access and cached in this class's own field.
            if (m_logger==null)
               m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DABusinessSchema_1_5");

            return m_logger;
         }
      }
   }
}
