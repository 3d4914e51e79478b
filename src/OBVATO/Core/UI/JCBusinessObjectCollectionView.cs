/*
 * Provides a base view model for grids of business objects of type T, built on JCCollectionView.
 * It refuses duplicate saved items and offers Save and Cancel commands that act on the whole
 * collection when it is an IBusinessObjectCollection. It also confirms and performs deletes and
 * offers ranking commands that reorder the selected item. Validation messages from every item are
 * merged, counted and served as Error and Warning strings through the indexer. Item, property and
 * collection change events from the base class are relayed as IsDirty, Error and Warning
 * notifications so bindings refresh.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Linq;
using System.Collections.Specialized;

namespace OBVATO.Core.UI
{
   /// <summary>
   /// Members below cast items of Collection to T, and GetCollectionErrorMsg iterates it as T, so
   /// the collection is expected to hold T items.
   /// </summary>
   public abstract class JCBusinessObjectCollectionView<T> : JCCollectionView, IJCBusinessObjectCollectionView where T : BusinessObject
   {
      #region Constructors

      /// <summary>
      /// showSaveCancel turns on the IsDirty property and the IsDirty notifications raised by the
      /// change handlers; the other arguments go to JCCollectionView unchanged.
      /// </summary>
      public JCBusinessObjectCollectionView(IList collection, bool showSaveCancel = false, Context context = null,
                    JCContainerManager containerManager = null, bool closeOnSelect = false) : base(collection, context, containerManager, closeOnSelect)
      {
         m_showSaveCancel = showSaveCancel;
      }

      #endregion

      #region internal

      /// <summary>
      /// Returns the base DoFind result as T, or null when that result is not a T.
      /// </summary>
      public T Find(Window parentWindow, JCCoreWindow newWindow)
      {
         return DoFind(parentWindow, newWindow) as T;
      }

      /// <summary>
      /// Skips an item only when it is a saved T whose Id already appears among the T items of
      /// Collection; non-T items and new objects always reach the base. Example: with a saved item
      /// of Id 7 present, adding another saved item with Id 7 does nothing, while a new item is
      /// added.
      /// </summary>
      public override void AddItem(object item)
      {
         var bo = item as T;

         if (bo == null ||
             bo.IsNew ||
             !Collection.OfType<T>().Any(x => x.Id == bo.Id))
         {
            base.AddItem(item);
         }
      }

      #endregion

      #region overrides
      public virtual string Name { get { return string.Empty; } }

      /// <summary>
      /// Always false when showSaveCancel was not set, so views without Save/Cancel never report
      /// unsaved changes; otherwise it follows the collection's IsDirty flag.
      /// </summary>
      public bool IsDirty
      {
         get { return m_showSaveCancel && BusinessObjectCollection != null && BusinessObjectCollection.IsDirty; }
      }
      /// <summary>
      /// Expects a BusinessObject item and returns its Id.
      /// </summary>
      protected override object GetId(object item)
      {
         return (item as BusinessObject).Id;
      }

      /// <summary>
      /// Appends a 30-wide column bound to the base RemoveItemCommand; call it while the column
      /// definitions are being built.
      /// </summary>
      protected void AddRemoveItemCommand()
      {
         ColumnDefinitions.Add(new JCCommandColumnDefinition(RemoveItemCommand) { Width = 30});
      }

      /// <summary>
      /// Null when Collection does not implement IBusinessObjectCollection, in which case the
      /// CanExecute checks of Save and Cancel return false.
      /// </summary>
      protected IBusinessObjectCollection BusinessObjectCollection
      {
         get { return Collection as IBusinessObjectCollection; }
      }
      #endregion

      #region Commands
      #region SaveCommand
      /// <summary>
      /// Created on first access and cached, so every binding gets the same command instance.
      /// </summary>
      public ICommand SaveCommand
      {
         get
         {
            if (m_SaveCommand == null)
            {
               m_SaveCommand = new RelayCommand(x => ExecuteSave(x),
                                                x => CanExecuteSave(x));
            }

            return m_SaveCommand;
         }
      }

      /// <summary>
      /// Only a valid collection is saved. On Success it raises IsDirty and Collection and closes
      /// the container if the manager allows it. IsDirtyFalse shows nothing and leaves the view
      /// open. Any other status shows the error and sets IsDirty back to true so Save stays
      /// enabled. Returns true only for Success.
      /// </summary>
      protected virtual bool ExecuteSave(object parameter)
      {
         if (BusinessObjectCollection.IsValid())
         {
            var status = BusinessObjectCollection.Save();

            if (status == Status.Success)
            {
               NotifyPropertyChanged("IsDirty");
               NotifyPropertyChanged("Collection");

               if (ContainerManager.CanCloseContainer())
                  ContainerManager.CloseContainer(true);
            }
            else if (status != Status.IsDirtyFalse)
            {
               JCMsgBox.ShowError(string.Format(UIStrings.ErrSaveStatus, CoreStringsHelper.GetStatusString(status)));
               BusinessObjectCollection.IsDirty = true;
            }
            return status == Status.Success;
         }
         else
         {
            // Lists each distinct error under the ErrInvalidData heading, falling back to the bare
            // heading when no item reported a message.
            var message = GetCollectionErrorMsg(UIStrings.ErrInvalidData, "  • ");
            if (string.IsNullOrEmpty(message))
            {
               message = UIStrings.ErrInvalidData;
            }
            JCMsgBox.ShowError(message);
            return false;
         }


      }
      /// <summary>
      /// Puts the heading on its own line above the merged messages, or returns empty when there
      /// are none so callers can test for emptiness.
      /// </summary>
      public string GetCollectionErrorMsg(string collectionName, string separator, int errorLevel = 0)
      {
         var message = GetCollectionErrorMsg(separator, errorLevel);
         if (!string.IsNullOrEmpty(message))
            return collectionName + Environment.NewLine + message;
         return string.Empty;
      }
      /// <summary>
      /// Collects messages of the given level from each item's ValidationManager and counts
      /// repeats. A repeated message is moved to the end of the list with its new count. Each entry
      /// is prefixed by separator and entries are joined by newlines, with counts above one in
      /// parentheses. Example: items reporting A, B, A give separator+B, newline, separator+A (2).
      /// An empty collection or no messages gives an empty string.
      /// </summary>
      public virtual string GetCollectionErrorMsg(string separator, int errorLevel = 0)
      {
         string errorMessage = string.Empty;
         List<Tuple<string, int>> duplicates = new List<Tuple<string, int>>();
         foreach (T data in Collection)
         {
            // Number of messages of same error
            foreach (string value in data.ValidationManager.GetMessages(errorLevel))
            {
               var message = value;

               Tuple<string, int> tuple = duplicates.FirstOrDefault(x => x.Item1 == message);
               if (tuple != null)
               {
                  duplicates.Remove(tuple);
                  duplicates.Add(new Tuple<string, int>(message, tuple.Item2 + 1));
               }
               else
               {
                  duplicates.Add(new Tuple<string, int>(message, 1));
               }
            }
         }

         if (duplicates.Count > 0)
         {
            errorMessage = separator + string.Join(Environment.NewLine + separator, duplicates.Select(x => x.Item2 > 1 ? string.Format("{0} ({1})", x.Item1, x.Item2) : x.Item1).ToList());
         }

         return errorMessage;
      }


      /// <summary>
      /// Save is enabled only when both the collection's IsDirty flag and its change tracker report
      /// changes.
      /// </summary>
      protected virtual bool CanExecuteSave(object parameter)
      {
         return BusinessObjectCollection != null &&
                BusinessObjectCollection.IsDirty &&
                BusinessObjectCollection.Tracker.IsDirty;
      }
      #endregion

      #region CancelCommand
      public ICommand CancelCommand
      {
         get
         {
            if (m_CancelCommand == null)
            {
               m_CancelCommand = new RelayCommand(x => ExecuteCancel(x),
                                                  x => CanExecuteCancel(x));
            }

            return m_CancelCommand;
         }
      }

      /// <summary>
      /// Reloads the collection through Refresh to drop edits, then raises IsDirty and Collection
      /// so bindings rebind, and closes the container with a false result when allowed.
      /// </summary>
      protected virtual void ExecuteCancel(object parameter)
      {
         BusinessObjectCollection.Refresh();
         NotifyPropertyChanged("IsDirty");
         NotifyPropertyChanged("Collection");

         if (ContainerManager.CanCloseContainer())
            ContainerManager.CloseContainer(false);
      }

      protected virtual bool CanExecuteCancel(object parameter)
      {
         return BusinessObjectCollection != null &&
                BusinessObjectCollection.IsDirty &&
                BusinessObjectCollection.Tracker.IsDirty;
      }
      #endregion

      #region DeleteItemCommand

      protected override void ExecuteDeleteItem(object parameter)
      {
         // Asks for confirmation only when deletion is possible. With a null or non-BusinessObject
         // parameter, the selected item is deleted.
         if (CanExecuteDeleteItem(parameter) &&
             JCMsgBox.ShowYesNo(UIStrings.TxtDeleteConfirm, MessageBoxYesNoAction.Delete) == MessageBoxResult.Yes)
         {
            if (!(parameter is BusinessObject))
            {
               parameter = SelectedItem;
            }

            // The item leaves the view only after Delete returns Success; otherwise it stays and
            // the status is shown.
            var status = (parameter as BusinessObject).Delete();
            if (status == Status.Success)
            {
               ExecuteRemoveItem(parameter);
            }
            else
            {
               JCMsgBox.ShowError(string.Format(UIStrings.ErrDeleteStatus, CoreStringsHelper.GetStatusString(status)));
            }
         }
      }

      /// <summary>
      /// After confirmation, hands method to the Storage.Transaction of the item's Context, using
      /// the selected item when parameter is null. On Success the item is removed from the view;
      /// otherwise the status is shown.
      /// </summary>
      protected virtual void ExecuteDeleteTransaction(Storage.DbStorage.MethodInTransaction method, T parameter)
      {
         if (JCMsgBox.ShowYesNo(UIStrings.TxtDeleteConfirm, MessageBoxYesNoAction.Delete) == MessageBoxResult.Yes)
         {
            if (parameter == null)
            {
               parameter = SelectedItem as T;
            }

            var status = parameter.Context.Storage.Transaction(method, true);
            if (status == Status.Success)
            {
               ExecuteRemoveItem(parameter);
            }
            else
            {
               JCMsgBox.ShowError(string.Format(UIStrings.ErrDeleteStatus, CoreStringsHelper.GetStatusString(status)));
            }
         }
      }

      protected override bool CanExecuteDeleteItem(object parameter)
      {
         // Accepts either a selected T or an explicit T parameter, because ExecuteDeleteItem falls
         // back to SelectedItem when the parameter is not a BusinessObject.
         return (SelectedItem != null && SelectedItem is T) ||
                (parameter != null && parameter is T);
      }
      #endregion

      #region MOVE UP
      /// <summary>
      /// The ranking commands cast Collection to IRankableBusinessObjectCollection and pass the
      /// selected item as IRankableObject.
      /// </summary>
      public ICommand MoveUp
      {
         get
         {
            if (m_MoveUp == null)
               m_MoveUp = new NamedRelayCommand(UIStrings.MoveUp, ExecuteMoveUp, CanExecuteMoveUp);
            return m_MoveUp;
         }
      }
      /// <summary>
      /// When the command parameter is a UI element, it is given focus and its layout is updated
      /// after the move.
      /// </summary>
      private void ExecuteMoveUp(object parameter)
      {
         ((IRankableBusinessObjectCollection)Collection).MoveUp(SelectedItem as IRankableObject);

         if (parameter is UIElement)
            FocusUICollection(parameter as DataGrid);
      }
      /// <summary>
      /// Disabled for the first item; with three items, only indexes 1 and 2 can move up.
      /// </summary>
      private bool CanExecuteMoveUp(object paramter)
      {
         return CanMoveItem() &&
                  SelectedItem != null &&
                  Collection.IndexOf(SelectedItem) > 0;
      }
      #endregion

      #region MOVE TOP
      public ICommand MoveTop
      {
         get
         {
            if (m_MoveTop == null)
               m_MoveTop = new NamedRelayCommand(UIStrings.MoveTop, ExecuteMoveTop, CanExecuteMoveTop);
            return m_MoveTop;
         }
      }
      private void ExecuteMoveTop(object parameter)
      {
         ((IRankableBusinessObjectCollection)Collection).MoveTop(SelectedItem as IRankableObject);

         if (parameter is UIElement)
            FocusUICollection(parameter as DataGrid);
      }

      /// <summary>
      /// Same condition as MoveUp: the first item cannot move.
      /// </summary>
      private bool CanExecuteMoveTop(object paramter)
      {
         return CanMoveItem() &&
                  SelectedItem != null &&
                  Collection.IndexOf(SelectedItem) > 0;
      }
      #endregion

      #region MOVE DOWN

      public ICommand MoveDown
      {
         get
         {
            if (m_MoveDown == null)
               m_MoveDown = new NamedRelayCommand(UIStrings.MoveDown, ExecuteMoveDown, CanExecuteMoveDown);
            return m_MoveDown;
         }
      }
      private void ExecuteMoveDown(object parameter)
      {
         ((IRankableBusinessObjectCollection)Collection).MoveDown(SelectedItem as IRankableObject);

         if (parameter is UIElement)
            FocusUICollection(parameter as DataGrid);
      }
      /// <summary>
      /// Disabled for the last item; with three items, only indexes 0 and 1 can move down.
      /// </summary>
      private bool CanExecuteMoveDown(object paramter)
      {
         return CanMoveItem() &&
                  SelectedItem != null &&
                  Collection.IndexOf(SelectedItem) < Collection.Count - 1;
      }
      #endregion

      #region MOVE BOTTOM
      public ICommand MoveBottom
      {
         get
         {
            if (m_MoveBottom == null)
               m_MoveBottom = new NamedRelayCommand(UIStrings.MoveBottom, ExecuteMoveBottom, CanExecuteMoveBottom);
            return m_MoveBottom;
         }
      }

      private void ExecuteMoveBottom(object parameter)
      {
         ((IRankableBusinessObjectCollection)Collection).MoveBottom(SelectedItem as IRankableObject);

         if (parameter is UIElement)
            FocusUICollection(parameter as DataGrid);
      }
      private bool CanExecuteMoveBottom(object paramter)
      {
         return CanMoveItem() &&
                  SelectedItem != null &&
                  Collection.IndexOf(SelectedItem) < Collection.Count - 1;
      }
      #endregion
      #endregion

      #region Notification
      /// <summary>
      /// Revalidates the modified item and raises Error and Warning. Changes to IsDirty and Error
      /// themselves are ignored here, and the reentry flag makes nested calls skip this part while
      /// validation and notification run. Validation is skipped while the item is already
      /// validating or has ValidateErrors turned off.
      /// </summary>
      protected override void OnCollectionItemModified(object sender, CollectionItemModifiedEventArgs e)
      {
         base.OnCollectionItemModified(sender, e);
         if (m_showSaveCancel)
         {
            NotifyPropertyChanged("IsDirty");
         }
         if (OnCollectionItemModifiedReentry == false && e.PropertyName != "IsDirty" && e.PropertyName != "Error")
         {
            OnCollectionItemModifiedReentry = true;
            if (((T)e.ModifiedItem).IsValidating == false && ((T)e.ModifiedItem).ValidateErrors)
               ((T)e.ModifiedItem).IsValid();
            NotifyPropertyChanged("Error");
            NotifyPropertyChanged("Warning");
            OnCollectionItemModifiedReentry = false;
         }
      }
      protected override void OnCollectionPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
      {
         base.OnCollectionPropertyChanged(sender, e);
         if (m_showSaveCancel)
         {
            NotifyPropertyChanged("IsDirty");
         }
      }
      /// <summary>
      /// Adding or removing items changes the merged messages, so Error and Warning are raised
      /// again.
      /// </summary>
      protected override void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
      {
         base.OnCollectionChanged(sender, e);
         NotifyPropertyChanged("Error");
         NotifyPropertyChanged("Warning");
      }
      #endregion

      #region private

      /// <summary>
      /// AreItemsMoveable is the base flag that allows reordering at all.
      /// </summary>
      private bool CanMoveItem()
      {
         return AreItemsMoveable && SelectedItem != null;
      }
      private void FocusUICollection(UIElement UICollection)
      {
         UICollection.Focus();
         UICollection.UpdateLayout();
      }
      #endregion

      #region IDataErrorInfo

      /// <summary>
      /// Errors are level 0 and warnings level 1 of each item's ValidationManager.
      /// </summary>
      public string Error
      {
         get { return GetCollectionErrorMsg("  • "); }
      }
      public string Warning { get { return GetCollectionErrorMsg("  • ", 1); } }
      /// <summary>
      /// Answers only for the names Error and Warning, prefixing non-empty text with _ERROR_: or
      /// _WARNING_:. Any other name, or nothing to report, gives null.
      /// </summary>
      public string this[string columnName]
      {
         get
         {
            if (columnName == "Error")
            {
               var errors = Error;
               if (!string.IsNullOrEmpty(errors))
               {
                  return "_ERROR_: " + errors;
               }
            }
            else if (columnName == "Warning")
            {
               var warnings = Warning;
               if (!string.IsNullOrEmpty(warnings))
               {
                  return "_WARNING_: " + warnings;
               }
            }
            return null;
         }
      }
      #endregion

      #region Private Members
      bool m_showSaveCancel;

      RelayCommand m_SaveCommand;
      RelayCommand m_CancelCommand;

      ICommand m_MoveUp;
      ICommand m_MoveTop;
      ICommand m_MoveDown;
      ICommand m_MoveBottom;

      /// <summary>
      /// Set while OnCollectionItemModified validates and notifies, so nested calls skip that
      /// block.
      /// </summary>
      private bool OnCollectionItemModifiedReentry;
      #endregion
   }
}
