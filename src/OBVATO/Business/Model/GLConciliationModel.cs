/*
 * Drives a bank reconciliation screen for one ledger account. Picking a bank or changing either
 * date rebuilds the posting list through LoadConciliationPostings. That list combines the
 * conciliation's saved rows with ledger postings from the database. Book balances and outstanding
 * totals are computed lazily by RefreshAmount, which is triggered by the first read of any cached
 * amount after the flag is set. Saving first copies the checked postings into the conciliation's
 * own posting collection, then persists the data.
 */
using OBVATO.Core;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Utilities;
using OBVATO.Utilities.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Classes;

namespace OBVATO.Business.Model
{
    public class GLConciliationModel : BusinessObjectModel
    {
        /// <summary>
        /// Id of the account being reconciled; zero until a bank is chosen, because the setter
        /// ignores a value equal to the current one.
        /// </summary>
        int m_SelectedBank;
        /// <summary>
        /// Account object re-created whenever SelectedBank changes; IsTrust reads its category.
        /// </summary>
        GLAccount m_SelectedBankRef;
        /// <summary>
        /// Lazily filled bank list keyed by account id; null means it has not been loaded yet.
        /// </summary>
        Dictionary<int, string> m_Banks;

        /// <summary>
        /// Cached results of RefreshAmount; the getters below return these after computing them
        /// once, and the setters only raise change notifications.
        /// </summary>
        decimal m_BookBeginningBalance;
        decimal m_BookEndingBalance;
        decimal m_BookPeriodCredit;
        decimal m_BookPeriodDebit;
        decimal m_CirculatingCheck;
        decimal m_CirculatingDeposit;
        decimal m_GLBalance;
        decimal m_UnbalancedAmount;

        GLConciliationPostingCollectionModel m_Postings;
        /// <summary>
        /// True while the cached amounts are stale; any amount getter then runs a full
        /// RefreshAmount(true) before returning.
        /// </summary>
        private bool _needToCalculateAmount = true;

        public GLConciliationModel(GLConciliation conciliation): base(conciliation)
        {
            // With a new model m_SelectedBank is still zero, so a zero AccountId changes nothing
            // here, while a nonzero one creates the account reference and loads postings during
            // construction.
            SelectedBank = conciliation.AccountId;
        }

        public bool CanEdit
        {
            // By C# precedence this reads IsNew || (!Closed && HasAccess), so a new conciliation
            // is editable without the permission check.
            get { return IsNew || !Closed && Singleton<PermissionManager>.Instance.HasAccess(FeatureIds.LedgerBankConciliation, PermissionActionIds.Modify, Context); }
        }

        public int SelectedBank 
        {
            get { return m_SelectedBank; }
            set
            {
                if (!(m_SelectedBank == value))
                {
                    // The account reference is rebuilt before any notification, so IsTrust is
                    // already correct when listeners re-read it.
                    m_SelectedBankRef = Singleton<GLAccountCreator>.Instance.Create(value, Context);

                    m_SelectedBank = value;
                    // Only a positive id is written back to the conciliation; zero or negative ids
                    // leave its AccountId untouched.
                    if (value > 0) Conciliation.AccountId = value;

                    // IsTrust is announced too because it depends on m_SelectedBankRef, not on a
                    // stored flag.
                    NotifyPropertyChanged("SelectedBank"); NotifyPropertyChanged("IsTrust");
                    RefreshPostings();
                }
            }
        }

        public Dictionary<int, string> Banks 
        {
            get
            {
                if (m_Banks == null)
                {
                    // Banks and trust accounts go into one dictionary; Dictionary.Add throws if a
                    // trust account id is already present among the banks.
                    m_Banks = BTGL.GetBanks(Context, true);
                    foreach (var m in BTGL.GetTrustAccounts(Context, 0))
                    {
                        m_Banks.Add(m.Key, m.Value);
                    }

                    // When the current selection is not in the list, the account whose name sorts
                    // first is chosen, and going through the setter reloads the postings for it.
                    if (m_Banks.Any() && !m_Banks.Any(x => x.Key == SelectedBank)) SelectedBank = m_Banks.OrderBy(x => x.Value).First().Key;
                }

                return m_Banks;
            }
            set
            {
                // Assigning a new dictionary does not revalidate SelectedBank; only the lazy load
                // in the getter does that.
                if (!object.ReferenceEquals(m_Banks, value))
                {
                    m_Banks = value;
                }
            }
        }

