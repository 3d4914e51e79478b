   /*
    * Turns one trust GL account into a line of a trust account report. The name comes from the
    * account. Bank details are filled when the sub-category metadata is bank account information,
    * and open and close dates and the general flag when the category metadata is trust account
    * information. For accounts that are not general, it queries trust transactions on this account
    * dated on or after reportDate, collects their matter ids and loads those matters to list each
    * client with its matter number.
    */
   using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.MetaData;
using OBVATO.Utilities;

namespace OBVATO.Reporting
{
    public class RpTrustAccount
    {
        public RpTrustAccount(GLAccount trust, DateTime reportDate)
        {
            MatterOrClient = trust.Name.ToString();
            if (trust.SubCategoryMetaData is BankAccountInfo accountInfo)
            {
                BankEntitled = accountInfo.Entitled;
                BankNumber = accountInfo.BankNumber;
                SuccursalNumber = accountInfo.SuccursalNumber;
                FolioNumber = accountInfo.Folio;
                if (accountInfo.BankActorId > 0)
                {
                    if (ActorCreator.Instance.Create(accountInfo.BankActorId, trust.Context) is { } actor)
                        FinancialInst = actor.DisplayName;
                }
                // Number holds the folio as formatted by BTGL.GetFolio, while FolioNumber keeps
                // the raw folio value.
                Number = BTGL.GetFolio(accountInfo);
            }

            if (trust.CategoryMetaData is TrustAccountInfo trustAccountInfo)
            {
                Opened = trustAccountInfo.StartDate;
                Closed = trustAccountInfo.EndDate;
                // The account counts as general only when its type equals General; a missing type
                // is compared through the enum's default value.
                IsGeneral = trustAccountInfo.Type.GetValueOrDefault() == TrustAccountType.General;
                MainTrustAccountId = trustAccountInfo.TrustAccountLinkedGLAccount;
            }
            else
            {
                // Without trust account metadata the account is treated as general, so no matter
                // list is built and MainTrustAccountId stays null.
                Opened = null;
                Closed = null;
                IsGeneral = true;
            }
            if (!IsGeneral)
            {
                var coll = new SubLedgerTransactionCollection(trust.Context);
                var criteria = new Criteria();
                // Both criteria must match: the transaction date is on or after reportDate and the
                // main account is this trust account.
                criteria.Add(new Criterion(LedgerEntity.TrustTransaction, SubLedgerTransactionAttributes.TransDate, reportDate,
                    Criterion.Operators.GreaterThanOrEqual), Criteria.LogicalOperartors.And);
                criteria.Add(new Criterion(LedgerEntity.TrustTransaction, SubLedgerTransactionAttributes.MainAccountId, trust.Id), Criteria.LogicalOperartors.And);
                var matterIds = coll.GetIds(SubLedgerTransactionAttributes.MatterId, criteria, true);
                if (matterIds != null && matterIds.Any())
                {
                    // Only matters whose ID is among the collected ids are loaded; the null
                    // arguments add no other filter here.
                    var list = BTMatter.GetMatterReportList(trust.Context, null, null, null,
                        new Criterion(IndexedDataEntity.Matter, StandardAttributes.ID, matterIds.ToArray(),
                            Criterion.Operators.In));
                    // Each matter gives one line, "client name (matter number)", separated by new
                    // lines; when no transaction matched, the list stays null.
                    PrivateClientMatterList = string.Join(Environment.NewLine,
                        list.Select(x => x.ClientName + " (" + x.Number + ")"));
                }
            }
        }
        public string MatterOrClient { get; set; }
        public string FinancialInst { get; set; }
        public string Number { get; set; }
        public DateTime? Opened { get; set; }
        public DateTime? Closed { get; set; }
        public decimal InitialAmount { get; set; } 
        public bool IsGeneral { get; set; }
        public string BankEntitled { get; set; }
        public string BankNumber { get; set; }
        public string FolioNumber { get; set; }
        public string SuccursalNumber { get; set; }

        public string PrivateClientMatterList { get; set; }
        public int? MainTrustAccountId { get; set; }
    }
}
