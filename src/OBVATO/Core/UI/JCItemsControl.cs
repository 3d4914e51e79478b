/*
 * Defers binding a list to this ItemsControl until the control is scrolled into view inside an
 * enclosing ScrollViewer. The list is held in DelayedItemsSource, and ItemsSource stays null until
 * a visibility check passes. Until then, the items presenter gets an estimated MinHeight so the
 * scroll extent roughly matches the final size. The check runs on Loaded, on each ScrollChanged,
 * and whenever DelayedItemsSource changes. When it passes, InitiateItemsSource copies the list
 * into ItemsSource. Loaded and Unloaded attach and detach the ScrollChanged handler through the
 * shared m_ScrollViewer field.
 */
using System.Collections;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;


namespace OBVATO.Core.UI
{
    public class JCItemsControl : ItemsControl
    {
        #region Delayed ItemsSource

        /// <summary>
        /// Changing this property clears ItemsSource and re-runs the visibility check, so a new
        /// list is shown only once the control is visible.
        /// </summary>
        public static readonly DependencyProperty DelayedItemsSourceProperty =
            DependencyProperty.Register("DelayedItemsSource", typeof(IList), typeof(JCItemsControl),
            new UIPropertyMetadata(null, OnDelayedItemsSourceChanged));

        /// <summary>
        /// The scroll viewer that has our ScrollChanged handler attached, kept so the handler can
        /// be removed on reload or unload.
        /// </summary>
        ScrollViewer m_ScrollViewer;
        /// <summary>
        /// Default view of DelayedItemsSource. An estimate is made only when it is a
        /// ListCollectionView, whose Count supplies the item count.
        /// </summary>
        ICollectionView m_DelayedItemsSourceCollectionView;
        private Point c_ZeroPoint = new Point(0, 0);

        public JCItemsControl()
        {
            this.Loaded += new RoutedEventHandler(JCItemsControl_Loaded);
            this.Unloaded += new RoutedEventHandler(JCItemsControl_Unloaded);

        }

        void JCItemsControl_Loaded(object sender, RoutedEventArgs e)
        {
            var itemPresenter = this.GetVisualChild<System.Windows.Controls.ItemsPresenter>();
            if (itemPresenter != null)
            {
                this.SetEstimatedMinHeight(itemPresenter);
            }

            // Detaching first keeps a repeated Loaded from subscribing to a scroll viewer twice.
            if (m_ScrollViewer != null)
            {
                m_ScrollViewer.ScrollChanged -= scrollViewer_ScrollChanged;
            }
            m_ScrollViewer = this.GetVisualParent<ScrollViewer>();

            if (m_ScrollViewer != null)
            {
                // Once items are bound, no further check is needed, but the handler is still
                // attached.
                if (this.ItemsSource == null)
                {
                    if (CheckIfIsVisibleFromScrollViewer(m_ScrollViewer, this))
                    {
                        this.InitiateItemsSource();
                    }
                }
                m_ScrollViewer.ScrollChanged += new ScrollChangedEventHandler(scrollViewer_ScrollChanged);
            }
            else
            {
                // With no enclosing ScrollViewer there is nothing to scroll into view, so items
                // are bound at once.
                this.InitiateItemsSource();
            }
        }

        void JCItemsControl_Unloaded(object sender, RoutedEventArgs e)
        {
            if (m_ScrollViewer != null)
            {
                m_ScrollViewer.ScrollChanged -= new ScrollChangedEventHandler(scrollViewer_ScrollChanged);
                m_ScrollViewer = null;
            }
        }

        void scrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // A null ItemsSource means items are not bound yet; after binding, each scroll event
            // does nothing.
            if (this.ItemsSource == null)
            {
                var scrollviewer = sender as ScrollViewer;
                if (CheckIfIsVisibleFromScrollViewer(scrollviewer, this))
                {
                    this.InitiateItemsSource();
                }
            }
        }

        private bool CheckIfIsVisibleFromScrollViewer(ScrollViewer scrollviewer, FrameworkElement element)
        {
            // TransformToAncestor needs the scroll viewer to be an ancestor, so this guard must
            // come before it.
            if (!scrollviewer.IsAncestorOf(element))
            {
                return false;
            }

            // Maps the element's bounds into scroll viewer coordinates. Example: an element 200
            // high at y=500 in a viewer 400 high spans 500 to 700. That does not meet 0 to 400, so
            // the intersection is Empty and the result is false.
            Rect r = element.TransformToAncestor(scrollviewer).TransformBounds(new Rect(c_ZeroPoint, element.RenderSize));
            Rect r2 = Rect.Intersect(new Rect(c_ZeroPoint, scrollviewer.RenderSize), r);
            return r2 != Rect.Empty;
        }

        private void InitiateItemsSource()
        {
            if (this.DelayedItemsSource != null)
            {
                this.ItemsSource = this.DelayedItemsSource;
                var itemPresenter = this.GetVisualChild<System.Windows.Controls.ItemsPresenter>();
                if (itemPresenter != null)
                {
                    // The real items now supply the height, so the estimate is removed.
                    itemPresenter.MinHeight = 0;
                }
            }
        }

        public IList DelayedItemsSource
        {
            get { return (IList)GetValue(DelayedItemsSourceProperty); }
            set { SetValue(DelayedItemsSourceProperty, value); }
        }


        private static void OnDelayedItemsSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var uccontrol = d as JCItemsControl;
            // Dropping the old list makes the new one wait for visibility like the first.
            uccontrol.ItemsSource = null;
            uccontrol.m_DelayedItemsSourceCollectionView = CollectionViewSource.GetDefaultView(uccontrol.DelayedItemsSource);

            var itemPresenter = uccontrol.GetVisualChild<System.Windows.Controls.ItemsPresenter>();
            if (itemPresenter != null)
            {
                uccontrol.SetEstimatedMinHeight(itemPresenter);
            }

            var scrollviewer = uccontrol.GetVisualParent<ScrollViewer>();
            // Without a ScrollViewer, the list binds here only if the control is already loaded;
            // otherwise Loaded binds it.
            if (scrollviewer == null
                ? uccontrol.IsLoaded
                : uccontrol.CheckIfIsVisibleFromScrollViewer(scrollviewer, uccontrol))
            {
                uccontrol.InitiateItemsSource();
            }
        }


        private void SetEstimatedMinHeight(System.Windows.Controls.ItemsPresenter itemPresenter)
        {
            if (this.DelayedItemsSource != null 
                && this.DelayedItemsSource.Count > 0
                && m_DelayedItemsSourceCollectionView is ListCollectionView &&
                 itemPresenter != null)
            {
                // Measures the first item, using ItemTemplate, at the control's width and
                // unbounded height. Its height times the item count gives the estimate, e.g. 30 ×
                // 100 items = 3000.
                var container = new JCCoreControl();
                container.ContentTemplate = this.ItemTemplate;
                container.Content = DelayedItemsSource[0];
                container.Measure(new Size(this.DesiredSize.Width, double.PositiveInfinity));

                itemPresenter.MinHeight = container.DesiredSize.Height * ((ListCollectionView)m_DelayedItemsSourceCollectionView).Count;
            }
            else
            {
                itemPresenter.MinHeight = 0;
            }
        }

        #endregion


        #region JCCoreControl override methods.

        /// <summary>
        /// Items that are already JCCoreControl serve as their own containers instead of being
        /// wrapped.
        /// </summary>
        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is JCCoreControl;
        }

        #endregion

    }
}