        public bool IsTrust
        {
            get { return (this.m_SelectedBankRef != null) && (this.m_SelectedBankRef.Category == GLAccountCategory.Trust); }
        }

        public DateTime? StartDate
        {
            get { return Conciliation.StartDate; }
            set
            {
                // Each date change reloads postings, because both dates drive the query window and
                // the filtering of previously reconciled rows.
                if (Conciliation.StartDate != value)
                {
                    Conciliation.StartDate = value;
                    NotifyPropertyChanged("StartDate");
                    RefreshPostings();
                }
            }
        }

        public DateTime? EndDate
        {
            get { return Conciliation.EndDate; }
            set
            {
                if (Conciliation.EndDate != value)
                {
                    Conciliation.EndDate = value;
                    NotifyPropertyChanged("EndDate");
                    RefreshPostings();
                }
            }
        }

        public decimal BookBeginningBalance 
        {
            get { if (_needToCalculateAmount) RefreshAmount(true); return m_BookBeginningBalance; }
            set
            {
                if (this.m_BookBeginningBalance != value)
                {
                    this.m_BookBeginningBalance = value;
                    NotifyPropertyChanged("BookBeginningBalance");
                }
            }
        }

        public decimal BookEndingBalance 
        {
            get { if (_needToCalculateAmount) RefreshAmount(true); return m_BookEndingBalance; }
            set
            {
                if (this.m_BookEndingBalance != value)
                {
                    this.m_BookEndingBalance = value;
                    NotifyPropertyChanged("BookEndingBalance");
                }
            }
        }

        public decimal BookPeriodCredit 
        {
            get { if (_needToCalculateAmount) RefreshAmount(true); return m_BookPeriodCredit; }
            set
            {
                if (this.m_BookPeriodCredit != value)
                {
                    this.m_BookPeriodCredit = value;
                    NotifyPropertyChanged("BookPeriodCredit");
                }
            }
        }

        public decimal BookPeriodDebit 
        {
            get { if (_needToCalculateAmount) RefreshAmount(true); return m_BookPeriodDebit; }
            set
            {
                if (this.m_BookPeriodDebit != value)
                {
                    this.m_BookPeriodDebit = value;
                    NotifyPropertyChanged("BookPeriodDebit");
                }
            }
        }

        public decimal StatementBalance 
        {
            get { return Conciliation.StatementBalance; }
            set
            {
                if (Conciliation.StatementBalance != value)
                {
                    Conciliation.StatementBalance = value;
                    NotifyPropertyChanged("StatementBalance");
                    // Passing false recomputes only the outstanding totals and derived balances
                    // unless a full calculation is already pending; the book balances do not
                    // depend on the statement.
                    RefreshAmount(false);
                }
            }
        }

        public decimal CirculatingCheck 
        {
            get { if (_needToCalculateAmount) RefreshAmount(true); return m_CirculatingCheck; }
            set
            {
                if (this.m_CirculatingCheck != value)
                {
                    this.m_CirculatingCheck = value;
                    NotifyPropertyChanged("CirculatingCheck");
                }
            }
        }

        public decimal CirculatingDeposit 
        {
            get { if (_needToCalculateAmount) RefreshAmount(true); return m_CirculatingDeposit; }
            set
            {
                if (this.m_CirculatingDeposit != value)
                {
                    this.m_CirculatingDeposit = value;
                    NotifyPropertyChanged("CirculatingDeposit");
                }
            }
        }

        public decimal GLBalance 
        {
            get { if (_needToCalculateAmount) RefreshAmount(true); return m_GLBalance; }
            set
            {
                if (this.m_GLBalance != value)
                {
                    this.m_GLBalance = value;
                    NotifyPropertyChanged("GLBalance");
                }
            }
        }

        public decimal UnbalancedAmount 
        {
            get { if (_needToCalculateAmount) RefreshAmount(true); return m_UnbalancedAmount; }
            set
            {
                if (this.m_UnbalancedAmount != value)
                {
                    this.m_UnbalancedAmount = value;
                    NotifyPropertyChanged("UnbalancedAmount");
                }
            }
        }

        public bool Closed 
        {
            get { return Conciliation.Closed; }
            set
            {
                if (Conciliation.Closed != value)
                {
                    Conciliation.Closed = value;
                    NotifyPropertyChanged("Closed");
                }
            }
        }

