/*
 * Shows keywords in a single text column bound to Key, and sorts the view by Key in ascending
 * order once the collection is attached.
 */
using OBVATO.Core.DataObjects;
using System.Collections.ObjectModel;
using OBVATO.Utilities;
using System.Windows.Input;
using System.Windows;
using OBVATO.Classes;
using System.ComponentModel;

namespace OBVATO.Core.UI
{
    public class KeywordCollectionModel : JCBusinessObjectCollectionView<Keyword>
    {
        /// <summary>
        /// Call the base constructor with a delete method, and set the column name and widths.
        /// </summary>
        public KeywordCollectionModel(ObservableCollection<Keyword> collection, bool showSaveCancel = false)
            : base(collection, showSaveCancel)
        {
            ModelUniqueTag = "KeywordCollectionModel";
            
            // The true argument is canBeFiltered, so users can filter this column.
            this.ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.KeywordsColumn, "Key", true));
        }

        public override void AttachCollection()
        {
            base.AttachCollection();
            // The sort is added only after base.AttachCollection has run, and it is skipped when
            // CollectionView is null.
            if (CollectionView != null)
                CollectionView.SortDescriptions.Add(new System.ComponentModel.SortDescription("Key", ListSortDirection.Ascending));
        }
    }

}
