/*
 * Wraps the supplied SOQUIJ content and a matter model into a single RpSoquij data object without
 * running any query. GetCount reports a fixed count of one.
 */
using OBVATO.Business.Model;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.BusinessTools;
using OBVATO.Core.Filter;
using OBVATO.Core.Types;
using System.Threading;

namespace OBVATO.Reporting.Builder
{
    public class SoquijReport : BaseReport, IReportBuilder
    {
        private string m_Content;
        private MatterModel m_MatterModel;

        /// <summary>
        /// Passes empty content and a null matter model, so FetchData builds its RpSoquij from
        /// those values.
        /// </summary>
        public SoquijReport(Context context) : this("", context, null)
        {
        }
        public SoquijReport(string content, Context context, MatterModel matterModel) : base(context)
        {
            m_Content = content;
            m_MatterModel = matterModel;
            Title = "Fiche SOQUIJ";
            SubTitle = "";
        }

        public override int GetReportSystemId()
        {
            return Classes.ReportSystemIds.Soquij;
        }
        
        public override object FetchData(IJCProgress progress = null, CancellationToken? cancellationToken = null)
        {
            // Builds a new RpSoquij on every call from the values stored by the constructor.
            // Progress and cancellation are not used.
            RpSoquij rp = new RpSoquij(m_Content, m_MatterModel);

            return rp;
        }

        public override long GetCount()
        {
            return 1;
        }

        public override string DataName => "Soquij";
    }
}
