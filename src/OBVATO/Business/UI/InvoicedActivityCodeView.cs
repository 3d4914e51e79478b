/*
 * Presents invoiced activity report rows grouped by activity code. It adds a single read-only,
 * sortable Code column whose text colour comes from each row's Color value, and builds its filters
 * from RpInvoicedActivityCodeModel. Once the base view has attached the collection, it adds an
 * ascending sort on Code.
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
    public class InvoicedActivityCodeView : InvoicedActivityBaseView
    {
        public InvoicedActivityCodeView(IList collection, DateRange reportRange, JCContainerManager containerManager,int reportId) : base(collection, reportRange, containerManager,reportId)
        {
            // Prefix for column UniqueTag values, so the Code column is tagged
            // InvoicedActivityCodeView.Code.
            ModelUniqueTag = "InvoicedActivityCodeView";
        }

        public override void AddViewColumns()
        {
            ColumnDefinitions.Add(new JCTextColumnDefinition(BUIStrings.ActivityDefCode, "Code", true, true) { IsReadOnly = true, IsSortable = true, NameFunc = delegate { return BUIStrings.ActivityDefCode; }, ForegroundBindingName = "Color" ,ForegroundConverter = new JCColorToBrushConverter(),UniqueTag = ModelUniqueTag + ".Code" });
        }

        public override void InitViewFilters()
        {
            InitializeCustomFilters(typeof(RpInvoicedActivityCodeModel));
        }

        public override void AttachCollection()
        {
            base.AttachCollection();
            if (CollectionView != null)
            {
                // Appended rather than replacing: if the base attach left any sort descriptions,
                // they take precedence and Code only orders rows within them.
                CollectionView.SortDescriptions.Add(new SortDescription("Code", ListSortDirection.Ascending));
            }
        }

        public override InvoicedActivityMainModel.InvoicedActivityViewType View
        {
            get { return InvoicedActivityMainModel.InvoicedActivityViewType.Code; }
        }
    }
}
