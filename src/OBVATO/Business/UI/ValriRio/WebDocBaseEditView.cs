/*
 * Provides the shared editing logic for a document-generator content item (a template, document or
 * paper) held as a ContentBaseViewModel. It loads the item from the server, exposes its fields as
 * bindable properties with dirty tracking, and saves it back through a form. It can also open the
 * item's file in Word or run generation for a chosen matter. Server work runs in a background Task
 * and then continues on the UI through JCUIDispatcher.ContinueWithUI, and each such operation is
 * bracketed by StartLoading/EndLoading. Replacing Data always goes through DetachData then
 * AttachData, which drop the classification wrapper and refresh bindings and the tutorial URL.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using OBVATO.Core.UI;

using OBVATO.Core.DataObjects;
using OBVATO.ValriRio.Word;
using Microsoft.Office.Interop.Word;
using OBVATO.Utilities;

using OBVATO.Utilities.Logging;
using System.Collections;
using System.Collections.Specialized;
using System.Dynamic;
using OBVATO.Core.DocGenerator.DataObjects;
using AlvoBex.Client;
using OBVATO.AuthenticationApi.Client;
using AlvoBex.Client.Security;

namespace OBVATO.Business.UI.ValriRio
{
	/// <summary>
	/// Derived views add type-specific fields and can override DoSaveData, FillSaveForm,
	/// AttachData/DetachData and the command handlers.
	/// </summary>
	public abstract class WebDocBaseEditView : WebCoreView
	{
		public event EventHandler OnDataSaved;
		public event EventHandler OnEditWebDoc;
		public event EventHandler OnFuseWebDoc;
		/// <summary>
		/// A counter rather than a flag, so overlapping operations keep IsLoading true until each
		/// one has ended; for example, two StartLoading calls and one EndLoading leave 1, and
		/// IsLoading stays true.
		/// </summary>
		private int m_IsLoadingCount;
		private bool m_IsDirty;
		private ContentBaseViewModel m_Data;
		private ICommand m_SaveCommand;
		private ICommand m_CancelCommand;
		private ICommand m_OpenTutorialCommand;
		private WebClassificationItemLinksView m_Classifications;
		private ValriRioConfigViewModel m_Config;

		/// <summary>
		/// Its token is handed to the tutorial throttler built in the constructor.
		/// </summary>
		private System.Threading.CancellationTokenSource m_CancellationToken;
		private JCThrottler m_GetTutorialThrottler;
		private string m_TutorialURL;
		private bool m_ReadOnly;

		public WebDocBaseEditView(AlvoBexClient Api, ValriRioConfigViewModel config)
			: base(Api, null)
		{
			m_Config = config;
			m_CancellationToken = new System.Threading.CancellationTokenSource();
			// Tutorial URL lookups are queued through this throttler instead of being run
			// directly, so repeated edits to Library or TutorialHelpId all pass through it.
			m_GetTutorialThrottler = new JCThrottler(1, new TimeSpan(0, 0, 1), true, m_CancellationToken.Token);
		}

		protected ContentBaseViewModel Data
		{
			get { return m_Data; }
			// Compares by reference, so assigning the same instance skips detach, attach and
			// refresh; the old classification wrapper is detached before the field changes so its
			// handlers stop marking this view dirty.
			private set {
				if (m_Data != value)
				{
					DetachData();
					m_Data = value;
					AttachData();
				}
			}
		}
		
		/// <summary>
		/// Id 0 means there is nothing on the server to fetch, so the call does nothing and the
		/// loading counter is untouched; otherwise the result is assigned on the UI thread and the
		/// dirty flag is cleared because the view now matches the server.
		/// </summary>
		public void LoadData(int id)
		{
			if (id != 0)
			{
				ContentBaseViewModel data = null;
				StartLoading();
				OBVATO.Utilities.JCUIDispatcher.ContinueWithUI(
					System.Threading.Tasks.Task.Factory.StartNew(() =>
					{
						data = AlvoBex.Client.ATDocGenerator.GetTemplate(this.API as AlvoBexClient, id);
					}),
					() =>
					{
						this.Data = data;
						this.IsDirty = false;
						EndLoading();
					},
					false
				);
			}
		}

		/// <summary>
		/// A new, unsaved item starts dirty so that Save and Cancel are enabled immediately.
		/// </summary>
		public void NewData(ContentBaseViewModel data)
		{
			this.Data = data;
			IsDirty = true;
		}

		/// <summary>
		/// The id and the form are captured on the UI thread before the task starts, so the
		/// background save reads no view properties; with no Data the id is 0.
		/// </summary>
		protected void SaveData()
		{
			ContentBaseViewModel data = this.Data;
			int id = data != null ? data.Id : 0;
			ContentBaseForm form = new ContentBaseForm();
			FillSaveForm(form);

			bool success = false;
			StartLoading();
			OBVATO.Utilities.JCUIDispatcher.ContinueWithUI(
				System.Threading.Tasks.Task.Factory.StartNew(() =>
				{
					try
					{
						data = DoSaveData(id, form);
						success = (data != null);
					}
					catch (OBVATO.WebApi.Client.ApiException ex)
					{
						// API errors are shown with the server's message when one is available,
						// and success stays false, so Data and the dirty flag are left as they
						// were.
						var error = ex.Response.ErrorModel;
						if (error != null)
							JCMsgBox.ShowError(error.ErrorMsg, UIStrings.ErrorCaption);
						else
							JCMsgBox.ShowError(ex.Message, UIStrings.ErrorCaption);
					}
				}),
				() =>
				{
					// Only a successful save replaces Data with the returned item, which
					// re-attaches and refreshes bindings, then clears dirty and raises
					// OnDataSaved; EndLoading runs in both cases to balance StartLoading.
					if (success)
					{
						this.Data = data;
						this.IsDirty = false;

						if (OnDataSaved != null)
							OnDataSaved(this, null);
					}

					EndLoading();
				},
				false
			);
		}


		/// <summary>
		/// The default implementation saves through the template API; subclasses override it for
		/// other content kinds.
		/// </summary>
		protected virtual ContentBaseViewModel DoSaveData(int id, ContentBaseForm form)
		{
			return AlvoBex.Client.ATDocGenerator.SaveTemplate(API as AlvoBexClient, id, form);
		}

		/// <summary>
		/// Every call must be matched by exactly one EndLoading, or IsLoading stays true and the
		/// tutorial command stays disabled.
		/// </summary>
		protected void StartLoading()
		{
			JCUIDispatcher.ExecuteUI(() =>
			{
				m_IsLoadingCount++;
				NotifyPropertyChanged("IsLoading");
			});
		}

		protected void EndLoading()
		{
			JCUIDispatcher.ExecuteUI(() =>
			{
				m_IsLoadingCount--;
				NotifyPropertyChanged("IsLoading");
				// Forces command CanExecute re-evaluation when work ends, so commands that test
				// IsLoading, such as OpenTutorialCommand, become available again.
				System.Windows.Input.CommandManager.InvalidateRequerySuggested();
			});
		}

		protected void EditWebDoc()
		{
			// Only the three content types below carry a path; any other type, or an empty path,
			// makes the method do nothing, with no loading and no event.
			string path = null;

			if (this.Data is ContentTemplateViewModel)
				path = ((ContentTemplateViewModel)this.Data).Path;
			else if (this.Data is ContentDocViewModel)
				path = ((ContentDocViewModel)this.Data).Path;
			else if (this.Data is ContentPaperViewModel)
				path = ((ContentPaperViewModel)this.Data).Path;

			if (!string.IsNullOrEmpty(path))
			{
				string fullpath = null;
				StartLoading();
				OBVATO.Utilities.JCUIDispatcher.ContinueWithUI(
					System.Threading.Tasks.Task.Factory.StartNew(() =>
					{
						// Downloads the file into the temporary model directory; an empty result
						// is treated as not found and shows an error.
						fullpath = AlvoBex.Client.ATDocGenerator.DownloadBloc(this.API as AlvoBexClient, OBVATO.ValriRio.Word.ValriRioWordHelper.GetTempModelDir(), path, true);
					}),
					() =>
					{
						if (!string.IsNullOrEmpty(fullpath))
						{
							// Warns when the item belongs to a library but the configuration is
							// not in library-editing mode; editing still goes ahead.
							if (!string.IsNullOrEmpty(Library) && !IsEditingLibrary)
								JCMsgBox.ShowWarning(JDUIStrings.WarnEditLibrary);

							// The matter dialog can be dismissed, in which case this is null and
							// the matter properties are not written.
							IndexedMatterViewModel currentMatter = SelectMatter();

							try
							{
								Document doc = WordApplicationHelper.OpenDocument(fullpath, false);

								if (currentMatter != null)
								{
									// The matter, user, server URLs, a session code, the template
									// id and editing flags are written into the opened Word
									// document as custom properties.
									WordPropertiesHelper.SetCustomProperties("JCDocMatterID", doc, currentMatter.Id.ToString());
									WordPropertiesHelper.SetCustomProperties("JCDocMatterNumber", doc, currentMatter.Number);
								}

								AlvoBexClient client = this.API as AlvoBexClient;
								WordPropertiesHelper.SetCustomProperties("JCUserName", doc, client.UserName);

								WordPropertiesHelper.SetCustomProperties("JCDocAuthURL", doc, client.AuthenticationAPI.ServerURL);
								WordPropertiesHelper.SetCustomProperties("JCDocAPIURL", doc, client.ServerURL);
								WordPropertiesHelper.SetCustomProperties("JCDocExistingSessionCode", doc, ATHubUser.RequestExistingSessionCode(client.AuthenticationAPI));
								WordPropertiesHelper.SetCustomProperties("JCTemplateId", doc, this.Id.ToString());
								WordPropertiesHelper.SetCustomProperties("JCIsEditingTemplate", doc, true.ToString());
								WordPropertiesHelper.SetCustomProperties("JCEntity", doc, client.EntityKey);
								WordPropertiesHelper.SetCustomProperties("JCMustUpdateDocSource", doc, true.ToString());

								// Window activation failures are only logged so the caption is
								// still set; failures while opening or stamping the document are
								// logged by the outer catch without a message to the user.
								try
								{
									doc.ActiveWindow.Visible = true;
									doc.ActiveWindow.Activate();
									doc.Application.Activate();
								}
								catch (Exception ex)
								{
									Log.Exception(ex);
								}

								doc.ActiveWindow.Caption = string.Format(JDUIStrings.TxtWordCaption, JDUIStrings.TxtContentTemplate, Name);
							}
							catch (Exception ex)
							{
									Log.Exception(ex);
							}
						}
						else
							JCMsgBox.ShowError(BUIStrings.TxtFileNotFound);

						// Raised whatever the outcome of the download or the open.
						if (OnEditWebDoc != null)
							OnEditWebDoc(this, null);

						EndLoading();
					},
					false
				);
			}
		}

		protected void FuseWebDoc()
		{
			StartLoading();
			// Matter selection runs synchronously on the calling thread; if it is cancelled, no
			// wizard starts and OnFuseWebDoc is not raised.
			IndexedMatterViewModel currentMatter = SelectMatter();

			if (currentMatter != null)
			{
				JCUndetermintateWizardModel wizardUI = new JCUndetermintateWizardModel(JDUIStrings.SelectProdContentTitle, Singleton<JCCoreResource>.Instance.Dictionary["ValriRioumentIcon"] as System.Windows.Style, false);
				string basePath = ValriRioWordHelper.GetTempModelDir();
                // The tuple holds the class id of Matter, the matter id and the matter number.
                var matterRef = new Tuple<int, int, string>(OBVATO.Classes.ClassIds.Get(typeof(OBVATO.Core.DataObjects.Matter)), currentMatter.Id, currentMatter.Number);


                wizardUI.Start(() =>
				{
					try
					{
						// Generation errors are shown as a message, and OnFuseWebDoc is then
						// raised inside the wizard action for either outcome.
						ValriRioWordHelper.GenerateWeb(API as AlvoBexClient, basePath, Data, (x => WebDocGenerateCommand.DoInitWorGeneratorUI(x, wizardUI)), false, matterRef);
					}
					catch (Exception ex)
					{
						JCMsgBox.ShowError(ex.Message);
					}

					if (OnFuseWebDoc != null)
						OnFuseWebDoc(this, null);
				});
			}
			
			// Runs as soon as wizardUI.Start returns, balancing the StartLoading above.
			EndLoading();
		}

		protected virtual void AttachData()
		{
			UpdateTutorialURL();
			NotifyPropertyChanged("Data");
			// A null property name signals that all properties changed, so every property that
			// mirrors Data is read again from the new item.
			NotifyPropertyChanged(null);
		}

		protected virtual void DetachData()
		{
			// Releasing the wrapper lets the Classifications getter build a new one over the new
			// Data's list.
			if (m_Classifications != null)
			{
				m_Classifications.DetachCollection();
				m_Classifications.CollectionChanged -= m_Classifications_CollectionChanged;
				m_Classifications.CollectionItemModified -= m_Classifications_CollectionItemModified;
				m_Classifications = null;
			}
		}

		protected virtual void ExecuteSaveCommand(object param)
		{
			SaveData();
		}

		protected virtual void ExecuteCancelCommand(object param)
		{
			// Cancelling a saved item reloads it from the server and discards edits; an unsaved
			// item has nothing to reload, so OnDataSaved is raised instead.
			if (this.Data != null && this.Data.Id != 0)
				LoadData(this.Data.Id);
			else
			{
				if (OnDataSaved != null)
					OnDataSaved(this, null);
			}
		}

		protected virtual bool CanExecuteSaveCommand(object param)
		{
			return IsDirty && !ReadOnly;
		}

		protected virtual bool CanExecuteCancelCommand(object param)
		{
			return IsDirty && !ReadOnly;
		}

		protected virtual void FillSaveForm(ContentBaseForm form)
		{
			// Copies the current view values; classifications are reduced to id-only forms by
			// GetClassificationsForm.
			form.Description = this.Description;
			form.ElemType = this.ElemType;
			form.Id = this.Id;
			form.IsInactive = this.IsInactive;
			form.Library = this.Library;
			form.Name = this.Name;
			form.TutorialHelpId = this.TutorialHelpId;
			form.Version = this.Version;
			form.Classifications = GetClassificationsForm(this.Data.Classifications);
			form.CopyOf = this.Data != null ? (Data.CopyOf) : 0;
		}

		public bool IsLoading
		{
			get { return m_IsLoadingCount != 0; }
		}

		public ContentType ElemType
		{
			// Getters return defaults when there is no Data, so bindings work before an item is
			// loaded.
			get { return Data != null ? Data.ElemType : default(ContentType); }
		}

		public int Id
		{
			get { return Data != null ? Data.Id : 0;  }
		}

		public string Name
		{
			get { return Data != null ? Data.Name : string.Empty; }
			set
			{
				// Writes through to Data and marks the view dirty only on a real change; with no
				// Data the value is ignored.
				if (Data != null && Data.Name != value)
				{
					Data.Name = value;
					IsDirty = true;
					NotifyPropertyChanged("Name");
				}
			}
		}

		public bool CanActivateTemplate
		{
			get { return m_Config != null && m_Config.CanActivateTemplate; }
		}

		public string Description
		{
			get { return Data != null ? Data.Description : string.Empty; }
			set
			{
				if (Data != null && Data.Description != value)
				{
					Data.Description = value;
					IsDirty = true;
					NotifyPropertyChanged("Description");
				}
			}
		}

		private IndexedMatterViewModel SelectMatter()
		{
			// Shows a modal matter picker and returns the selected matter, or null when the dialog
			// is not confirmed.
			WebIndexedMatterCollectionView currentMatterView = new WebIndexedMatterCollectionView(API as AlvoBexClient, new MatterListForm());
			currentMatterView.CloseOnSelect = true;
			currentMatterView.InitializeAsync();

			if (currentMatterView.ShowDialog())
			{
				return currentMatterView.GetSelectedVirtualObject();
			}

			return null;
		}

		public string Version
		{
			get {
				return Data != null ? Data.Version : string.Empty;	
			}
			// Private setter; outside code changes the version through ContentVersionIsNew, which
			// is why that property is notified too.
			private set
			{
				if (Data != null && Data.Version != value)
				{
					Data.Version = value;
					IsDirty = true;
					NotifyPropertyChanged("Version");
					NotifyPropertyChanged("ContentVersionIsNew");
				}
			}
		}

		public string LicenceCode
		{
			get { return Data != null ? Data.LicenceCode : string.Empty; }
		}

		public string UniqueGuid
		{
			get { return Data != null ? Data.UniqueGuid : string.Empty; }
		}

		public string Library
		{
			get { return Data != null ? Data.Library : string.Empty; }
			set
			{
				if (Data != null && Data.Library != value)
				{
					Data.Library = value;
					// Library and TutorialHelpId are inputs to the tutorial lookup, so changing
					// either one queues a new lookup.
					UpdateTutorialURL();
					IsDirty = true;
					NotifyPropertyChanged("Library");
				}
			}
		}

		public bool IsEditingLibrary
		{
			get { return m_Config != null && m_Config.IsEditingLibrary; }
		}

		public bool ContentVersionIsNew
		{
			// True when Version contains '+'. Trim('+') strips it from both ends before it is
			// re-added: "2.1" set to true gives "2.1+", "2.1+" set to false gives "2.1", and an
			// empty version set to true gives "1.0+".
			get { return !string.IsNullOrEmpty(Version) && Version.Contains('+'); }
			set
			{
				if (string.IsNullOrEmpty(Version))
					Version = "1.0";

				Version = Version.Trim('+') + (value ? "+" : "");
			}
		}

		public string TutorialHelpId
		{
			get { return Data != null ? Data.TutorialHelpId : string.Empty; }
			set
			{
				if (Data != null && Data.TutorialHelpId != value)
				{
					Data.TutorialHelpId = value;
					UpdateTutorialURL();
					IsDirty = true;
					NotifyPropertyChanged("TutorialHelpId");
				}
			}
		}

		public string TutorialURL
		{
			get { return m_TutorialURL; }
			set 
			{ 
				
				if (m_TutorialURL != value)
				{
					m_TutorialURL = value;
					NotifyPropertyChanged("TutorialURL");
				}
			}
		}

		public bool IsInactive
		{
			get { return Data != null ? Data.IsInactive : false; }
			set
			{
				if (Data != null && Data.IsInactive != value)
				{
					Data.IsInactive = value;
					IsDirty = true;
					NotifyPropertyChanged("IsInactive");
				}
			}
		}

		public WebClassificationItemLinksView Classifications
		{
			get
			{
				// Built lazily over Data.Classifications under the ContentTemplate class id;
				// adding, removing or editing an item sets the view dirty.
				if (m_Classifications == null)
				{
					m_Classifications = new WebClassificationItemLinksView(API as AlvoBexClient,
																			Classes.ClassIds.Get(typeof(ContentTemplate)),
						this.Data.Classifications)
					;
					m_Classifications.CollectionChanged += m_Classifications_CollectionChanged;
					m_Classifications.CollectionItemModified += m_Classifications_CollectionItemModified;
				}

				return m_Classifications;
			}
		}

		protected List<ClassificationItemLinkForm> GetClassificationsForm(IEnumerable<ClassificationItemLinkViewModel> viewModels)
		{
			// Each link keeps only its own id and its classification item's id; a null input
			// yields an empty list.
			List<ClassificationItemLinkForm> form = new List<ClassificationItemLinkForm>();

			if (viewModels != null)
			{
				foreach (var viewModel in viewModels)
				{
					ClassificationItemLinkForm f = new ClassificationItemLinkForm();
					f.Id = viewModel.Id;
					f.ClassificationItem = new ClassificationItemForm();
					f.ClassificationItem.Id = viewModel.ClassificationItem.Id;
					form.Add(f);
				}
			}

			return form;
		}

		public bool IsDirty
		{
			get { return m_IsDirty; }
			protected set
			{
				// Notifies only on a change, so repeated edits raise a single IsDirty
				// notification.
				if (m_IsDirty != value)
				{
					m_IsDirty = value;
					NotifyPropertyChanged("IsDirty");
				}
			}
		}

		public bool ReadOnly
		{
			get { return m_ReadOnly; }
			set
			{
				if (m_ReadOnly != value)
				{
					m_ReadOnly = value;
					NotifyPropertyChanged("ReadOnly");
				}
			}
		}

		public ICommand SaveCommand
		{
			get
			{
				// Created once; its CanExecute is re-evaluated through CommandManager requery,
				// which EndLoading forces.
				if (m_SaveCommand == null)
					m_SaveCommand = new RelayCommand(ExecuteSaveCommand, CanExecuteSaveCommand);

				return m_SaveCommand;
			}
		}

		public ICommand CancelCommand
		{
			get
			{
				if (m_CancelCommand == null)
					m_CancelCommand = new RelayCommand(ExecuteCancelCommand, CanExecuteCancelCommand);

				return m_CancelCommand;
			}
		}

		public ICommand ExportLibraryCommand { get; set; }

		public ICommand OpenTutorialCommand
		{
			get
			{
				if (m_OpenTutorialCommand == null)
					m_OpenTutorialCommand = new RelayCommand(ExecuteOpenTutorialCommand, CanExecuteOpenTutorialCommand);

				return m_OpenTutorialCommand;
			}
		}

		private void UpdateTutorialURL()
		{
			// An unsaved item (Id 0) triggers no lookup, so TutorialURL keeps its previous value.
			if (this.Id != 0)
			{
				m_GetTutorialThrottler.Queue(() =>
				{
					// The finally block keeps the loading counter balanced even when the lookup
					// throws.
					StartLoading();
					try
					{
						this.TutorialURL = AlvoBex.Client.ATDocGenerator.GetTutorialURL(API as AlvoBexClient, this.Id, this.Library, this.TutorialHelpId);
					}
					finally
					{
						EndLoading();
					}
				});
			}
		}

		private bool CanExecuteOpenTutorialCommand(object param)
		{
			// Disabled while any operation is pending or when no URL is known.
			return this.IsLoading == false && string.IsNullOrEmpty(this.TutorialURL) == false;
		}

		private void ExecuteOpenTutorialCommand(object param)
		{
			// The licence check comes first; when the tutorial is not allowed, a warning is shown
			// and nothing is opened.
			if (AlvoBex.Client.ATDocGenerator.GetIsAllowedTutorial(API as AlvoBexClient, LicenceCode, TutorialHelpId) == false)
			{
				JCMsgBox.ShowWarning(OBVATO.Licensing.LicensingStrings.ServiceDisabledMsg);
				return;
			}

			try
			{
				// Process.Start with a URL opens it with the system's default handler; any failure
				// is shown to the user.
				System.Diagnostics.Process.Start(this.TutorialURL);
			}
			catch (Exception ex)
			{
				JCMsgBox.ShowError(ex.Message);
			}
		}

		void m_Classifications_CollectionItemModified(object sender, CollectionItemModifiedEventArgs e)
		{
			// Edits to the classification links mark the whole item dirty so Save and Cancel
			// become enabled.
			IsDirty = true;
		}

		void m_Classifications_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			IsDirty = true;
		}

		private Logger Log
		{
			get
			{
				// The logger is created on first use and then reused.
				if (m_logger == null)
					m_logger = Logger.GetLogger("OBVATO.Business.UI.ValriRio.WebDocBaseEditView");

				return m_logger;
			}
		}
		private Logger m_logger;
	}
}
