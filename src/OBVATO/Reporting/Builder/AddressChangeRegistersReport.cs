/*
 * Builds the address-change register report data for one corporation, found either directly
 * through CorpoId or through the first selected matter. FetchData fills the header fields (name,
 * main address, production date, matter info) and then loads the register rows with
 * AddressChangeReport over the chosen start and end dates. When CorpoId starts at zero, FetchData
 * writes the resolved corporation id back into it, so a later call on the same instance takes the
 * CorpoId branch instead.
 */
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
    public class AddressChangeRegistersReport : BaseReport, IReportBuilder
    {
        /// <summary>
        /// The base class is given the context returned by GetUnrestrictedContext rather than the
        /// caller's context, and every lookup in FetchData runs through it.
        /// </summary>
        public AddressChangeRegistersReport(Context context) : base(Singleton<PermissionManager>.Instance.GetUnrestrictedContext(context))
        {
        }
        public override int GetReportSystemId()
        {
            return Classes.ReportSystemIds.AddressChangeRegistersReport;
        }
        public override ReportBuilderParams GetAvailableParams()
        {
            return base.GetAvailableParams()
                | ReportBuilderParams.MatterChoice
                | ReportBuilderParams.DateRange;
        }
        public override object FetchData(OBVATO.Core.Types.IJCProgress progress = null, CancellationToken? cancellationToken = null)
        {
            var data = new RpAddressChangeRegisters();

            CorporateBookMatter matter = null;
            // Without a corporation id, only MatterIds[0] is used. An empty data object comes back
            // when no matter is selected or the matter is not a CorporateBookMatter.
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
                if (Dates.End.HasValue)
                {
                    // The production date is one day before the range end, e.g. an end bound on
                    // the 10th gives the 9th. Without an end date it is not set.
                    data.ProductionDate = Dates.End.Value.AddDays(-1);
                }
                data.ActorName = BTCorpo.GetCorporationName(corpoInfo, Dates.End);
                data.ActorAdd1Line = BTRpData.GetCorpoMainAddress(corpoInfo, Dates.End, true);
                // Stored so that the register load below uses this corporation. The value also
                // stays on the instance for later calls.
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
                        // In this branch a matter is attached only when the actor's MinuteBookId
                        // is positive and resolves to a CorporateBookMatter.
                        int id = corpoInfo.Actor.CastTo<MoralActor>().MinuteBookId;
                        if (id > 0) matter = Singleton<MatterCreator>.Instance.Create(id, Context) as CorporateBookMatter;
                    }
                }
            }

            if (matter != null)
            {
                data.Matter = new RpMatterInfos(matter);
            }

            var regs = new AddressChangeReport(CorpoId, LanguageCode, Context)
            {
                StartDate = Dates.Start,
                EndDate = Dates.End,
            };
            // Registers are assigned only when Load succeeds with at least one row. The rows keep
            // the order Load gave them, and the Select is lazy, so they are wrapped when Registers
            // is enumerated.
            if (regs.Load() == Status.No_Error && regs.Count > 0)
            {
                data.Registers = regs.Select(x => new RpAddressChangeRegister(x));
            }

            return data;
        }
        public override long GetCount()
        {
            return 0;
        }
        public override string DataName => "AddressChangeRegisters";
        public int CorpoId { get; set; }
    }
}