        public bool CanClose
        {
            // Closing also requires BTGL.CanCloseConciliation to accept the conciliation, so an
            // open one is not always closable.
            get { return !Closed && BTGL.CanCloseConciliation(Conciliation); }
        }

        public bool CanEditDate
        {
            // Dates are locked once a later conciliation exists for the account, on top of the
            // edit and closed checks.
            get { return CanEdit && !Conciliation.Closed && !BTGL.HasNextConciliation(Conciliation); }
        }

        public GLConciliationPostingCollectionModel Postings 
        {
            get
            {
                if (m_Postings == null)
                {
                    // The first read builds the list from the database and hooks item changes;
                    // DetachData undoes both, so the next read after new data reloads.
                    m_Postings = new GLConciliationPostingCollectionModel(LoadConciliationPostings());
                    m_Postings.CollectionItemModified += m_Postings_CollectionItemModified;
                }
                return m_Postings;
            }
        }

        private void m_Postings_CollectionItemModified(object sender, CollectionItemModifiedEventArgs e)
        {
            // Deletion flags are ignored; every other item change marks the data dirty and
            // refreshes the totals without re-querying the ledger.
            if(e.PropertyName =="IsDeleted") return;

            Data.Tracker.IsDirty = true;
            RefreshAmount(false);
        }

        /// <summary>
        /// Builds the rows for the current account and dates. For a saved conciliation it starts
        /// from the stored rows and drops those that no longer belong. It then adds every matching
        /// ledger posting that is not yet represented.
        /// </summary>
        public GLConciliationPostingCollection LoadConciliationPostings()
        {
            var coll = new GLConciliationPostingCollection(Context);

            // A new conciliation (Id 0) has no stored rows, so the list starts empty.
            if (Conciliation.Id != 0)
            {
                coll.Load(new Criterion(LedgerEntity.GLConciliationPosting, GLConciliationPostingAttributes.ConciliationId, Conciliation.Id));

                //Suppression de des opérations postérieures au rapprochement.
                foreach (var gp in coll.Where(x => x.PostingRef.TransactionDate > this.EndDate).ToList())
                {
                    // A null EndDate makes the lifted date comparison false, so nothing is removed
                    // in that case.
                    coll.Remove(gp);
                }

                //si le rapprochement est ouvert, on supprime les opérations déjà faites dans la période antérieure
                if (!Conciliation.Closed)
                {
                    // For an open conciliation, a stored row is dropped when another conciliation
                    // that starts before this one already marked the same posting reconciled.
                    var previousPostings = new GLConciliationPostingCollection(Context);

                    //Selection des opérations déjà faites, 
                    Criteria cri = new Criteria();
                    cri.Add(new Criterion(LedgerEntity.GLConciliationPosting, GLConciliationPostingAttributes.ConciliationId, Conciliation.Id, Criterion.Operators.NotEqualTo), Criteria.LogicalOperartors.And);
                    // The posting ids of the stored rows bound this query, so only postings this
                    // conciliation already holds are checked.
                    cri.Add(new Criterion(LedgerEntity.GLConciliationPosting, GLConciliationPostingAttributes.PostingId, coll.Select(x=> x.PostingId).ToArray(), Criterion.Operators.AmongTheElementsOf), Criteria.LogicalOperartors.And);
                    cri.Add(new Criterion(LedgerEntity.GLConciliationPosting, GLConciliationPostingAttributes.Concilied, true), Criteria.LogicalOperartors.And);

                    previousPostings.Load(cri);

                    //On trie pour garder seulement les posting antérieur à la date de début
                    foreach (var pid in previousPostings.Where(x=> x.ConciliationRef.StartDate < this.StartDate).Select(x=> x.PostingId).Distinct())
                    {
                        // Distinct ids plus FirstOrDefault mean each id removes at most one stored
                        // row, and ids no longer present are skipped.
                        var gp = coll.FirstOrDefault(x => x.PostingId == pid);
                        if(gp!=null) coll.Remove(gp);
                    }
                }
            }

            // The query is restricted to the selected bank and excludes opening-balance
            // transactions.
            var postings = new GLPostingCollection(Context) { IncludeFakePostings = true };

            Criteria crTransactions = new Criteria();
            crTransactions.Add(new Criterion(LedgerEntity.GLPosting, GLPostingAttributes.AccountId, SelectedBank), Criteria.LogicalOperartors.And);

            //On splite l'opération d'ouverture si elle n'est pas conciliée
            crTransactions.Add(new Criterion(null, null, GetNonOpeningBalanceLitteral(), Criterion.Operators.Sql), Criteria.LogicalOperartors.And);

            var crWhere = new Criteria();

            var postingDateFilter = new DateRangeFilter(null, null, LedgerEntity.GLPosting, GLPostingAttributes.TransactionDate);

            postingDateFilter.Min = StartDate;
            postingDateFilter.Max = EndDate;

            // Postings dated within StartDate..EndDate are included, OR'ed with the older
            // unreconciled branch below.
            crWhere.Add(postingDateFilter.ToCriteria(), Criteria.LogicalOperartors.Or);

            // Only with a StartDate are postings dated before it also pulled in, and then only if
            // they are not yet reconciled. An item left open in an earlier period therefore
            // carries forward.
            if (StartDate.HasValue)
            {
                var previousCriteria = new Criteria();
                postingDateFilter = new DateRangeFilter(null, null, LedgerEntity.GLPosting, GLPostingAttributes.TransactionDate);
                postingDateFilter.Min = null;
                postingDateFilter.Max = StartDate;

                previousCriteria.Add(postingDateFilter.ToCriteria(), Criteria.LogicalOperartors.And);
                //Uniquement non conciliés
                previousCriteria.Add(new Criterion(null, null, GetNonConciliatedLitteral(), Criterion.Operators.Sql), Criteria.LogicalOperartors.And);

                crWhere.Add(previousCriteria, Criteria.LogicalOperartors.Or);
            }

            crTransactions.Add(crWhere, Criteria.LogicalOperartors.And);

            postings.Load(crTransactions);

            if (coll.Count > 0)
            {
                // Stored rows are keyed by posting id, so ToDictionary throws if two stored rows
                // share a posting.
                var inPostings = coll.ToDictionary(x => x.PostingId);
                GLConciliationPosting dao;

                //on boucle pour mettre les postings déjà en mémoire.
                foreach (var car in postings)
                {
                    if (inPostings.TryGetValue(car.Id, out dao))
                    {
                        // The tracker is paused so that attaching the freshly loaded posting does
                        // not count as a user modification.
                        dao.Tracker.Pause();
                        dao.PostingRef = car;
                        dao.Tracker.Resume();
                    }
                    else
                    {
                        // Postings with no stored row enter as unreconciled. Stored rows whose
                        // posting was not returned by the query keep their previous PostingRef.
                        coll.Add(new GLConciliationPosting(Context){ConciliationRef = Conciliation, Concilied = false ,PostingRef= car});
                    }
                }
            }
            else
            {
                foreach(var car in postings) 
                {
                    coll.Add(new GLConciliationPosting(Context) { ConciliationRef = Conciliation, Concilied = false, PostingRef = car });
                } 
            }

            return coll;
        }

