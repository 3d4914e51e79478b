/*
 * Presents the postings of a conciliation as a list that can't be added to from the view, only
 * opened. Opening a row follows its posting to the owning GL transaction and sends the edit either
 * to the sub-ledger transaction behind it or to the GL transaction itself. The row then reloads
 * its posting so it shows any saved change.
 */
using OBVATO.Business.Model;
using OBVATO.Classes;
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;
using OBVATO.Utilities;
using System;

namespace OBVATO.Business.UI
{
    public class GLConciliationPostingCollectionView : BusinessObjectCollectionView
    {
        public GLConciliationPostingCollectionView(GLConciliationPostingCollectionModel postings, Context context = null, JCContainerManager containerManager = null)
            : base(postings, context, containerManager)
        {
            this.ModelUniqueTag = "GLConciliationPostingCollectionView";
        }

        protected override void ExecuteAddItem(object parameter)
        {
            //Do nothing
        }

        protected override void OnCollectionItemModified(object sender, CollectionItemModifiedEventArgs e)
        {
            base.OnCollectionItemModified(sender, e);
        }

        /// <summary>
        /// Anything that isn't a conciliation posting row gets the id 0, so all such items share
        /// one identity.
        /// </summary>
        protected override object GetId(object item)
        {
            var concilPosting = item as GLConciliationPostingCollectionItemModel;
            if (concilPosting != null)
            {
                return concilPosting.Id;
            }

            return 0;
        }

        protected GLConciliationPostingCollectionModel Postings
        {
            get { return this.Collection as GLConciliationPostingCollectionModel; }
        }

        protected override void ExecuteOpenItem(Object parameter)
        {
            // The posting is loaded by PostingId and its transaction by the posting's
            // TransactionId. If either lookup returns null, nothing opens and the row is not
            // reloaded.
            var posting = parameter as GLConciliationPostingCollectionItemModel;
            if (posting != null)
            {
                int postingId = posting.PostingId;
                var gLPosting = Singleton<GLPostingCreator>.Instance.Create(postingId, this.Context);
                if (gLPosting != null)
                {
                    var transaction = Singleton<GLTransactionCreator>.Instance.Create(gLPosting.TransactionId, this.Context);
                    if (transaction != null)
                    {
                        // A transaction with a non-zero RefObjectId whose class is a client,
                        // supplier or trust transaction opens in its sub-ledger editor. Any other
                        // transaction, including one with RefObjectId 0, opens in the GL
                        // transaction editor.
                        if (transaction.RefObjectId != 0
                            && (transaction.RefObjectClassId == ClassIds.Get(typeof(ClientTransaction)) || transaction.RefObjectClassId == ClassIds.Get(typeof(SupplierTransaction)) || transaction.RefObjectClassId == ClassIds.Get(typeof(TrustTransaction))))
                        {
                            LedgerHelper.EditSubLedgerTransaction(transaction.RefObjectId, this.Context);
                        }
                        else
                        {
                            LedgerHelper.EditGLTransaction(gLPosting.TransactionId, this.Context);
                        }

                        posting.ReloadGLPosting();
                    }
                }
            }
        }

        protected override bool CanExecuteOpenItem(Object paramter)
        {
            return base.CanExecuteOpenItem(paramter);
        }
    }
}
