using System;
using System.Collections.Generic;
using OBVATO.Utilities.Logging;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.BusinessTools;
using OBVATO.Core.BusinessTools;
using OBVATO.Utilities;
using OBVATO.Core.Types;
using OBVATO.Utilities.Extensions;
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Core.Filter;


namespace OBVATO.Reporting.Builder
{
    public class AREmployeOperationsReport : BaseReport, IReportBuilder
    {
        /// <summary>
        /// Cache of one data row per actor and calendar day, filled through GetData.
        /// </summary>
        Dictionary<OperationKey, RpAREmployeOperations> OpsDictionary = new Dictionary<OperationKey, RpAREmployeOperations>();

        public AREmployeOperationsReport(Context context) : base(context)
        {

        }

        public override int GetReportSystemId()
        {
            return (int)ReportSystemIds.RevenueActorByPeriod;
        }

        public override ReportBuilderParams GetAvailableParams()
        {
            return base.GetAvailableParams() | ReportBuilderParams.TimeFrame;
        }

        public override long GetCount()
        {
            return 0;
        }

        public override string DataName { get { return "Ops"; } }

        /// <summary>
        /// Returns the cached row for the day and actor, creating and storing it on first request
        /// so repeated operations accumulate in one row.
        /// </summary>
        private RpAREmployeOperations GetData(DateTime date, int actorId)
        {
            OperationKey key = new OperationKey(date, actorId);
            RpAREmployeOperations data = null;
            if (!OpsDictionary.TryGetValue(key, out data))
            {
                data = new RpAREmployeOperations(actorId, date, Context);
                OpsDictionary[key] = data;
            }
            return data;
        }
    }
    /// <summary>
    /// Key of the operations cache; default struct equality compares both fields.
    /// </summary>
    internal struct OperationKey
    {
        private readonly int m_ActorId;
        private readonly DateTime m_Date;

        public OperationKey(DateTime date, int actorId)
        {
            // Time of day is dropped so all operations of the same day share one key.
            m_Date = date.Date;
            m_ActorId = actorId;
        }

        public int ActorId { get { return m_ActorId; } }
        public DateTime Date { get { return m_Date; } }

    }
}
