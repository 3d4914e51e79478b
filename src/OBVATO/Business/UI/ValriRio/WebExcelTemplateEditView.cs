/*
 * Provides an edit view for an Excel template record that is kept on a web API. LoadData fetches
 * the record on a background task and assigns it on the UI thread. Editing Name, Description or
 * Classifications marks the view dirty, which enables the Save and Cancel commands. SaveData sends
 * a form built from the current values; for a new record that has a local file, it then uploads
 * the file and deletes the new record if the upload fails. EditWebDoc downloads the template file
 * and opens it in Excel, writing connection and template details into the workbook's custom
 * properties. Every background task is wrapped in StartLoading/EndLoading, which keep a shared
 * counter behind IsLoading.
 */
using System;
using System.Collections.Generic;
using System.Windows.Documents;
using System.Windows.Input;
using OBVATO.Core.UI;
using System.Collections.Specialized;
using System.Windows;
using OBVATO.Core.DocGenerator;
using OBVATO.Classes;
using OBVATO.Core.DocGenerator.DataObjects;
using OBVATO.CRM.UI;
using OBVATO.WebApi.Client;
using OBVATO.Utilities;
using OBVATO.Utilities.Logging;
using OBVATO.CRM.Model;
using System.Windows.Controls;
using System.Threading.Tasks;
using Microsoft.Office.Interop.Excel;
using OBVATO.ValriRio.Word;
using OBVATO.ValriRio.Excel;
using AlvoBex.Client;
using System.IO;
using OBVATO.AuthenticationApi.Client;

namespace OBVATO.Business.UI.ValriRio
{
    public class WebExcelTemplateEditView : WebCoreView
    {
        /// <summary>
        /// A counter rather than a flag, so overlapping operations are tracked: after two
        /// StartLoading calls it is 2, one EndLoading drops it to 1, and IsLoading stays true until
        /// it is back at 0.
        /// </summary>
        private int m_IsLoadingCount;
        /// <summary>
        /// Backs IsDirty, which alone decides whether Save and Cancel can execute.
        /// </summary>
        private bool m_IsDirty;
        private ExcelTemplateViewModel m_Data;
        private ICommand m_SaveCommand;
        private ICommand m_CancelCommand;
        private ICommand m_EditDocCommand;
        /// <summary>
        /// Created on first read of Classifications from the current Data, and set back to null by
        /// DetachData so that the next read rebuilds it for the new Data.
        /// </summary>
        private WebClassificationItemLinksView m_Classifications;
        #region | Log |
        private OBVATO.Utilities.Logging.Logger m_logger;

        private OBVATO.Utilities.Logging.Logger Log
        {
            get
            {
                if (m_logger == null)
                    m_logger = OBVATO.Utilities.Logging.Logger.GetLogger(typeof(OBVATO.Business.UI.ValriRio.WebExcelTemplateEditView).FullName);

                return m_logger;
            }
        }
        #endregion

        public WebExcelTemplateEditView(AlvoBexClient Api)
            : base(Api, null)
        { }

        public event EventHandler OnDataSaved;

        public event EventHandler OnEditExcelTemplate;
        /// <summary>
        /// An id of 0 does nothing and does not start loading. Otherwise the template is fetched
        /// off the UI thread, then assigned on the UI thread, where IsDirty is cleared and loading
        /// is ended.
        /// </summary>
        public void LoadData(int id)
        {
            if (id != 0)
            {
                ExcelTemplateViewModel data = null;
                this.StartLoading();
                var t = Task.Factory.StartNew(() =>
                {
                    data = ATExcelTemplate.GetTemplate(this.API as AlvoBexClient, id);
                });

                JCUIDispatcher.ContinueWithUI(t, () =>
                {
                    this.Data = data;
                    this.IsDirty = false;
                    this.EndLoading();
                }, false);
            }

        }
        /// <summary>
        /// Marks the view dirty at once so an unsaved record can be saved without any edit.
        /// </summary>
        public void NewData(ExcelTemplateViewModel data)
        {
            this.Data = data;
            this.IsDirty = true;
        }
        /// <summary>
        /// Returns 0 both when there is no Data and when the record has not been saved yet; Cancel
        /// and EditDoc treat 0 as "not on the server".
        /// </summary>
        public int Id
        {
            get { return this.Data == null ? 0 : this.Data.Id; }
        }

