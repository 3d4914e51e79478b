using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Reporting
{
    /// <summary>
    /// An account of a financial statement (earning statement, balance sheet) with its balance
    /// over the period (split in debit or credit) and its group, so the report prints the
    /// accounts group by group: AssignSortKey numbers a list so that the accounts of one group
    /// follow each other, groups in the order they first appear, accounts in list order.
    /// </summary>
    public class RpGLAccountGrouped
    {
        public RpGLAccountGrouped()
        {
        }

        /// <summary>
        /// balance is the debit balance (debits less credits) of the account.
        /// </summary>
        public RpGLAccountGrouped(GLAccount account, decimal balance)
        {
            if (account == null)
                return;

            Id = account.Id;
            Number = account.Number;
            Name = account.Name?.ToString();
            CategoryId = (int)account.Category;
            Category = account.Category.GetEnumDescription();
            IsInactive = account.IsInactive;
            MaskIfBalanceIsZero = account.MaskIfBalanceIsZero || account.IsInactive;
            NormalBalanceIsDebit = BTGL.GetAccountBalanceKind(account) != GLBalanceKind.Credit;
            if (account.Group != null)
            {
                GroupId = account.Group.Id;
                GroupName = account.Group.ToString();
                GroupFlat = account.Group.PathValue;
            }

            if (balance.AmountIsPositive(true))
                Debit = balance;
            else
                Credit = -balance;
        }

        /// <summary>
        /// Numbers the accounts of the list for the report's sort: by group (in the order the
        /// groups first appear), then in list order.
        /// </summary>
        public static void AssignSortKey(IEnumerable<RpGLAccountGrouped> accounts)
        {
            if (accounts == null)
                return;

            List<RpGLAccountGrouped> list = accounts.ToList();
            List<string> groups = list.Select(x => x.GroupFlat ?? string.Empty).Distinct().ToList();
            int key = 0;
            foreach (RpGLAccountGrouped account in list
                .Select((x, index) => new { Account = x, Index = index })
                .OrderBy(x => groups.IndexOf(x.Account.GroupFlat ?? string.Empty))
                .ThenBy(x => x.Index)
                .Select(x => x.Account))
            {
                account.SortKey = ++key;
            }
        }

        public int Id { get; set; }
        public string Number { get; set; }
        public string Name { get; set; }
        public int CategoryId { get; set; }
        public string Category { get; set; }
        public bool IsInactive { get; set; }
        public bool MaskIfBalanceIsZero { get; set; }
        public bool NormalBalanceIsDebit { get; set; }
        public int? GroupId { get; set; }
        public string GroupName { get; set; }
        public string GroupFlat { get; set; }
        public int SortKey { get; set; }
        public decimal Debit { get; set; }
        public decimal Credit { get; set; }

        /// <summary>
        /// The balance on the normal side of the account.
        /// </summary>
        public decimal Normalized
        {
            get { return NormalBalanceIsDebit ? Debit - Credit : Credit - Debit; }
        }
    }
}
