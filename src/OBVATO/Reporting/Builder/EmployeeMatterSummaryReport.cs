/*
 * Builds the employee matter summary report on top of MatterSummaryReport. It keeps the base
 * constructor wiring and report variables unchanged. Only the report id and FetchData differ:
 * FetchData wraps the current matter in an RpEmployeeMatterSummary.
 */
using OBVATO.Business.Model;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Types;
using System.Collections.Generic;
using System.Threading;

namespace OBVATO.Reporting.Builder
{
    public class EmployeeMatterSummaryReport : MatterSummaryReport, IReportBuilder
    {
        public EmployeeMatterSummaryReport(Context context)
            : this(context, null)
        {
        }

        public EmployeeMatterSummaryReport(Context context, MatterModel model)
            : base(context, model)
        {
        }

        public override int GetReportSystemId()
        {
            return 43;
        }

        public override Dictionary<string, object> CreateReportVariables()
        {
            return base.CreateReportVariables();
        }

        public override object FetchData(IJCProgress progress = null, CancellationToken? cancellationToken = null)
        {
            RpEmployeeMatterSummary result = null;
            Matter matter = GetMatter();
            // With no matter, FetchData returns null instead of an empty summary, so callers must
            // handle a null data object.
            if (matter is not null) 
            { 
                result = new RpEmployeeMatterSummary(GetMatter());
            }
            return result;
        }
    }
}
