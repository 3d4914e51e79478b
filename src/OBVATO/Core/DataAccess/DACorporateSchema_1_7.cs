/*
 * Defines step 1.7 of the corporate schema. It appends the 1.7 table and data resources to its
 * creation query and adds a type column to the other name mapping inherited from earlier steps.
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
   class DACorporateSchema_1_7: DACorporateSchema_1_6
   {
      #region Attributes - Logging
      private Logger      m_logger;
      #endregion 


      #region Constructor
      /// <summary>
      /// Defaults the version to 1.7 through the second constructor.
      /// </summary>
      public DACorporateSchema_1_7(DbStorage storage)
         : this(storage, new Version(1,7))
      {}

      public DACorporateSchema_1_7(DbStorage storage, Version version)
         : base (storage, version)
      {
      }
      #endregion
   
   
   
      #region DASchemaAbstract overloaded functions
      protected override QueryBuilder BuildCreateQuery()
      {
         // The table resource is appended before the data resource.
         return Storage.CreateQueryBuilder() + CorporateSchemaRes_1_7.tables
                                             + CorporateSchemaRes_1_7.data;
      }
      #endregion
      #region Build data mappings

     
      /// <summary>
      /// The base call maps every earlier other name column, and then type is added. Step 1.8
      /// inherits this method unchanged.
      /// </summary>
      protected override void  BuildOtherNameMappings(StorageAttributesMapper mapper)
      {
         base.BuildOtherNameMappings(mapper);
         mapper.AddMapping(OtherNameAttributes.Type,"type");
      }
      #endregion

      private Logger Log
      {
         get 
         {
            if (m_logger==null)
               m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DACorporateSchema_1_6");

            return m_logger;
         }
      }
   }
}
