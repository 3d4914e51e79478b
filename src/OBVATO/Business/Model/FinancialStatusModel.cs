/*
 * Computes a client's or matter's credit position, in money and in hours, from its configured
 * credit limits and its recorded activity. Limits come from the overridable GetCreditLimitInfo:
 * the base class reads them from the client, and MatterFinancialStatusModel reads them from one
 * matter. Usage figures are built from the matter ids given to the constructor, through ledger
 * computations and two lazily loaded aggregates. When no limit info is found, every used and
 * available figure is zero.
 */
using OBVATO.Core.BusinessTools;
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Utilities;
using OBVATO.Utilities.StringResource;
using System;
using System.Collections.Generic;

namespace OBVATO.Business.Model
{
    /// <summary>
    /// Holds a set of matters, an optional client and a context; the derived credit figures below
    /// depend on all three.
    /// </summary>
    public class FinancialStatusModel : JCBaseModel
    {
        private int[] m_MatterIds;
        private Intervenor m_Client;
        private DateTime? m_SummaryDate;
        private FinancialSummaryModel m_FinancialSummary;
        private CreditLimitInfoModel m_CreditLimitInfo;
        private TECAggregate m_ActivitiesAggregate;
        private SubLedgerDistributionAggregate m_SubLedgerDistributionAggregate;

        /// <summary>
        /// The client is optional, but the base GetCreditLimitInfo returns null without one, so
        /// every credit figure on this instance is zero.
        /// </summary>
        public FinancialStatusModel(int[] matterIds, Context context, Intervenor client = null)
        {
            Context = context;
            m_MatterIds = matterIds;
            m_Client = client;
        }
        public CreditLimitInfoModel CreditLimitInfo
        {
            get
            {
                // Only a non-null result is cached, so when no limit exists GetCreditLimitInfo
                // runs again on every read.
                if (m_CreditLimitInfo == null)
                {
                    m_CreditLimitInfo = GetCreditLimitInfo();
                }
                return m_CreditLimitInfo;
            }
        }
        /// <summary>
        /// Activities for all matter ids are loaded once on first read and reused by UsedTime.
        /// </summary>
        public TECAggregate ActivitiesAggregate
        {
            get
            {
                if (m_ActivitiesAggregate == null)
                {
                    m_ActivitiesAggregate = new TECAggregate(Context);
                    // Passes a fixed far-future date along with the matter ids and two flags to
                    // build the activity criteria.
                    m_ActivitiesAggregate.Load(BTActivity.GetTECIndexedActitiyAdditionalCriteria(m_MatterIds, new DateTime(2299, 1, 1), Context, true, false));
                }
                return m_ActivitiesAggregate;
            }
        }
        public SubLedgerDistributionAggregate SubLedgerDistributionAggregate
        {
            get
            {
                if (m_SubLedgerDistributionAggregate == null)
                {
                    m_SubLedgerDistributionAggregate = new SubLedgerDistributionAggregate(Context);
                    // Loads the sub-ledger transactions whose standard matter id is one of the
                    // model's matter ids.
                    m_SubLedgerDistributionAggregate.Load(CriteriaOperators.In(IndexedDataEntity.SUBLEDGERTRANS, IndexedSubLedgerTransactionAttributes.StandardMatterInfoId, m_MatterIds));
                }
                return m_SubLedgerDistributionAggregate;
            }
        }
        #region Public Public Properties

        /// <summary>
        /// Each limit reads as 0 when there is no limit info or when the value itself is null.
        /// </summary>
        public decimal CreditPriceLimit => CreditLimitInfo?.CreditPriceLimit ?? 0;
        public decimal CreditPriceBlocking => CreditLimitInfo?.CreditPriceBlocking ?? 0;
        public decimal CreditTimeLimit => CreditLimitInfo?.CreditTimeLimit ?? 0;
        public decimal CreditTimeBlocking => CreditLimitInfo?.CreditTimeBlocking ?? 0;

        /// <summary>
        /// Computed again on each read with no caching. The result is receivable plus TEC total
        /// minus the trust fee; for example, 1000 + 500 − 200 gives 1300.
        /// </summary>
        public decimal UsedCredit
        {
            get
            {
                if(CreditLimitInfo == null)
                {
                    return 0;
                }

                // Uses the same far-future date as the activity aggregate, for both the TEC and
                // the receivable computation.
                var summary = BTFinancial.ComputeTEC(m_MatterIds, Context, new DateTime(2299, 1, 1));
                var receivable = BTFinancial.ComputeReceivable(m_MatterIds, Context, new DateTime(2299, 1, 1));
                var trust = BTFinancial.ComputeTrustSummary(m_MatterIds, Context);
                return receivable + summary.Total - trust.Fee;
            }
        }
        /// <summary>
        /// Is 0 when there is no price limit, and otherwise the limit minus UsedCredit; for
        /// example, a 5000 limit with 1300 used gives 3700. The result can be negative.
        /// </summary>
        public decimal? AvailableCredit => (CreditLimitInfo != null && CreditLimitInfo.CreditPriceLimit != null) ? CreditLimitInfo.CreditPriceLimit.Value - UsedCredit : 0;

        /// <summary>
        /// Is true when nothing is left, when the credit is overdrawn, or when no limit is set,
        /// because each of those yields 0 or less.
        /// </summary>
        public bool HideAvailableCredit => AvailableCredit.GetValueOrDefault() <= 0;

        public decimal UsedTime
        {
            get
            {
                if (CreditLimitInfo == null)
                {
                    return 0;
                }
                // Adds the real time of loaded activities to the hours already billed through
                // sub-ledger distributions.
                return ActivitiesAggregate.SumRealTime + SubLedgerDistributionAggregate.SumBilledHour;
            }
        }

        /// <summary>
        /// Mirrors AvailableCredit for hours: the time limit minus UsedTime, or 0 when no time
        /// limit exists.
        /// </summary>
        public decimal? AvailableTime => (CreditLimitInfo != null && CreditLimitInfo.CreditTimeLimit != null) ? CreditLimitInfo.CreditTimeLimit.Value - UsedTime : 0;

        public bool HideAvailableTime => AvailableTime.GetValueOrDefault() <= 0;

        #endregion

        /// <summary>
        /// Looks up the client's business object through its actor and wraps its credit limit info;
        /// returns null when no client was given.
        /// </summary>
        protected virtual CreditLimitInfoModel GetCreditLimitInfo()
        {
            if (Client == null) return null;
            var interveanor = BTActor.GetClientBO(Client.Actor);
            return new CreditLimitInfoModel(interveanor.CreditLimitInfo, Context);
        }

        public Context Context { get; protected set; }
        public int[] MatterIds
        {
            get { return m_MatterIds; }
        }
        public Intervenor Client => m_Client;
    }

    /// <summary>
    /// Scopes the status to a single matter and takes its limits from that matter rather than from
    /// a client.
    /// </summary>
    public class MatterFinancialStatusModel : FinancialStatusModel
    {
        int m_MatterId;
        public MatterFinancialStatusModel(int matterId, Context context) : base(new int[] { matterId }, context)
        {
            m_MatterId = matterId;
        }
        /// <summary>
        /// Returns null when the matter has no credit limit, which makes all derived figures zero.
        /// </summary>
        protected override CreditLimitInfoModel GetCreditLimitInfo()
        {
            var limit = BTMatter.GetCreditLimitInfo(m_MatterId, Context);
            if (limit != null)
                return new CreditLimitInfoModel(limit, Context);
            return null;
        }
    }
}
