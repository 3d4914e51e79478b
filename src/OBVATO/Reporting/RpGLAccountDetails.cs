using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Reporting
{
    /// <summary>
    /// An account of the general ledger with its opening balance (split in debit or credit,
    /// and on the normal side of the account) and the postings of the period.
    /// </summary>
    public class RpGLAccountDetails
    {
        public RpGLAccountDetails(GLAccount account)
        {
            Details = new List<RpPostingAndTransRow>();
            if (account == null)
                return;

            Id = account.Id;
            Number = account.Number;
            Name = account.Name?.ToString();
            Category = account.Category.GetEnumDescription();
            GroupFlat = account.Group?.PathValue;
            AccountNormalBalanceIsDebit = BTGL.GetAccountBalanceKind(account) != GLBalanceKind.Credit;
        }

        public int Id { get; set; }
        public string Number { get; set; }
        public string Name { get; set; }
        public string Category { get; set; }
        public string GroupFlat { get; set; }
        public bool AccountNormalBalanceIsDebit { get; set; }
        public decimal OpeningDebit { get; set; }
        public decimal OpeningCredit { get; set; }
        public decimal OpeningNormalized { get; set; }
        public List<RpPostingAndTransRow> Details { get; set; }

        public decimal PeriodDebit
        {
            get { return Details.Sum(x => x.Debit); }
        }

        public decimal PeriodCredit
        {
            get { return Details.Sum(x => x.Credit); }
        }

        /// <summary>
        /// The opening balance plus the postings, on the normal side of the account.
        /// </summary>
        public decimal ClosingNormalized
        {
            get { return OpeningNormalized + Details.Sum(x => x.Normalized); }
        }
    }
}
