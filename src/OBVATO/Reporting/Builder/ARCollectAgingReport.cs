/*
 * Produces an aging report through ARAgingReport, limited to matters that have completed
 * activities carrying the collection legal file classification code. FetchData first collects
 * those matter IDs from the indexed activities, within the already chosen matters if there are
 * any. It then puts them in MatterIds for the inherited aging fetch and restores the original
 * matters afterwards. GetMatterAging builds each matter's row with the trust advance fee and any
 * credit limit in use.
 */
using OBVATO.Core.BusinessTools;
using OBVATO.Core;
using OBVATO.Core.DataObjects;
using OBVATO.Core.MetaData;
using OBVATO.Reporting.Resources;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using OBVATO.Core.Filter;
using OBVATO.Utilities;
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Business.Model.Enums;

namespace OBVATO.Reporting.Builder
{
    public class ARCollectAgingReport : ARAgingReport
    {
        /// <summary>
        /// The base report gets the context returned by PermissionManager.GetUnrestrictedContext
        /// instead of the one passed in.
        /// </summary>
        public ARCollectAgingReport(Context context) : base(Singleton<PermissionManager>.Instance.GetUnrestrictedContext(context))
        {
            Title = JCReportingStrings.ARAgingReportModalTitle;
        }

        public override int GetReportSystemId()
        {
            return OBVATO.Classes.ReportSystemIds.ARCollectionList;
        }

        public override Core.DocGenerator.BusinessTools.ReportBuilderParams GetAvailableParams()
        {
            // Adds the end date and employee choice parameters to those the base aging report
            // offers.
            return base.GetAvailableParams() | Core.DocGenerator.BusinessTools.ReportBuilderParams.DateEnd | Core.DocGenerator.BusinessTools.ReportBuilderParams.EmployeeChoice;
        }
        public override object FetchData(Core.Types.IJCProgress progress = null, CancellationToken? cancellationToken = null)
        {
            // The current matter selection is kept so it can restrict the activity search and be
            // restored after the base fetch.
            int[] presetMatterIds = MatterIds;


            ActivityCollection actCol = new ActivityCollection(Context);
            IndexedActivityCollection iaCol = new IndexedActivityCollection(Context);

            Criteria critFilter = new Criteria();
            // With no preset matters, the activity search covers all matters.
            if (presetMatterIds != null && presetMatterIds.Any())
            {
                critFilter.Add(new Criterion(IndexedDataEntity.Activity, IndexedActivityAttributes.MatterId,
                                                    presetMatterIds,
                                                    Criterion.Operators.In));
            }

            critFilter.Add(new Criterion(ListEntity.ClassificationItem, ClassificationItemAttributes.Code,
                                              (int)TimeClassesCodes.CollectionLegalFile, Criterion.Operators.Equal, "code_type_classification"));

            critFilter.Add(new Criterion(IndexedDataEntity.Activity, IndexedActivityAttributes.IsCompleted,
                                               true, Criterion.Operators.Equal));

            // Activities are read in ascending start time order.
            iaCol.SortDescriptor.Add(IndexedDataEntity.Activity, IndexedActivityAttributes.StartTime, SortOrder.Ascending);

            // The matters found replace MatterIds for the duration of the base fetch below.
            MatterIds  = iaCol.GetIds(IndexedActivityAttributes.MatterId, critFilter, true).ToArray();
            // When no matter qualifies, an empty aging result is returned and the base fetch is
            // skipped.
            if (MatterIds == null || MatterIds.Count() == 0)
            {
                return new RpARMatterAging();
            }
            var result = base.FetchData(progress, null);
            // Puts back the matter selection saved at the start.
            MatterIds = presetMatterIds;
            return result;
        }

        public override string DataName
        {
            get
            {
                return "Transactions";
            }
        }

        override protected RpARMatterAgingItem GetMatterAging(Matter m)
        {
            RpARMatterCollectAgingItem mai = new RpARMatterCollectAgingItem(m);
            // The advance fee is the Fee of a trust summary computed for this single matter.
            mai.AdvanceFee =BTFinancial.ComputeTrustSummary(new int[] { m.Id }, Context, null).Fee;

            CreditLimitInfo creditLimitInfo = BTMatter.GetCreditLimitInfo(m);
            // A matter without credit limit information keeps the item's default values;
            // CreditLimit is set only when the limit is in use, and a missing price limit becomes
            // 0.
            if (creditLimitInfo!=null)
            {
                mai.HasCreditLimit = creditLimitInfo.IsUsedCreditLimit();
                if (mai.HasCreditLimit)
                    mai.CreditLimit = creditLimitInfo.CreditPriceLimit.GetValueOrDefault();
            }
            return mai;
        }

    }
}
