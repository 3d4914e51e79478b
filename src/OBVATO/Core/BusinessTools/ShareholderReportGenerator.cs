/*
 * Builds shareholder reports for one corporation as of a date: shares per category per
 * shareholder, votes per category per shareholder, and the share certificates still holding a
 * balance. The two report classes do all their work in their constructors. Each one loads the
 * corporation's actors that have shareholder titles and starts every actor from current account
 * balances. It then rolls back transactions dated after the report date and drops actors with
 * nothing left. Finally it merges entries that share an ActorId. Results are fixed once built, so
 * a different date or filter needs a new report object.
 */
using OBVATO.Core.Corporate.DataObjects;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Security;
using System;
using System.Collections.Generic;
using System.Linq;

namespace OBVATO.Core.BusinessTools
{
    public class ShareholderReportGenerator
    {
        private Context context;
        private CorporationInfo m_Corporation;
        /// <summary>
        /// Passed only to the share report; the votes report and certificate lookup ignore it.
        /// </summary>
        private List<int> m_TransactionTypesAllowed=null;

        /// <summary>
        /// The context is read from the corporation, so corpo must not be null.
        /// </summary>
        public ShareholderReportGenerator(CorporationInfo corpo, List<int> transactionTypesAllowed=null)
        {
            this.m_Corporation = corpo;
            this.context = this.m_Corporation.Context;
            this.m_TransactionTypesAllowed = transactionTypesAllowed;
        }


        /// <summary>
        /// A null date means now, and the whole report is computed before this returns.
        /// </summary>
        public SharePerCategoryPerShareholderReport GetSharesPerCategoryPerShareholder(DateTime? date = null, bool calculateShareCategoryTotal = false, int? shareCategoryId = null)
        {
            if (date == null)
                date = DateTime.Now;
            return new SharePerCategoryPerShareholderReport(this.m_Corporation, date, calculateShareCategoryTotal, shareCategoryId, this.m_TransactionTypesAllowed);
         
           
        }

        /// <summary>
        /// Unlike the share report, no category or transaction type filter is applied to votes.
        /// </summary>
        public VotesPerCategoryPerShareholderReport GetVotesPerCategoryPerShareholder(DateTime? date = null)
        {
            if (date == null)
                date = DateTime.Now;
            return new VotesPerCategoryPerShareholderReport(this.m_Corporation, date);
        }


        public class SharePerCategoryPerShareholderReport
        {
            List<SharePerCategoryPerShareholderForDate> results;
            private Context context;
            private CorporationInfo m_Corporation;
            private DateTime? date;
            private bool m_calculateShareCategoryTotal;
            private int? m_shareCategoryId;
            private List<int> m_TransactionTypesAllowed =null;
            //Stocke les quantité totale d'action par catégorie.
            private Dictionary<int, decimal> m_SharePerCategoryTotalQuantity;


            /// <summary>
            /// Settings are stored before GenerateResults runs, because that call reads them.
            /// </summary>
            public SharePerCategoryPerShareholderReport(CorporationInfo corpo, DateTime? date, bool calculateShareCategoryTotal=false, int? shareCategoryId = null, List<int> transactionTypesAllowed = null)
            {
                this.m_calculateShareCategoryTotal = calculateShareCategoryTotal;
                this.m_shareCategoryId = shareCategoryId;
                this.m_Corporation = corpo;
                this.context = corpo.Context;
                this.date = date;
                this.m_TransactionTypesAllowed = transactionTypesAllowed;
                this.GenerateResults();
            }


            public List<SharePerCategoryPerShareholderForDate> Results
            {
                get
                {
                    return this.results;
                }
            }

            public DateTime? Date
            {
                get { return date; }
            }

            /// <summary>
            /// Stays empty unless the report was built with calculateShareCategoryTotal set.
            /// </summary>
            public Dictionary<int, decimal> SharePerCategoryTotalQuantity
            {
                get { return this.m_SharePerCategoryTotalQuantity; }
            }

