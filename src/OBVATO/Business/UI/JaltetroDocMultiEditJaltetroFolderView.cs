/*
 * Moves several documents into one chosen folder of their physical storage, through a modal
 * dialog. Folders is built lazily by walking the subdirectories under the BasePath of each
 * physical storage, and setting SelectedFolder marks the view dirty, which enables Save and
 * Cancel. Save asks for confirmation and then, per storage, updates each document's Folder and
 * PhysicalKey, saves documents that already have an id, and pastes the files from their old full
 * paths inside a storage transaction before closing the dialog.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using OBVATO.Core.BusinessConnect;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.ComponentModel;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Core.UI;
using OBVATO.DataContracts;
using OBVATO.Reporting.UI;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Business.UI
{
    public class JaltetroDocMultiEditJaltetroFolderView : JCCoreView
    {
        private IEnumerable<JaltetroDocumentView> m_JaltetroDocs;
        /// <summary>
        /// Relative folder path chosen by the user. Null or whitespace means the storage root,
        /// because PhysicalKey is then just the file name.
        /// </summary>
        private string m_SelectedFolder;

        private List<string> m_Folders;

        private ICommand m_SaveCommand;
        private ICommand m_CancelCommand;
        private bool m_IsDirty;

        #region Constructors

        public JaltetroDocMultiEditJaltetroFolderView(IEnumerable<JaltetroDocumentView> documents, Context context) : base(context)
        {
            this.ModelUniqueTag = "JaltetroDocMultiEditJaltetroFolderView";
            m_JaltetroDocs = documents;
        }
        #endregion

        #region Properties

        public IEnumerable<JaltetroDocumentView> JaltetroDocs
        {
            get
            {
                return m_JaltetroDocs;
            }
        }

        /// <summary>
        /// Collects relative subfolder paths from every physical storage among the documents; the
        /// HashSet drops duplicates when documents share a storage or folder names repeat across
        /// storages. Documents in any other kind of storage contribute nothing, and the list is
        /// cached after the first read.
        /// </summary>
        public List<string> Folders
        {
            get
            {
                if (m_Folders == null)
                {
                    var foldersHs = new HashSet<string>();
                    var physicalStorages = m_JaltetroDocs.Where(x => x.JaltetroStorage is JaltetroPhysicalStorage).Select(
                        x => x.JaltetroStorage.CastTo<JaltetroPhysicalStorage>());
                    if (physicalStorages != null)
                    {
                        foreach (var physicalStorage in physicalStorages)
                        {
                            var basePath = physicalStorage.BasePath;
                            var basePathInfo = new DirectoryInfo(basePath);
                            foldersHs.AddRange(IterateSubFolders(basePathInfo, basePath));
                        }
                    }
                    // The sort goes on the list's default collection view, so bound controls show
                    // the folders in ascending order while m_Folders itself keeps the HashSet's
                    // order.
                    m_Folders = foldersHs.ToList();

                    // Adding a sorting is important
                    CollectionViewSource.GetDefaultView(m_Folders)
                        .SortDescriptions.Add(new SortDescription(".", ListSortDirection.Ascending));
                }

                return m_Folders;
            }
        }

        /// <summary>
        /// Any real change marks the view dirty, including a reset to null.
        /// </summary>
        public string SelectedFolder
        {
            get
            {
                return m_SelectedFolder;
            }
            set
            {
                if (m_SelectedFolder != value)
                {
                    m_SelectedFolder = value;
                    IsDirty = true;
                    NotifyPropertyChanged("SelectedFolder");
                }
            }
        }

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

        #endregion

        #region Public Methods

        public bool ShowDialog()
        {
            this.Title = BUIStrings.TxtMultiEditSelectFolder;

            // A window will be needed to display this view
            JCEmptyWindow wnd = new JCEmptyWindow()
            {
                Width = 500,
                Height = 200,
                JCIconPath = JCCoreResource.Instance.Dictionary["FolderIcon"] as Style
            };

            return this.ContainerManager.ShowModal(wnd, this.Title, this.ControlView, this);
        }

        #endregion

        #region Overridden Methods

        protected override FrameworkElement GetDefaultControl()
        {
            FrameworkElement result = new JaltetroDocMultiEditFolderControl();
            result.DataContext = this;
            return result;
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Order matters: clearing SelectedFolder sets IsDirty to true through its setter, so
        /// IsDirty has to be reset afterwards.
        /// </summary>
        private void ExecuteCancel()
        {
            this.SelectedFolder = null;
            this.IsDirty = false;
        }

        private bool CanExecuteCancel()
        {
            return this.IsDirty;
        }

        private void ExecuteSave()
        {
            if (JCMsgBox.ShowYesNo(string.Format(BUIStrings.FolderMultiEditConfirmation, this.SelectedFolder), 
                MessageBoxYesNoAction.No) != MessageBoxResult.Yes)
            {
                return;
            }

            try
            {
                // Grouping by storage object gives each physical storage its own transaction and a
                // single Paste call; documents in non-physical storages are not moved.
                var groups = m_JaltetroDocs.GroupBy(x => x.JaltetroStorage).Where(x => x.Key is JaltetroPhysicalStorage);
                foreach (var group in groups)
                {
                    this.Context.Storage.Transaction(() =>
                    {
                        var physicalStorage = group.Key as JaltetroPhysicalStorage;
                        var filesToPaste = new List<Tuple<string, JaltetroDocumentView>>();
                        foreach (var jaltetroDoc in group)
                        {
                            // Read before Folder changes, so this is the file's current location
                            // and serves as the source of the paste.
                            var pathToMove = physicalStorage.GetFullFileName(jaltetroDoc);
                            jaltetroDoc.Folder = this.SelectedFolder;
                            // Documents with Id 0 only get the new folder and have their file
                            // moved. Stored documents also get PhysicalKey set to Folder plus
                            // FileName; for example, folder "A\B" and file "x.pdf" give
                            // "A\B\x.pdf". If their Save fails they are skipped, and their file is
                            // not pasted.
                            if (jaltetroDoc.Data.Id != 0)
                            {
                                jaltetroDoc.Data.PhysicalKey = string.IsNullOrWhiteSpace(jaltetroDoc.Folder)
                                    ? jaltetroDoc.FileName : Path.Combine(jaltetroDoc.Folder, jaltetroDoc.FileName);
                                if (jaltetroDoc.Data.Save() != Status.OK)
                                {
                                    continue;
                                }
                            }

                            filesToPaste.Add(new Tuple<string, JaltetroDocumentView>(pathToMove, jaltetroDoc));
                        }

                        physicalStorage.Paste(filesToPaste, true);
                        return Status.OK;
                    }, true, true);
                }
                // The dialog closes with true only after every group has run; an exception from
                // any step is shown and the dialog stays open.
                this.ContainerManager.CloseContainer(true);
            }
            catch (Exception e)
            {
                JCMsgBox.ShowError(e.Message, BUIStrings.EditMultipleJaltetroDocsTitle);
            }

        }

        private bool CanExecuteSave()
        {
            return this.IsDirty;
        }

        /// <summary>
        /// Depth-first walk that returns paths relative to basePath; for example, base C:\Docs with
        /// subfolder C:\Docs\A\B yields "A\B", because the Substring drops the base and its
        /// separator. The first call skips the root itself, which has no relative name. An
        /// exception, such as denied access, ends only that branch, and the folders gathered before
        /// it are kept.
        /// </summary>
        private List<string> IterateSubFolders(DirectoryInfo directoryInfo, string basePath, bool firstPass = true)
        {
            var result = new List<string>();
            try
            {
                if (!firstPass)
                {
                    result.Add(directoryInfo.FullName.Substring(basePath.Length + 1));
                }
                foreach (var subDirInfo in directoryInfo.GetDirectories())
                {
                    result.AddRange(IterateSubFolders(subDirInfo, basePath, false));
                }
            }
            catch { }
            return result;
        }
        #endregion
    }
}
