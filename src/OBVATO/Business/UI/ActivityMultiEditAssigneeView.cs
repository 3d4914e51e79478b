/*
 * Edits the assignees of several activities at once in a modal WPF dialog. The constructor builds
 * an AssigneeMultiEditModel from the activity ids, loads its items, and shows them through a
 * filtered collection view. Add and remove commands change the item list, and every Changed event
 * on that list sets IsDirty, which is what enables Save and Cancel. Save confirms with the user,
 * copies the model's assignees onto the activities and saves them all inside one storage
 * transaction, closing the dialog on success. Cancel reloads the model from the activities and
 * clears the dirty flag.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using Activity = OBVATO.Core.DataObjects.Activity;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;

using OBVATO.Core.UI;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Business.Model;
using OBVATO.Utilities;
using OBVATO.Classes;

namespace OBVATO.Business.UI
{
	public class ActivityMultiEditAssigneeView : JCCoreView
	{
		private ICollectionView m_CollectionView;
		private IEnumerable<Activity> m_Activities;
		private AssigneeMultiEditModel m_Model;
		private ICommand m_SaveCommand;
		private ICommand m_CancelCommand;
		private ICommand m_AddItemCommand;
		private ICommand m_RemoveItemCommand;
		/// <summary>
		/// Set by Items_Changed and cleared by Cancel or a successful Save; it is the only
		/// condition for both SaveCommand and CancelCommand.
		/// </summary>
		private bool m_IsDirty;

		public ActivityMultiEditAssigneeView(IEnumerable<Activity> activities, Context context)
			: base(context, null)
		{
			this.ModelUniqueTag = @"ActivityMultiEditAssigneeView";

			m_Activities = activities;
			// The model only receives the ids; the Activity objects stay here because
			// SynchAssignees and Save need them.
			m_Model = new AssigneeMultiEditModel(this.Context, m_Activities.Select(x => x.Id).ToArray());
			m_Model.InitializeAssignees();

			// Collection view
			m_CollectionView = CollectionViewSource.GetDefaultView(m_Model.Items);
			// The filter hides items flagged Deleted, so the code calls Refresh after every change
			// that adds, removes or flags an item.
			m_CollectionView.Filter = CanDisplayMultiEditItem;

			// Control
			m_Model.Items.Changed += Items_Changed;
			m_Model.Items.CollectionItemModified += Items_CollectionItemModified;			
		}

		/// <summary>
		/// Keeps AssigneeActorName in step with NewAssigneeActorId: the name is looked up by id,
		/// and it becomes null when the id is cleared or when the created actor is not an
		/// IndexedActor.
		/// </summary>
		private void Items_CollectionItemModified(object sender, CollectionItemModifiedEventArgs e)
		{
			// si la property modifié est NewAssigneeActorId, on ajuste le nom de l'assignee dans le model
			if (e.PropertyName == @"NewAssigneeActorId")
			{
				var item = e.ModifiedItem as AssigneeMultiEditItemModel;
				if (item.NewAssigneeActorId.HasValue)
				{
					var actor = Singleton<IndexedActorCreator>.Instance.Create(item.NewAssigneeActorId.Value, this.Context) as IndexedActor;
					item.AssigneeActorName = actor != null ? actor.Name : null;
				}
				else
				{
					item.AssigneeActorName = null;
				}
			}
		}

		#region Properties

		public IEnumerable<Activity> Activities
		{
			get { return m_Activities; }
		}

		public AssigneeMultiEditModel Model
		{
			get { return m_Model; }
		}

		public bool IsDirty
		{
			get { return m_IsDirty; }
			set
			{
				if (m_IsDirty != value)
				{
					m_IsDirty = value;
					NotifyPropertyChanged(@"IsDirty");
				}
			}
		}

		public ICommand SaveCommand
		{
			get
			{
				if (m_SaveCommand == null)
				{
					// Each command is built on first access and then reused, so the bindings
					// always get the same instance.
					m_SaveCommand = new RelayCommand(x => ExecuteSave(), x => CanExecuteSave());
				}

				return m_SaveCommand;
			}
		}

		public ICommand CancelCommand
		{
			get
			{
				if (m_CancelCommand == null)
				{
					m_CancelCommand = new RelayCommand(x => ExecuteCancel(), x => CanExecuteCancel());
				}

				return m_CancelCommand;
			}
		}

		public ICommand AddItemCommand
		{
			get
			{
				if (m_AddItemCommand == null)
				{
					m_AddItemCommand = new RelayCommand(x => ExecuteAddItem(x), x => CanExecuteAddItem(x));
				}

				return m_AddItemCommand;
			}
		}

		public ICommand RemoveItemCommand
		{
			get
			{
				if (m_RemoveItemCommand == null)
				{
					m_RemoveItemCommand = new RelayCommand(x => ExecuteRemoveItem(x), x => CanExecuteRemoveItem(x));
				}

				return m_RemoveItemCommand;
			}
		}

		#endregion

		#region Public Methods

		public bool ShowDialog()
		{
			this.Title = BUIStrings.TxtMultiEditAssignees;

			JCEmptyWindow w = new JCEmptyWindow()
			{
				JCIconPath = Singleton<JCCoreResource>.Instance.Dictionary[@"ChangeDestIcon"] as Style
			};
			return this.ContainerManager.ShowModal(w, this.Title, this.ControlView, this);
		}

		#endregion

		#region Protected Methods

		protected override FrameworkElement GetDefaultControl()
		{
			FrameworkElement control = new MultiEditAssigneeControl();
			control.DataContext = this;
			return control;
		}

		#endregion

		#region Events Methods

		private void Items_Changed(object sender, EventArgs e)
		{
			this.IsDirty = true;
		}

		private void ExecuteCancel()
		{
			m_Model.InitializeAssignees();
			this.IsDirty = false;
			// A null property name reports every property as changed, so the bindings re-read
			// everything after the reload.
			this.NotifyPropertyChanged(null);
			m_CollectionView.Refresh();
		}

		private bool CanExecuteCancel()
		{
			return this.IsDirty;
		}

		private void ExecuteSave()
		{
			// Declining either prompt returns before anything is written, so the edits and the
			// dirty flag are kept; the second prompt appears only when some assignee is not
			// involved in the matter.
			if (JCMsgBox.ShowYesNo(String.Format(BUIStrings.AssigneeMultiEditConfirmation), MessageBoxYesNoAction.Default, "", MessageBoxImage.Question) != MessageBoxResult.Yes)
				return;

			if (m_Model.HasAssigneesNotInvolvedInMatter() && JCMsgBox.ShowYesNo(BUIStrings.ActivitiesRecipientWarning, MessageBoxYesNoAction.YesIsDefault, "", MessageBoxImage.Question) != MessageBoxResult.Yes)
				return;

			// This runs before the transaction, so if saving fails the activities already hold the
			// edited assignees while the dialog stays open.
			m_Model.SynchAssignees(m_Activities);
			
			Activity lastError = null;
			// The loop stops at the first activity whose Save is not Ok and records it. For
			// example, with three activities where the second fails, the third is never saved and
			// the second one's error is shown.
			Status status = this.Context.Storage.Transaction(() =>
			{
				Status returnStatus = Status.Ok;
				foreach (Activity activity in m_Activities)
				{
					returnStatus = activity.Save();
					if (returnStatus != Status.Ok)
					{
						lastError = activity;
						return returnStatus;
					}
				}

				return returnStatus;
			});

			// Status
			if (status != Status.Ok)
			{
				JCMsgBox.ShowError(UIStrings.ErrInvalidData + Environment.NewLine + lastError.Error);
				this.NotifyPropertyChanged(null);
				m_CollectionView.Refresh();
			}
			else
			{
				m_Model.InitializeAssignees();
				this.IsDirty = false;
				this.ContainerManager.CloseContainer(true);
			}
		}

		private bool CanExecuteSave()
		{
			return this.IsDirty;
		}

		private void ExecuteAddItem(object parameter)
		{
			// The picker offers physical actors filtered by "systemroles:" plus the Employee id. A
			// null result means nothing was picked, and nothing is added.
			ActorCollection actors = ActorHelper.SelectActors(this.Context, ActorMenuType.PhysicalActor, string.Format("{0}:{1}", "systemroles", ActorPropIds.Employee));
			if (actors != null)
			{
				foreach (var actor in actors)
				{
					// New items are created without an OriginalAssigneeActorId, which is how
					// ExecuteRemoveItem recognises them.
					this.Model.Items.Add(new AssigneeMultiEditItemModel() 
					{ 
						NewAssigneeActorId = actor.Id,
						AssigneeActorName = actor.DisplayName
					});
				}

				m_CollectionView.Refresh();
			}
		}

		private bool CanExecuteAddItem(object parameter)
		{
			return true;
		}

		private void ExecuteRemoveItem(object parameter)
		{
			if (parameter is AssigneeMultiEditItemModel)
			{
				AssigneeMultiEditItemModel item = parameter as AssigneeMultiEditItemModel;

				// si l'élément est une nouvelle affectation, on peut le supprimer, sinon, on l'efface
				if (item.OriginalAssigneeActorId != null)
				{
					item.AssigneeActorName = null;
					item.NewAssigneeActorId = null;
					item.Deleted = true;
				}
				else
				{
					this.Model.Items.Remove(item);
				}

				m_CollectionView.Refresh();
			}
		}

		private bool CanExecuteRemoveItem(object parameter)
		{
			// Any non-null parameter enables the command, but ExecuteRemoveItem ignores parameters
			// that are not items.
			return parameter != null;
		}

		private bool CanDisplayMultiEditItem(object item)
		{
			// Objects of any other type are hidden as well.
			return item is AssigneeMultiEditItemModel && !(item as AssigneeMultiEditItemModel).Deleted;
		}

		#endregion
	}
}
