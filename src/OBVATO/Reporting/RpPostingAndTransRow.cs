using System;
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Reporting
{
    /// <summary>
    /// One posting of the general ledger with the entry it belongs to, as the account detail,
    /// sales tax and bank reconciliation reports print it. Normalized is the amount on the
    /// normal side of the account (a debit is positive on a debit-normal account, a credit on
    /// the others); Normalized_SumRunning is the running balance the report computes.
    /// </summary>
    public class RpPostingAndTransRow
    {
        public RpPostingAndTransRow()
        {
        }

        public RpPostingAndTransRow(GLPosting posting)
        {
            if (posting == null)
                return;

            Id = posting.Id;
            TransId = posting.TransactionId;
            Debit = posting.Debit;
            Credit = posting.Credit;
            InfoBureauIdentifiant = posting.InfoBureau?.Identifiant;

            GLTransaction transaction = posting.TransactionId != 0 ? posting.TransactionRef : null;
            TransDate = posting.TransactionDate ?? transaction?.TransDate ?? DateTime.MinValue;
            if (transaction != null)
            {
                TransNumber = transaction.Number;
                Reference = transaction.Reference;
                InternalTransType = transaction.TransType;
                TransType = transaction.TransType.GetEnumDescription();
            }
            Description = string.IsNullOrEmpty(posting.EditedAccountDescription) ? transaction?.Description : posting.EditedAccountDescription;

            GLAccount account = posting.AccountId != 0 ? posting.AccountRef : null;
            if (account != null)
            {
                AccountId = account.Id;
                AccountNumber = account.Number;
                AccountName = account.Name?.ToString();
                AccountNormalBalanceIsDebit = BTGL.GetAccountBalanceKind(account) != GLBalanceKind.Credit;
            }
            else
            {
                AccountNormalBalanceIsDebit = true;
            }
            Normalized = AccountNormalBalanceIsDebit ? Debit - Credit : Credit - Debit;
        }

        public int Id { get; set; }
        public int TransId { get; set; }
        public string TransNumber { get; set; }
        public DateTime TransDate { get; set; }

        /// <summary>
        /// The label of the kind of the entry.
        /// </summary>
        public string TransType { get; set; }

        /// <summary>
        /// The kind of the entry.
        /// </summary>
        public GLTransactionType InternalTransType { get; set; }

        public string Reference { get; set; }
        public string Description { get; set; }
        public int AccountId { get; set; }
        public string AccountNumber { get; set; }
        public string AccountName { get; set; }
        public bool AccountNormalBalanceIsDebit { get; set; }
        public string InfoBureauIdentifiant { get; set; }
        public decimal Debit { get; set; }
        public decimal Credit { get; set; }
        public decimal Normalized { get; set; }
        public decimal Normalized_SumRunning { get; set; }
    }
}
