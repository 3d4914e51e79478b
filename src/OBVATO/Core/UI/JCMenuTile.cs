/*
 * A menu tile shows only the first DisplayCount items of its ItemsSource and flags when more
 * exist. On every items change, OnItemsChanged recomputes DisplayedItems and
 * ShouldShowToggleButton; HideToggleButton forces the flag off.
 */
using System.Collections;
using System.Collections.Specialized;
using System.Windows;

namespace OBVATO.Core.UI
{
    public class JCMenuTile : JCTile
    {
        /// <summary>
        /// Number of items shown before the toggle is needed; defaults to 1. Its change callback
        /// does nothing, so a new value is picked up on the next items change or the next
        /// enumeration of DisplayedItems.
        /// </summary>
        public static readonly DependencyProperty DisplayCountProperty =
          DependencyProperty.Register("DisplayCount", typeof(int), typeof(JCMenuTile), new UIPropertyMetadata(1, DisplayCountChanged));

        public static readonly DependencyProperty DisplayedItemsProperty = DependencyProperty.Register(
            nameof(DisplayedItems),
            typeof(IEnumerable),
            typeof(JCMenuTile),
            new UIPropertyMetadata(null));

        public static readonly DependencyProperty HideToggleButtonProperty = DependencyProperty.Register(
            nameof(HideToggleButton),
            typeof(bool),
            typeof(JCMenuTile),
            new UIPropertyMetadata(false));

        public static readonly DependencyProperty ShouldShowToggleButtonProperty = DependencyProperty.Register(
            nameof(ShouldShowToggleButton),
            typeof(bool),
            typeof(JCMenuTile),
            new UIPropertyMetadata(false));

        private static void DisplayCountChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        public int DisplayCount
        {
            get => (int)GetValue(DisplayCountProperty);
            set => SetValue(DisplayCountProperty, value);
        }

        /// <summary>
        ///  A subset of <see cref="System.Windows.Controls.ItemsControl.ItemsSource"/>
        /// </summary>
        public IEnumerable DisplayedItems
        {
            get => (IEnumerable)GetValue(DisplayedItemsProperty);
            set => SetValue(DisplayedItemsProperty, value);
        }

        public bool HideToggleButton
        {
            get => (bool)GetValue(HideToggleButtonProperty);
            set => SetValue(HideToggleButtonProperty, value);
        }

        public bool ShouldShowToggleButton
        {
            get => (bool)GetValue(ShouldShowToggleButtonProperty);
            set => SetValue(ShouldShowToggleButtonProperty, value);
        }

        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);

            DisplayedItems = UpdateDisplayedItems();
            ShouldShowToggleButton = UpdateShouldShowToggleButton();
        }

        /// <summary>
        /// An iterator, so nothing runs until DisplayedItems is enumerated, and each enumeration
        /// reads ItemsSource and DisplayCount at that moment. With DisplayCount 3 and five items it
        /// yields the first three; with DisplayCount 0 or less it yields none.
        /// </summary>
        private IEnumerable UpdateDisplayedItems()
        {
            if (ItemsSource == null)
                yield break;

            var enumerator = ItemsSource.GetEnumerator();

            for (var i = 0; i < DisplayCount && enumerator.MoveNext(); i++)
            {
                yield return enumerator.Current;
            }
        }

        private bool UpdateShouldShowToggleButton()
        {
            if (HideToggleButton)
                return false;

            var nbHiddenItems = 0;

            if (ItemsSource == null)
                return false;

            // Counts at most DisplayCount + 1 items, stopping early so a large source is not
            // walked in full; e.g. DisplayCount 3 gives true for four or more items and false for
            // exactly three.
            foreach (var unused in ItemsSource)
            {
                nbHiddenItems++;

                if (nbHiddenItems > DisplayCount)
                    break;
            }

            return nbHiddenItems > DisplayCount;
        }
    }
}
