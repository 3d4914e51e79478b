/*
 * Builds the data for the shareholder register report. FetchData resolves the corporation from the
 * first selected matter or from CorpoId, and fills the header of an RpCorpoActorRegisters. It then
 * optionally builds a title filter from the template's CORPO_ACTOR_TITLE custom parameter. Finally
 * it loads a ShareholderReport with that filter over the start and end dates and maps each row to
 * an RpCorpoActorRegister. CorpoId is overwritten when the matter path finds the corporation.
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
    public class ShareholderRegistersReport : BaseReport, IReportBuilder
    {
        #region constructors
        /// <summary>
        /// The base class gets the context that GetUnrestrictedContext returns for the caller's
        /// context.
        /// </summary>
        public ShareholderRegistersReport(Context context) : base(Singleton<PermissionManager>.Instance.GetUnrestrictedContext(context))
        {
        }
        #endregion

        #region IReportBuilder Members

        public override int GetReportSystemId()
        {
            return 503;
        }

        public override ReportBuilderParams GetAvailableParams()
        {
            // MatterChoice is added to the base parameters so a matter can identify the
            // corporation.
            return base.GetAvailableParams() | ReportBuilderParams.MatterChoice;
        }

        public override object FetchData(IJCProgress progress = null, CancellationToken? cancellationToken = null)
        {
            //The base report
            RpCorpoActorRegisters report = new RpCorpoActorRegisters();

            // Matter
            CorporateBookMatter matter = null;

            // Without a preset corporation, only MatterIds[0] is used. A missing id list or a
            // matter that is not a CorporateBookMatter ends with an empty report.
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

                // Production date is the end date minus one day; nothing is set without an end
                // date.
                if (Dates.End != null)
                    report.ProductionDate = Dates.End.Value.AddDays(-1);

                // Saved for ShareholderReport; any later FetchData on this instance then uses this
                // id instead of MatterIds.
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

                        // The minute book matter is loaded only for a positive MinuteBookId.
                        if (corporation.MinuteBookId > 0)
                            matter = MatterCreator.Instance.Create(corporation.MinuteBookId, Context) as CorporateBookMatter;
                    }
                }
            }
            if (matter != null)
            {
                report.Matter = new RpMatterInfos(matter);
            }

            // The first custom parameter whose Item1 is exactly CORPO_ACTOR_TITLE is taken; its
            // Item2 holds the title list.
            var titlesCustomParams  = TemplateRef.CustomParams.Params.FirstOrDefault(x=>x.Item1.Equals("CORPO_ACTOR_TITLE"));
            int[] titlesFilter = null;

            // Without that parameter titlesFilter stays null. If it exists but nothing matches,
            // the filter is an empty array, not null.
            if (titlesCustomParams!= null)
            {
                ClassificationDef titles = BTClassification.GetClassificationDef(Context, Classes.ClassificationSystemIds.TitlesAndFunctions);
                // Splits on commas and semicolons and drops empty pieces: "A;B,,C" gives A, B and
                // C. Spaces are not trimmed, so " B" keeps its leading space.
                string[] titlesArray = titlesCustomParams.Item2.Split(new char[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries);
                // A titles-and-functions item matches when its Value contains any token as a
                // value, per ContainsValue.
                var titlesResult = titles.Items.Where(x => titlesArray.Any(y => x.Value.ContainsValue(y)));
                // The filter passed on holds the SystemId of each matched item.
                titlesFilter= titlesResult.Select(x => x.SystemId).ToArray();
            }

            // Register rows are stamped with the end date, or with tomorrow when no end date is
            // set.
            DateTime reportDate = (Dates != null && Dates.End != null) ? Dates.End.Value : DateTime.Today.AddDays(1);
            ShareholderReport shareReport = new ShareholderReport(CorpoId, base.LanguageCode, base.Context, titlesFilter)
            {
                StartDate = Dates.Start,
                EndDate = Dates.End
            };

            // Registers is assigned only for an Ok load with rows. Select is deferred, so rows are
            // built when Registers is enumerated.
            if (shareReport.Load() == Status.Ok && shareReport.Count > 0)
            {
                report.Registers = shareReport.Select(x => new RpCorpoActorRegister(x, reportDate));
            }

            return report;
        }

        /// <summary>
        /// Returns zero regardless of the data.
        /// </summary>
        public override long GetCount()
        {
            return 0;
        }

        #endregion

        #region IReportBuilder Properties

        public override string DataName
        {
            get { return "ShareholderRegisters"; }
        }

        #endregion

        #region Public Properties
        public int CorpoId { get; set; }
        #endregion

    }
}
