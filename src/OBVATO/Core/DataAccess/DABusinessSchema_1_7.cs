/*
 * Defines step 1.7 of the business schema. It registers a metadata table whose rows point at an
 * object through a class id and object id pair, and its creation query is the 1.7 table resource.
 * The short constructor forwards to the versioned one, so the table is registered once whichever
 * constructor is used.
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
   class DABusinessSchema_1_7: DABusinessSchema_1_6
   {
      #region Attributes - Logging
      private Logger      m_logger;
      #endregion 

      #region Constructor

      /// <summary>
      /// Forwards to the versioned constructor with 1.7, so the registration below runs on this
      /// path too.
      /// </summary>
      public DABusinessSchema_1_7(DbStorage storage)
         : this(new Version(1,7),storage)
      {
      }

      public DABusinessSchema_1_7(Version version, DbStorage storage)
         : base(version, storage)
      {
         RegisterTable(BusinessEntity.MetaData, "business.metadata", BuildMetaDataMapping);
      }
      #endregion


      #region DASchemaAbstract overloaded functions
      protected override QueryBuilder BuildCreateQuery()
      {
         return Storage.CreateQueryBuilder() + BusinessSchemaRes_1_7.tables;
      }
      #endregion

      #region Build data mappings

      /// <summary>
      /// Virtual and registered as a method group from the constructor, so a later step that
      /// overrides it decides the columns of business.metadata for its own instances.
      /// </summary>
      protected virtual void BuildMetaDataMapping(StorageAttributesMapper mapper)
      {
         mapper.AddMapping(StandardAttributes.Id, "id");
         AddTrackingMappings(mapper);
         mapper.AddMapping(MetaDataAttributes.ObjectClassId, "object_class_id");
         mapper.AddMapping(MetaDataAttributes.ObjectId, "object_id");
         mapper.AddMapping(MetaDataAttributes.MetaDataObject, "metadata_object");
      }

      #endregion


      private Logger Log
      {
         get 
         {
            if (m_logger==null)
               m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DABusinessSchema_1_7");

            return m_logger;
         }
      }
   }
}
