/*
 * Shows the postings of a GL conciliation as bindable rows and lets the user mark each one as
 * conciliated. Each row reads its date, description, reference, numbers and amounts through
 * Posting.PostingRef.TransactionRef. Checking or unchecking a row stamps a conciliation date.
 * ReloadGLPosting rereads the posting and then signals either a full refresh or a deletion. The
 * collection model builds one row per GLConciliationPosting through CreateItem and maps a row back
 * to its source through GetSourceItem.
 */
namespace OBVATO.Business.Model
{
	using global::OBVATO.Utilities;
	using global::OBVATO.Core.DataObjects;
    

    public class GLConciliationPostingCollectionItemModel: BusinessObjectModel
    {
        public GLConciliationPostingCollectionItemModel(GLConciliationPosting posting):base(posting)
        {
        }

        /// <summary>
        /// La date de la transaction.
        /// </summary>
        public System.DateTime TransDate
        {
            // A transaction without a date gives DateTime.MinValue, the default value, instead of
            // null.
            get { return this.Posting.PostingRef.TransactionRef.TransDate.GetValueOrDefault(); }
        }

        /// <summary>
        /// La description de l'ecriture.
        /// </summary>
        public string Description
        {
            get { return this.Posting.PostingRef.TransactionRef.Description; }
        }

        /// <summary>
        /// La reference de l'ecriture.
        /// </summary>
        public string Reference
        {
            get { return this.Posting.PostingRef.TransactionRef.Reference; }
        }

        /// <summary>
        /// Return the journal number on the transaction.
        /// </summary>
        public string JournalNumber
        {

            get { return this.Posting.PostingRef.TransactionRef.Number; }
        }

        /// <summary>
        /// Return the SubLedger transaction id.
        /// </summary>
        public int SubLedgerTransactionId
        {
            get
            {
                // A value of 0 means no sub-ledger transaction is linked, which CheckNumber relies
                // on.
                return this.Posting.PostingRef.TransactionRef.RefObjectId;
            }
        }

        /// <summary>
        /// Return the Journal Id.
        /// </summary>
        public int JournalId
        {
            get
            {
                return this.Posting.PostingRef.TransactionId;
            }
        }

        /// <summary>
        /// Retourne le numero de cheque si le posting provient d'un journal de cheque.
        /// </summary>
        public string CheckNumber
        {
            get
            {
                // Nothing is cached; every read with a nonzero id goes through
                // SubLedgerTransactionCreator again.
                int id = this.Posting.PostingRef.TransactionRef.RefObjectId;
                if (id == 0)
                {
                    return string.Empty;
                }

                var sltrans = Singleton<SubLedgerTransactionCreator>.Instance.Create(id, Context);
                // Gives an empty string when the sub-ledger transaction has no cheque, the same as
                // when no transaction is linked.
                return sltrans.Check != null ? sltrans.Check.Number : string.Empty;
            }
        }


        /// <summary>
        /// Le montant en debit.
        /// </summary>
        public decimal AmountDebit
        {
            get { return this.Posting.PostingRef.Debit; }
        }

        /// <summary>
        /// Le montant en credit.
        /// </summary>
        public decimal AmountCredit
        {
            get { return this.Posting.PostingRef.Credit; }
        }

        /// <summary>
        /// Lorsque l'utilisateur change cette propriete Conciliation/Non Conciliation
        /// </summary>
        public bool IsChecked
        {
            get { return this.Posting.Concilied; }
            set
            {
                if (this.Posting.Concilied != value)
                {
                    this.Posting.Concilied = value;

                    // The date is stamped on both checking and unchecking. It uses the
                    // conciliation's end date when one is set and otherwise today.
                    if (this.Posting.ConciliationRef != null && this.Posting.ConciliationRef.EndDate.HasValue)
                        this.Posting.ConciliedDate = this.Posting.ConciliationRef.EndDate.Value;
                    else
                        this.Posting.ConciliedDate = System.DateTime.Today;

                    NotifyPropertyChanged("IsChecked");
                    // ConciliedOn depends on both the flag and the date, so its bindings refresh
                    // here.
                    NotifyPropertyChanged("ConciliedOn");
                }
            }
        }

        /// <summary>
        /// Date de conciliation.
        /// </summary>
        public System.DateTime? ConciliedOn
        {
            get
            {
                // While unchecked, the stored date is hidden, even though unchecking also wrote a
                // date.
                if (!this.IsChecked)
                {
                    return null;
                }

                return this.Posting.ConciliedDate;
            }

            set
            {
                // A date set while unchecked is stored but not shown, and checking the row later
                // overwrites it.
                if (this.Posting.ConciliedDate != value)
                {
                    this.Posting.ConciliedDate = value;
                    NotifyPropertyChanged("ConciliedOn");
                }
            }
        }

        public int PostingId
        {
            get { return this.Posting.PostingId; }
        }

        protected override void AttachData()
        {
            base.AttachData();
        }

        protected override void DetachData()
        {
            base.DetachData();
        }

        internal GLConciliationPosting Posting
        {
            // Cast on each read; there is no cached field to clear on detach.
            get { return this.Data as GLConciliationPosting; }
        }

        public void ReloadGLPosting()
        {
            // Refresh returns a Status; anything other than Ok takes the deletion branch below.
            Status readStatus = this.Posting.PostingRef.Refresh();

            if(readStatus== Status.Ok)
            {
                // On notify cette instance parceque le GLPosting a ete modifie.
                this.NotifyPropertyChanged(null);
            }
            else //Notifier que le GLPosting a ete supprime de la BD.
            {
                NotifyPropertyChanged("IsDeleted");
            }
        }
    }


    public class GLConciliationPostingCollectionModel : BusinessObjectCollectionModel<GLConciliationPostingCollectionItemModel, GLConciliationPosting>
    {
        public GLConciliationPostingCollectionModel(GLConciliationPostingCollection postings):base(postings)
        {
            // Builds the item models from the source collection as soon as the model exists.
            this.InitializeCollection();
        }

        protected override GLConciliationPostingCollectionItemModel CreateItem(GLConciliationPosting sourceItem)
        {
            return new GLConciliationPostingCollectionItemModel(sourceItem);
        }

        protected override GLConciliationPosting GetSourceItem(GLConciliationPostingCollectionItemModel item)
        {
            return item.Posting;
        }

        public override string Name
        {
            get { return "ConciliationPosting"; }
        }

        /// <summary>
        /// Left empty, so items get no link to this collection.
        /// </summary>
        protected override void SetCollectionParent(GLConciliationPostingCollectionItemModel item)
        {
        }
    }
}
