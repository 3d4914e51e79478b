/*
 * Lists client trust assets for a report, optionally limited to chosen matters and to an explicit
 * set of asset ids. Assets are read in pages of 1000, sorted by matter and then by id. For each
 * page, the related transactions with their actors and the matters with their intervenors,
 * classifications and metadata are loaded in bulk and attached to the assets. Each asset is then
 * wrapped in RpTrustAsset. The loop stops at the first empty page, and the collected list is the
 * report data.
 */
using System.Collections.Generic;
using System.Linq;
using OBVATO.Utilities.Logging;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.BusinessTools;
using OBVATO.Core.BusinessTools;
using OBVATO.Utilities;
using OBVATO.Core.Types;
using System.Threading;
using OBVATO.Core.Filter;

namespace OBVATO.Reporting.Builder
{
    public class TrustAssetReport : BaseReport, IReportBuilder
    {
        /// <summary>
        /// The setter stores null for an empty array, so a null check is enough to tell whether a
        /// selection exists.
        /// </summary>
        private int[] m_SelectionIds;
        private Logger m_logger = null;

        public TrustAssetReport(Context context) : base(context)
        {
            Title = "Journal des biens en fidéicommis";
            SubTitle = "";
        }


        public override int GetReportSystemId()
        {
            return Classes.ReportSystemIds.TrustAssetJournal;

        }

        public override ReportBuilderParams GetAvailableParams()
        {
            return base.GetAvailableParams() | ReportBuilderParams.MatterChoice;
        }



        public override object FetchData(IJCProgress progress = null, CancellationToken? cancellationToken = null)
        {
            List<RpTrustAsset> rpAccount = new List<RpTrustAsset>();

            Criteria mainCriteria = null;

            // AddMatterCriteria is only called when matters were chosen; otherwise the criteria
            // stay null and every asset is a candidate.
            if (MatterIds != null)
            {
                mainCriteria = new Criteria();
                AddMatterCriteria(mainCriteria, LedgerEntity.ClientAsset, ClientAssetAttributes.MatterId);
            }

            // Add Selection

            if (SelectionIds != null && SelectionIds.Length > 0)
            {
                if (mainCriteria == null)
                {
                    mainCriteria = new Criteria();
                }

                // The id filter is combined with And, so when both filters are set, an asset must
                // match a chosen matter and be in the selection.
                mainCriteria.Add(new Criterion(LedgerEntity.ClientAsset, StandardAttributes.Id, SelectionIds, Criterion.Operators.IsIn), Criteria.LogicalOperartors.And);
            }

            // Make sure that all transactions are include
            bool havingData = true;
            uint startIndex = 0;
            uint maxreturn = 1000;

            while (havingData)
            {
                ClientAssetCollection assets = new ClientAssetCollection(Context);
                // The sort by matter and then by unique id gives a fixed order, so consecutive
                // pages neither overlap nor skip rows.
                assets.SortDescriptor.Add(LedgerEntity.ClientAsset, ClientAssetAttributes.MatterId, SortOrder.Ascending);
                assets.SortDescriptor.Add(LedgerEntity.ClientAsset, StandardAttributes.Id, SortOrder.Ascending);
                assets.Load(mainCriteria, startIndex, maxreturn);
                // The index advances before the result is checked, so the loop always ends with
                // one extra query that returns no rows.
                startIndex += maxreturn;

                if (assets.Any())
                {
                    // Preload Transaction and Matters
                    ClientAssetTransactionCollection transactions = assets.LoadTransactions();
                    ActorCollection others = transactions.LoadRelatedActors();
                    // Actors are attached to the transactions before the transactions are attached
                    // to the assets, so each asset gets transactions that are already complete.
                    transactions.AssignActors(others);

                    assets.AssignTransactions(transactions);

                    // Preload Intervenors, meta data and classifications
                    MatterCollection matters = assets.LoadMatters();
                    IntervenorCollection intervenors = matters.LoadRelatedIntervenors();
                    ClassificationItemLinkCollection ci = intervenors.LoadRelatedClassifications();
                    // Classifications go onto the intervenors, and intervenors and metadata go
                    // onto the matters, before the matters are attached to the assets.
                    intervenors.AssignClassifications(ci);
                    matters.AssignIntervenors(intervenors);

                    MetaDataCollection metadata = matters.LoadRelatedMetaDatas();
                    matters.AssignMetaDatas(metadata);

                    assets.AssignMatters(matters);

                    rpAccount.AddRange(assets.Select(x => new RpTrustAsset(x)));
                }
                else
                {
                    havingData = false;
                }
            }
            return rpAccount;


        }

        public override long GetCount()
        {
            return 0;
        }

        public override string DataName { get { return "Asset"; } }

        public int[] SelectionIds { get { return m_SelectionIds; } set { if (value != null && value.Any()) m_SelectionIds = value; else m_SelectionIds = null; } }

        /// <summary>
        /// The logger is created on first use and then reused.
        /// </summary>
        private OBVATO.Utilities.Logging.Logger Log { get { if (m_logger == null) m_logger = OBVATO.Utilities.Logging.Logger.GetLogger("TrustAssetReport"); return m_logger; } }
    }
}
