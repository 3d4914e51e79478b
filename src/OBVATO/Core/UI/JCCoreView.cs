/*
 * Backs a view-model for a screen: it exposes bindable text properties, lazily builds the control
 * that shows it, and follows the window container's closing and content-change events through weak
 * handlers. Per-screen UI settings are keyed by ModelUniqueTag. Settings loads them from the
 * user-settings store on first read, WindowSettings takes its entry from that list or adds one,
 * and SaveSettings writes the whole list back as JSON. Subclasses plug in by overriding
 * GetDefaultControl and the empty virtual hooks.
 */
using OBVATO.Classes;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;
using Newtonsoft.Json;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;

namespace OBVATO.Core.UI
{
	/// <summary>
	/// The primary model class used to create a JCCoreControl based UI.
	/// </summary>
	public class JCCoreView : JCBaseModel
	{
		private string m_Title;
		private string m_SubTitle;
		private string m_StatusBar;
		private Context m_Context;
		private JCContainerManager m_ContainerManager;
		private ICommand m_HelpCommand;
		private string m_ModelUniqueTag;
		private WindowSettings m_WindowSettings;
		private UISettingsList m_Settings;

		public JCCoreView(Context context = null, JCContainerManager containerManager = null)
		{
			Context = context;
			ContainerManager = containerManager;
		}

		/// <summary>
		/// Its signature matches PropertyChangedEventHandler, so it can be subscribed to a data
		/// object's PropertyChanged; it reduces the event to the property name and hands that to
		/// the overridable OnDataPropertyChanged.
		/// </summary>
		protected void DataPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			OnDataPropertyChanged(e.PropertyName);
		}

		public virtual void OnDataPropertyChanged(string propertyName)
		{
		}

		public string Title
		{
			// Null is read back as an empty string, so bindings never see null here or in
			// SubTitle; StatusBar has no such fallback.
			get => m_Title ?? "";
			set
			{
				if (m_Title != value)
				{
					m_Title = value;
					NotifyPropertyChanged("Title");
				}
			}
		}

		public string SubTitle
		{
			get => m_SubTitle ?? "";
			set
			{
				if (m_SubTitle != value)
				{
					m_SubTitle = value;
					NotifyPropertyChanged("SubTitle");
				}
			}
		}

		public string StatusBar
		{
			get => m_StatusBar;
			set
			{
				if (m_StatusBar != value)
				{
					m_StatusBar = value;
					NotifyPropertyChanged("StatusBar");
				}
			}
		}

		public FrameworkElement ControlView
		{
			get
			{
				// The control is built once, on first read; assigning this property later goes
				// through the setter, which moves the Loaded and Unloaded handlers to the new
				// control.
				if (m_ControlView == null)
				{
					m_ControlView = GetDefaultControl();
					if (!string.IsNullOrEmpty(ModelUniqueTag))
					{
						// The model's tag is put on the control only when the control has none, so
						// a tag already set by GetDefaultControl is kept.
						if (m_ControlView != null && string.IsNullOrEmpty(ControlExtension.GetControlUniqueTag(m_ControlView)))
						{
							ControlExtension.SetControlUniqueTag(m_ControlView, ModelUniqueTag);
						}
	}

					if (m_ControlView != null)
					{
						m_ControlView.Loaded += OnControlViewLoaded;
						m_ControlView.Unloaded += OnControlViewUnloaded;
					}
				}

				return m_ControlView;
			}

			set
			{
				if (m_ControlView != value)
				{
					// The old control is detached first, so a replaced control no longer calls
					// OnControlViewLoaded or OnControlViewUnloaded on this model.
					if (m_ControlView != null)
					{
						m_ControlView.Loaded -= OnControlViewLoaded;
						m_ControlView.Unloaded -= OnControlViewUnloaded;
					}
					m_ControlView = value;
					if (m_ControlView != null)
					{
						m_ControlView.Loaded += OnControlViewLoaded;
						m_ControlView.Unloaded += OnControlViewUnloaded;
					}
					NotifyPropertyChanged("ControlView");
				}
			}
		}

        protected virtual void OnControlViewLoaded(object sender, RoutedEventArgs e)
        {
        }

		protected virtual void OnControlViewUnloaded(object sender, RoutedEventArgs e)
        {
        }

		protected FrameworkElement m_ControlView { get; private set; }

		public Context Context
		{
			get
			{
				// Falls back to the current context of the shared Contexts instance and keeps it,
				// so a later change of current context is not picked up once this has been read.
				if (m_Context == null)
				{
					m_Context = OBVATO.Utilities.Singleton<Contexts>.Instance.CurrentContext;
				}

				return m_Context;
			}
			set
			{
				if (m_Context != value)
				{
					m_Context = value;
					NotifyPropertyChanged("Context");
				}
			}
		}

		public JCContainerManager ContainerManager
		{
			get
			{
				// Created on first read when none was passed in, with the container handlers
				// attached straight away.
				if (m_ContainerManager == null)
				{
					m_ContainerManager = new JCContainerManager();
					AddContainerManagerHandlers();
				}

				return m_ContainerManager;
			}
			set
			{
				if (m_ContainerManager != value)
				{
					// Handlers move from the old manager's ContainerModel to the new one, so only
					// one container raises closing and content events to this view.
					if (m_ContainerManager != null)
					{
						RemoveContainerManagerHandlers();
					}

					m_ContainerManager = value;
					if (m_ContainerManager != null)
					{
						AddContainerManagerHandlers();
					}
					NotifyPropertyChanged("ContainerManager");
				}
			}
		}

