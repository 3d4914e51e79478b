/*
 * Builds the share capital register for CorpoId. The corporation's share transactions are limited
 * to capital-action operations when that list is not empty, then split by share category into one
 * register line per category that has transactions. Each category's account ids are gathered into
 * an AccountsByCategory, and a transaction belongs to the category whose account it debits. When
 * CorpoId is not positive, or there are no transactions, the list comes back empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.Corporate.BusinessTools;
using OBVATO.Core.Corporate.DataObjects;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.BusinessTools;
using OBVATO.Core.Filter;
using OBVATO.Core.Types;
using OBVATO.Core.Types.Culturing;
using OBVATO.Reporting.BusinessTools;
using OBVATO.Reporting.Data.Corpo;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Helpers;

namespace OBVATO.Reporting.Builder
{
    public class ShareCapitalRegisterReport : BaseReport, IReportBuilder
    {
        public int CorpoId { get; set; }

        public ShareCapitalRegisterReport(OBVATO.Core.DataObjects.Context context) : base(Singleton<PermissionManager>.Instance.GetUnrestrictedContext(context))
        {
        }

        public override int GetReportSystemId() => 514;

        public override ReportBuilderParams GetAvailableParams() => base.GetAvailableParams() | ReportBuilderParams.MatterChoice;

        public override object FetchData(IJCProgress progress = null, CancellationToken? cancellationToken = default(CancellationToken?))
        {
            var data = new List<RpCapitalRegister>();
            var trans = new ShareTransactionCollection(Context);
            if (CorpoId > 0)
            {
                var actionCapIdx = BTShareTransaction.CapitalActionCibledOperation();
                var criteria = new Criteria();
                criteria.Add(new Criterion(CorporateEntities.ShareTransaction, ShareTransactionAttributes.CorporationId, CorpoId));
                // If CapitalActionCibledOperation returns nothing, no operation filter is added
                // and all of the corporation's transactions load.
                if (actionCapIdx.Count>0)
                    criteria.Add(new Criterion(CorporateEntities.ShareTransaction, ShareTransactionAttributes.Operation, actionCapIdx.ToArray(), Criterion.Operators.InList));

                if (trans.Load(criteria) == Status.Ok && trans.Count() > 0)
                {
                    var categories = new ShareCategoryCollection(Context);
                    categories.Load(new Criterion(CorporateEntities.ShareCategory, ShareCategoryAttributes.CorporationId, CorpoId));
                    var accounts = new ShareAccountCollection(Context);
                    // The accounts of every category of the corporation load in one query and are
                    // split per category below.
                    accounts.Load(new Criterion(CorporateEntities.ShareAccount, ShareAccountAttributes.ShareCategoryId, categories.Select(x => x.Id).ToArray(), Criterion.Operators.InList));
                    // Register lines follow the FullName order of the categories.
                    foreach (var categ in categories.OrderBy(x => x.FullName))
                    {
                        var item = new AccountsByCategory();
                        item.AccountIds = accounts.Where(x => x.CategoryId == categ.Id).Select(x => x.Id).ToArray() ;
                        item.Category = categ;
                        // Only DebitAccountId is matched. For example, a transaction that debits
                        // an account of category A and credits one of category B appears only
                        // under A.
                        var line = new RpCapitalRegister(item, trans.Where(x=> item.AccountIds.Contains(x.DebitAccountId)).ToList());
                        // A category without matching transactions gets no line.
                        if (line.Transactions.Any())
                        {
                            data.Add(line);
                        }
                    }
                    
                }
            }
            return data;
        }
 

        /// <summary>
        /// Returns a fixed zero, and no count query is made.
        /// </summary>
        public override long GetCount() => 0;

        public override string DataName => "ShareCapitalRegisters";
    }

    /// <summary>
    /// Pairs one share category with the ids of its accounts for RpCapitalRegister.
    /// </summary>
    public class AccountsByCategory
    {
        public int[] AccountIds { get; set; }
        public ShareCategory Category { get; set; }
    }
}
