/*
 * Shows a filterable drop-down of IdNumberDescriptor items held in the Descriptors property. Each
 * time Descriptors is set to a non-null value, the change callback copies it into ItemsSource and
 * calls Resfresh, which sorts the default collection view by Description.Value when ShouldBeSorted
 * is true. Changing ShouldBeSorted through its property setter also reruns Resfresh. AssociateType
 * and AssociateTypeID are only stored here.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Utilities.BusinessObjects;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace OBVATO.Core.UI
{
    public class JCIdDescriptorBox : JCFilteredComboBox
    {
        public static readonly DependencyProperty DescriptorsProperty =
             DependencyProperty.Register("Descriptors", typeof(IEnumerable<IdNumberDescriptor>), typeof(JCIdDescriptorBox), new UIPropertyMetadata(null, OnDescriptorPropertyChanged));

        public static readonly DependencyProperty AssociateTypeProperty =
             DependencyProperty.Register("AssociateType", typeof(Type), typeof(JCIdDescriptorBox), new UIPropertyMetadata(null));

        public static readonly DependencyProperty AssociateTypeIDProperty =
             DependencyProperty.Register("AssociateTypeID", typeof(int), typeof(JCIdDescriptorBox), new UIPropertyMetadata(0));

        public static readonly DependencyProperty ShouldBeSortedProperty =
             DependencyProperty.Register("ShouldBeSorted", typeof(bool), typeof(JCIdDescriptorBox), new UIPropertyMetadata(true));

        public JCIdDescriptorBox()
            : base() { }

        /// <summary>
        /// Runs on every change of Descriptors; a null value leaves the previous ItemsSource in
        /// place, so clearing Descriptors does not empty the box.
        /// </summary>
        private static void OnDescriptorPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            JCIdDescriptorBox thisBox = d as JCIdDescriptorBox;
            if (thisBox != null)
            {
                if (thisBox.Descriptors != null)
                {
                    // ToList takes a snapshot, so later changes to the source sequence are not
                    // shown until Descriptors is set again; the new list also gets its own default
                    // view, which Resfresh then sorts.
                    thisBox.ItemsSource = thisBox.Descriptors.ToList<IdNumberDescriptor>();
                    thisBox.Resfresh();
                }
            }
        }

        public IEnumerable<IdNumberDescriptor> Descriptors
        {
            get { return (IEnumerable<IdNumberDescriptor>)GetValue(DescriptorsProperty); }
            set { SetValue(DescriptorsProperty, value); }
        }

        public Type AssociateType
        {
            get { return (Type)GetValue(AssociateTypeProperty); }
            set { SetValue(AssociateTypeProperty, value); }
        }

        public int AssociateTypeID
        {
            get { return (int)GetValue(AssociateTypeIDProperty); }
            set { SetValue(AssociateTypeIDProperty, value); }
        }

        public bool ShouldBeSorted
        {
            get { return (bool)GetValue(ShouldBeSortedProperty); }
            set
            {
                // Compares first so that setting the same value does not re-sort and refresh the
                // view.
                if ((bool)GetValue(ShouldBeSortedProperty) != value)
                {
                    SetValue(ShouldBeSortedProperty, value);
                    Resfresh();
                }
            }
        }

        private void Resfresh()
        {
            // This is the default view of ItemsSource, the list the box shows, so sorting here
            // reorders the items shown.
            ICollectionView v = CollectionViewSource.GetDefaultView(ItemsSource);
            // No view exists while ItemsSource is null, for instance before Descriptors is first
            // set.
            if (v == null)
            {
                return;
            }
            // Adds the sort key only when the view has none, so repeated calls do not stack
            // duplicate sort descriptions.
            if (ShouldBeSorted && v.SortDescriptions.Count == 0)
            {
                v.SortDescriptions.Add(new SortDescription("Description.Value", ListSortDirection.Ascending));
            }
            v.Refresh();
        }
    }

}
