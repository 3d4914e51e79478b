/*
 * Shows a modal save-as form for a server document and, on Save, writes the file through a
 * caller's delegate and uploads it. One of three constructors fixes the mode. It can be a new
 * document linked to an object, or an existing document, which becomes a new version when saved
 * again under its own name and object. It can also be a batch whose files the caller hands over
 * one by one. SetObject loads the folders open to the linked object and, for a matter, the
 * subtitle; ChangeMatter runs it again for another matter. SaveDocument derives the file names
 * from the selected format, uploads each, updates folder, date, classifications and notes, and
 * closes the dialog only when every file succeeded.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using OBVATO.Classes;
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;
using OBVATO.Utilities;
using AlvoBex.Client;

namespace OBVATO.Business.UI
{
    /// <summary>
    /// Save-as dialog of the Office add-ins for a document kept on the server: the name, format,
    /// matter, folder, date, classifications and notes of the document, then the upload of the file
    /// that the add-in writes (a new document, or a new version of the document already saved).
    /// The counterpart of WebJaltetroDocOpenView.
    /// </summary>
    public class WebJaltetroDocSaveAsView : WebCoreView
    {
        /// <summary>Writes the document under the file name given and returns its content.</summary>
        public delegate Stream SaveFileDelegate(string fileName);
        /// <summary>Uploads one file of a batch.</summary>
        public delegate void UploadFileDelegate(string fileName, Stream fileStream);
        /// <summary>Writes the files of a batch, handing each to the upload given.</summary>
        public delegate void SaveFilesDelegate(UploadFileDelegate onUpload);
        /// <summary>
        /// Told of the matter picked through ChangeMatter, after the document and its folders have
        /// moved to it.
        /// </summary>
        public delegate void MatterChangeDelegate(IndexedMatterViewModel matter);
        /// <summary>
        /// Told after each Save: the id of the last file saved, or 0 if none was, and whether every
        /// file was.
        /// </summary>
        public delegate void FileSavedDelegate(int jaltetroDocId, bool allSaved);

        /// <summary>
        /// Set only by the single-file constructors; SaveDocument calls it once per extension of
        /// the chosen format.
        /// </summary>
        private readonly SaveFileDelegate m_SaveFile;
        /// <summary>
        /// Set only by the batch constructor; when not null it takes precedence over m_SaveFile in
        /// SaveDocument and enables Save even without a name.
        /// </summary>
        private readonly SaveFilesDelegate m_SaveFiles;
        /// <summary>
        /// Zero for the constructors of new documents; with m_ExistingName and m_ExistingObjectId
        /// it decides IsNewVersion.
        /// </summary>
        private readonly int m_ExistingDocId;
        private readonly string m_ExistingName;
        private readonly int m_ExistingObjectId;

        private JaltetroDocViewModel m_SelectedDoc;
        private FileExtensionFilter m_SelectedExtension;
        private List<FileExtensionFilter> m_Extensions;
        private IEnumerable<FlatJaltetroFolderViewModel> m_AvailableFolders;
        private WebClassificationItemLinksView m_Classifications;
        private WebNotesView m_Notes;
        private ICommand m_SaveCommand;
        private ICommand m_CancelCommand;
        private ICommand m_ChangeMatterCommand;

        /// <summary>A new document named fileName, linked to the object given.</summary>
        public WebJaltetroDocSaveAsView(AlvoBexClient api, string fileName, int objectClassId, int objectId, SaveFileDelegate saveFile, JCContainerManager containerManager = null)
            : base(api, containerManager)
        {
            m_SaveFile = saveFile;
            SelectedDoc = new JaltetroDocViewModel() { Name = fileName, ObjectClassId = objectClassId, ObjectId = objectId };
            SetObject(objectClassId, objectId);
        }

        /// <summary>The document already saved on the server: saved again, it gets a new version.</summary>
        public WebJaltetroDocSaveAsView(AlvoBexClient api, int jaltetroDocId, SaveFileDelegate saveFile, JCContainerManager containerManager = null)
            : base(api, containerManager)
        {
            m_SaveFile = saveFile;
            // When the server returns no document, a new empty model is edited instead.
            JaltetroDocViewModel doc = ATJaltetro.GetJaltetroDoc(api, jaltetroDocId) ?? new JaltetroDocViewModel();
            m_ExistingDocId = doc.Id;
            m_ExistingName = doc.Name;
            m_ExistingObjectId = doc.ObjectId;
            SelectedDoc = doc;
            SetObject(doc.ObjectClassId, doc.ObjectId);
        }

        /// <summary>Several files, each a new document linked to the object given (saveFiles hands them over).</summary>
        public WebJaltetroDocSaveAsView(AlvoBexClient api, int objectClassId, int objectId, SaveFilesDelegate saveFiles, JCContainerManager containerManager = null)
            : base(api, containerManager)
        {
            m_SaveFiles = saveFiles;
            SelectedDoc = new JaltetroDocViewModel() { ObjectClassId = objectClassId, ObjectId = objectId };
            SetObject(objectClassId, objectId);
        }

        public bool ShowDialog()
        {
            JCEmptyWindow popup = new JCEmptyWindow()
            {
                JCIconPath = JCCoreResource.Instance.Dictionary["DocumentsIcon"] as Style,
            };
            return ContainerManager.ShowModal(popup, BUIStrings.SaveAsTitle, ControlView, this);
        }

        /// <summary>
        /// Selects the format of the document's extension, else the first format.
        /// </summary>
        public void SelectDefaultExtension()
        {
            string ext = Path.GetExtension(SelectedDoc.Name ?? string.Empty);
            // Matches case-insensitively against every extension of each format. Example:
            // 'Letter.DOCX' gives '.DOCX', which finds a format listing '.docx'.
            FileExtensionFilter extension = Extensions.FirstOrDefault(x => x.Extensions.Any(y => ext.Equals(y, StringComparison.OrdinalIgnoreCase)));
            if (extension == null)
            {
                extension = Extensions.FirstOrDefault();
            }
            // Setting it also renames the document to that format's default extension (see
            // SelectedExtension).
            SelectedExtension = extension;
        }

        public MatterChangeDelegate OnMatterChange { get; set; }

        public FileSavedDelegate OnFileSaved { get; set; }

        public int ObjectId { get; private set; }

        public int ObjectClassId { get; private set; }

        public JaltetroDocViewModel SelectedDoc
        {
            get { return m_SelectedDoc; }
            private set
            {
                if (m_SelectedDoc != value)
                {
                    m_SelectedDoc = value;
                    // Dropped so the lazy getters rebuild them from the new document.
                    m_Classifications = null;
                    m_Notes = null;
                    // A null name tells listeners every property may have changed, as
                    // classifications, notes and the bound fields all follow the new document.
                    NotifyPropertyChanged(null);
                }
            }
        }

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

        public WebClassificationItemLinksView Classifications
        {
            get
            {
                if (m_Classifications == null && SelectedDoc != null)
                {
                    // Built on first read and kept until SelectedDoc changes.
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
                    m_Notes = new WebNotesView(API as AlvoBexClient, SelectedDoc.Notes);
                }
                return m_Notes;
            }
        }

        /// <summary>
        /// The chosen format renames the document to its default extension.
        /// </summary>
        public FileExtensionFilter SelectedExtension
        {
            get { return m_SelectedExtension; }
            set
            {
                if (m_SelectedExtension != value)
                {
                    m_SelectedExtension = value;
                    NotifyPropertyChanged("SelectedExtension");

                    // Renaming is skipped while the name is empty, so a batch with no name stays
                    // nameless. Example: 'Memo.docx' with a format whose default extension is
                    // '.pdf' becomes 'Memo.pdf'.
                    if (SelectedDoc != null && !string.IsNullOrEmpty(SelectedDoc.Name) && SelectedExtension != null)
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
                    // Starts empty; with no formats added, DisplayExtensions is false and
                    // SaveDocument keeps the name's own extension.
                    m_Extensions = new List<FileExtensionFilter>();
                }
                return m_Extensions;
            }
        }

        public bool DisplayExtensions
        {
            get { return Extensions.Count > 0; }
        }

        public ICommand SaveCommand
        {
            get
            {
                if (m_SaveCommand == null)
                {
                    // Save is enabled for a batch, else only while the document has a non-blank
                    // name, since every file name is derived from it.
                    m_SaveCommand = new RelayCommand(x => SaveDocument(), x => m_SaveFiles != null || (SelectedDoc != null && !string.IsNullOrWhiteSpace(SelectedDoc.Name)));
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
                    // Closes the dialog with a false result.
                    m_CancelCommand = new RelayCommand(x => ContainerManager.CloseContainer(false));
                }
                return m_CancelCommand;
            }
        }

        /// <summary>
        /// Picks another matter for the document.
        /// </summary>
        public ICommand ChangeMatterCommand
        {
            get
            {
                if (m_ChangeMatterCommand == null)
                {
                    m_ChangeMatterCommand = new RelayCommand(x => ChangeMatter());
                }
                return m_ChangeMatterCommand;
            }
        }

        protected override FrameworkElement GetDefaultControl()
        {
            FrameworkElement retVal = new WebJaltetroDocSaveAsControl();
            retVal.DataContext = this;
            return retVal;
        }

        private void SetObject(int objectClassId, int objectId)
        {
            ObjectClassId = objectClassId;
            ObjectId = objectId;
            // Folders depend on the linked object, so they are reloaded whenever it changes.
            AvailableFolders = ATJaltetro.GetAvailableFolders(API as AlvoBexClient, new JaltetroFolderListForm() { ObjectClassId = objectClassId, ObjectId = objectId });
            // Only a matter gets a subtitle; for other objects, or a matter not found, the
            // subtitle is left as it was.
            if (objectClassId == ClassIds.Get(typeof(Matter)))
            {
                IndexedMatterViewModel matter = ATMatter.GetMatterDetails(API as AlvoBexClient, objectId);
                if (matter != null)
                {
                    SubTitle = matter.Number + " - " + matter.ClientName + " - " + matter.Description;
                }
            }
        }

        private void ChangeMatter()
        {
            WebIndexedMatterCollectionView matters = new WebIndexedMatterCollectionView(API as AlvoBexClient, new MatterListForm());
            matters.CloseOnSelect = true;
            matters.InitializeAsync();
            if (matters.ShowDialog())
            {
                IndexedMatterViewModel matter = matters.GetSelectedVirtualObject();
                if (matter != null)
                {
                    // The folder chosen belonged to the previous object's folders, so it is
                    // cleared before the new folders load.
                    SelectedDoc.FolderId = null;
                    SelectedDoc.ObjectClassId = ClassIds.Get(typeof(Matter));
                    SelectedDoc.ObjectId = matter.Id;
                    SetObject(SelectedDoc.ObjectClassId, matter.Id);
                    OnMatterChange?.Invoke(matter);
                }
            }
        }

        /// <summary>
        /// Writes and uploads the file in each extension of the chosen format (or each file of the
        /// batch), and records the folder, date, classifications and notes of each. The dialog
        /// closes when every file was saved; OnFileSaved gets the id of the last file saved (the
        /// document itself when a format also makes a PDF of it) either way.
        /// </summary>
        private void SaveDocument()
        {
            int savedDocId = 0;
            bool allSaved = true;
            string folder = GetFolderIdentifier();

            if (m_SaveFiles != null)
            {
                // Batch files are only uploaded with the folder and date; they get no update of
                // classifications or notes.
                m_SaveFiles((fileName, stream) =>
                {
                    int docId = UploadNew(fileName, stream, folder);
                    if (docId > 0)
                    {
                        savedDocId = docId;
                    }
                    else
                    {
                        allSaved = false;
                    }
                });
            }
            else
            {
                // Without a format, the name's own extension is the only one, so one file is
                // written. Example: a format with '.docx' and '.pdf' and the name 'Memo.docx'
                // writes 'Memo.docx' then 'Memo.pdf'.
                string[] extensions = SelectedExtension != null ? SelectedExtension.Extensions.ToArray() : new string[] { Path.GetExtension(SelectedDoc.Name) };
                foreach (string extension in extensions)
                {
                    // An empty extension, as for a name without one, keeps the name as it is.
                    string fileName = string.IsNullOrEmpty(extension) ? SelectedDoc.Name : Path.ChangeExtension(SelectedDoc.Name, extension);
                    int docId = 0;
                    // The stream returned is disposed after its upload, whichever upload runs.
                    using (Stream stream = m_SaveFile(fileName))
                    {
                        // Only the file whose name equals the existing document's name, still
                        // linked to the same object, is sent as a version; other extensions become
                        // new documents.
                        if (IsNewVersion(fileName))
                        {
                            UploadResultViewModel result = ATJaltetro.UploadJaltetroDoc(API as AlvoBexClient, m_ExistingDocId.ToString(), SelectedDoc.PhysicalKey, stream);
                            // The version upload returns no new id, so success keeps the existing
                            // id.
                            docId = result != null && result.Success ? m_ExistingDocId : 0;
                        }
                        else
                        {
                            docId = UploadNew(fileName, stream, folder);
                        }
                    }

                    if (docId > 0)
                    {
                        savedDocId = docId;
                        // Folder, date, classifications and notes are sent by a separate update
                        // after the upload, only for files that uploaded.
                        UpdateDocument(docId, fileName);
                    }
                    else
                    {
                        allSaved = false;
                    }
                }
            }

            // Runs even after a failure, so the caller learns of a partial save; savedDocId stays
            // 0 when nothing was saved.
            OnFileSaved?.Invoke(savedDocId, allSaved);
            // On failure the dialog stays open; files that did upload stay on the server.
            if (allSaved)
            {
                ContainerManager.CloseContainer(true);
            }
        }

        private bool IsNewVersion(string fileName)
        {
            // Example: existing 'Memo.docx' on object 12. Saving 'MEMO.docx' still on 12 is a
            // version, while 'Memo.pdf', or a move to another matter, makes a new document.
            return m_ExistingDocId > 0 && SelectedDoc.ObjectId == m_ExistingObjectId
                && string.Equals(fileName, m_ExistingName, StringComparison.OrdinalIgnoreCase);
        }

        private int UploadNew(string fileName, Stream stream, string folder)
        {
            UploadResultViewModel result = ATJaltetro.UploadJaltetroDoc(API as AlvoBexClient, fileName, ObjectClassId, ObjectId, stream, folder, fileDate: SelectedDoc.UserDefinedDate);
            // A failed or missing result gives 0, the value SaveDocument counts as a failure.
            return result != null && result.Success ? result.JaltetroDocId : 0;
        }

        private string GetFolderIdentifier()
        {
            // The upload takes the folder's identifier, not its id; null when no folder is
            // selected or it is not among the folders loaded.
            FlatJaltetroFolderViewModel folder = AvailableFolders != null ? AvailableFolders.FirstOrDefault(x => x.Id == SelectedDoc.FolderId) : null;
            return folder != null ? folder.Identifier : null;
        }

        private void UpdateDocument(int docId, string fileName)
        {
            JaltetroDocViewModel saved = ATJaltetro.UpdateJaltetroDoc(API as AlvoBexClient, new JaltetroDocForm()
            {
                Id = docId,
                Name = fileName,
                FolderId = SelectedDoc.FolderId,
                UserDefinedDate = SelectedDoc.UserDefinedDate,
                Classifications = SelectedDoc.Classifications.Select(x => new ClassificationItemLinkForm() { Id = x.Id, ClassificationItem = new ClassificationItemForm() { Id = x.ClassificationItem.Id } }).ToList(),
                Notes = SelectedDoc.Notes.Select(x => new NoteForm() { Id = x.Id, Date = x.Date, Value = x.Value }).ToList()
            });
            // SelectedDoc now carries the id of the last file saved, and its physical key for a
            // later version upload.
            SelectedDoc.Id = docId;
            if (saved != null)
            {
                // When the update returns nothing, the previous key is kept.
                SelectedDoc.PhysicalKey = saved.PhysicalKey;
            }
        }
    }
}
