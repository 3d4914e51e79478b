/*
 * Builds the share-transfer register report for one corporation, reached either through CorpoId or
 * through the first selected matter. FetchData fills the header (name, main address, production
 * date, matter info), then loads transfers up to the end date with ShareTransfertReport and sorts
 * them. When CorpoId is zero it is replaced by the resolved corporation id, so later calls on the
 * same instance follow the CorpoId branch.
 */
using System;
using System.Linq;
using System.Threading;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.Corporate.DataObjects;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.BusinessTools;
using OBVATO.Core.DocGenerator.Builder;
using OBVATO.Reporting.BusinessTools;
using OBVATO.Reporting.Data;
using OBVATO.Reporting.Resources;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Reporting.Builder
{
    public class ShareTransfertRegistersReport : BaseReport, IReportBuilder
    {
        /// <summary>
        /// The base class receives the context from GetUnrestrictedContext instead of the caller's,
        /// and FetchData's lookups all use it.
        /// </summary>
        public ShareTransfertRegistersReport(Context context) : base(Singleton<PermissionManager>.Instance.GetUnrestrictedContext(context))
        {
        }
        public override int GetReportSystemId()
        {
            return Classes.ReportSystemIds.ShareTransfertRegistersReport;
        }
        public override ReportBuilderParams GetAvailableParams()
        {
            return base.GetAvailableParams()
                | ReportBuilderParams.MatterChoice
                | ReportBuilderParams.DateRange;
        }
        public override object FetchData(OBVATO.Core.Types.IJCProgress progress = null, CancellationToken? cancellationToken = null)
        {
            var data = new RpShareTransfertRegisters();

            CorporateBookMatter matter = null;
            // With no corporation id, only the first selected matter counts. An empty data object
            // is returned when there is none or it is not a CorporateBookMatter.
            if (CorpoId == 0)
            {
                if (MatterIds == null || MatterIds.Length == 0)
                {
                    return data;
                }
                matter = Singleton<MatterCreator>.Instance.Create(MatterIds[0], Context) as CorporateBookMatter;
                if (matter == null)
                {
                    return data;
                }
                var corpoInfo = BTMatter.GetCorporationInfo(matter) ?? new CorporationInfo(matter.ForActor, matter.Context);
                if (corpoInfo == null)
                {
                    return data;
                }
                data.ActorName = BTCorpo.GetCorporationName(corpoInfo, Dates.End);
                data.ActorAdd1Line = BTRpData.GetCorpoMainAddress(corpoInfo, Dates.End, true);
                if (Dates.End.HasValue)
                {
                    // One day before the range end, e.g. an end on the 10th produces the 9th. It
                    // is left unset without an end date.
                    data.ProductionDate = Dates.End.Value.AddDays(-1);
                }
                // Saved for the register load below. It also remains on the instance for later
                // calls.
                CorpoId = corpoInfo.Id;
            }
            else
            {
                var corpoInfo = Singleton<CorporationInfoCreator>.Instance.Create(CorpoId, Context);
                if (corpoInfo != null)
                {
                    data.ActorName = BTCorpo.GetCorporationName(corpoInfo, Dates.End);
                    data.ActorAdd1Line = BTRpData.GetCorpoMainAddress(corpoInfo, Dates.End, true);
                    if (Dates.End.HasValue)
                    {
                        data.ProductionDate = Dates.End.Value.AddDays(-1);
                    }
                    if (corpoInfo.Actor != null)
                    {
                        int id = corpoInfo.Actor.CastTo<MoralActor>().MinuteBookId;
                        // A matter is attached here only for a positive MinuteBookId that resolves
                        // to a CorporateBookMatter.
                        if (id > 0) matter = Singleton<MatterCreator>.Instance.Create(id, Context) as CorporateBookMatter;
                    }
                }
            }

            if (matter != null)
            {
                data.Matter = new RpMatterInfos(matter);
            }

            // Only an end date is passed, so the range start does not limit this load. When there
            // is no end date, tomorrow's date is used as the cutoff.
            var regs = new ShareTransfertReport(CorpoId, Dates?.End ?? DateTime.Today.AddDays(1), LanguageCode, Context);
            if (regs.Load() == Status.No_Error && regs.Count > 0)
            {
                // Sorting by date and then by Id gives same-date transfers a fixed order. ToList
                // builds the wrapped rows once.
                data.Registers = regs.Select(x => new RpShareTransfertRegister(x))
                    .OrderBy(x => x.Date)
                    .ThenBy(x => x.Id)
                    .ToList();
            }

            return data;
        }
        public override long GetCount()
        {
            return 0;
        }
        public override string DataName => "ShareTransfertRegisters";
        public int CorpoId { get; set; }

    }
}
