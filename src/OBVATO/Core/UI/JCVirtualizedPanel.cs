/*
 * A virtualizing panel that stacks items vertically and creates containers only for items inside
 * the viewport of the ScrollViewer obtained in OnInitialized. Both measuring and ScrollChanged
 * work out the first and last visible item indexes by walking item heights from the panel's offset
 * in that viewport. They then realize containers for that range through the item container
 * generator and discard the rest. Item heights come from realized containers or, for unrealized
 * items, from one guessed height measured once and cached, so the measured height and arranged
 * offsets cover every item. The fields cached in OnInitialized are used by every later pass.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace OBVATO.Core.UI
{
  public class JCVirtualizedPanel : VirtualizingPanel
  {
    /// <summary>
    /// Null when no ScrollViewer was found, in which case every item index is treated as visible.
    /// </summary>
    private ScrollViewer m_ScrollOwner;
    private UIElementCollection m_Children;
    private IItemContainerGenerator m_Generator;
    private ItemsControl m_ItemsControl;
    private IList m_Items;

    /// <summary>
    /// The origin passed to TranslatePoint to get the panel's top-left position in scroll viewer
    /// coordinates.
    /// </summary>
    private Point c_ZeroPoint = new Point(0, 0);

    /// <summary>
    /// The height used for every unrealized item, where -1 means it has not been measured yet. It
    /// is set once and never reset in this class.
    /// </summary>
    private double m_GuessedItemHeight = -1;

    /// <summary>
    /// Reentrancy flag for GenerateItems: a call that arrives while a pass is running returns
    /// without doing anything.
    /// </summary>
    private bool m_IsGeneratingItems = false;

    public JCVirtualizedPanel()
      : base()
    { }

    protected override void OnInitialized(EventArgs e)
    {
      base.OnInitialized(e);
      m_ScrollOwner = this.GetVisualParent<ScrollViewer>();
      if (m_ScrollOwner != null)
      {
        m_ScrollOwner.ScrollChanged += new ScrollChangedEventHandler(m_ScrollOwner_ScrollChanged);
      }

      m_Children = InternalChildren;
      m_Generator = ItemContainerGenerator;
      m_ItemsControl = ItemsControl.GetItemsOwner(this);
      // The cast assumes the concrete ItemContainerGenerator, whose Items may hold
      // CollectionViewGroup entries that the layout code checks for.
      m_Items = ((ItemContainerGenerator)m_Generator).Items;
      this.IsVisibleChanged += new DependencyPropertyChangedEventHandler(JCVirtualizedPanel_IsVisibleChanged);
      this.Loaded += new RoutedEventHandler(JCVirtualizedPanel_Loaded);
    }

    private void JCVirtualizedPanel_Loaded(object sender, RoutedEventArgs e)
    {
      // Measuring realizes containers only once the panel is loaded and visible, so these handlers
      // trigger a new measure when that becomes true.
      if (this.IsVisible && this.IsLoaded) this.InvalidateMeasure();
    }

    private void JCVirtualizedPanel_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
      if (this.IsVisible && this.IsLoaded) this.InvalidateMeasure();
    }

    private void m_ScrollOwner_ScrollChanged(object sender, ScrollChangedEventArgs e)
    {
      DoScrollChangedAsync();
    }

    /// <summary>
    /// Realizes and prunes containers for the range now in view without invalidating layout.
    /// Children that are already realized are not remeasured, because alwaysMeasureChild is false.
    /// </summary>
    private void DoScrollChangedAsync()
    {
      var lIsGrouping = m_ItemsControl.IsGrouping;
      var lIsAGroup = m_Items.Count > 0 ? m_Items[0] is CollectionViewGroup : false;

      var lFirstVIsibleIndex = 0;
      var lLastVisibleItemIndex = m_Items.Count - 1;

      if (m_ScrollOwner != null)
      {
        lFirstVIsibleIndex = ComputeVisibleItemIndex(m_ScrollOwner, m_ItemsControl, m_Items, lIsAGroup, lIsGrouping, out lLastVisibleItemIndex);
      }

      // New children are measured against the last desired width with unbounded height.
      var lAvailableSize = new Size(DesiredSize.Width, double.PositiveInfinity);

      if (IsElementVisibleFromViewPort(lAvailableSize))
      {
        GenerateItems(lFirstVIsibleIndex, lLastVisibleItemIndex, lAvailableSize, m_Children, m_Generator, false, lIsAGroup, lIsGrouping);
      }
    }

    /// <summary>
    /// Returning true lets the panel virtualize when items are grouped or nested.
    /// </summary>
    protected override bool CanHierarchicallyScrollAndVirtualizeCore
    {
      get { return true; }
    }

    protected override Size MeasureOverride(Size availableSize)
    {
      // In the designer nothing is generated and the panel takes up no space.
      if (DesignerProperties.GetIsInDesignMode(this)) return new Size();
      var lMaxSize = availableSize;
      var lMeasuredSize = availableSize;

      var lIsGrouping = m_ItemsControl.IsGrouping;
      var lIsAGroup = m_Items.Count > 0 ? m_Items[0] is CollectionViewGroup : false;

      var lTotalHeight = 0.0;
      var lFirstVIsibleIndex = 0;
      var lLastVisibleItemIndex = m_Items.Count - 1;

      if (m_ScrollOwner != null)
      {
        lFirstVIsibleIndex = ComputeVisibleItemIndex(m_ScrollOwner, m_ItemsControl, m_Items, lIsAGroup, lIsGrouping, out lLastVisibleItemIndex);
      }

      // Generation runs before the heights are summed, so newly realized containers add their real
      // height instead of the guess.
      if (IsElementVisibleFromViewPort(lMaxSize))
      {
        GenerateItems(lFirstVIsibleIndex, lLastVisibleItemIndex, lMaxSize, m_Children, m_Generator, true, lIsAGroup, lIsGrouping);
      }

      var lItemsCount = m_Items.Count;
      // The height covers every item, realized or not, so the ScrollViewer's extent matches the
      // full list. Example: 100 items, 5 realized at 30 each, and a guess of 20 give 5*30 + 95*20
      // = 2050.
      for (int i = 0; i < lItemsCount; i++)
      {
        UIElement container = null;
        var itemHeight = this.ContainerHeightForItem(m_ItemsControl, m_Items, i, lIsAGroup, lIsGrouping, out container);
        lTotalHeight += itemHeight;
      }

      lMeasuredSize.Height = lTotalHeight;
      if (double.IsInfinity(lMeasuredSize.Width))
      {
        // With unbounded width, the widest realized child sets the width, and with no children the
        // width is 0.
        lMeasuredSize.Width = m_Children.Cast<UIElement>().Select(c => c.DesiredSize.Width).DefaultIfEmpty(0).Max();
      }

      return lMeasuredSize;
    }

    protected override Size ArrangeOverride(Size finalSize)
    {
      var lIsGrouping = m_ItemsControl.IsGrouping;
      var lIsAGroup = m_Items.Count > 0 ? m_Items[0] is CollectionViewGroup : false;

      var lItemsCount = m_Items.Count;
      var lTotalHeightBias = 0.0;
      // Offsets also build up over unrealized items, so each realized container lands where the
      // full stack would place it.
      for (int i = 0; i < lItemsCount; i++)
      {
        UIElement lContainer = null;
        var lItemHeight = this.ContainerHeightForItem(m_ItemsControl, m_Items, i, lIsAGroup, lIsGrouping, out lContainer);

        if (lContainer != null)
        {
          var lChildRect = new Rect();
          lChildRect.X = 0;
          lChildRect.Y = lTotalHeightBias;
          lChildRect.Width = finalSize.Width;
          lChildRect.Height = lContainer.DesiredSize.Height;
          lContainer.Arrange(lChildRect);
        }

        lTotalHeightBias += lItemHeight;
      }

      return finalSize;
    }

    protected override void OnItemsChanged(object sender, ItemsChangedEventArgs args)
    {
      // ItemUICount is the number of realized containers affected, so only those children are
      // removed. Reset clears the owner's item storage here and removes no children in this
      // method.
      switch (args.Action)
      {
        case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
          RemoveInternalChildRange(args.Position.Index, args.ItemUICount);
          break;
        case System.Collections.Specialized.NotifyCollectionChangedAction.Replace:
          RemoveInternalChildRange(args.Position.Index, args.ItemUICount);
          break;
        case System.Collections.Specialized.NotifyCollectionChangedAction.Move:
          RemoveInternalChildRange(args.OldPosition.Index, args.ItemUICount);
          break;
        case System.Collections.Specialized.NotifyCollectionChangedAction.Reset:
          {
            IContainItemStorage lItemsHost = ItemsControl.GetItemsOwner(this);
            if (lItemsHost != null)
            {
              lItemsHost.Clear();
            }
            break;
          }
      }

      base.OnItemsChanged(sender, args);
    }

    /// <summary>
    /// Walks the items starting from the panel's top offset in the viewport, which is negative once
    /// scrolled past. The first index is the first item whose bottom reaches 0. The last index is
    /// the first item whose top is at or below the viewport bottom, so one item just past the
    /// viewport is included. Example: top -50, each item 30, viewport 100: item 1 ends at 10, so
    /// first is 1, and item 5 starts at 100, so last is 5.
    /// </summary>
    private int ComputeVisibleItemIndex(
       ScrollViewer scrollViewer,
       ItemsControl itemsControl,
       IList items,
       bool isAGroup,
       bool isInGroup,
       out int lastIndex)
    {
      UIElement container;

      var firstIndex = -1;
      lastIndex = -1;

      var scrollYbias = this.TranslatePoint(c_ZeroPoint, (UIElement)scrollViewer).Y;

      var icount = items.Count;
      for (int i = 0; i < icount; i++)
      {
        if (lastIndex == -1 && scrollYbias >= scrollViewer.ViewportHeight)
        {
          lastIndex = i;
          break;
        }

        scrollYbias += ContainerHeightForItem(itemsControl, items, i, isAGroup, isInGroup, out container);

        if (firstIndex == -1 && scrollYbias >= 0)
        {
          firstIndex = i;
        }
      }

      // No item started below the viewport. If every item ended above it, both indexes become 0;
      // otherwise the range runs to the last item.
      if (lastIndex == -1)
      {
        if (firstIndex == -1)
        {
          lastIndex = 0;
        }
        else
        {
          lastIndex = items.Count - 1;
        }
      }

      if (firstIndex == -1)
      {
        firstIndex = 0;
      }

      return firstIndex;
    }

    /// <summary>
    /// Grouped lists look their containers up by item, flat lists by index. Without a container,
    /// the cached guess is used. The guess is measured from a throwaway JCCoreControl using
    /// ItemTemplate and the first item, or, for groups, from a GroupItem using the first
    /// GroupStyle's ContainerStyle.
    /// </summary>
    private double ContainerHeightForItem(
      ItemsControl itemsControl,
      IList items,
      int index,
      bool isAGroup,
      bool isInGroup,
      out UIElement container)
    {
      if ((isAGroup || isInGroup) && items.Count > 0)
      {
        container = itemsControl.ItemContainerGenerator.ContainerFromItem(items[index]) as UIElement;
      }
      else
      {
        container = index >= 0 ? itemsControl.ItemContainerGenerator.ContainerFromIndex(index) as UIElement : null;
      }

      if (container != null)
      {
        return container.DesiredSize.Height;
      }

      if (m_GuessedItemHeight == -1)
      {
        if (!isAGroup)
        {
          var fakeContainer = new JCCoreControl();
          fakeContainer.ContentTemplate = itemsControl.ItemTemplate;
          if (items.Count > 0)
          {
            fakeContainer.Content = items[0];
          }
          // Measured at the panel's last desired width, so content that wraps gets a realistic
          // height.
          fakeContainer.Measure(new Size(this.DesiredSize.Width, double.PositiveInfinity));
          m_GuessedItemHeight = fakeContainer.DesiredSize.Height;
        }
        else
        {
          var fakeContainer = new GroupItem();
          fakeContainer.Style = itemsControl.GroupStyle[0].ContainerStyle;
          if (items.Count > 0)
          {
            fakeContainer.DataContext = items[0];
          }
          fakeContainer.Measure(new Size(this.DesiredSize.Width, double.PositiveInfinity));
          m_GuessedItemHeight = fakeContainer.DesiredSize.Height;
        }
      }
      return m_GuessedItemHeight;
    }

    private void GenerateItems(
      int firstVisibleItemIndex,
      int lastVisibleItemIndex,
      Size availableSize,
      UIElementCollection children,
      IItemContainerGenerator generator,
      bool alwaysMeasureChild,
      bool isAGroup,
      bool isInAGroup)
    {
      if (!m_IsGeneratingItems)
      {
        m_IsGeneratingItems = true;

        var position = generator.GeneratorPositionFromIndex(firstVisibleItemIndex);
        // An offset of 0 means the item already has a container at child Index. Otherwise the item
        // is unrealized and its container belongs right after child Index. Example: with children
        // for items 3 and 4 and first visible item 7, the position is (1, 3), so childIndex is 2.
        var childIndex = position.Offset == 0 ? position.Index : position.Index + 1;
        // Passing true lets the walk start on the first item even when that item already has a
        // container.
        using (generator.StartAt(position, GeneratorDirection.Forward, true))
        {
          for (int i = firstVisibleItemIndex; i <= lastVisibleItemIndex; i++, childIndex++)
          {
            bool newlyRealized;
            var child = generator.GenerateNext(out newlyRealized) as UIElement;
            if (child != null)
            {
              if (newlyRealized)
              {
                if (childIndex >= children.Count)
                {
                  AddInternalChild(child);
                }
                else
                {
                  InsertInternalChild(childIndex, child);
                }
                // The container is prepared for its item before it is measured with the given
                // constraint.
                generator.PrepareItemContainer(child);
                child.Measure(availableSize);
              }
              else
              {
                // Existing containers are remeasured only when called from MeasureOverride.
                if (alwaysMeasureChild)
                {
                  child.Measure(availableSize);
                }
              }
            }
          }
        }

        // Pruning runs after generation, so containers for the new range exist before the others
        // are removed.
        CleanUpItems(firstVisibleItemIndex, lastVisibleItemIndex, children, generator);

        m_IsGeneratingItems = false;
      }

    }

    private void CleanUpItems(int firstVisibleItemIndex, int lastVisibleItemIndex, UIElementCollection children, IItemContainerGenerator generator)
    {
      // Walking backward keeps the indexes of children not yet visited valid while children are
      // removed. Each child i is mapped through GeneratorPosition(i, 0) to its item index.
      for (int i = children.Count - 1; i >= 0; i--)
      {
        var position = new GeneratorPosition(i, 0);
        var itemIndex = generator.IndexFromGeneratorPosition(position);
        if (itemIndex < firstVisibleItemIndex || itemIndex > lastVisibleItemIndex)
        {
          // The generator entry and the child are removed together so the two stay aligned.
          generator.Remove(position, 1);
          RemoveInternalChildRange(i, 1);
        }
      }
    }

    /// <summary>
    /// Returns false until the panel is loaded and visible, and true when there is no scroll owner.
    /// Otherwise it tests whether the band starting at the panel's top plus offset, with the given
    /// height, overlaps the viewport. Example: a top of -40 and a height of 30 give a bottom of
    /// -10, so the band is not visible.
    /// </summary>
    private bool IsElementVisibleFromViewPort(Size desiredSize, double offset = 0)
    {
      if (!this.IsLoaded || !this.IsVisible)
      {
        return false;
      }

      if (m_ScrollOwner == null)
      {
        return true;
      }

      var visibilityTest = this.TranslatePoint(c_ZeroPoint, m_ScrollOwner).Y + offset;
      if (visibilityTest >= m_ScrollOwner.ViewportHeight || visibilityTest + desiredSize.Height <= 0)
      {
        return false;
      }

      return true;
    }

    /// <summary>
    /// The item's offset is the sum of all earlier item heights, and that item's band is then
    /// tested against the viewport.
    /// </summary>
    private bool IsIndexVisibleFromViewPort(Size desiredPanelSize, int index, bool isAGroup, bool isInGroup)
    {
      UIElement container;

      var yBias = 0.0;
      for (int i = 0; i < index; i++)
      {
        yBias += ContainerHeightForItem(m_ItemsControl, m_Items, i, isAGroup, isInGroup, out container);
      }

      var desiredItemHeight = ContainerHeightForItem(m_ItemsControl, m_Items, index, isAGroup, isInGroup, out container);
      return IsElementVisibleFromViewPort(new Size(desiredPanelSize.Width, desiredItemHeight), yBias);
    }

  }
}