        public int DataType
        {
            get { return this.Data == null ? 0 : this.Data.DataType; }
        }
        public string Name
        {
            get { return this.Data == null ? string.Empty : this.Data.Name; }
            // Edits made while Data is null are dropped. Only a real change marks the view dirty
            // and raises a notification.
            set
            {
                if (this.Data != null && this.Data.Name != value)
                {
                    this.Data.Name = value;
                    this.IsDirty = true;
                    this.NotifyPropertyChanged("Name");
                }
            }
        }

        public string Description
        {
            get { return this.Data == null ? string.Empty : this.Data.Description; }
            set
            {
                if (this.Data != null && this.Data.Description != value)
                {
                    this.Data.Description = value;
                    this.IsDirty = true;
                    this.NotifyPropertyChanged("Description");
                }
            }
        }
        /// <summary>
        /// Data must be set before the first read, since the view is built from
        /// Data.Classifications. Both subscribed events mark this view dirty.
        /// </summary>
        public WebClassificationItemLinksView Classifications
        {
            get
            {
                if (m_Classifications == null)
                {
                    m_Classifications = new WebClassificationItemLinksView(
                         this.API as AlvoBexClient, ClassIds.Get(typeof(ExcelTemplate)),
                         this.Data.Classifications);
                    m_Classifications.CollectionChanged += new NotifyCollectionChangedEventHandler(m_Classifications_CollectionChanged);
                    m_Classifications.CollectionItemModified += new CollectionItemModifiedEventHandler(m_Classifications_CollectionItemModified);
                }

                return m_Classifications;
            }
        }

        public bool IsLoading
        {
            get { return m_IsLoadingCount != 0; }
        }
        public bool IsDirty
        {
            get
            {
                return m_IsDirty;
            }
            // Raises the notification only on a real change, so repeated assignments of the same
            // value cause no UI updates.
            protected set
            {
                if (m_IsDirty != value)
                {
                    m_IsDirty = value;
                    this.NotifyPropertyChanged("IsDirty");
                }
            }
        }

        public ICommand SaveCommand
        {
            get
            {
                if (m_SaveCommand == null)
                {
                    // CanExecute reads IsDirty; EndLoading forces a requery so buttons refresh
                    // after background work.
                    m_SaveCommand = new RelayCommand(this.ExecuteSaveCommand, this.CanExecuteSaveCommand);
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
                    m_CancelCommand = new RelayCommand(this.ExecuteCancelCommand, this.CanExecuteCancelCommand);
                }

                return m_CancelCommand;
            }
        }

        public ICommand EditDocCommand
        {
            get
            {
                if (m_EditDocCommand == null)
                {
                    m_EditDocCommand = new RelayCommand(this.ExecuteEditDocCommand, this.CanExecuteEditDocCommand);
                }

                return m_EditDocCommand;
            }
        }

        protected override FrameworkElement GetDefaultControl()
        {
            // The control binds directly to this view, so its bindings target the properties
            // above.
            FrameworkElement ctrl = new WebExcelTemplateEditControl();
            ctrl.DataContext = this;

            return ctrl;
        }

        protected ExcelTemplateViewModel Data
        {
            get { return m_Data; }
            // The old data is detached before the field changes, so the classification view stops
            // reporting to this view and is rebuilt from the new model. Assigning the same
            // instance again does nothing.
            private set
            {
                if (m_Data != value)
                {
                    DetachData();
                    m_Data = value;
                    AttachData();
                }
            }
        }

