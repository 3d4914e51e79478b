/*
 * View for closing or reopening a matter, shown in a 600 by 600 modal window through the container
 * manager. Its save asks for confirmation whenever the closed state changes. Before closing it
 * also checks for reasons that block closing and for validity, and it shows any informational
 * notes. After a successful save the model is detached and reattached, which rebuilds the cached
 * activity view and refreshes every binding. The activity view, the CSR handler and the toolbar
 * collections are created lazily on first read.
 */
using OBVATO.Business.Model;
using OBVATO.Business.Model.Lookups;
using OBVATO.Business.Model.Lookups.SYRANOR;
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;
using OBVATO.Core.UI.Behaviors;
using OBVATO.RENBEDOR;
using OBVATO.Jaltetro.Common;
using OBVATO.Reporting;
using OBVATO.Utilities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Linq;

namespace OBVATO.Business.UI
{
	public class MatterClosingView : BusinessObjectEditView, IJCToolbarMenu
	{
		private OBVATO.Core.UI.Behaviors.ICSRHandler m_CSRHandler;
		private ObservableCollection<IJCExecutableItem> m_LeftToolbarItems;
		private ObservableCollection<IJCExecutableItem> m_RightToolbarItems;

		public MatterClosingView(MatterClosingModel matterClosingModel, OBVATO.Core.DataObjects.Context context = null, OBVATO.Core.UI.JCContainerManager containerManager = null)
			: base(matterClosingModel, context, containerManager)
		{
		}

		public bool ShowDialog()
		{
			OBVATO.Core.UI.JCEmptyWindow window = new OBVATO.Core.UI.JCEmptyWindow();
			window.Height = 600;
			window.Width = 600;
			// Set before ShowModal, so the setting is already in place while the modal window is
			// open.
			ContainerManager.CanCloseParentWindow = true;
			return ContainerManager.ShowModal(window, BUIStrings.OpenCloseMatterTitle, ControlView, this);
		}

		private BOActivityCollectionView m_ActivityCollectionView;

		public bool IsConsultationOnly
		{
			get
			{
				// Computed from CanEdit once and then kept for the life of the view; DetachModel
				// does not reset it.
				if (!m_IsConsultationOnly.HasValue)
					m_IsConsultationOnly = !MatterClosingModel.CanEdit;
				return m_IsConsultationOnly.Value;
			}
		}

		public BOActivityCollectionView ActivityCollectionView
		{
			get
			{
				// Stays null while there is no MatterClosingModel; DetachModel disposes of it so
				// the next read builds one over the current Activities.
				if (MatterClosingModel != null && m_ActivityCollectionView == null)
				{
					m_ActivityCollectionView =
						new BOActivityCollectionView(MatterClosingModel.Activities);
				}
				return m_ActivityCollectionView;
			}
		}

		public OBVATO.Core.UI.Behaviors.ICSRHandler CSRHandler
		{
			get
			{
				if (m_CSRHandler == null)
				{
					// Only a saved matter (Id > 0) gets a handler; for a new one the getter
					// returns null and tries again on every read.
					if (MatterClosingModel.Id > 0)
					{
						m_CSRHandler = new ValriRio.CSRHandler(Context, MatterCreator.Instance.Create(MatterClosingModel.Id, Context));
					}
				}
				return m_CSRHandler;
			}
			set
			{
				// The setter raises a notification only when the reference actually differs.
				if (m_CSRHandler != value)
				{
					m_CSRHandler = value;
					NotifyPropertyChanged(nameof(CSRHandler));
				}
			}
		}

		public bool IsClosedChanged
		{
			get
			{
				// Example: WasClosed false and IsClosed true means the user is closing the matter;
				// equal values mean no confirmation is needed on save.
				return MatterClosingModel.IsClosed != MatterClosingModel.WasClosed;
			}
		}

		public string NoteTitle
		{
			get
			{
				if (MatterClosingModel.IsClosed)
					return BUIStrings.MatterClosingNote;
				else
					return BUIStrings.MatterOpeningNote;
			}
		}

		public MatterClosingModel MatterClosingModel
		{
			get
			{
				return Model as MatterClosingModel;
			}
		}

		protected override FrameworkElement GetDefaultControl()
		{
			FrameworkElement control = new MatterClosingControl();
			control.DataContext = this;
			return control;
		}

