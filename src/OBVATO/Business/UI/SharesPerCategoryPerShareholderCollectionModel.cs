/*
 * Builds a pivot-style report view of shares per share category per shareholder, with one row per
 * shareholder item and one read-only decimal column for each distinct category found in the data.
 * Columns and custom filters are built when the collection is attached and cleared when it is
 * detached, so they follow the data currently attached. Each category column gets its cell value
 * from a SharesPerCategoryConverter, which looks up that category's quantity in the row and shows
 * 0 when there is none.
 */
using static OBVATO.Core.BusinessTools.ShareholderReportGenerator.SharePerCategoryPerShareholderReport;
using OBVATO.Core.Corporate.DataObjects;
using OBVATO.Core.UI;
using OBVATO.Utilities;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace OBVATO.Business.UI
{
    public class SharesPerCategoryPerShareholderCollectionModel : JCCollectionView
    {
        public SharesPerCategoryPerShareholderCollectionModel(IList collection, JCContainerManager containerManager)
            : base(collection, null, containerManager, false)
        {
            ModelUniqueTag = "SharesPerCategoryPerShareholderCollectionModel";
            Title = UIStrings.MenuShareByCateg;
            RightToolbarItems.Clear();
            FilterWindowIsOpen = true;
            AddExportToExcelToolbarButton();
        }

        public override void AttachCollection()
        {
            base.AttachCollection();
            if (Collection != null)
            {
                BuildColumnDefinitions();
                InitializeCustomFilters(typeof(SharePerCategoryPerShareholderForDate));
            }
            if (CollectionView != null)
            {
                // Rows start ordered by shareholder display name, the same path the first column
                // binds to.
                CollectionView.SortDescriptions.Add(new SortDescription("Shareholder.Actor.DisplayName", ListSortDirection.Ascending));
            }
        }

        public override void DetachCollection()
        {
            base.DetachCollection();
            // Clearing here keeps the next AttachCollection from appending a second set of columns
            // and filters to the old ones.
            ColumnDefinitions.Clear();
            CustomFilters.Clear();
        }

        protected override object GetId(object item)
        {
            return item.GetHashCode();
        }

        private void BuildColumnDefinitions()
        {
            ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.ShareTransactionShareholder, "Shareholder.Actor.DisplayName") { IsReadOnly = true, IsSortable = true });

            // Column building relies on Collection being a List of
            // SharePerCategoryPerShareholderForDate.
            var collection = Collection as List<SharePerCategoryPerShareholderForDate>;
            // Categories are deduplicated by Id alone, so different instances with the same Id
            // give one column, and ordering by name fixes the column order.
            var categories = collection.SelectMany(x => x.SharesPerCategory).Select(x => x.Category).Distinct(new DelegateEquity<Core.Corporate.DataObjects.ShareCategory>((x, y) => x.Id == y.Id, x => x.Id)).OrderBy(x => x.Name);
            foreach (var category in categories)
            {
                // The column binds to the whole row ("."), and the converter picks out this
                // category's quantity; a second instance is set as SortConverter so sorting works
                // on that number.
                ColumnDefinitions.Add(new JCDecimalColumnDefinition(category.Name, ".", false, false, new SharesPerCategoryConverter(category.Id), null) { Width = 80, IsReadOnly = true, StringFormat = "0.####", HorizontalAlignment = System.Windows.HorizontalAlignment.Right, IsSortable = true, SortConverter = new SharesPerCategoryConverter(category.Id) });
            }
        }

        protected override FrameworkElement GetDefaultControl()
        {
            UpdateFilter();
            return new JCPivotReportControl() { DataContext = this };
        }
    }

    public class SharesPerCategoryConverter : JCBaseConverter
    {
        int m_CategoryId;

        public SharesPerCategoryConverter(int id)
        {
            m_CategoryId = id;
        }

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            decimal result = 0;
            var votes = value as SharePerCategoryPerShareholderForDate;

            if (votes != null)
            {
                // Only the first entry whose category Id matches is used; a row with no such
                // entry, or a value of another type, gives 0.
                var vote = votes.SharesPerCategory.FirstOrDefault(x => x.Category.Id == m_CategoryId);

                if (vote != null)
                {
                    result = vote.Quantity;
                }
            }
            return result;
        }
    }
}
