using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.Filter;
using OBVATO.Classes;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Assets of clients held for matters.
    /// </summary>
    public class ClientAssetCollection : BusinessObjectCollection<ClientAsset>
    {
        public ClientAssetCollection(Context context = null) : base(context)
        {
        }

        public ClientAssetCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
        }

        protected override IBusinessObjectCreator<ClientAsset> InstanceCreator
        {
            get { return Singleton<ClientAssetCreator>.Instance; }
        }

        /// <summary>
        /// An item read under its parent refers to it without reading it again.
        /// </summary>
        protected override void InitializeInstance(ClientAsset instance)
        {
            if (Parent is Matter)
                instance.Matter = (Matter)Parent;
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
            foreach (ClientAsset item in this)
            {
                if (byId.TryGetValue(item.MatterId, out Matter found))
                    item.SetLoadedMatter(found);
            }
        }

        /// <summary>
        /// The clientassettransactions of all the items, read in one query.
        /// </summary>
        public ClientAssetTransactionCollection LoadTransactions()
        {
            ClientAssetTransactionCollection result = new ClientAssetTransactionCollection(Context);
            int[] ids = this.Select(x => x.Id).Where(x => x != 0).Distinct().ToArray();
            if (ids.Any())
            {
                Criteria criteria = new Criteria();
                criteria.Add(new Criterion(LedgerEntity.ClientAssetTransaction, ClientAssetTransactionAttributes.ClientAssetId, ids, Criterion.Operators.In), Criteria.LogicalOperartors.And);
                result.Load(criteria);
            }
            return result;
        }

        /// <summary>
        /// Gives each item its clientassettransactions among those given, without reading them again.
        /// </summary>
        public void AssignTransactions(IEnumerable<ClientAssetTransaction> children)
        {
            ILookup<int, ClientAssetTransaction> byParent = children.ToLookup(x => x.ClientAssetId);
            foreach (ClientAsset item in this)
            {
                ClientAssetTransactionCollection own = new ClientAssetTransactionCollection(item, ClientAssetTransactionAttributes.ClientAssetId, false, Context);
                own.Tracker.Pause();
                own.AddRange(byParent[item.Id]);
                own.Tracker.Resume();
                item.SetLoadedTransactions(own);
            }
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DAClientAsset(Context.Storage);
        }
    }
}
