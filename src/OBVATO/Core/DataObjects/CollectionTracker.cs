/*
 * Records the net adds, removals, replacements and item edits of an observable collection in three
 * lists, which a ChangeTracker can read and then clear. Start subscribes to CollectionChanged, and
 * also to CollectionItemModified when the collection implements INotifyCollectionItemModified;
 * Stop detaches both, and a started flag keeps either from running twice. Each event is folded
 * into the lists so that opposite operations cancel out. Adding an item that is pending deletion
 * just forgets the deletion, and removing a pending add just forgets the add. Every handled event
 * sets the parent's IsDirty; while the parent is disabled, Start, Stop and Clear do nothing and
 * HasChanged reports false.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataObjects
{
  public class CollectionTracker
  {
    private Logger m_logger;
    private List<object> m_addedItems;
    /// <summary>
    /// Unlike the added and deleted lists, which hold the items themselves, this list holds Change
    /// objects pairing an Initial item with its New replacement.
    /// </summary>
    private List<object> m_updatedItems;
    private List<object> m_deletedItems;
    private INotifyCollectionChanged m_collection;
    private bool m_isStarted;
    private ChangeTracker m_parent;

    public CollectionTracker(INotifyCollectionChanged collection, ChangeTracker tracker)
    {
      this.m_addedItems = new List<object>();
      this.m_updatedItems = new List<object>();
      this.m_deletedItems = new List<object>();
      this.m_collection = collection;
      this.m_parent = tracker;
    }

    public void Start()
    {
      if (this.m_parent.IsDisabled)
        return;
      using (MethodLogger methodLogger = LoggerHelper.CreateMethodLogger(this.Log, nameof (Start)))
      {
        if (this.m_collection == null)
        {
          methodLogger.Error("m_collection is not defined!");
        }
        else
        {
          if (this.m_isStarted)
            return;
          // The m_isStarted check above keeps this handler from being attached a second time.
          this.m_collection.CollectionChanged += new NotifyCollectionChangedEventHandler(this.CollectionChanged);
          if (this.m_collection is INotifyCollectionItemModified)
            (this.m_collection as INotifyCollectionItemModified).CollectionItemModified += new CollectionItemModifiedEventHandler(this.collection_CollectionItemModified);
          this.m_isStarted = true;
        }
      }
    }

    public void Stop()
    {
      if (this.m_parent.IsDisabled)
        return;
      using (MethodLogger methodLogger = LoggerHelper.CreateMethodLogger(this.Log, nameof (Stop)))
      {
        if (this.m_collection == null)
        {
          methodLogger.Error("m_collection is not defined!");
        }
        else
        {
          if (!this.m_isStarted)
            return;
          // A fresh delegate for the same instance method detaches the one added in Start, because
          // delegates compare by target and method.
          this.m_collection.CollectionChanged -= new NotifyCollectionChangedEventHandler(this.CollectionChanged);
          if (this.m_collection is INotifyCollectionItemModified)
            (this.m_collection as INotifyCollectionItemModified).CollectionItemModified -= new CollectionItemModifiedEventHandler(this.collection_CollectionItemModified);
          this.m_isStarted = false;
        }
      }
    }

    public bool HasChanged()
    {
      return !this.m_parent.IsDisabled && (this.m_addedItems.Count > 0 || this.m_updatedItems.Count > 0 || this.m_deletedItems.Count > 0);
    }

    public void Clear()
    {
      if (this.m_parent.IsDisabled)
        return;
      this.m_addedItems.Clear();
      this.m_updatedItems.Clear();
      this.m_deletedItems.Clear();
    }

    public List<object> AddedItems => this.m_addedItems;

    public List<object> UpdatedItems => this.m_updatedItems;

    public List<object> DeletedItems => this.m_deletedItems;

    private Logger Log => this.m_logger ?? (this.m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.CollectionTracker"));

    private void CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
      using (MethodLogger methodLogger = LoggerHelper.CreateMethodLogger(this.Log, nameof (CollectionChanged)))
      {
        methodLogger.Debug("Action: {0}", (object) e.Action);
        // Only Add, Remove and Replace are folded into the lists; any other action, such as Move
        // or Reset, records nothing but still marks the parent dirty below.
        switch (e.Action)
        {
          case NotifyCollectionChangedAction.Add:
            this.ProcessAdd(e);
            break;
          case NotifyCollectionChangedAction.Remove:
            this.ProcessRemove(e);
            break;
          case NotifyCollectionChangedAction.Replace:
            this.ProcessReplace(e);
            break;
        }
        this.m_parent.IsDirty = true;
      }
    }

    private void collection_CollectionItemModified(object sender, CollectionItemModifiedEventArgs e)
    {
      // Changes to a property named Error are ignored, as are edits to a BusinessObject whose own
      // Tracker is not running; any other item is recorded.
      if (e.PropertyName == "Error" || e.ModifiedItem is BusinessObject modifiedItem && !modifiedItem.Tracker.IsRunning())
        return;
      this.ProcessItemModified(e.ModifiedItem);
      this.m_parent.IsDirty = true;
    }

    private void ProcessAdd(NotifyCollectionChangedEventArgs e)
    {
      for (int index = 0; index < e.NewItems.Count; ++index)
      {
        object newItem = e.NewItems[index];
        this.AddItem(newItem);
      }
    }

    private void AddItem(object item)
    {
      // Example: after X is removed, the deleted list holds X; adding X back takes it out of that
      // list and adds nothing, so the net change is empty.
      if (this.m_addedItems.Contains(item))
        return;
      int index = this.m_deletedItems.IndexOf(item);
      if (index != -1)
        this.m_deletedItems.RemoveAt(index);
      else
        this.m_addedItems.Add(item);
    }

    private void ProcessRemove(NotifyCollectionChangedEventArgs e)
    {
      for (int index = 0; index < e.OldItems.Count; ++index)
      {
        object oldItem = e.OldItems[index];
        this.RemoveItem(oldItem);
      }
    }

    private void RemoveItem(object item)
    {
      if (this.m_deletedItems.Contains(item))
        return;
      // An item still pending as added is simply dropped from that list; otherwise it is marked
      // deleted, and any pending update whose New is this item is discarded.
      int index1 = this.m_addedItems.IndexOf(item);
      if (index1 != -1)
      {
        this.m_addedItems.RemoveAt(index1);
      }
      else
      {
        this.m_deletedItems.Add(item);
        int index2 = this.UpdateItemsIndexOf(item);
        if (index2 < 0)
          return;
        this.m_updatedItems.RemoveAt(index2);
      }
    }

    private void ProcessReplace(NotifyCollectionChangedEventArgs e)
    {
      // Replacements are paired by position, so old and new item lists of different lengths are
      // ignored entirely.
      if (e.OldItems.Count != e.NewItems.Count)
        return;
      for (int index = 0; index < e.OldItems.Count; ++index)
      {
        Change change = new Change(e.OldItems[index], e.NewItems[index]);
        this.UpdateItem(change);
      }
    }

    private void UpdateItem(Change change)
    {
      // Chains successive replacements: if A was replaced by B, a Change(A,B) exists, so replacing
      // B with C finds it by New and turns it into Change(A,C).
      int index = this.UpdateItemsIndexOf(change.Initial);
      if (index == -1)
      {
        // An untracked item gets a new Change; an item pending as added is swapped in place for
        // its replacement so it stays an add; an item pending deletion is left alone.
        if (!this.m_addedItems.Contains(change.Initial) && !this.m_deletedItems.Contains(change.Initial))
        {
          this.m_updatedItems.Add((object) change);
        }
        else
        {
          if (!this.m_addedItems.Contains(change.Initial))
            return;
          this.m_addedItems[this.m_addedItems.IndexOf(change.Initial)] = change.New;
        }
      }
      else
        ((Change) this.m_updatedItems[index]).New = change.New;
    }

    private int UpdateItemsIndexOf(object obj)
    {
      // Linear search that compares each Change's New with Equals and returns the first match or
      // -1; obj must not be null, since Equals is called on it.
      int num = -1;
      for (int index = 0; index < this.m_updatedItems.Count && num == -1; ++index)
      {
        if (obj.Equals((object) ((Change) this.m_updatedItems[index]).New))
          num = index;
      }
      return num;
    }

    private void ProcessItemModified(object item)
    {
      // Skips items already counted as added, deleted or updated, so this path adds no second
      // entry for an item already being tracked.
      if (this.m_addedItems.ContainsReference(item) || this.m_deletedItems.ContainsReference(item) || this.IsInUpdatedList(item))
        return;
      // A BusinessObject's GetOriginalObject result is used as the Initial side when it is
      // non-null; otherwise the item itself fills both sides.
      object obj = (item as BusinessObject)?.GetOriginalObject();
      this.m_updatedItems.Add((object) new Change(obj ?? item, item));
    }

    private bool IsInUpdatedList(object item)
    {
      // Matches by reference against both sides of each Change, unlike UpdateItemsIndexOf, which
      // uses Equals on New only.
      foreach (object updatedItem in this.m_updatedItems)
      {
        if (updatedItem != null && ((Change) updatedItem).New == item || ((Change) updatedItem).Initial == item)
          return true;
      }
      return false;
    }
  }
}
