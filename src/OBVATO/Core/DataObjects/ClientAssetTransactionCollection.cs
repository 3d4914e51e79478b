using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.Filter;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Moves of client assets; under an asset, its moves.
    /// </summary>
    public class ClientAssetTransactionCollection : BusinessObjectCollection<ClientAssetTransaction>
    {
        public ClientAssetTransactionCollection(Context context = null) : base(context)
        {
        }

        public ClientAssetTransactionCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
        }

        protected override IBusinessObjectCreator<ClientAssetTransaction> InstanceCreator
        {
            get { return Singleton<ClientAssetTransactionCreator>.Instance; }
        }

        /// <summary>
        /// An item read under its parent refers to it without reading it again.
        /// </summary>
        protected override void InitializeInstance(ClientAssetTransaction instance)
        {
            if (Parent is ClientAsset)
                instance.ClientAsset = (ClientAsset)Parent;
        }

        /// <summary>
        /// The actors the transactions go from and to, read in one query.
        /// </summary>
        public ActorCollection LoadRelatedActors()
        {
            ActorCollection result = new ActorCollection(Context);
            int[] ids = this.SelectMany(x => new[] { x.FromActorId.GetValueOrDefault(), x.ToActorId.GetValueOrDefault() }).Where(x => x != 0).Distinct().ToArray();
            if (ids.Any())
                result.Load(new Criterion(BusinessEntity.Actor, StandardAttributes.Id, ids, Criterion.Operators.In));
            return result;
        }

        /// <summary>
        /// Gives each transaction the actors it goes from and to among those given, without
        /// reading them again.
        /// </summary>
        public void AssignActors(IEnumerable<Actor> actors)
        {
            Dictionary<int, Actor> byId = actors.GroupBy(x => x.Id).ToDictionary(x => x.Key, x => x.First());
            foreach (ClientAssetTransaction transaction in this)
            {
                if (transaction.FromActorId.HasValue && byId.TryGetValue(transaction.FromActorId.Value, out Actor from))
                    transaction.SetLoadedFromActor(from);
                if (transaction.ToActorId.HasValue && byId.TryGetValue(transaction.ToActorId.Value, out Actor to))
                    transaction.SetLoadedToActor(to);
            }
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DAClientAssetTransaction(Context.Storage);
        }
    }
}
