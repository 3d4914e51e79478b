/*
 * Chains of schema steps, one class per version, each deriving from the step before it. A step's
 * single-argument constructor fixes its own version and passes it down through the version-taking
 * constructors. An object built for the newest step therefore reports that Version, while every
 * ancestor constructor still runs and registers its tables. Each BuildCreateQuery override returns
 * only its own step's script without calling the base, so Create applies just that increment.
 * Mapping overrides call the base first and then add columns, so a table's mapper gathers the
 * columns of every step up to the object's own.
 */
using System;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Schema step 1.14 for the Jaltetro store. It only adds the 1.14 table script. All entity mappings
    /// are inherited unchanged from 1.13 and below.
    /// </summary>
    public class DAJaltetroSchema_1_14 : DAJaltetroSchema_1_13
    { private OBVATO.Utilities.Logging.Logger m_logger;

        /// <summary>
        /// Default entry point for 1.14. A later step would call the version-taking constructor
        /// instead, so that its own version reaches DASchema.
        /// </summary>
        public DAJaltetroSchema_1_14(OBVATO.Core.Storage.DbStorage storage)
        : this(new Version(1, 14), storage)
        {
        }

        public DAJaltetroSchema_1_14(Version version, OBVATO.Core.Storage.DbStorage storage)
        : base(version, storage)
        {
        }

        protected override OBVATO.Core.DataObjects.QueryBuilder BuildCreateQuery()
        {
            // Only the 1.14 table script is returned; the earlier scripts are not repeated,
            // because this override does not call the base method. Create runs it only when the
            // version recorded for the schema is below 1.14.
            return this.Storage.CreateQueryBuilder() + OBVATO.Core.DataAccess.Schema.Jaltetro.JaltetroSchemaRes_1_14.tables;
        }

        private OBVATO.Utilities.Logging.Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = OBVATO.Utilities.Logging.Logger.GetLogger("OBVATO.Core.DataAccess.DAJaltetroSchema_1_14");
                }
                return m_logger;
            }
        }
    }

    /// <summary>
    /// Schema step 1.13 for the Jaltetro store. It adds its table script and keeps every mapping from
    /// 1.12.
    /// </summary>
    public class DAJaltetroSchema_1_13 : DAJaltetroSchema_1_12
    { private OBVATO.Utilities.Logging.Logger m_logger;

        public DAJaltetroSchema_1_13(OBVATO.Core.Storage.DbStorage storage)
        : this(new Version(1, 13), storage)
        {
        }

        /// <summary>
        /// Passes the version through unchanged. A 1.14 object goes through here with Version 1.14,
        /// so CanCreate never sees 1.13 for it.
        /// </summary>
        public DAJaltetroSchema_1_13(Version version, OBVATO.Core.Storage.DbStorage storage)
        : base(version, storage)
        {
        }

        protected override OBVATO.Core.DataObjects.QueryBuilder BuildCreateQuery()
        {
            // The resource string is appended to a new builder obtained from the storage, and the
            // CommandText of the result is what Create executes.
            return this.Storage.CreateQueryBuilder() + OBVATO.Core.DataAccess.Schema.Jaltetro.JaltetroSchemaRes_1_13.tables;
        }

        private OBVATO.Utilities.Logging.Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = OBVATO.Utilities.Logging.Logger.GetLogger("OBVATO.Core.DataAccess.DAJaltetroSchema_1_13");
                }
                return m_logger;
            }
        }
    }

    /// <summary>
    /// Schema step 1.12 for the Jaltetro store. It introduces the business.external_gdedoc table and its
    /// mapping.
    /// </summary>
    public class DAJaltetroSchema_1_12 : DAJaltetroSchema_1_11
    { private OBVATO.Utilities.Logging.Logger m_logger;

        public DAJaltetroSchema_1_12(OBVATO.Core.Storage.DbStorage storage)
        : this(new Version(1, 12), storage)
        {
        }

        /// <summary>
        /// Through this() a plain 1.12 object gets Version 1.12, while 1.13 and 1.14 objects arrive
        /// here carrying their own version instead.
        /// </summary>
        public DAJaltetroSchema_1_12(Version version, OBVATO.Core.Storage.DbStorage storage)
        : base(version, storage)
        {
            // The table is registered in the constructor, and every later Jaltetro step chains through
            // this constructor, so 1.13, 1.14 and any newer step inherit the registration. Moving
            // it into a single subclass would drop the table from the other versions.
            RegisterTable(OBVATO.Core.DataObjects.JaltetroEntity.ExternalJaltetroDoc, "business.external_gdedoc", BuildExternalJaltetroDocMapping);
        }

        protected override OBVATO.Core.DataObjects.QueryBuilder BuildCreateQuery()
        {
            // The 1.12 script is sent only when a 1.12 object itself is created; newer objects
            // send only their own script.
            return this.Storage.CreateQueryBuilder() + OBVATO.Core.DataAccess.Schema.Jaltetro.JaltetroSchemaRes_1_12.tables;
        }

        protected virtual void BuildExternalJaltetroDocMapping(StorageAttributesMapper mapper)
        {

            // Runs when AttributesMapping first asks for ExternalJaltetroDoc, not during
            // construction. Because the registered delegate dispatches virtually, a later step
            // could override this method to add columns.
            mapper.AddMapping(OBVATO.Core.DataObjects.StandardAttributes.Id, "id");
            // The tracking columns come from DASchema, so this table uses the same column names
            // for them as other tracked tables.
            AddTrackingMappings(mapper);
            mapper.AddMapping(OBVATO.Core.DataObjects.ExternalJaltetroDocAttributes.OfficeId, "office_id");
            mapper.AddMapping(OBVATO.Core.DataObjects.ExternalJaltetroDocAttributes.FolderId, "folder_id");
            mapper.AddMapping(OBVATO.Core.DataObjects.ExternalJaltetroDocAttributes.UserActorId, "user_actor_id");
            mapper.AddMapping(OBVATO.Core.DataObjects.ExternalJaltetroDocAttributes.MatterId, "matter_id");
            mapper.AddMapping(OBVATO.Core.DataObjects.ExternalJaltetroDocAttributes.FileName, "filename");
            mapper.AddMapping(OBVATO.Core.DataObjects.ExternalJaltetroDocAttributes.ExternalId, "external_id");
            mapper.AddMapping(OBVATO.Core.DataObjects.ExternalJaltetroDocAttributes.EntrySource, "entry_source");
            // Links an external document to its Jaltetro document row through gdedoc_id.
            mapper.AddMapping(OBVATO.Core.DataObjects.ExternalJaltetroDocAttributes.JaltetroDocId, "gdedoc_id");
        }

        private OBVATO.Utilities.Logging.Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = OBVATO.Utilities.Logging.Logger.GetLogger("OBVATO.Core.DataAccess.DAJaltetroSchema_1_12");
                }
                return m_logger;
            }
        }
    }

    /// <summary>
    /// Schema step 1.11 for the Jaltetro store. It adds its table script and changes no mappings.
    /// </summary>
    public class DAJaltetroSchema_1_11 : DAJaltetroSchema_1_10
    { private OBVATO.Utilities.Logging.Logger m_logger;

        public DAJaltetroSchema_1_11(OBVATO.Core.Storage.DbStorage storage)
        : this(new Version(1, 11), storage)
        {
        }

        /// <summary>
        /// Adds no table and no mapping, so a 1.11 object registers exactly what 1.10 and its
        /// ancestors register.
        /// </summary>
        public DAJaltetroSchema_1_11(Version version, OBVATO.Core.Storage.DbStorage storage)
        : base(version, storage)
        {
        }

        protected override OBVATO.Core.DataObjects.QueryBuilder BuildCreateQuery()
        {
            // Only the 1.11 table script is returned; the mapper for each table is unchanged from
            // 1.10.
            return this.Storage.CreateQueryBuilder() + OBVATO.Core.DataAccess.Schema.Jaltetro.JaltetroSchemaRes_1_11.tables;
        }

        private OBVATO.Utilities.Logging.Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = OBVATO.Utilities.Logging.Logger.GetLogger("OBVATO.Core.DataAccess.DAJaltetroSchema_1_11");
                }
                return m_logger;
            }
        }
    }

    /// <summary>
    /// Schema step 1.10 for the Jaltetro store. It extends the existing document and folder mappings
    /// with the columns that the 1.10 script adds.
    /// </summary>
    public class DAJaltetroSchema_1_10 : DAJaltetroSchema_1_9
    { private OBVATO.Utilities.Logging.Logger m_logger;

        public DAJaltetroSchema_1_10(OBVATO.Core.Storage.DbStorage storage)
        : this(new Version(1, 10), storage)
        {
        }

        /// <summary>
        /// Passes the version through unchanged, so an object built for any later Jaltetro step
        /// keeps its own version here.
        /// </summary>
        public DAJaltetroSchema_1_10(Version version, OBVATO.Core.Storage.DbStorage storage)
        : base(version, storage)
        {
        }

        protected override OBVATO.Core.DataObjects.QueryBuilder BuildCreateQuery()
        {
            return this.Storage.CreateQueryBuilder() + OBVATO.Core.DataAccess.Schema.Jaltetro.JaltetroSchemaRes_1_10.tables;
        }

        protected override void BuildJaltetroDocMapping(StorageAttributesMapper mapper)
        {
            // The base mapping is added first, then folder_id, so the document mapper of a 1.10 or
            // later object holds every earlier column plus this one. Leaving out the base call
            // would drop the inherited columns.
            base.BuildJaltetroDocMapping(mapper);
            mapper.AddMapping(OBVATO.Core.DataObjects.JaltetroDocAttributes.FolderId, "folder_id");
        }

        protected override void BuildJaltetroFolderMapping(StorageAttributesMapper mapper)
        {
            base.BuildJaltetroFolderMapping(mapper);
            // Adds two columns to the inherited folder mapping. The callback registered for the
            // folder table reaches this override because the delegate dispatches to the most
            // derived method.
            mapper.AddMapping(OBVATO.Core.DataObjects.JaltetroFolderAttributes.ObjectClassId, "object_class_id");
            mapper.AddMapping(OBVATO.Core.DataObjects.JaltetroFolderAttributes.ObjectId, "object_id");
        }

        private OBVATO.Utilities.Logging.Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = OBVATO.Utilities.Logging.Logger.GetLogger("OBVATO.Core.DataAccess.DAJaltetroSchema_1_10");
                }
                return m_logger;
            }
        }
    }

    /// <summary>
    /// A data access class, not a schema step. It passes the ExternalOutlay event entity key and
    /// the storage to DataAccessBase, and adds only a lazily created logger.
    /// </summary>
    class DAExternalOutlay : DataAccessBase
    {
        private OBVATO.Utilities.Logging.Logger m_logger;

        public DAExternalOutlay(OBVATO.Core.Storage.DbStorage storage)
        : base(OBVATO.Core.DataObjects.EventEntity.ExternalOutlay, storage)
        {
        }

        private OBVATO.Utilities.Logging.Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = OBVATO.Utilities.Logging.Logger.GetLogger("OBVATO.Core.DataAccess.DAExternalOutlay");
                }
                return m_logger;
            }
        }
    }

    public class DACoreLoginSchema_1_40 : DACoreLoginSchema_1_39
    { private OBVATO.Utilities.Logging.Logger m_logger;

        /// <summary>
        /// The login, JurisMandat and Matter chains take storage first and version second. This is
        /// the reverse of the Jaltetro, IndexedData, Ledger and List chains, so the argument order must
        /// follow each base class.
        /// </summary>
        public DACoreLoginSchema_1_40(OBVATO.Core.Storage.DbStorage storage)
        : this(storage, new Version(1, 40))
        {
        }

        public DACoreLoginSchema_1_40(OBVATO.Core.Storage.DbStorage storage, Version version)
        : base(storage, version)
        {
        }

        /// <summary>
        /// Uses the data resource of CoreLoginSchemaRes_1_40 rather than a tables resource. It runs
        /// only when the recorded login schema version is below 1.40.
        /// </summary>
        protected override OBVATO.Core.DataObjects.QueryBuilder BuildCreateQuery()
        {
            return this.Storage.CreateQueryBuilder() + OBVATO.Core.DataAccess.Schema.CoreLogin.CoreLoginSchemaRes_1_40.data;
        }

        private OBVATO.Utilities.Logging.Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = OBVATO.Utilities.Logging.Logger.GetLogger("OBVATO.Core.DataAccess.DACoreLoginSchema_1_40");
                }
                return m_logger;
            }
        }
    }

    /// <summary>
    /// Login step 1.39 appends nothing to its builder. If the resulting text is empty, Create skips
    /// execution but still grants and records 1.39, so the recorded version can advance to 1.39
    /// before 1.40 is applied.
    /// </summary>
    public class DACoreLoginSchema_1_39 : DACoreLoginSchema_1_38
    { private OBVATO.Utilities.Logging.Logger m_logger;

        public DACoreLoginSchema_1_39(OBVATO.Core.Storage.DbStorage storage)
        : this(storage, new Version(1, 39))
        {
        }

        public DACoreLoginSchema_1_39(OBVATO.Core.Storage.DbStorage storage, Version version)
        : base(storage, version)
        {
        }

        protected override OBVATO.Core.DataObjects.QueryBuilder BuildCreateQuery()
        {
            return this.Storage.CreateQueryBuilder();
        }

        private OBVATO.Utilities.Logging.Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = OBVATO.Utilities.Logging.Logger.GetLogger("OBVATO.Core.DataAccess.DACoreLoginSchema_1_39");
                }
                return m_logger;
            }
        }
    }

    class DAIndexedDataSchema_1_47 : DAIndexedDataSchema_1_46
    { private OBVATO.Utilities.Logging.Logger m_logger;

        public DAIndexedDataSchema_1_47(OBVATO.Core.Storage.DbStorage storage)
        : this(new Version(1, 47), storage)
        {
        }

        /// <summary>
        /// Version comes first here, as the IndexedData base expects; swapping the arguments would
        /// not compile against that base.
        /// </summary>
        public DAIndexedDataSchema_1_47(Version version, OBVATO.Core.Storage.DbStorage storage)
        : base(version, storage)
        {
        }

        protected override OBVATO.Core.DataObjects.QueryBuilder BuildCreateQuery()
        {
            // Sends only the 1.47 script; the feature_id mapping added below assumes that this
            // script has run on the database.
            return this.Storage.CreateQueryBuilder() + OBVATO.Core.DataAccess.Schema.IndexedData.IndexedDataSchemaRes_1_47.tables;
        }

        protected override void BuildMatterMapping(StorageAttributesMapper mapper)
        {
            base.BuildMatterMapping(mapper);
            // Appended after the inherited matter columns, so a 1.47 or later matter mapper holds
            // them all plus feature_id.
            mapper.AddMapping(OBVATO.Core.DataObjects.IndexedMatterAttributes.FeatureId, "feature_id");
        }

        private OBVATO.Utilities.Logging.Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = OBVATO.Utilities.Logging.Logger.GetLogger("OBVATO.Core.DataAccess.DAIndexedDataSchema_1_47");
                }
                return m_logger;
            }
        }
    }

    class DAIndexedDataSchema_1_46 : DAIndexedDataSchema_1_45
    { private OBVATO.Utilities.Logging.Logger m_logger;

        public DAIndexedDataSchema_1_46(OBVATO.Core.Storage.DbStorage storage)
        : this(new Version(1, 46), storage)
        {
        }

        public DAIndexedDataSchema_1_46(Version version, OBVATO.Core.Storage.DbStorage storage)
        : base(version, storage)
        {
        }

        protected override OBVATO.Core.DataObjects.QueryBuilder BuildCreateQuery()
        {
            // Sends only the 1.46 table script; when Create runs on a 1.46 object, the earlier
            // IndexedData scripts are not part of this command.
            return this.Storage.CreateQueryBuilder() + OBVATO.Core.DataAccess.Schema.IndexedData.IndexedDataSchemaRes_1_46.tables;
        }

        protected override void BuildChatMapping(StorageAttributesMapper mapper)
        {
            // The chat table was registered in 1.43 with a delegate to BuildChatMapping. That
            // delegate reaches this override, so the chat mapper of a 1.46 or later object has
            // every 1.43 column plus title_object, while a 1.43 object's mapper does not.
            base.BuildChatMapping(mapper);
            mapper.AddMapping(OBVATO.Core.DataObjects.IndexedChatAttributes.TitleObject, "title_object");
        }

        private OBVATO.Utilities.Logging.Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = OBVATO.Utilities.Logging.Logger.GetLogger("OBVATO.Core.DataAccess.DAIndexedDataSchema_1_46");
                }
                return m_logger;
            }
        }
    }

    /// <summary>
    /// Step 1.45 appends nothing to its builder and changes no mapping. Its role is to let the
    /// recorded version move from 1.44 to 1.45.
    /// </summary>
    class DAIndexedDataSchema_1_45 : DAIndexedDataSchema_1_44
    { private OBVATO.Utilities.Logging.Logger m_logger;

        public DAIndexedDataSchema_1_45(OBVATO.Core.Storage.DbStorage storage)
        : this(new Version(1, 45), storage)
        {
        }

        public DAIndexedDataSchema_1_45(Version version, OBVATO.Core.Storage.DbStorage storage)
        : base(version, storage)
        {
        }

        protected override OBVATO.Core.DataObjects.QueryBuilder BuildCreateQuery()
        {
            return this.Storage.CreateQueryBuilder();
        }

        private OBVATO.Utilities.Logging.Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = OBVATO.Utilities.Logging.Logger.GetLogger("OBVATO.Core.DataAccess.DAIndexedDataSchema_1_45");
                }
                return m_logger;
            }
        }
    }

    class DAIndexedDataSchema_1_44 : DAIndexedDataSchema_1_43
    { private OBVATO.Utilities.Logging.Logger m_logger;

        public DAIndexedDataSchema_1_44(OBVATO.Core.Storage.DbStorage storage)
        : this(new Version(1, 44), storage)
        {
        }

        public DAIndexedDataSchema_1_44(Version version, OBVATO.Core.Storage.DbStorage storage)
        : base(version, storage)
        {
        }

        protected override OBVATO.Core.DataObjects.QueryBuilder BuildCreateQuery()
        {
            return this.Storage.CreateQueryBuilder() + OBVATO.Core.DataAccess.Schema.IndexedData.IndexedDataSchemaRes_1_44.tables;
        }

        protected override void BuildExternalOutlayMapping(StorageAttributesMapper mapper)
        {
            base.BuildExternalOutlayMapping(mapper);
            // inactive and actor_id follow whatever the earlier steps map for external outlays, so
            // both only exist on mappers of 1.44 and later objects.
            mapper.AddMapping(OBVATO.Core.DataObjects.IndexedExternalOutlayAttributes.Inactive, "inactive");
            mapper.AddMapping(OBVATO.Core.DataObjects.IndexedExternalOutlayAttributes.ActorId, "actor_id");
        }

        private OBVATO.Utilities.Logging.Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = OBVATO.Utilities.Logging.Logger.GetLogger("OBVATO.Core.DataAccess.DAIndexedDataSchema_1_43");
                }
                return m_logger;
            }
        }
    }

    class DAIndexedDataSchema_1_43 : DAIndexedDataSchema_1_42
    { private OBVATO.Utilities.Logging.Logger m_logger;

        public DAIndexedDataSchema_1_43(OBVATO.Core.Storage.DbStorage storage)
        : this(new Version(1, 43), storage)
        {
        }

        public DAIndexedDataSchema_1_43(Version version, OBVATO.Core.Storage.DbStorage storage)
        : base(version, storage)
        {
            // Registering Chat here makes indexed_data.chat known to every step from 1.43 onward.
            // Registering the same key again in a subclass constructor would throw from
            // Dictionary.Add.
            RegisterTable(OBVATO.Core.DataObjects.IndexedDataEntity.Chat, "indexed_data.chat", BuildChatMapping);
        }

        protected override OBVATO.Core.DataObjects.QueryBuilder BuildCreateQuery()
        {
            return this.Storage.CreateQueryBuilder() + OBVATO.Core.DataAccess.Schema.IndexedData.IndexedDataSchemaRes_1_43.tables;
        }

        protected virtual void BuildChatMapping(StorageAttributesMapper mapper)
        {

            // Id and the two search columns shared by indexed tables come first. The Start and End
            // attributes map to start_time and end_time here.
            mapper.AddMapping(OBVATO.Core.DataObjects.StandardAttributes.Id, "id");
            mapper.AddMapping(OBVATO.Core.DataObjects.StandardIndexedAttributes.SearchParts, "search_parts");
            mapper.AddMapping(OBVATO.Core.DataObjects.StandardIndexedAttributes.SearchString, "search_string");
            mapper.AddMapping(OBVATO.Core.DataObjects.IndexedChatAttributes.ActivityId, "activity_id");
            mapper.AddMapping(OBVATO.Core.DataObjects.IndexedChatAttributes.MatterId, "matter_id");
            mapper.AddMapping(OBVATO.Core.DataObjects.IndexedChatAttributes.Start, "start_time");
            mapper.AddMapping(OBVATO.Core.DataObjects.IndexedChatAttributes.End, "end_time");
            mapper.AddMapping(OBVATO.Core.DataObjects.IndexedChatAttributes.StartedById, "started_by_id");
            mapper.AddMapping(OBVATO.Core.DataObjects.IndexedChatAttributes.ParticipantActorIds, "participant_actor_ids");
        }

        private OBVATO.Utilities.Logging.Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = OBVATO.Utilities.Logging.Logger.GetLogger("OBVATO.Core.DataAccess.DAIndexedDataSchema_1_43");
                }
                return m_logger;
            }
        }
    }

    class DAIndexedDataSchema_1_42 : DAIndexedDataSchema_1_41
    { private OBVATO.Utilities.Logging.Logger m_logger;

        public DAIndexedDataSchema_1_42(OBVATO.Core.Storage.DbStorage storage)
        : this(new Version(1, 42), storage)
        {
        }

        /// <summary>
        /// Adds no table and no mapping; the only difference from 1.41 is the script returned
        /// below.
        /// </summary>
        public DAIndexedDataSchema_1_42(Version version, OBVATO.Core.Storage.DbStorage storage)
        : base(version, storage)
        {
        }

        protected override OBVATO.Core.DataObjects.QueryBuilder BuildCreateQuery()
        {
            // Sends the 1.42 table script alone; the table set and the column mappings stay as in
            // 1.41.
            return this.Storage.CreateQueryBuilder() + OBVATO.Core.DataAccess.Schema.IndexedData.IndexedDataSchemaRes_1_42.tables;
        }

        private OBVATO.Utilities.Logging.Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = OBVATO.Utilities.Logging.Logger.GetLogger("OBVATO.Core.DataAccess.DAIndexedDataSchema_1_42");
                }
                return m_logger;
            }
        }
    }

    class DAIndexedDataSchema_1_41 : DAIndexedDataSchema_1_40
    { private OBVATO.Utilities.Logging.Logger m_logger;

        public DAIndexedDataSchema_1_41(OBVATO.Core.Storage.DbStorage storage)
        : this(new Version(1, 41), storage)
        {
        }

        public DAIndexedDataSchema_1_41(Version version, OBVATO.Core.Storage.DbStorage storage)
        : base(version, storage)
        {
        }

        protected override OBVATO.Core.DataObjects.QueryBuilder BuildCreateQuery()
        {
            return this.Storage.CreateQueryBuilder() + OBVATO.Core.DataAccess.Schema.IndexedData.IndexedDataSchemaRes_1_41.tables;
        }

        protected override void BuildSubLedgerTransactionMapping(StorageAttributesMapper mapper)
        {
            base.BuildSubLedgerTransactionMapping(mapper);
            // reference is appended to the inherited sub-ledger transaction columns, which only
            // objects of 1.41 or later have.
            mapper.AddMapping(OBVATO.Core.DataObjects.IndexedSubLedgerTransactionAttributes.Reference, "reference");
        }

        private OBVATO.Utilities.Logging.Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = OBVATO.Utilities.Logging.Logger.GetLogger("OBVATO.Core.DataAccess.DAIndexedDataSchema_1_41");
                }
                return m_logger;
            }
        }
    }

    /// <summary>
    /// Written before 1.48 in the file but derived from it; the order in the file has no effect on
    /// the chain or on the constructor order.
    /// </summary>
    class DAIndexedDataSchema_1_49 : DAIndexedDataSchema_1_48
    {
        private OBVATO.Utilities.Logging.Logger m_logger;

        public DAIndexedDataSchema_1_49(OBVATO.Core.Storage.DbStorage storage)
        : this(new Version(1, 49), storage)
        {
        }

        public DAIndexedDataSchema_1_49(Version version, OBVATO.Core.Storage.DbStorage storage)
        : base(version, storage)
        {
        }

        protected override OBVATO.Core.DataObjects.QueryBuilder BuildCreateQuery()
        {
            // The script is inline rather than a resource: one index on indexed_data.activity over
            // matter_id, then start_date. IF NOT EXISTS lets the statement succeed when the index
            // is already present instead of failing Create.
            return this.Storage.CreateQueryBuilder()
                    + "CREATE INDEX IF NOT EXISTS indexed_activity_act_matter_start " +
                      "ON indexed_data.activity USING btree (matter_id, start_date);";
        }

        private OBVATO.Utilities.Logging.Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = OBVATO.Utilities.Logging.Logger.GetLogger("OBVATO.Core.DataAccess.DAIndexedDataSchema_1_49");
                }
                return m_logger;
            }
        }
    }

    class DAIndexedDataSchema_1_48 : DAIndexedDataSchema_1_47
    { private OBVATO.Utilities.Logging.Logger m_logger;

        public DAIndexedDataSchema_1_48(OBVATO.Core.Storage.DbStorage storage)
        : this(new Version(1, 48), storage)
        {
        }

        public DAIndexedDataSchema_1_48(Version version, OBVATO.Core.Storage.DbStorage storage)
        : base(version, storage)
        {
            // The timesheet table is registered from 1.48 onward, so HasTable for Timesheet is
            // false on a 1.47 object and true on 1.48 and 1.49 objects.
            RegisterTable(OBVATO.Core.DataObjects.IndexedDataEntity.Timesheet, "indexed_data.timesheet", BuildTimesheetMapping);
        }

        protected override OBVATO.Core.DataObjects.QueryBuilder BuildCreateQuery()
        {
            return this.Storage.CreateQueryBuilder() + OBVATO.Core.DataAccess.Schema.IndexedData.IndexedDataSchemaRes_1_48.tables;
        }

        protected override void BuildActivityMapping(StorageAttributesMapper mapper)
        {
            base.BuildActivityMapping(mapper);
            // unit_price and fixed_fee join the activity columns mapped by the earlier steps.
            mapper.AddMapping(OBVATO.Core.DataObjects.IndexedActivityAttributes.UnitPrice, "unit_price");
            mapper.AddMapping(OBVATO.Core.DataObjects.IndexedActivityAttributes.FixedFee, "fixed_fee");
        }

        protected virtual void BuildTimesheetMapping(StorageAttributesMapper mapper)
        {
            // No tracking or search columns are added to this mapping, and the OccuredOn attribute
            // maps to the column occuredon.
            mapper.AddMapping(OBVATO.Core.DataObjects.StandardAttributes.Id, "id");
            mapper.AddMapping(OBVATO.Core.DataObjects.IndexedTimesheetAttributes.ActivityId, "activity_id");
            mapper.AddMapping(OBVATO.Core.DataObjects.IndexedTimesheetAttributes.ActivityTimeId, "activity_time_id");
            mapper.AddMapping(OBVATO.Core.DataObjects.IndexedTimesheetAttributes.OccuredOn, "occuredon");
            mapper.AddMapping(OBVATO.Core.DataObjects.IndexedTimesheetAttributes.ActorId, "actor_id");
        }

        private OBVATO.Utilities.Logging.Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = OBVATO.Utilities.Logging.Logger.GetLogger("OBVATO.Core.DataAccess.DAIndexedDataSchema_1_48");
                }
                return m_logger;
            }
        }
    }

    /// <summary>
    /// JurisMandat step 1.2 takes storage first and appends nothing to its builder. It is used to
    /// record version 1.2 through Create, not to change tables.
    /// </summary>
    public class DAJurisMandatSchema_1_2 : DAJurisMandatSchema_1_1
    { private OBVATO.Utilities.Logging.Logger m_logger;

        public DAJurisMandatSchema_1_2(OBVATO.Core.Storage.DbStorage storage)
        : this(storage, new Version(1, 2))
        {
        }

        public DAJurisMandatSchema_1_2(OBVATO.Core.Storage.DbStorage storage, Version version)
        : base(storage, version)
        {
        }

        protected override OBVATO.Core.DataObjects.QueryBuilder BuildCreateQuery()
        {
            return this.Storage.CreateQueryBuilder();
        }

        private OBVATO.Utilities.Logging.Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = OBVATO.Utilities.Logging.Logger.GetLogger("OBVATO.Core.DataAccess.DAJurisMandatSchema_1_2");
                }
                return m_logger;
            }
        }
    }

    /// <summary>
    /// A standalone step that derives directly from DASchema, with schema type BusinessEntity and
    /// the name held in c_name. It registers no tables, so HasTable is false for every key.
    /// </summary>
    class DAData_LEDES_Schema_1_0 : DASchema
    { private OBVATO.Utilities.Logging.Logger m_logger;

        public DAData_LEDES_Schema_1_0(OBVATO.Core.Storage.DbStorage storage)
          : this(new Version(1, 0), storage)
        {
        }

        public DAData_LEDES_Schema_1_0(Version version, OBVATO.Core.Storage.DbStorage storage)
          : base(typeof(OBVATO.Core.DataObjects.BusinessEntity), c_name, version, storage)
        {
        }

        protected override OBVATO.Core.DataObjects.QueryBuilder BuildCreateQuery()
        {
            // Sends the LEDES data resource; it runs when the version recorded under the full name
            // is below 1.0.
            return this.Storage.CreateQueryBuilder() + OBVATO.Core.DataAccess.Schema.Data.LEDES.Data_LEDES_SchemaRes_1_0.data;
        }

        private OBVATO.Utilities.Logging.Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = OBVATO.Utilities.Logging.Logger.GetLogger("OBVATO.Core.DataAccess.DAData_LEDES_Schema_1_0");
                }
                return m_logger;
            }
        }

        /// <summary>
        /// The backslash splits the name. The grant goes to the database schema "business", while
        /// CanCreate and the version record use the full name "business\data_ledes".
        /// </summary>
        protected static string c_name = @"business\data_ledes";
    }

    class DALedgerSchema_1_17 : DALedgerSchema_1_16
    { private OBVATO.Utilities.Logging.Logger m_logger;

        public DALedgerSchema_1_17(OBVATO.Core.Storage.DbStorage storage)
          : this(new Version(1, 17), storage)
        {
        }

        public DALedgerSchema_1_17(Version version, OBVATO.Core.Storage.DbStorage storage)
          : base(version, storage)
        {
        }

        protected override OBVATO.Core.DataObjects.QueryBuilder BuildCreateQuery()
        {
            // Sends only the 1.17 ledger table script; the is_fake mapping below relies on the
            // column that this step's script is expected to provide.
            return this.Storage.CreateQueryBuilder() + OBVATO.Core.DataAccess.Schema.Ledger.LedgerSchemaRes_1_17.tables;
        }

        protected override void BuildGLPostingMapping(StorageAttributesMapper mapper)
        {
            base.BuildGLPostingMapping(mapper);
            // Adds is_fake after the inherited GL posting columns, so only 1.17 and later objects
            // map IsFakePosting.
            mapper.AddMapping(OBVATO.Core.DataObjects.GLPostingAttributes.IsFakePosting, "is_fake");
        }

        private OBVATO.Utilities.Logging.Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = OBVATO.Utilities.Logging.Logger.GetLogger("OBVATO.Core.DataAccess.DALedgerSchema_1_16");
                }
                return m_logger;
            }
        }
    }

    class DALedgerSchema_1_16 : DALedgerSchema_1_15
    { private OBVATO.Utilities.Logging.Logger m_logger;

        public DALedgerSchema_1_16(OBVATO.Core.Storage.DbStorage storage)
          : this(new Version(1, 16), storage)
        {
        }

        public DALedgerSchema_1_16(Version version, OBVATO.Core.Storage.DbStorage storage)
          : base(version, storage)
        {
        }

        protected override OBVATO.Core.DataObjects.QueryBuilder BuildCreateQuery()
        {
            return this.Storage.CreateQueryBuilder() + OBVATO.Core.DataAccess.Schema.Ledger.LedgerSchemaRes_1_16.tables;
        }

        protected override void BuildAppliedDetailMapping(StorageAttributesMapper mapper)
        {
            base.BuildAppliedDetailMapping(mapper);
            // The four amount columns are added after the inherited applied detail columns, in
            // this order. Objects below 1.16 cannot resolve these attributes.
            mapper.AddMapping(OBVATO.Core.DataObjects.AppliedDetailAttributes.FeeAmount, "fee_amount");
            mapper.AddMapping(OBVATO.Core.DataObjects.AppliedDetailAttributes.OutlayAmount, "outlay_amount");
            mapper.AddMapping(OBVATO.Core.DataObjects.AppliedDetailAttributes.Tax1Amount, "tax1_amount");
            mapper.AddMapping(OBVATO.Core.DataObjects.AppliedDetailAttributes.Tax2Amount, "tax2_amount");
        }

        private OBVATO.Utilities.Logging.Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = OBVATO.Utilities.Logging.Logger.GetLogger("OBVATO.Core.DataAccess.DALedgerSchema_1_16");
                }
                return m_logger;
            }
        }
    }

    class DALedgerSchema_1_15 : DALedgerSchema_1_14
    { private OBVATO.Utilities.Logging.Logger m_logger;

        public DALedgerSchema_1_15(OBVATO.Core.Storage.DbStorage storage)
          : this(new Version(1, 15), storage)
        {
        }

        public DALedgerSchema_1_15(Version version, OBVATO.Core.Storage.DbStorage storage)
          : base(version, storage)
        {
        }

        protected override OBVATO.Core.DataObjects.QueryBuilder BuildCreateQuery()
        {
            // Ledger step 1.15 appends nothing. If its text is empty, Create only grants and
            // records 1.15.
            return this.Storage.CreateQueryBuilder();
        }

        private OBVATO.Utilities.Logging.Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = OBVATO.Utilities.Logging.Logger.GetLogger("OBVATO.Core.DataAccess.DALedgerSchema_1_15");
                }
                return m_logger;
            }
        }
    }

    class DALedgerSchema_1_14 : DALedgerSchema_1_13
    { private OBVATO.Utilities.Logging.Logger m_logger;

        public DALedgerSchema_1_14(OBVATO.Core.Storage.DbStorage storage)
          : this(new Version(1, 14), storage)
        {
        }

        public DALedgerSchema_1_14(Version version, OBVATO.Core.Storage.DbStorage storage)
          : base(version, storage)
        {
        }

        protected override OBVATO.Core.DataObjects.QueryBuilder BuildCreateQuery()
        {
            // Sends only the 1.14 ledger table script and keeps every mapping from 1.13.
            return this.Storage.CreateQueryBuilder() + OBVATO.Core.DataAccess.Schema.Ledger.LedgerSchemaRes_1_14.tables;
        }

        private OBVATO.Utilities.Logging.Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = OBVATO.Utilities.Logging.Logger.GetLogger("OBVATO.Core.DataAccess.DALedgerSchema_1_14");
                }
                return m_logger;
            }
        }
    }

    class DALedgerSchema_1_13 : DALedgerSchema_1_12
    { private OBVATO.Utilities.Logging.Logger m_logger;

        public DALedgerSchema_1_13(OBVATO.Core.Storage.DbStorage storage)
          : this(new Version(1, 13), storage)
        {
        }

        public DALedgerSchema_1_13(Version version, OBVATO.Core.Storage.DbStorage storage)
          : base(version, storage)
        {
        }

        protected override OBVATO.Core.DataObjects.QueryBuilder BuildCreateQuery()
        {
            // Sends only the 1.13 ledger table script; the mapper for each table is unchanged from
            // 1.12.
            return this.Storage.CreateQueryBuilder() + OBVATO.Core.DataAccess.Schema.Ledger.LedgerSchemaRes_1_13.tables;
        }

        private OBVATO.Utilities.Logging.Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = OBVATO.Utilities.Logging.Logger.GetLogger("OBVATO.Core.DataAccess.DALedgerSchema_1_13");
                }
                return m_logger;
            }
        }
    }

    public class DAMatterSchema_1_21 : DAMatterSchema_1_20
    { private OBVATO.Utilities.Logging.Logger m_logger;

        public DAMatterSchema_1_21(OBVATO.Core.Storage.DbStorage storage)
        : this(storage, new Version(1, 21))
        {
        }

        /// <summary>
        /// Storage first, version second, as the Matter base expects.
        /// </summary>
        public DAMatterSchema_1_21(OBVATO.Core.Storage.DbStorage storage, Version version)
        : base(storage, version)
        {
        }

        protected override OBVATO.Core.DataObjects.QueryBuilder BuildCreateQuery()
        {
            // Sends the 1.21 matter table script, which the imposed_responsible mapping below
            // depends on.
            return this.Storage.CreateQueryBuilder() + OBVATO.Core.DataAccess.Schema.Matter.MatterSchemaRes_1_21.tables;
        }

        protected override void BuildClientBOMapping(StorageAttributesMapper mapper)
        {
            base.BuildClientBOMapping(mapper);
            // Appended after the inherited client columns, so only 1.21 and later objects map
            // ImposedResponsible.
            mapper.AddMapping(OBVATO.Core.DataObjects.ClientBOAttributes.ImposedResponsible, "imposed_responsible");
        }

        private OBVATO.Utilities.Logging.Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = OBVATO.Utilities.Logging.Logger.GetLogger("OBVATO.Core.DataAccess.DAMatterSchema_1_21");
                }
                return m_logger;
            }
        }
    }

    public class DAMatterSchema_1_20 : DAMatterSchema_1_19
    { private OBVATO.Utilities.Logging.Logger m_logger;

        public DAMatterSchema_1_20(OBVATO.Core.Storage.DbStorage storage)
        : this(storage, new Version(1, 20))
        {
        }

        public DAMatterSchema_1_20(OBVATO.Core.Storage.DbStorage storage, Version version)
        : base(storage, version)
        {
        }

        protected override OBVATO.Core.DataObjects.QueryBuilder BuildCreateQuery()
        {
            // Matter step 1.20 appends nothing to its builder. Its Create can still grant rights
            // and record version 1.20.
            return this.Storage.CreateQueryBuilder();
        }

        private OBVATO.Utilities.Logging.Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = OBVATO.Utilities.Logging.Logger.GetLogger("OBVATO.Core.DataAccess.DAMatterSchema_1_20");
                }
                return m_logger;
            }
        }
    }

    public class DAListSchema_1_5 : DAListSchema_1_4
    { private OBVATO.Utilities.Logging.Logger m_logger;

        public DAListSchema_1_5(OBVATO.Core.Storage.DbStorage storage) : this(new Version(1, 5), storage)
        {
        }

        public DAListSchema_1_5(Version version, OBVATO.Core.Storage.DbStorage storage) : base(version, storage)
        {
        }

        protected override OBVATO.Core.DataObjects.QueryBuilder BuildCreateQuery()
        {
            // Both resources go into one command text, with the tables script before the data
            // script, so the table statements come first when Create executes it.
            return this.Storage.CreateQueryBuilder() + OBVATO.Core.DataAccess.Schema.List.ListSchemaRes_1_5.tables + OBVATO.Core.DataAccess.Schema.List.ListSchemaRes_1_5.data;
        }

        private OBVATO.Utilities.Logging.Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = OBVATO.Utilities.Logging.Logger.GetLogger("OBVATO.Core.DataAccess.DAListSchema_1_5");
                }
                return m_logger;
            }
        }
    }
}
