/*
 * Supplies sample person data under the name Person, with fixed report system id 999 and a count
 * of zero.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.BusinessTools;
using OBVATO.Core.Filter;
using OBVATO.Core.Types;
using OBVATO.Utilities;
using System.Threading;

namespace OBVATO.Reporting.Builder
{
    public class TestStimulsoftReport : BaseReport, IReportBuilder
    {
        object m_Data = null;

        public TestStimulsoftReport(Context context) : base(context)
        {
        }

        public override int GetReportSystemId()
        {
            return 999;
        }
        
        public override object FetchData(IJCProgress progress = null, CancellationToken? cancellationToken = null)
        {
            // The data is fetched from PersonData on the first call, and later calls on this
            // instance return the same object.
            if (m_Data == null)
            {
                m_Data = PersonData.GetPersonData();
            }

            return m_Data;
        }

        public override long GetCount()
        {
            return 0;
        }

        public override string DataName => "Person";
    }
}
