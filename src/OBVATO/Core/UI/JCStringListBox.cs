/*
 * A filtered combo box whose items come from a named localizable string list. Setting
 * StringListName looks the list up through the LocalizableStringManager singleton and stores it in
 * StringList. It then copies the list into a new list used as ItemsSource and applies sorting.
 * Sorting works on the default collection view of ItemsSource and is reapplied whenever
 * ShouldBeSorted or SortingComparer changes.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace OBVATO.Core.UI
{
  public class JCStringListBox : JCFilteredComboBox
  {
    #region Dependency properties

    public static readonly DependencyProperty StringListNameProperty = DependencyProperty.Register("StringListName", typeof(string), typeof(JCStringListBox), new PropertyMetadata(new PropertyChangedCallback(StringListNameChanged)));
    /// <summary>
    /// Defaults to true, so lists are sorted unless this is turned off.
    /// </summary>
    public static readonly DependencyProperty ShouldBeSortedProperty = DependencyProperty.Register("ShouldBeSorted", typeof(bool), typeof(JCStringListBox), new UIPropertyMetadata(true, new PropertyChangedCallback(OnSortingChanged)));
    public static readonly DependencyProperty SortingComparerProperty = DependencyProperty.Register("SortingComparer", typeof(IComparer), typeof(JCStringListBox), new UIPropertyMetadata(null, new PropertyChangedCallback(OnSortingChanged)));
    public static readonly DependencyProperty StringListProperty = DependencyProperty.Register("StringList", typeof(LocalizableStringList), typeof(JCStringListBox), new UIPropertyMetadata(null));

    #endregion

    public JCStringListBox()
      : base()
    {
    }

    #region public property

    public string StringListName
    {
      get { return (string)GetValue(StringListNameProperty); }
      set
      {
        if ((string)GetValue(StringListNameProperty) != value)
        {
          SetValue(StringListNameProperty, value);
        }
      }
    }

    public bool ShouldBeSorted
    {
      get { return (bool)GetValue(ShouldBeSortedProperty); }
      set { SetValue(ShouldBeSortedProperty, value); }
    }

    private static void OnSortingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      JCStringListBox me = d as JCStringListBox;
      if (me != null)
      {
        me.Resfresh();
      }
    }

    public IComparer SortingComparer
    {
      get { return (IComparer)GetValue(SortingComparerProperty); }
      set { SetValue(SortingComparerProperty, value); }
    }

    public LocalizableStringList StringList
    {
      get { return (LocalizableStringList)GetValue(StringListProperty); }
      set { SetValue(StringListProperty, value); }
    }

    #endregion

    #region private methods

    /// <summary>
    /// Works on the default view, which is shared by every control bound to the same ItemsSource
    /// collection, so sort changes made here are seen by all of them.
    /// </summary>
    private void Resfresh()
    {
      if (ItemsSource == null)
      {
        return;
      }

      ICollectionView view = CollectionViewSource.GetDefaultView(ItemsSource);
      ListCollectionView lcv = view as ListCollectionView;

      if (ShouldBeSorted)
      {
        // A custom comparer needs a ListCollectionView, and it replaces any sort descriptions
        // rather than combining with them.
        if (lcv != null && SortingComparer != null)
        {
          view.SortDescriptions.Clear();
          lcv.CustomSort = SortingComparer;
        }
        else if (view.SortDescriptions.Count == 0)
        {
          // This fallback sorts by the item property named Value. It is added only when no
          // description exists, so repeated refreshes do not stack duplicates.
          view.SortDescriptions.Add(new SortDescription("Value", ListSortDirection.Ascending));
        }
      }
      else if (!ShouldBeSorted)
      {
        if (lcv != null)
        {
          // Both CustomSort and the descriptions are cleared, since either one alone would keep
          // the view sorted.
          lcv.CustomSort = null;
        }
        view.SortDescriptions.Clear();
      }
      // Refresh rebuilds the view so the new ordering shows at once.
      view.Refresh();
    }

    private static void StringListNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      JCStringListBox me = d as JCStringListBox;
      me.SyncStringList();
    }

    /// <summary>
    /// In design mode nothing is looked up and ItemsSource stays as it is. An empty name sets
    /// StringList to null, and a null list also leaves ItemsSource unchanged.
    /// </summary>
    private void SyncStringList()
    {
      if (!DesignerProperties.GetIsInDesignMode(this))
      {
        if (string.IsNullOrEmpty(StringListName))
        {
          StringList = null;
        }
        else
        {
          StringList = Singleton<LocalizableStringManager>.Instance.GetStringList(StringListName, null);
        }
        if (StringList != null)
        {
          // ToList builds a separate List, so sorting acts on a view over that copy.
          ItemsSource = StringList.ToList<LocalizableString>();
          // Sorting is applied here because assigning ItemsSource does not go through the sorting
          // callbacks.
          Resfresh();
        }
      }
    }
    #endregion
  }
}
