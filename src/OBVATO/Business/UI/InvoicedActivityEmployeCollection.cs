/*
 * Presents invoiced activity rows grouped by employee, with columns for the employee's bureau
 * identifier, an actor-type icon and the employee name. Filters come from
 * RpInvoicedActivityEmployeModel, and rows are sorted ascending on employee name. The icon column
 * gets its image from JCActorIdToIconConverter. That converter turns the bound EmployeId into an
 * indexed actor through the shared IndexedActorCreator instance and hands it to an indexed actor
 * icon converter; it only converts one way.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;
using OBVATO.Core.UI.UIFilters;
using OBVATO.Reporting.Model;
using OBVATO.Utilities;
using OBVATO.Utilities.Conversion;
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Data;
using OBVATO.Utilities.Helpers;

namespace OBVATO.Business.UI
{
    public class InvoicedActivityEmployeView : InvoicedActivityBaseView
    {
        public InvoicedActivityEmployeView(IList collection, DateRange reportRange, JCContainerManager containerManager, int reportId) 
            : base(collection, reportRange, containerManager, reportId)
        {
            ModelUniqueTag = "InvoicedActivityEmployeView";
        }

        public override void AddViewColumns()
        {
            ColumnDefinitions.Add(new JCTextColumnDefinition(Core.CoreStrings.BureauEmployeTitle, "EmployeeInfoBureauIdentifiant", true, true) { IsReadOnly = true, IsSortable = true, NameFunc = delegate { return Core.CoreStrings.BureauEmployeTitle; } });
            // The view's Context is passed in once here and reused for every row the converter
            // resolves.
            ColumnDefinitions.Add(new JCIconColumnDefinition(Core.UI.UIStrings.ActorType, "EmployeId", new JCActorIdToIconConverter(Context), false) { IsReadOnly = true, UniqueTag = ModelUniqueTag + ".EmployeId" });
            ColumnDefinitions.Add(new JCTextColumnDefinition(Core.UI.UIStrings.Employee, "EmployeName", true, true) { IsReadOnly = true, IsSortable = true, NameFunc = delegate { return Core.UI.UIStrings.Employee; }, UniqueTag = ModelUniqueTag + ".EmployeName" });
        }

        public  override void InitViewFilters()
        {
            InitializeCustomFilters(typeof(RpInvoicedActivityEmployeModel));
        }

        public override void AttachCollection()
        {
            base.AttachCollection();
            if (CollectionView != null)
            {
                // Appended to whatever sort the base attach set up;
                // InvoicedActivityEmployeCodeView clears these before adding its own two sort
                // keys.
                CollectionView.SortDescriptions.Add(new SortDescription("EmployeName", ListSortDirection.Ascending));
            }
        }

        public override InvoicedActivityMainModel.InvoicedActivityViewType View
        {
            get { return InvoicedActivityMainModel.InvoicedActivityViewType.Employee; }
        }

    }

    /// <summary>
    /// Binding converter from an actor id to its icon: it builds the indexed actor for the id
    /// through IndexedActorCreator, then delegates to JCIndexedActorIconConverter for the image.
    /// </summary>
    public class JCActorIdToIconConverter : JCBaseConverter
    {
        private JCIndexedActorIconConverter converter;
        private Context context;

        public JCActorIdToIconConverter(Context context)
        {
            converter = new JCIndexedActorIconConverter();
            this.context = context;
        }

        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value != null)
            {
                // The value is unboxed as int, so the binding must supply an int id; a null id
                // yields a null icon instead of an exception.
                int actorId = (int)value;
                return converter.Convert(Singleton<IndexedActorCreator>.Instance.Create(actorId, context), targetType, parameter, culture);
            }

            return null;
        }

        public override object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // One-way only: the icon column is read-only, so writing a value back is not supported
            // and throws.
            throw new NotImplementedException("Cannot convert back!");
        }
    }
}
