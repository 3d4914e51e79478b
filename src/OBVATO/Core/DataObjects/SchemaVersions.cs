/*
 * Defines schema steps for several named schema chains: "permission", "indexed_data",
 * "data_je_mandat", "corporate", "list", "matter", "ledger", "jaltetro", "event" and "publishing".
 * Each step is a sealed Schema subclass. It passes its chain name to the base constructor, names
 * its predecessor by class name through AddParent, and builds a matching versioned data-access
 * object in GetDataAccessInstance. Some steps also override Migrate to rewrite data. Those
 * overrides build a Context with user code "jcupdate" in Migration mode, then load rows through
 * collections and save them. Each class keeps its own lazily created logger in a private field.
 */
using System;
using System.Linq;
using OBVATO.Core.Storage;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;
using OBVATO.Utilities.Helpers;
using OBVATO.Utilities.Security;
using OBVATO.Utilities.Data;
using OBVATO.Core.Filter;
using OBVATO.Core.Query;
using OBVATO.Core.Session;
using OBVATO.Core.Types;
using OBVATO.Core.BusinessTools;
using GddModel;
using System.Security.Cryptography.X509Certificates;
using System.Net.Http;
using System.Net.Http.Headers;
using OBVATO.Core.WebApi;
using System.Net.Http.Formatting;

namespace OBVATO.Core.DataObjects
{
    #region Version 1.25
    /// <summary>
    /// Newest permission step here. Its parent is 1.24, and it has no Migrate override, so it
    /// inherits Migrate from Schema unchanged.
    /// </summary>
    public sealed class PermissionSchema_1_25 : Schema
    {
        /// <summary>
        /// Null until Log is first read; afterwards it holds the logger for this schema instance.
        /// </summary>
        OBVATO.Utilities.Logging.Logger m_logger;

        /// <summary>
        /// Private, so only code inside this class can read it. The logger name below is a string
        /// literal, so renaming the class with a refactoring tool leaves the name unchanged.
        /// </summary>
        private OBVATO.Utilities.Logging.Logger Log
        {
            get
            {
                // The logger is created on first use and then reused for the life of the instance.
                if (null == m_logger)
                    m_logger = OBVATO.Utilities.Logging.Logger.GetLogger("OBVATO.Core.DataObjects.PermissionSchema_1_25");
                // Every read after the first returns the instance already stored in m_logger,
                // without calling GetLogger again.
                return m_logger;
            }
        }

        /// <summary>
        /// All steps built with "permission" belong to the same schema chain. Only the parent link
        /// and the data-access class differ between them.
        /// </summary>
        public PermissionSchema_1_25() : base("permission")
        {
            // Each schema step names its parent by class name. The chain for "permission" runs
            // from version to version through these names.
            this.AddParent(nameof(PermissionSchema_1_24));
        }
        
