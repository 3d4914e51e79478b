/*
 * Maps the files under BasePath to JaltetroDocumentView models and performs file operations on
 * them, reporting failures through JCMsgBox rather than throwing. AttachDocumentsCollection must
 * run before the watcher handlers or GetExistingModels, because it supplies the caller's list and
 * lock. It then fills that list from a disk scan matched to database records by PhysicalKey and
 * starts a FileSystemWatcher whose handlers add, refresh or remove models as files appear, change,
 * get renamed or vanish. Keys are paths relative to BasePath: GetFullFileName joins them and
 * UpdateDocumentModel splits a full path back into Folder and FileName.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using OBVATO.Core.Filter;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.Utils;
using JurisClasseurContext=OBVATO.Core.DataObjects.Context;
using OBVATO.Core.DataObjects;
using System.Windows;
using OBVATO.Core.UI;
using OBVATO.ValriRio.Word;
using OBVATO.Utilities.Helpers;
using OBVATO.Utilities.Files;
using System.Collections;
using Microsoft.VisualBasic.FileIO;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities;
using static OBVATO.Core.Storage.DbStorage;

namespace OBVATO.Business.UI
{
    /// <summary>
    /// Exposes a matter's documents folder as a JALTETRO storage: file operations under BasePath, plus a
    /// watcher that keeps an attached document list in step with the disk.
    /// </summary>
    public class JaltetroPhysicalStorage : IJaltetroStorage
    {
        /// <summary>
        /// Static, so one lock is shared by every instance: watcher handlers of all storages run
        /// one at a time, including the delayed .tmp handling.
        /// </summary>
        static object watcherLock = new object();

        /// <summary>
        /// The caller's list, set by AttachDocumentsCollection; adds, removes and queries here take
        /// a lock on m_LockDocuments, which the caller also uses to guard the same list.
        /// </summary>
        private IList<JaltetroDocumentView> m_Documents;
        private object m_LockDocuments;
        /// <summary>
        /// At most one watcher per instance, because AttachWatcher always calls DetachWatcher
        /// first.
        /// </summary>
        private FileSystemWatcher m_Watcher;

        /// <summary>
        /// A null mapping selects two behaviours: FillDocumentsCollection loads records against
        /// Parent instead, and DeleteFullFile moves files to the "_Corbeille" folder rather than
        /// the recycle bin.
        /// </summary>
        public JaltetroPhysicalStorage(string name, BusinessObject parent, string basePath, JaltetroMapping mapping = null)
        {
            Name = name;
            BasePath = basePath;
            Parent = parent;
            Mapping = mapping;
        }

        #region public properties
        public string Name { get; set; }
        public string BasePath { get; set; }

        public BusinessObject Parent { get; private set; }
        public JaltetroMapping Mapping { get; private set; }

        #endregion

        #region public methods
        /// <summary>
        /// The model's Folder and FileName are resolved under BasePath before opening.
        /// </summary>
        public bool Open(JaltetroDocumentView model)
        {
            return OpenFullFile(GetFullFileName(model));
        }

        public bool Open(string filename)
        {
            return OpenFullFile(GetFullFileName(filename));
        }

        /// <summary>
        /// Both keys are relative to BasePath. Full paths of 260 characters or more are refused
        /// before anything on disk is touched, and any exception is shown to the user and turned
        /// into false.
        /// </summary>
        public bool Rename(string oldKey, string newKey)
        {
            string old = null;
            string newF = null;

            try
            {
                old = GetFullFileName(oldKey);
                newF = GetFullFileName(newKey);

                if (newF.Length >= 260 || old.Length >= 260)
                {
                    JCMsgBox.ShowError(string.Format(BUIStrings.JaltetroPathTooLongError, 260));
                    return false;
                }

                if (!File.Exists(old))
                {
                    JCMsgBox.ShowError(BUIStrings.TxtFileNotFound);
                    return false;
                }

                //Si le fichier existe il faut confirmer l'ecrasement
                if (File.Exists(newF))
                {
                    if (JCMsgBox.ShowYesNo(newF + Environment.NewLine + BUIStrings.TxtFileAlreadyExists + Environment.NewLine + Environment.NewLine + BUIStrings.TxtConfirmReplaceFile) == MessageBoxResult.Yes)
                    {
                        //on doit simuler qu'on deplace le fichier mais sans le detruire au premier essai
                        File.Copy(old, newF, true);
                        try
                        {
                            File.Delete(old);
                        }
                        catch
                        {
                            return true;
                        }
                        return true;
                    }
                    else
                        return false;
                }


                // Missing parent folders are created first, so a key such as "A\B\x.doc" can be
                // moved into a subfolder that does not exist yet.
                FileInfo fi = new FileInfo(newF);
                if (!Directory.Exists(fi.DirectoryName))
                {
                    Directory.CreateDirectory(fi.DirectoryName);
                }
                File.Move(old, newF);
                return true;
            }
            catch (Exception ex)
            {
                JCMsgBox.ShowError(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// All checks run before any change on disk; only the create and move steps sit inside the
        /// try, so their errors come back as false with the message from ErrFileRename.
        /// </summary>
        public bool RenameDirectory(string oldDirectory, string newDirectory)
        {
            string old = GetFullFileName(oldDirectory);
            string newF = GetFullFileName(newDirectory);

            if (newF.Length >= 260 || old.Length >= 260)
            {
                JCMsgBox.ShowError(string.Format(BUIStrings.JaltetroPathTooLongError, 260));
                return false;
            }

            // A new name that only differs from the current one by upper/lower case is not blocked.
            if (!string.Equals(newDirectory, oldDirectory, StringComparison.OrdinalIgnoreCase) && Directory.Exists(newF))
            {
                JCMsgBox.ShowError(BUIStrings.TxtFileAlreadyExists);
                return false;
            }

            if (!Directory.Exists(old))
            {
                JCMsgBox.ShowError(BUIStrings.TxtFileNotFound);
                return false;
            }

            // The target's parent folder is created when missing, so renaming "A" to "B\A" also
            // works when "B" does not exist.
            try
            {
                string path = Path.GetDirectoryName(newF);
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                Directory.Move(old, newF);
            }
            catch (Exception ex)
            {
                JCMsgBox.ShowError(string.Format(BUIStrings.ErrFileRename, ex.Message));
                return false;
            }


            return true;
        }

        /// <summary>
        /// Moves one file out of this storage into the storage of targetModel by calling that
        /// storage's Paste with isCut true; the destination comes from targetModel's Folder and
        /// FileName under the target storage's BasePath. It returns true once the source path
        /// passes the length check.
        /// </summary>
        public bool ChangeFileStorage(string sourcePath,JaltetroDocumentView targetModel)
        {
            List<Tuple<string, JaltetroDocumentView>> copyInfo=new List<Tuple<string, JaltetroDocumentView>>();
            string old = GetFullFileName(sourcePath);
            if(old.Length>=260)
            {
                JCMsgBox.ShowError(string.Format(BUIStrings.JaltetroPathTooLongError, 260));
                return false;
            }
            copyInfo.Add( new Tuple<string, JaltetroDocumentView>(old, targetModel));
            targetModel.JaltetroStorage.Paste(copyInfo, true);
            return true;
        }

        /// <summary>
        /// The filename is relative to BasePath; DeleteFullFile decides between the "_Corbeille"
        /// folder and the recycle bin.
        /// </summary>
        public bool Delete(string filename)
        {
            return DeleteFullFile(GetFullFileName(filename));
        }

        public bool Delete(JaltetroDocumentView model)
        {
            return DeleteFullFile(GetFullFileName(model));
        }

        /// <summary>
        /// Each item pairs a full source path with the model that describes its destination in this
        /// storage. The overwrite answer is passed by ref through every item and into nested
        /// folders, so an answer kept for all in one prompt reaches later files. Sources that are
        /// neither a folder nor a file are skipped, and the method returns true in every case.
        /// </summary>
        public bool Paste(List<Tuple<string, JaltetroDocumentView>> fileToPaste, bool isCut)
        {
            bool? overwrite = null;
            foreach (Tuple<string, JaltetroDocumentView> item in fileToPaste)
            {
                string destinationPath = GetFullFileName(item.Item2);
                if (Directory.Exists(item.Item1))
                {
                    PasteDirectory(item.Item1, destinationPath, isCut, ref overwrite);
                }
                else if (File.Exists(item.Item1))
                {
                    bool pasteDone = PasteFile(item.Item1, destinationPath, isCut, ref overwrite);
                    // After a file lands, an existing database record for the destination model is
                    // saved so it follows the pasted file.
                    if (pasteDone && item.Item2.Data != null)
                    {
                        item.Item2.Data.Save();
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// The list and lock are stored at once, before the task starts, so they are in place when
        /// the scan adds to the list and the watcher starts raising events.
        /// </summary>
        public Task AttachDocumentsCollection(JurisClasseurContext context, IList<JaltetroDocumentView> documents, object collectionLock, EventHandler onDetachCollection)
        {
            m_Documents = documents;
            m_LockDocuments = collectionLock;
            return JCUIDispatcher.ExecuteTask(() =>
            {
                FillDocumentsCollection(context);
                AttachWatcher();
                onDetachCollection += (x, y) =>
                {
                    JCUIDispatcher.ExecuteUI(() =>
                    {
                        DetachWatcher();
                        m_Documents = null;
                        m_LockDocuments = null;
                    });
                };
            });
        }
        /// <summary>
        /// Searches BasePath recursively with the same IsValidPhysicalFile filter used by
        /// FillDocumentsCollection, so files that the filter rejects do not count as documents.
        /// </summary>
        public bool HasDocuments()
        {
            return FileHelper.DirectoryContainFile(BasePath, "*.*", true, false, (x) => { return BTJaltetro.IsValidPhysicalFile(x); });
        }
        #endregion

        #region private methods
        /// <summary>
        /// Loads the database records once, then builds a model per file on disk and attaches the
        /// record whose PhysicalKey equals Folder\FileName, ignoring case. For BasePath
        /// "C:\Root\M1" and file "C:\Root\M1\Mail\a.docx" the key is "Mail\a.docx". Files with no
        /// matching record keep Data null.
        /// </summary>
        private void FillDocumentsCollection(JurisClasseurContext context)
        {
            var physicalfiles = FileHelper.EnumerateFiles(BasePath, "*.*", true, false, (x) => { return BTJaltetro.IsValidPhysicalFile(x); });

            // Records are looked up under Mapping when one is set, otherwise under Parent.
            JaltetroDocCollection docCollection = new JaltetroDocCollection(Mapping != null ? Mapping : (BusinessObject)Parent, (Enum)StandardAttributes.None, false, Parent.Context);
            Criteria criteriaFile = new Criteria();
            // Only records that are not marked deleted and not virtual can be matched to a file.
            criteriaFile.Add(new Criterion((Enum)JaltetroEntity.JaltetroDoc, (Enum)JaltetroDocAttributes.DeletedDate, null, Criterion.Operators.IsNull, null), Criteria.LogicalOperartors.And);
            criteriaFile.Add(new Criterion((Enum)JaltetroEntity.JaltetroDoc, (Enum)JaltetroDocAttributes.IsVirtual, false, Criterion.Operators.EqualTo, null), Criteria.LogicalOperartors.And);
            docCollection.Load(criteriaFile, 0, 0);

            List<JaltetroDocumentView> views = new List<JaltetroDocumentView>();
            List<JaltetroDocumentView> referenceDatesToSave = new List<JaltetroDocumentView>();
            foreach (string file in physicalfiles)
            {
                JaltetroDocumentView model = CreateDocumentModel(null, file);
                string key = Path.Combine(model.Folder, model.FileName);
                JaltetroDoc doc = docCollection.FirstOrDefault((x) =>
                {
                    return x.PhysicalKey.Equals(key, StringComparison.InvariantCultureIgnoreCase);
                });
                if (doc != null)
                {
                    model.Data = doc;
                }
                // A file whose metadata cannot be read still gets a model; the failure is ignored
                // so one bad file does not stop the scan.
                try
                {
                    CheckReferenceDate(model, referenceDatesToSave);
                }
                catch { }
                views.Add(model);
            }

            if (referenceDatesToSave.Count > 0)
            {
                // The dates found during the scan are saved together in one transaction. Saving
                // stops at the first failure; from then on the failing model and every later one
                // that is not new are refreshed, which discards the unsaved date, and each model's
                // dirty state is recomputed.
                context.Storage.Transaction(new MethodInTransaction(() =>
                {
                    Status status = Status.Success;
                    foreach (JaltetroDocumentView model in referenceDatesToSave)
                    {
                        if (status == Status.Success)
                        {
                            status = model.Data.Save();
                        }
                        if (status != Status.Success && !model.Data.IsNew)
                        {
                            model.Data.Refresh();
                        }
                        model.UpdateIsDirty();
                    }
                    return status;
                }));
            }

            // The views are added in one pass under the caller's lock, after the dates are saved,
            // so the list shows the final state of each model.
            lock (m_LockDocuments)
            {
                foreach (JaltetroDocumentView view in views)
                {
                    m_Documents.Add(view);
                }
            }
        }

        /// <summary>
        /// Fills UserDefinedDate from the message date in the file's metadata, but only when
        /// metadata is available, no user date is set yet and MsgDate parses as a DateTime. A
        /// default record is created for files that have none. With a list the save is deferred to
        /// the caller; with null it saves and recomputes the dirty state at once.
        /// </summary>
        private void CheckReferenceDate(JaltetroDocumentView model, List<JaltetroDocumentView> referenceDatesToSave = null)
        {
            if (model.MetaDataIsAvailable)
            {
                if ((model.Data == null || model.Data.UserDefinedDate == null) &&
                    DateTime.TryParse(model.MetaDataModel.MsgDate, out DateTime result))
                {
                    if (model.Data == null)
                    {
                        model.CreateDefaultData();
                    }
                    model.Data.UserDefinedDate = result;
                    if (referenceDatesToSave != null)
                    {
                        referenceDatesToSave.Add(model);
                    }
                    else
                    {
                        model.Data.Save();
                        model.UpdateIsDirty();
                    }
                }
            }
        }


        /// <summary>
        /// async void, so callers observe nothing, and a retry that fails again is dropped. On
        /// first failure it waits 1 s, clears cached metadata so it is re-read, and tries once
        /// more, assuming the file may still have been locked.
        /// </summary>
        private async void TryCheckReferenceDate(JaltetroDocumentView model)
        {
            bool error = false;
            try
            {
                // Passing a fresh list means the date is set on Data but not saved here;
                // ForceIsDirty(false) then marks the model as clean.
                CheckReferenceDate(model, new List<JaltetroDocumentView>());
                model.ForceIsDirty(false);
            }
            catch
            {
                error = true;
            }
            if (error)
            {
                await Task.Delay(1000);
                try
                {
                    model.MetaDataModel = null;
                    CheckReferenceDate(model, new List<JaltetroDocumentView>());
                    model.ForceIsDirty(false);
                }
                catch { }
            }
        }

        /// <summary>
        /// Reads the document properties from the file at the model's full path.
        /// </summary>
        public Dictionary<string, string> GetMetaData(JaltetroDocumentView doc)
        {
            return MetaData.GetDocProperties(GetFullFileName(doc));
        }
        /// <summary>
        /// Path.Combine returns filename unchanged when it is already a rooted path.
        /// </summary>
        public string GetFullFileName(string filename)
        {
            return Path.Combine(BasePath, filename);
        }
        /// <summary>
        /// An empty or null Folder means the file sits directly under BasePath.
        /// </summary>
        public string GetFullFileName(JaltetroDocumentView file)
        {
            if (!string.IsNullOrEmpty(file.Folder))
            {
                return Path.Combine(BasePath, file.Folder, file.FileName);
            }
            else
            {
                return Path.Combine(BasePath, file.FileName);
            }
        }

        /// <summary>
        /// Returns false with a message when the file is missing or opening throws. Extensions are
        /// compared in lower case, so ".DOCX" also takes the Word branch.
        /// </summary>
        protected bool OpenFullFile(string path)
        {
            if (File.Exists(path))
            {
                try
                {
                    string ext = Path.GetExtension(path).ToLower();
                    if (ext == ".doc" || ext == ".docx")
                    {
                        // Word documents are tagged with custom properties: matter id and number
                        // (0 and an empty string when Parent is not a Matter), the current user,
                        // the instance name and a JCMustUpdateDocSource flag of true, and the
                        // window is then made visible.
                        var wordDoc = WordApplicationHelper.OpenDocument(path, false);
                        if (wordDoc != null)
                        {
                            var context = Parent.Context;
                            int matId = 0;
                            string matnumber = "";
                            if (Parent is Matter)
                            {
                                matId = Parent.Id;
                                matnumber = (Parent as Matter).Number;
                            }
                            string user = context.GetCurrentUserLogin().UserName;

                            WordPropertiesHelper.SetCustomProperties("JCDocMatterID", wordDoc, matId.ToString());
                            WordPropertiesHelper.SetCustomProperties("JCUserName", wordDoc, user);
                            WordPropertiesHelper.SetCustomProperties("JCInstance", wordDoc, JCPathHelper.GetInstanceFromContext(context));
                            WordPropertiesHelper.SetCustomProperties("JCMustUpdateDocSource", wordDoc, true.ToString());
                            WordPropertiesHelper.SetCustomProperties("JCDocMatterNumber", wordDoc, matnumber);
                            wordDoc.ActiveWindow.Visible = true;
                            return true;
                        }
                    }
                    // Reached for any other extension, and also for Word files when OpenDocument
                    // returns null; the path is handed to Process.Start.
                    System.Diagnostics.Process.Start(path);
                    return true;
                }
                catch (Exception ex)
                {
                    JCMsgBox.ShowError(ex.Message);
                    return false;
                }
            }
            else
            {
                JCMsgBox.ShowError(BUIStrings.TxtFileNotFound);
                return false;
            }
        }

        /// <summary>
        /// A path that does not exist counts as deleted and returns true. Any exception while
        /// deleting shows ErrFileDelete and returns false.
        /// </summary>
        protected bool DeleteFullFile(string path)
        {
            if (File.Exists(path))
            {
                try
                {
                    if (Mapping == null)
                    {
                        string rootPath = "";
                        // When this root folder does not exist, the file is left in place and the
                        // method still returns true.
                        rootPath = JCPathHelper.GetJcDocumentPathFromContext(Parent.Context);
                        if (Directory.Exists(rootPath))
                        {
                            string trashFolder = Path.Combine(rootPath, "_Corbeille");
                            if (!Directory.Exists(trashFolder))
                            {
                                try
                                {
                                    Directory.CreateDirectory(trashFolder);
                                }
                                catch
                                {
                                    return false;
                                }
                            }
                            // Mirrors the file's folder below the root inside "_Corbeille": with
                            // root "C:\Root" and path "C:\Root\M1\Mail\a.doc", the folder
                            // "C:\Root\M1\Mail" minus "C:\Root\" gives "M1\Mail", so the file goes
                            // to "C:\Root\_Corbeille\M1\Mail\a.doc". This relies on path lying
                            // under the root.
                            string trashPathDir = Path.Combine(trashFolder, Path.GetDirectoryName(path).Remove(0, rootPath.Length + 1));
                            string trashPath = Path.Combine(trashPathDir, Path.GetFileName(path));
                            if (Directory.Exists(trashPathDir))
                            {
                                // A file already in that place is deleted first, so the later
                                // delete of a file with the same path replaces the earlier one.
                                if (File.Exists(trashPath))
                                {
                                    File.Delete(trashPath);
                                }
                            }
                            else
                            {
                                Directory.CreateDirectory(trashPathDir);
                            }
                            File.Move(path, trashPath);
                        }
                    }
                    else
                    {
                        // With a mapping, the file goes to the recycle bin through the Visual
                        // Basic file API, with all of its dialogs shown.
                        FileSystem.DeleteFile(path, UIOption.AllDialogs, RecycleOption.SendToRecycleBin);
                    }
                }
                catch (Exception ex)
                {
                    JCMsgBox.ShowError(string.Format(BUIStrings.ErrFileDelete, ex.Message));
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// The view is bound to this storage, so its JaltetroStorage resolves paths under this
        /// BasePath; data may be null.
        /// </summary>
        public JaltetroDocumentView CreateDocumentModel(JaltetroDoc data, string FileName)
        {
            JaltetroDocumentView model = new JaltetroPhysicalDocumentView(data, this, Parent.Context);
            UpdateDocumentModel(model, FileName);
            return model;
        }

        /// <summary>
        /// FileName must be a full path starting with BasePath. The prefix and any leading
        /// separators are removed, then the rest is split at the last separator: with BasePath
        /// "C:\Root\M1", "C:\Root\M1\A\B\x.pdf" gives Folder "A\B" and FileName "x.pdf", and
        /// "C:\Root\M1\x.pdf" gives Folder "".
        /// </summary>
        public void UpdateDocumentModel(JaltetroDocumentView model, string FileName)
        {
            int basePathLength = BasePath.Length;
            var localfilepath = FileName.Substring(basePathLength);
            localfilepath = localfilepath.TrimStart(Path.DirectorySeparatorChar);
            int index = localfilepath.LastIndexOf(Path.DirectorySeparatorChar);
            if (index > 0)
            {
                model.Folder = localfilepath.Substring(0, index);
                model.FileName = localfilepath.Substring(index + 1);
            }
            else
            {
                model.Folder = "";
                model.FileName = localfilepath;
            }
            // File details are read only when the file exists, so a path that is gone keeps the
            // model's earlier type, date and size.
            if (File.Exists(FileName))
            {
                try
                {
                    FileInfo fileInfo = new FileInfo(FileName);
                    string fileType = FileHelper.GetFileType(FileName);
                    // The type from FileHelper is preferred and the extension is the fallback; if
                    // reading fails the date is cleared and the size set to 0.
                    model.FileType = string.IsNullOrEmpty(fileType) ? fileInfo.Extension : fileType;
                    model.FileDate = fileInfo.LastWriteTime;
                    model.FileSize = fileInfo.Length;
                }
                catch
                {
                    model.FileDate = null;
                    model.FileSize = 0;
                }
            }
        }

        /// <summary>
        /// Needs m_LockDocuments and m_Documents from AttachDocumentsCollection. Returns the listed
        /// models whose full path equals fileName by ordinal, case-sensitive comparison. When none
        /// match, a temporary model with default data is returned instead if
        /// BTJaltetro.RefreshExistingDoc finds a record with an Id above 0; that model is not added
        /// to the list.
        /// </summary>
        protected List<JaltetroDocumentView> GetExistingModels(string fileName)
        {
            List<JaltetroDocumentView> models = null;
            lock (m_LockDocuments)
            {
                models = m_Documents.Where(x => { return (x.JaltetroStorage is JaltetroPhysicalStorage) && ((JaltetroPhysicalStorage)x.JaltetroStorage).GetFullFileName(x) == fileName; }).ToList();
                if (!models.Any())
                {
                    JaltetroDocumentView tmpModel = CreateDocumentModel(null, fileName);
                    tmpModel.CreateDefaultData();
                    if (BTJaltetro.RefreshExistingDoc(tmpModel.Data).Id > 0)
                    {
                        models.Add(tmpModel);
                    }
                }
            }
            return models;
        }

        /// <summary>
        /// Returns true when the copy or move completed and false after showing the exception
        /// message.
        /// </summary>
        protected bool PasteFile(string source, string destination, bool isCut, ref bool? overwrite)
        {
            try
            {
                if (File.Exists(destination))
                {
                    string message = destination + Environment.NewLine + BUIStrings.TxtFileAlreadyExists + Environment.NewLine + Environment.NewLine + BUIStrings.TxtConfirmReplaceFile;
                    // The prompt offers the same answer for all, and overwrite carries that answer
                    // back to Paste and PasteDirectory.
                    if (JCMsgBox.ShowYesNo(ref overwrite, message, MessageBoxYesNoAction.YesNo, BUIStrings.TxtCommandAddFile, UIStrings.TxtSameAnswerToAll) == MessageBoxResult.Yes)
                    {
                        if (isCut)
                        {
                            // For a cut, the copy overwrites the target before the source is
                            // deleted; a failed delete is ignored and leaves the source in place.
                            File.Copy(source, destination, true);
                            try { File.Delete(source); }
                            catch { }
                        }
                        else
                        {
                            File.Copy(source, destination, true);
                        }
                    }
                    else
                    {
                        // When the user declines, the file goes to the name
                        // FileHelper.GetUniqueName returns instead of replacing the existing one.
                        destination = FileHelper.GetUniqueName(destination, false);
                        if (isCut)
                        {
                            File.Move(source, destination);
                        }
                        else
                        {
                            File.Copy(source, destination, true);
                        }
                    }
                }
                else
                {
                    // Missing parent folders of the destination are created first.
                    FileInfo fi = new FileInfo(destination);
                    if (!Directory.Exists(fi.DirectoryName))
                    {
                        Directory.CreateDirectory(fi.DirectoryName);
                    }
                    if (isCut)
                    {
                        File.Move(source, destination);
                    }
                    else
                    {
                        File.Copy(source, destination, true);
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                JCMsgBox.ShowError(ex.Message);
            }
            return false;
        }
        /// <summary>
        /// Recreates the folder tree at destination, with subfolders handled before the files of
        /// each level and the overwrite answer shared across the whole tree. For a cut, the source
        /// folder is removed only after its content has been handled; Directory.Delete without
        /// recursion fails on a folder that still has entries, and that failure is ignored, so
        /// anything left behind keeps the folder. It returns true even when single files fail.
        /// </summary>
        protected bool PasteDirectory(string source, string destination, bool isCut, ref bool? overwrite)
        {
            if (!Directory.Exists(destination))
            {
                Directory.CreateDirectory(destination);
            }
            foreach (var item in Directory.EnumerateDirectories(source))
            {
                string tmpSource = Path.GetFileName(item);
                PasteDirectory(item, Path.Combine(destination, tmpSource), isCut, ref overwrite);
            }
            foreach (var item in Directory.EnumerateFiles(source))
            {
                string tmpSource = Path.GetFileName(item);
                string tmpdest = Path.Combine(destination, tmpSource);
                PasteFile(item, tmpdest, isCut, ref overwrite);
            }
            if (isCut)
            {
                try { Directory.Delete(source); }
                catch { }
            }

            return true;
        }

        /// <summary>
        /// Watches the whole tree under BasePath for file and folder names, size and last write.
        /// FileSystemWatcher raises these events on thread-pool threads, which is why the handlers
        /// take watcherLock and the caller's lock.
        /// </summary>
        protected void AttachWatcher()
        {
            DetachWatcher();
            m_Watcher = new FileSystemWatcher();
            m_Watcher.Path = BasePath;

            m_Watcher.NotifyFilter = NotifyFilters.FileName | NotifyFilters.DirectoryName
                | NotifyFilters.Size |
                NotifyFilters.LastWrite;
            m_Watcher.IncludeSubdirectories = true;

            m_Watcher.Changed += new FileSystemEventHandler(m_Watcher_Changed);
            m_Watcher.Created += new FileSystemEventHandler(m_Watcher_Created);
            m_Watcher.Deleted += new FileSystemEventHandler(m_Watcher_Deleted);
            m_Watcher.Renamed += new RenamedEventHandler(m_Watcher_Renamed);
            m_Watcher.Error += new ErrorEventHandler(m_Watcher_Error);
            m_Watcher.EnableRaisingEvents = true;
        }

        /// <summary>
        /// Events are turned off before the handlers are removed and the watcher disposed. Removing
        /// freshly created delegates works because delegates compare equal when target and method
        /// match.
        /// </summary>
        protected void DetachWatcher()
        {
            if (m_Watcher != null)
            {
                m_Watcher.EnableRaisingEvents = false;
                m_Watcher.Changed -= new FileSystemEventHandler(m_Watcher_Changed);
                m_Watcher.Created -= new FileSystemEventHandler(m_Watcher_Created);
                m_Watcher.Deleted -= new FileSystemEventHandler(m_Watcher_Deleted);
                m_Watcher.Renamed -= new RenamedEventHandler(m_Watcher_Renamed);
                m_Watcher.Error -= new ErrorEventHandler(m_Watcher_Error);
                m_Watcher.Dispose();
            }
            m_Watcher = null;
        }

        /// <summary>
        /// Watcher errors, such as an overflowing internal buffer, are ignored, and the list is not
        /// rescanned afterwards.
        /// </summary>
        private void m_Watcher_Error(object sender, ErrorEventArgs e)
        {
        }

        /// <summary>
        /// Only a rename that turns an invalid name into a valid one for an existing file is
        /// handled here. Folder renames and renames between two names that are both valid or both
        /// invalid leave the list as it is, and any exception is swallowed.
        /// </summary>
        private void m_Watcher_Renamed(object sender, RenamedEventArgs e)
        {
            if (e.ChangeType == WatcherChangeTypes.Renamed)
            {
                lock (watcherLock)
                {
                    try
                    {
                        if (!Directory.Exists(e.FullPath)
                            && !BTJaltetro.IsValidPhysicalFileName(e.OldFullPath)
                            && BTJaltetro.IsValidPhysicalFileName(e.FullPath)
                            && File.Exists(e.FullPath)
                            )
                        {
                            // A path that is already known only has its date, type and size
                            // refreshed from a fresh model; an unknown one is added, and its
                            // reference date is filled in the background.
                            List<JaltetroDocumentView> models = GetExistingModels(e.FullPath);
                            if (!models.Any())
                            {
                                JaltetroDocumentView model = CreateDocumentModel(null, e.FullPath);
                                TryCheckReferenceDate(model);
                                lock (m_LockDocuments)
                                {
                                    m_Documents.Add(model);
                                }
                            }
                            else
                            {
                                JaltetroDocumentView tmpModel = CreateDocumentModel(null, e.FullPath);
                                foreach (JaltetroDocumentView model in models)
                                {
                                    model.FileDate = tmpModel.FileDate;
                                    model.FileType = tmpModel.FileType;
                                    model.FileSize = tmpModel.FileSize;
                                }
                            }
                        }
                    }
                    catch { }
                }
            }
        }

        /// <summary>
        /// A deleted path can no longer be checked on disk, so it is first treated as a file; when
        /// no model matches, it is treated as a folder.
        /// </summary>
        private void m_Watcher_Deleted(object sender, FileSystemEventArgs e)
        {
            if (e.ChangeType == WatcherChangeTypes.Deleted)
            {
                lock (watcherLock)
                {
                    List<JaltetroDocumentView> models = GetExistingModels(e.FullPath);
                    if (models.Any())
                    {
                        lock (m_LockDocuments)
                        {
                            foreach (JaltetroDocumentView model in models)
                            {
                                m_Documents.Remove(model);
                            }
                        }
                    }
                    else
                    {
                        // The placeholder child makes UpdateDocumentModel give the deleted
                        // folder's relative path as Folder, and the trailing separator stops "A"
                        // from matching "AB". For a deleted "C:\Root\M1\A", models with Folder "A"
                        // or "A\B" give "A\" and "A\B\" and match the prefix "A\", while Folder
                        // "AB" gives "AB\" and does not.
                        JaltetroDocumentView tmpModel = CreateDocumentModel(null, Path.Combine(e.FullPath, "FilePlaceholder"));
                        tmpModel.Folder = tmpModel.Folder + Path.DirectorySeparatorChar;
                        List<JaltetroDocumentView> modelstodelete = null;
                        lock (m_LockDocuments)
                        {
                            modelstodelete = m_Documents.Where(x => { return (x.Folder + Path.DirectorySeparatorChar).StartsWith(tmpModel.Folder, StringComparison.OrdinalIgnoreCase); })
                                .ToList();
                        }
                        // Only models whose file is really gone are removed, so a matching file
                        // that still exists stays listed.
                        foreach (JaltetroDocumentView model in modelstodelete)
                        {
                            if (!File.Exists(GetFullFileName(model)))
                            {
                                lock (m_LockDocuments)
                                {
                                    m_Documents.Remove(model);
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Handling of new ".tmp" files is deferred by 2000 ms, and the file is checked again at
        /// that point; other files are handled at once on the watcher's thread.
        /// </summary>
        private void m_Watcher_Created(object sender, FileSystemEventArgs e)
        {
            if (e.ChangeType == WatcherChangeTypes.Created)
            {
                if (Path.GetExtension(e.FullPath).ToLower() == ".tmp")
                {
                    Task.Factory.Delay(2000).ContinueWith((t) => { do_Watcher_Created(e); });
                }
                else
                {
                    do_Watcher_Created(e);
                }
            }
        }

        private void do_Watcher_Created(FileSystemEventArgs e)
        {
            if (e.ChangeType == WatcherChangeTypes.Created)
            {
                lock (watcherLock)
                {
                    // The file is checked again because it may be gone after the delay, and
                    // IsValidPhysicalFile applies the same filter as the initial scan.
                    if (File.Exists(e.FullPath)
                        && BTJaltetro.IsValidPhysicalFile(new FileInfo(e.FullPath)))
                    {
                        List<JaltetroDocumentView> models = GetExistingModels(e.FullPath);
                        if (!models.Any())
                        {
                            JaltetroDocumentView model = CreateDocumentModel(null, e.FullPath);
                            TryCheckReferenceDate(model);
                            lock (m_LockDocuments)
                            {
                                m_Documents.Add(model);
                            }
                        }
                        else
                        {
                            JaltetroDocumentView tmpModel = CreateDocumentModel(null, e.FullPath);
                            foreach (JaltetroDocumentView model in models)
                            {
                                model.FileDate = tmpModel.FileDate;
                                model.FileType = tmpModel.FileType;
                                model.FileSize = tmpModel.FileSize;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Refreshes the date, type and size of a changed file. When several listed models share
        /// the path, the extras are removed and only the first is kept and updated.
        /// </summary>
        private void m_Watcher_Changed(object sender, FileSystemEventArgs e)
        {
            if (e.ChangeType == WatcherChangeTypes.Changed)
            {
                lock (watcherLock)
                {
                    if (File.Exists(e.FullPath))
                    {
                        List<JaltetroDocumentView> models = GetExistingModels(e.FullPath);
                        if (models.Any())
                        {
                            if (models.Count > 1)
                            {
                                lock (m_LockDocuments)
                                {
                                    foreach (JaltetroDocumentView model in models.Skip(1))
                                    {
                                        m_Documents.Remove(model);
                                    }
                                }
                            }
                            JaltetroDocumentView tmpModel = CreateDocumentModel(null, e.FullPath);
                            JaltetroDocumentView model1 = models.First();
                            model1.FileDate = tmpModel.FileDate;
                            model1.FileType = tmpModel.FileType;
                            model1.FileSize = tmpModel.FileSize;
                        }
                    }
                }
            }
        }
        #endregion
    }
}