		public bool CanCloseParentWindow { get; set; }

		private ICommand HelpCommand
		{
			get
			{
				// Taken from CoreHelpManager on first use and cached.
				if (m_HelpCommand == null)
				{
					m_HelpCommand = CoreHelpManager.HelpCommand;
				}

				return m_HelpCommand;
			}

			set
			{
				if (m_HelpCommand != value)
				{
					m_HelpCommand = value;
					NotifyPropertyChanged("HelpCommand");
				}
			}
		}

		public string ModelUniqueTag
		{
			get => m_ModelUniqueTag;
			set
			{
				if (m_ModelUniqueTag != value)
				{
					m_ModelUniqueTag = value;
					NotifyPropertyChanged("ModelUniqueTag");
				}
			}
		}

		protected virtual FrameworkElement GetDefaultControl()
		{
			return new JCUnavailableControl() { DataContext = this };
		}
		
		protected virtual void OnWindowClosing(object sender, CancelEventArgs e)
		{
		}
		
		protected virtual void OnContentChanging(object sender, CancelEventArgs e)
		{
		}
		
		private void AddContainerManagerHandlers()
		{
			// Weak subscriptions let the container's ContainerModel raise these events without
			// keeping this view alive.
			WeakEventManager<ContainerModel, CancelEventArgs>.AddHandler(m_ContainerManager.ContainerModel, nameof(ContainerModel.OnContainerClosing), OnWindowClosing);
			WeakEventManager<ContainerModel, CancelEventArgs>.AddHandler(m_ContainerManager.ContainerModel, nameof(ContainerModel.OnContentChanging), OnContentChanging);
			WeakEventManager<ContainerModel, EventArgs>.AddHandler(m_ContainerManager.ContainerModel, nameof(ContainerModel.OnContentChanged), OnContentChanged);
		}

		private void RemoveContainerManagerHandlers()
		{
			WeakEventManager<ContainerModel, CancelEventArgs>.RemoveHandler(m_ContainerManager.ContainerModel, nameof(ContainerModel.OnContainerClosing), OnWindowClosing);
			WeakEventManager<ContainerModel, CancelEventArgs>.RemoveHandler(m_ContainerManager.ContainerModel, nameof(ContainerModel.OnContentChanging), OnContentChanging);
			WeakEventManager<ContainerModel, EventArgs>.RemoveHandler(m_ContainerManager.ContainerModel, nameof(ContainerModel.OnContentChanged), OnContentChanged);
		}
		
		private void OnContentChanged(object sender, EventArgs e)
        {
			// On the first content change the view drops all three subscriptions, so it gets no
			// further closing or content-change events from this container unless a new manager is
			// assigned.
			if (m_ContainerManager != null)
            {
				RemoveContainerManagerHandlers();
            }
        }

		public WindowSettings WindowSettings
		{
			get
			{
				if (m_WindowSettings == null)
                {
					// Without a loaded settings list (no ModelUniqueTag or no Context), a fresh
					// WindowSettings is used and SaveSettings does not store it.
					if (Settings != null)
					{
						// Looked up under the key "WindowSetting"; when it is missing, the new
						// instance is added to the list so the next SaveSettings stores it.
						m_WindowSettings = Settings.Get<WindowSettings>("WindowSetting");
						if (m_WindowSettings == null)
						{
							m_WindowSettings = new WindowSettings();
							Settings.Add(m_WindowSettings);
						}
					}
					else
                    {
						m_WindowSettings = new WindowSettings();
					}
                }

				return m_WindowSettings;
			}
		}

		protected UISettingsList Settings
        {
			get
            {
				// Loaded only when a non-blank tag exists; if Context is null, GetUISettingsList
				// leaves the list null, so the load is tried again on the next read.
				if (m_Settings == null && !string.IsNullOrWhiteSpace(ModelUniqueTag))
                {
					GetUISettingsList();
                }

				return m_Settings;
            }
        }

		public void SaveSettings()
        {
			// Skipped when the settings list was never read or is empty, so a screen that touched
			// no settings writes nothing.
			if (Context != null && m_Settings != null && m_Settings.Count > 0)
            {
				// There is one stored record per ModelUniqueTag; when none exists, one is created
				// for the current login.
				var featureSettings = BTUserSettings.GetByKey(this.ModelUniqueTag, Context);
				if (featureSettings == null)
                {
					featureSettings = new UserSettings(Context);
					featureSettings.Key = this.ModelUniqueTag;
					featureSettings.UserId = Context.CurrentLoginId;
				}

				// Null members are left out of the stored JSON.
				var jsonSettings = new JsonSerializerSettings() { NullValueHandling = NullValueHandling.Ignore };
				featureSettings.Value = JsonConvert.SerializeObject(m_Settings, jsonSettings);
				featureSettings.Save();
			}
		}

		private void GetUISettingsList()
        {
			if (Context != null)
            {
				var featureSettings = BTUserSettings.GetByKey(this.ModelUniqueTag, Context);
				if (featureSettings != null && !string.IsNullOrWhiteSpace(featureSettings.Value))
                {
					// The stored JSON is read with JsonUISettingsConverter; a record that is
					// missing or blank yields an empty list instead.
					m_Settings = JsonConvert.DeserializeObject<UISettingsList>(featureSettings.Value, new JsonUISettingsConverter());
				}
                else
				{
					m_Settings = new UISettingsList();
				}
			}
		}
    }
}
