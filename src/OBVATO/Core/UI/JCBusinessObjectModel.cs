/*
 * Provides a base view model for editing one business object of type T inside a container run by
 * JCContainerManager. Assigning Data detaches the previous object, which ends its edit and
 * unsubscribes, and attaches the new one, which starts an edit, subscribes to PropertyChanged and
 * updates the status bar. Save, Cancel, Create, Edit and Delete are lazily built commands whose
 * Execute and CanExecute methods subclasses override. Save and Cancel re-attach the object after
 * Refresh so bindings see current values. Closing goes through CloseContainer, which removes the
 * window_Closing handler first so the unsaved-changes prompt does not intercept that close.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Input;
using System.Linq;
using System.Windows;
using OBVATO.Utilities;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.UI
{
   public abstract class JCBusinessObjectModel<T> : JCCoreView, IJCBusinessObjectModel where T : BusinessObject
   {
      #region Constructors

      /// <summary>
      /// Data is assigned last, so the attach work, including the status bar text, runs during
      /// construction.
      /// </summary>
      public JCBusinessObjectModel(Context context, T data, bool refreshOnAttach = true, JCContainerManager containerManager = null) : base(context, containerManager)
      {
         RefreshOnAttach = refreshOnAttach;
         Data = data;
      }


      #endregion

      #region Public Methods

      /// <summary>
      /// Runs CreateNewCommand with no parameter; if ExecuteCreateNew returns false, Data is
      /// cleared.
      /// </summary>
      public void CreateNewData()
      {
         CreateNewCommand.Execute(null);
      }

      /// <summary>
      /// With Data set, raises Data and the prefixed name, so a change of Name is raised as
      /// Data.Name. An IsDirty change is also raised under its own name so the IsDirty property
      /// refreshes.
      /// </summary>
      public override void OnDataPropertyChanged(string propertyName)
      {
         if (m_Data != null)
         {
            NotifyPropertyChanged("Data");
            NotifyPropertyChanged(c_BusinessObjectPropertyPrefix + propertyName);
         }

         if(propertyName == "IsDirty")
            NotifyPropertyChanged(propertyName);
      }

      public BusinessObject BusinessObjectData
      {
         // Set -> make sure business object format is like TBusinessObject
         get { return Data; }
         // A BusinessObject that is not a T becomes null, which detaches the current object.
         set { Data = value as T; }
      }
      #endregion

      #region Public Properties

      public T Data
      {
         get { return m_Data; }

         set
         {
            // Assigning the object already held does nothing, so it is not detached and
            // re-attached.
            if (m_Data != value)
            {
               if (m_Data != null)
                  DetachData();

               m_Data = value;

               if (m_Data != null)
                  AttachData();

               NotifyPropertyChanged("Data");
               NotifyPropertyChanged("IsDirty");
            }
         }
      }

      public virtual bool IsDirty
      {
         // True only while the object's IsDirty flag and its change tracker both report changes.
         get { return m_Data != null && m_Data.IsDirty && m_Data.Tracker.IsDirty; }
      }

      /// <summary>
      /// Stays null until Data exists. It is created on first read, and later reads point it at the
      /// current Data's Notifications when Data has changed.
      /// </summary>
      public JCNotificationCollectionModel NotificationCollectionModel
      {
         get
         {
            if (Data != null)
            {
               if (m_NotificationCollectionModel == null)
                  m_NotificationCollectionModel = new JCNotificationCollectionModel(Data.Notifications);

               // Attach new collection
               else if (m_NotificationCollectionModel.Collection != Data.Notifications)
                  m_NotificationCollectionModel.Collection = Data.Notifications;
            }

            return m_NotificationCollectionModel;
         }
      }
      #endregion

      #region Commands
      #region SaveCommand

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
      /// A bool parameter decides whether the parent window may close; any other parameter leaves
      /// that false. On Success the object is detached, refreshed and re-attached, the status bar
      /// is rebuilt and the container is closed. ErrorInData lists the validation errors. Other
      /// statuses show the error and set IsDirty back to true so Save stays enabled. Returns true
      /// only for Success.
      /// </summary>
      protected virtual bool ExecuteSave(object parameter)
      {
         ContainerManager.CanCloseParentWindow = false;
         if (parameter != null && parameter is bool)
         {
            ContainerManager.CanCloseParentWindow = (bool)parameter;
         }
         var status = Data.Save();
         if (status == Status.Success)
         {
            DetachData();
            Data.Refresh();
            AttachData();

            NotifyPropertyChanged("Data");
            NotifyPropertyChanged("IsDirty");

            StatusBar = GetStatusBarTitle();

            // If in modal window -> close it !!!
            CloseContainer(true);
         }
         else if (status == Status.ErrorInData)
         {
            JCMsgBox.ShowError(UIStrings.ErrInvalidData + Environment.NewLine + GetDataErrorMsg());
            return false;
         }
         else
         {
            JCMsgBox.ShowError(string.Format(UIStrings.ErrSaveStatus, CoreStringsHelper.GetStatusString(status)));
            Data.IsDirty = true;
         }

         return status == Status.Success;
      }

      /// <summary>
      /// Toolbar button styled with SaveButton from the shared resource dictionary and bound to
      /// SaveCommand.
      /// </summary>
      protected virtual JCStandardToolbarItemModel GetSaveToolbarItemModel()
      {
         return new JCStandardToolbarItemModel(
            Singleton<JCCoreResource>.Instance.Dictionary["SaveButton"] as Style,
            SaveCommand, UIStrings.ToolTipSaveRecord);
      }

      /// <summary>
      /// Get the error message of the selected BusinessObject if there is one
      /// </summary>
      /// <param name="errorLevel">Validation High Level filter (0 = error, 1 = warning, 2 = all)</param>
      /// <returns>Errors messages</returns>
      public virtual string GetDataErrorMsg(int errorLevel = 0)
      {
         string strMessage = string.Empty;
         string strSeparator = Environment.NewLine + "  • ";
         // Empty messages are dropped and each remaining one starts on a new line after a bullet,
         // so two messages A and B give newline, bullet A, newline, bullet B, ready to append
         // after a heading as ExecuteSave does.
         var datasMsgs = Data.ValidationManager.GetMessages(errorLevel).Where(x => !string.IsNullOrEmpty(x)).ToList();
         if (datasMsgs.Count > 0)
         {
            strMessage += strSeparator + string.Join(strSeparator, datasMsgs);
         }
         return strMessage;
      }

      protected virtual bool CanExecuteSave(object parameter)
      {
         return IsDirty;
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
      /// A new object first closes the container and, when the parent window may close, is marked
      /// IsDeleted. A saved object cancels its edit; if Data is still set it is detached, refreshed
      /// and re-attached, and Data and IsDirty are raised.
      /// </summary>
      protected virtual void ExecuteCancel(object parameter)
      {
         if (Data.IsNew)
         {
            CloseContainer(false);
         }

         // Held locally so the object can still be refreshed if Data has become null.
         var data = Data;
         if (data.IsNew == false)
         {
            data.CancelEdit();

            // Reattach to force Notified property
            if (Data != null)
            {
               DetachData();
               Data.Refresh();
               AttachData();

               NotifyPropertyChanged("Data");
               NotifyPropertyChanged("IsDirty");
            }
            else
               data.Refresh();
         }
         else
         {
            if (ContainerManager.CanCloseParentWindow)
            {
               // Dead object ...
               data.IsDeleted = true;
            }
         }
      }

      protected virtual bool CanExecuteCancel(object parameter)
      {
         return IsDirty;
      }
      #endregion

      #region CreateNewCommand
      public ICommand CreateNewCommand
      {
         get
         {
            if (m_CreateNewCommand == null)
            {
               // A false result from ExecuteCreateNew clears Data, detaching the current object.
               m_CreateNewCommand = new RelayCommand(x =>
               {
                  if (!ExecuteCreateNew(x))
                  {
                     Data = null;
                  }
               }, x => CanExecuteCreateNew(x));
            }

            return m_CreateNewCommand;
         }
      }

      /// <summary>
      /// The base reports success without creating anything; subclasses create and assign the new
      /// object.
      /// </summary>
      protected virtual bool ExecuteCreateNew(object parameter)
      {
         return true;
      }

      protected virtual bool CanExecuteCreateNew(object parameter)
      {
         return true;
      }
      #endregion

      #region EditCommand
      public ICommand EditCommand
      {
         get
         {
            if (m_EditCommand == null)
            {
               m_EditCommand = new RelayCommand(x => ExecuteEdit(x),
                                                x => CanExecuteEdit(x));
            }

            return m_EditCommand;
         }
      }

      protected virtual void ExecuteEdit(object parameter)
      {
         // do nothing for now
      }

      protected virtual bool CanExecuteEdit(object parameter)
      {
         return Data != null;
      }
      #endregion

      #region DeleteItemCommand
      public virtual ICommand DeleteItemCommand
      {
         get
         {
            if (m_DeleteItemCommand == null)
            {
               m_DeleteItemCommand = new NamedRelayCommand(UIStrings.RemoveItemCommand, x => ExecuteDeleteItem(x),
                                                      x => CanExecuteDeleteItem(x));
            }

            return m_DeleteItemCommand;
         }
      }

      /// <summary>
      /// After confirmation, deletes the bound object. On Success the parent window is allowed to
      /// close and the container closes with a true result; otherwise the status is shown and the
      /// view stays open.
      /// </summary>
      protected virtual void ExecuteDeleteItem(object parameter)
      {
         if (CanExecuteDeleteItem(parameter) && JCMsgBox.ShowYesNo(UIStrings.TxtDeleteConfirm, MessageBoxYesNoAction.Delete) == MessageBoxResult.Yes)
         {
            var status = Data.Delete();

            if (status != Status.Success)
            {
               JCMsgBox.ShowError(string.Format(UIStrings.ErrDeleteStatus, CoreStringsHelper.GetStatusString(status)));
            }
            else
            {
               ContainerManager.CanCloseParentWindow = true;
               CloseContainer(true);
            }
         }
      }

      /// <summary>
      /// Same flow as ExecuteDeleteItem, but hands method to the Storage.Transaction of the given
      /// object's Context instead of calling Delete; the parameter is used as given.
      /// </summary>
      protected virtual void ExecuteDeleteTransaction(Storage.DbStorage.MethodInTransaction method, T parameter)
      {
         if (JCMsgBox.ShowYesNo(UIStrings.TxtDeleteConfirm, MessageBoxYesNoAction.Delete) == MessageBoxResult.Yes)
         {
            var status = parameter.Context.Storage.Transaction(method, true);
            if (status != Status.Success)
            {
               JCMsgBox.ShowError(string.Format(UIStrings.ErrDeleteStatus, CoreStringsHelper.GetStatusString(status)));
            }
            else
            {
               ContainerManager.CanCloseParentWindow = true;
               CloseContainer(true);
            }
         }
      }

      /// <summary>
      /// Only a saved object can be deleted.
      /// </summary>
      protected virtual bool CanExecuteDeleteItem(object parameter)
      {
         return Data != null && !Data.IsNew;
      }


      protected virtual JCStandardToolbarItemModel GetDeleteToolbarItemModel()
      {
         return new JCStandardToolbarItemModel(
            Singleton<JCCoreResource>.Instance.Dictionary["DeleteButton"] as Style,
            DeleteItemCommand, UIStrings.ToolTipDelete);
      }
      #endregion
      #endregion

      #region Protected Methods
      /// <summary>
      /// Requires m_Data to be set; the Data setter checks before calling. Raising
      /// NotificationCollectionModel makes its getter point at the new object's Notifications.
      /// </summary>
      protected virtual void AttachData()
      {
         m_Data.BeginEdit();
         m_Data.PropertyChanged += DataPropertyChanged;
         NotifyPropertyChanged("NotificationCollectionModel");

         StatusBar = GetStatusBarTitle();
      }

      /// <summary>
      /// Reverses AttachData and also detaches the notification model from its collection while one
      /// is attached.
      /// </summary>
      public virtual void DetachData()
      {
         m_Data.PropertyChanged -= DataPropertyChanged;
         m_Data.EndEdit();
         if (m_NotificationCollectionModel != null && m_NotificationCollectionModel.CollectionIsAttached)
            m_NotificationCollectionModel.DetachCollection();
      }

      /// <summary>
      /// Builds created-by text and adds modified-by text after a dash only when the modification
      /// time differs from creation. Example: equal times give only the created text, and a null
      /// CreatedOn with a ModifiedOn gives only the modified text. New objects or null Data give an
      /// empty string.
      /// </summary>
      protected virtual string GetStatusBarTitle()
      {
         string statusBarText = "";
         if (Data != null)
         {
            if (Data.IsNew == false)
            {
               if (Data.CreatedOn != null)
               {
                  string strDateTime = Data.CreatedOn.Value.ToString(Context.ApplicationSettings.DateTimeFormat, Context.Culture);
                  statusBarText = string.Format(UIStrings.TxtCreatedBy, Data.CreatedBy, strDateTime);
               }

               if (Data.ModifiedOn != null)
               {
                  if (Data.CreatedOn == null || Data.CreatedOn.Value != Data.ModifiedOn.Value)
                  {
                     string strDateTime = ((DateTime)Data.ModifiedOn).ToString(Context.ApplicationSettings.DateTimeFormat, Context.Culture);
                     statusBarText += (string.IsNullOrEmpty(statusBarText) ? string.Empty : " - ") + string.Format(UIStrings.TxtModifiedBy, Data.ModifiedBy, strDateTime);
                  }
               }
            }
         }
         return statusBarText;
      }

      /// <summary>
      /// With unsaved changes it asks Yes/No/Cancel. Yes saves, and the close is cancelled if Save
      /// is disabled or fails. No cancels the edit and lets the window close. Cancel keeps the
      /// window open. Without changes the handler removes itself from the window's Closing event.
      /// </summary>
      protected void window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
      {
         if (IsDirty)
         {
            MessageBoxResult result = JCMsgBox.ShowYesNoCancel(UIStrings.TxtConfirmChanges, MessageBoxYesNoAction.Apply);
            if (MessageBoxResult.Yes == result)
            {
               // Save and Close
               if (!CanExecuteSave(Data) || !ExecuteSave(Data))
               {
                  e.Cancel = true;
               }
            }
            else if (MessageBoxResult.No == result)
            {
               // Cancel and Close
               if (CanExecuteCancel(Data))
                  ExecuteCancel(Data);
            }
            else
            {
               e.Cancel = true;
            }
         }
         else
         {
            Window win = sender as Window;
            if (win != null)
               win.Closing -= new System.ComponentModel.CancelEventHandler(window_Closing);
         }
      }

      /// <summary>
      /// Does nothing unless the manager allows closing; otherwise it unhooks window_Closing from
      /// the container window before closing it with dialogResult.
      /// </summary>
      protected void CloseContainer(bool dialogResult)
      {
         if (ContainerManager.CanCloseContainer())
         {
            // Avoid problem closing the window (in window_closing event)
            Window win = ContainerManager.ContainerModel.Container as Window;
            if (win != null)
               win.Closing -= new System.ComponentModel.CancelEventHandler(window_Closing);

            ContainerManager.CloseContainer(dialogResult);
         }
      }
      #endregion

      #region Public Properties
      public bool RefreshOnAttach
      {
         get;
         set;
      }
      #endregion

      #region Private Members
      /// <summary>
      /// Prefix for relayed property names, giving paths such as Data.Name.
      /// </summary>
      protected const string c_BusinessObjectPropertyPrefix = "Data.";
      protected const int c_PreviewMaxItems = 5;
      private T m_Data;

      /// <summary>
      /// Collection model to show Notifications in the combolist (not in a grid)
      /// Instanatiated only when in dialog model and not used
      /// </summary>
      protected JCNotificationCollectionModel m_NotificationCollectionModel;

      RelayCommand m_SaveCommand;
      RelayCommand m_CancelCommand;
      RelayCommand m_CreateNewCommand;
      RelayCommand m_EditCommand;
      RelayCommand m_DeleteItemCommand;
      #endregion

      #region IDisposable Members

      public void Dispose()
      {
         
      }

      #endregion
   }
}