        /// <summary>
        /// Returns the data-access object for this exact version. Each step must return its own
        /// versioned class.
        /// </summary>
        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            // A new data-access object is built on each call, bound to the storage passed in.
            // Nothing is cached on the schema object.
            return new DAPermissionSchema_1_25(storage);
        }
    }
    #endregion

    #region Version 1.24
    /// <summary>
    /// Permission step 1.24. It names 1.23 as its parent and is itself named as parent by 1.25,
    /// which places it between those two in the chain.
    /// </summary>
    public sealed class PermissionSchema_1_24 : Schema
    {
        OBVATO.Utilities.Logging.Logger m_logger;

        private OBVATO.Utilities.Logging.Logger Log
        {
            get
            {
                if (null == m_logger)
                    m_logger = OBVATO.Utilities.Logging.Logger.GetLogger("OBVATO.Core.DataObjects.PermissionSchema_1_24");
                return m_logger;
            }
        }

        /// <summary>
        /// nameof is evaluated at compile time. Here it yields the string "PermissionSchema_1_23",
        /// so a misspelt class name fails to compile rather than producing a broken link.
        /// </summary>
        public PermissionSchema_1_24() : base("permission")
        {
            this.AddParent(nameof(PermissionSchema_1_23));
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            // The version in the returned type matches this step, 1.24, and the storage argument
            // is handed straight to it.
            return new DAPermissionSchema_1_24(storage);
        }
    }
    #endregion

    #region Version 1.23
    /// <summary>
    /// Permission step 1.23, whose parent is 1.22. It only links and supplies data access.
    /// </summary>
    public sealed class PermissionSchema_1_23 : Schema
    {
        OBVATO.Utilities.Logging.Logger m_logger;

        private OBVATO.Utilities.Logging.Logger Log
        {
            get
            {
                if (null == m_logger)
                    m_logger = OBVATO.Utilities.Logging.Logger.GetLogger("OBVATO.Core.DataObjects.PermissionSchema_1_23");
                return m_logger;
            }
        }

        public PermissionSchema_1_23() : base("permission")
        {
            // The parent string is "PermissionSchema_1_22", the class declared directly below.
            this.AddParent(nameof(PermissionSchema_1_22));
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            // Builds DAPermissionSchema_1_23 for the storage given by the caller.
            return new DAPermissionSchema_1_23(storage);
        }
    }
    #endregion

    #region Version 1.22
    /// <summary>
    /// Permission step 1.22, linked to 1.21. It has no data migration of its own.
    /// </summary>
    public sealed class PermissionSchema_1_22 : Schema
    {
        OBVATO.Utilities.Logging.Logger m_logger;

        private OBVATO.Utilities.Logging.Logger Log
        {
            get
            {
                if (null == m_logger)
                    m_logger = OBVATO.Utilities.Logging.Logger.GetLogger("OBVATO.Core.DataObjects.PermissionSchema_1_22");
                return m_logger;
            }
        }

        public PermissionSchema_1_22() : base("permission")
        {
            this.AddParent(nameof(PermissionSchema_1_21));
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            // Returns the 1.22 data-access class on each call.
            return new DAPermissionSchema_1_22(storage);
        }
    }
    #endregion

    #region Version 1.52
    /// <summary>
    /// Indexed-data step 1.52, linked to 1.51. Its Migrate override rewrites existing indexed
    /// sub-ledger transaction rows.
    /// </summary>
    public sealed class IndexedDataSchema_1_52 : Schema
    {
        /// <summary>
        /// Same lazy logger field as the permission steps, and independent of them; each schema
        /// instance creates its own.
        /// </summary>
        OBVATO.Utilities.Logging.Logger m_logger;

        private OBVATO.Utilities.Logging.Logger Log
        {
            get
            {
                if (null == m_logger)
                    m_logger = OBVATO.Utilities.Logging.Logger.GetLogger("OBVATO.Core.DataObjects.IndexedDataSchema_1_52");
                return m_logger;
            }
        }

        /// <summary>
        /// Steps built with "indexed_data" form their own chain, separate from the permission
        /// chain.
        /// </summary>
        public IndexedDataSchema_1_52() : base("indexed_data")
        {
            this.AddParent(nameof(IndexedDataSchema_1_51));
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            // Returns the 1.52 data-access object for the indexed_data chain.
            return new DAIndexedDataSchema_1_52(storage);
        }

        /// <summary>
        /// Re-syncs each indexed sub-ledger transaction row from its source transaction, page by
        /// page. It returns Success after the last page, or the status of the first failing Save.
        /// </summary>
        protected override Status Migrate(DbStorage storage, IJCProgress progress)
        {
            // Every migration works under the user code "jcupdate" in Migration mode, so its
            // writes are attributed to and handled as an update run.
            var context = new Context() { Storage = storage };
            context.CurrentUserCode = "jcupdate";
            context.Mode = ContextMode.Migration;

            // A null criteria applies no filter, so the count and each page cover all rows.
            Criteria criteria = null;
            // This first collection is used only for QueryCount. The page callback reassigns the
            // same captured variable, so after the first page indexedTrans refers to a page
            // collection instead.
            IndexedSubLedgerTransactionCollection indexedTrans = new IndexedSubLedgerTransactionCollection(context);
            // Pages over every indexed sub-ledger transaction. The count comes from one query made
            // before paging starts, and each page is loaded by the callback below.
            foreach (IndexedSubLedgerTransaction indexedTran in EnumerableHelper.Paginate<IndexedObject<SubLedgerTransaction>>(indexedTrans.QueryCount(criteria), (offset, limit) =>
            {
                // Each page gets a fresh collection, so rows from the previous page are not
                // carried into this one.
                indexedTrans = new IndexedSubLedgerTransactionCollection(context);
                // Sorting by Id ascending keeps the offset and limit pages in a fixed order, so no
                // row is skipped or read twice between pages.
                indexedTrans.SortDescriptor.Add(IndexedDataEntity.SubLedgerTransaction, StandardAttributes.Id, SortOrder.Ascending,
                    SortNullOptions.Default);
                // Loads the window given by the offset and limit that Paginate passes in, using
                // the same null criteria as the count.
                indexedTrans.Load(criteria, offset, limit);
                // Paginate enumerates this collection for the page. The foreach's explicit
                // IndexedSubLedgerTransaction type casts each IndexedObject<SubLedgerTransaction>
                // item, so an item of another type would throw InvalidCastException.
                return indexedTrans; ;
            }))
            {
                // The source transaction is rebuilt by id. When it cannot be created, the index
                // row is left as it is and the loop moves on.
                var subLedgerTransaction = Singleton<SubLedgerTransactionCreator>.Instance.Create(indexedTran.Id, context);
                if (subLedgerTransaction != null)
                {
                    // Copies the current state of the source transaction onto the index row before
                    // saving it.
                    indexedTran.SyncFrom(subLedgerTransaction);
                    // Save runs after SyncFrom, so the stored index row holds the source values as
                    // read during this run.
                    Status st = indexedTran.Save();
                    // The first failed save stops the migration and returns its status. No
                    // transaction wraps this loop, so rows saved before the failure stay saved.
                    if (st != Status.Success)
                        return st;
                }
            }

            // Reached when every page has been enumerated with no failed save, which includes the
            // case where no rows are returned at all.
            return Status.Success;
        }
    }
    #endregion

    #region Version 1.21
    /// <summary>
    /// Permission step 1.21, linked to 1.20. It only links and supplies data access.
    /// </summary>
    public sealed class PermissionSchema_1_21 : Schema
    {
        OBVATO.Utilities.Logging.Logger m_logger;

        private OBVATO.Utilities.Logging.Logger Log
        {
            get
            {
                if (null == m_logger)
                    m_logger = OBVATO.Utilities.Logging.Logger.GetLogger("OBVATO.Core.DataObjects.PermissionSchema_1_21");
                return m_logger;
            }
        }

        public PermissionSchema_1_21() : base("permission")
        {
            this.AddParent(nameof(PermissionSchema_1_20));
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            // Builds DAPermissionSchema_1_21 on the caller's storage.
            return new DAPermissionSchema_1_21(storage);
        }
    }
    #endregion

    #region Version 1.20
    /// <summary>
    /// Permission step 1.20, linked to 1.19.
    /// </summary>
    public sealed class PermissionSchema_1_20 : Schema
    {
        OBVATO.Utilities.Logging.Logger m_logger;

        private OBVATO.Utilities.Logging.Logger Log
        {
            get
            {
                if (null == m_logger)
                    m_logger = OBVATO.Utilities.Logging.Logger.GetLogger("OBVATO.Core.DataObjects.PermissionSchema_1_20");
                return m_logger;
            }
        }

        public PermissionSchema_1_20() : base("permission")
        {
            this.AddParent(nameof(PermissionSchema_1_19));
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            // Returns the 1.20 data-access object.
            return new DAPermissionSchema_1_20(storage);
        }
    }
    #endregion

    #region Version 1.7
    /// <summary>
    /// Step 1.7 of the "data_je_mandat" chain, linked to 1.6.
    /// </summary>
    public sealed class Data_JEMandat_Schema_1_7 : Schema
    {
        OBVATO.Utilities.Logging.Logger m_logger;

        private OBVATO.Utilities.Logging.Logger Log
        {
            get
            {
                if (null == m_logger)
                    m_logger = OBVATO.Utilities.Logging.Logger.GetLogger("OBVATO.Core.DataObjects.Data_JEMandat_Schema_1_7");
                return m_logger;
            }
        }

        /// <summary>
        /// This step only links to its parent and supplies its data-access class. It has no data
        /// migration.
        /// </summary>
        public Data_JEMandat_Schema_1_7() : base("data_je_mandat")
        {
            this.AddParent(nameof(Data_JEMandat_Schema_1_6));
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            // Returns the matching 1.7 data-access class for this chain.
            return new DAData_JEMandat_Schema_1_7(storage);
        }
    }
    #endregion

    #region Version 1.51
    /// <summary>
    /// Indexed-data step 1.51, between 1.50 and 1.52, with no Migrate override.
    /// </summary>
    public sealed class IndexedDataSchema_1_51 : Schema
    {
        OBVATO.Utilities.Logging.Logger m_logger;

        private OBVATO.Utilities.Logging.Logger Log
        {
            get
            {
                if (null == m_logger)
                    m_logger = OBVATO.Utilities.Logging.Logger.GetLogger("OBVATO.Core.DataObjects.IndexedDataSchema_1_51");
                return m_logger;
            }
        }

        public IndexedDataSchema_1_51() : base("indexed_data")
        {
            this.AddParent(nameof(IndexedDataSchema_1_50));
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            // Returns the 1.51 indexed-data data-access object.
            return new DAIndexedDataSchema_1_51(storage);
        }
    }
    #endregion

    #region Version 1.19
    /// <summary>
    /// Step 1.19 of the "corporate" chain, linked to 1.18.
    /// </summary>
    public sealed class CorporateSchema_1_19 : Schema
    {
        OBVATO.Utilities.Logging.Logger m_logger;

        private OBVATO.Utilities.Logging.Logger Log
        {
            get
            {
                if (null == m_logger)
                    m_logger = OBVATO.Utilities.Logging.Logger.GetLogger("OBVATO.Core.DataObjects.CorporateSchema_1_19");
                return m_logger;
            }
        }

        /// <summary>
        /// Corporate schema step; its migration refreshes links to deleted actors.
        /// </summary>
        public CorporateSchema_1_19() : base("corporate")
        {
            this.AddParent(nameof(CorporateSchema_1_18));
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            // Returns the corporate 1.19 data-access object.
            return new DACorporateSchema_1_19(storage);
        }

        /// <summary>
        /// Points each corporate actor link whose actor is flagged deleted at an actor object
        /// rebuilt from its ActorId, then saves all links with one call.
        /// </summary>
        protected override Status Migrate(DbStorage storage, IJCProgress progress)
        {
            // Starts as Success, is replaced by the load status, and then by the save status if
            // the load succeeded.
            Status status = Status.Success;

            var context = new Context();
            context.Storage = storage;
            context.CurrentUserCode = "jcupdate";
            context.Mode = ContextMode.Migration;

            var corpoActors = new CorpoActorCollection(context);
            // The query builder comes from the same storage the migration writes to. Only its
            // CommandText is used afterwards.
            var qb = storage.CreateQueryBuilder();
            // A raw SQL fragment limits the load to corporate actor links whose actor row is
            // flagged deleted.
            qb += " actor_id in (select id from business.actor where deleted = true)";
            // The trailing semicolon is trimmed because the text is embedded as a literal inside a
            // larger where clause.
            var crit = new Criterion(null, null, new Litteral(qb.CommandText.TrimEnd(';')), Criterion.Operators.Literal);
            // The load status is kept. If the load succeeds with no matching rows, the loop below
            // does nothing and Save still runs on the empty collection.
            status = corpoActors.Load(crit, 0, 0);
            // Actors are relinked and saved only when the load succeeded. Otherwise the load
            // status is returned as it is.
            if (status == Status.Success)
            {
                // The loop only assigns Actor and never saves inside it, so every change is
                // written by the single Save that follows.
                foreach (var corpoActor in corpoActors)
                {
                    // Rebuilds the actor from its id. When it cannot be created, the link keeps
                    // its current actor reference.
                    var cmp = Singleton<ActorCreator>.Instance.Create(corpoActor.ActorId, context);
                    if (cmp != null)
                        corpoActor.Actor = cmp;
                }
                // The whole collection is saved in one call after every link has been visited, and
                // its status becomes the result.
                status = corpoActors.Save();
            }

            // Success only when both the load and the save succeeded. Otherwise it is the status
            // of whichever of the two failed, and the save is not attempted after a failed load.
            return status;
        }

    }
    #endregion

    #region Version 1.6
    /// <summary>
    /// Step 1.6 of the "list" chain, linked to 1.5.
    /// </summary>
    public sealed class ListSchema_1_6 : Schema
    {
        OBVATO.Utilities.Logging.Logger m_logger;

        private OBVATO.Utilities.Logging.Logger Log
        {
            get
            {
                if (null == m_logger)
                    m_logger = OBVATO.Utilities.Logging.Logger.GetLogger("OBVATO.Core.DataObjects.ListSchema_1_6");
                return m_logger;
            }
        }

        public ListSchema_1_6() : base("list")
        {
            this.AddParent(nameof(ListSchema_1_5));
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            // Returns the list 1.6 data-access object.
            return new DAListSchema_1_6(storage);
        }
    }
    #endregion

    #region Version 1.24
    /// <summary>
    /// Step 1.24 of the "matter" chain, linked to 1.23. Its version numbers are separate from those
    /// of the permission chain.
    /// </summary>
    public sealed class MatterSchema_1_24 : Schema
    {
        OBVATO.Utilities.Logging.Logger m_logger;

        private OBVATO.Utilities.Logging.Logger Log
        {
            get
            {
                if (null == m_logger)
                    m_logger = OBVATO.Utilities.Logging.Logger.GetLogger("OBVATO.Core.DataObjects.MatterSchema_1_24");
                return m_logger;
            }
        }

        public MatterSchema_1_24() : base("matter")
        {
            this.AddParent(nameof(MatterSchema_1_23));
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            // Returns the matter 1.24 data-access object.
            return new DAMatterSchema_1_24(storage);
        }
    }
    #endregion

    #region Version 1.18
    /// <summary>
    /// Step 1.18 of the "ledger" chain, linked to 1.17.
    /// </summary>
    public sealed class LedgerSchema_1_18 : Schema
    {
        OBVATO.Utilities.Logging.Logger m_logger;

        private OBVATO.Utilities.Logging.Logger Log
        {
            get
            {
                if (null == m_logger)
                    m_logger = OBVATO.Utilities.Logging.Logger.GetLogger("OBVATO.Core.DataObjects.LedgerSchema_1_18");
                return m_logger;
            }
        }

        public LedgerSchema_1_18() : base("ledger")
        {
            this.AddParent(nameof(LedgerSchema_1_17));
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            // Returns the ledger 1.18 data-access object.
            return new DALedgerSchema_1_18(storage);
        }
    }
    #endregion

    #region Version 1.19
    /// <summary>
    /// Permission step 1.19, linked to 1.18 and named as parent by 1.20.
    /// </summary>
    public sealed class PermissionSchema_1_19 : Schema
    {
        OBVATO.Utilities.Logging.Logger m_logger;

        private OBVATO.Utilities.Logging.Logger Log
        {
            get
            {
                if (null == m_logger)
                    m_logger = OBVATO.Utilities.Logging.Logger.GetLogger("OBVATO.Core.DataObjects.PermissionSchema_1_19");
                return m_logger;
            }
        }

        public PermissionSchema_1_19() : base("permission")
        {
            this.AddParent(nameof(PermissionSchema_1_18));
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            // Returns the permission 1.19 data-access object.
            return new DAPermissionSchema_1_19(storage);
        }
    }
    #endregion

    #region Version 1.16
    /// <summary>
    /// Step 1.16 of the "jaltetro" chain, linked to 1.15.
    /// </summary>
    public sealed class JaltetroSchema_1_16 : Schema
    {
        OBVATO.Utilities.Logging.Logger m_logger;

        private OBVATO.Utilities.Logging.Logger Log
        {
            get
            {
                if (null == m_logger)
                    m_logger = OBVATO.Utilities.Logging.Logger.GetLogger("OBVATO.Core.DataObjects.JaltetroSchema_1_15");
                return m_logger;
            }
        }

        public JaltetroSchema_1_16() : base("jaltetro")
        {
            this.AddParent(nameof(JaltetroSchema_1_15));
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            // Returns DAJaltetroSchema_1_16 on the given storage.
            return new DAJaltetroSchema_1_16(storage);
        }
    }
    #endregion

    #region Version 1.50
    /// <summary>
    /// Indexed-data step 1.50, linked to 1.49 and named as parent by 1.51.
    /// </summary>
    public sealed class IndexedDataSchema_1_50 : Schema
    {
        OBVATO.Utilities.Logging.Logger m_logger;

        private OBVATO.Utilities.Logging.Logger Log
        {
            get
            {
                if (null == m_logger)
                    m_logger = OBVATO.Utilities.Logging.Logger.GetLogger("OBVATO.Core.DataObjects.IndexedDataSchema_1_50");
                return m_logger;
            }
        }

        /// <summary>
        /// This step fills the corporate actor id on the indexed rows of corporate book matters.
        /// </summary>
        public IndexedDataSchema_1_50() : base("indexed_data")
        {
            this.AddParent(nameof(IndexedDataSchema_1_49));
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DAIndexedDataSchema_1_50(storage);
        }

        /// <summary>
        /// Fills CorpoActorId on each indexed matter row whose type system id is corporate book,
        /// taking the value from the matter rebuilt from storage.
        /// </summary>
        protected override Status Migrate(DbStorage storage, IJCProgress progress)
        {
            var context = new Context() { Storage = storage };
            context.CurrentUserCode = "jcupdate";
            context.Mode = ContextMode.Migration;

            // Only matters whose system type is corporate book are selected, both for the count
            // and for every page.
            var criterion = new Criterion(IndexedDataEntity.Matter, IndexedMatterAttributes.TypeSystemId, MatterTypeSystemIds.CorporateBook, Criterion.Operators.Equal);
            // Serves only the count. The page callback replaces this captured variable with a new
            // collection for each page.
            IndexedMatterCollection indexedMatters = new IndexedMatterCollection(context);
            // The foreach's explicit IndexedMatter type casts each IndexedObject<Matter> that
            // Paginate yields.
            foreach (IndexedMatter indexedMatter in EnumerableHelper.Paginate<IndexedObject<Matter>>(indexedMatters.QueryCount(criterion), (offset, limit) =>
            {
                // Each page gets a fresh collection, sorted by Id so that the offset paging stays
                // stable.
                indexedMatters = new IndexedMatterCollection(context);
                indexedMatters.SortDescriptor.Add(IndexedDataEntity.Matter, StandardAttributes.Id, SortOrder.Ascending,
                    SortNullOptions.Default);
                // Uses the same corporate-book criterion as the count, so each page stays within
                // the rows that were counted.
                indexedMatters.Load(criterion, offset, limit);
                return indexedMatters; ;
            }))
            {
                // The as-cast yields null for any matter that is not built as a
                // CorporateBookMatter, and such matters are skipped.
                var corpoMatter = Singleton<MatterCreator>.Instance.Create(indexedMatter.Id, context) as CorporateBookMatter;
                if (corpoMatter != null)
                {
                    // The index row takes its corporate actor id from the matter's ForActorId.
                    indexedMatter.CorpoActorId = corpoMatter.ForActorId;
                    // Save is reached only for matters built as CorporateBookMatter. Rows whose
                    // matter cannot be built, or is of another class, are not written.
                    Status st = indexedMatter.Save();
                    // The first failed save ends the migration with that status. Rows saved
                    // earlier are kept.
                    if (st != Status.Success)
                        return st;
                }
            }

            // Success when no save failed, including when no corporate book matter exists.
            return Status.Success;
        }

    }
    #endregion

    #region Version 1.18
    /// <summary>
    /// Permission step 1.18, linked to 1.17.
    /// </summary>
    public sealed class PermissionSchema_1_18 : Schema
    {
        OBVATO.Utilities.Logging.Logger m_logger;

        private OBVATO.Utilities.Logging.Logger Log
        {
            get
            {
                if (null == m_logger)
                    m_logger = OBVATO.Utilities.Logging.Logger.GetLogger("OBVATO.Core.DataObjects.PermissionSchema_1_18");
                return m_logger;
            }
        }

        public PermissionSchema_1_18() : base("permission")
        {
            this.AddParent(nameof(PermissionSchema_1_17));
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            // Returns the permission 1.18 data-access object.
            return new DAPermissionSchema_1_18(storage);
        }
    }
    #endregion

    #region Version 1.17
    /// <summary>
    /// Permission step 1.17, linked to 1.16.
    /// </summary>
    public sealed class PermissionSchema_1_17 : Schema
    {
        OBVATO.Utilities.Logging.Logger m_logger;

        private OBVATO.Utilities.Logging.Logger Log
        {
            get
            {
                if (null == m_logger)
                    m_logger = OBVATO.Utilities.Logging.Logger.GetLogger("OBVATO.Core.DataObjects.PermissionSchema_1_17");
                return m_logger;
            }
        }

        public PermissionSchema_1_17() : base("permission")
        {
            this.AddParent(nameof(PermissionSchema_1_16));
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            // Returns the permission 1.17 data-access object.
            return new DAPermissionSchema_1_17(storage);
        }
    }
    #endregion

    #region Version 1.28
    /// <summary>
    /// Step 1.28 of the "event" chain, linked to 1.27.
    /// </summary>
    public sealed class EventSchema_1_28 : Schema
    {
        OBVATO.Utilities.Logging.Logger m_logger;

        private OBVATO.Utilities.Logging.Logger Log
        {
            get
            {
                if (null == m_logger)
                    m_logger = OBVATO.Utilities.Logging.Logger.GetLogger("OBVATO.Core.DataObjects.EventSchema_1_28");
                return m_logger;
            }
        }

        public EventSchema_1_28() : base("event")
        {
            this.AddParent(nameof(EventSchema_1_27));
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            // Returns the event 1.28 data-access object.
            return new DAEventSchema_1_28(storage);
        }
    }
    #endregion

    #region Version 1.39
    /// <summary>
    /// Permission step 1.39, linked to 1.38 and named as parent by 1.40.
    /// </summary>
    public sealed class PermissionSchema_1_39 : Schema
    {
        OBVATO.Utilities.Logging.Logger m_logger;

        private OBVATO.Utilities.Logging.Logger Log
        {
            get
            {
                if (null == m_logger)
                    m_logger = OBVATO.Utilities.Logging.Logger.GetLogger("OBVATO.Core.DataObjects.PermissionSchema_1_39");
                return m_logger;
            }
        }

        public PermissionSchema_1_39() : base("permission")
        {
            this.AddParent(nameof(PermissionSchema_1_38));
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            // Returns the permission 1.39 data-access object.
            return new DAPermissionSchema_1_39(storage);
        }
    }
    #endregion

    #region Version 1.40
    /// <summary>
    /// Permission step 1.40, linked to 1.39.
    /// </summary>
    public sealed class PermissionSchema_1_40 : Schema
    {
        OBVATO.Utilities.Logging.Logger m_logger;

        private OBVATO.Utilities.Logging.Logger Log
        {
            get
            {
                if (null == m_logger)
                    m_logger = OBVATO.Utilities.Logging.Logger.GetLogger("OBVATO.Core.DataObjects.PermissionSchema_1_40");
                return m_logger;
            }
        }

        public PermissionSchema_1_40() : base("permission")
        {
            this.AddParent(nameof(PermissionSchema_1_39));
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            // Returns the permission 1.40 data-access object.
            return new DAPermissionSchema_1_40(storage);
        }
    }
    #endregion

    #region Version 1.41
    /// <summary>
    /// Permission step 1.41, linked to 1.40.
    /// </summary>
    public sealed class PermissionSchema_1_41 : Schema
    {
        OBVATO.Utilities.Logging.Logger m_logger;

        private OBVATO.Utilities.Logging.Logger Log
        {
            get
            {
                if (null == m_logger)
                    m_logger = OBVATO.Utilities.Logging.Logger.GetLogger("OBVATO.Core.DataObjects.PermissionSchema_1_41");
                return m_logger;
            }
        }

        public PermissionSchema_1_41() : base("permission")
        {
            this.AddParent(nameof(PermissionSchema_1_40));
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            // Returns the permission 1.41 data-access object.
            return new DAPermissionSchema_1_41(storage);
        }
    }
    #endregion

    #region Version 1.42
    /// <summary>
    /// Permission step 1.42, linked to 1.41 and named as parent by 1.43.
    /// </summary>
    public sealed class PermissionSchema_1_42 : Schema
    {
        OBVATO.Utilities.Logging.Logger m_logger;

        private OBVATO.Utilities.Logging.Logger Log
        {
            get
            {
                if (null == m_logger)
                    m_logger = OBVATO.Utilities.Logging.Logger.GetLogger("OBVATO.Core.DataObjects.PermissionSchema_1_42");
                return m_logger;
            }
        }

        public PermissionSchema_1_42() : base("permission")
        {
            this.AddParent(nameof(PermissionSchema_1_41));
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            // Returns the permission 1.42 data-access object.
            return new DAPermissionSchema_1_42(storage);
        }
    }
    #endregion

    #region Version 1.43
    /// <summary>
    /// Permission step 1.43, linked to 1.42. Its Migrate override changes permission data.
    /// </summary>
    public sealed class PermissionSchema_1_43 : Schema
    {
        OBVATO.Utilities.Logging.Logger m_logger;

        private OBVATO.Utilities.Logging.Logger Log
        {
            get
            {
                if (null == m_logger)
                    m_logger = OBVATO.Utilities.Logging.Logger.GetLogger("OBVATO.Core.DataObjects.PermissionSchema_1_43");
                return m_logger;
            }
        }

        public PermissionSchema_1_43() : base("permission")
        {
            this.AddParent(nameof(PermissionSchema_1_42));
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            // Returns the permission 1.43 data-access object.
            return new DAPermissionSchema_1_43(storage);
        }

        /// <summary>
        /// Builds the same "jcupdate" migration context as the other steps and passes it to BTRole,
        /// so the role code runs under that user and mode.
        /// </summary>
        protected override Status Migrate(DbStorage storage, IJCProgress progress)
        {
            var context = new Context() { Storage = storage };
            context.CurrentUserCode = "jcupdate";
            context.Mode = ContextMode.Migration;
            // The permission changes for this step are delegated entirely to
            // BTRole.CreateCustomMatterTypePermission, and its status is returned.
            return BTRole.CreateCustomMatterTypePermission(context);
        }

    }
    #endregion

    #region Version 1.44
    /// <summary>
    /// Permission step 1.44, linked to 1.43.
    /// </summary>
    public sealed class PermissionSchema_1_44 : Schema
    {
        OBVATO.Utilities.Logging.Logger m_logger;

        private OBVATO.Utilities.Logging.Logger Log
        {
            get
            {
                if (null == m_logger)
                    m_logger = OBVATO.Utilities.Logging.Logger.GetLogger("OBVATO.Core.DataObjects.PermissionSchema_1_44");
                return m_logger;
            }
        }

        public PermissionSchema_1_44() : base("permission")
        {
            this.AddParent(nameof(PermissionSchema_1_43));
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DAPermissionSchema_1_44(storage);
        }

        /// <summary>
        /// Returns Status.Success without loading or saving any rows.
        /// </summary>
        protected override Status Migrate(DbStorage storage, IJCProgress progress)
        {
            var context = new Context() { Storage = storage };
            context.CurrentUserCode = "jcupdate";
            context.Mode = ContextMode.Migration;

            return Status.Success;
        }

    }
    #endregion

    #region Version 1.10
    /// <summary>
    /// Step 1.10 of the "publishing" chain, linked to 1.9.
    /// </summary>
    public sealed class PublishingSchema_1_10 : Schema
    {
        OBVATO.Utilities.Logging.Logger m_logger;

        private OBVATO.Utilities.Logging.Logger Log
        {
            get
            {
                if (null == m_logger)
                    m_logger = OBVATO.Utilities.Logging.Logger.GetLogger("OBVATO.Core.DataObjects.PublishingSchema_1_10");
                return m_logger;
            }
        }

        public PublishingSchema_1_10() : base("publishing")
        {
            this.AddParent(nameof(PublishingSchema_1_9));
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            // Returns the publishing 1.10 data-access object.
            return new DAPublishingSchema_1_10(storage);
        }
    }
    #endregion

    #region Version 1.45
    /// <summary>
    /// Permission step 1.45, linked to 1.44. Its Migrate override adds feature permission rows.
    /// </summary>
    public sealed class PermissionSchema_1_45 : Schema
    {

        OBVATO.Utilities.Logging.Logger m_logger;

        private OBVATO.Utilities.Logging.Logger Log
        {
            get
            {
                if (null == m_logger)
                    m_logger = OBVATO.Utilities.Logging.Logger.GetLogger("OBVATO.Core.DataObjects.PermissionSchema_1_45");
                return m_logger;
            }
        }

        public PermissionSchema_1_45() : base("permission")
        {
            this.AddParent(nameof(PermissionSchema_1_44));
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            // Returns the permission 1.45 data-access object.
            return new DAPermissionSchema_1_45(storage);
        }

        /// <summary>
        /// Copies existing feature permissions onto newly added features, one feature pair at a
        /// time.
        /// </summary>
        protected override Status Migrate(DbStorage storage, IJCProgress progress)
        {
            // status is captured by both transaction delegates below, which assign it through the
            // closure as they save.
            Status status = Status.Success; ;
            var context = new Context() { Storage = storage };
            context.CurrentUserCode = "jcupdate";
            context.Mode = ContextMode.Migration;

            // Finds every Execute permission on ComputeTasksDraranix so it can be copied to
            // ComputeAgingTasks with the same role, action and access.
            var featurePermissions = new FeaturePermissionCollection(context);
            var crit = new Criteria();
            // FeatureId is compared with the enum value cast to int, so the stored column is
            // matched against the numeric value of ComputeTasksDraranix.
            crit.Add(new Criterion(CoreLoginEntity.FeaturePermission, FeaturePermissionAttributes.FeatureId, (int)RunCheckFeature.ComputeTasksDraranix, Criterion.Operators.Equal));
            // With And, a row must match both the feature and the Execute action. A permission on
            // the same feature for another action is not copied.
            crit.Add(new Criterion(CoreLoginEntity.FeaturePermission, FeaturePermissionAttributes.ActionId, (int)NonStandardActions.Execute, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
            status = featurePermissions.Load(crit);
            // A failed load returns at once, before anything is written.
            if (status != Status.Success)
                return status;

            // All the copies for one feature are saved inside a single storage transaction. A
            // failed save returns its status from the delegate and ends the loop.
            status = context.Storage.Transaction(new DbStorage.MethodInTransaction(() =>
            {
                foreach (var featurePermission in featurePermissions)
                {
                    // A new permission row is created rather than changing the source, so the
                    // original feature keeps its grants.
                    FeaturePermission newPerm = new FeaturePermission(context);
                    // The target feature is fixed, and only the action, role and access come from
                    // the source row. For example, a role 7 Execute grant on ComputeTasksDraranix
                    // yields a new role 7 Execute row on ComputeAgingTasks with the same access.
                    newPerm.FeatureId = (Int32)RunCheckFeature.ComputeAgingTasks;
                    newPerm.ActionId = featurePermission.ActionId;
                    newPerm.RoleId = featurePermission.RoleId;
                    newPerm.Access = featurePermission.Access;
                    // Each new row is saved on its own, and the first failing Save ends the
                    // delegate with that status.
                    status = newPerm.Save();
                    if (status != Status.Success)
                        return status;
                }
                // With no matching source rows the loop is skipped, and this returns the Success
                // left by the load.
                return status;
            }));
            // A failure in the first copy stops the step before the second feature is queried.
            if (status != Status.Success)
                return status;

            // A fresh collection and fresh criteria are used for the second copy, so results of
            // the first query cannot leak into it.
            featurePermissions = new FeaturePermissionCollection(context);
            crit = new Criteria();
            // Execute permissions on CreateMatter are copied the same way to CreateMatterDraranix.
            crit.Add(new Criterion(CoreLoginEntity.FeaturePermission, FeaturePermissionAttributes.FeatureId, (int)RunScriptFeature.CreateMatter, Criterion.Operators.Equal));
            crit.Add(new Criterion(CoreLoginEntity.FeaturePermission, FeaturePermissionAttributes.ActionId, (int)NonStandardActions.Execute, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
            // As with the first query, a failed load returns here before the second transaction is
            // opened.
            status = featurePermissions.Load(crit);
            if (status != Status.Success)
                return status;

            // The second copy runs in its own transaction, separate from the first.
            status = context.Storage.Transaction(new DbStorage.MethodInTransaction(() =>
            {
                foreach (var featurePermission in featurePermissions)
                {
                    FeaturePermission newPerm = new FeaturePermission(context);
                    // The copies keep the source action, role and access, but are filed under
                    // CreateMatterDraranix.
                    newPerm.FeatureId = (Int32)RunScriptFeature.CreateMatterDraranix;
                    newPerm.ActionId = featurePermission.ActionId;
                    newPerm.RoleId = featurePermission.RoleId;
                    newPerm.Access = featurePermission.Access;
                    status = newPerm.Save();
                    if (status != Status.Success)
                        return status;
                }
                // An empty source set returns Success here as well.
                return status;
            }));

            // The step's result is the second transaction's status, because reaching this line
            // requires the first copy to have succeeded.
            return status;

        }

    }
    #endregion

    #region Version 1.46
    /// <summary>
    /// Permission step 1.46, linked to 1.45.
    /// </summary>
    public sealed class PermissionSchema_1_46 : Schema
    {
        OBVATO.Utilities.Logging.Logger m_logger;

        private OBVATO.Utilities.Logging.Logger Log
        {
            get
            {
                if (null == m_logger)
                    m_logger = OBVATO.Utilities.Logging.Logger.GetLogger("OBVATO.Core.DataObjects.PermissionSchema_1_46");
                return m_logger;
            }
        }

        public PermissionSchema_1_46() : base("permission")
        {
            this.AddParent(nameof(PermissionSchema_1_45));
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DAPermissionSchema_1_46(storage);
        }

        /// <summary>
        /// Builds a migration context and returns Status.Success without changing data.
        /// </summary>
        protected override Status Migrate(DbStorage storage, IJCProgress progress)
        {
            var context = new Context() { Storage = storage };
            context.CurrentUserCode = "jcupdate";
            context.Mode = ContextMode.Migration;

            return Status.Success;
        }

    }
    #endregion

    #region Version 1.47
    /// <summary>
    /// Permission step 1.47, linked to 1.46 and named as parent by 1.48.
    /// </summary>
    public sealed class PermissionSchema_1_47 : Schema
    {
        OBVATO.Utilities.Logging.Logger m_logger;

        private OBVATO.Utilities.Logging.Logger Log
        {
            get
            {
                if (null == m_logger)
                    m_logger = OBVATO.Utilities.Logging.Logger.GetLogger("OBVATO.Core.DataObjects.PermissionSchema_1_47");
                return m_logger;
            }
        }

        public PermissionSchema_1_47() : base("permission")
        {
            this.AddParent(nameof(PermissionSchema_1_46));
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DAPermissionSchema_1_47(storage);
        }

        /// <summary>
        /// Like 1.46, this override returns Status.Success with no loads or saves.
        /// </summary>
        protected override Status Migrate(DbStorage storage, IJCProgress progress)
        {
            var context = new Context() { Storage = storage };
            context.CurrentUserCode = "jcupdate";
            context.Mode = ContextMode.Migration;

            return Status.Success;
        }

    }
    #endregion

    #region Version 1.49
    /// <summary>
    /// Permission step 1.49, the last link after 1.48. It has no Migrate override.
    /// </summary>
    public sealed class PermissionSchema_1_49 : Schema
    {
        OBVATO.Utilities.Logging.Logger m_logger;

        private OBVATO.Utilities.Logging.Logger Log
        {
            get
            {
                if (null == m_logger)
                    m_logger = OBVATO.Utilities.Logging.Logger.GetLogger("OBVATO.Core.DataObjects.PermissionSchema_1_49");
                return m_logger;
            }
        }

        public PermissionSchema_1_49() : base("permission")
        {
            // The parent is named by its type, so the order of the classes in this file has no
            // effect on the chain.
            this.AddParent(nameof(PermissionSchema_1_48));
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            // Returns the permission 1.49 data-access object.
            return new DAPermissionSchema_1_49(storage);
        }

    }
    #endregion

    #region Version 1.48
    /// <summary>
    /// Permission step 1.48, linked to 1.47 and named as parent by 1.49.
    /// </summary>
    public sealed class PermissionSchema_1_48 : Schema
    {
        OBVATO.Utilities.Logging.Logger m_logger;

        private OBVATO.Utilities.Logging.Logger Log
        {
            get
            {
                if (null == m_logger)
                    m_logger = OBVATO.Utilities.Logging.Logger.GetLogger("OBVATO.Core.DataObjects.PermissionSchema_1_48");
                return m_logger;
            }
        }

        public PermissionSchema_1_48() : base("permission")
        {
            this.AddParent(nameof(PermissionSchema_1_47));
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            // Returns the permission 1.48 data-access object.
            return new DAPermissionSchema_1_48(storage);
        }

        /// <summary>
        /// Builds a migration context and returns success without changing any data.
        /// </summary>
        protected override Status Migrate(DbStorage storage, IJCProgress progress)
        {
            var context = new Context() { Storage = storage };
            context.CurrentUserCode = "jcupdate";
            context.Mode = ContextMode.Migration;

            return Status.Success;
        }

    }
    #endregion

}