        /// <summary>
        /// Produces a raw SQL condition keeping only postings whose transaction id is not that of
        /// any opening-balance transaction. The trailing semicolon the builder may append is
        /// trimmed so the text can be embedded in a larger WHERE clause.
        /// </summary>
        private Litteral GetNonOpeningBalanceLitteral()
        {
            var dbs = this.Context.Storage;
            var gpMapper = dbs.GetAttributesMapping(LedgerEntity.GLPosting);
            var gtMapper = dbs.GetAttributesMapping(LedgerEntity.GLTransaction);
            var gpTable = dbs.TableName(LedgerEntity.GLPosting);
            var gtTable = dbs.TableName(LedgerEntity.GLTransaction);

            var qb = dbs.CreateQueryBuilder();
            qb += "(" + gpTable + "." + gpMapper.Get(GLPostingAttributes.TransactionId) + " NOT IN ";
            qb += "(SELECT " + gtTable + "." + gtMapper.Get(StandardAttributes.Id) + " FROM ";
            qb += gtTable + " WHERE " + gtTable + "." + gtMapper.Get(GLTransactionAttributes.Type) + " = ";
            qb += ((int)GLTransactionType.OpeningBalance).ToString() + " ))";

            return new Litteral(qb.CommandText.TrimEnd(';'));
        }

