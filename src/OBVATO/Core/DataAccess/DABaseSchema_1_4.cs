/*
 * Version 1.4 of the base schema. It extends the 1.3 schema by registering the user-settings table
 * with its column mapping, and it supplies a create script built from this version's tables
 * resource. Derived schemas chain to the version constructor, so this registration also runs for
 * them. It runs after the 1.3 constructor's registrations, because base constructors run first,
 * and before the derived class's own registrations.
 */
using System;
using OBVATO.Utilities.Logging;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DataAccess.Schema.Base;

namespace OBVATO.Core.DataAccess
{
    #region Database Schema 1.4 (framework 4.3)

    /// <summary>
    /// Base schema v1.4
    /// </summary>
    internal class DABaseSchema_1_4 : DABaseSchema_1_3
    {
        #region Members

        private Logger m_logger;

        #endregion

        #region Consructors / Desturctors

        /// <summary>
        /// Default constructor
        /// </summary>
        public DABaseSchema_1_4(Storage.DbStorage storage) : this(storage, new Version(1, 4))
        {
        }

        /// <summary>
        /// Version constructor
        /// </summary>
        public DABaseSchema_1_4(Storage.DbStorage storage, Version version) : base(storage, version)
        {
            // The mapping method is passed as a delegate. It fills the given mapper with one
            // attribute-to-column pair per AddMapping call.
            RegisterTable(BaseEntity.UserSettings, "base.user_settings", BuildUserSettingsMapping);
        }

        #endregion

        #region DASchema: Build Methods 

        protected override QueryBuilder BuildCreateQuery()
        {
            // This override does not call base.BuildCreateQuery. The result is a fresh builder
            // from Storage with only the 1.4 tables resource appended by the + operator.
            return Storage.CreateQueryBuilder() + BaseSchemaRes_1_4.tables;
        }

        private void BuildUserSettingsMapping(StorageAttributesMapper mapper)
        {
            mapper.AddMapping(StandardAttributes.Id, "id");
            mapper.AddMapping(TrackingAttributes.CreatedOn, "created_on");
            mapper.AddMapping(TrackingAttributes.CreatedBy, "created_by");
            mapper.AddMapping(TrackingAttributes.ModifiedOn, "modified_on");
            mapper.AddMapping(TrackingAttributes.ModifiedBy, "modified_by");
            mapper.AddMapping(UserSettingsAttributes.UserId, "user_id");
            mapper.AddMapping(UserSettingsAttributes.Key, "key");
            mapper.AddMapping(UserSettingsAttributes.Value, "value");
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
                // The logger is created on first access and then cached in m_logger. Each schema
                // class keeps its own private field and its own logger name.
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DABaseSchema_1_4");
                }

                return m_logger;
            }
        }
        #endregion
    }

    #endregion
}