            private void GenerateResults()
            {
                // Both collections are rebuilt from scratch on each call, so nothing accumulates
                // across runs.
                this.results = new List<SharePerCategoryPerShareholderForDate>();
                this.m_SharePerCategoryTotalQuantity = new Dictionary<int, decimal>();
                CorpoActorCollection actors = new CorpoActorCollection(context);
                Criteria criteria = new Criteria();
                criteria.Add(new Criterion(CorporateEntities.CorpoActor, CorpoActorAttributes.CorporationId, this.m_Corporation.Id, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
                // Titles are matched against the list of shareholder and derivative title ids,
                // wider than the single shareholder title used by the votes report.
                criteria.Add(new Criterion(CorporateEntities.CorpoActor, CorpoActorAttributes.TitleId, BTCorpoActor.GetShareholderAndDerivativeIds(context), Criterion.Operators.In), Criteria.LogicalOperartors.And);
                actors.Load(criteria);

                foreach (OBVATO.Core.DataObjects.CorpoActor actor in actors)
                {
                    SharePerCategoryPerShareholderForDate spc = new SharePerCategoryPerShareholderForDate(actor, this.date, this.m_shareCategoryId, this.m_TransactionTypesAllowed);
                    // An actor is kept when at least one category is positive; zero or negative
                    // categories stay in its entry but do not qualify it on their own.
                    if (spc.SharesPerCategory.Any(x => x.Quantity > 0))
                    {
                        results.Add(spc);
                        // Totals are summed per entry before duplicates are merged, counting only
                        // positive categories; two entries holding 100 and 50 in category 5 give a
                        // total of 150.
                        if (m_calculateShareCategoryTotal)
                        {
                            ///Vérifie si la catégorie d'action existé dans le dictionnaire, si oui ajoute le quantité trouvé dans la valeur sinon le crée avec la valeur de quantité.
                            foreach (var shares in spc.SharesPerCategory.Where(x => x.Quantity > 0))
                            {
                                int catId = shares.Category.Id;
                                if (m_SharePerCategoryTotalQuantity.ContainsKey(catId))
                                {
                                    m_SharePerCategoryTotalQuantity[catId] += shares.Quantity;
                                }
                                else
                                {
                                    m_SharePerCategoryTotalQuantity[catId] = shares.Quantity;
                                }
                            }

                        }
                    }
                }

                // ToList forces the grouping to run before the loop, so removing merged entries
                // from results does not disturb the enumeration.
                foreach (var groups in results.GroupBy(x => x.Shareholder.ActorId).ToList())
                {
                    if (groups.Count() > 1)
                    {
                        SharePerCategoryPerShareholder shareholderToKeep = null;
                        foreach (var group in groups)
                        {
                            // The first entry of each group is kept and every later one is folded
                            // into it and removed; entries with 100 and 40 in category 2 end as
                            // one entry with 140.
                            if (shareholderToKeep == null)
                            {
                                shareholderToKeep = group;
                                continue;
                            }
                            shareholderToKeep.MergeShareholder(group);
                            results.Remove(group);
                        }
                    }

                }
            }
            /*Rajout du ?, utile pour générer le rapport accepte que si le paramètre est rentré */
            public class SharePerCategoryPerShareholderForDate : SharePerCategoryPerShareholder
            {
                private DateTime? date;


                /// <summary>
                /// The base constructor fills balances from every account, then AdjustForDate rolls
                /// them back to the date, so the order of these two steps matters.
                /// </summary>
                public SharePerCategoryPerShareholderForDate(CorpoActor shareholder, DateTime? date , int? shareCategoryId = null, List<int> transactionTypesAllowed = null)
                    : base(shareholder)
                {
                    this.date = date;
                    AdjustForDate(shareCategoryId, transactionTypesAllowed);


                }



                /// <summary>
                /// The category filter only narrows which accounts are rolled back; balances set by
                /// the base constructor still cover every account.
                /// </summary>
                private void AdjustForDate(int? shareCategoryId = null, List<int> transactionTypesAllowed = null)
                {
                    IEnumerable<ShareAccount> shareAccounts = null;

                    //Ajout filtre sur le numéro de catégorie
                    if (shareCategoryId == null)
                        shareAccounts = Shareholder.Accounts;
                    else
                        shareAccounts = Shareholder.Accounts.Where(x => x.CategoryId == (int)shareCategoryId);

                    foreach (ShareAccount sa in shareAccounts)
                    {

                        //Filtre par type de transaction
                        if (transactionTypesAllowed != null)
                        {
                            sa.Transactions.Where(x => transactionTypesAllowed.Contains((int)x.Operation));
                        }

                        foreach (ShareTransaction st in sa.Transactions)
                        {
                            // Transactions on or before the date stay in the balance; with a null
                            // date the lifted comparison is false and nothing is rolled back.
                            if (st.Date > date)
                            {
                                // A StockBalance transaction is skipped unless it comes from a
                                // multiple conversion; every other operation is undone.
                                if(!(!st.IsFromConversionMultiple() && st.Operation == ShareOperations.StockBalance))
                                { 

                                    // Both checks run independently, so a transaction whose credit
                                    // and debit accounts are both this account applies both sides;
                                    // a balance of 100 with 30 credited after the date gives 70.
                                    if (st.CreditAccount.Id == sa.Id)
                                        AddShare(sa.Category, -st.CreditedQuantity);
                                    if (st.DebitAccount.Id == sa.Id)
                                        AddShare(sa.Category, st.DebitedQuantity);
                                }
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Holds one quantity per share category for one actor, built from the current
            /// SharesBalance of each of its accounts.
            /// </summary>
            public class SharePerCategoryPerShareholder
            {
                CorpoActor shareholder;

                IList<SharesInCategory> sharesPerCategory;

                public SharePerCategoryPerShareholder(CorpoActor shareholder)
                {
                    this.shareholder = shareholder;
                    this.sharesPerCategory = new List<SharesInCategory>();
                    SetCategories();

                }



                private void SetCategories()
                {
                    foreach (ShareAccount account in shareholder.Accounts)
                    {
                        // Several accounts in the same category are summed into a single entry
                        // through AddShare.
                        AddShare(account.Category, account.SharesBalance);
                    }

                }

                /// <summary>
                /// Searches the list by category id and adds to the first match, or appends a new
                /// entry; quantities may go negative and zero entries are still created.
                /// </summary>
                protected void AddShare(ShareCategory category, decimal quantity)
                {
                    bool categoryFound = false;
                    for (int i = 0; i < this.sharesPerCategory.Count && !categoryFound; i++)
                    {
                        if (this.sharesPerCategory[i].Category.Id == category.Id)
                        {
                            categoryFound = true;
                            this.sharesPerCategory[i].Quantity += quantity;
                        }
                    }

                    if (!categoryFound)
                        this.sharesPerCategory.Add(new SharesInCategory(category, quantity));
                }

                /// <summary>
                /// Adds each category of the other entry into this one; the other entry is left
                /// unchanged.
                /// </summary>
                public void MergeShareholder(SharePerCategoryPerShareholder merged)
                {
                    foreach (var shareInCat in merged.SharesPerCategory)
                    {
                        AddShare(shareInCat.Category, shareInCat.Quantity);
                    }
                }

                public CorpoActor Shareholder
                {
                    get { return this.shareholder; }
                }

                /// <summary>
                /// Returns the live list, so changes made through it change this entry.
                /// </summary>
                public IList<SharesInCategory> SharesPerCategory
                {
                    get { return this.sharesPerCategory; }
                }

                public class SharesInCategory
                {
                    private ShareCategory category;

                    private decimal quantity;

                    public SharesInCategory(ShareCategory category, decimal quantity)
                    {
                        this.category = category;
                        this.quantity = quantity;
                    }

                    public ShareCategory Category
                    {
                        get { return this.category; }
                    }

                    public decimal Quantity
                    {
                        get { return this.quantity; }

                        set { this.quantity = value; }
                    }
                }
            }
        }

        /// <summary>
        /// Votes are computed like shares, but each quantity is multiplied by the category's votes
        /// per share.
        /// </summary>
        public class VotesPerCategoryPerShareholderReport
        {
            private Context context;

            private CorporationInfo m_Corporation;

            private DateTime? date;

            private List<VotesPerCategoryPerShareholderForDate> results;

            /// <summary>
            /// Null until GetTotalVotes first runs, then cached; results never change after
            /// construction, so the cache stays valid.
            /// </summary>
            private decimal? m_TotalVotes = null;

            public VotesPerCategoryPerShareholderReport(CorporationInfo corpo, DateTime? date)
            {
                this.m_Corporation = corpo;

                this.context = corpo.Context;

                this.date = date;

                this.GenerateResults();
            }

            public List<VotesPerCategoryPerShareholderForDate> Results
            {
                get { return this.results; }
            }

            /// <summary>
            /// Sums every vote quantity of every entry, so entries with 300 and 100 votes give 400;
            /// no entries gives 0.
            /// </summary>
            private decimal GetTotalVotes()
            {
                if (this.m_TotalVotes == null)
                {
                    if (this.Results == null || this.Results.Count == 0)
                    {
                        this.m_TotalVotes = 0;
                    }
                    else
                    {
                        this.m_TotalVotes = this.Results.Sum(x => x.VotesPerCategory.Sum(y => y.VoteQuantity));
                    }
                }
                return this.m_TotalVotes.GetValueOrDefault();
            }

            /// <summary>
            /// Looks up the first entry for the actor, which is unique after merging; with 300 of
            /// 400 votes the result is 75. Math.Round uses banker's rounding by default, so
            /// midpoint values round to the even digit.
            /// </summary>
            public decimal GetShareHolderVotePercentage(int actorId)
            {
                decimal votePourcentage = 0m;
                if (this.Results != null && this.Results.Count > 0)
                {
                    VotesPerCategoryPerShareholderForDate sh = this.Results.FirstOrDefault(x => x.Shareholder.ActorId == actorId);

                    if (sh != null && this.GetTotalVotes() != 0)
                    {
                        // A total of zero leaves the percentage at zero.
                        // Rounding decimals come from core module settings.
                        votePourcentage = Math.Round(100m * sh.VotesPerCategory.Sum(x => x.VoteQuantity) / this.GetTotalVotes(), CoreModule.GetCoreModule(sh.Shareholder.Context).GetShareholdersVotePercentageDecimals());
                    }
                }
                // Stays zero when there are no results or the actor has no entry.
                return votePourcentage;
            }



            private void GenerateResults()
            {
                this.results = new List<VotesPerCategoryPerShareholderForDate>();

                CorpoActorCollection actors = new CorpoActorCollection(context);

                Criteria criteria = new Criteria();

                criteria.Add(new Criterion(CorporateEntities.CorpoActor, CorpoActorAttributes.CorporationId, this.m_Corporation.Id, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);

                // Only the single shareholder title matches here, not the derivative titles used
                // by the share report.
                criteria.Add(new Criterion(CorporateEntities.CorpoActor, CorpoActorAttributes.TitleId, BTCorpoActor.GetTitleId(TitleAndFunctionSystemID.Shareholder, context), Criterion.Operators.Equal), Criteria.LogicalOperartors.And);//Business Object Type 3 corresponds to "actionnaire"

                actors.Load(criteria);

                foreach (OBVATO.Core.DataObjects.CorpoActor actor in actors)
                {
                    // Filter uses the actor's votes as of the report date.
                    VotesPerCategoryPerShareholderForDate votesForDate = new VotesPerCategoryPerShareholderForDate(actor, date);
                    // The sum across categories must be positive, so +100 in one category and -100
                    // in another drops the actor, unlike the any-category test of the share
                    // report.
                    if (votesForDate.VotesPerCategory.Sum(x => x.VoteQuantity) > 0)
                        results.Add(votesForDate);
                }

                // Duplicates by ActorId are merged the same way as in the share report, keeping
                // the first entry of each group.
                foreach (var groups in results.GroupBy(x => x.Shareholder.ActorId).ToList())
                {
                    if (groups.Count() > 1)
                    {
                        VotesPerCategoryPerShareholder shareholderToKeep = null;

                        foreach (var group in groups)
                        {
                            if (shareholderToKeep == null)
                            {
                                shareholderToKeep = group;

                                continue;
                            }

                            shareholderToKeep.MergeShareholder(group);

                            results.Remove(group);
                        }
                    }
                }
            }

            public class VotesPerCategoryPerShareholderForDate : VotesPerCategoryPerShareholder
            {
                private DateTime? date;

                public VotesPerCategoryPerShareholderForDate(CorpoActor shareholder, DateTime? date)
                    : base(shareholder)
                {
                    this.date = date;

                    this.AdjustForDate();
                }

                /// <summary>
                /// Every account and transaction is considered, with no category or transaction
                /// type filter.
                /// </summary>
                private void AdjustForDate()
                {
                    foreach (ShareAccount sa in Shareholder.Accounts)
                    {
                        foreach (ShareTransaction st in sa.Transactions)
                        {
                            if (st.Date > date)
                            {
                                // Every StockBalance is skipped, including those from multiple
                                // conversions that the share report rolls back.
                                if (sa.Category.VotePerShare != null && st.Operation != ShareOperations.StockBalance)
                                {
                                    // The else means only the credit side applies when both sides
                                    // are this account; with 10 votes per share and 5 shares
                                    // credited after the date, 50 votes are removed.
                                    if (st.CreditAccount.Id == sa.Id)
                                        AddVotes(sa.Category, -st.CreditedQuantity * sa.Category.VotePerShare);
                                    else if (st.DebitAccount.Id == sa.Id)
                                        AddVotes(sa.Category, st.DebitedQuantity * sa.Category.VotePerShare);
                                }
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Starts from the NumberOfVotes of each current account, grouped by category.
            /// </summary>
            public class VotesPerCategoryPerShareholder
            {
                private IList<VotesInCategory> votesPerCategory;

                private CorpoActor shareholder;

                public VotesPerCategoryPerShareholder(CorpoActor shareholder)
                {
                    this.votesPerCategory = new List<VotesInCategory>();

                    this.shareholder = shareholder;

                    this.ComputeVotes();
                }

                private void ComputeVotes()
                {
                    foreach (ShareAccount account in shareholder.Accounts)
                    {
                        AddVotes(account.Category, account.NumberOfVotes);
                    }
                }

                /// <summary>
                /// Categories whose votes per share is not greater than zero are ignored, so they
                /// never appear in the list or the totals.
                /// </summary>
                protected void AddVotes(ShareCategory category, decimal numberOfVotes)
                {
                    if (category.VotePerShare > 0)
                    {
                        bool categoryFound = false;

                        for (int i = 0; i < this.votesPerCategory.Count && !categoryFound; i++)
                        {
                            if (this.votesPerCategory[i].Category.Id == category.Id)
                            {
                                categoryFound = true;

                                this.votesPerCategory[i].VoteQuantity += numberOfVotes;
                            }
                        }

                        if (!categoryFound)
                            this.votesPerCategory.Add(new VotesInCategory(category, numberOfVotes));
                    }
                }

                /// <summary>
                /// Folds the other entry's votes into this one, subject to the same category test
                /// in AddVotes.
                /// </summary>
                public void MergeShareholder(VotesPerCategoryPerShareholder merged)
                {
                    foreach (var votesInCat in merged.VotesPerCategory)
                    {
                        AddVotes(votesInCat.Category, votesInCat.VoteQuantity);
                    }
                }

                public CorpoActor Shareholder
                {
                    get { return this.shareholder; }
                }

                public IList<VotesInCategory> VotesPerCategory
                {
                    get { return this.votesPerCategory; }
                }

                public class VotesInCategory
                {
                    private ShareCategory category;

                    private decimal voteQuantity;

                    public VotesInCategory(ShareCategory category, decimal voteQuantity)
                    {
                        this.category = category;

                        this.voteQuantity = voteQuantity;
                    }

                    public ShareCategory Category
                    {
                        get { return this.category; }
                    }

                    public decimal VoteQuantity
                    {
                        get { return this.voteQuantity; }

                        set { this.voteQuantity = value; }
                    }
                }
            }
        }

        /// <summary>
        /// Loads every share transaction of the corporation and keeps each issued certificate with
        /// a positive balance at the date whose transaction is dated on or before it; a null date
        /// means now.
        /// </summary>
        public List<ShareCertificate> GetValidCertificates(DateTime? date = null)
        {
            if (date == null)
            {
                date = DateTime.Now;
            }
            var shareTransactionCollection = new ShareTransactionCollection(this.context);
            shareTransactionCollection.Load(new Criterion(CorporateEntities.ShareTransaction, ShareTransactionAttributes.CorporationId, m_Corporation.Id, Criterion.Operators.Equal));
            var certificates = new List<ShareCertificate>();

            foreach (ShareTransaction sta in shareTransactionCollection)
            {
                if (sta.CertificateIssued != null)
                {
                    var balance = sta.CertificateIssued.getBalanceByDate(date.Value);
                    if (balance > 0 && sta.Date <= date)
                    {
                        certificates.Add(sta.CertificateIssued);
                    }
                }

            }
            return certificates;
        }
    }    
}
