/*
 * Lists the employees whose ids are in EmployeeIds. It counts them, sets the progress maximum to
 * that count, then reads them in pages of 1000 sorted by Id and turns each one into a list item.
 * Cancellation ends the loop and returns the items collected so far.
 */
using System.Collections.Generic;
using System.Threading;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.BusinessTools;
using OBVATO.Core.Filter;
using OBVATO.Core.Types;
using OBVATO.Reporting.Data;
using OBVATO.Reporting.Resources;
using OBVATO.Utilities.Helpers;
using OBVATO.Utilities;

namespace OBVATO.Reporting.Builder
{
    public class EmployeeListReport : BaseReport, IReportBuilder
    {
        private int[] m_EmployeeIds;

        public EmployeeListReport(OBVATO.Core.DataObjects.Context context) : base(context)
        {
            Title = "Liste des employés";
            SubTitle = "";
        }

        public override int GetReportSystemId() => 13;
        
        public override object FetchData(IJCProgress progress = null, CancellationToken? cancellationToken = default(CancellationToken?))
        {
            if (progress != null)
            {
                progress.Reset(JCReportingStrings.TxtGeneratingReport);
                // Shows the template name when one is set, and the title otherwise.
                progress.IncrementValue(null, TemplateRef?.Name != null ? TemplateRef.Name.Value : Title);
            }
            var data = new List<RpEmployeeListItem>();
            // The same InList criterion on EmployeeIds is used for the count, for every page and
            // in GetCount, so all three describe the same set.
            var criterion = new Criterion(BusinessEntity.Employee, StandardAttributes.Id, this.EmployeeIds, Criterion.Operators.InList);

            var employees = new EmployeeCollection(Context);
            long rows = employees.QueryCount(criterion);
            if (progress != null)
            {
                progress.Maximum = rows;
                progress.Value = 0;
            }

            var enumerable = EnumerableHelper.Paginate(
                rows,
                (offset, limit) =>
                {
                    // A new collection is built per page and sorted by Id, so each offset refers
                    // to the same ordering.
                    employees = new EmployeeCollection(Context);
                    employees.SortDescriptor.Add(BusinessEntity.Employee, StandardAttributes.Id);

                    employees.Load(criterion, offset, limit);
                    return employees;
                },
                1000);
            foreach (Employee item in enumerable)
            {
                data.Add(new RpEmployeeListItem(item));
                if (progress != null)
                {
                    progress.Value++;
                }
                // This is checked after the item is added, so a cancelled run still returns that
                // item.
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
            set
            {
                // Compares array references, so assigning the same instance changes nothing.
                if (m_EmployeeIds != value)
                {
                    m_EmployeeIds = value;
                }
            }
        }

        public override long GetCount()
        {
            // Counts with the same criterion FetchData uses, without loading any employees.
            var criteria = new Criterion(BusinessEntity.Employee, StandardAttributes.Id, this.EmployeeIds, Criterion.Operators.InList);
            EmployeeCollection employees = new EmployeeCollection(Context);
            long rows = employees.QueryCount(criteria);
            return rows;
        }

        public override string DataName => "Employees";
    }
}
