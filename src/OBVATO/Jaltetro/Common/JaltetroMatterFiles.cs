/*
 * Moves a matter's documents marked "WALL" in and out of storage and keeps their metadata in step
 * with the matching "PHYSICAL" records. The constructor picks a transfer handler: a local one
 * built from the matter's context, or a service-based one. GetWallDoc finds a wall document by
 * name and folder, and the file-based overloads use it to reach the document-based ones. After a
 * successful download, the wall document's date, classifications and notes are copied onto the
 * physical record whose key is the file's path relative to the matter base path; after an upload
 * they are copied back. Both the walled-file list and the base path are cached per instance, and
 * uploads and deletes clear the list.
 */
namespace OBVATO.Jaltetro.Common {
    using OBVATO.Core.DataObjects;
    using OBVATO.Utilities.Logging;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;

    /// <summary>
    /// The jaltetro matter files.
    /// </summary>
    public class JaltetroMatterFiles {

        /// <summary>
        /// Backing field for Log, created on first access and reused afterwards.
        /// </summary>
        private Logger m_logger;

        private Logger Log {
            get {
                if (m_logger == null) {
                    m_logger = Logger.GetLogger("OBVATO.Jaltetro.JaltetroMatterFiles");
                }
                return m_logger;
            }
        }

        /// <summary>
        /// The transfert handler
        /// </summary>
        private IJaltetroTransfert m_TransfertHandler;

