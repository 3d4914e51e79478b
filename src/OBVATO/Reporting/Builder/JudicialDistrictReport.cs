/*
 * Builds a report for a judicial district model: the constructor sets the title and a blank
 * subtitle, and FetchData wraps the stored model in one RpJuridicalDistrict object.
 */
using OBVATO.Business.Model;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Types;
using System.Threading;

namespace OBVATO.Reporting.Builder
{
    public class JudicialDistrictReport : BaseReport, IReportBuilder
    {
        JudicialDistrictModel m_Model;

        public JudicialDistrictReport(Context context) : this(context,null)
        {

        }


        public JudicialDistrictReport(Context context, JudicialDistrictModel model) : base(context)
        {
            m_Model = model;

            Title = ModelStrings.JudicialDistrictReportTitle;
            SubTitle = "";


        }

        public override int GetReportSystemId()
        {
            return 101;
        }

        /// <summary>
        /// Progress and cancellation are ignored; a null model from the one-argument constructor is
        /// passed through unchanged.
        /// </summary>
        public override object FetchData(IJCProgress progress = null, CancellationToken? cancellationToken = null)
        {
            return new RpJuridicalDistrict(m_Model);
        }

        public override string DataName => "JudicialDistrict";

        /// <summary>
        /// One record, since FetchData yields a single object.
        /// </summary>
        public override long GetCount()
        {
              return 1;
        }
    }
}
