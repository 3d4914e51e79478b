/*
 * Builds the director register for one corporation, found from CorpoId or, when CorpoId is 0, from
 * the first selected matter. It fills a header with the name, main address, production date and
 * minute book. It then loads a DirectorReport over the chosen dates and turns its entries into one
 * detail row per actor. Each early exit returns the header object as built so far, never null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.Corporate.BusinessTools;
using OBVATO.Core.Corporate.DataObjects;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.BusinessTools;
using OBVATO.Core.Filter;
using OBVATO.Core.Types;
using OBVATO.Core.Types.Culturing;
using OBVATO.Reporting.BusinessTools;
using OBVATO.Reporting.Data.Corpo;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Helpers;

namespace OBVATO.Reporting.Builder
{
    public class DirectorDetailsRegistersReport : BaseReport, IReportBuilder
    {
        public int CorpoId { get; set; }

        /// <summary>
        /// The base report gets the context that PermissionManager.GetUnrestrictedContext returns
        /// instead of the caller's context, and every load below uses it.
        /// </summary>
        public DirectorDetailsRegistersReport(OBVATO.Core.DataObjects.Context context) : base(Singleton<PermissionManager>.Instance.GetUnrestrictedContext(context))
        {
        }

        public override int GetReportSystemId() => 511;

        /// <summary>
        /// Adds MatterChoice to the inherited parameters, because FetchData reads MatterIds when
        /// CorpoId is 0.
        /// </summary>
        public override ReportBuilderParams GetAvailableParams() => base.GetAvailableParams() | ReportBuilderParams.MatterChoice;

        public override object FetchData(IJCProgress progress = null, CancellationToken? cancellationToken = default(CancellationToken?))
        {
            var data = new RpCorpoActorRegisters();
            CorporateBookMatter minuteBook = null;
            // With no CorpoId, only MatterIds[0] is used and any further selected matters are
            // ignored.
            if (CorpoId == 0)
            {
                if (MatterIds == null || MatterIds.Length == 0)
                {
                    return data;
                }

                minuteBook = Singleton<MatterCreator>.Instance.Create(MatterIds[0], Context) as CorporateBookMatter;
                if (minuteBook == null)
                {
                    return data;
                }

                var corpoInfo = minuteBook.GetCorporationInfo() ?? new CorporationInfo(minuteBook.ForActor, minuteBook.Context);

                if (corpoInfo == null)
                {
                    return data;
                }

                data.ActorName = BTCorpo.GetCorporationName(corpoInfo, Dates.End);
                data.ActorAdd1Line = BTRpData.GetCorpoMainAddress(corpoInfo, Dates.End, true);
                if (Dates.End != null)
                {
                    // The production date is the day before the period end. For example, a period
                    // ending on the first of a month gives the last day of the previous month.
                    data.ProductionDate = Dates.End.Value.AddDays(-1);
                }
                // Written back so that the DirectorReport built below queries this corporation.
                CorpoId = corpoInfo.Id;
            }
            else
            {
                var corpoInfo = Singleton<CorporationInfoCreator>.Instance.Create(CorpoId, Context);
                if (corpoInfo != null)
                {
                    data.ActorName = BTCorpo.GetCorporationName(corpoInfo, Dates.End);
                    data.ActorAdd1Line = BTRpData.GetCorpoMainAddress(corpoInfo, Dates.End, true);
                    if (Dates.End != null)
                    {
                        data.ProductionDate = Dates.End.Value.AddDays(-1);
                    }
                    if (corpoInfo.Actor != null)
                    {
                        // In this branch the minute book comes from the corporation's actor, cast
                        // to MoralActor, and is created only when MinuteBookId is positive.
                        var mintBooKid = corpoInfo.Actor.CastTo<MoralActor>().MinuteBookId;
                        if (mintBooKid > 0)
                            minuteBook = Singleton<MatterCreator>.Instance.Create(mintBooKid, Context) as CorporateBookMatter;
                    }
                }
            }
            if (minuteBook != null)
            {
                data.Matter = new RpMatterInfos(minuteBook);
            }
            DateRange dateRange = Dates ?? new DateRange(null, DateTime.Today.AddDays(1));
            DateTime reportDate = (Dates != null && Dates.End != null) ? Dates.End.Value : DateTime.Today.AddDays(1);

            var report = new DirectorReport(CorpoId, LanguageCode, Context)
            {
                StartDate = Dates.Start,
                EndDate = Dates.End
            };
            if (report.Load() == Status.Ok && report.Count > 0)
            {
                var registers = new List<RpCorpoActorDetail>();
                // An entry is kept when its start is missing or inside dateRange and its end is
                // missing or not inside it, with both dates checked by Include(…, true, true). An
                // entry that ends within the period is therefore dropped. The kept entries are
                // grouped by ActorId.
                var groupedByActor = report.Where(x => ((x.EndDate == null || !dateRange.Include(x.EndDate, true, true)) && (x.StartDate == null || dateRange.Include(x.StartDate, true, true)))).GroupBy(x => x.ActorId);
                foreach (var group in groupedByActor)
                {
                    // Each actor yields one row built from the last entry of its group, in the
                    // order DirectorReport returned them. Roles lists the Position of every entry
                    // in the group, so two kept entries for one actor give two roles.
                    registers.Add(new RpCorpoActorDetail(group.Last(), reportDate, Context)
                    {
                        Roles = group.Select(x => x.Position).ToList()
                    });
                }
                data.Registers = registers;
            }
            return data;
        }

        /// <summary>
        /// Returns a fixed zero instead of running a count query.
        /// </summary>
        public override long GetCount() => 0;

        public override string DataName => "DirectorRegisters";
    }
}
