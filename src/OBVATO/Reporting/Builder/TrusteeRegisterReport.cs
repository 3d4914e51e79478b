/*
 * Builds the trustee register for one corporation, found from CorpoId or, when CorpoId is 0, from
 * the first selected matter, whose corporation id is then stored in CorpoId. The header carries
 * the corporation name and main address at the period end, the day before that end as production
 * date, and the minute book when one is found. An AdministratorReport over the period, built with
 * the fixed array { 5 }, supplies the rows. Each row becomes a register line dated at the period
 * end, or tomorrow when there is no end.
 */
using System;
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
    public class TrusteeRegisterReport : BaseReport, IReportBuilder
    {
        public int CorpoId { get; set; }

        /// <summary>
        /// Runs on the context that PermissionManager.GetUnrestrictedContext returns for the
        /// caller's context.
        /// </summary>
        public TrusteeRegisterReport(OBVATO.Core.DataObjects.Context context) : base(Singleton<PermissionManager>.Instance.GetUnrestrictedContext(context))
        {
        }

        public override int GetReportSystemId() => 507;

        public override ReportBuilderParams GetAvailableParams() => base.GetAvailableParams() | ReportBuilderParams.MatterChoice;

        public override object FetchData(IJCProgress progress = null, CancellationToken? cancellationToken = default(CancellationToken?))
        {
            var data = new RpCorpoActorRegisters();
            CorporateBookMatter minuteBook = null;
            if (CorpoId == 0)
            {
                if (MatterIds == null || MatterIds.Length == 0)
                {
                    return data;
                }

                // Only the first selected matter counts, and a matter that is not a
                // CorporateBookMatter yields empty data.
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
                    // For example, a period ending on the first of a month gives the last day of
                    // the previous month.
                    data.ProductionDate = Dates.End.Value.AddDays(-1);
                }
                // Written back so that the AdministratorReport below uses the corporation found
                // here.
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
                        var mintBooKid = corpoInfo.Actor.CastTo<MoralActor>().MinuteBookId;
                        // The minute book is taken from the actor's MinuteBookId only when that id
                        // is positive.
                        if (mintBooKid > 0)
                            minuteBook = Singleton<MatterCreator>.Instance.Create(mintBooKid, Context) as CorporateBookMatter;
                    }
                }
            }
            if (minuteBook != null)
            {
                data.Matter = new RpMatterInfos(minuteBook);
            }
            DateTime reportDate = (Dates != null && Dates.End != null) ? Dates.End.Value : DateTime.Today.AddDays(1);

            var report = new AdministratorReport(CorpoId, LanguageCode, Context, new int[] { 5})
            {
                StartDate = Dates.Start,
                EndDate = Dates.End
            };
            if (report.Load() == Status.Ok && report.Count > 0)
            {
                // Unlike the director register, entries are neither filtered by date nor grouped
                // here, and every loaded entry gives one line.
                data.Registers = report.Select(x => new RpCorpoActorRegister(x, reportDate));
            }
            return data;
        }

        /// <summary>
        /// Returns a fixed zero.
        /// </summary>
        public override long GetCount() => 0;

        public override string DataName => "TrusteeRegisters";
    }
}
