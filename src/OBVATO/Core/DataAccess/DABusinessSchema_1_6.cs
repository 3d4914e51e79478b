/*
 * Defines step 1.6 of the business schema. Its creation query holds only the 1.6 table resource,
 * and it adds one column to the moral actor mapping inherited from earlier steps.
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
   class DABusinessSchema_1_6: DABusinessSchema_1_5
   {
      #region Attributes - Logging
      private Logger      m_logger;
      #endregion 

      #region Constructor
      public DABusinessSchema_1_6(DbStorage storage)
         : base(new Version(1,6),storage)
      {}

      public DABusinessSchema_1_6(Version version, DbStorage storage)
         : base(version, storage)
      {
      }
      #endregion


      #region DASchemaAbstract overloaded functions
      protected override QueryBuilder BuildCreateQuery()
      {
         return Storage.CreateQueryBuilder() + BusinessSchemaRes_1_6.tables;
      }
      #endregion

      #region Build data mappings

      /// <summary>
      /// The base call maps every earlier moral actor column first, and then the minute book id is
      /// mapped to has_minute_book. Dropping the base call would leave that one column as the
      /// table's only mapping.
      /// </summary>
      protected override void BuildMoralActorMapping(StorageAttributesMapper mapper)
      {
         base.BuildMoralActorMapping(mapper);
         mapper.AddMapping(MoralActorAttributes.MinuteBookId, "has_minute_book");
      }
      #endregion


      private Logger Log
      {
         get 
         {
            if (m_logger==null)
               m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DABusinessSchema_1_6");

            return m_logger;
         }
      }
   }
}