        /// <summary>
        /// Produces a raw SQL condition that a posting has no non-deleted conciliation row flagged
        /// as reconciled. For a saved conciliation only rows of lower conciliation ids count. For
        /// example, with this Id at 12, a posting reconciled in conciliation 9 is excluded, while
        /// one reconciled only in conciliation 15 still appears.
        /// </summary>
        private Litteral GetNonConciliatedLitteral()
        {
            var dbs = this.Context.Storage;
            var gpMapper = dbs.GetAttributesMapping(LedgerEntity.GLPosting);
            var gcpMapper = dbs.GetAttributesMapping(LedgerEntity.GLConciliationPosting);
            var gpTable = dbs.TableName(LedgerEntity.GLPosting);
            var gcpTable = dbs.TableName(LedgerEntity.GLConciliationPosting);

            var qb = dbs.CreateQueryBuilder();
            qb += "(NOT EXISTS(SELECT 1 FROM ";
            qb += gcpTable + " WHERE " + gcpTable + "." + gcpMapper.Get(GLConciliationPostingAttributes.PostingId) + " = ";
            qb += gpTable + "." + gpMapper.Get(StandardAttributes.Id) + " AND ";
            qb += gcpTable + "." + gcpMapper.Get(GLConciliationPostingAttributes.Concilied) + " AND ";
            qb += gcpTable + "." + gcpMapper.Get(TrackingAttributes.Deleted) + "=false";
            

            //Exclusion des rapprochements postérieurs.
            if (!this.IsNew)
            {
                // COALESCE turns a null conciliation id into 0, which always sorts below a saved
                // Id and so counts as an earlier reconciliation.
                qb += " AND COALESCE(" + gcpTable + "." + gcpMapper.Get(GLConciliationPostingAttributes.ConciliationId) + ",0) < "+ this.Id.ToString();
            }

            qb += " ))";
            return new Litteral(qb.CommandText.TrimEnd(';'));
        }

        /// <summary>
        /// Reloads the list. With keepCheckedState the user's ticks and dates survive the reload
        /// when they belong to postings that are still present.
        /// </summary>
        public void RefreshPostings(bool keepCheckedState = false)
        {
            Dictionary<int, DateTime?> previousState = null;

            // Reading Postings here loads the list if it was never loaded, and that list is then
            // cleared and reloaded below.
            if (keepCheckedState && Postings.Any())
            {
                // Only checked rows are remembered, keyed by posting id with their reconciliation
                // date, which may be null.
                previousState = Postings.Where(x => x.IsChecked).ToDictionary(x => x.PostingId, x => x.ConciliedOn);
            }

            Postings.Clear();
            var coll = LoadConciliationPostings();

            Postings.AddRange( coll.Select(x=> new GLConciliationPostingCollectionItemModel(x)));

            if (previousState != null)
            {
                foreach (var posting in Postings)
                {
                    // Every reloaded row is set explicitly, so a row that was unchecked before, or
                    // is new, ends up unchecked.
                    posting.IsChecked = previousState.ContainsKey(posting.PostingId);
                    // A stored null date does not overwrite the date the reloaded row already
                    // carries.
                    if (posting.IsChecked && previousState[posting.PostingId].HasValue)
                        posting.ConciliedOn = previousState[posting.PostingId];
                }
            }

            // A full recalculation follows because the account or dates behind the book balances
            // may have changed.
            RefreshAmount(true);
        }

