/*
 * Edits the set of class links that belong to one classification definition, which is the Parent
 * of the link collection. Each row shows its ObjectClassId as a label through JCClassIdConverter.
 * Add offers only the ids that are not linked yet, in a JCAvailableLinkCollectionModel dialog, and
 * creates one link for each id picked. Remove first looks for item links that use the class id
 * among this definition's items, and asks for confirmation if any exist. Both actions are blocked
 * for system definitions and need the same permission check.
 */
namespace OBVATO.Core.UI
{
  using OBVATO.Core.BusinessTools;
  using OBVATO.Core.DataObjects;
  using OBVATO.Core.Filter;
  using OBVATO.Utilities;
  using System.Linq;
  using System;
  using System.Collections.Generic;
  using System.Collections.ObjectModel;
  using System.ComponentModel;
  using System.Windows;
  using System.Windows.Data;

  public class JCClassificationDefLinkCollectionModel : JCBusinessObjectCollectionView<ClassificationDefLink>
  {
    #region Constructor

    /// <summary>
    /// Initializes a new instance of the JCClassificationDefLinkCollectionModel class.
    /// </summary>
    /// <param name="collection">Collection to display information.</param>
    public JCClassificationDefLinkCollectionModel(ObservableCollection<ClassificationDefLink> collection)
      : base(collection, false)
    {
      ModelUniqueTag = "JCClassificationDefLinkCollectionModel";

      ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.ClassificationDefLinkLink, "ObjectClassId", true) { Width = 0, IsReadOnly = true, IsSortable = true, Converter = new JCClassIdConverter() });

      AddRemoveItemCommand();

      // CustomSort exists only on ListCollectionView, so other view types keep their default
      // order.
      if (CollectionView != null && CollectionView is ListCollectionView)
      {
        ((ListCollectionView)CollectionView).CustomSort = new ComparerWithConverter(new JCClassIdConverter(), ListSortDirection.Descending, "ObjectClassId");
        CollectionView.Refresh();
      }
    }
    #endregion

    #region Public Fields

    /// <summary>
    /// This static table is filled once, when the type is first used, and is shared by every
    /// instance and by JCClassIdConverter.
    /// </summary>
    public static Tuple<string, int>[] classIds = BTClassification.GetAvailaibleClassificationItemLink();
    #endregion

    #region Protected Overriden Methods

    protected override void ExecuteAddItem(object parameter)
    {
      ObservableCollection<Tuple<string, int>> availableLinks = new ObservableCollection<Tuple<string, int>>();

      foreach (Tuple<string, int> classId in classIds)
      {
        // Ids that are already linked are filtered out. For example, with classIds ("A",1) and
        // ("B",2) and an existing link to 1, only ("B",2) is offered.
        if (!DefLinks.Any((x) => x.ObjectClassId == classId.Item2))
        {
          availableLinks.Add(classId);
        }
      }

      JCAvailableLinkCollectionModel link = new JCAvailableLinkCollectionModel(availableLinks);
      if (link.ShowDialog())
      {
        // Each selected tuple becomes a new link. Its ObjectClassId comes from Item2, and it is
        // tied to this collection's parent definition before it is added.
        foreach (Tuple<string, int> classId in link.SelectedItems)
        {
          ClassificationDefLink defLink = new ClassificationDefLink(null);
          defLink.ObjectClassId = classId.Item2;
          defLink.Definition = Definition;

          AddItem(defLink);
        }
      }
    }

    protected override bool CanExecuteAddItem(object parameter)
    {
      // Uses the same check as CanExecuteRemoveItem: the definition must not be a system
      // definition, and the permission lookup must pass for Context.
      return !Definition.IsSystem && PermissionManager.Instance.HasAccess(-203, (int)EnumPermission.Delete, Context);
    }

    protected override void ExecuteRemoveItem(object parameter)
    {
      ClassificationDefLink available = parameter as ClassificationDefLink;
      // A parameter that is not a ClassificationDefLink makes the call do nothing.
      if (available != null)
      {
        ClassificationItemCollection classIdCollection = new ClassificationItemCollection(null);

        // Loads every classification item that belongs to this definition, flattened into a
        // dictionary keyed by integer.
        classIdCollection.Load(new Criterion(ListEntity.ClassificationItem, ClassificationItemAttributes.ClassificationDefId, Definition.Id), 0, 0);
        Dictionary<int, ClassificationItem> items = classIdCollection.GetFlatDictionaryItems();

        // When the definition has no items, no item link can use this class id, so removal goes
        // ahead without a prompt.
        if (items.Any())
        {
          ClassificationItemLinkCollection customAttributeCollection = new ClassificationItemLinkCollection(null);

          // Get all custom attribute that will be removed.
          Criteria criteria = new Criteria();
          criteria.Add(new Criterion(ListEntity.ClassificationItemLink, ClassificationItemLinkAttributes.ObjectClassId, available.ObjectClassId));                   // And
          // The two criteria are joined with And. This limits the item links to those with the
          // removed class id whose item is one of this definition's items.
          criteria.Add(new Criterion(ListEntity.ClassificationItemLink, ClassificationItemLinkAttributes.ClassificationItemId, items.Select(x => x.Value.Id).ToArray(), Criterion.Operators.IsIn), Criteria.LogicalOperartors.And);  // Is contained in the 'items' dictionnary.

          customAttributeCollection.Load(criteria, 0, 0);
          if (customAttributeCollection.Any())
          {
            // If any of them are found, warn the user.
            if (JCMsgBox.ShowYesNo(UIStrings.ClassificationDefLinkInUse, MessageBoxYesNoAction.Remove, string.Empty, MessageBoxImage.Question) != MessageBoxResult.Yes)
            {
              // Any answer other than Yes cancels the removal.
              return;
            }
          }
        }

        // The base removal runs only after the in-use check has passed or the user has confirmed.
        base.ExecuteRemoveItem(parameter);
      }
    }

    protected override bool CanExecuteRemoveItem(object parameter)
    {
      return !Definition.IsSystem && PermissionManager.Instance.HasAccess(-203, (int)EnumPermission.Delete, Context);
    }
    #endregion

    #region Private/Protected Properties

    /// <summary>
    /// Gets the collection cast as a list items.
    /// </summary>
    protected ClassificationDefLinkCollection DefLinks
    {
      get
      {
        // Returns the bound collection only if it is a ClassificationDefLinkCollection; otherwise
        // the result is null.
        return Collection as ClassificationDefLinkCollection;
      }
    }

    private ClassificationDef Definition
    {
      get
      {
        // The owning definition is taken from the link collection's Parent.
        return DefLinks.Parent as ClassificationDef;
      }
    }
    #endregion

    #region Public Overriden Properties

    public override string Name
    {
      get
      {
        return UIStrings.ClassificationDefLinksTitle;
      }
    }
    #endregion
  }
}
