/*
 * Holds the posting rows of one ledger transaction: it totals their debits and credits, removes
 * blank rows and validates the rest. New rows are tied to the GLTransaction that owns the source
 * posting collection, which sets both the reference and the id. Context is taken from the postings
 * and used to load the info bureau list, which shares its cache key with the rows.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.Specialized;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;

namespace OBVATO.Business.Model
{
    public class PostingCollectionModel : BusinessObjectCollectionModel<PostingCollectionItemModel, GLPosting>
    {
        #region Ctor

        /// <summary>
        /// Per-list copy of the bureau pairs, filled from the same cache entry the rows use.
        /// </summary>
        private IEnumerable<KeyValuePair<int, string>> m_AvailableInfoBureaux;
        
        public PostingCollectionModel(GLPostingCollection postings, int tradeId)
            : base(postings)
        {
            InitializeCollection();
            // Context is assigned after InitializeCollection has built the rows.
            Context = postings.Context;
        }

        #endregion

        #region Functions

        protected override PostingCollectionItemModel CreateItem(GLPosting sourceItem)
        {

            return new PostingCollectionItemModel(sourceItem);
        }

        protected override GLPosting GetSourceItem(PostingCollectionItemModel item)
        {
            return item.Posting;
        }

        #endregion

        #region Properties

        public override string Name
        {
            get { return ModelStrings.LedgerPostings; }
        }

        public Context Context { get; set; }

        protected override void SetCollectionParent(PostingCollectionItemModel item)
        {
            // A row is linked only when the source is a GLPostingCollection whose parent is a
            // GLTransaction. Otherwise it stays unlinked.
            var collection = m_SourceCollection as GLPostingCollection;
            if (collection != null)
            {
                var parent = collection.Parent as GLTransaction;
                if (parent != null)
                {
                    var newItem = item.Posting;
                    newItem.TransactionRef = parent;
                    newItem.TransactionId = parent.Id;
                }
            }
        }

        #endregion

        public decimal GetCreditAmount()
        {
            // Sums the raw Credit of every row, blank rows included.
            return this.Sum(x => x.Credit);
        }

        public decimal GetDebitAmount()
        {
            return this.Sum(x => x.Debit);
        }

        public bool ContainEmptyRow
        {
            // True when any row has no account.
            get { return this.Where(x => x.IsEmpty).Any(); }
        }

        public void ClearEmptyItems()
        {
            var toDelete = new List<PostingCollectionItemModel>();
            foreach (var item in this)
            {
                // A row is removed only when it has no account and both amounts are zero, so a row
                // without an account that still carries an amount stays. Rows are gathered first
                // and removed afterwards, because removing while walking this list would change
                // the list being enumerated.
                if (item.AccountId == 0 && item.DoesntHaveCreditAndDebit)
                {
                    toDelete.Add(item);
                }
            }

            foreach (var item in toDelete)
            {
                Remove(item);
            }
        }

        /// <summary>
        /// True when a change of the list can change its amounts: a reset, or a line that carries
        /// an amount added or removed. Empty lines, as ClearEmptyItems removes them, do not count.
        /// </summary>
        public static bool ChangesAmounts(NotifyCollectionChangedEventArgs e)
        {
            return e.Action == NotifyCollectionChangedAction.Reset || new[] { e.NewItems, e.OldItems }.Where(x => x != null).SelectMany(x => x.Cast<PostingCollectionItemModel>()).Any(x => !x.DoesntHaveCreditAndDebit);
        }

        public override bool IsValid()
        {
            var valid = true;
            // Rows without an account are skipped. The loop does not stop at the first failure, so
            // every remaining row runs its own validation.
            foreach (var item in this.Where(x => !x.IsEmpty))
            {
                if (!item.IsValid()) valid = false;
            }
            return valid;
        }

        public IEnumerable<KeyValuePair<int, string>> AvailableInfoBureaux
        {
            get
            {
                if (m_AvailableInfoBureaux == null)
                {
                    var key = Singleton<JCCache>.Instance.ComputeKey(typeof(InfoBureauCollection), "PostingCollectionItemModel", Context);
                    m_AvailableInfoBureaux =
                        Singleton<JCCache>.Instance.AddOrGetExisting(key, 5f,
                            () =>
                            {
                                var bureaux = new InfoBureauCollection(Context);
                                bureaux.Load();
                                return
                                    bureaux.Select(
                                        x => new KeyValuePair<int, string>(x.Id, x.Identifiant))
                                           .ToArray();

                            });
                }
                return m_AvailableInfoBureaux;
            }
        }

        public bool HasMultiBureau
        {
            get
            {
                // True only when more than one bureau is available for this Context.
                return AvailableInfoBureaux.Count() > 1;
            }
        }
    }



}
