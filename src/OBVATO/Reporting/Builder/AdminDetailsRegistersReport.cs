/*
 * Builds a simple and detailed register of a corporation's administrators, with one entry per
 * person. The corporation and heading fields are resolved as in AdminAndDirectorRegistersReport:
 * from the first matter when CorpoId is zero, otherwise from CorpoId. The administrator
 * occupations are then filtered against a date range and grouped by actor. Each group becomes one
 * RpCorpoActorDetail that carries every position the person held. When no matter Id is given or
 * the matter cannot be resolved, the method returns an RpCorpoActorRegisters with nothing filled
 * in.
 */
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Corporate.DataObjects;
using OBVATO.Core.DocGenerator.BusinessTools;
using OBVATO.Core.Interfaces;
using OBVATO.Core.Types;
using OBVATO.Reporting.BusinessTools;
using OBVATO.Utilities;
using OBVATO.Utilities.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Reporting.Builder
{
    /// <summary>
    /// Rapport simple et détaillé des administrateurs de société 
    /// </summary>
    public class AdminDetailsRegistersReport : BaseReport, IReportBuilder
    {
        /// <summary>
        /// Only the context returned by PermissionManager's GetUnrestrictedContext is handed to the
        /// base.
        /// </summary>
        public AdminDetailsRegistersReport(Context context)
               : base(Singleton<PermissionManager>.Instance.GetUnrestrictedContext(context)) { }

        /// <summary>
        /// ID système du rapport 
        /// </summary>
        /// <returns>Rapport Classes.ReportSystemIds.AdminDetailsRegistersReport</returns>
        public override int GetReportSystemId() { return Classes.ReportSystemIds.AdminDetailsRegistersReport; }

        public override ReportBuilderParams GetAvailableParams() { return base.GetAvailableParams() | ReportBuilderParams.DateEnd; }

        /// <summary>
        /// ID de la corporation pour laquelle on doit produire le rapport. N'est utilisé que si aucun ActorId n'est fourni par le rapport.
        /// </summary>
        public int CorpoId { get; set; }

        public override object FetchData(IJCProgress progress = null, CancellationToken? cancellationToken = null)
        {
            RpCorpoActorRegisters rApi = new RpCorpoActorRegisters();
            CorporateBookMatter matter = null;
            if (CorpoId == 0)
            {
                // Pas de ID Actor donc on prend le premier Mandat
                if (MatterIds == null || MatterIds.Length == 0) { return rApi; }
                matter = Singleton<MatterCreator>.Instance.Create(MatterIds[0], Context) as CorporateBookMatter;
                if (matter == null) { return rApi; }

                CorporationInfo corpo = BTMatter.GetCorporationInfo(matter) ?? new CorporationInfo(matter.ForActor, matter.Context);
                if (corpo == null) { return rApi; }
                rApi.ActorName = BTCorpo.GetCorporationName(corpo, Dates.End );
                rApi.ActorAdd1Line = BTRpData.GetCorpoMainAddress(corpo, Dates.End, true);
                if (Dates.End != null) { rApi.ProductionDate = Dates.End.Value.AddDays(-1); }
                // Storing the Id here is what lets AdministratorReport below load this corporation
                // when only a matter was supplied.
                CorpoId = corpo.Id;
            }
            else
            {
                CorporationInfo corpo = Singleton<CorporationInfoCreator>.Instance.Create(CorpoId, Context);
                if (corpo != null)
                {
                    rApi.ActorName = BTCorpo.GetCorporationName(corpo, Dates.End);
                    rApi.ActorAdd1Line = BTRpData.GetCorpoMainAddress(corpo, Dates.End, true);
                    // The production date is one day before the range end, so an end on the 10th
                    // gives the 9th.
                    if (Dates.End != null) { rApi.ProductionDate = Dates.End.Value.AddDays(-1); }
                    if (corpo.Actor != null)
                    {
                        int minuteBookId = corpo.Actor.CastTo<MoralActor>().MinuteBookId;
                        if (minuteBookId > 0) matter = Singleton<MatterCreator>.Instance.Create(minuteBookId, Context) as CorporateBookMatter;
                    }

                }
            }
            if (matter != null)
            {
                rApi.Matter = new RpMatterInfos(matter);
            }

            // Without Dates, the range runs from no start up to tomorrow, and the filter below
            // tests against this range.
            DateRange dateRange = Dates ?? new DateRange(null, DateTime.Today.AddDays(1));

            // Each entry is evaluated at the range end, or at tomorrow when there is no end.
            DateTime reportDate = Dates != null && Dates.End != null ? Dates.End.Value : DateTime.Today.AddDays(1);
             

            AdministratorReport administrators = new AdministratorReport(CorpoId, LanguageCode, Context)
            {
                StartDate = dateRange.Start,
                EndDate = dateRange.End
            };
            if (administrators.Load() == Status.OK && administrators.Count > 0)
            {
                List<RpCorpoActorDetail> regs = new List<RpCorpoActorDetail>();
                // An occupation is kept when its end is absent or not included in dateRange, and
                // its start is absent or included, both tested with Include and its two flags set
                // to true. For example, a row that started inside the range and is still open is
                // kept, while one that ended inside the range is dropped.
                var adminOccupations = administrators.Where(x => (!x.EndDate.HasValue || !dateRange.Include(x.EndDate,true,true)) 
                                    && (!x.StartDate.HasValue || dateRange.Include(x.StartDate, true, true)))
                                    .GroupBy(x => x.ActorId);
                 
                foreach (var adminOccupation in adminOccupations)
                {
                    // Each entry is built from the group's last row, in the order the load
                    // returned the rows, and Roles lists every Position in the group. For example,
                    // an actor with two rows holding positions A then B gives one entry built from
                    // the B row with Roles A, B.
                    regs.Add(new RpCorpoActorDetail(adminOccupation.Last(),reportDate, Context)
                    {
                        Roles = adminOccupation.Select(x => x.Position).ToList()
                    });
                }
                // Registers is replaced only after an OK, non-empty load. It can still be an empty
                // list when the filter drops every occupation.
                rApi.Registers = regs;
            }
            return rApi;
        }

        /// <summary>
        /// This method always reports zero, whatever the data holds.
        /// </summary>
        public override long GetCount() { return 0; }

        /// <summary>
        /// This name is the same as the one AdminAndDirectorRegistersReport returns.
        /// </summary>
        public override string DataName { get { return "AdministratorRegisters"; } }
    }
}
