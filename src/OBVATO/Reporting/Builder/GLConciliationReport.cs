/*
 * Builds the data for a G/L conciliation report, either from a conciliation id or from a
 * conciliation object that is already loaded. The private Conciliation property loads the object
 * by ConciliationId the first time it is read when none was given. FetchData takes the report date
 * range from the conciliation's start and end dates, builds the subtitle from that range, and
 * wraps the conciliation in RpGLConciliation.
 */
using OBVATO.Utilities.Logging;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.BusinessTools;
using OBVATO.Utilities;
using OBVATO.Core.Types;
using System.Threading;

namespace OBVATO.Reporting.Builder
{
    public class GLConciliationReport : BaseReport,IReportBuilder
    {

        private GLConciliation m_Conciliation;

        private int m_ConciliationId;

        public GLConciliationReport(Context context) : this(context,0)
        {
        }

        public GLConciliationReport(Context context,int id) : base(context)
        {
            ConciliationId= id;
            Title = "Conciliation";
        }

        /// <summary>
        /// The conciliation must not be null, because its Context is read for the base constructor.
        /// </summary>
        public GLConciliationReport(GLConciliation conciliation) : base(conciliation.Context)
        {
            Conciliation = conciliation;
            ConciliationId = conciliation.Id;
            Title = "Conciliation";
        }

        public override int GetReportSystemId()
        {
            return Classes.ReportSystemIds.GLConciliation;
        }


        public override object FetchData(IJCProgress progress = null, CancellationToken? cancellationToken = null)
        {
            if (Conciliation != null)
            {
                // Dates must be set before GetDatesString so the subtitle shows the conciliation
                // period. If no conciliation can be loaded, whatever range was set earlier is
                // used.
                Dates = new OBVATO.Utilities.Helpers.DateRange(Conciliation.StartDate, Conciliation.EndDate);
            }
            SubTitle = GetDatesString();

            RpGLConciliation report = new RpGLConciliation(Conciliation);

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
        private GLConciliation Conciliation { get { if (m_Conciliation==null) { m_Conciliation = Singleton<GLConciliationCreator>.Instance.Create(ConciliationId, Context); } return m_Conciliation; } set { m_Conciliation = value; } }

        public int ConciliationId { get { return m_ConciliationId; } set { if (m_ConciliationId != value){ m_ConciliationId = value; } } }
    }
}
