/*
 * Builds the data for a trust conciliation report from a conciliation id or from a conciliation
 * object that is already loaded. Unlike the G/L version, it sets the report date range from the
 * conciliation's start and end dates in the constructor. FetchData only rebuilds the subtitle from
 * the current Dates and wraps the conciliation in RpTrustConciliation. The private Conciliation
 * property loads the object by ConciliationId the first time it is read when none was given.
 */
using OBVATO.Utilities.Logging;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.BusinessTools;
using OBVATO.Utilities;
using OBVATO.Core.Types;
using System.Threading;

namespace OBVATO.Reporting.Builder
{
    public class TrustConciliationReport : BaseReport, IReportBuilder
    {

        private GLConciliation m_Conciliation;

        private int m_ConciliationId;

        public TrustConciliationReport(Context context) : this(context, 0)
        {
        }

        public TrustConciliationReport(Context context, int id) : base(context)
        {
            ConciliationId = id;
            Title = "Conciliation";

            // Reading Conciliation here triggers the lazy load, so the conciliation is fetched at
            // construction time.
            if (id > 0)
            {
                Dates = new OBVATO.Utilities.Helpers.DateRange(Conciliation.StartDate, Conciliation.EndDate);
            }
        }


        public TrustConciliationReport(GLConciliation conciliation) : base(conciliation.Context)
        {
            Conciliation = conciliation;
            ConciliationId = conciliation.Id;
            Title = "Conciliation";

            if (Conciliation != null)
            {
                Dates = new OBVATO.Utilities.Helpers.DateRange(Conciliation.StartDate, Conciliation.EndDate);
                // The subtitle set here is computed again in FetchData, so a later change to Dates
                // shows in the subtitle but not in the conciliation data.
                SubTitle = GetDatesString();
            }
        }

        public override int GetReportSystemId()
        {
            return Classes.ReportSystemIds.TrustConciliation;
        }


        public override object FetchData(IJCProgress progress = null, CancellationToken? cancellationToken = null)
        {
            SubTitle = GetDatesString();

            RpTrustConciliation report = new RpTrustConciliation(Conciliation);

            return report;
        }

        public override long GetCount()
        {
            return 0;
        }

        public override string DataName { get { return "Conciliation"; } }

        /// <summary>
        /// When Create returns null, the field stays null and every read tries the load again.
        /// </summary>
        private GLConciliation Conciliation { get { if (m_Conciliation == null) { m_Conciliation = Singleton<GLConciliationCreator>.Instance.Create(ConciliationId, Context); } return m_Conciliation; } set { m_Conciliation = value; } }

        public int ConciliationId { get { return m_ConciliationId; } set { if (m_ConciliationId != value) { m_ConciliationId = value; } } }
    }
}