		protected override void AttachModel()
		{
			base.AttachModel();
			// Passing null follows the INotifyPropertyChanged convention that all properties may
			// have changed, so bindings re-read everything.
			NotifyPropertyChanged(null);
		}

		protected override void DetachModel()
		{
			base.DetachModel();
			if (m_ActivityCollectionView != null)
			{
				// Detached before the reference is dropped; the getter then creates a fresh view
				// for the next model.
				m_ActivityCollectionView.DetachCollection();
				m_ActivityCollectionView = null;
			}
		}

		private bool? m_IsConsultationOnly;
		public override void OnDataPropertyChanged(string propertyName)
		{
			base.OnDataPropertyChanged(propertyName);
			// These two derived properties are raised again only for ClosingDate; other property
			// names are handled by the base alone.
			if (propertyName == "ClosingDate")
			{
				NotifyPropertyChanged(nameof(IsClosedChanged));
				NotifyPropertyChanged(nameof(NoteTitle));
			}
		}

		protected override bool ExecuteSaveCommand(object parameter)
		{
			// Saves that do not change the closed state skip every confirmation and go straight to
			// the base save.
			if (IsClosedChanged)
			{
				if (MatterClosingModel.IsClosed)
				{
					List<string> infos = new List<string>();
					// A non-null return holds the blocking reasons, and the save stops after
					// showing them joined by the separator; infos receives notes that do not block
					// closing.
					if (OBVATO.Core.BusinessTools.BTMatter.CannotCloseMatterReasons(MatterClosingModel.Data as Matter, out infos) is List<string> reasons)
					{
						string errorSeparator = Environment.NewLine + OBVATO.Core.CoreStringsHelper.GetErrorSeparator();
						JCMsgBox.ShowError(OBVATO.Core.CoreStrings.CannotCloseMatterMain + Environment.NewLine + errorSeparator + string.Join(errorSeparator, reasons));
						return false;
					}

                    if (!MatterClosingModel.IsValid())
                    {
                        ShowSaveErrorMsg();
                        return false;
                    }

                    // Example: two infos give "info1, separator, info2, newline, warning" in a
                    // single Yes/No box; any answer other than Yes cancels the save.
                    if (infos.Count > 0)
                    {
                        string errorSeparator = Environment.NewLine + OBVATO.Core.CoreStringsHelper.GetErrorSeparator();
                        string msg = string.Empty;
                        msg += string.Join(errorSeparator, infos.ToArray());
                        msg += Environment.NewLine;
                        msg += BUIStrings.ClosingMatterWarning;
                        var result = JCMsgBox.ShowYesNo(msg, image: MessageBoxImage.Question);
                        if (result != MessageBoxResult.Yes)
                            return false;
                    }
                    else
                    {
                        var result = JCMsgBox.ShowYesNo(BUIStrings.ClosingMatterWarning, image: MessageBoxImage.Question);
                        if (result != MessageBoxResult.Yes)
                            return false;
                    }
				}
				else
				{
					// Reopening a matter only needs the user's confirmation.
					var result = JCMsgBox.ShowYesNo(BUIStrings.OpeningMatterWarning, image: MessageBoxImage.Question);
					if (result != MessageBoxResult.Yes)
						return false;
				}
			}

			if (base.ExecuteSaveCommand(parameter))
			{
				// Detach then attach, in this order, drops the cached views and raises a change
				// for all properties against the saved state; a failed save leaves everything
				// attached as it was.
				DetachModel();
				AttachModel();
				return true;
			}
			return false;
		}

		#region IJCToolbarMenu Members

		public ObservableCollection<IJCExecutableItem> LeftToolbarItems
		{
			get
			{
				if (m_LeftToolbarItems == null)
				{
					m_LeftToolbarItems = new ObservableCollection<IJCExecutableItem>();
				}
				return m_LeftToolbarItems;
			}
		}

		public ObservableCollection<IJCExecutableItem> RightToolbarItems
		{
			get
			{
				if (m_RightToolbarItems == null)
				{
					m_RightToolbarItems = new ObservableCollection<IJCExecutableItem>();
					// The right toolbar holds only the save item; the left toolbar starts empty.
					m_RightToolbarItems.Add(GetSaveToolbarItemModel());
				}
				return m_RightToolbarItems;
			}
		}

		#endregion
	}
}
