/*
 * Builds the data for the administrator register report. FetchData finds the corporation either
 * through the first selected matter or through a preset CorpoId, and fills the header of an
 * RpCorpoActorRegisters. It then loads an AdministratorReport for that corporation over the start
 * and end dates and maps each row to an RpCorpoActorRegister. When the corporation is found
 * through a matter, its id is written back into CorpoId, so later calls on the same instance take
 * the id path and ignore MatterIds. A missing matter gives an empty report, not an error.
 */
using System;
using System.Linq;
using System.Threading;
using OBVATO.SYRANOR.BusinessTools;
using OBVATO.SYRANOR.Main;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.Corporate.BusinessTools;
using OBVATO.Core.Corporate.DataObjects;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.BusinessTools;
using OBVATO.Core.I18n;
using OBVATO.Core.Types;
using OBVATO.Core.Value;
using OBVATO.SYRANOR.PanghuAdapter.BTools;
using OBVATO.Core.Utils;
using OBVATO.Reporting.BusinessTools;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Reporting.Builder
{
    public class AdministratorRegistersReport : BaseReport, IReportBuilder
    {
        #region constructors
        /// <summary>
        /// The base class gets the context that GetUnrestrictedContext returns for the caller's
        /// context, not the caller's context itself.
        /// </summary>
        public AdministratorRegistersReport(Context context) : base(Singleton<PermissionManager>.Instance.GetUnrestrictedContext(context))
        {
        }
        #endregion

        #region IReportBuilder Members

        public override int GetReportSystemId()
        {
            return 501;
        }

        public override ReportBuilderParams GetAvailableParams()
        {
            // Adds MatterChoice to the base parameters, so a matter can be picked and used to
            // locate the corporation.
            return base.GetAvailableParams() | ReportBuilderParams.MatterChoice;
        }

        public override object FetchData(IJCProgress progress = null, CancellationToken? cancellationToken = null)
        {
            //The base report
            RpCorpoActorRegisters report = new RpCorpoActorRegisters();

            // Matter
            CorporateBookMatter matter = null;

            // Zero means no corporation was preset. Only MatterIds[0] is used, and a matter that
            // is not a CorporateBookMatter becomes null through the 'as' cast and returns the
            // empty report.
            if (CorpoId == 0)
            {
                if (MatterIds == null || MatterIds.Length == 0)
                    return report;

                matter = MatterCreator.Instance.Create(MatterIds[0], Context) as CorporateBookMatter;

                if (matter is null)
                    return report;

                //Corporation
                var corpo = matter.GetCorporationInfo() ?? new CorporationInfo(matter.ForActor, matter.Context);
                if (corpo == null)
                    return report;

                report.ActorName = corpo.GetCorporationName(Dates.End);
                report.ActorAdd1Line = corpo.GetCorpoMainAddress(Dates.End);

                // The production date is one day before the end date: an end date D gives D minus
                // one day. With no end date it stays unset.
                if (Dates.End != null)
                    report.ProductionDate = Dates.End.Value.AddDays(-1);

                // Stores the resolved id, which the AdministratorReport below needs. It also makes
                // any later FetchData call on this instance use the else branch.
                CorpoId = corpo.Id;
            }
            else
            {
                var corpo = CorporationInfoCreator.Instance.Create(CorpoId, Context);

                if (corpo != null)
                {
                    report.ActorName = corpo.GetCorporationName(Dates.End);
                    report.ActorAdd1Line = corpo.GetCorpoMainAddress(Dates.End);

                    if (Dates.End != null)
                        report.ProductionDate = Dates.End.Value.AddDays(-1);


                    if ((corpo.Actor != null))
                    {
                        var corporation = corpo.Actor.CastTo<MoralActor>();

                        // The minute book matter is loaded only for a positive id; otherwise the
                        // report's Matter stays unset.
                        if (corporation.MinuteBookId > 0)
                            matter = MatterCreator.Instance.Create(corporation.MinuteBookId, Context) as CorporateBookMatter;
                    }
                }
            }
            if (matter != null)
            {
                report.Matter = new RpMatterInfos(matter);
            }

            // With no end date, tomorrow is the date passed to every register row.
            DateTime reportDate = Dates.End != null?Dates.End.Value: DateTime.Today.AddDays(1);

            AdministratorReport shareReport = new AdministratorReport(CorpoId, base.LanguageCode,base.Context)
            {
                StartDate = Dates.Start,
                EndDate=Dates.End
            };

            // Registers is assigned only when the load returns Ok with at least one row. The
            // Select is lazy, so the RpCorpoActorRegister objects are built when Registers is
            // enumerated, not here.
            if (shareReport.Load() == Status.Ok && shareReport.Count > 0)
            {
                report.Registers = shareReport.Select(x=> new RpCorpoActorRegister(x,reportDate));
            }

            return report;
        }

        /// <summary>
        /// Returns a fixed zero, whatever data is loaded.
        /// </summary>
        public override long GetCount()
        {
            return 0;
        }

        #endregion

        #region IReportBuilder Properties

        public override string DataName
        {
            get { return "AdministratorRegisters"; }
        }

        #endregion

        #region Public Properties
        public int CorpoId { get; set; }
        #endregion

    }
}
