using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.Filter;
using OBVATO.Classes;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Sub-ledger transactions, each built as the subclass its type names.
    /// </summary>
    public class SubLedgerTransactionCollection : BusinessObjectCollection<SubLedgerTransaction>
    {
        public SubLedgerTransactionCollection(Context context = null) : base(context)
        {
            // The subclasses share the data access of the transaction tables.
            OverrideItemDataAccessInstance = true;
        }

        public SubLedgerTransactionCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
            OverrideItemDataAccessInstance = true;
        }

        protected override IBusinessObjectCreator<SubLedgerTransaction> InstanceCreator
        {
            get { return Singleton<SubLedgerTransactionCreator>.Instance; }
        }

        /// <summary>
        /// A transaction read under its matter refers to it without reading it again.
        /// </summary>
        protected override void InitializeInstance(SubLedgerTransaction instance)
        {
            if (Parent is Matter)
                instance.MatterRef = (Matter)Parent;
        }

        /// <summary>
        /// The matters the items refer to, read in one query.
        /// </summary>
        public MatterCollection LoadMatters()
        {
            MatterCollection result = new MatterCollection(Context);
            int[] ids = this.Select(x => x.MatterId).Where(x => x != 0).Distinct().ToArray();
            if (ids.Any())
            {
                Criterion criterion = new Criterion(MatterEntity.Matter, StandardAttributes.Id, ids, Criterion.Operators.In);
                result.Load(criterion);
            }
            return result;
        }

        /// <summary>
        /// Gives each item the matter it refers to among those given, without reading it again.
        /// </summary>
        public void AssignMatters(IEnumerable<Matter> items)
        {
            Dictionary<int, Matter> byId = items.GroupBy(x => x.Id).ToDictionary(x => x.Key, x => x.First());
            foreach (SubLedgerTransaction item in this)
            {
                if (byId.TryGetValue(item.MatterId, out Matter found))
                    item.SetLoadedMatterRef(found);
            }
        }

        /// <summary>
        /// The meta data of all the transactions, read in one query.
        /// </summary>
        public MetaDataCollection LoadRelatedMetaDatas()
        {
            MetaDataCollection result = new MetaDataCollection(Context);
            int[] ids = this.Select(x => x.Id).Where(x => x != 0).Distinct().ToArray();
            if (ids.Any())
            {
                int[] classIds = this.Select(x => x.ClassId).Distinct().ToArray();
                Criteria criteria = new Criteria();
                criteria.Add(new Criterion(BusinessEntity.MetaData, MetaDataAttributes.ObjectId, ids, Criterion.Operators.In), Criteria.LogicalOperartors.And);
                criteria.Add(new Criterion(BusinessEntity.MetaData, MetaDataAttributes.ObjectClassId, classIds, Criterion.Operators.In), Criteria.LogicalOperartors.And);
                result.Load(criteria);
            }
            return result;
        }

        /// <summary>
        /// Gives each transaction its meta data among those given, without reading them again.
        /// </summary>
        public void AssignMetaDatas(IEnumerable<MetaData> metaDatas)
        {
            ILookup<Tuple<int, int>, MetaData> byObject = metaDatas.ToLookup(x => Tuple.Create(x.ObjectClassId, x.ObjectId));
            foreach (SubLedgerTransaction transaction in this)
            {
                MetaDataCollection own = new MetaDataCollection(transaction, MetaDataAttributes.ObjectId, false, Context);
                own.Tracker.Pause();
                own.AddRange(byObject[Tuple.Create(transaction.ClassId, transaction.Id)]);
                own.Tracker.Resume();
                transaction.SetLoadedMetaDataCollection(own);
            }
        }

        /// <summary>
        /// Moves the transactions of the collection that belong to the matters given to the
        /// matter newMatterId, in one update; their search index entries follow.
        /// </summary>
        public Status BatchUpdateMatterIds(IEnumerable<int> matterIds, int newMatterId)
        {
            HashSet<int> from = new HashSet<int>(matterIds ?? Enumerable.Empty<int>());
            List<SubLedgerTransaction> moved = this.Where(x => x.Id != 0 && from.Contains(x.MatterId)).ToList();
            if (!moved.Any())
                return Status.Success;

            Status status;
            DbStorageRef storageRef = Context.Storage.NewReference();
            try
            {
                storageRef.Open(false);
                JCAttributeCollection values = new JCAttributeCollection();
                values[SubLedgerTransactionAttributes.MatterId] = newMatterId;
                status = DataAccessInstance.BatchUpdate(values, moved.Select(x => x.Id).ToArray());
                if (status == Status.Success)
                {
                    foreach (SubLedgerTransaction transaction in moved)
                    {
                        SubLedgerTransaction reread = Singleton<SubLedgerTransactionCreator>.Instance.Create(transaction.Id, Context);
                        reread?.SyncIndex();
                    }
                }
                storageRef.Close();
            }
            catch (Exception exp)
            {
                status = storageRef.Close(exp);
                Logger.GetLogger(typeof(SubLedgerTransactionCollection).FullName).Error(exp);
            }
            return status;
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DASubLedgerTransaction(Context.Storage);
        }
    }
}
