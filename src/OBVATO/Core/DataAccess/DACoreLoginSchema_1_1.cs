/*
 * Defines step 1.1 of the core login schema on top of step 1.0. It adds four tables: roles, links
 * between roles and user logins, per-object data permissions, and feature permissions tied to
 * roles. The constructor registers them after the base constructor runs, and the creation query
 * appends the 1.1 table resource and then its data resource. Each mapping is virtual, so a later
 * step can extend a table by overriding its builder and calling the base first.
 */
using System;
using OBVATO.Core.DataAccess.Schema.CoreLogin;
using OBVATO.Core.DataObjects;
using OBVATO.Core.HistoryManagement;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataAccess
{
   public class DACoreLoginSchema_1_1: DACoreLoginSchema_1_0
   {
      #region Attributes - Logging
      private Logger      m_logger;
      #endregion 


      #region Constructor
      /// <summary>
      /// Forwards to the versioned constructor with 1.1, so the registrations below happen on
      /// either construction path.
      /// </summary>
      public DACoreLoginSchema_1_1(DbStorage storage)
         : this(storage, new Version(1,1))
      {}

      /// <summary>
      /// The storage argument comes before the version here, the reverse of the business and event
      /// schema classes.
      /// </summary>
      public DACoreLoginSchema_1_1(DbStorage storage, Version version)
         : base (storage, version)
      {
         RegisterTable(CoreLoginEntity.Role, "business.role", BuildRoleDataMapping);
         RegisterTable(CoreLoginEntity.RoleLink, "business.role_link", BuildRoleLinkDataMapping);
         RegisterTable(CoreLoginEntity.DataPermission, "business.data_permission", BuildDataPermissionDataMapping);
         RegisterTable(CoreLoginEntity.FeaturePermission, "business.feature_permission", BuildFeaturePermissionDataMapping);
      }
      #endregion



      #region DASchemaAbstract overloaded functions
      protected override QueryBuilder BuildCreateQuery()
      {
         return Storage.CreateQueryBuilder() + CoreLoginSchemaRes_1_1.tables
                                             + CoreLoginSchemaRes_1_1.data;
      }
      #endregion

      #region Build data mappings
      /// <summary>
      /// Grants an access value to one user login on a single object, identified by class id and
      /// object id. Unlike the other three mappings here, it adds no tracking columns.
      /// </summary>
      protected virtual void  BuildDataPermissionDataMapping(StorageAttributesMapper mapper)
      {
         mapper.AddMapping(StandardAttributes.Id, "id");
         mapper.AddMapping(DataPermissionAttributes.ObjectClassId,"object_class_id");
         mapper.AddMapping(DataPermissionAttributes.ObjectId, "object_id");
         mapper.AddMapping(DataPermissionAttributes.UserLoginId,"user_login_id");
         mapper.AddMapping(DataPermissionAttributes.Access,"access");
      }
      protected virtual void  BuildFeaturePermissionDataMapping(StorageAttributesMapper mapper)
      {
         mapper.AddMapping(StandardAttributes.Id, "id");
         AddTrackingMappings(mapper);
         // The feature id is stored in a column named object_class_id.
         mapper.AddMapping(FeaturePermissionAttributes.FeatureId,"object_class_id");
         mapper.AddMapping(FeaturePermissionAttributes.ActionId,"action_id");
         mapper.AddMapping(FeaturePermissionAttributes.RoleId,"role_id");
         mapper.AddMapping(FeaturePermissionAttributes.Access,"access");
      }
      /// <summary>
      /// Join table between a role and a user login, with the usual id and tracking columns.
      /// </summary>
      protected virtual void  BuildRoleLinkDataMapping(StorageAttributesMapper mapper)
      {
         mapper.AddMapping(StandardAttributes.Id, "id");
         AddTrackingMappings(mapper);
         mapper.AddMapping(RoleLinkAttributes.RoleId,"role_id");
         mapper.AddMapping(RoleLinkAttributes.UserLoginId,"user_login_id");
      }
      /// <summary>
      /// Maps a role name and a system id after the id and tracking columns.
      /// </summary>
      protected virtual void  BuildRoleDataMapping(StorageAttributesMapper mapper)
      {
         mapper.AddMapping(StandardAttributes.Id, "id");
         AddTrackingMappings(mapper);
         mapper.AddMapping(RoleAttributes.Name,"name");
         mapper.AddMapping(RoleAttributes.SystemId, "system_id");
      }
      #endregion

      private Logger Log
      {
         get 
         {
            if (m_logger==null)
               m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DACoreLoginSchema_1_1");

            return m_logger;
         }
      }
   }
}
