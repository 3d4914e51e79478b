/*
 * Defines matter schema version 1.15 over 1.14 and adds the business.intervenor_role_def table.
 * Its constructors take storage before version, the reverse of the other schema families here, and
 * the constructor registers the new table after the base chain has registered its own. The create
 * query is the 1.15 tables resource text. The new mapping binds the id, the tracking columns, a
 * role class item, a reference flag and matter type system ids.
 */
#region Using Directives

using OBVATO.Core.DataAccess.Schema.Matter;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;
using System;

#endregion

namespace OBVATO.Core.DataAccess
{
    public class DAMatterSchema_1_15
        : DAMatterSchema_1_14
    {
        #region Constructor

        public DAMatterSchema_1_15(DbStorage storage)
            : this(storage, new Version(1, 15))
        {
        }

        public DAMatterSchema_1_15(DbStorage storage, Version version)
            : base(storage, version)
        {
            // The method group is bound with virtual dispatch, so a subclass override of
            // BuildIntervenorRoleDefMapping is what gets registered.
            RegisterTable(
                MatterEntity.IntervenorRoleDef,
                "business.intervenor_role_def",
                BuildIntervenorRoleDefMapping);

        }

        #endregion

        #region DAMatterSchema

        protected override QueryBuilder BuildCreateQuery()
        {
            return
                Storage.CreateQueryBuilder() +
                MatterSchemaRes_1_15.tables;
        }

        protected virtual void BuildIntervenorRoleDefMapping(StorageAttributesMapper mapper)
        {
            mapper.AddMapping(
                StandardAttributes.Id,
                "id"
                );

            // Tracking mappings are added between the id and the role-specific columns.
            AddTrackingMappings(mapper);

            mapper.AddMapping(
                IntervenorRoleDefAttributes.RoleClassItemId,
                "role_class_item_id"
                );
            mapper.AddMapping(
                IntervenorRoleDefAttributes.IsReference,
                "is_reference"
                );
            mapper.AddMapping(
                IntervenorRoleDefAttributes.MatterTypeSystemIds,
                "matter_type_system_ids"
                );
        }

        #endregion

        #region class private members

        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAMatterSchema_1_15");
                }
                return m_logger;
            }
        }
        private Logger m_logger;

        #endregion
    }
}
