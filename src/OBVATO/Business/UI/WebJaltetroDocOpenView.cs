/*
 * Lets the user pick one document linked to a given object, see its details and open it. The
 * chosen document is downloaded to a temporary path and handed to the OnOpenFile callback together
 * with its id. The document list is a lazily built collection view. Its selection changes load the
 * full document through a throttler, and its open command is this view's save command. Folders,
 * and a subtitle built from the matter details, are loaded on a background task at construction.
 * Linked classification and note views are cached per selected document and rebuilt when it
 * changes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using OBVATO.AuthenticationApi.Client;
using OBVATO.Business.Model;
using OBVATO.Classes;
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Helpers;
using AlvoBex.Client;

namespace OBVATO.Business.UI
{
    public class WebJaltetroDocOpenView : WebCoreView, IJCToolbarMenu
    {
        /// <summary>
        /// Receives the temporary path the document was downloaded to and the document's id.
        /// </summary>
        public delegate void OpenFileDelegate(string file, int jaltetroDocId);

        private FileExtensionFilter m_SelectedExtension;
        private List<FileExtensionFilter> m_Extensions;
        private WebIndexedJaltetroDocCollectionView m_Docs;
        private WebClassificationItemLinksView m_Classifications;
        private WebNotesView m_Notes;

        private JaltetroDocViewModel m_SelectedDoc;
        private string m_FileName;

        private int? m_FolderId;

        private int m_IsLoading;

        private IEnumerable<FlatJaltetroFolderViewModel> m_AvailableFolders;

        private ICommand m_SaveCommand;
        private ICommand m_CancelCommand;

        private JCThrottler
            m_LoadSelectionThrottler;

        private CancellationTokenSource m_CancellationToken;

        public WebJaltetroDocOpenView(AlvoBexClient api, int objectClassId, int objectId, OpenFileDelegate onOpenFile , JCContainerManager containerManager = null) : base(api, containerManager)
        {
            ObjectId = objectId;
            ObjectClassId = objectClassId;
            OnOpenFile = onOpenFile;
            // InitializeAsync returns at its first await, so construction does not wait for
            // folders or the subtitle; AvailableFolders arrives later through its change
            // notification.
            InitializeAsync(objectClassId, objectId);

            m_CancellationToken = new CancellationTokenSource();
            m_LoadSelectionThrottler = new JCThrottler(1, TimeSpan.FromSeconds(1), true, m_CancellationToken.Token);
        }

        private async void InitializeAsync(int objectClassId, int objectId)
        {
            IEnumerable<FlatJaltetroFolderViewModel> availableFolders = null;
            // The server calls run on a worker task, and SubTitle is set from that task.
            // AvailableFolders is set only after the await, back in the calling context. A null
            // matter leaves SubTitle unchanged.
            await Task.Factory.StartNew(() =>
            {
                 availableFolders = ATJaltetro.GetAvailableFolders(API as AlvoBexClient,
                    new JaltetroFolderListForm() { ObjectClassId = objectClassId, ObjectId = objectId});

                 var matter = ATMatter.GetMatterDetails(API as AlvoBexClient, objectId);
                 if (matter != null)
                 {
                     SubTitle = matter.Number + " - " + matter.ClientName + " - " + matter.Description;
                 }
            });
            AvailableFolders = availableFolders;
        }

        public bool ShowDialog()
        {
            // Clearing m_Docs makes the Docs getter build a fresh list for this dialog on its next
            // read. After the modal returns, that list is unhooked and detached so it stops
            // feeding selection changes.
            m_Docs = null;
            JCEmptyWindow popup = new JCEmptyWindow()
            {
                JCIconPath = JCCoreResource.Instance.Dictionary["DocumentsIcon"] as Style,
            };
            bool retVal = ContainerManager.ShowModal(popup, BUIStrings.TxtOpen, ControlView, this);

            if (m_Docs != null)
            {
                m_Docs.PropertyChanged -= m_Docs_PropertyChanged;
                m_Docs.DetachCollection();
            }

            return retVal;
        }

        public void SelectDefaultExtension()
        {
            // Path.GetExtension keeps the dot, so Report.DOCX gives .DOCX, which is matched
            // case-insensitively against each filter's list. With no match the first filter is
            // used, or null when Extensions is empty. Assigning SelectedExtension then renames
            // SelectedDoc.
            string ext = Path.GetExtension(SelectedDoc.Name) ?? string.Empty;
            FileExtensionFilter extension = Extensions.FirstOrDefault(x => x.Extensions.Any(y => ext.Equals(y, StringComparison.OrdinalIgnoreCase)));
            if (extension == null)
            {
                extension = Extensions.FirstOrDefault();
            }
            SelectedExtension = extension;
        }

        public OpenFileDelegate OnOpenFile { get; set; }

        public IEnumerable<FlatJaltetroFolderViewModel> AvailableFolders
        {
            get { return m_AvailableFolders; }
            set
            {
                if (m_AvailableFolders != value)
                {
                    m_AvailableFolders = value;
                    NotifyPropertyChanged(nameof(AvailableFolders));
                }
            }
        }

        public int ObjectId { get; private set; }
        public int ObjectClassId { get; private set; }

        public WebIndexedJaltetroDocCollectionView Docs
        {
            get
            {
                if (m_Docs == null)
                {
                    m_Docs = new WebIndexedJaltetroDocCollectionView(API as AlvoBexClient,
                        new JaltetroDocListForm() { ClassId = ObjectClassId , ObjectIds = new[] {ObjectId}},
                        ContainerManager);
                    // Opening an item in the list runs SaveCommand, so it downloads and opens the
                    // document.
                    m_Docs.OpenItemCommand = SaveCommand;
                    m_Docs.PropertyChanged += m_Docs_PropertyChanged;
                    m_Docs.InitializeAsync(null);
                }
                return m_Docs;
            }
        }

        void m_Docs_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only SelectedItems changes matter; clearing the selection sets SelectedDoc to null,
            // which the getter turns into an empty view model.
            if (e.PropertyName == "SelectedItems")
            {
                var doc = Docs.GetSelectedVirtualObject();
                if (doc != null)
                {
                    LoadSelectedDocAsync(doc.Id);
                }
                else
                {
                    SelectedDoc = null;
                }
            }
        }

        private async void LoadSelectedDocAsync(int selectedDocId)
        {
            // IsLoading is a counter, not a flag: two overlapping loads raise it to 2, and it
            // returns to 0 only after both finish, so it stays non-zero while any load is pending.
            IsLoading++;
            
            // SelectedDoc is assigned inside the queued action rather than after the await.
            await m_LoadSelectionThrottler.Queue(()=>
                SelectedDoc = ATJaltetro.GetJaltetroDoc(API as AlvoBexClient,selectedDocId));

            IsLoading--;
        }
        

        public int IsLoading
        {
            get
            {
                return m_IsLoading;
            }
            set
            {
                if (m_IsLoading != value)
                {
                    m_IsLoading = value;
                    NotifyPropertyChanged(nameof(IsLoading));
                }
            }
        }
        
        public JaltetroDocViewModel SelectedDoc
        {
            get
            {
                // The getter never returns null: a null field yields a new empty
                // JaltetroDocViewModel that is stored and reused, so the null checks on
                // SelectedDoc elsewhere always pass.
                if (m_SelectedDoc == null)
                {
                    m_SelectedDoc = new JaltetroDocViewModel();
                }

                return m_SelectedDoc;
            }
            set
            {
                if (m_SelectedDoc != value)
                {
                    m_SelectedDoc = value;

                    // Get object linked data
                    m_Classifications = null;
                    m_Notes = null;

                    // A null property name is the INotifyPropertyChanged signal that all
                    // properties changed, so bindings re-read Classifications and Notes, which
                    // rebuild from the new document.
                    NotifyPropertyChanged(null);
                }
            }
        }

        

        public WebClassificationItemLinksView Classifications
        {
            get
            {
                if (m_Classifications == null && SelectedDoc != null)
                {
                    // Built from the selected document's classification list and cached until
                    // SelectedDoc changes.
                    m_Classifications = new WebClassificationItemLinksView(API as AlvoBexClient, ClassIds.Get(typeof(JaltetroDoc)), SelectedDoc.Classifications);
                }
                return m_Classifications;
            }
        }

        public WebNotesView Notes
        {
            get
            {
                if (m_Notes == null && SelectedDoc != null)
                {
                    m_Notes = new WebNotesView(API as AlvoBexClient,SelectedDoc.Notes);
                }
                return m_Notes;
            }
        }

        public ICommand SaveCommand
        {
            get
            {
                if(m_SaveCommand == null)
                {
                    m_SaveCommand = new RelayCommand(x => SaveDocument());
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
                    m_CancelCommand = new RelayCommand(x => CancelDocument());
                }
                return m_CancelCommand;
            }
        }

        /// <summary>
        /// Toolbar items come from the document list, so reading either property creates Docs if it
        /// does not exist yet.
        /// </summary>
        public ObservableCollection<IJCExecutableItem> LeftToolbarItems
        {
            get
            {
                return Docs.LeftToolbarItems;
            }
        }

        public ObservableCollection<IJCExecutableItem> RightToolbarItems
        {
            get
            {
                return Docs.RightToolbarItems;
            }
        }

        public FileExtensionFilter SelectedExtension
        {
            get { return m_SelectedExtension; }
            set
            {
                if (m_SelectedExtension != value)
                {
                    m_SelectedExtension = value;
                    NotifyPropertyChanged("SelectedExtension");

                    // Changing the filter renames the document: with a DefaultExtension of .pdf,
                    // Report.docx becomes Report.pdf.
                    if (SelectedDoc != null && SelectedExtension != null)
                    {
                        SelectedDoc.Name = Path.ChangeExtension(SelectedDoc.Name, SelectedExtension.DefaultExtension);
                    }
                }
            }
        }

        public List<FileExtensionFilter> Extensions
        {
            get
            {
                if (m_Extensions == null)
                {
                    m_Extensions = new List<FileExtensionFilter>();
                }
                return m_Extensions;
            }
        }

        public bool DisplayExtensions
        {
            get
            {
                // True once any filter has been added to Extensions, which starts empty.
                return Extensions.Count > 0;
            }
        }

        protected override FrameworkElement GetDefaultControl()
        {
            FrameworkElement retVal = new WebJaltetroDocOpenControl();
            retVal.DataContext = this;
            return retVal;
        }

        private void SaveDocument()
        {
            // The form is built here only to check its Name; an empty name or a missing callback
            // means nothing happens.
            var jaltetroDocForm = GetJaltetroDocForm(SelectedDoc);

            if (!string.IsNullOrEmpty(jaltetroDocForm.Name) && OnOpenFile != null)
            {
                // Only the file-name part of the document name is used, placed in the user's temp
                // folder. GetUniqueName then adjusts the path, and that path is where the download
                // is written.
                string path = Path.Combine(Path.GetTempPath(), Path.GetFileName(SelectedDoc.Name));
                path = FileHelper.GetUniqueName(path, false);

                var docId = SelectedDoc.Id;
                // The container is closed with true before the callback runs, and only after a
                // successful download; on failure the dialog stays open.
                if (ATJaltetro.DownloadJaltetroDoc(API as AlvoBexClient, docId, path))
                {
                    ContainerManager.CloseContainer(true);
                    OnOpenFile.Invoke(path, docId);
                }
            }
        }
        private JaltetroDocForm GetJaltetroDocForm(JaltetroDocViewModel viewModel)
        {
            return new JaltetroDocForm()
            {
                Id = viewModel.Id,
                Name = viewModel.Name,
                FolderId = viewModel.FolderId,
                UserDefinedDate = viewModel.UserDefinedDate,
                Classifications = GetClassificationsForm(viewModel.Classifications),
                Notes = GetNotesForm(viewModel.Notes)
            };

        }

        private List<ClassificationItemLinkForm>GetClassificationsForm(IEnumerable<ClassificationItemLinkViewModel> viewModels )
        {
            List<ClassificationItemLinkForm> forms = new List<ClassificationItemLinkForm>();
            // Null input gives an empty list; only the link id and the classification item id are
            // copied.
            if (viewModels != null)
            {
                foreach ( var viewModel in viewModels)
                {
                    ClassificationItemLinkForm form = new ClassificationItemLinkForm();
                    form.Id = viewModel.Id;
                    form.ClassificationItem = new ClassificationItemForm();
                    form.ClassificationItem.Id = viewModel.ClassificationItem.Id;
                    forms.Add(form);
                }
            }

            return forms;

        }

        private List<NoteForm> GetNotesForm(IEnumerable<NoteViewModel> viewModels)
        {
            List<NoteForm> forms = new List<NoteForm>();
            if (viewModels != null)
            {
                foreach (var viewModel in viewModels)
                {
                    // Each note keeps its id, date and value; a null input likewise gives an empty
                    // list.
                    NoteForm form = new NoteForm();
                    form.Id = viewModel.Id;
                    form.Date = viewModel.Date;
                    form.Value = viewModel.Value;
                    forms.Add(form);
                }
            }

            return forms;
        }


        private void CancelDocument()
        {
            // Closes the dialog with false, without downloading anything or calling OnOpenFile.
            ContainerManager.CloseContainer(false);
        }
    }
}
