/*
 * Builds the data for the director register report. FetchData resolves the corporation in one of
 * two ways: from the first selected matter when CorpoId is zero, or from CorpoId and its minute
 * book. It fills the header of an RpCorpoActorRegisters, then loads a DirectorReport over the
 * start and end dates and turns each row into an RpCorpoActorRegister stamped with a report date.
 * CorpoId is overwritten when found through a matter, so the instance keeps that corporation for
 * later calls.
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
    public class DirectorRegistersReport : BaseReport, IReportBuilder
    {
        #region constructors
        /// <summary>
        /// The base class receives the result of GetUnrestrictedContext for the given context
        /// instead of the context itself.
        /// </summary>
        public DirectorRegistersReport(Context context) : base(Singleton<PermissionManager>.Instance.GetUnrestrictedContext(context))
        {
        }
        #endregion

        #region IReportBuilder Members

        public override int GetReportSystemId()
        {
            return 502;
        }

        public override ReportBuilderParams GetAvailableParams()
        {
            // Adds MatterChoice to the base parameters so the user can choose the matter that
            // leads to the corporation.
            return base.GetAvailableParams() | ReportBuilderParams.MatterChoice;
        }

        public override object FetchData(IJCProgress progress = null, CancellationToken? cancellationToken = null)
        {
            //The base report
            RpCorpoActorRegisters report = new RpCorpoActorRegisters();

            // Matter
            CorporateBookMatter matter = null;

            // With no preset corporation, an empty MatterIds, or a first matter that is not a
            // CorporateBookMatter, returns the report with no header and no rows.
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

                // Header date is the end date minus one day; nothing is set when the range has no
                // end.
                if (Dates.End != null)
                    report.ProductionDate = Dates.End.Value.AddDays(-1);

                // Written back so DirectorReport gets the corporation id; a second FetchData on
                // this instance then skips MatterIds.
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

                        // Only a positive MinuteBookId leads to a matter; zero or negative leaves
                        // report.Matter unset.
                        if (corporation.MinuteBookId > 0)
                            matter = MatterCreator.Instance.Create(corporation.MinuteBookId, Context) as CorporateBookMatter;
                    }
                }
            }
            if (matter != null)
            {
                report.Matter = new RpMatterInfos(matter);
            }

            // Each register row gets the end date, or tomorrow when there is no end date.
            DateTime reportDate = (Dates != null && Dates.End != null) ? Dates.End.Value : DateTime.Today.AddDays(1);
            DirectorReport shareReport = new DirectorReport(CorpoId, base.LanguageCode, base.Context)
            {
                StartDate = Dates.Start,
                EndDate = Dates.End
            };

            // If the load is not Ok or has no rows, Registers keeps its default value. Projection
            // is deferred, so the rows are built when Registers is read.
            if (shareReport.Load() == Status.Ok && shareReport.Count > 0)
            {
                report.Registers = shareReport.Select(x=> new RpCorpoActorRegister(x, reportDate));
            }

            return report;
        }

        /// <summary>
        /// Always zero; the count does not come from the loaded data.
        /// </summary>
        public override long GetCount()
        {
            return 0;
        }

        #endregion

        #region IReportBuilder Properties

        public override string DataName
        {
            get { return "DirectorRegisters"; }
        }

        #endregion

        #region Public Properties
        public int CorpoId { get; set; }
        #endregion

    }
}
