/*
 * Wraps the Quebec incorporation object given to the constructor in an RpIncorporationQC for the
 * preview report. FetchData loads nothing of its own, and GetCount reports one record.
 */
using OBVATO.SYRANOR;
using OBVATO.Core;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.BusinessTools;
using OBVATO.Core.Filter;
using OBVATO.Core.Reporting;
using OBVATO.Core.Types;
using OBVATO.Utilities.Helpers;
using System.Threading;

namespace OBVATO.Reporting.Builder
{
    public class IncorporationQcReport : BaseReport, IReportBuilder
    {
        private JCCRACQuebecIncorporation m_Incorpo = null;
        /// <summary>
        /// Chains with a null incorporation, so FetchData then wraps null.
        /// </summary>
        public IncorporationQcReport(Context context) : this(context, null)
        {
            Title = "Aperçu de l'incorporation";
            SubTitle = "";
        }
        public IncorporationQcReport(Context context, JCCRACQuebecIncorporation incorpo) : base(context)
        {
            Title = "Aperçu de l'incorporation";
            SubTitle = "";
            m_Incorpo = incorpo;
        }
        #region Methods
        /// <summary>
        /// Fixed identifier that this builder reports.
        /// </summary>
        public override int GetReportSystemId()
        {
            return 601;
        }

        #endregion

        #region ReportBuilder Implementation

        public override object FetchData(IJCProgress progress = null, CancellationToken? cancellationToken = null)
        {
            // Builds a new wrapper on each call from the stored incorporation.
            return new RpIncorporationQC(m_Incorpo);
        }

        public override long GetCount() => 1;

        public override string DataName => "Incorporation";
        #endregion
    }
}
