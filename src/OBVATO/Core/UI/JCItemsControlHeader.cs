using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace OBVATO.Core.UI
{
	[TemplatePart(Name = "PART_filterButton", Type = typeof(Button))]
	public class JCItemsControlHeader : ContentControl
	{
        #region Private member
        private Button m_FilterButton;
        #endregion


        #region Dependency property registration
        /// <summary>
        /// Dependency property registration for SortProperty
        /// </summary>
        public static readonly DependencyProperty SortPropertyProperty = DependencyProperty.Register("SortProperty", typeof(string), typeof(JCItemsControlHeader),
            new FrameworkPropertyMetadata(default(string), OnSortChanged));

        /// <summary>
        /// Dependency property registration for SortOrder
        /// </summary>
        public static readonly DependencyProperty SortOrderProperty = DependencyProperty.Register("SortOrder", typeof(ListSortDirection?), typeof(JCItemsControlHeader),
            new FrameworkPropertyMetadata(default(ListSortDirection?), OnSortChanged));

        /// <summary>
        /// Dependency property registration for this header collection view
        /// </summary>
        public static readonly DependencyProperty CollectionViewProperty = DependencyProperty.Register("CollectionView", typeof(ICollectionView), typeof(JCItemsControlHeader),
           new FrameworkPropertyMetadata(default(ICollectionView), OnCollectionViewChanged));

        /// <summary>
        /// Dependency property registration for the last column indicator
        /// </summary>
        public static readonly DependencyProperty IsLastProperty = DependencyProperty.Register("IsLast", typeof(Boolean), typeof(JCItemsControlHeader),
           new FrameworkPropertyMetadata(false));
        #endregion


        public JCItemsControlHeader()
        { }

        #region Accessors
        /// <summary>
        /// Sort proterty name
        /// </summary>
        public string SortProperty
        {
            get { return (string)GetValue(SortPropertyProperty); }
            set { SetValue(SortPropertyProperty, value); }
        }

        /// <summary>
        /// Sort order
        /// </summary>
        public ListSortDirection? SortOrder
        {
            get { return (ListSortDirection?)GetValue(SortOrderProperty); }
            set { SetValue(SortOrderProperty, value); }
        }

        /// <summary>
        /// Collection associate with the column  
        /// </summary>
        /// <remarks>Exposed as a public property, since use in XAML loaded template.</remarks>
        public ICollectionView CollectionView
        {
            get { return (ICollectionView)GetValue(CollectionViewProperty); }
            set { SetValue(CollectionViewProperty, value); }
        }
        #endregion


        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            RegisterFilterButton();
        }


        public bool IsLast
        {
            get { return (bool)GetValue(IsLastProperty); }
            set { SetValue(IsLastProperty, value); }
        }

        #region Event handlers
        /// <summary>
        /// Update the collection OnSortChanged
        /// </summary>
        private static void OnSortChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // SortProperty and SortOrder share this callback, so a change to either re-applies the
            // sort.
            if (d is JCItemsControlHeader header)
                header.UpdateCollectionSortOrder();
        }

        /// <summary>
        /// Update the collection on collection view changed
        /// </summary>
        private static void OnCollectionViewChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is JCItemsControlHeader header)
            {
                // Purge event handler if present
                if (e.OldValue != null)
                {
                    ICollectionView collView = e.OldValue as ICollectionView;
                    // Unhooking from the old view stops it from calling back into this header and
                    // changing SortOrder after it is replaced.
                    collView.CurrentChanged -= header.CollectionView_CurrentChanged;
                    // The detached view keeps no sort descriptions from this header, so the sort
                    // does not persist once the header moves to another view.
                    collView.SortDescriptions.Clear();
                }

                // Create event handler for new value
                if (e.NewValue != null)
                {
                    ICollectionView collView = e.NewValue as ICollectionView;
                    collView.CurrentChanged += header.CollectionView_CurrentChanged;

                    // Applies any SortProperty and SortOrder already set before the view arrived,
                    // since those changes found no view to sort.
                    header.UpdateCollectionSortOrder();
                }
            }
        }

        /// <summary>
        /// Clear the sort order when the collection is no longer sorted by this header's property
        /// </summary>
        private void CollectionView_CurrentChanged(object sender, EventArgs e)
        {
            // Runs on every CurrentChanged of the view; if another header has replaced the sort
            // descriptions so none names SortProperty, this header's SortOrder is reset to null so
            // its indicator stops showing a stale direction.
            if (!CollectionView.SortDescriptions.Cast<SortDescription?>().FirstOrDefault(x => x.Value.PropertyName == SortProperty).HasValue)
                SortOrder = null;
        }
        #endregion


        #region Private methods
        /// <summary>
        /// Register the drop down button in the template
        /// </summary>
        private void RegisterFilterButton()
        {
            // Deregister in case already assigned
            if (m_FilterButton != null)
            {
                // OnApplyTemplate can run more than once; unhooking the previous button keeps one
                // click from toggling the order twice.
                m_FilterButton.Click -= m_FilterButton_Click;
            }

            // The template part is optional; without a PART_filterButton the header shows no
            // toggle, but the sort can still be driven through SortOrder.
            m_FilterButton = Template.FindName("PART_filterButton", this) as Button;
            if (m_FilterButton != null)
            {
                m_FilterButton.Click += m_FilterButton_Click;
            }
        }

        /// <summary>
        /// Toggle the sort direction OnClick of the drop down button
        /// </summary>
        private void m_FilterButton_Click(object sender, RoutedEventArgs e)
        {
            // Null or Descending both lead to Ascending, so the first click always sorts ascending
            // and later clicks alternate.
            if (SortOrder.HasValue && SortOrder.Value == ListSortDirection.Ascending)
                SortOrder = ListSortDirection.Descending;
            else
                SortOrder = ListSortDirection.Ascending;
        }

        /// <summary>
        /// Update the collection based on current SortOrder & SortProperty
        /// </summary>
        /// <remarks>Should never be called outwith the Get & Set property of SortProperty and SortOrder.</remarks>
        private void UpdateCollectionSortOrder()
        {
            if (CollectionView != null)
            {
                // DeferRefresh batches the clear and add into one refresh of the view instead of
                // re-sorting after each change.
                using (CollectionView.DeferRefresh())
                {
                    if (SortOrder.HasValue)
                    {
                        // Clearing first makes this header the single sort key, so a click on one
                        // column replaces any sort set by another column rather than stacking with
                        // it.
                        CollectionView.SortDescriptions.Clear();
                        CollectionView.SortDescriptions.Add(new SortDescription(SortProperty, SortOrder.Value));
                    }
                    else
                    {
                        // Only the description for this header's property is removed; sort
                        // descriptions added by other code for other properties are left in place.
                        SortDescription? sortInlineView = CollectionView.SortDescriptions.Cast<System.ComponentModel.SortDescription?>().FirstOrDefault(x => x.Value.PropertyName == SortProperty);
                        if (sortInlineView.HasValue)
                        {
                            CollectionView.SortDescriptions.Remove(sortInlineView.Value);
                        }
                    }
                }
            }

        }
        #endregion
    }
}
