/*
 * Version 1.3 of the list schema. It extends 1.2 by registering the classification-item dependency
 * table and by adding a system_id column to the classification-item mapping. It supplies a create
 * script from the 1.3 tables and stored-procedure resources. The BuildClassificationItemMapping
 * override calls the base method first, so every earlier column stays mapped and system_id is
 * appended.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.DataAccess.Schema.List;
using OBVATO.Utilities.Logging;
using System;

namespace OBVATO.Core.DataAccess
{
    #region Database Schema 1.3

    /// <summary>
    /// Base schema v1.3
    /// </summary>
    public class DAListSchema_1_3 : DAListSchema_1_2
    {
        #region Members

        private Logger m_logger;

        #endregion

        #region Consructors / Desturctors

        /// <summary>
        /// Default constructor
        /// </summary>
        public DAListSchema_1_3(Storage.DbStorage storage) : this(new Version(1, 3), storage)
        {
        }

        /// <summary>
        /// Version constructor
        /// </summary>
        public DAListSchema_1_3(Version version, Storage.DbStorage storage) : base(version, storage)
        {
            // This table is registered after the 1.2 constructor's tables, since base constructors
            // run first.
            RegisterTable(ListEntity.ClassificationItemDependency, "list.classification_item_dependency", BuildClassificationItemDependency);
        }

        #endregion

        #region DASchema: Build Methods 

        protected override QueryBuilder BuildCreateQuery()
        {
            // The tables resource comes first and the stored procedures after, in the order the +
            // operator appends them. The 1.2 create query is not called.
            return Storage.CreateQueryBuilder() + ListSchemaRes_1_3.tables + ListSchemaRes_1_3.storedprocs;
        }

        protected override void BuildClassificationItemMapping(StorageAttributesMapper mapper)
        {
            // This call must stay. Without it, only system_id would be mapped for classification
            // items.
            base.BuildClassificationItemMapping(mapper);

            mapper.AddMapping(ClassificationItemAttributes.SystemId, "system_id");
        }

        protected virtual void BuildClassificationItemDependency(StorageAttributesMapper mapper)
        {
            mapper.AddMapping(StandardAttributes.Id, "id");

            // As with the other mappings, Id comes first and the tracking columns follow before
            // the entity's own columns.
            AddTrackingMappings(mapper);

            // Each dependency row pairs an item_id with a depends_on_id.
            mapper.AddMapping(ClassificationItemDependencyAttributes.ClassificationItemId, "item_id");
            mapper.AddMapping(ClassificationItemDependencyAttributes.DependsOnItemId, "depends_on_id");
        }

        #endregion

        #region Instances

        /// <summary>
        /// ActionsLog instance.
        /// </summary>
        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAListSchema_1_3");
                }

                return m_logger;
            }
        }
        #endregion
    }

    #endregion
}
