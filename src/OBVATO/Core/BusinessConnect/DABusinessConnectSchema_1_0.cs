/*
 * Creates and maps the tables of the phone service data: calls, messages and sync records. Each
 * table is registered with its entity and a method that maps attributes to columns, and
 * BuildCreateQuery returns the script for the schema and all three tables. Unlike the index
 * schema, ids here are serials and every row has a deleted flag and created and modified columns.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.BusinessConnect
{
    /// <summary>
    /// The phone service data (schema "business_connect"): the calls and messages received from
    /// the service, with the record last received as JSON, and one sync record per account,
    /// extension and synced class.
    /// </summary>
    internal class DABusinessConnectSchema_1_0 : DASchema
    {
        public const string c_name = "business_connect";

        /// <summary>
        /// IF NOT EXISTS lets the script run again on a database that has the tables, leaving them
        /// and their rows unchanged.
        /// </summary>
        private const string c_tables = @"CREATE SCHEMA IF NOT EXISTS business_connect;
CREATE TABLE IF NOT EXISTS business_connect.call (
    id serial PRIMARY KEY,
    deleted boolean NOT NULL DEFAULT false,
    created_on timestamp DEFAULT LOCALTIMESTAMP,
    created_by text,
    modified_on timestamp DEFAULT LOCALTIMESTAMP,
    modified_by text,
    bc_id text,
    bc_account_id text,
    bc_extension_ids text[],
    session_id text,
    matter_id integer,
    activity_id integer,
    bc_data text
);
CREATE TABLE IF NOT EXISTS business_connect.message (
    id serial PRIMARY KEY,
    deleted boolean NOT NULL DEFAULT false,
    created_on timestamp DEFAULT LOCALTIMESTAMP,
    created_by text,
    modified_on timestamp DEFAULT LOCALTIMESTAMP,
    modified_by text,
    bc_id text,
    bc_account_id text,
    bc_extension_ids text[],
    matter_id integer,
    activity_id integer,
    bc_data text
);
CREATE TABLE IF NOT EXISTS business_connect.sync_info (
    id serial PRIMARY KEY,
    deleted boolean NOT NULL DEFAULT false,
    created_on timestamp DEFAULT LOCALTIMESTAMP,
    created_by text,
    modified_on timestamp DEFAULT LOCALTIMESTAMP,
    modified_by text,
    bc_account_id text,
    bc_extension_id text,
    object_class_id integer,
    sync_token text,
    sync_time timestamp
);";

        /// <summary>
        /// The public constructor fixes version 1.0; the protected one lets a derived schema give
        /// its own version.
        /// </summary>
        public DABusinessConnectSchema_1_0(DbStorage storage) : this(new Version(1, 0), storage)
        {
        }

        protected DABusinessConnectSchema_1_0(Version version, DbStorage storage)
            : base(typeof(BusinessConnectEntity), c_name, version, storage)
        {
            RegisterTable(BusinessConnectEntity.Call, "business_connect.call", BuildCallMapping);
            RegisterTable(BusinessConnectEntity.Message, "business_connect.message", BuildMessageMapping);
            // Only calls and messages also have a table in business_connect_indexed; sync records
            // have none.
            RegisterTable(BusinessConnectEntity.SyncInfo, "business_connect.sync_info", BuildSyncInfoMapping);
        }

        protected override QueryBuilder BuildCreateQuery()
        {
            return Storage.CreateQueryBuilder() + c_tables;
        }

        private void BuildCallMapping(StorageAttributesMapper mapper)
        {
            mapper.AddMapping(StandardAttributes.Id, "id");
            // Called for all three tables, each of which has the same six tracking columns after
            // id.
            AddTrackingMappings(mapper);
            mapper.AddMapping(BusinessConnectAttributes.BusinessConnectId, "bc_id");
            mapper.AddMapping(BusinessConnectAttributes.BusinessConnectAccountId, "bc_account_id");
            mapper.AddMapping(BusinessConnectAttributes.BusinessConnectExtensionIds, "bc_extension_ids");
            // bc_data holds the record as JSON text; DABCCall converts it to and from a
            // CallLogRecord.
            mapper.AddMapping(BusinessConnectAttributes.BusinessConnectData, "bc_data");
            mapper.AddMapping(BCCallAttributes.SessionId, "session_id");
            mapper.AddMapping(BCCallAttributes.MatterId, "matter_id");
            mapper.AddMapping(BCCallAttributes.ActivityId, "activity_id");
        }

        private void BuildMessageMapping(StorageAttributesMapper mapper)
        {
            mapper.AddMapping(StandardAttributes.Id, "id");
            AddTrackingMappings(mapper);
            mapper.AddMapping(BusinessConnectAttributes.BusinessConnectId, "bc_id");
            mapper.AddMapping(BusinessConnectAttributes.BusinessConnectAccountId, "bc_account_id");
            mapper.AddMapping(BusinessConnectAttributes.BusinessConnectExtensionIds, "bc_extension_ids");
            // DABCMessage converts this column to and from a GetMessageInfoResponse.
            mapper.AddMapping(BusinessConnectAttributes.BusinessConnectData, "bc_data");
            mapper.AddMapping(BCMessageAttributes.MatterId, "matter_id");
            mapper.AddMapping(BCMessageAttributes.ActivityId, "activity_id");
        }

        private void BuildSyncInfoMapping(StorageAttributesMapper mapper)
        {
            mapper.AddMapping(StandardAttributes.Id, "id");
            AddTrackingMappings(mapper);
            // The table itself enforces no uniqueness on account, extension and class.
            mapper.AddMapping(BusinessConnectAttributes.BusinessConnectAccountId, "bc_account_id");
            // A sync record holds a single extension id as text, where calls and messages hold an
            // array.
            mapper.AddMapping(BusinessConnectAttributes.BusinessConnectExtensionId, "bc_extension_id");
            mapper.AddMapping(BCSyncInfoAttributes.ObjectClassId, "object_class_id");
            mapper.AddMapping(BCSyncInfoAttributes.SyncToken, "sync_token");
            mapper.AddMapping(BCSyncInfoAttributes.SyncTime, "sync_time");
        }
    }
}
