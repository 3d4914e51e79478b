/*
 * Builds the register of beneficiary parties of a corporation. The corporation, heading fields and
 * minute-book matter are resolved as in the administrator register builders: from the first matter
 * when CorpoId is zero, otherwise from CorpoId. The rows come from AdministratorReport, called
 * with an extra one-value int array. Each row becomes an RpCorpoActorRegister dated at the range
 * end, or at tomorrow when there is no end.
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
    /// Rapport du registre des parties benéficiaires d'une corporation
    /// </summary>
    public class BeneficiaryRegisterReport : BaseReport, IReportBuilder
    {
        /// <summary>
        /// Only the context returned by PermissionManager's GetUnrestrictedContext reaches the
        /// base.
        /// </summary>
        public BeneficiaryRegisterReport(Context context)
               : base(Singleton<PermissionManager>.Instance.GetUnrestrictedContext(context)) { }

        /// <summary>
        /// ID système du rapport 
        /// </summary>
        /// <returns>Rapport Classes.ReportSystemIds.BeneficiaryRegistersReport</returns>
        public override int GetReportSystemId() { return Classes.ReportSystemIds.BeneficiaryRegistersReport; }

        public override ReportBuilderParams GetAvailableParams() { return base.GetAvailableParams() | ReportBuilderParams.DateEnd; }

        /// <summary>
        /// ID de la corporation pour laquelle on doit produire le rapport. N'est utilisé que si aucun ActorId n'est fourni par le rapport.
        /// </summary>
        public int CorpoId { get; set; }

        public override object FetchData(IJCProgress progress = null, CancellationToken? cancellationToken = null)
        {
            RpCorpoActorRegisters rApi = new RpCorpoActorRegisters();
            CorporateBookMatter matter = null;
            // Zero means no corporation was given, so the first entry of MatterIds decides the
            // corporation.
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
                // The production date is the day before the range end, for example the 9th for an
                // end on the 10th.
                if (Dates.End != null) { rApi.ProductionDate = Dates.End.Value.AddDays(-1); }
                // The resolved Id is written back so that the AdministratorReport below can use
                // it. A later FetchData on the same instance then takes the else branch.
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
                        int minuteBookId = corpo.Actor.CastTo<MoralActor>().MinuteBookId;
                        // A minute book Id of zero or less leaves matter null, so no Matter
                        // section is filled.
                        if (minuteBookId > 0) matter = Singleton<MatterCreator>.Instance.Create(minuteBookId, Context) as CorporateBookMatter;
                    }

                }
            }
            if (matter != null)
            {
                rApi.Matter = new RpMatterInfos(matter);
            }

            // The report date is the range end, or tomorrow when there is no end.
            DateTime reportDate = Dates != null && Dates.End != null ? Dates.End.Value : DateTime.Today.AddDays(1);

            // Compared with the administrator loads in the other builders, the change here is the
            // int array passed as the fourth argument. The start and end come straight from Dates.
            AdministratorReport administrators = new AdministratorReport(CorpoId, LanguageCode, Context, new int[] { 6 })
            {
                StartDate = Dates.Start,
                EndDate = Dates.End
            };
            // Registers stays unset when the load does not return OK or returns no rows.
            if (administrators.Load() == Status.OK && administrators.Count > 0)
            {
                // The Select is deferred, so the register objects are built each time Registers is
                // enumerated.
                rApi.Registers = administrators.Select(x => new RpCorpoActorRegister(x, reportDate));
            }
            return rApi;
        }

        /// <summary>
        /// This method always reports zero, whatever the data holds.
        /// </summary>
        public override long GetCount() { return 0; }

        public override string DataName { get { return "BeneficiaryRegisters"; } }
    }
    
}
