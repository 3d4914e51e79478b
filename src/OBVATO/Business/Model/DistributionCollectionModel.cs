/*
 * Wraps the distribution rows of one sub-ledger transaction, each as a
 * DistributionCollectionItemModel. The fee total passed to the constructor is handed to every item
 * model so that each can compute its percentages. The parent transaction is read from the source
 * collection and is used both to create new rows and to relink existing ones.
 */
using OBVATO.Classes;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities.Extensions;
using Newtonsoft.Json;

namespace OBVATO.Business.Model
{
    #region DistributionCollectionModel Class
    public class DistributionCollectionModel : BusinessObjectCollectionModel<DistributionCollectionItemModel, SubLedgerDistribution>
    {
        #region Constructors

        #region Fields
        #endregion

        /// <summary>
        /// Simple Contructor
        /// </summary>
        /// <param name="details"></param>
        public DistributionCollectionModel(SubLedgerDistributionCollection details, decimal fee)
            : base(details)
        {

            // Fee must be set before InitializeCollection, because CreateItem reads Fee when
            // wrapping each row.
            this.Fee = fee;
            this.InitializeCollection();
        }
        #endregion

		#region Public Methods

        /// <summary>
        /// Builds a row for the actor, tied to the parent transaction, and returns its model.
        /// </summary>
        public DistributionCollectionItemModel CreateNewDistribution(int actorId)
        {
            // Uses the parent transaction's context, so a parent must be present.
            SubLedgerDistribution detail = new SubLedgerDistribution(this.Transaction.Context);
            detail.ActorId = actorId;
            detail.TransactionRef = this.Transaction;
            DistributionCollectionItemModel model = this.CreateItem(detail);          
            return model;
        }

        #endregion

        #region Properties
        protected override DistributionCollectionItemModel CreateItem(SubLedgerDistribution sourceItem)
        {
             // Every item gets the collection's current Fee.
             return new DistributionCollectionItemModel(sourceItem, Fee);
        }

        protected override SubLedgerDistribution GetSourceItem(DistributionCollectionItemModel item)
        {
            return item.Detail;
        }

        public override string Name => "DistributionCollectionModel";


        /// <summary>
        /// Points each row at the parent transaction.
        /// </summary>
        protected override void SetCollectionParent(DistributionCollectionItemModel item)
        {
           item.Detail.TransactionRef = this.Transaction;
        }

        #endregion

        /// <summary>
        /// Null when the source is not a SubLedgerDistributionCollection or its parent is not a
        /// SubLedgerTransaction.
        /// </summary>
        public SubLedgerTransaction Transaction
        {
            get
            {
                SubLedgerDistributionCollection collection = m_SourceCollection as SubLedgerDistributionCollection ;
                if (collection != null)
                {
                    SubLedgerTransaction transaction = collection.Parent as SubLedgerTransaction;
                    if (transaction != null)
                    {
                        return transaction;
                    }
                }
                return null;
               
            }
        }

        /// <summary>
        /// Changing it later does not update the fee held by items already created.
        /// </summary>
        public decimal Fee { get; set; }

	}
    #endregion
}
