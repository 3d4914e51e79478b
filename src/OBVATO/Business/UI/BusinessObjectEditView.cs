using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using OBVATO.Business.Model;
using OBVATO.Core;
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;
using OBVATO.Utilities;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// Base of the edit screens of one business object, through its model: the save, save and
	/// create, cancel and delete commands, the confirmation of warnings before saving, and the
	/// question about unsaved changes when the window closes. A view in ValidateOnly mode only
	/// validates and closes (its caller saves).
	/// </summary>
	public abstract class BusinessObjectEditView : JCCoreView
	{
		private BusinessObjectModel m_Model;
		private ICommand m_SaveCommand;
		private ICommand m_SaveAndCreateCommand;
		private ICommand m_CancelCommand;
		private ICommand m_DeleteCommand;

		/// <summary>
		/// True once the changes are saved or given up, so closing the window asks nothing.
		/// </summary>
		protected bool m_SupressDirtyNotification;

		protected BusinessObjectEditView(BusinessObjectModel model, Context context = null, JCContainerManager containerManager = null)
			: base(context ?? (model != null ? model.Context : null), containerManager)
		{
			Model = model;
		}

		#region Model

		/// <summary>
		/// The model of the object edited; another model is attached in place of the current one.
		/// </summary>
		public BusinessObjectModel Model
		{
			get { return m_Model; }
			set
			{
				if (m_Model != value)
				{
					if (m_Model != null)
						DetachModel();
					m_Model = value;
					if (m_Model != null)
						AttachModel();
					NotifyPropertyChanged("Model");
					NotifyPropertyChanged("IsDirty");
				}
			}
		}

		/// <summary>
		/// The model became the view's: its changes are followed.
		/// </summary>
		protected virtual void AttachModel()
		{
			m_Model.PropertyChanged += Model_PropertyChanged;
		}

		/// <summary>
		/// The model is no longer the view's.
		/// </summary>
		protected virtual void DetachModel()
		{
			m_Model.PropertyChanged -= Model_PropertyChanged;
		}

		private void Model_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "IsDirty" || string.IsNullOrEmpty(e.PropertyName))
			{
				NotifyPropertyChanged("IsDirty");
			}
		}

		public bool IsDirty
		{
			get { return m_Model != null && m_Model.IsDirty; }
		}

		/// <summary>
		/// When true, saving only validates the object and closes the window; the caller saves it.
		/// </summary>
		public bool ValidateOnly { get; set; }

		#endregion

		#region Save

		public ICommand SaveCommand
		{
			get
			{
				if (m_SaveCommand == null)
					m_SaveCommand = new RelayCommand(x => ExecuteSaveCommand(x), x => CanExecuteSaveCommand(x));
				return m_SaveCommand;
			}
		}

		/// <summary>
		/// Saves the object (after the user accepted its warnings); with a true parameter the window
		/// then closes. False when nothing was saved.
		/// </summary>
		protected virtual bool ExecuteSaveCommand(object parameter)
		{
			bool closeWindow = parameter is bool && (bool)parameter;
			Status status = Status.Ok;
			if (ValidateOnly)
			{
				closeWindow = true;
				if (!m_Model.IsValid())
					status = Status.InvalidObject;
			}
			else
			{
				if (!ConfirmSaveWarning())
					return false;
				status = m_Model.Save();
			}

			if (status != Status.Ok)
			{
				ShowSaveErrorMsg(status);
				return false;
			}

			NotifyPropertyChanged("IsDirty");
			if (closeWindow && ContainerManager.CanCloseContainer())
			{
				m_SupressDirtyNotification = true;
				ContainerManager.CloseContainer(true);
			}
			return true;
		}

		protected virtual bool CanExecuteSaveCommand(object parameter)
		{
			return m_Model != null && (ValidateOnly || m_Model.IsDirty || m_Model.IsNew);
		}

		public ICommand SaveAndCreateCommand
		{
			get
			{
				if (m_SaveAndCreateCommand == null)
					m_SaveAndCreateCommand = new RelayCommand(x => ExecuteSaveAndCreateCommand(x), x => CanExecuteSaveAndCreateCommand(x));
				return m_SaveAndCreateCommand;
			}
		}

		/// <summary>
		/// Saves the object, then puts a new object of the same type in its place to be entered.
		/// </summary>
		protected virtual bool ExecuteSaveAndCreateCommand(object parameter)
		{
			if (!ExecuteSaveCommand(false))
				return false;
			var type = m_Model.Data.GetType();
			if (type.GetConstructor(new[] { typeof(Context) }) != null)
			{
				m_Model.Data = (BusinessObject)Activator.CreateInstance(type, m_Model.Context);
			}
			return true;
		}

		protected virtual bool CanExecuteSaveAndCreateCommand(object parameter)
		{
			return !ValidateOnly && CanExecuteSaveCommand(parameter);
		}

		/// <summary>
		/// Shows the warnings of the object and asks whether to save anyway; true when there is
		/// none or the user goes on.
		/// </summary>
		protected bool ConfirmSaveWarning()
		{
			m_Model.IsValid();
			string warnings = m_Model.GetErrorMsg(ValidationManager.c_WarningErrorLevel);
			if (string.IsNullOrEmpty(warnings))
				return true;
			return JCMsgBox.ShowYesNo(string.Format("{0}: \n{1}\n{2}", UIStrings.Warning, warnings, UIStrings.TxtContinue),
				MessageBoxYesNoAction.Continue, "", MessageBoxImage.Warning) == MessageBoxResult.Yes;
		}

		/// <summary>
		/// Tells the user why the object was not saved: its messages when it is not valid, else the
		/// status.
		/// </summary>
		protected virtual void ShowSaveErrorMsg(Status status = Status.UnknownError)
		{
			string errors = m_Model != null ? m_Model.GetErrorMsg() : null;
			if (!string.IsNullOrEmpty(errors))
				JCMsgBox.ShowError(UIStrings.ErrInvalidData + Environment.NewLine + errors);
			else
				JCMsgBox.ShowError(string.Format(UIStrings.ErrSaveStatus, CoreStringsHelper.GetStatusString(status)));
		}

		protected virtual JCStandardToolbarItemModel GetSaveToolbarItemModel()
		{
			return new JCStandardToolbarItemModel(Singleton<JCCoreResource>.Instance.Dictionary["SaveButton"] as Style, SaveCommand, UIStrings.ToolTipSaveRecord);
		}

		#endregion

		#region Cancel

		public ICommand CancelCommand
		{
			get
			{
				if (m_CancelCommand == null)
					m_CancelCommand = new RelayCommand(x => ExecuteCancelCommand(x), x => CanExecuteCancelCommand(x));
				return m_CancelCommand;
			}
		}

		/// <summary>
		/// Gives up the changes: a new object closes the window; an existing one is read again from
		/// storage.
		/// </summary>
		protected virtual void ExecuteCancelCommand(object parameter)
		{
			var data = m_Model.Data;
			if (data == null)
				return;
			if (data.IsNew)
			{
				m_SupressDirtyNotification = true;
				if (ContainerManager.CanCloseContainer())
					ContainerManager.CloseContainer(false);
			}
			else
			{
				data.CancelEdit();
				m_Model.Load();
				NotifyPropertyChanged("IsDirty");
			}
		}

		protected virtual bool CanExecuteCancelCommand(object parameter)
		{
			return IsDirty;
		}

		#endregion

		#region Delete

		public ICommand DeleteCommand
		{
			get
			{
				if (m_DeleteCommand == null)
					m_DeleteCommand = new RelayCommand(x => ExecuteDeleteCommand(x), x => CanExecuteDeleteCommand(x));
				return m_DeleteCommand;
			}
		}

		/// <summary>
		/// Deletes the object after the user confirms, then closes the window.
		/// </summary>
		protected virtual void ExecuteDeleteCommand(object parameter)
		{
			if (JCMsgBox.ShowYesNo(UIStrings.TxtDeleteConfirm, MessageBoxYesNoAction.Delete) != MessageBoxResult.Yes)
				return;

			Status status = m_Model.Delete();
			if (status == Status.Ok)
			{
				m_SupressDirtyNotification = true;
				if (ContainerManager.CanCloseContainer())
					ContainerManager.CloseContainer(true);
			}
			else
			{
				JCMsgBox.ShowError(string.Format(UIStrings.ErrDeleteStatus, CoreStringsHelper.GetStatusString(status)));
			}
		}

		protected virtual bool CanExecuteDeleteCommand(object parameter)
		{
			return m_Model != null && !m_Model.IsNew;
		}

		protected virtual JCStandardToolbarItemModel GetDeleteToolbarItemModel()
		{
			return new JCStandardToolbarItemModel(Singleton<JCCoreResource>.Instance.Dictionary["DeleteButton"] as Style, DeleteCommand, UIStrings.ToolTipDelete);
		}

		#endregion

		/// <summary>
		/// With unsaved changes the user saves them (the window stays open when saving fails), gives
		/// them up, or keeps the window open.
		/// </summary>
		protected override void OnWindowClosing(object sender, CancelEventArgs e)
		{
			base.OnWindowClosing(sender, e);
			if (e.Cancel || m_SupressDirtyNotification || !IsDirty)
				return;

			MessageBoxResult result = JCMsgBox.ShowYesNoCancel(UIStrings.TxtConfirmChanges, MessageBoxYesNoAction.Apply);
			if (result == MessageBoxResult.Yes)
			{
				if (!CanExecuteSaveCommand(false) || !ExecuteSaveCommand(false))
					e.Cancel = true;
			}
			else if (result == MessageBoxResult.No)
			{
				if (CanExecuteCancelCommand(null))
					ExecuteCancelCommand(null);
			}
			else
			{
				e.Cancel = true;
			}
		}
	}
}