        /// <summary>
        /// Initializes a new instance of the <see cref="JaltetroMatterFiles" /> class.
        /// </summary>
        /// <param name="matter">The matter.</param>
        public JaltetroMatterFiles(BusinessObject matter) : this(matter, false) {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="JaltetroMatterFiles" /> class.
        /// </summary>
        /// <param name="matter">The matter.</param>
        /// <param name="local">if set to <c>true</c> [local].</param>
        public JaltetroMatterFiles(BusinessObject matter, bool local) {
            // The matter is kept for every later query; when local is true its Context must also
            // give a configuration file name and a storage database name.
            m_matter = matter;

            // Local mode hands the handler the configuration file name and the database name;
            // otherwise a service-based handler is built with no arguments.
            if (local) {
                m_TransfertHandler = new JaltetroTransfertLocal(matter.Context.Configuration.FileName, matter.Context.Storage.DbDescriptor.Name);
            } else {
                m_TransfertHandler = new JaltetroTransfertWithService();
            }
        }

        /// <summary>
        /// The cached walled files
        /// </summary>
        private List<JaltetroFile> m_WalledFiles = null;

        /// <summary>
        /// The m matter base path
        /// </summary>
        private string m_MatterBasePath = null;

        #region Check files

        /// <summary>
        /// Files the exists.
        /// </summary>
        /// <param name="file">The file.</param>
        /// <returns>System.Boolean.</returns>
        public bool FileExists(JaltetroFile file) {
            // A file on disk at FullName counts as existing without any database query.
            var result = File.Exists(file.FullName);

            if (!result) {
                // Otherwise fall back to the walled list, which loads from the database on first
                // use.
                result = FileIsWalled(file);
            }

            return result;
        }

        /// <summary>
        /// Files the is walled.
        /// </summary>
        /// <param name="file">The file.</param>
        /// <returns>System.Boolean.</returns>
        public bool FileIsWalled(JaltetroFile file) =>
            WalledFiles.Any(x => file.FileName.Equals(x.FileName, StringComparison.InvariantCultureIgnoreCase) && file.SubFolder.Equals(x.SubFolder, StringComparison.InvariantCultureIgnoreCase));

        #endregion

        #region Wall files functions

        /// <summary>
        /// Gets the wall document matching the file.
        /// </summary>
        /// <param name="file">The file.</param>
        /// <returns>JaltetroDoc.</returns>
        public JaltetroDoc GetWallDoc(JaltetroFile file) {
            // Matches on the matter's id and class id, the "WALL" virtual type and the exact file
            // name; the folder criterion is added below.
            using (var logScope = LoggerHelper.CreateMethodLogger(Log, "GetWallDoc")) {
                JaltetroDoc result = new JaltetroDoc(m_matter.Context);
                var criteria = new OBVATO.Core.Filter.Criteria();
                criteria.Add(new OBVATO.Core.Filter.Criterion(JaltetroEntity.JaltetroDoc, JaltetroDocAttributes.ObjectId, m_matter.Id));
                criteria.Add(new OBVATO.Core.Filter.Criterion(JaltetroEntity.JaltetroDoc, JaltetroDocAttributes.ObjectClassId, m_matter.ClassId));
                criteria.Add(new OBVATO.Core.Filter.Criterion(JaltetroEntity.JaltetroDoc, JaltetroDocAttributes.VirtualType, "WALL"));
                criteria.Add(new OBVATO.Core.Filter.Criterion(JaltetroEntity.JaltetroDoc, JaltetroDocAttributes.Name, file.FileName, OBVATO.Core.Filter.Criterion.Operators.Equal));
                // The folder path is that of the document's folder (FolderId), a folder of the matter; a root
                // document has none, and no document stands in a folder that does not exist.
                var folder = string.IsNullOrEmpty(file.SubFolder) ? null : OBVATO.Core.BusinessTools.BTJaltetroFolder.GetFolderByName(file.SubFolder, m_matter.Context, m_matter.ClassId, m_matter.Id);
                // A subfolder that is named but can't be found returns null without querying,
                // since no wall document can sit in it.
                if (folder == null && !string.IsNullOrEmpty(file.SubFolder))
                    return null;
                // With no folder the criterion becomes IsNull, so a file with SubFolder "" only
                // matches documents whose FolderId is null.
                criteria.Add(new OBVATO.Core.Filter.Criterion(JaltetroEntity.JaltetroDoc, JaltetroDocAttributes.FolderId, folder?.Id, folder == null ? OBVATO.Core.Filter.Criterion.Operators.IsNull : OBVATO.Core.Filter.Criterion.Operators.Equal));

                // Any status other than Success, including no match, gives null, so callers treat
                // "not found" and "load failed" alike.
                if (result.Load(criteria) == Status.Success) {
                    return result;
                }

                return null;
            }
        }

        /// <summary>
        /// Downloads the file.
        /// </summary>
        /// <param name="file">The file.</param>
        /// <param name="filename">The filename.</param>
        /// <param name="checkout">if set to <c>true</c> [checkout].</param>
        /// <returns><c>true</c> if the download succeeded, <c>false</c> otherwise.</returns>
        public bool DownloadFile(JaltetroFile file, string filename, bool checkout = false) {
            // Delegates to the document overload with allowMove false; an unknown file gives false
            // and nothing is transferred.
            var doc = GetWallDoc(file);

            if (doc != null) {
                return DownloadFile(doc, filename, checkout, false);
            }

            return false;
        }

        /// <summary>
        /// Downloads the file.
        /// </summary>
        /// <param name="doc">The document.</param>
        /// <param name="filename">The filename.</param>
        /// <param name="checkout">if set to <c>true</c> [checkout].</param>
        /// <param name="allowMove">if set to <c>true</c> [allow move].</param>
        /// <returns><c>true</c> if the download succeeded, <c>false</c> otherwise.</returns>
        public bool DownloadFile(JaltetroDoc doc, string filename, bool checkout = false, bool allowMove = false) {
            // Stays false if the handler throws, because the exception is logged and swallowed
            // below.
            var result = false;



            // The log scope is named "ExtractFile", not after this method.
            using (var logScope = LoggerHelper.CreateMethodLogger(Log, "ExtractFile")) {
                try {

                    // allowMove chooses the handler's DownloadOrMoveFile in place of a plain
                    // download.
                    if (allowMove) {
                        result = m_TransfertHandler.DownloadOrMoveFile(doc, filename);
                    } else {
                        result = m_TransfertHandler.DownloadFile(doc, filename);
                    }

                    if (result) {
                        // The local copy takes the stored creation and modification dates, and
                        // only when they are set.
                        if (doc.CreatedOn.HasValue) File.SetCreationTime(filename, doc.CreatedOn.Value);
                        if (doc.ModifiedOn.HasValue) File.SetLastWriteTime(filename, doc.ModifiedOn.Value);

                        // Checkout is recorded only after a successful transfer; the result of
                        // Save is not checked.
                        if (checkout) {
                            doc.IsCheckedout = true;
                            doc.Save();
                        }

                        // Pushes the wall document's date, classifications and notes onto its
                        // physical counterpart.
                        SetPhysicalJaltetroDoc(doc, filename);
                    }

                } catch (Exception ex) {
                    LoggerHelper.Exception(Log, ex, Logger.Level.Error);
                }
            }
            return result;

        }

        /// <summary>
        /// Downloads the files.
        /// </summary>
        /// <param name="docs">The docs.</param>
        /// <param name="filenames">The filenames.</param>
        /// <param name="checkout">if set to <c>true</c> [checkout].</param>
        /// <param name="onSingleDownload">The on single download.</param>
        /// <returns>List&lt;JaltetroDoc&gt;.</returns>
        public List<JaltetroDoc> DownloadFiles(List<JaltetroDoc> docs, List<string> filenames, bool checkout = false, Action<JaltetroDoc, string> onSingleDownload = null) {
            // Starts as a copy of all docs, so if the handler throws, every document is reported
            // back, just as unprocessed ones are.
            var result = docs != null ? new List<JaltetroDoc>(docs) : new List<JaltetroDoc>();

            using (var logScope = LoggerHelper.CreateMethodLogger(Log, "DownloadFiles")) {
                try {
                    // The handler's returned list holds the documents that were not downloaded,
                    // since the loop below works only on documents absent from it.
                    result = m_TransfertHandler.DownloadFiles(docs, filenames, onSingleDownload).ToList();

                    // Docs and filenames pair by index; if the counts differ, for example 3 docs
                    // and 2 names, the transfer still runs but no timestamps, checkout or metadata
                    // sync follow.
                    if (docs.Count == filenames.Count) {
                        for (int i = 0; i < docs.Count; i++) {
                            JaltetroDoc doc = docs[i];
                            string filename = filenames[i];

                            // A document missing from the returned list is treated as downloaded
                            // to filenames[i].
                            if (!result.Contains(doc)) {
                                if (doc.CreatedOn.HasValue) File.SetCreationTime(filename, doc.CreatedOn.Value);
                                if (doc.ModifiedOn.HasValue) File.SetLastWriteTime(filename, doc.ModifiedOn.Value);

                                if (checkout) {
                                    doc.IsCheckedout = true;
                                    doc.Save();
                                }

                                SetPhysicalJaltetroDoc(doc, filename);
                            }
                        }
                    }

                } catch (Exception ex) {
                    LoggerHelper.Exception(Log, ex, Logger.Level.Error);
                }
            }

            return result;
        }

        /// <summary>
        /// Uploads the file.
        /// </summary>
        /// <param name="file">The file.</param>
        /// <param name="filename">The filename.</param>
        /// <param name="userId">The user identifier.</param>
        /// <returns>System.Boolean.</returns>
        public bool UploadFile(JaltetroFile file, string filename, int userId) {

            // An existing wall document is reused; otherwise a new, unsaved one is built for the
            // file.
            var doc = GetWallDoc(file);

            if (doc == null) {
                // The subfolder is fetched or created under the matter; a file with no subfolder
                // goes to the root.
                var parentFolder = !string.IsNullOrEmpty(file.SubFolder) ? OBVATO.Core.BusinessTools.BTJaltetroFolder.GetOrCreateFolder(m_matter.Context, file.SubFolder, m_matter.ClassId, m_matter.Id, false) : null;

                doc = new JaltetroDoc(m_matter.Context);
                doc.ObjectId = m_matter.Id;
                doc.ObjectClassId = m_matter.ClassId;
                doc.Name = file.FileName;
                doc.Folder = parentFolder;
                doc.VirtualType = "WALL";
                doc.IsVirtual = true;
                // The new record's key, size and UTC times come from file.FullPath, not from
                // filename; FileInfo.Length throws FileNotFoundException if that path doesn't
                // exist, and this happens outside any try.
                doc.PhysicalKey = file.FullPath;

                System.IO.FileInfo fi = new FileInfo(file.FullPath);
                doc.FileCreation = fi.CreationTimeUtc;
                doc.FileModification = fi.LastWriteTimeUtc;
                doc.Size = fi.Length;
            }

            // Passes filename on as the content source, which may differ from file.FullPath.
            return UploadFile(doc, filename, userId, false);
        }

        /// <summary>
        /// Uploads the file.
        /// </summary>
        /// <param name="doc">The document.</param>
        /// <param name="filename">The filename.</param>
        /// <param name="userId">The user identifier.</param>
        /// <param name="allowMove">if set to <c>true</c> [allow move].</param>
        /// <returns><c>true</c> if successful, <c>false</c> otherwise.</returns>
        public bool UploadFile(JaltetroDoc doc, string filename, int userId, bool allowMove = false) {
            var result = false;
            using (var logScope = LoggerHelper.CreateMethodLogger(Log, "InsertFile")) {
                try {
                    // Read before the transfer and save, so the rollback below knows whether this
                    // upload created the record.
                    bool isNew = doc.IsNew;

                    if (allowMove) {
                        result = m_TransfertHandler.UploadOrMoveFile(doc, filename);
                    } else {
                        result = m_TransfertHandler.UploadFile(doc, filename);
                    }

                    if (result) {
                        if (isNew) {
                            // Only a new record takes the creation time; the modification time is
                            // refreshed on every successful upload.
                            doc.FileCreation = File.GetCreationTime(filename);
                        }
                        doc.FileModification = File.GetLastWriteTime(filename);
                        result = doc.Save() == Status.Success;

                        // If saving a new record fails, its uploaded content is deleted and
                        // PhysicalKey is cleared; the method then returns false.
                        if (!result && isNew) {
                            m_TransfertHandler.DeleteFile(doc);
                            doc.PhysicalKey = "";
                        }

                        // Runs whenever the transfer succeeded, even if the save failed, pulling
                        // metadata from the matching physical record.
                        SetWalledJaltetroDoc(doc, filename);
                    }

                } catch (Exception ex) {
                    LoggerHelper.Exception(Log, ex, Logger.Level.Error);
                }
                // Cleared after every attempt, including failures and caught exceptions, so the
                // next WalledFiles access reloads from the database.
                m_WalledFiles = null;
            }
            return result;
        }

        /// <summary>
        /// Uploads the files.
        /// </summary>
        /// <param name="docs">The documents.</param>
        /// <param name="filenames">The filenames.</param>
        /// <param name="userId">The user identifier.</param>
        /// <returns>List&lt;System.String&gt;.</returns>
        public IEnumerable<string> UploadFiles(List<JaltetroDoc> docs, List<string> filenames, int userId, Action<JaltetroDoc> OnSingleUpload = null) {
            // Stays null if the handler throws, so callers get null rather than an empty list.
            IEnumerable<string> result = null;
            using (var logScope = LoggerHelper.CreateMethodLogger(Log, "UploadFiles")) {
                try {
                    // The handler returns the filenames that failed, since the loop below syncs
                    // only names missing from the result.
                    result = m_TransfertHandler.UploadFiles(docs, filenames, OnSingleUpload);

                    // Same index pairing as DownloadFiles; with mismatched counts no metadata is
                    // synced.
                    if (docs.Count == filenames.Count) {
                        for (int i = 0; i < docs.Count; i++) {
                            JaltetroDoc doc = docs[i];
                            string filename = filenames[i];

                            if (!result.Contains(filename)) {
                                SetWalledJaltetroDoc(doc, filename);
                            }
                        }
                    }
                } catch (Exception ex) {
                    LoggerHelper.Exception(Log, ex, Logger.Level.Error);
                }
                // Reset so that newly uploaded documents appear on the next WalledFiles access.
                m_WalledFiles = null;
            }
            return result;
        }

        /// <summary>
        /// Cancels the checkout.
        /// </summary>
        /// <param name="file">The file.</param>
        /// <returns>System.Boolean.</returns>
        public bool CancelCheckout(JaltetroFile file) {
            var doc = GetWallDoc(file);

            if (doc != null) {
                return CancelCheckout(doc);
            }
            return false;
        }

        /// <summary>
        /// Cancels the checkout.
        /// </summary>
        /// <param name="doc">The document.</param>
        public bool CancelCheckout(JaltetroDoc doc) {
            bool result = false;
            using (var logScope = LoggerHelper.CreateMethodLogger(Log, "CancelCheckout")) {
                // Only the flag is cleared and saved; no content is transferred, and the return
                // value is the save's success.
                doc.IsCheckedout = false;
                result = doc.Save() == Status.Success;
            }
            return result;
        }

        /// <summary>
        /// Deletes the file.
        /// </summary>
        /// <param name="file">The file.</param>
        /// <returns>System.Boolean.</returns>
        public bool DeleteFile(JaltetroFile file) {
            var doc = GetWallDoc(file);

            if (doc != null) {
                return DeleteFile(doc);
            } else {
                return false;
            }
        }

        /// <summary>
        /// Deletes the file.
        /// </summary>
        /// <param name="doc">The document.</param>
        /// <returns><c>true</c> if successful, <c>false</c> otherwise.</returns>
        public bool DeleteFile(JaltetroDoc doc) {
            bool result = false;
            using (var logScope = LoggerHelper.CreateMethodLogger(Log, "DeleteFile")) {
                // The database record goes first; stored content is removed only if that delete
                // succeeded, and the handler's own result is ignored.
                result = doc.Delete() == Status.Success;
                if (result) {
                    m_TransfertHandler.DeleteFile(doc);
                    // The cache is reset only on success, since a failed delete leaves the walled
                    // set unchanged.
                    m_WalledFiles = null;
                }
            }
            return result;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the m matter.
        /// </summary>
        /// <value>The m matter.</value>
        private BusinessObject m_matter { get; set; }

        /// <summary>
        /// Gets the walled files.
        /// </summary>
        /// <value>The walled files.</value>
        public List<JaltetroFile> WalledFiles {
            // Builds the list once from every virtual "WALL" document of the matter; the cached
            // list itself is returned, so callers that change it change the cache.
            get {
                if (m_WalledFiles == null) {
                    m_WalledFiles = new List<JaltetroFile>();
                    var baseString = this.MatterBasePath;
                    JaltetroDocCollection docs = new JaltetroDocCollection(m_matter, StandardAttributes.Id, false, m_matter.Context);
                    OBVATO.Core.Filter.Criteria criteria = new OBVATO.Core.Filter.Criteria();
                    criteria.Add(new OBVATO.Core.Filter.Criterion(JaltetroEntity.JaltetroDoc, JaltetroDocAttributes.IsVirtual, true));
                    criteria.Add(new OBVATO.Core.Filter.Criterion(JaltetroEntity.JaltetroDoc, JaltetroDocAttributes.VirtualType, "WALL"));
                    docs.Load(criteria, 0);

                    foreach (var doc in docs) {
                        // Root documents get an empty SubFolder, so FileIsWalled's
                        // case-insensitive compare matches a file whose SubFolder is "".
                        m_WalledFiles.Add(new JaltetroFile() { MatterPath = baseString, SubFolder = doc.Folder != null ? doc.Folder.PathValue : string.Empty, FileName = doc.Name, IsBehindWall = true });
                    }
                }
                return m_WalledFiles;
            }
        }

        /// <summary>
        /// Gets the matter base path.
        /// </summary>
        /// <value>The matter base path.</value>
        public string MatterBasePath {
            get {
                // Computed once per instance; if the path builder returns null it is asked again
                // on the next access.
                if (m_MatterBasePath == null) {
                    var iPath = new OBVATO.Core.Utils.JCJaltetroPathBuilder(m_matter.Context);

                    m_MatterBasePath = iPath.GetBusinessObjectPath(m_matter);
                }

                return m_MatterBasePath;
            }
        }
        #endregion

        #region For native app

        /// <summary>
        /// Sets the physical jaltetro document meta data if the document exists.
        /// </summary>
        /// <param name="wall">The wall.</param>
        /// <param name="filename">The filename.</param>
        /// <returns>JaltetroDoc.</returns>
        private JaltetroDoc SetPhysicalJaltetroDoc(JaltetroDoc wall, string filename) {
            JaltetroDoc result = null;

            // The base path comes from the wall document's own object id and class, not from
            // m_matter.
            var biPath = new OBVATO.Core.Utils.JCJaltetroPathBuilder(wall.Context);
            string basePath = biPath.GetBusinessObjectPath(wall.ObjectId, wall.ObjectClassId);

            if (!string.IsNullOrEmpty(basePath)) {
                if (filename.StartsWith(basePath, StringComparison.OrdinalIgnoreCase)) {
                    // Strips the base path and one separator to get the relative key: for base
                    // "C:\M\12" and "C:\M\12\Sub\a.docx", rest is "Sub\a.docx"; a filename equal
                    // to the base path throws here, and the caller's try catches it.
                    string rest = filename.Substring(basePath.Length + 1);

                    var doc = new JaltetroDoc(m_matter.Context);

                    OBVATO.Core.Filter.Criteria criteria = new OBVATO.Core.Filter.Criteria();
                    criteria.Add(new OBVATO.Core.Filter.Criterion(JaltetroEntity.JaltetroDoc, JaltetroDocAttributes.ObjectId, wall.ObjectId));
                    criteria.Add(new OBVATO.Core.Filter.Criterion(JaltetroEntity.JaltetroDoc, JaltetroDocAttributes.ObjectClassId, wall.ObjectClassId));
                    criteria.Add(new OBVATO.Core.Filter.Criterion(JaltetroEntity.JaltetroDoc, JaltetroDocAttributes.VirtualType, "PHYSICAL"));
                    criteria.Add(new OBVATO.Core.Filter.Criterion(JaltetroEntity.JaltetroDoc, JaltetroDocAttributes.PhysicalKey, rest, OBVATO.Core.Filter.Criterion.Operators.Equal));

                    // An existing physical record must match the relative key exactly.
                    if (doc.Load(criteria) == Status.Success) {
                        result = doc;
                    }

                    // A new physical record is made only when the wall document carries a date,
                    // classifications or notes; it copies the wall and resets the virtual and
                    // checkout fields.
                    if (JaltetroDocHasClonableProps(wall) && result == null) {
                        result = new JaltetroDoc(wall.Context);
                        result.CopyFrom(wall);
                        result.IsVirtual = false;
                        result.VirtualType = "PHYSICAL";
                        result.PhysicalKey = rest;
                        result.IsCheckedout = false;
                        result.CheckoutTime = null;
                        result.CheckoutUserId = null;
                    }

                    // An existing physical record is overwritten even when the wall has none of
                    // these fields, which clears its date and removes all its classifications and
                    // notes.
                    if (result != null) {
                        JaltetroDocCloneProps(wall, result);
                        result.Save();
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Sets the walled jaltetro document meta data if the document exists.
        /// </summary>
        /// <param name="wall">The wall.</param>
        /// <param name="filename">The filename.</param>
        /// <returns>JaltetroDoc.</returns>
        private JaltetroDoc SetWalledJaltetroDoc(JaltetroDoc wall, string filename) {
            // Same relative-key lookup as SetPhysicalJaltetroDoc, but metadata flows from the
            // physical record to the wall document.
            JaltetroDoc result = null;

            var biPath = new OBVATO.Core.Utils.JCJaltetroPathBuilder(wall.Context);
            string basePath = biPath.GetBusinessObjectPath(wall.ObjectId, wall.ObjectClassId);

            if (!string.IsNullOrEmpty(basePath)) {
                if (filename.StartsWith(basePath, StringComparison.OrdinalIgnoreCase)) {
                    string rest = filename.Substring(basePath.Length + 1);

                    var doc = new JaltetroDoc(m_matter.Context);

                    OBVATO.Core.Filter.Criteria criteria = new OBVATO.Core.Filter.Criteria();
                    criteria.Add(new OBVATO.Core.Filter.Criterion(JaltetroEntity.JaltetroDoc, JaltetroDocAttributes.ObjectId, wall.ObjectId));
                    criteria.Add(new OBVATO.Core.Filter.Criterion(JaltetroEntity.JaltetroDoc, JaltetroDocAttributes.ObjectClassId, wall.ObjectClassId));
                    criteria.Add(new OBVATO.Core.Filter.Criterion(JaltetroEntity.JaltetroDoc, JaltetroDocAttributes.VirtualType, "PHYSICAL"));
                    criteria.Add(new OBVATO.Core.Filter.Criterion(JaltetroEntity.JaltetroDoc, JaltetroDocAttributes.PhysicalKey, rest, OBVATO.Core.Filter.Criterion.Operators.Equal));

                    if (doc.Load(criteria) == Status.Success) {
                        result = doc;
                    }
                }
            }

            // The wall document changes only when the physical record has a date, classifications
            // or notes; the wall is returned whether or not a record was found.
            if (result != null) {
                if (JaltetroDocHasClonableProps(result)) {
                    JaltetroDocCloneProps(result, wall);
                    wall.Save();
                }
            }

            return wall;
        }

        /// <summary>
        /// Gdes the document has clonable props.
        /// </summary>
        /// <param name="doc">The document.</param>
        /// <returns><c>true</c> if the document has a date, classifications or notes, <c>false</c> otherwise.</returns>
        private bool JaltetroDocHasClonableProps(JaltetroDoc doc) => doc.UserDefinedDate.HasValue || doc.Classifications.Any() || doc.Notes.Any();



        /// <summary>
        /// Gdes the document clone props.
        /// </summary>
        /// <param name="src">The source.</param>
        /// <param name="dest">The dest.</param>
        private void JaltetroDocCloneProps(JaltetroDoc src, JaltetroDoc dest) {
            // Makes dest mirror src: the date is copied as is, even when null, and the
            // classification and note sets are brought in line.
            dest.UserDefinedDate = src.UserDefinedDate;

            // Classification
            List<int> destIds = dest.Classifications.Select(x => x.ClassificationItemId).ToList();

            // destIds keeps the dest ids not yet matched; with dest {1,2} and src {2,3}, 2 is
            // struck off, a link for 3 is added, and the leftover 1 is removed below, leaving
            // {2,3}.
            foreach (var clfL in src.Classifications) {
                if (destIds.Contains(clfL.ClassificationItemId)) {
                    destIds.Remove(clfL.ClassificationItemId);
                }
                else {
                    var clf = new ClassificationItemLink(src.Context);
                    clf.ClassificationItemId = clfL.ClassificationItemId;
                    dest.Classifications.Add(clf);
                }
            }

            // Whatever src did not match is removed from dest.
            foreach (var item in destIds) {
                var dob = dest.Classifications.FirstOrDefault(x => x.ClassificationItemId == item);
                if (dob != null) dest.Classifications.Remove(dob);
            }

            // Notes
            List<string> destVals = dest.Notes.Select(x => x.Value).ToList(); ;

            // Notes match on value, ignoring case; a matched dest note keeps its own Date, while
            // an added note copies src's value and date.
            foreach (var note in src.Notes) {
                var val = destVals.FirstOrDefault(x => x.Equals(note.Value, StringComparison.OrdinalIgnoreCase));
                // An empty src value always counts as unmatched, so it is added as new, and any
                // empty dest note is then dropped as a leftover.
                if (!string.IsNullOrEmpty(val)) {
                    destVals.Remove(val);
                }
                else {
                    var n = new Note(src.Context);
                    n.Value = note.Value;
                    n.Date = note.Date;
                    dest.Notes.Add(n);
                }
            }

            // Leftover values are removed, first match first, so that dest ends with the same note
            // values as src.
            foreach (var item in destVals) {
                var itm = dest.Notes.FirstOrDefault(x => x.Value.Equals(item, StringComparison.OrdinalIgnoreCase));
                if (itm != null) dest.Notes.Remove(itm);
            }

        }

        #endregion
    }
}
