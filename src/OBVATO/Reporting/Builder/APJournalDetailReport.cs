/*
 * Builds a detailed supplier journal: it loads sub-ledger transactions whose type is one of the
 * supplier transaction types and turns each supplier transaction into a report row. The rows are
 * chosen in one of two ways. When there are explicit transaction IDs, whether set directly,
 * restored from saved parameters or resolved from the report's Criteria, the report filters by
 * those IDs. Otherwise it uses the report's date range and matter filters. GetReportParams and
 * SetReportParams save and restore the IDs, matters and dates so the report can be regenerated,
 * and FetchData reads them when it builds the query.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Core.DocGenerator.BusinessTools;
using OBVATO.Utilities;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Utilities.Helpers;


namespace OBVATO.Reporting.Builder
{
    // Rapport Journal détaillé dépôts fournisseur
    public class APJournalDetailReport : BaseReport, IReportBuilder
    {
        /// <summary>
        /// The base report is built with the context returned by
        /// PermissionManager.GetUnrestrictedContext instead of the one passed in.
        /// </summary>
        public APJournalDetailReport(OBVATO.Core.DataObjects.Context context) : base(Singleton<PermissionManager>.Instance.GetUnrestrictedContext(context))
        {
            Title = "Journal detaillé";
            SubTitle = "";
        }

        /// <summary>
        /// Chains to the other constructor for the title and context, then fixes the transactions
        /// to report; a non-null ObjectIds makes FetchData filter by ID instead of by dates and
        /// matters.
        /// </summary>
        public APJournalDetailReport(OBVATO.Core.DataObjects.Context context, IEnumerable<int> ids) : this(context)
        {
            ObjectIds = ids;
        }
        #region Override Surchargers

        public override int GetReportSystemId()
        {
            return OBVATO.Classes.ReportSystemIds.APJournalDetail;
        }
        public override int GetParentSystemId()
        {
            // Ties this detail report to the supplier journal summary report as its parent.
            return OBVATO.Classes.ReportSystemIds.APJournalSummary;
        }
        /// <summary>
        /// Retourne les paramètres autorisés pour ce type de rapport
        /// </summary>
        public override ReportBuilderParams GetAvailableParams()
        {
            return base.GetAvailableParams();
        }
        /// <summary>
        /// Retourne les paramètres du rapport à enregistrer pour une éventuelle régénération du rapport.
        /// </summary>
        /// <param name="context"></param>
        private IEnumerable<int> m_ObjectIds;
        public IEnumerable<int>  ObjectIds
        {
            get
            {
                return m_ObjectIds; ;
            }
            set
            {
                if (m_ObjectIds != value)
                {
                    m_ObjectIds = value;
                }
            }

        }
        /// <summary>
        /// IDs and matters are stored only when non-empty and dates only when a range exists, so
        /// otherwise those fields keep whatever the base method put in them.
        /// </summary>
        public override ReportParams GetReportParams(Context context)
        {
            ReportParams rp = base.GetReportParams(context);
            if (ObjectIds != null && ObjectIds.Any())
            {
                rp.Ids = ObjectIds.ToArray();
            }
            if (MatterIds != null && MatterIds.Any())
            {
                rp.MatterIds = MatterIds;
            }
            if (Dates != null)
            {
                rp.StartDate = Dates.Start;
                rp.EndDate = Dates.End;
            }
            return rp;
        }

        public override void SetReportParams(ReportParams reportParams)
        {
            
            // Base parameters are applied first; the IDs and matters below overwrite them only
            // when the saved lists are non-empty, so null or empty lists keep the current values.
            base.SetReportParams(reportParams);
            if (reportParams.Ids != null && reportParams.Ids.Any())
                ObjectIds = reportParams.Ids;

            if (reportParams.MatterIds != null && reportParams.MatterIds.Any())
                MatterIds = reportParams.MatterIds;
            
        }
    /// <summary>
        /// Retourne la source de données du rapport
        /// </summary>
        public override object FetchData(OBVATO.Core.Types.IJCProgress progress = null, CancellationToken? cancellationToken = null)
        {
            // A subtitle set beforehand is kept; otherwise the date range text is used.
            if (string.IsNullOrEmpty(SubTitle))
                SubTitle = GetDatesString();

            List<RpAPJournalDetail> detail = new List<RpAPJournalDetail>();


            SubLedgerTransactionCollection tranCol = new SubLedgerTransactionCollection(Context);
            Criteria critFilter = new Criteria();

            // on a AP Trust Adatta universe us supplier payment : 
            critFilter.Add(new Criterion(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.TransType,
                                               BTSubLedgerTransaction.SupplierTransactionTypes, 
                                               Criterion.Operators.In));


            // When Criteria is set, it replaces any IDs given earlier; an empty Criteria yields
            // null, which sends the query down the date and matter path.
            if (Criteria != null)
            {
                ObjectIds = GetObjectIdsFromCriteria();
            }

            // Only one of the two filter modes is used: without IDs the date range and matter
            // restrictions apply, while with IDs only the ID list, plus the transaction type
            // filter, narrows the load and dates and matters are ignored.
            if (ObjectIds == null)
            {
                AddDateRangeCriteria(critFilter, LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.TransDate);
                AddMatterCriteria(critFilter, LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.MatterId);
            }
            else
            {
                critFilter.Add(new Criterion(LedgerEntity.SubLedgerTransaction, StandardAttributes.Id,
                                                   ObjectIds.ToArray(),
                                                   Criterion.Operators.In));
            }

            tranCol.Load(critFilter);

            // The loaded collection can hold other sub-ledger transaction kinds; only
            // SupplierTransaction instances become rows, in ascending Id order.
            foreach (SupplierTransaction tr in tranCol.OfType<SupplierTransaction>().OrderBy(x=>x.Id))
            {
                detail.Add(new RpAPJournalDetail(tr));

            }

            return detail;
        }

        /// <summary>
        /// Resolves the report's Criteria into transaction IDs through the indexed sub-ledger
        /// collection; returns null when there are no criteria so FetchData falls back to the date
        /// and matter filters.
        /// </summary>
        IEnumerable<int> GetObjectIdsFromCriteria()
        {
            if (Criteria == null || Criteria.Count == 0)
                return null;
            IndexedSubLedgerTransactionCollection col = new IndexedSubLedgerTransactionCollection(Context, null);
            return col.GetIds(StandardAttributes.Id, Criteria, true);
        }


        #endregion
        /// <summary>
        /// Returns 0 without querying anything.
        /// </summary>
        public override long GetCount()
        {
            return 0;

        }
        /// <summary>
        /// libelle des datas pour la préparation du rapport
        /// </summary>
        public override string DataName
        {
            get
            {
                return "Transactions";
            }
        }
    }
}
