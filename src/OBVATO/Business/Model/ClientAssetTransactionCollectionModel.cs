/*
 * Wraps the transaction list of one client asset and builds new transactions for it. CreateNewItem
 * reads the newest existing transaction to choose the new one's direction, so that Out and Return
 * alternate. It then fills default actors. The collection hooks wrap data items in
 * ClientAssetTransactionModel, unwrap them through their Transaction property, and link each one
 * to the owning asset by id.
 */
using System;
using System.Linq;
using OBVATO.Core.DataObjects;

namespace OBVATO.Business.Model
{
    #region ClientAssetTransactionCollectionModel Class
    public class ClientAssetTransactionCollectionModel : BusinessObjectCollectionModel<ClientAssetTransactionModel, ClientAssetTransaction>
    {
        #region Constructors
        /// <summary>
        /// Simple Contructor
        /// </summary>
        /// <param name="transactions"></param>
        public ClientAssetTransactionCollectionModel(ClientAssetTransactionCollection transactions)
            : base(transactions)
        {
            // Populates the model list from the source transactions passed to the base
            // constructor.
            this.InitializeCollection();
        }
        #endregion

        #region Properties
        public override string Name
        {
            get { return "Transactions"; }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Builds a dated, typed transaction with default actors for the given context and returns
        /// its model.
        /// </summary>
        public ClientAssetTransactionModel CreateNewItem(Context context)
        {
            // Newest transaction by date, or null when the asset has none.
            var lastTran = m_SourceCollection.OrderByDescending(x => x.Date).FirstOrDefault();
            ClientAssetTransaction dataPmt = new ClientAssetTransaction(context);
            // Null when the source collection has no ClientAsset parent.
            dataPmt.ClientAsset = this.GetCollectionParent();

            // Instanciate new ClientAssetTransactionModel
            ClientAssetTransactionModel modelPmt = new ClientAssetTransactionModel(dataPmt);

            // Set date
            modelPmt.Date = DateTime.Now;
            
            // get last transaction to keep sens of last. i.e assure if previous is out our is not still return
            if (lastTran!=null)
            {
                // Reverses the last direction: after Out the asset is expected back, so the new
                // entry is a Return. After a Return, the next is Out. Any other last type leaves
                // the new type at its default.
                switch (lastTran.Type)
                {
                    case ClientAssetTransactionType.Out: 
                        modelPmt.Type = ClientAssetTransactionType.Return; 
                        break;
                    case ClientAssetTransactionType.Return: 
                        modelPmt.Type = ClientAssetTransactionType.Out; 
                        break;
                }                
            }
            else
            {
                // An asset with no history starts by going out.
                modelPmt.Type = ClientAssetTransactionType.Out;
            }

            // Called explicitly because the Type setter only runs InitializeActors when the value
            // differs from the default, so a no-op assignment would leave the actors empty.
            modelPmt.InitializeActors();
            

            return modelPmt;
        }
        #endregion

        #region BusinessObjectCollectionModel Members

        protected override ClientAssetTransactionModel CreateItem(ClientAssetTransaction sourceItem)
        {
            return new ClientAssetTransactionModel(sourceItem);
        }

        protected override ClientAssetTransaction GetSourceItem(ClientAssetTransactionModel item)
        {
            return item.Transaction;
        }

        /// <summary>
        /// Copies the parent asset's id into the transaction; does nothing when the source has no
        /// parent.
        /// </summary>
        protected override void SetCollectionParent(ClientAssetTransactionModel item)
        {
            ClientAssetTransactionCollection c = m_SourceCollection as ClientAssetTransactionCollection;
            if (c != null)
            {
                if (c.Parent != null)
                {
                    ClientAssetTransaction transaction = item.Transaction;
                    transaction.ClientAssetId = c.Parent.Id;
                }
            }
        }

        #endregion
        /// <summary>
        /// Null when the source is not a ClientAssetTransactionCollection or its parent is not a
        /// ClientAsset.
        /// </summary>
        public ClientAsset GetCollectionParent()
        {
            ClientAssetTransactionCollection c = m_SourceCollection as ClientAssetTransactionCollection;
            if (c != null)
            {
                return c.Parent as ClientAsset;
            }
            return null;
        }

    }
    #endregion
}
