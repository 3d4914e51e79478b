/*
 * Presents a benchmark account model in a modal window, with save and cancel commands for the
 * control built in GetDefaultControl. That control's DataContext is the view itself, so bindings
 * reach the data through Model and the actor list through Actors. Save asks the model to persist
 * and closes the container with a true result when it succeeds. Cancel discards edits by swapping
 * in a fresh model and clearing the cached actor view, then raises change notifications so
 * bindings re-read both properties.
 */
using OBVATO.Business.Model;
using OBVATO.Core;
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;
using OBVATO.Utilities;
using System.Windows;
using System.Windows.Input;

namespace OBVATO.Business.UI
{
	public class BenchmarkAccountView : JCCoreView
	{
		#region Constructeur

		public BenchmarkAccountView(BenchmarkAccountModel model, Context context = null, JCContainerManager containerManager = null) : base(context, containerManager)
		{
			m_Model = model;
		}

		#endregion

		#region Public methods
		/// <summary>
		/// Opens the control in a modal container sized to its content and capped at 600 wide. It
		/// returns what ShowModal gives back, and ExecuteSaveCommand closes with true after a
		/// successful save.
		/// </summary>
		public bool ShowDialog()
		{
			JCCoreWindow win = new JCEmptyWindow()
			{
				JCIconPath = (Singleton<JCCoreResource>.Instance.Dictionary["PersonIcon"] as Style),
				SizeToContent = SizeToContent.WidthAndHeight,
				MaxWidth = 600
			};
			

			return ContainerManager.ShowModal(win, "MesuroMaître", ControlView, this);
		}

		#endregion

		#region Public properties

		public BenchmarkAccountModel Model
		{
			get
			{
				return m_Model;
			}
		}

		public BenchmarkActorCollectionView Actors
		{
			get
			{
				// Built lazily over the current model's actors. Cancelling replaces the model and
				// resets this field.
				if(m_Actors == null)
				{
					m_Actors = new BenchmarkActorCollectionView(m_Model.Actors, base.Context);
				}
				return m_Actors;
			}
		}
		#endregion



		#region Implementation of base view

		protected override FrameworkElement GetDefaultControl()
		{
			FrameworkElement control = new JCBenchmarkAccountControl();

			control.DataContext = this;

			return control;
		}

		#endregion

		#region Private Members

		BenchmarkAccountModel m_Model;
		BenchmarkActorCollectionView m_Actors;

		#endregion

		#region Commands

		#region Save command (Member to the Model)

		/// <summary>
		/// Created once and then cached. The command is enabled only while Model.IsDirty is true.
		/// </summary>
		public ICommand SaveCommand
		{
			get
			{
				if (m_SaveCommand == null)
				{
					m_SaveCommand = new RelayCommand((x) =>
					{
						ExecuteSaveCommand();
					},
					(x) =>
					{
						return CanExecuteSaveCommand();
					});
				}
				return m_SaveCommand;
			}
		}

		/// <summary>
		/// La méthode ExecuteSaveCommand en tant que tel ...
		/// </summary>
		private void ExecuteSaveCommand()
		{
			// If the save fails, the message at index 0 of the model's errors is shown and the
			// window stays open.
			if (Model.Save())
			{
				ContainerManager.CloseContainer(true);
			}
			else
			{
				JCMsgBox.ShowError(Model.GetErrorMsg(0));
			}
		}

		private bool CanExecuteSaveCommand()
		{
			return Model.IsDirty;
		}

		ICommand m_SaveCommand;

		#endregion

		#region Cancel command 

		public ICommand CancelCommand
		{
			get
			{
				if (m_CancelCommand == null)
				{
					m_CancelCommand = new RelayCommand((x) =>
					{
						ExecuteCancelCommand();
					},
					(x) =>
					{
						return CanExecuteCancelCommand();
					});
				}
				return m_CancelCommand;
			}
		}

		private void ExecuteCancelCommand()
		{
			// m_Actors must be nulled together with the model swap, or Actors would keep serving a
			// view built over the discarded model's collection.
			m_Model = new BenchmarkAccountModel(Context);
			m_Actors = null;
			// Both notifications are needed so bindings drop the old model and the old actor view.
			NotifyPropertyChanged("Model");
			NotifyPropertyChanged("Actors");
		}

		private bool CanExecuteCancelCommand()
		{
			return Model.IsDirty;
		}

		ICommand m_CancelCommand;

		#endregion

		#region Push command

		ICommand m_PushCommand;
		/// <summary>
		/// Unlike the save and cancel commands, this one is never created here. It stays null until
		/// a caller assigns it.
		/// </summary>
		public ICommand PushCommand
		{
			get
			{
				return m_PushCommand;
			}
			set
			{
				if (m_PushCommand != value)
				{
					m_PushCommand = value;
				}
			}
		}

		#endregion

		#endregion
	}
}
