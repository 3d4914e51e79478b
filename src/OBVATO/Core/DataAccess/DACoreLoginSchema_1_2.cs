/*
 * Defines step 1.2 of the core login schema. It registers a feature permission definition table
 * and builds its creation query from the 1.2 resources in a fixed order: tables, then stored
 * procedures, then data. All four tables from step 1.1 stay registered, because the base
 * constructors run before this one.
 */
using System;
using OBVATO.Core.Class.Security;
using OBVATO.Core.DataAccess.Schema.CoreLogin;
using OBVATO.Core.DataObjects;
using OBVATO.Core.HistoryManagement;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataAccess
{
   public class DACoreLoginSchema_1_2: DACoreLoginSchema_1_1
   {
      #region Attributes - Logging
      private Logger      m_logger;
      #endregion 


      #region Constructor
      /// <summary>
      /// Forwards with version 1.2, so the registration in the versioned constructor always runs.
      /// </summary>
      public DACoreLoginSchema_1_2(DbStorage storage)
         : this(storage, new Version(1,2))
      {}

      public DACoreLoginSchema_1_2(DbStorage storage, Version version)
         : base (storage, version)
      {
         RegisterTable(CoreLoginEntity.FeaturePermissionDefinition, "business.feature_permission_definition", BuildFeaturePermissionDefinitionDataMapping);
      }
      #endregion



      #region DASchemaAbstract overloaded functions
      protected override QueryBuilder BuildCreateQuery()
      {
         // The order in which the resources are appended is the order they appear in the query.
         return Storage.CreateQueryBuilder() + CoreLoginSchemaRes_1_2.tables
                                             + CoreLoginSchemaRes_1_2.storedprocs
                                             + CoreLoginSchemaRes_1_2.data;
      }
      #endregion

      #region Build data mappings
      /// <summary>
      /// Maps a feature id, a parent id and a license value after the id and tracking columns.
      /// Being virtual, it can be extended by a later step that overrides it and calls the base.
      /// </summary>
      protected virtual void  BuildFeaturePermissionDefinitionDataMapping(StorageAttributesMapper mapper)
      {
         mapper.AddMapping(StandardAttributes.Id, "id");
         AddTrackingMappings(mapper);
         mapper.AddMapping(FeaturePermissionDefinitionAttributes.FeatureId,"feature_id");
         mapper.AddMapping(FeaturePermissionDefinitionAttributes.ParentId,"parent_id");
         mapper.AddMapping(FeaturePermissionDefinitionAttributes.License, "license");
      }
      #endregion

      private Logger Log
      {
         get 
         {
            if (m_logger==null)
               m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DACoreLoginSchema_1_2");

            return m_logger;
         }
      }
   }
}