        /// <summary>
        /// The form is filled synchronously on the calling thread before the task starts. The
        /// background work only sends it and, for a new record, uploads the file.
        /// </summary>
        protected void SaveData()
        {
            ExcelTemplateViewModel model = this.Data;
            int id = model == null ? 0 : model.Id;
            ExcelTemplateForm form = new ExcelTemplateForm();
            FillSaveForm(form);
            bool success = false;

            this.StartLoading();
            // An upload happens only for a record that has no id yet and has a local file path;
            // existing records are saved without re-sending the file.
            bool mustUpload = id == 0 && !string.IsNullOrEmpty(model.FilePath);
            var t = Task.Factory.StartNew(() =>
            {
                try
                {
                    // The server's returned model replaces the local one, so a new record gains
                    // its id from here; a null result counts as failure.
                    model = ATExcelTemplate.SaveTemplate(this.API as AlvoBexClient, id, form);
                    success = model != null ;
                    if (mustUpload && success)
                    {
                        bool rc = false;
                        try
                        {
                            // FileShare.ReadWrite lets the file be read even if another process
                            // still has it open for writing.
                            using (FileStream fs = new FileStream(Data.FilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                            {
                                rc = ATExcelTemplate.SaveExcelTemplateFile(this.API as AlvoBexClient, model.Id, fs);
                            }
                        }
                        finally
                        {
                            // rc stays false both when the upload returns false and when it
                            // throws. In either case the record just created is deleted again, so
                            // no template is left without its file.
                            if (!rc)
                            {
                                success = false;
                                ATExcelTemplate.DeleteTemplate(this.API as AlvoBexClient, model.Id);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // The error is shown from the task itself. success stays false, so the
                    // continuation leaves Data and IsDirty as they were and the user can retry.
                    JCMsgBox.ShowError(ex.Message, OBVATO.Core.UI.UIStrings.ErrorCaption);
                }

            });

            JCUIDispatcher.ContinueWithUI(t, () =>
            {
                // On success the saved model replaces Data, which also rebuilds classifications.
                // IsDirty is cleared and OnDataSaved is raised with null event args. EndLoading
                // runs either way.
                if (success)
                {
                    this.Data = model;
                    this.IsDirty = false;

                    if (this.OnDataSaved != null)
                        this.OnDataSaved(this, null);
                }

                this.EndLoading();
            }, false);


        }

        /// <summary>
        /// The counter is changed only through the UI dispatcher, so the increments and decrements
        /// from background continuations do not race.
        /// </summary>
        protected void StartLoading()
        {
            JCUIDispatcher.ExecuteUI(() =>
                {
                    m_IsLoadingCount += 1;
                    this.NotifyPropertyChanged("IsLoading");
                });
        }

        protected void EndLoading()
        {
            JCUIDispatcher.ExecuteUI(() =>
                {
                    m_IsLoadingCount -= 1;
                    this.NotifyPropertyChanged("IsLoading");
                    // Makes WPF re-evaluate every CanExecute, for example EditDoc, which depends
                    // on IsLoading.
                    CommandManager.InvalidateRequerySuggested();
                });
        }

        /// <summary>
        /// Does nothing when the record has no file path. Otherwise the file is downloaded into the
        /// temporary model directory, and a workbook is opened on the UI thread.
        /// </summary>
        protected void EditWebDoc()
        {

            string path = this.Data.FilePath;
            if (!string.IsNullOrEmpty(path))
            {
                string fullpath = null;
                this.StartLoading();
                var t = Task.Factory.StartNew(() =>
                {
                    fullpath = ATExcelTemplate.DownloadExcelTemplateFile(API as AlvoBexClient, ValriRioWordHelper.GetTempModelDir(), path);
                });
                JCUIDispatcher.ContinueWithUI(t, () =>
                {
                    // The workbook is opened only if the download returned a path that exists;
                    // without one, the event is still raised and loading ended.
                    if (!string.IsNullOrEmpty(fullpath) && System.IO.File.Exists(fullpath))
                    {
                        Microsoft.Office.Interop.Excel.Workbook document = OBVATO.ValriRio.Excel.ExcelApplicationHelper.OpenDocument(fullpath, false, false);
                        {
                            try
                            {
                                AlvoBexClient c = this.API as AlvoBexClient;
                                // Writes the user name, both server URLs, the template id, the
                                // editing and update flags, the entity key and a session code into
                                // the workbook, so the workbook carries its connection and
                                // template context.
                                ExcelPropertiesHelper.SetCustomProperties("JCUserName", document, c.UserName);
                                ExcelPropertiesHelper.SetCustomProperties("JCAuthURL", document, c.AuthenticationAPI.ServerURL);
                                ExcelPropertiesHelper.SetCustomProperties("JCAPIURL", document, c.ServerURL);
                                ExcelPropertiesHelper.SetCustomProperties("JCTemplateId", document, this.Id.ToString());
                                ExcelPropertiesHelper.SetCustomProperties("JCIsEditingTemplate", document, true.ToString());
                                ExcelPropertiesHelper.SetCustomProperties("JCEntity", document, c.EntityKey);
                                ExcelPropertiesHelper.SetCustomProperties("JCMustUpdateWorkbookSource", document, true.ToString());
                                ExcelPropertiesHelper.SetCustomProperties("JCExistingSessionCode", document, ATHubUser.RequestExistingSessionCode(c.AuthenticationAPI));
                                // A failure to show or activate the Excel window is only logged,
                                // so the caption is still set. Any other exception in the outer
                                // block is swallowed without a message.
                                try
                                {
                                    document.Application.Visible = true;
                                    document.Application.ActiveWindow.Visible = true;
                                    document.Application.ActiveWindow.Activate();

                                }
                                catch (Exception ex)
                                {
                                    OBVATO.Utilities.Logging.LoggerHelper.Exception(Log, ex);
                                }

                                document.Application.ActiveWindow.Caption = string.Format(JDUIStrings.TxtWordCaption, JDUIStrings.TxtContentTemplate, this.Name);

                            }
                            catch { }
                        }
                    }
                    // Raised whether or not a workbook was opened.
                    if (OnEditExcelTemplate != null)
                        this.OnEditExcelTemplate(this, null);

                    this.EndLoading();

                }, true);
            }

        }

        protected virtual void AttachData()
        {
            this.NotifyPropertyChanged("Data");
            // Raises "Data" first, then NotifyPropertyChanged with no property name.
            this.NotifyPropertyChanged();
        }

        /// <summary>
        /// Detaches and unsubscribes the old classification view, so later changes to it no longer
        /// mark this view dirty.
        /// </summary>
        protected virtual void DetachData()
        {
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

        /// <summary>
        /// A saved record is reloaded from the server, which also clears IsDirty. An unsaved one is
        /// replaced with a blank model from CreateData.
        /// </summary>
        protected virtual void ExecuteCancelCommand(object param)
        {
            if (this.Data != null && this.Data.Id != 0)
            {
                this.LoadData(this.Data.Id);
            }
            else
            {

                this.Data = CreateData();
            }

        }

        /// <summary>
        /// Save and Cancel share the same rule: both are available only while there are unsaved
        /// changes.
        /// </summary>
        protected virtual bool CanExecuteSaveCommand(object param)
        {
            return this.IsDirty;
        }

        protected virtual bool CanExecuteCancelCommand(object param)
        {
            return this.IsDirty;
        }

        protected virtual void FillSaveForm(ExcelTemplateForm form)
        {
            form.Description = this.Description;
            form.DataType = this.DataType;
            form.Id = this.Id;
            form.Name = this.Name;
            // CopyOf and the classifications are read from Data directly, so Data must be set
            // here.
            form.CopyOf = this.Data.CopyOf;
            // The check is true only for a .xlsm extension in any letter case. For example,
            // "Budget.XLSM" gives ".XLSM" and true, "Budget.xlsx" gives false, and a null path
            // gives a null extension and false.
            form.WithMacro = ".xlsm".Equals(System.IO.Path.GetExtension(this.Data.FilePath), StringComparison.OrdinalIgnoreCase);

            form.Classifications = GetClassificationsForm(this.Data.Classifications);
        }
        protected ExcelTemplateViewModel CreateData()
        {
            // A blank model with DataType 801 and every other property at its default.
            return new ExcelTemplateViewModel() { DataType = 801 };
        }

        private void ExecuteEditDocCommand(object parameter)
        {
            this.EditWebDoc();
        }

        /// <summary>
        /// Opening the document needs a record saved on the server (Id not 0), a file path, and no
        /// background work running.
        /// </summary>
        private bool CanExecuteEditDocCommand(object parameter)
        {
            return !this.IsLoading && this.Id != 0 && this.Data != null && !string.IsNullOrEmpty(this.Data.FilePath);
        }

        /// <summary>
        /// Maps each link to a form that carries only the link id and the classification item id. A
        /// null sequence gives an empty list, so the save form never receives null.
        /// </summary>
        protected List<ClassificationItemLinkForm> GetClassificationsForm(IEnumerable<ClassificationItemLinkViewModel> viewModels)
        {
            List<ClassificationItemLinkForm> result = new List<ClassificationItemLinkForm>();
            if (viewModels != null)
            {
                foreach (ClassificationItemLinkViewModel viewModel in viewModels)
                {
                    ClassificationItemLinkForm form = new ClassificationItemLinkForm();
                    form.Id = viewModel.Id;
                    form.ClassificationItem = new ClassificationItemForm();
                    form.ClassificationItem.Id = viewModel.ClassificationItem.Id;
                    result.Add(form);
                }
            }

            return result;
        }
        /// <summary>
        /// Changes inside a classification item count as unsaved edits.
        /// </summary>
        void m_Classifications_CollectionItemModified(object sender, CollectionItemModifiedEventArgs e)
        {
            this.IsDirty = true;
        }

        /// <summary>
        /// Adding or removing classification links counts as an unsaved edit.
        /// </summary>
        void m_Classifications_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            this.IsDirty = true;
        }
    }
}
