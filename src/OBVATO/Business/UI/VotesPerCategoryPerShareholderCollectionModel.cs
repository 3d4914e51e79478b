/*
 * Builds a pivot-style report view of votes per share category per shareholder, with the same
 * attach and detach cycle as the shares report plus two derived columns. Each row is one
 * shareholder item, and each distinct category gets a decimal column showing that category's vote
 * quantity. An optional total column sums all categories of the row, and a percent column gives
 * the row's votes as a share of all votes in the collection. Three converters compute these cell
 * values from the whole row object.
 */
using static OBVATO.Core.BusinessTools.ShareholderReportGenerator.VotesPerCategoryPerShareholderReport;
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
    public class VotesPerCategoryPerShareholderCollectionModel : JCCollectionView
    {
        public VotesPerCategoryPerShareholderCollectionModel(IList collection, JCContainerManager containerManager)
            : base(collection, null, containerManager, false)
        {
            ModelUniqueTag = "VotesPerCategoryPerShareholderCollectionModel";
            Title = UIStrings.MenuVotesByCateg;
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
                InitializeCustomFilters(typeof(VotesPerCategoryPerShareholderForDate));
            }
            if (CollectionView != null)
            {
                // Initial order is by shareholder display name, the same path the first column
                // binds to.
                CollectionView.SortDescriptions.Add(new SortDescription("Shareholder.Actor.DisplayName", ListSortDirection.Ascending));
            }
        }

        public override void DetachCollection()
        {
            base.DetachCollection();
            // Cleared after detaching so the next attach rebuilds columns and filters for the new
            // data instead of adding to the old ones.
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
            // VotesPerCategoryPerShareholderForDate.
            var collection = Collection as List<VotesPerCategoryPerShareholderForDate>;
            // Categories are deduplicated by Id alone and ordered by name, giving one column per
            // category in a fixed order.
            var categories = collection.SelectMany(x => x.VotesPerCategory).Select(x => x.Category).Distinct(new DelegateEquity<Core.Corporate.DataObjects.ShareCategory>((x, y) => x.Id == y.Id, x => x.Id)).OrderBy(x => x.Name);
            foreach (var category in categories)
            {
                ColumnDefinitions.Add(new JCDecimalColumnDefinition(category.Name, ".", false, false, new VotesPerCategoryConverter(category.Id), null) { Width = 80, IsReadOnly = true, StringFormat = "0.####", HorizontalAlignment = System.Windows.HorizontalAlignment.Right, IsSortable = true, SortConverter = new VotesPerCategoryConverter(category.Id) });
            }
            // The grand total is summed once over every row at build time and kept by the percent
            // converter, so percentages are measured against the whole attached collection, not
            // against rows left after filtering.
            decimal total = collection.Sum(x => x.VotesPerCategory.Sum(y => y.VoteQuantity));
            // A total column appears only with two or more distinct categories, since with one
            // category it would repeat that column; Count() runs the deduplicating query again.
            if (categories.Count() > 1)
            {
                ColumnDefinitions.Add(new JCDecimalColumnDefinition(BUIStrings.TxtTotal, ".", false, false, new VotesTotalConverter(), null) { Width = 80, IsReadOnly = true, StringFormat = "0.####", HorizontalAlignment = System.Windows.HorizontalAlignment.Right, IsSortable = true, SortConverter = new VotesTotalConverter() });
            }
            // The percent column is always added and shows two decimals, while the quantity
            // columns show up to four.
            ColumnDefinitions.Add(new JCDecimalColumnDefinition(BUIStrings.TxtPercent, ".", false, false, new VotesPourcentConverter(total), null) { Width = 120, IsReadOnly = true, StringFormat = "0.00", HorizontalAlignment = System.Windows.HorizontalAlignment.Right, IsSortable = true, SortConverter = new VotesPourcentConverter(total) });
        }

        protected override FrameworkElement GetDefaultControl()
        {
            UpdateFilter();
            return new JCPivotReportControl() { DataContext = this };
        }
    }

    public class VotesPerCategoryConverter : JCBaseConverter
    {
        int m_CategoryId;

        public VotesPerCategoryConverter(int id)
        {
            m_CategoryId = id;
        }

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            decimal result = 0;
            var votes = value as VotesPerCategoryPerShareholderForDate;

            if (votes != null)
            {
                // Only the first entry for this category Id counts; a missing entry or a value of
                // another type gives 0.
                var vote = votes.VotesPerCategory.FirstOrDefault(x => x.Category.Id == m_CategoryId);

                if (vote != null)
                {
                    result = vote.VoteQuantity;
                }
            }
            return result;
        }
    }

    public class VotesTotalConverter : JCBaseConverter
    {
        public VotesTotalConverter()
        {
        }

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            decimal result = 0;
            var votes = value as VotesPerCategoryPerShareholderForDate;

            if (votes != null)
            {
                // Sums every category entry of the row, so it equals the sum of the per-category
                // columns when each category appears once.
                result = votes.VotesPerCategory.Sum(x => x.VoteQuantity);
            }
            return result;

        }
    }

    public class VotesPourcentConverter : JCBaseConverter
    {
        decimal m_total;

        public VotesPourcentConverter(decimal total)
        {
            m_total = total;
        }

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            decimal result = 0;
            var votes = value as VotesPerCategoryPerShareholderForDate;

            // A zero grand total, as with an empty collection, leaves every cell at 0 instead of
            // dividing by zero.
            if (votes != null && m_total != 0)
            {
                // Multiplying before dividing keeps decimal precision: 50 votes out of a total of
                // 150 gives 5000 / 150 = 33.333..., rounded to 33.33, and Math.Round on a decimal
                // rounds midpoints to even.
                result = 100 * votes.VotesPerCategory.Sum(x => x.VoteQuantity) / m_total;
                result = Math.Round(result, 2);
            }
            return result;

        }
    }
}