        /// <summary>
        /// Computes the reconciliation figures. With calculateAll, or when a recalculation is
        /// pending, the book balances are re-queried from the ledger. The outstanding totals and
        /// derived balances are recomputed on every call.
        /// </summary>
        private void RefreshAmount(bool calculateAll)
        {
            if (!calculateAll) calculateAll = this._needToCalculateAmount;

            //On considère le calcul des montants comme effectué
            this._needToCalculateAmount = false;

            if (calculateAll)
            {
                var sbRef = Singleton<GLAccountCreator>.Instance.Create(this.SelectedBank, this.Context);
                // Without a StartDate the opening balance is taken as of today.
                BookBeginningBalance = sbRef.GetBalance(StartDate.GetValueOrDefault(DateTime.Today), true, GLBalanceKind.Debit);

                var c = new Criteria();
                // Both period totals share this date filter. Each adds a nonzero test on one
                // column and goes through Math.Abs, so the totals are never negative.
                BTCriteria.AddDateRangeCriteria(c, LedgerEntity.GLPosting, GLPostingAttributes.TransactionDate, new DateRange(this.StartDate, this.EndDate));

                var cr = new Criteria();
                cr.Add(c, OBVATO.Core.Filter.Criteria.LogicalOperartors.And);
                cr.Add(new Criterion(LedgerEntity.GLPosting, GLPostingAttributes.Credit, 0, Criterion.Operators.NotEqualTo), OBVATO.Core.Filter.Criteria.LogicalOperartors.And);

                BookPeriodDebit = Math.Abs(BTGL.GetAccountVariation(sbRef, cr));

                var cr2 = new Criteria();
                cr2.Add(c, OBVATO.Core.Filter.Criteria.LogicalOperartors.And);
                cr2.Add(new Criterion(LedgerEntity.GLPosting, GLPostingAttributes.Debit, 0, Criterion.Operators.NotEqualTo), OBVATO.Core.Filter.Criteria.LogicalOperartors.And);

                BookPeriodCredit = Math.Abs(BTGL.GetAccountVariation(sbRef, cr2));
                // The ending balance is open-ended at the start and stops at EndDate.
                BookEndingBalance = sbRef.GetBalance(new DateRange(null, this.EndDate), GLBalanceKind.Debit);
            }
            
            // Outstanding totals use the stored Concilied flag of each posting, not the IsChecked
            // state shown in the list.
            CirculatingCheck = Postings.Where(x=> !x.Posting.Concilied).Sum(x=> x.Posting.PostingRef.Credit);
            CirculatingDeposit = Postings.Where(x => !x.Posting.Concilied).Sum(x => x.Posting.PostingRef.Debit);
            // Example: statement 1000, outstanding deposits 200, outstanding checks 150 gives a GL
            // balance of 1050; with a book ending balance of 1100 the unbalanced amount is 50.
            GLBalance = StatementBalance + CirculatingDeposit - CirculatingCheck;
            UnbalancedAmount= BookEndingBalance - GLBalance;
        }

        /// <summary>
        /// Records a charge as a transfer dated EndDate, crediting the reconciled account and
        /// debiting account 502 by the same amount. EndDate.Value throws if EndDate is null.
        /// </summary>
        public GLTransaction AddCharge(decimal amount)
        {
            var tr = new GLTransaction(this.Context);
            tr.Description = string.Format(CoreStrings.TxtGLDescConcilCharge, BTGL.GetNoAndFolio(Conciliation.Account));
            tr.Reference = "Conciliation";
            tr.TransDate = EndDate.Value;
            tr.TransType = GLTransactionType.Transfer;

            tr.ApplyAmount(this.Conciliation.Account, amount, GLBalanceKind.Credit, true, false);
            tr.ApplyAmount(502, null, amount, GLBalanceKind.Debit, true, false);
            // Only when the save succeeds is the bank-side posting added as an already reconciled
            // row dated EndDate, followed by a full recalculation. A failed save returns null.
            if (tr.Save() == Status.Ok)
            {
                var gpConciliationPosting = new GLConciliationPosting(this.Context);
                gpConciliationPosting.ConciliationRef = this.Conciliation;
                gpConciliationPosting.Concilied = true;
                gpConciliationPosting.ConciliedDate = this.EndDate.Value;
                // The row takes the first posting on the reconciled account; FirstOrDefault leaves
                // it null if the transaction has none.
                gpConciliationPosting.PostingRef = tr.Postings.FirstOrDefault(x => x.AccountId == this.Conciliation.AccountId);

                Postings.Add(new GLConciliationPostingCollectionItemModel(gpConciliationPosting));
                RefreshAmount(true);

                return tr;
            }

            return null;
        }

        /// <summary>
        /// Mirror of AddCharge with the sides reversed: the reconciled account is debited and
        /// account 407 credited, and the bank-side posting is added as reconciled at EndDate.
        /// </summary>
        public GLTransaction AddInterest(decimal amount)
        {
            var tr = new GLTransaction(this.Context);
            tr.Description = string.Format(CoreStrings.TxtGLDescConcilInterest, BTGL.GetNoAndFolio(Conciliation.Account));
            tr.Reference = "Conciliation";
            tr.TransDate = EndDate.Value;
            tr.TransType = GLTransactionType.Transfer;

            tr.ApplyAmount(this.Conciliation.Account, amount, GLBalanceKind.Debit, true, false);
            tr.ApplyAmount(407, null, amount, GLBalanceKind.Credit, true, false);
            if (tr.Save() == Status.Ok)
            {
                var gpConciliationPosting = new GLConciliationPosting(this.Context);
                gpConciliationPosting.ConciliationRef = this.Conciliation;
                gpConciliationPosting.Concilied = true;
                gpConciliationPosting.ConciliedDate = this.EndDate.Value;
                gpConciliationPosting.PostingRef = tr.Postings.FirstOrDefault(x => x.AccountId == this.Conciliation.AccountId);

                Postings.Add(new GLConciliationPostingCollectionItemModel(gpConciliationPosting));
                RefreshAmount(true);

                return tr;
            }

            return null;
        }

