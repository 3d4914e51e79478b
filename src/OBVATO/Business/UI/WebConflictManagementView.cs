using OBVATO.Core.UI;
using OBVATO.Utilities;
using OBVATO.WebApi.Client;

using AlvoBex.Client;

using System.Windows;
using System.Windows.Input;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// Web conflict management view class.
	/// Allows user to add or remove registered conflict keys for files criteria.
	/// </summary>
	public class WebConflictManagementView : WebCoreView
	{
		private ObservableItemCollection<ConflictOfInterestRegisterKeyViewModel> m_RegisteredKeys;
		private bool m_IsDirty; // Mark if is model is currently dirty

		private ICommand m_SaveCommand;
		private ICommand m_CancelCommand;
		private ICommand m_AddItemCommand;
		private ICommand m_RemoveItemCommand;

		/// <summary>
		///		Default contructor.
		/// </summary>
		/// <param name="api">WebAPIClient instance.</param>
		/// <param name="containerManager">Container manager instance.</param>
		public WebConflictManagementView(WebAPIClient api, string managementKey, JCContainerManager containerManager = null)
			: base(null, containerManager)
		{
			API = api;
			ManagementKey = managementKey;
			// The load happens in the constructor, so API and ManagementKey must already be
			// assigned when it runs.
			LoadData();
		}

		/// <summary>
		///		Webapi client.
		/// </summary>
		public WebAPIClient API { get; set; }

		/// <summary>
		///		Management key.
		/// </summary>
		public string ManagementKey { get; set; }

		/// <summary>
		///		Registered keys.
		/// </summary>
		public ObservableItemCollection<ConflictOfInterestRegisterKeyViewModel> RegisteredKeys
		{
			get
			{
				if (m_RegisteredKeys == null)
				{
					m_RegisteredKeys = new ObservableItemCollection<ConflictOfInterestRegisterKeyViewModel>();
					// Any change to the lazily created collection marks the model dirty, which
					// enables the Save and Cancel commands.
					m_RegisteredKeys.Changed += m_RegisteredKeys_Changed;
				}

				return m_RegisteredKeys;
			}

			set
			{
				if (m_RegisteredKeys != value)
				{
					if (m_RegisteredKeys != null)
					{
						// The handler is moved from the old collection to the new one, so edits
						// made to a replaced collection no longer mark this model dirty.
						m_RegisteredKeys.Changed -= m_RegisteredKeys_Changed;
					}

					m_RegisteredKeys = value;

					if (m_RegisteredKeys != null)
					{
						m_RegisteredKeys.Changed += m_RegisteredKeys_Changed;
					}

					NotifyPropertyChanged("RegisteredKeys");
				}
			}
		}

		/// <summary>
		///		Invoked form registered keys changed.
		/// </summary>
		/// <param name="sender">Event sender.</param>
		/// <param name="e">Event argument.</param>
		private void m_RegisteredKeys_Changed(object sender, System.EventArgs e)
		{
			IsDirty = true;
		}

		/// <summary>
		///		Show the dialog.
		/// </summary>
		/// <returns>True if dialog was accepted, false otherwise.</returns>
		public bool ShowDialog()
		{
			JCEmptyWindow win = new JCEmptyWindow()
			{
				JCIconPath = Singleton<JCCoreResource>.Instance.Dictionary["ConflictOfInterestIcon"] as Style
			};

			return ContainerManager.ShowModal(win, BUIStrings.RegistrationKeysManagement, this.ControlView, this);
		}

		/// <summary>
		///		Is model dirty, need saving?
		/// </summary>
		public bool IsDirty
		{
			get
			{
				return m_IsDirty;
			}

			set
			{
				if (m_IsDirty != value)
				{
					m_IsDirty = value;
					NotifyPropertyChanged("IsDirty");
				}
			}
		}

		/// <summary>
		///		Save command.
		/// </summary>
		public ICommand SaveCommand
		{
			get
			{
				if (m_SaveCommand == null)
				{
					// Save and Cancel can run only while there are unsaved changes.
					m_SaveCommand = new RelayCommand(x => SaveData(), x => IsDirty);
				}
				return m_SaveCommand;
			}
		}

		/// <summary>
		///		Cancel command.
		/// </summary>
		public ICommand CancelCommand
		{
			get
			{
				if (m_CancelCommand == null)
				{
					// Cancel discards local edits by reloading from the service; if the load
					// returns null, the edits and the dirty flag stay as they are.
					m_CancelCommand = new RelayCommand(x => LoadData(), x => IsDirty);
				}
				return m_CancelCommand;
			}
		}

		/// <summary>
		///		Add item command.
		/// </summary>
		public ICommand AddItemCommand
		{
			get
			{
				if (m_AddItemCommand == null)
				{
					m_AddItemCommand = new RelayCommand(x => AddRegisteredKey());
				}
				return m_AddItemCommand;
			}
		}

		/// <summary>
		///		Remove item command.
		/// </summary>
		public ICommand RemoveItemCommand
		{
			get
			{
				if (m_RemoveItemCommand == null)
				{
					m_RemoveItemCommand = new RelayCommand(x => RemoveRegisteredKey(x as ConflictOfInterestRegisterKeyViewModel));
				}
				return m_RemoveItemCommand;
			}
		}

		/// <summary>
		///		Gets the default control instance.
		/// </summary>
		/// <returns>FrameworkElement instance.</returns>
		protected override FrameworkElement GetDefaultControl()
		{
			FrameworkElement control = new WebConflictManagementControl();
			control.DataContext = this;
			return control;
		}

		/// <summary>
		///		Save management data.
		/// </summary>
		private void SaveData()
		{
			ConflictOfInterestManagementViewModel model = new ConflictOfInterestManagementViewModel();
			// The live collection is posted as is, including keys added blank by AddRegisteredKey.
			model.Keys = RegisteredKeys;
			model.ManagementKey = ManagementKey;

			// The service may send back a different management key, and the stored key is replaced
			// with it.
			model = ATConflict.PostRegistrationKeysManagement(API, ManagementKey, model);
			if (model != null)
			{
				ManagementKey = model.ManagementKey;
				// Replacing the collection fires the setter, which rewires the change handler; the
				// dirty flag must be cleared afterwards so that the replacement does not leave the
				// model dirty.
				RegisteredKeys = new ObservableItemCollection<ConflictOfInterestRegisterKeyViewModel>(model.Keys);
				// A null response keeps the model dirty, so the user can try saving again.
				IsDirty = false;
			}
		}

		/// <summary>
		///		Load management data.
		/// </summary>
		private void LoadData()
		{
			ConflictOfInterestManagementViewModel model = ATConflict.GetRegistrationKeysManagement(API, ManagementKey);
			if (model != null)
			{
				RegisteredKeys = new ObservableItemCollection<ConflictOfInterestRegisterKeyViewModel>(model.Keys);
				IsDirty = false;
			}
		}

		/// <summary>
		///		Add a registered key.
		/// </summary>
		private void AddRegisteredKey()
		{
			RegisteredKeys.Add(new ConflictOfInterestRegisterKeyViewModel());
		}

		/// <summary>
		///		Remove a registered key.
		/// </summary>
		/// <param name="key">Key instance.</param>
		private void RemoveRegisteredKey(ConflictOfInterestRegisterKeyViewModel key)
		{
			RegisteredKeys.Remove(key);
		}
	}
}
