/*
 * Shows a list of (label, id) pairs in a 500 by 500 modal window so the user can pick one or more
 * entries. It has one read-only, sortable column bound to the label. Multiple selection is
 * allowed, and the toolbar holds only an OK button. The caller calls ShowDialog and reads
 * SelectedItems when it returns true.
 */
namespace OBVATO.Core.UI
{
  using System.Collections.ObjectModel;
  using System;
  using System.Windows;

  public class JCAvailableLinkCollectionModel : JCCollectionView
  {
    public JCAvailableLinkCollectionModel(ObservableCollection<Tuple<string, int>> collection)
      : base(collection)
    {
      ModelUniqueTag = "JCAvailableLinkCollectionModel";

      ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.ClassificationDefLinkLink, "Item1", true) { Width = 0, IsReadOnly = true, IsSortable = true });

      CloseOnSelect = true;
      ContainerManager.CanCloseParentWindow = true;

      AllowSelectionMultiple = true;
      FilterWindowIsOpen = false;

      // Both toolbars are emptied first so that the OK button wired to OpenItemCommand is the only
      // toolbar action.
      RightToolbarItems.Clear();
      LeftToolbarItems.Clear();

      RightToolbarItems.Add(new JCStandardToolbarItemModel(JCCoreResource.Instance.Dictionary["OkIconButton"] as Style, OpenItemCommand, UIStrings.ToolTipSelectCommand));
    }

    public bool ShowDialog()
    {
      return ContainerManager.ShowModal(new JCEmptyWindow() { JCIconPath = JCCoreResource.Instance.Dictionary["ClassificationsIcon"] as Style, Width = 500, Height = 500 }, UIStrings.ClassificationDefLinkAvailableLinks, ControlView, this);
    }

    protected override object GetId(object item)
    {
      // Row identity is the integer id in Item2, not the display label in Item1.
      return ((Tuple<string, int>)item).Item2;
    }
  }
}
