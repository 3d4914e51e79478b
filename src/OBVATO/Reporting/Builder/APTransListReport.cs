/*
 * Builds a supplier transaction list: it loads supplier-type sub-ledger transactions, wraps each
 * supplier transaction as a list item, then fills in a running total of the normalized amounts for
 * each matter. Transactions are chosen by explicit IDs when they exist, whether given to a
 * constructor, restored by SetReportParams or resolved from Criteria. Otherwise the report's date
 * range decides. The matter filter and the transaction type filter apply in both cases.
 * GetReportParams and SetReportParams carry the IDs, matters and dates needed to regenerate the
 * report.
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
    // Rapport Détail des transactions - Comptes fournisseurs
    public class APTransListReport : BaseReport, IReportBuilder
    {
        /// <summary>
        /// This constructor sets no title, subtitle or dates.
        /// </summary>
        public APTransListReport(OBVATO.Core.DataObjects.Context context) : base(context)
        {
        }


        /// <summary>
        /// The range given here is what FetchData applies to TransDate when no IDs are set.
        /// </summary>
        public APTransListReport(OBVATO.Core.DataObjects.Context context, DateRange range) : base(context)
        {
            Dates = range;
            Title = "Détail des transactions - Comptes fournisseurs";
            SubTitle = "";
        }

        /// <summary>
        /// Setting IDs makes FetchData filter by transaction ID instead of by date.
        /// </summary>
        public APTransListReport(OBVATO.Core.DataObjects.Context context, IEnumerable<int> ids) : base(context)
        {
            ObjectIds = ids;
            Title = "Détail des transactions - Comptes clients et fidéicommis";
            SubTitle = "";
        }

        #region Override Surchargers

        public override int GetReportSystemId()
        {
            return OBVATO.Classes.ReportSystemIds.APTransactionList;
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
        /// IDs and matters are written only when non-empty and dates only when a range exists;
        /// otherwise the fields keep what the base method set.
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
            
            // Base parameters first; IDs and matters then overwrite them only when the saved lists
            // are non-empty.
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
            // The subtitle is always rebuilt from the dates, replacing any value set earlier.
            SubTitle = GetDatesString();
            
            List<RpAPTransListItem> detail = new List<RpAPTransListItem>();
            SubLedgerTransactionCollection tranCol = new SubLedgerTransactionCollection(Context);
            Criteria critFilter = new Criteria();

          

        
            // A set Criteria replaces any earlier IDs; an empty one yields null and so switches to
            // the date filter.
            if (Criteria != null )
            {
                ObjectIds = GetObjectIdsFromCriteria();
            }
            // The date bounds are applied to the transaction's TransDate, and only when no IDs are
            // set; with IDs the date range is ignored.
            if (ObjectIds== null)
            {
                // Filtre des dates sur SearchDate dans le cas des groupes, la recherche de date peut être à une date autre que la date de transaction sur l'item (ex. Groupe balance fin d'exercice de plusieurs transactions de dates différentes)
                BTCriteria.AddDateRangeCriteria(critFilter, LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.TransDate, Dates);
            }
            else
            {
                critFilter.Add(new Criterion(LedgerEntity.SubLedgerTransaction, StandardAttributes.Id,
                                                   ObjectIds.ToArray(),
                                                   Criterion.Operators.In));
            }

            // on a AP Trust Adatta universe us supplier payment : 
            critFilter.Add(new Criterion(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.TransType,
                                               BTSubLedgerTransaction.SupplierTransactionTypes, 
                                               Criterion.Operators.In));

            // The matter restriction is added whichever branch ran above, so it also narrows an
            // explicit ID list.
            AddMatterCriteria(critFilter, LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.MatterId);

            tranCol.Load(critFilter);

            // Rows are created in ascending Id order; transactions that are not
            // SupplierTransaction are skipped.
            foreach (SubLedgerTransaction tr in tranCol.OrderBy(x=>x.Id))
            {
                if( tr is SupplierTransaction)
                    detail.Add(new RpAPTransListItem((SupplierTransaction)tr));

            }
            // Running totals are filled only after every row exists, because each matter's total
            // spans all of that matter's rows.
            FetchSumRunningSummaryCAP(detail);
            return detail;
        }
        IEnumerable<int> GetObjectIdsFromCriteria()
        {
            if (Criteria == null || Criteria.Count == 0)
                return null;
            IndexedSubLedgerTransactionCollection col = new IndexedSubLedgerTransactionCollection(Context, null);
            return col.GetIds(StandardAttributes.Id, Criteria, true);
        }
        /// <summary>
        /// For each matter, walks its rows by transaction date, then by transaction ID for ties,
        /// and stores in each row the cumulative sum of Normalized up to and including that row.
        /// The list keeps its Id order; only Normalized_SumRunning changes. Example: one matter
        /// whose rows, in date order, hold 100, -30 and 50 gets running sums 100, 70 and 120. Every
        /// row needs a non-null Matter for the grouping.
        /// </summary>
        private void FetchSumRunningSummaryCAP(List<RpAPTransListItem> data)
        {
            foreach (var itemGrp in data.GroupBy(x => x.Matter.MatterId))
            {
                // The total restarts at zero for each matter.
                decimal total = 0;
                foreach (RpAPTransListItem line in itemGrp.OrderBy(x => x.TransactionTransDate).ThenBy(x => x.TransactionId))
                {
                    line.Normalized_SumRunning = line.Normalized + total;
                    total = line.Normalized_SumRunning;
                }
            }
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
