/*
 * A selection list of corporations used as share category templates. It has a name column and a
 * column listing the corporation's active share categories, and results are sorted by name. For
 * each classification defined on ShareCategory it adds a filter that matches a corporation through
 * the ids of its share categories. The converter at the end turns a corporation's category
 * collection into the text shown in the second column.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.ComponentModel;
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;
using OBVATO.Core.Corporate.DataObjects;
using OBVATO.Utilities.Extensions;
using JCCore = OBVATO.Core;
using JCCUtil = OBVATO.Utilities;
using JCCON = OBVATO.Core.Converters;


namespace OBVATO.Business.UI
{
    public class JCSharesCategoryTemplateCollectionModel : JCBusinessObjectCollectionView<CorporationInfo>
    {
        public JCSharesCategoryTemplateCollectionModel(ObservableCollection<CorporationInfo> collection, bool showSaveCancel = false)
            : base(collection, showSaveCancel)
        {
            this.ModelUniqueTag = "JCSharesCategoryTemplateCollectionModel";

            this.Title = UIStrings.SelectTemplate;

            this.ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.MoralActorTitle, "Actor.DisplayName", true, false) { IsSortable = true });

            this.ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.ShareCategories, "ShareCategories", true, true, new JCShareCategoriesNamesConverter()) { IsSortable = true });

            this.InitializeCustomFilters(typeof(OBVATO.Core.Corporate.DataObjects.CorporationInfo));

            // One JCClassificationFilter per classification definition. Each filter maps a
            // corporation to the array of Ids of all its share categories, ended ones included, so
            // a corporation matches through any of its categories.
            foreach (var classDef in OBVATO.Core.BusinessTools.BTClassification.GetClassificationDef(Context, typeof(OBVATO.Core.Corporate.DataObjects.ShareCategory)))
            {
                this.CustomFilters.Add(new OBVATO.Core.UI.Model.Filters.JCClassificationFilter(classDef, x => { return x.CastTo<OBVATO.Core.Corporate.DataObjects.CorporationInfo>().ShareCategories.Select(x2 => x2.Id).ToArray(); }, typeof(OBVATO.Core.Corporate.DataObjects.ShareCategory)));
            }

            // Run after every filter has been added, so the list opens with all filters cleared.
            this.ClearCustomFilters();

            // The preview control is bound to PreviewModel rather than to the selected corporation
            // directly.
            this.m_SelectedItemPreviewControl = new JCShareCategoriesSummaryControl() { DataContext = this.PreviewModel };
        }

        public override void AttachCollection()
        {
            // The base call runs first because the sort below needs the CollectionView it
            // prepares. If the view is still null, no sort is added.
            base.AttachCollection();

            if (this.CollectionView != null)
            {
                this.CollectionView.SortDescriptions.Add(new SortDescription("Actor.DisplayName", ListSortDirection.Ascending));
            }
        }
    }

    class JCShareCategoriesNamesConverter : JCBaseConverter
    {
        #region IValueConverter Members

        /// <summary>
        /// Active categories are those whose End is null, and they are sorted by Name and joined
        /// with ", ". For example, active "B" and "A" plus an ended "C" give "A, B". A null value
        /// gives an empty string.
        /// </summary>
        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var tmp = value as OBVATO.Core.Corporate.DataObjects.ShareCategoryCollection;

            if (value != null)
                return string.Join(", ", tmp.OrderBy(x => x.Name).Where(x => x.End == null).Select(x => x.Name).ToArray());

            return string.Empty;
        }

        #endregion
    }
}