        /// <summary>
        /// Only the closed conciliation with the latest end date for this account can be reopened.
        /// The result is false when the account has no closed conciliation.
        /// </summary>
        public bool CanReOpenConciliation()
        {
            var con = new GLConciliationCollection(Context);
            con.SortDescriptor.Add( LedgerEntity.GLConciliation, GLConciliationAttributes.EndDate, SortOrder.Descending);
            con.MaxCount = 1;
            var cr = new Criteria();
            cr.Add(new Criterion(LedgerEntity.GLConciliation, GLConciliationAttributes.AccountId, Conciliation.AccountId), Criteria.LogicalOperartors.And);
            cr.Add(new Criterion(LedgerEntity.GLConciliation, GLConciliationAttributes.Closed, true), Criteria.LogicalOperartors.And);
            con.Load(cr);
            if (con.Count > 0)
            {
                return this.Id == con[0].Id;
            }

            return false;
        }

        public Status ReOpen()
        {
            // The data object is changed directly, so the Closed property raises no change
            // notification before the save.
            Conciliation.Closed = false;
            return this.Conciliation.Save();
        }

        /// <summary>
        /// Counts documents attached to this object through its class id and object id, limited to
        /// those whose OriginalApplication is "WEB".
        /// </summary>
        public long GetDocumentsCount()
        {
            var gps = new JaltetroDocCollection(Context);
            
            var cr = new Criteria();
            cr.Add(new Criterion(JaltetroEntity.JaltetroDoc, JaltetroDocAttributes.ClassTypeId, this.ClassId), Criteria.LogicalOperartors.And);
            cr.Add(new Criterion(JaltetroEntity.JaltetroDoc, JaltetroDocAttributes.ObjectId, this.Id), Criteria.LogicalOperartors.And);
            cr.Add(new Criterion(JaltetroEntity.JaltetroDoc, JaltetroDocAttributes.OriginalApplication, "WEB"), Criteria.LogicalOperartors.And);

            return gps.QueryCount(cr);
        }

        #region " Override "

        protected override void AttachData()
        {
            base.AttachData();

            // Null as the property name is the usual signal that every bound property may have
            // changed after new data is attached.
            this.NotifyPropertyChanged(null);
        }

        protected override void DetachData()
        {
            base.DetachData();

            if (m_Postings != null)
            {
                // The handler is removed before the list is dropped, so the old list no longer
                // updates this model.
                m_Postings.CollectionItemModified -= m_Postings_CollectionItemModified;
                m_Postings = null;
            }
        }

        protected override void FillErrorMsg(List<string> errors, int errorLevel = 0)
        {
            base.FillErrorMsg(errors, errorLevel);
        }

        protected override void InitializeValidationManager()
        {
            // Each validator is keyed by the property name it reports against.
            this.ValidationManager.Register("StartDate", ValidateConciliationStartDate);
            this.ValidationManager.Register("EndDate", ValidateConciliationEndDate);
        }

        private void ValidateConciliationEndDate(ValidationResult result)
        {
            // An end date is required; the start-after-end check runs only when both dates exist.
            if (!EndDate.HasValue)
            {
                result.ErrorMessage = CoreStrings.ErrorEndNotDefined;
                return;
            }

            if(StartDate.HasValue && EndDate.HasValue && StartDate.Value >EndDate.Value)
            {
                result.ErrorMessage = CoreStrings.ErrorStartDateGreaterThanEnd;
                return;
            }

            var dr = new DateRange(this.StartDate, this.EndDate);

            // Other conciliations are scanned in start-date order, so the earliest one containing
            // EndDate, bounds included, is reported.
            foreach (var other in this.GeOtherConciliations().OrderBy(x => x.StartDate))
            {
                var cn = new DateRange(other.StartDate, other.EndDate);

                if (cn.Include(this.EndDate, true, true))
                {
                    result.ErrorMessage = string.Format(ModelStrings.ErrorConciliationEndClosed
                            , other.StartDate.GetValueOrDefault(DateTime.MinValue).ToString(this.Context.ApplicationSettings.DateFormat)
                            , other.EndDate.GetValueOrDefault(DateTime.MaxValue).ToString(this.Context.ApplicationSettings.DateFormat));
                    return;
                }
            }
        }

