using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Helpers;

namespace OBVATO.Business.Model
{
    /// <summary>
    /// The checks that the books pass before a period (or the year) is closed, up to the date that
    /// the close sets: each gives one rule of the validation step.
    /// </summary>
    public partial class CloseFiscalPeriodWizardModel
    {
        /// <summary>
        /// Fills Rules: reopening a closed period needs no check; otherwise the trial balance must
        /// balance, the receivable and payable sub-ledgers must equal their ledger accounts, the
        /// bank accounts used must be reconciled and every deposit made, at the closing date.
        /// </summary>
        public void ValidateRules()
        {
            IsValidating = true;
            try
            {
                Rules.Clear();
                if (IsReopeningPeriod)
                {
                    Rules.Add(new ClosingValidationRule(ModelStrings.PeriodWizardRuleReopening, true));
                    return;
                }
                if (EffectiveClosingDate == null)
                    return;

                DateTime end = EffectiveClosingDate.Value;
                DateRange upToEnd = new DateRange(null, end);

                Rules.Add(GetUnbalancedBVAmount(upToEnd).AmountIsZero()
                    ? new ClosingValidationRule(ModelStrings.PeriodWizardRuleBV, true)
                    : new ClosingValidationRule(ModelStrings.PeriodWizardRuleBV, false, ModelStrings.PeriodWizardFailUnbalanced));
                Rules.Add(ValidateSubLedgerBalance(ModelStrings.PeriodWizardRuleCARBalance, SystemAccounts.Ar,
                    BTFinancial.ComputeReceivable((IEnumerable<int>)null, m_Context, end), upToEnd));
                Rules.Add(ValidateSubLedgerBalance(ModelStrings.PeriodWizardRuleCAPBalance, SystemAccounts.Ap,
                    BTFinancial.ComputePayable((IEnumerable<int>)null, m_Context, end), upToEnd));
                Rules.Add(ValidateConciliations(end));
                Rules.Add(ValidateDeposits(upToEnd));
            }
            finally
            {
                IsValidating = false;
            }
        }

        /// <summary>
        /// The balance of the ledger accounts of the system id equals the sub-ledger's amount.
        /// </summary>
        private ClosingValidationRule ValidateSubLedgerBalance(string rule, int systemAccountId, decimal subLedgerAmount, DateRange range)
        {
            List<GLAccount> accounts = BTGL.GetAllSystemAccount(m_Context, systemAccountId).ToList();
            if (accounts.Count == 0)
                return new ClosingValidationRule(rule, false, ModelStrings.PeriodWizardFailSystemUndefined);

            decimal ledgerAmount = accounts.Sum(x => x.GetBalance(range));
            return ledgerAmount.AmountEqual(subLedgerAmount)
                ? new ClosingValidationRule(rule, true)
                : new ClosingValidationRule(rule, false, ModelStrings.PeriodWizardFailAuxBalance);
        }

        /// <summary>
        /// Every bank account that holds transactions has a closed reconciliation reaching the date.
        /// </summary>
        private ClosingValidationRule ValidateConciliations(DateTime end)
        {
            List<string> fails = new List<string>();
            foreach (KeyValuePair<int, string> bank in BTGL.GetBanks(m_Context, false))
            {
                GLAccount account = BTGL.GetAccountById(bank.Key, m_Context);
                if (account != null && BTGL.AccountHaveTransaction(account, m_Context)
                    && !BTGL.AccountLockedByConciliation(bank.Key, end, m_Context))
                    fails.Add(bank.Value + " : " + ModelStrings.PeriodWizardFailConciliationClosed);
            }
            return new ClosingValidationRule(ModelStrings.PeriodWizardRuleConciliation, fails.Count == 0, fails);
        }

        /// <summary>
        /// Nothing is left in the undeposited funds, of the bank or of the trust, at the date.
        /// </summary>
        private ClosingValidationRule ValidateDeposits(DateRange range)
        {
            List<string> fails = new List<string>();
            if (BTGL.GetAllSystemAccount(m_Context, SystemAccounts.Cash).Any(x => !x.GetBalance(range).AmountIsZero()))
                fails.Add(ModelStrings.PeriodWizardFailDepositBank);
            GLAccount trustUndeposited = BTGL.GetUndepositedTrustAccount(m_Context);
            if (trustUndeposited != null && !trustUndeposited.GetBalance(range).AmountIsZero())
                fails.Add(ModelStrings.PeriodWizardFailDepositTrust);
            return new ClosingValidationRule(ModelStrings.PeriodWizardRuleDeposit, fails.Count == 0, fails);
        }
    }
}
