using System;
using OBVATO.Core;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.BusinessTools;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.Types;
using OBVATO.Utilities.Extensions;
using OBVATO.Core.Interfaces;
using OBVATO.Utilities;
using System.Data.Common;
using System.Threading;
using OBVATO.Core.Corporate.DataObjects;

namespace OBVATO.Reporting.Builder
{
    /// <summary>
    /// Rapport sommaire d'un mandat demandé pour une corporation
    /// </summary>
    public class CorporateSummaryReport : MatterSummaryReport, IReportBuilder
    {
        /// <summary>
        /// Unlike the register reports, the caller's context is passed through unchanged.
        /// </summary>
        public CorporateSummaryReport(Context context)
            : base(context) { }

        /// <summary>
        /// ID système du rapport 
        /// </summary>
        /// <returns>Rapport Classes.ReportSystemIds.CorporateSummaryReport</returns>
        public override int GetReportSystemId() { return Classes.ReportSystemIds.CorporateSummaryReport; }

        public override ReportBuilderParams GetAvailableParams() { return base.GetAvailableParams() | ReportBuilderParams.DateEnd; }

        /// <summary>
        /// ID de la corporation pour laquelle on doit produire le rapport. N'est utilisé que si aucun ActorId n'est fourni par le rapport.
        /// </summary>
        public int CorpoId { get; set; }

        /// <summary>
        /// Returns null, not an empty object, when no matter can be found.
        /// </summary>
        public override object FetchData(IJCProgress progress = null, CancellationToken? cancellationToken = null)
        {
            RpCorpoSummary summary = null;
            DateTime toDate = DateTime.Today;
            
            CorporateBookMatter matter = null;
            if (CorpoId == 0)
            {
                if (MatterIds == null || MatterIds.Length == 0) { return summary; }
                matter = Singleton<MatterCreator>.Instance.Create(MatterIds[0], Context) as CorporateBookMatter;
                if (matter == null) { return summary; }
                // With a matter, as in the CorpoId branch, a day is subtracted from the range end;
                // e.g. an end of 2024-03-01 gives 2024-02-29 in both branches.
                if (Dates.End != null) toDate = Dates.End.Value.AddDays(-1);
            } else
            { 
                CorporationInfo corpo = Singleton<CorporationInfoCreator>.Instance.Create(CorpoId, Context);
                if(corpo != null)
                {
                    // A corporation without a minute book id above zero yields no matter, and so a
                    // null summary.
                    if (corpo.Actor != null)
                    {
                        int minuteBookId = corpo.Actor.CastTo<MoralActor>().MinuteBookId;
                        if (minuteBookId > 0) matter = Singleton<MatterCreator>.Instance.Create(minuteBookId, Context) as CorporateBookMatter;
                    }
                }
                // Without an end date, toDate stays today.
                if (Dates.End != null) toDate = Dates.End.Value.AddDays(-1);
            }
            if (matter != null)
            {
                summary = new RpCorpoSummary(matter, toDate);
            }
            return summary;
        }
    }
}
