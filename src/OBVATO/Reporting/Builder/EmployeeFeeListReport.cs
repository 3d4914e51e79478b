/*
 * Produces the per-employee fee list. It queries fees attached to the Employee class with ObjectId
 * 0, optionally limited to EmployeeIds. It builds a map from client actor id to matter number out
 * of the indexed matters, then converts each fee using that map. Both sets are counted first and
 * read in pages of 1000, and the two counts together size the progress bar. Cancellation stops the
 * current loop and returns the rows gathered so far.
 */
using System.Collections.Generic;
using System.Threading;
using OBVATO.Classes;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.BusinessTools;
using OBVATO.Core.Filter;
using OBVATO.Core.Types;
using OBVATO.Core.Types.Culturing;
using OBVATO.Reporting.BusinessTools;
using OBVATO.Reporting.Data;
using OBVATO.Reporting.Resources;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Helpers;

namespace OBVATO.Reporting.Builder
{
    public class EmployeeFeeListReport : BaseReport, IReportBuilder
    {
        private int[] m_EmployeeIds;

        public EmployeeFeeListReport(OBVATO.Core.DataObjects.Context context) : base(context)
        {
            Title = "Liste des tarifs par employé";
            SubTitle = "";
        }

        public override int GetReportSystemId() => 16;
        
        public override object FetchData(IJCProgress progress = null, CancellationToken? cancellationToken = default(CancellationToken?))
        {
            if (progress != null)
            {
                progress.Reset(JCReportingStrings.TxtGeneratingReport);
                progress.IncrementValue(null, TemplateRef?.Name != null ? TemplateRef.Name.Value : Title);
            }
            var data = new List<RpEmployeeFee>();
            var criteria = new Criteria();
            // Limits the query to fee records whose owner class is Employee and whose ObjectId is
            // 0.
            criteria.Add(new Criterion(BusinessEntity.Fee, FeeAttributes.ObjectClassId, ClassIds.Get(typeof(Employee)), Criterion.Operators.Equal));
            criteria.Add(new Criterion(BusinessEntity.Fee, FeeAttributes.ObjectId, 0, Criterion.Operators.Equal));
            // Without EmployeeIds, the fees of every employee are included.
            if (EmployeeIds != null && EmployeeIds.Length > 0)
            {
                criteria.Add(new Criterion(BusinessEntity.Fee, FeeAttributes.EmployeeId, EmployeeIds, Criterion.Operators.InList));
            }

            var fees = new FeeCollection(Context);
            var feeCount = fees.QueryCount(criteria);

            var feesEnumerable = EnumerableHelper.Paginate(
                    feeCount,
                    (offset, limit) =>
                    {
                        // Each page gets a fresh collection sorted by Code and then Id, so every
                        // offset refers to the same ordering.
                        fees = new FeeCollection(Context);
                        fees.SortDescriptor.Add(BusinessEntity.Fee, FeeAttributes.Code);
                        fees.SortDescriptor.Add(BusinessEntity.Fee, StandardAttributes.Id);

                        fees.Load(criteria, offset, limit);
                        return fees;
                    },
                    1000);

            var matters = new IndexedMatterCollection(Context);
            // Matters are selected by a fixed FolderFlags value and sorted by Id when paged.
            var matterCriterion = new Criterion(IndexedDataEntity.Matter, IndexedMatterAttributes.FolderFlags, 0b00010010);

            var matterCount = matters.QueryCount(matterCriterion);
            var mattersEnumerable = EnumerableHelper.Paginate(
                    matterCount,
                    (offset, limit) =>
                    {
                        matters = new IndexedMatterCollection(Context);
                        matters.SortDescriptor.Add(IndexedDataEntity.Matter, StandardAttributes.Id);

                        matters.Load(matterCriterion, offset, limit);
                        return matters;
                    },
                    1000);

            if (progress != null)
            {
                // One progress step is counted per matter and per fee.
                progress.Maximum = feeCount + matterCount;
                progress.Value = 0;
            }
            var actorMatterMap = new Dictionary<int, string>();
            foreach (IndexedMatter matter in mattersEnumerable)
            {
                // A later matter for the same client overwrites the earlier one, so with Id
                // sorting the number of the highest-Id matter wins. Matters without a client are
                // stored under key 0.
                actorMatterMap[matter.ClientActorId ?? 0] = matter.Number;
                if (progress != null)
                {
                    progress.Value++;
                }
                // Breaking here still lets the fee loop start, and that loop adds one fee before
                // its own check stops it.
                if (cancellationToken != null && cancellationToken.Value.IsCancellationRequested)
                {
                    break;
                }
            }
            foreach (Fee fee in feesEnumerable)
            {
                data.Add(new RpEmployeeFee(fee, actorMatterMap));
                if (progress != null)
                {
                    progress.Value++;
                }
                if (cancellationToken != null && cancellationToken.Value.IsCancellationRequested)
                {
                    break;
                }
            }
            return data;
        }

        public int[] EmployeeIds
        {
            get => m_EmployeeIds;
            // Compares array references, not contents.
            set
            {
                if (m_EmployeeIds != value)
                {
                    m_EmployeeIds = value;
                }
            }
        }

        public override long GetCount()
        {
            // The count uses only the employee filter, not the class and ObjectId criteria of
            // FetchData. With no EmployeeIds the criterion is null.
            var criteria = EmployeeIds != null && EmployeeIds.Length > 0 ? new Criterion(BusinessEntity.Fee, FeeAttributes.EmployeeId, this.EmployeeIds, Criterion.Operators.InList) : null;
            FeeCollection fees = new FeeCollection(Context);
            long rows = fees.QueryCount(criteria);
            return rows;
        }

        public override string DataName => "Tarifs";
    }
}