        private void ValidateConciliationStartDate(ValidationResult result)
        {
            if (!StartDate.HasValue)
            {
                result.ErrorMessage = CoreStrings.ErrorStartNotDefined;
            }
            else
            {
                var dr = new DateRange(this.StartDate, this.EndDate);

                foreach (var other in this.GeOtherConciliations().OrderBy(x => x.StartDate))
                {
                    var cn = new DateRange(other.StartDate, other.EndDate);

                    // The start may not fall inside another conciliation, bounds included. That
                    // test runs first, so it takes priority over the general overlap message.
                    if (cn.Include(this.StartDate, true, true))
                    {
                        result.ErrorMessage = string.Format(ModelStrings.ErrorConciliationStartClosed, other.StartDate.GetValueOrDefault(DateTime.MinValue).ToString(this.Context.ApplicationSettings.DateFormat), other.EndDate.GetValueOrDefault(DateTime.MaxValue).ToString(this.Context.ApplicationSettings.DateFormat));
                        return;
                    }

                    // Even when the start is outside, a range that touches or overlaps another
                    // conciliation is rejected.
                    if (dr.IsTouching(cn, true, true))
                    {
                        result.ErrorMessage = string.Format(ModelStrings.ErrorConciliationOverlap, other.StartDate.GetValueOrDefault(DateTime.MinValue).ToString(this.Context.ApplicationSettings.DateFormat), other.EndDate.GetValueOrDefault(DateTime.MaxValue).ToString(this.Context.ApplicationSettings.DateFormat));
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the account's other conciliations, excluding this one once saved. Entries with
        /// neither date are dropped because they bound no period.
        /// </summary>
        private IEnumerable<GLConciliation> GeOtherConciliations()
        {
            var GLConciliations = new GLConciliationCollection(Context);

            var cr = new Criteria();
            cr.Add(new Criterion(LedgerEntity.GLConciliation, GLConciliationAttributes.AccountId, this.Conciliation.AccountId), Criteria.LogicalOperartors.And);

            if (Id > 0) cr.Add(new Criterion(LedgerEntity.GLConciliation, StandardAttributes.Id, this.Id, Criterion.Operators.NotEqualTo), Criteria.LogicalOperartors.And);

            GLConciliations.Load(cr);

            return GLConciliations.Where(x => x.StartDate.HasValue || x.EndDate.HasValue);
        }

        public override bool IsValid()
        {
            var ok = base.IsValid();

            return ok;
        }

        /// <summary>
        /// Makes the conciliation's posting collection match the checked rows. Unchecked or
        /// vanished rows are removed first, then missing checked rows are created, and every
        /// checked row has its date copied over.
        /// </summary>
        public void SyncPostingModel()
        {
            foreach (var item in Conciliation.Postings.ToList())
            {
                if (!Postings.Any(x => x.IsChecked && x.Posting.PostingId == item.PostingId)) Conciliation.Postings.Remove(item);
            }

            foreach (var item in Postings.Where(x => x.IsChecked))
            {
                var entity = Conciliation.Postings.FirstOrDefault(x => x.PostingId == item.Posting.PostingId);
                if (entity == null)
                {
                    entity = new GLConciliationPosting(this.Context);
                    entity.PostingId = item.Posting.PostingId;
                    entity.ConciliationRef= Conciliation;
                    // Inside this loop IsChecked is always true, so new rows are stored as
                    // reconciled.
                    entity.Concilied = item.IsChecked;
                    Conciliation.Postings.Add(entity);
                }
                // The date is copied even when the row already existed, so an edited
                // reconciliation date is persisted.
                entity.ConciliedDate = item.ConciliedOn;
            }
        }

        public override Status Save()
        {
            // Checked state lives in the list models until this sync, so saving without it would
            // not persist the user's ticks.
            SyncPostingModel();
            return base.Save();
        }

        #endregion

        /// <summary>
        /// The as cast yields null if Data is not a GLConciliation, and every member that
        /// dereferences it would then throw.
        /// </summary>
        internal GLConciliation Conciliation { get { return Data as GLConciliation; } }
    }
}
