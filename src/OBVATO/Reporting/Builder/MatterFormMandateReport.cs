/*
 * Produces the mandate data for one matter as an RpMatterFormMandate. The matter comes from the
 * constructor, or from MatterIds when exactly one matter is selected.
 */
using OBVATO.Core;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DataObjects.Transformer;
using OBVATO.Core.DocGenerator.BusinessTools;
using OBVATO.Core.Filter;
using OBVATO.Core.Reporting;
using OBVATO.Core.Types;
using OBVATO.Utilities;
using System.Threading;

namespace OBVATO.Reporting.Builder
{
    public class MatterFormMandateReport : BaseReport, IReportBuilder
    {
        private int m_MatterId;

        #region Constructor

        public MatterFormMandateReport(int matterId, Context context) : base(context)
        {
            Title = "";
            SubTitle = "";
            m_MatterId = matterId;
        }

        /// <summary>
        /// Leaves the matter id at 0 until FetchData finds a single selected matter.
        /// </summary>
        public MatterFormMandateReport(Context context) : base(context)
        {
            Title = "";
            SubTitle = "";
        }

        #endregion

        #region ReportBuilder Overrides및GridReport

        public override int GetReportSystemId()
        {
            return 403;

        }
        public override ReportBuilderParams GetAvailableParams() => base.GetAvailableParams();

        public override object FetchData(IJCProgress progress = null, CancellationToken? cancellationToken = null)
        {
            // Exactly one selected id replaces the constructor's id. With none, or with several,
            // the constructor's id is kept.
            if (MatterIds != null && MatterIds.Length == 1)
                m_MatterId = MatterIds[0];
            // Builds new data on every call; nothing is cached.
            var data = new RpMatterFormMandate(m_MatterId, Context);

            return data;
        }

        public override long GetCount() => 0;

        public override string DataName => "Data";

        #endregion

    }
}
