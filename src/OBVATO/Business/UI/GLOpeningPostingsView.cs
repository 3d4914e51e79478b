/*
 * Shows the postings of an opening GL transaction and keeps debit and credit totals available for
 * binding. The constructor takes the transaction from the opening model and, when the list is
 * empty, seeds one blank posting tied to it. Add and remove commands are disabled. The totals are
 * renotified when an item is removed or when a posting's Debit or Credit changes.
 */
using OBVATO.Business.Model;
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;
using OBVATO.Utilities;
using System;
using System.Collections.Specialized;

namespace OBVATO.Business.UI
{
    public class GLOpeningPostingsView : BusinessObjectCollectionView
    {
        /// <summary>
        /// The transaction assigned as TransactionRef of the seed posting.
        /// </summary>
        private GLTransaction m_Transaction;

        /// <summary>
        /// Constructor
        /// </summary>
        public GLOpeningPostingsView(PostingCollectionModel postings, GLOpeningModel transaction, Context context = null, JCContainerManager containerManager = null)
            : base(postings, context, containerManager)
        {
            m_Transaction = transaction.GetTransaction();

            //il faut ajouter une ligne vide si il y a aucune ligne
            if (postings.Count == 0)
            {
                // For example, an opening with no postings starts with one blank GLPosting that
                // references m_Transaction.
                postings.Add(new PostingCollectionItemModel(new GLPosting(Context) { TransactionRef = m_Transaction }));
            }
        }

        public decimal CreditAmount
        {
            // Recomputed by the collection model on every get, which is why the change
            // notifications below are enough to refresh it.
            get { return Postings.GetCreditAmount(); }
        }

        public decimal DebitAmount
        {
            get { return Postings.GetDebitAmount(); }
        }

        public bool ContainEmptyRow
        {
            get { return Postings.ContainEmptyRow; }
        }

        protected override void ExecuteRemoveItem(object parameter)
        {
        }

        protected override bool CanExecuteRemoveItem(object parameter)
        {
            return false;
        }

        protected override void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            base.OnCollectionChanged(sender, e);

            // Only removals renotify here; other collection actions go only through the base
            // handler.
            if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                NotifyPropertyChanged("CreditAmount");
                NotifyPropertyChanged("DebitAmount");
            }
        }

        protected override void ExecuteAddItem(object parameter)
        {
        }

        protected override bool CanExecuteAddItem(object parameter)
        {
            return false;
        }

        protected override void OnCollectionItemModified(object sender, CollectionItemModifiedEventArgs e)
        {
            // Notified before the base handler runs; changes to other properties leave the totals
            // untouched.
            if (e.PropertyName == "Debit" || e.PropertyName == "Credit")
            {
                NotifyPropertyChanged("CreditAmount");
                NotifyPropertyChanged("DebitAmount");
            }
            base.OnCollectionItemModified(sender, e);
        }

        protected override object GetId(object item)
        {
            PostingCollectionItemModel posting = item as PostingCollectionItemModel;
            // Cast to BusinessObjectModel to read Id. Items that are not postings get the id 0.
            if (posting != null)
                return ((BusinessObjectModel)posting).Id;

            return 0;
        }

        protected PostingCollectionModel Postings
        {
            get
            {
                object collection = base.Collection;
                return collection as PostingCollectionModel;
            }
        }
    }
}
