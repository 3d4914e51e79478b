/*
 * Builds one RpARMatterSummary per matter, combining receivable transactions, trust amounts,
 * unbilled time-and-expense totals, credit-limit use and the latest client-wide invoice and
 * payment dates. FetchData first loads the client and trust sub-ledger summary up to the end date.
 * It then loads the matching matters in batches, in parallel outside the Demo environment, into a
 * shared ConcurrentDictionary keyed by matter id. Later steps run sequentially: they fill amounts
 * through GetMatterData, which also creates entries for matters seen only in the time-and-expense
 * aging. The result is the dictionary's values as a list.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using OBVATO.Business.Model.Reporting;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Core.BusinessTools.Reporting;
using OBVATO.Core.BusinessTools.Reporting.Model;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.BusinessTools;
using OBVATO.Core.Filter;
using OBVATO.Reporting.BusinessTools;
using OBVATO.Reporting.Resources;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Helpers;
using OBVATO.Utilities.Logging;
using OBVATO.Core.Types;

namespace OBVATO.Reporting.Builder
{
    public class ARMatterSummaryReport : BaseReport, IReportBuilder
    {
        /// <summary>
        /// Backing field for Log, created on first access.
        /// </summary>
        Logger m_logger;

        /// <summary>
        /// As with the other builders, the base receives the unrestricted context from
        /// PermissionManager instead of the caller's context.
        /// </summary>
        public ARMatterSummaryReport(OBVATO.Core.DataObjects.Context context) : base( Singleton<PermissionManager>.Instance.GetUnrestrictedContext( context))
        {
            this.Title = "Finance des dossiers";
        }

        public override int GetReportSystemId()
        {
            return 229;
        }

        public override ReportBuilderParams GetAvailableParams()
        {
            var ret = base.GetAvailableParams();
            ret |= ReportBuilderParams.DateRange;
            ret |= ReportBuilderParams.MatterChoice;

            return ret;
        }

        Logger Log
        {
            get
            {
                if ( m_logger == null)
                    m_logger = Logger.GetLogger( " OBVATO.Reporting.Builder.ARMatterSummaryReport");
                return m_logger;
            }
        }


        public override object FetchData( IJCProgress progress = null, CancellationToken? cancellationToken = null)
        {
            // The start date is cleared so the transaction filter and the subtitle cover
            // everything up to Dates.End.
            this.Dates.Start = null;
            SubTitle = GetDatesString();

            ConcurrentDictionary<int, RpARMatterSummary> data = new ConcurrentDictionary<int, RpARMatterSummary>();
            RpARMatterSummary matterData = null;

            var trans = new SubLedgerTransactionCollection( this.Context);
            var criteria = new Criteria();
            List<SubLedgerTransactionType> trTypes = new List<SubLedgerTransactionType>();
            trTypes.AddRange( BTSubLedgerTransaction.ClientTransactionTypes);
            trTypes.AddRange( BTSubLedgerTransaction.TrustTransactionTypes);

            // Limits transactions to the combined client and trust transaction types, passed as
            // their integer values in one InList criterion.
            criteria.Add(
                new Criterion(
                    LedgerEntity.SubLedgerTransaction,
                    SubLedgerTransactionAttributes.TransType,
                    trTypes.Select( x => (int) x).ToArray(),
                    Criterion.Operators.InList));

            BTCriteria.AddDateRangeCriteria(
                criteria,
                LedgerEntity.SubLedgerTransaction,
                SubLedgerTransactionAttributes.TransDate,
                Dates);
            AddMatterCriteria( criteria, LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.MatterId);

            // LimitDate is set before Load; the loaded collection is then enumerated both for
            // matter ids and for the per-matter amounts below.
            var transData = new ARSummaryReport(this.Context);
            transData.LimitDate = Dates.End;
            transData.Load( criteria);
            var matterIds = transData.Select( x => x.MatterId).Distinct();
            // Distinct matter ids are split into groups of at most 999 so each group becomes one
            // InList query. For example, 2500 ids give groups of 999, 999 and 502, each handled by
            // LoadMatterDataBatch. In Demo the groups run one after another; otherwise
            // Parallel.ForEach runs them concurrently, which is why the shared map is a
            // ConcurrentDictionary.
            var partitionedIds = matterIds.Partition( 999);
            if ( this.Context.Environment == ContextEnvironment.Demo)
            {
                foreach (var ids in partitionedIds)
                {
                    LoadMatterDataBatch( ids, data);
                }
            }
            else
            {
                Parallel.ForEach(
                    partitionedIds,
                    ( ids) =>
                    {
                        LoadMatterDataBatch(
                            ids,
                            data);
                    });
            }

            // Amount fields are overwritten by each item for the matter, while TrustBalance is
            // added to. CAR is the receivable balance: with Invoiced 1000, Credit 0, Other 50,
            // Radiation 0 and Payment 400, CAR is 1000 + 0 + 50 + 0 - 400 = 650.
            foreach ( var item in transData.OfType<ARSummaryReportItem>())
            {
                matterData = GetMatterData( data, item.MatterId);

                matterData.BadDeptProv = item.BadDeptProv;
                matterData.Credit = item.Credit;
                matterData.Invoiced = item.Invoiced;
                matterData.Other = item.Other;
                matterData.Payment = item.Payment;
                matterData.Radiation = item.Radiation;
                matterData.CAR = item.Invoiced + item.Credit + item.Other + item.Radiation - item.Payment;

                matterData.TrustFee = item.TrustFee;
                matterData.TrustSettlement = item.TrustSettlement;
                // TrustBalance starts from whatever the summary already holds and grows by
                // TrustFee plus TrustSettlement for every item of the matter.
                matterData.TrustBalance += item.TrustFee + item.TrustSettlement;

                matterData.LastInvoice = item.LastInvoice;
                matterData.LastPay = item.LastPayment;
            }

            // Shared activity filter built from the chosen matters and the end date; it is copied
            // into two criteria below so outlays and non-outlay activities are aged separately.
            var baseCRiteria = new Criteria();
            baseCRiteria.Add(
                BTActivity.GetTECIndexedActitiyAdditionalCriteria(
                    this.MatterIds,
                    this.Dates.End,
                    this.Context,
                    false,
                    false),
                Criteria.LogicalOperartors.And);

            var tecCrit = new Criteria();
            tecCrit.Add( baseCRiteria, Criteria.LogicalOperartors.And);
            tecCrit.Add(
                new Criterion(
                    EventEntity.ActivityDefinition,
                    ActivityDefinitionAttributes.IsOutlay,
                    true),
                    Criteria.LogicalOperartors.And);

            var outlayAging = BTTEC.GetTECAgingReport(
                TECAgingReportType.Matter,
                this.Dates.End,
                this.Context,
                null,
                null,
                null,
                tecCrit);

            // Outlay aging totals feed both TEC and TECOutlay, and matters not yet in the map are
            // created by GetMatterData.
            foreach ( TECAgingReportItem item in outlayAging)
            {
                matterData = GetMatterData( data, item.MatterId);

                matterData.TEC += item.AgingTotal;
                matterData.TECOutlay += item.AgingTotal;
            }

            var activityCrit = new Criteria();
            activityCrit.Add( baseCRiteria, Criteria.LogicalOperartors.And);
            activityCrit.Add(
                new Criterion(
                    EventEntity.ActivityDefinition,
                    ActivityDefinitionAttributes.IsOutlay,
                    false),
                    Criteria.LogicalOperartors.And);

            var activityAging = BTTEC.GetTECAgingReport(
                TECAgingReportType.Matter,
                this.Dates.End,
                this.Context,
                null,
                null,
                null,
                activityCrit);

            // Non-outlay aging totals feed both TEC and TECFee, so TEC collects both kinds.
            foreach ( TECAgingReportItem item in activityAging)
            {
                matterData = GetMatterData( data, item.MatterId);

                matterData.TEC += item.AgingTotal;
                matterData.TECFee += item.AgingTotal;
            }

            // Credit used is computed only for matters whose credit limit is in use: CAR 650, TEC
            // 200 and TrustFee 100 give 650 + 200 - 100 = 750.
            foreach ( var item in data.Values)
            {
                if (item.HasCreditLimit)
                    item.CreditUsed = item.CAR + item.TEC - item.TrustFee;
             }

            DateTime? newestClientPay = null, newestClientInvoice;

            // For each client, the newest last payment and last invoice across all of that
            // client's matters are found with GetNewest, then copied onto every matter of that
            // client.
            foreach (var client in data.Values.GroupBy(x => x.MatterClientId))
            {
                newestClientPay = null;
                newestClientInvoice = null;

                foreach ( var matter in client)
                {
                    newestClientPay = newestClientPay.GetNewest( matter.LastPay);
                    newestClientInvoice = newestClientInvoice.GetNewest( matter.LastInvoice);
                }

                foreach (var matter in client)
                {
                    matter.LastClientPay = newestClientPay;
                    matter.LastClientInvoice = newestClientInvoice;
                }
            }

            return data.Values.ToList();
        }

        /// <summary>
        /// Runs concurrently for different id groups in the non-Demo path, so its only shared write
        /// is the indexed set on the ConcurrentDictionary. Each loaded matter gets a fresh summary
        /// that replaces any existing entry for that id.
        /// </summary>
        void LoadMatterDataBatch( 
            IEnumerable<int> ids,
            ConcurrentDictionary<int, RpARMatterSummary> data)
        {
            RpARMatterSummary matterData = null;

            var matters = new MatterCollection( this.Context);
            // A null or empty group leaves the collection unloaded, and the related loads below
            // then run on an empty set.
            if ( ids != null && ids.Any())
            {
                matters.Load( 
                    new Criterion(
                        MatterEntity.Matter,
                        StandardAttributes.Id,
                        ids.ToArray(),
                        Criterion.Operators.InList));
            }

            // Classification links, items and definitions are loaded top-down and assigned
            // bottom-up, so each matter receives fully linked classifications.
            var clink =  matters.LoadRelatedClassifications();
            var citem = clink.LoadRelatedClassificationItems();
            var cdef = citem.LoadRelatedClassificationDefs();
            citem.AssignClassificationDefs( cdef);
            clink.AssignClassificationItems( citem);
            matters.AssignClassifications( clink);

            // Intervenors are loaded with their own classifications and then assigned to the
            // matters, followed by the matters' metadata.
            var inter = matters.LoadRelatedIntervenors();
            clink = inter.LoadRelatedClassifications();
            inter.AssignClassifications( clink);
            matters.AssignIntervenors( inter);

            var mdata = matters.LoadRelatedMetaDatas();
            matters.AssignMetaDatas( mdata);

            foreach ( Matter m in matters)
            {
                matterData = new RpARMatterSummary( m);

                var limitInfo = BTMatter.GetCreditLimitInfo( m);
                if ( limitInfo != null)
                {
                    matterData.HasCreditLimit = limitInfo.IsUsedCreditLimit();
                    if (matterData.HasCreditLimit)
                        matterData.CreditLimit = limitInfo.CreditPriceLimit.GetValueOrDefault();
                }
                data[m.Id] = matterData;
            }
        }

        /// <summary>
        /// Returns the summary for a matter id, creating and storing one built from the id and
        /// context when absent, with its credit limit set the same way as in LoadMatterDataBatch.
        /// The lookup and insert are separate steps, and the method is called only from the
        /// sequential loops in FetchData.
        /// </summary>
        RpARMatterSummary GetMatterData(
            ConcurrentDictionary<int, RpARMatterSummary> data,
            int matterId)
        {
            RpARMatterSummary ret = null;

            if (!data.TryGetValue( matterId, out ret))
            {
                ret = new RpARMatterSummary( matterId, Context);
                var limitInfo = BTMatter.GetCreditLimitInfo( matterId, this.Context);
                if ( limitInfo != null)
                {
                    ret.HasCreditLimit = limitInfo.IsUsedCreditLimit();
                    if ( ret.HasCreditLimit)
                        ret.CreditLimit = limitInfo.CreditPriceLimit.GetValueOrDefault();
                }
                data[matterId] = ret;
            }

            return ret;
        }

        public override long GetCount()
        {
            return 0;
        }

        public override string DataName { get { return "Data"; } }
    }
}
