/*
 * Builds the data for the register of administrators and full-time directors of one corporation.
 * FetchData first finds the corporation. When CorpoId is zero it uses the first of MatterIds,
 * otherwise CorpoId itself. It then fills the heading fields and the minute-book matter. Finally
 * it loads the administrators and the directors for the range in Dates and turns each row into an
 * RpCorpoActorRegister stamped with the report date. When no matter Id is given or the matter
 * cannot be resolved, it returns an RpAdminAndDirectorRegister with no field set rather than null.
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
using System.Linq;
using System.Threading;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Reporting.Builder
{
    /// <summary>
    /// Rapport du registre des administrateurs et des dirigeants travaillant à temps plein
    /// </summary>
    public class AdminAndDirectorRegistersReport : BaseReport, IReportBuilder
    {
        /// <summary>
        /// The caller's context goes through PermissionManager's GetUnrestrictedContext, and only
        /// that result reaches the base, so every load below runs with it.
        /// </summary>
        public AdminAndDirectorRegistersReport(Context context)
               : base(Singleton<PermissionManager>.Instance.GetUnrestrictedContext(context)) { }

        /// <summary>
        /// ID système du rapport 
        /// </summary>
        /// <returns>Rapport Classes.ReportSystemIds.AdminAndDirectorRegistersReport</returns>
        public override int GetReportSystemId() { return Classes.ReportSystemIds.AdminAndDirectorRegistersReport; }

        /// <summary>
        /// The bitwise OR keeps every flag the base exposes and adds DateEnd to them.
        /// </summary>
        public override ReportBuilderParams GetAvailableParams() { return base.GetAvailableParams() | ReportBuilderParams.DateEnd; }

        /// <summary>
        /// ID de la corporation pour laquelle on doit produire le rapport. N'est utilisé que si aucun ActorId n'est fourni par le rapport.
        /// </summary>
        public int CorpoId { get; set; }

        public override object FetchData(IJCProgress progress = null, CancellationToken? cancellationToken = null)
        {
            RpAdminAndDirectorRegister rApi = new RpAdminAndDirectorRegister();
            CorporateBookMatter matter = null;
            // Zero means no corporation was given, so the first matter decides which corporation
            // the report covers.
            if (CorpoId == 0)
            {
                // Pas de ID Actor donc on prend le premier Mandat
                if (MatterIds == null || MatterIds.Length == 0) { return rApi; }
                matter = Singleton<MatterCreator>.Instance.Create(MatterIds[0], Context) as CorporateBookMatter;
                if (matter == null) { return rApi; }

                CorporationInfo corpo = BTMatter.GetCorporationInfo(matter) ?? new CorporationInfo(matter.ForActor, matter.Context);
                if (corpo == null) { return rApi; }
                rApi.ActorName = BTCorpo.GetCorporationName(corpo, Dates.End);
                rApi.ActorAdd1Line = BTRpData.GetCorpoMainAddress(corpo, Dates.End, true);
                // The production date is the day before the range end. For example, an end on the
                // 10th gives the 9th, and with no end the field stays unset.
                if (Dates.End != null) { rApi.ProductionDate = Dates.End.Value.AddDays(-1); }
                // Writing the resolved Id back to CorpoId is what lets both loads below find the
                // corporation. It also means a second FetchData on the same instance takes the
                // else branch.
                CorpoId = corpo.Id;
            }
            else
            {
                CorporationInfo corpo = Singleton<CorporationInfoCreator>.Instance.Create(CorpoId, Context);
                if (corpo != null)
                {
                    rApi.ActorName = BTCorpo.GetCorporationName(corpo, Dates.End);
                    rApi.ActorAdd1Line = BTRpData.GetCorpoMainAddress(corpo, Dates.End, true);
                    if (Dates.End != null) { rApi.ProductionDate = Dates.End.Value.AddDays(-1); }
                    if (corpo.Actor != null)
                    {
                        // Only a minute book Id above zero is looked up, so a corporation without
                        // one gets no Matter section.
                        int minuteBookId = corpo.Actor.CastTo<MoralActor>().MinuteBookId;
                        if (minuteBookId > 0) matter = Singleton<MatterCreator>.Instance.Create(minuteBookId, Context) as CorporateBookMatter;
                    }

                }
            }
            if (matter != null)
            {
                rApi.Matter = new RpMatterInfos(matter);
            }

            // Registers are evaluated at the range end, or at tomorrow when no end is set.
            DateTime reportDate = Dates != null && Dates.End != null ? Dates.End.Value : DateTime.Today.AddDays(1);


            AdministratorReport administrators = new AdministratorReport(CorpoId, LanguageCode, Context)
            {
                StartDate = Dates.Start,
                EndDate = Dates.End
            };
            // Admins stays unset when the load does not return OK or returns no rows.
            if (administrators.Load() == Status.OK && administrators.Count > 0)
            {
                // Select is a deferred LINQ query, so each RpCorpoActorRegister is built when the
                // result is enumerated, not at this line.
                rApi.Admins = administrators.Select(x => new RpCorpoActorRegister(x, reportDate));
            }

            DirectorReport directors = new DirectorReport(CorpoId, LanguageCode, Context)
            {
                StartDate = Dates.Start,
                EndDate = Dates.End
            };
            if (directors.Load() == Status.OK && directors.Count > 0)
            {
                // The rule is the same as for administrators: Directors is set only after an OK,
                // non-empty load, and it is also a deferred projection.
                rApi.Directors = directors.Select(x => new RpCorpoActorRegister(x, reportDate));
            }

            return rApi;
        }

        /// <summary>
        /// This method always reports zero, whatever the data holds.
        /// </summary>
        public override long GetCount() { return 0; }

        public override string DataName { get { return "AdministratorRegisters"; } }
    }
}
