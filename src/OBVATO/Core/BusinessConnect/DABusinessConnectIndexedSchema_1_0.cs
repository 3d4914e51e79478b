/*
 * Creates and maps the search index of phone service calls and messages, kept apart from the
 * records in the business_connect schema. The constructor registers one table per entity with the
 * method that maps each attribute to its column. BuildCreateQuery returns the script that creates
 * the schema and both tables. Index rows take the id of the record they index rather than a
 * serial, so each call or message has at most one index row.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.BusinessConnect
{
    /// <summary>
    /// The search index of the calls and messages (schema "business_connect_indexed"): one row per
    /// call or message, under its id, with its searched numbers and subject and the values its
    /// list shows and filters on.
    /// </summary>
    internal class DABusinessConnectIndexedSchema_1_0 : DAIndexedDataSchema
    {
        public const string c_name = "business_connect_indexed";

        /// <summary>
        /// Every statement uses IF NOT EXISTS, so running the script on a database that has these
        /// tables leaves them and their rows as they are; a column added here would not reach an
        /// existing table.
        /// </summary>
        private const string c_tables = @"CREATE SCHEMA IF NOT EXISTS business_connect_indexed;
CREATE TABLE IF NOT EXISTS business_connect_indexed.call (
    id integer PRIMARY KEY,
    search_parts text[],
    search_string text,
    bc_id text,
    bc_account_id text,
    bc_extension_ids text[],
    session_id text,
    matter_id integer,
    activity_id integer,
    direction integer,
    from_number text,
    to_number text,
    call_type integer,
    call_action text,
    call_result text,
    start_time timestamp,
    duration integer,
    with_recording boolean
);
CREATE TABLE IF NOT EXISTS business_connect_indexed.message (
    id integer PRIMARY KEY,
    search_parts text[],
    search_string text,
    bc_id text,
    bc_account_id text,
    bc_extension_ids text[],
    matter_id integer,
    activity_id integer,
    availability integer,
    creation_time timestamp,
    direction integer,
    from_number text,
    to_numbers text,
    message_status integer,
    priority integer,
    read_status integer,
    subject text,
    message_type integer,
    has_attachments boolean
);";

        /// <summary>
        /// The public constructor fixes version 1.0; the protected one takes the version so a
        /// derived schema can pass its own.
        /// </summary>
        public DABusinessConnectIndexedSchema_1_0(DbStorage storage) : this(new Version(1, 0), storage)
        {
        }

        protected DABusinessConnectIndexedSchema_1_0(Version version, DbStorage storage)
            : base(typeof(BusinessConnectIndexedEntity), c_name, version, storage)
        {
            // These table names repeat those in c_tables; the two must change together.
            RegisterTable(BusinessConnectIndexedEntity.Call, "business_connect_indexed.call", BuildCallMapping);
            RegisterTable(BusinessConnectIndexedEntity.Message, "business_connect_indexed.message", BuildMessageMapping);
        }

        protected override QueryBuilder BuildCreateQuery()
        {
            // Appends the creation script to a new query from the storage.
            return Storage.CreateQueryBuilder() + c_tables;
        }

        private void BuildCallMapping(StorageAttributesMapper mapper)
        {
            // Every column of the call table is mapped, so these mappings and the CREATE TABLE
            // must stay in step.
            mapper.AddMapping(StandardAttributes.Id, "id");
            mapper.AddMapping(StandardIndexedAttributes.SearchParts, "search_parts");
            mapper.AddMapping(StandardIndexedAttributes.SearchString, "search_string");
            // The account, service id and extension attributes are the same ones the
            // business_connect tables map, so a record and its index row share them.
            mapper.AddMapping(BusinessConnectAttributes.BusinessConnectId, "bc_id");
            mapper.AddMapping(BusinessConnectAttributes.BusinessConnectAccountId, "bc_account_id");
            // The extension ids map to a text array, one entry per extension.
            mapper.AddMapping(BusinessConnectAttributes.BusinessConnectExtensionIds, "bc_extension_ids");
            mapper.AddMapping(IndexedBCCallAttributes.SessionId, "session_id");
            mapper.AddMapping(IndexedBCCallAttributes.MatterId, "matter_id");
            mapper.AddMapping(IndexedBCCallAttributes.ActivityId, "activity_id");
            mapper.AddMapping(IndexedBCCallAttributes.Direction, "direction");
            mapper.AddMapping(IndexedBCCallAttributes.From, "from_number");
            mapper.AddMapping(IndexedBCCallAttributes.To, "to_number");
            mapper.AddMapping(IndexedBCCallAttributes.Type, "call_type");
            mapper.AddMapping(IndexedBCCallAttributes.Action, "call_action");
            mapper.AddMapping(IndexedBCCallAttributes.Result, "call_result");
            // StartTime maps to a timestamp without time zone, so any offset of the value is not
            // stored.
            mapper.AddMapping(IndexedBCCallAttributes.StartTime, "start_time");
            mapper.AddMapping(IndexedBCCallAttributes.Duration, "duration");
            mapper.AddMapping(IndexedBCCallAttributes.WithRecording, "with_recording");
        }

        private void BuildMessageMapping(StorageAttributesMapper mapper)
        {
            // Messages have no session id; the rest of their columns follow the message table one
            // by one.
            mapper.AddMapping(StandardAttributes.Id, "id");
            mapper.AddMapping(StandardIndexedAttributes.SearchParts, "search_parts");
            mapper.AddMapping(StandardIndexedAttributes.SearchString, "search_string");
            mapper.AddMapping(BusinessConnectAttributes.BusinessConnectId, "bc_id");
            mapper.AddMapping(BusinessConnectAttributes.BusinessConnectAccountId, "bc_account_id");
            mapper.AddMapping(BusinessConnectAttributes.BusinessConnectExtensionIds, "bc_extension_ids");
            mapper.AddMapping(IndexedBCMessageAttributes.MatterId, "matter_id");
            mapper.AddMapping(IndexedBCMessageAttributes.ActivityId, "activity_id");
            mapper.AddMapping(IndexedBCMessageAttributes.Availability, "availability");
            mapper.AddMapping(IndexedBCMessageAttributes.CreationTime, "creation_time");
            mapper.AddMapping(IndexedBCMessageAttributes.Direction, "direction");
            mapper.AddMapping(IndexedBCMessageAttributes.From, "from_number");
            // Here To maps to to_numbers, a single text column, where calls use to_number.
            mapper.AddMapping(IndexedBCMessageAttributes.To, "to_numbers");
            mapper.AddMapping(IndexedBCMessageAttributes.MessageStatus, "message_status");
            mapper.AddMapping(IndexedBCMessageAttributes.Priority, "priority");
            mapper.AddMapping(IndexedBCMessageAttributes.ReadStatus, "read_status");
            mapper.AddMapping(IndexedBCMessageAttributes.Subject, "subject");
            mapper.AddMapping(IndexedBCMessageAttributes.Type, "message_type");
            mapper.AddMapping(IndexedBCMessageAttributes.HasAttachments, "has_attachments");
        }
    }
}
