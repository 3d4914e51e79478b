/*
 * Extends the per-employee invoiced activity view with an activity code column, so rows are split
 * by employee and code. The employee columns from the base AddViewColumns come first and a
 * coloured Code column is appended. Filters are built from RpInvoicedActivityEmployeCodeModel.
 * After the base attach, the inherited sort is replaced by employee name and then code.
 */
using OBVATO.Core.UI;
using OBVATO.Core.UI.UIFilters;
using OBVATO.Reporting.Model;
using OBVATO.Utilities.Conversion;
using OBVATO.Utilities.Helpers;
using System.Collections;
using System.ComponentModel;
using System.Windows.Data;

namespace OBVATO.Business.UI
{
    public class InvoicedActivityEmployeCodeView : InvoicedActivityEmployeView
    {
        public InvoicedActivityEmployeCodeView(IList collection, DateRange reportRange, JCContainerManager containerManager, int reportId) 
            : base(collection, reportRange, containerManager, reportId)
        {
            ModelUniqueTag = "InvoicedActivityEmployeCodeView";
        }

        public override void AddViewColumns()
        {
            // Base columns are added first, so the employee identifier, actor icon and name
            // columns sit to the left of Code.
            base.AddViewColumns();
            ColumnDefinitions.Add(new JCTextColumnDefinition(BUIStrings.ActivityDefCode, "Code", true, true) { IsReadOnly = true, IsSortable = true, NameFunc = delegate { return BUIStrings.ActivityDefCode; }, ForegroundBindingName = "Color" ,ForegroundConverter = new JCColorToBrushConverter()  ,UniqueTag = ModelUniqueTag + ".HourlyFee" });
        }

        public override void InitViewFilters()
        {
            InitializeCustomFilters(typeof(RpInvoicedActivityEmployeCodeModel));
        }

        public override void AttachCollection()
        {
            base.AttachCollection();
            if (CollectionView != null)
            {
                // Clearing drops the EmployeName sort that the base AttachCollection already
                // added; without it EmployeName would appear twice. The resulting order is
                // EmployeName ascending, then Code ascending within each employee.
                CollectionView.SortDescriptions.Clear();
                CollectionView.SortDescriptions.Add(new SortDescription("EmployeName", ListSortDirection.Ascending));
                CollectionView.SortDescriptions.Add(new SortDescription("Code", ListSortDirection.Ascending));
            }
        }

        public override InvoicedActivityMainModel.InvoicedActivityViewType View
        {
            get { return InvoicedActivityMainModel.InvoicedActivityViewType.EmployeeCode; }
        }
    }
}
