/*
 * Provides two report builders that query ledger and matter data themselves instead of reshaping a
 * base builder's output. TrialBalanceReport fixes one date range per run, walks the accounts in
 * number order and asks each for its balance. It bounds the start date only for revenue and
 * expense accounts. MatterCorpoListReport combines optional matter-id and bureau-id filters with a
 * required classification filter, then loads matters page by page, attaching their
 * classifications, intervenors and metadata, and keeps only the corporate-book matters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using OBVATO.Core;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.BusinessTools;
using OBVATO.Core.Filter;
using OBVATO.Core.Types;
using OBVATO.Reporting;
using OBVATO.Reporting.Resources;
using OBVATO.Utilities.Helpers;

namespace OBVATO.Reporting.Builder {
    /// <summary>
    /// Trial balance: every account with its debit or credit balance at the end date (today when
    /// none); the accounts of the statement of earnings count from the start of the range, or of
    /// the fiscal year of the end date, the others from their first posting. A count of 0 is always
    /// returned.
    /// </summary>
    public class TrialBalanceReport : BaseReport, IReportBuilder {

        public TrialBalanceReport(Context context) : base(context) {
            Title = "Balance de vérification";
            SubTitle = "";
        }

        public override int GetReportSystemId() {
            return 203;
        }

        public override ReportBuilderParams GetAvailableParams() {
            return base.GetAvailableParams() | ReportBuilderParams.DateRange;
        }

        public override object FetchData(IJCProgress progress = null, CancellationToken? cancellationToken = null) {
            DateTime end = Dates.End ?? DateTime.Today;
            DateTime? start = Dates.Start;
            // A DateTime.MinValue from GetFiscalYearStart becomes null. This leaves the revenue
            // and expense accounts open at the start, just like the other accounts.
            if (!start.HasValue) {
                start = BTGL.GetFiscalYearStart(Context, end);
                if (start == DateTime.MinValue) start = null;
            }
            // SubTitle is empty after construction, so the first FetchData sets it from end. Later
            // calls keep that text even if Dates.End changes.
            if (string.IsNullOrEmpty(SubTitle))
                SubTitle = string.Format(JCReportingStrings.TxtPeriodTo, end.ToShortDateString());

            var accounts = new GLAccountCollection(Context);
            accounts.Load();
            var result = new List<RpGLAccount>();
            foreach (GLAccount account in accounts.OrderBy(x => x.Number)) {
                bool ofEarnings = account.Category == GLAccountCategory.Revenue || account.Category == GLAccountCategory.Expense;
                var range = new DateRange(ofEarnings ? start : null, end);
                result.Add(new RpGLAccount(account, account.GetBalance(range, GLBalanceKind.Debit)));
                // Cancellation is checked after the current account is added. A cancelled run
                // therefore returns the accounts done so far, including that one, and does not
                // throw.
                if (cancellationToken != null && cancellationToken.Value.IsCancellationRequested)
                    break;
            }
            return result;
        }

        public override long GetCount() {
            return 0;
        }

        public override string DataName {
            get { return "Accounts"; }
        }
    }

    public class MatterCorpoListReport : BaseReport, IReportBuilder {

        public MatterCorpoListReport(Context context) : this(context, null) { }

        /// <summary>
        /// The ids are copied into an array once; when ids is null, MatterIds is left as it is.
        /// </summary>
        public MatterCorpoListReport(Context context, IEnumerable<int> ids) : base(context) {
            if (ids != null)
                MatterIds = ids.ToArray();
            Title = "Liste de dossiers";
            SubTitle = "";
        }

        public override int GetReportSystemId() {
            return 45;
        }

        public override ReportBuilderParams GetAvailableParams() {
            return base.GetAvailableParams() | ReportBuilderParams.MatterChoice | ReportBuilderParams.InfoBureauChoice;
        }

        public override object FetchData(IJCProgress progress = null, CancellationToken? cancellationToken = null) {

            List<RpMatterCorpoFullInfos> matters = new List<RpMatterCorpoFullInfos>();
            MatterCollection mat = new MatterCollection(Context);
            Criteria ctr = new Criteria();

            // Each filter is added only when its id list is not empty, so an empty list means no
            // restriction rather than an empty result.
            if (MatterIds != null && MatterIds.Length > 0)
            {
                ctr.Add(new Criterion(MatterEntity.Matter, StandardAttributes.ID, MatterIds, Criterion.Operators.In));
            }
            if (InfoBureauIds != null && InfoBureauIds.Length > 0)
            {
                ctr.Add(new Criterion(MatterEntity.Matter, MatterAttributes.InfoBureauId, InfoBureauIds, Criterion.Operators.In));
            }

            // These classification item ids are required: when there are none, an empty list is
            // returned before any matter is loaded.
            var ctrs = BTMatter.GetMatterTypeClassificationItemIds(10, Context, true);
            if (ctrs == null || !ctrs.Any())
                return matters;

            ctr.Add(new Criterion(MatterEntity.Matter, MatterAttributes.MatterTypeClassificationId, ctrs.ToArray(), Criterion.Operators.In));

            // The loop stops only on a page that loads no matters. For example, 2000 matching
            // matters take loads at offsets 0 and 999, then 1998 with 2 rows, and finally an empty
            // load at 2997.
            int limit = 999;
            uint offset = 0;

            do
            {
                mat = new MatterCollection(Context);
                // A fixed ascending ID sort keeps the offset paging stable, so successive pages
                // neither overlap nor skip rows.
                mat.SortDescriptor.Add(MatterEntity.Matter, StandardAttributes.ID, SortOrder.ASC, SortNullOptions.Default);

                mat.Load(ctr, offset, (uint)limit);

                // The related data is attached from the bottom up: definitions to items, items to
                // links, then links to matters, so each matter gets the whole chain.
                var lnks = mat.LoadRelatedClassifications();
                var cli = lnks.LoadRelatedClassificationItems();
                var def = cli.LoadRelatedClassificationDefs();
                cli.AssignClassificationDefs(def);

                lnks.AssignClassificationItems(cli);
                mat.AssignClassifications(lnks);

                // The intervenors get their classification links only, without the item and
                // definition loads done for the matters.
                var interv = mat.LoadRelatedIntervenors();
                lnks = interv.LoadRelatedClassifications();
                interv.AssignClassifications(lnks);
                mat.AssignIntervenors(interv);

                var meta = mat.LoadRelatedMetaDatas();
                mat.AssignMetaDatas(meta);

                // The offset moves on before any filtering, so it counts every loaded matter,
                // including those dropped below.
                offset += (uint)limit;

                // Only CorporateBookMatter instances are kept; any other matter type on the page
                // is dropped.
                foreach (CorporateBookMatter matter in mat.OfType<CorporateBookMatter>()) {
                    matters.Add(new RpMatterCorpoFullInfos(matter));
                }
            } while (mat.Any());

            return matters;
        }

        public override long GetCount() {
            return 0;
        }

        public override string DataName {
            get { return "Matters"; }
        }

    }
}
