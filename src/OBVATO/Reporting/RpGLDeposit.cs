/*
 * Collects everything a deposit slip report needs for one GL deposit transaction. The constructor
 * does all the work through LoadData: it reads the bank account from the deposit's first posting,
 * builds one RpDepositRow per sub-ledger transaction passed in, and then adds up the rows. After
 * construction the properties are plain holders.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Classes;
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Core.DataObjects;
using OBVATO.Core.MetaData;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Reporting
{
    public class RpGLDeposit
    {
        public RpGLDeposit(GLTransaction deposit, IEnumerable<SubLedgerTransaction> transactions)
        {
            LoadData(deposit, transactions);
        }

        public DateTime DepositDate { get; set; }
        public string GLTransNumber { get; set; }
        public string BankActorName { get; set; }
        public string BankNumber { get; set; }
        public string BankName { get; set; }
        public string AccountNumber { get; set; }
        public string BankAccountName { get; set; }

        public decimal TotalCash { get; set; }
        public decimal TotalCheck { get; set; }
        public decimal Total { get; set; }
        public int CountCheck { get; set; }

        public List<RpDepositRow> Rows { get; set; }

        private void LoadData(GLTransaction deposit, IEnumerable<SubLedgerTransaction> transactions)
        {
            GLTransNumber = deposit.Number;
            DepositDate = deposit.TransDate.GetValueOrDefault();
            // The posting with the lowest Id supplies the account; First throws if the deposit has
            // no postings.
            var account = deposit.Postings.OrderBy(x => x.Id).First().AccountRef;
            AccountNumber = account.Number;
            BankAccountName = account.Name.ToString();
            
            // Bank fields are filled only when the account's sub-category metadata is bank account
            // information; otherwise they stay null.
            if (account.SubCategoryMetaData is BankAccountInfo accountInfo)
            {
                BankNumber = BTGL.GetFolio(accountInfo);
                BankName = accountInfo.Entitled;
                if (accountInfo.BankActorId > 0)
                {
                    // The bank's actor name is set only for a positive actor id and only when an
                    // actor is actually created in the deposit's context.
                    if (ActorCreator.Instance.Create(accountInfo.BankActorId, deposit.Context) is { } actor)
                    {
                        BankActorName = actor.DisplayName;
                    }
                }
            }
            Rows = new List<RpDepositRow>();
            foreach (SubLedgerTransaction trans in transactions)
            {
                Rows.Add(new RpDepositRow(trans));
            }

            // Total is the sum of both columns, and CountCheck counts rows whose check amount is
            // not zero, e.g. rows with check 50, check 0 and cash 20 give TotalCheck 50, TotalCash
            // 20, Total 70 and CountCheck 1.
            foreach (var row in Rows)
            {
                TotalCash += row.Cash;
                TotalCheck += row.Check;
                Total += row.Check + row.Cash;
                if (row.Check.AmountIsNotZero()) CountCheck++;
            }
        }
    }
}
