/*
 * Builds the data for the share register report. FetchData first resolves the corporation and its
 * minute book matter the same way as the other register builders. It then loads a ShareReport as
 * of the end date and splits its rows: capital action increase and decrease rows go to one side,
 * and all other rows become RpShareRegister entries. For each capital action, a row is added per
 * actor in the same category, using that actor's latest balance before the action. Groups whose
 * last balance is zero are flagged inactive, and everything is sorted by category, series, name
 * and date.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using OBVATO.SYRANOR.BusinessTools;
using OBVATO.SYRANOR.Main;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.Collections;
using OBVATO.Core.Corporate.BusinessTools;
using OBVATO.Core.Corporate.DataObjects;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.BusinessTools;
using OBVATO.Core.Filter;
using OBVATO.Core.I18n;
using OBVATO.Core.Modules;
using OBVATO.Core.Types;
using OBVATO.Core.Utils;
using OBVATO.Core.Value;
using OBVATO.Reporting.BusinessTools;
using OBVATO.Utilities;
using OBVATO.Utilities.Compare;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Reporting.Builder
{
    public class ShareRegistersReport : BaseReport, IReportBuilder
    {
        #region constructors
        /// <summary>
        /// The base class is built from the context returned by GetUnrestrictedContext, not the
        /// caller's context.
        /// </summary>
        public ShareRegistersReport(Context context) : base(Singleton<PermissionManager>.Instance.GetUnrestrictedContext(context))
        {
        }
        #endregion

        #region IReportBuilder Members

        public override int GetReportSystemId()
        {
            return 504;
        }

        public override ReportBuilderParams GetAvailableParams()
        {
            return base.GetAvailableParams() | ReportBuilderParams.MatterChoice;
        }

        public override object FetchData(IJCProgress progress = null, CancellationToken? cancellationToken = null)
        {
            //The base report
            RpShareRegisters report = new RpShareRegisters();

            // Matter
            CorporateBookMatter matter = null; 

            // Zero CorpoId means the corporation comes from the first of MatterIds. No ids, or a
            // matter that fails the CorporateBookMatter cast, return the empty report.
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

                // Production date = end date minus one day; left unset without an end date.
                if (Dates.End != null)
                    report.ProductionDate = Dates.End.Value.AddDays(-1);

                // Written back for the ShareReport below; later calls on this instance reuse it
                // and ignore MatterIds.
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

                        // A minute book matter is created only when MinuteBookId is positive.
                        if (corporation.MinuteBookId > 0)
                            matter = MatterCreator.Instance.Create(corporation.MinuteBookId, Context) as CorporateBookMatter;
                    }
                }
            }
            if (matter != null)
            {
                report.Matter = new RpMatterInfos(matter);
            }

            // The ShareReport is taken at the end date, or at tomorrow when the range has no end.
            ShareReport shareReport = new ShareReport(CorpoId, (Dates.End != null) ? Dates.End.Value : DateTime.Today.AddDays(1), base.LanguageCode, base.Context);
            if (shareReport.Load() == Status.Ok && shareReport.Count > 0)
            {

                // Capital action increase and decrease rows are kept apart as templates; they are
                // built with the single-argument RpShareRegister constructor and are never added
                // to Registers directly.
                var revocationCategories = shareReport.Where(x => (x.OperationType == (int)OBVATO.Core.Corporate.DataObjects.ShareOperations.CapitalActionIncrease) || (x.OperationType == (int)OBVATO.Core.Corporate.DataObjects.ShareOperations.CapitalActionDecrease))
                                              .Select(x => new RpShareRegister(x)).ToList();

                List<RpShareRegister> listShareReg = new List<RpShareRegister>();
                // Every row that is not a capital action; this same list is also handed to each
                // RpShareRegister, along with the matter, as context.
                List<ShareReportItem> listShares = shareReport.Where(x => (x.OperationType != (int)OBVATO.Core.Corporate.DataObjects.ShareOperations.CapitalActionIncrease) && (x.OperationType != (int)OBVATO.Core.Corporate.DataObjects.ShareOperations.CapitalActionDecrease)).ToList();

                foreach (ShareReportItem rpItem in listShares)
                {
                    listShareReg.Add(new RpShareRegister(rpItem, listShares, matter));
                }

                // Registers holds a List<RpShareRegister> here. The cast-and-Add below depends on
                // that.
                report.Registers = listShareReg;

                //special integration for categories et shareholders with a balance of zero, the cateogory dosnt display at all
                foreach (var group in report.Registers.GroupBy(x => x.CategoryId + " - " + x.Name))
                {
                    // The key joins CategoryId and Name, e.g. category 3 and name X give "3 - X".
                    // Within a group, rows keep the order of listShares, so the last row is the
                    // last one loaded. Last balances of 100 then 0 flag every row in the group
                    // inactive; a null balance counts as zero.
                    RpShareRegister last = group.Last();

                    if (last.Balance.GetValueOrDefault() == 0)
                    {
                        foreach (RpShareRegister reg in group)
                            reg.IsInactive = true;
                    }
                }
                #region RpShareRegister the revocation (_category_actor)
                //Handle the renouncement
                if (revocationCategories.Count > 0)
                {
                    // Capital actions are handled in date order. Each one re-runs the query on
                    // Registers, so rows added for an earlier action are part of the source for
                    // later ones.
                    var capItems = revocationCategories.OrderBy(x => x.Date);

                    foreach (var capAction in capItems)
                    {
                        // Only rows in the capital action's category are taken, grouped by
                        // shareholder. GroupBy reads the whole source before the first group comes
                        // back, so adding to Registers inside this loop does not break the
                        // enumeration.
                        var categories = report.Registers.Where(x => x.CategoryId == capAction.CategoryId).GroupBy(x => x.ActorId);
                        foreach (var category in categories)
                        {
                            var allActionsForParicularShareholder = category.OrderBy(x => x.Date).ToList();

                            // Takes the shareholder's last row dated strictly before the action. A
                            // shareholder with no earlier row in that category gets no added row.
                            var actionForActionnaire = allActionsForParicularShareholder.Where(x => x.Date < capAction.Date).LastOrDefault();
                            #region Action for current position
                            if (actionForActionnaire != null)
                            {
                                //Determine how the action might be affected
                                var capData = capAction.Clone();
                                // The clone keeps the capital action's own fields but takes the
                                // shareholder's identity, category and balance.
                                capData.Name = actionForActionnaire.Name;
                                capData.Category = actionForActionnaire.Category;
                                capData.CategoryId = actionForActionnaire.CategoryId;
                                capData.ActorId = actionForActionnaire.ActorId;
                                capData.Balance = actionForActionnaire.Balance;
                                capData.BalanceFormatted = actionForActionnaire.Balance.GetValueOrDefault().ToCorporativeNumber(null, "####");

                                if (capAction.ConsiderationPerShare != null)
                                {
                                    // Total consideration = balance × consideration per share: a
                                    // balance of 100 at 2.5 per share gives 250. A null balance
                                    // leaves the total null, which the formatter prints as zero.
                                    capData.ConsiderationTotal = capData.Balance * capAction.ConsiderationPerShare;
                                    // "N" formatting uses the current UI culture's group and
                                    // decimal separators.
                                    capData.ConsiderationTotalFormatted = capData.ConsiderationTotal.GetValueOrDefault().ToString("N", System.Globalization.CultureInfo.CurrentUICulture);
                                }


                                (report.Registers as List<RpShareRegister>).Add(capData);
                            }
                            #endregion
                        }
                    }
                }
                #endregion
            }

            // === TRI ===
            if (report.Registers != null)
                report.Registers = report.Registers
                    .OrderBy(x => x.Category)        // 1. Catégorie : Ordinaire, Préférentielle A, Préférentielle B, etc.
                    .ThenBy(x => x.Series)           // 2. Séries
                    .ThenBy(x => x.Name)             // 3. Actionnaire : A-Z
                    .ThenBy(x => x.Date)             // 4. Date : chronologique
                    .ToList();

            // If the load fails or has no rows, Registers is never assigned and the sort is
            // skipped.
            return report;
        }

        /// <summary>
        /// Fixed zero; not computed from the registers.
        /// </summary>
        public override long GetCount()
        {
            return 0;
        }

        #endregion

        #region IReportBuilder Properties

        public override string DataName
        {
            get { return "ShareRegisters"; }
        }

        #endregion

        #region Public Properties
        public int CorpoId { get; set; }
        #endregion

    }
}
