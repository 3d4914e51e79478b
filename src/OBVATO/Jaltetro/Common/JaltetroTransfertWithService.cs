/*
 * Carries out file transfers by delegating to JaltetroTransfertServiceHelper, with a modal
 * JaltetroTransfertWindow shown for uploads and downloads. Each public transfer method builds the
 * window and starts its Do* worker as a task from the window's Loaded event, passing the window as
 * the IJCProgress sink. It closes the window from the task's continuation and returns what the
 * worker stored in a captured local. The move variants ask the service to move the file and fall
 * back to a full transfer when the service rejects that operation. Batch methods pair documents
 * with paths by index and return the failures; deletes run directly without a window.
 */
namespace OBVATO.Jaltetro.Common
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.ServiceModel;
    using OBVATO.Core.DataObjects;
    using OBVATO.Core.Types;
    using OBVATO.Core.UI;
    using OBVATO.Utilities;

    /// <summary>
    /// Remote Transfert methods through a remote access service.
    /// </summary>
    internal class JaltetroTransfertWithService : IJaltetroTransfert
    {
        #region IJaltetroTransfert Methods

        /// <summary>The method first construct a file transfert window, then upload the given file.</summary>
        /// <param name="doc">The file to upload</param>
        /// <param name="filename">The path of the file to upload</param>
        /// <returns>True when successful</returns>
        public bool UploadFile(JaltetroDoc doc, string filename)
        {
            // Nullable so it can stay unset until the worker assigns it inside the lambda.
            bool? result = null;
            JaltetroTransfertWindow wnd = new JaltetroTransfertWindow(true);

            wnd.Loaded += (x, y) =>
            {
                // Starting the work from Loaded means the window already exists when it begins
                // receiving progress updates.
                var t = JCUIDispatcher.ExecuteTask(() => result = DoUploadFile(doc, filename, wnd));
                JCUIDispatcher.ContinueWithUI(t, () => wnd.DialogResult = true);
            };

            // ShowDialog blocks until the window closes, which this method triggers from the
            // task's continuation by setting DialogResult.
            wnd.ShowDialog();
            return result.Value;
        }

        public IEnumerable<string> UploadFiles(IEnumerable<JaltetroDoc> docs, IEnumerable<string> filenames, Action<JaltetroDoc> OnSingleUpload = null)
        {
            IEnumerable<string> failedUploads = null;
            JaltetroTransfertWindow wnd = new JaltetroTransfertWindow(true);

            wnd.Loaded += (x, y) =>
            {
                // The ToList calls run inside the task, so lazy sequences are enumerated there;
                // lists give the Count and index access the worker needs to pair documents with
                // paths.
                var t = JCUIDispatcher.ExecuteTask(() => failedUploads = DoUploadFiles(docs.ToList(), filenames.ToList(), wnd, OnSingleUpload));
                JCUIDispatcher.ContinueWithUI(t, () => wnd.DialogResult = true);
            };

            wnd.ShowDialog();
            return failedUploads;
        }

        private bool DoUploadFile(JaltetroDoc doc, string filename, IJCProgress progress)
        {
            // The document's current key is passed to the helper, and the bare file name serves as
            // the progress label; a null or empty returned key means the upload failed.
            var newKey = JaltetroTransfertServiceHelper.UploadFile(doc.Context, filename, doc.PhysicalKey, progress, Path.GetFileName(filename));

            if (!string.IsNullOrEmpty(newKey))
            {
                doc.PhysicalKey = newKey;
                doc.Size = (int)(new FileInfo(filename).Length);
                return true;
            }

            return false;
        }

        private bool DoUploadOrMoveFile(JaltetroDoc doc, string filename, IJCProgress progress)
        {
            // The size is read before the move because the local path is the move's source.
            var size = (int)(new FileInfo(filename).Length);
            var newKey = "";
            try
            {
                // Arguments are context, source, destination, progress and label; here the local
                // file is the source and the remote key the destination.
                newKey = JaltetroTransfertServiceHelper.MoveRemoteFile(doc.Context, filename, doc.PhysicalKey, progress, Path.GetFileName(filename));
                if (!string.IsNullOrEmpty(newKey))
                {
                    doc.PhysicalKey = newKey;
                    doc.Size = size;
                    return true;
                }
                return false;
            }
            catch (ActionNotSupportedException)
            {
                return DoUploadFile(doc, filename, progress);
            }
        }

        private List<string> DoUploadFiles(List<JaltetroDoc> docs, List<string> filenames, IJCProgress progress, Action<JaltetroDoc> OnSingleUpload = null)
        {
            var failedUploads = new List<string>();

            // When the counts differ, nothing is transferred and the empty list is returned; for
            // example 3 documents with 2 paths gives no uploads and no failures.
            if (docs.Count == filenames.Count)
            {
                for (int i = 0; i < docs.Count; i++)
                {
                    var doc = docs[i];
                    var filename = filenames[i];
                    // i is zero-based, so the second of three files passes 1 and 3 to the format
                    // string.
                    var msg = string.Format(UIStrings.TxtMultipleProgress, i, filenames.Count, System.IO.Path.GetFileName(filename));
                    // An empty existing key is passed, unlike DoUploadFile, which passes the
                    // document's key.
                    var newKey = JaltetroTransfertServiceHelper.UploadFile(doc.Context, filename, "", progress, msg);

                    if (!string.IsNullOrEmpty(newKey))
                    {
                        // Captured before Save, so the rollback below depends on the state before
                        // saving.
                        var inserting = doc.IsNew;
                        if (inserting)
                        {
                            // The creation time is set only for new records; the modification time
                            // is refreshed for every record.
                            doc.FileCreation = File.GetCreationTime(filename);
                        }

                        doc.FileModification = File.GetLastWriteTime(filename);
                        doc.PhysicalKey = newKey;
                        doc.Size = (int)(new FileInfo(filename).Length);
                        var success = (doc.Save() == Status.NoError);

                        // For a new record, a failed save removes the uploaded file through
                        // DeleteFile using newKey, then clears the key and lists the path. For a
                        // record that was not new, a failed save is neither rolled back nor
                        // listed, and the callback is skipped.
                        if (!success && inserting)
                        {
                            DeleteFile(doc);
                            doc.PhysicalKey = "";
                            failedUploads.Add(filename);
                        }

                        if (OnSingleUpload != null && success)
                        {
                            OnSingleUpload(doc);
                        }
                    }
                    else
                        failedUploads.Add(filename);
                }
            }

            return failedUploads;
        }

        public bool DownloadFile(JaltetroDoc doc, string filename)
        {
            bool? result = null;
            JaltetroTransfertWindow wnd = new JaltetroTransfertWindow(false);

            wnd.Loaded += (x, y) =>
            {
                var t = JCUIDispatcher.ExecuteTask(() => result = DoDownloadFile(doc, filename, wnd));
                JCUIDispatcher.ContinueWithUI(t, () => wnd.DialogResult = true);
            };

            wnd.ShowDialog();
            return result.Value;
        }

        public IEnumerable<JaltetroDoc> DownloadFiles(IEnumerable<JaltetroDoc> docs, IEnumerable<string> filenames, Action<JaltetroDoc, string> OnSingleDownload = null)
        {
            IEnumerable<JaltetroDoc> failedDownloads = null;
            JaltetroTransfertWindow wnd = new JaltetroTransfertWindow(false);

            wnd.Loaded += (x, y) =>
            {
                var t = JCUIDispatcher.ExecuteTask(() => failedDownloads = DoDownloadFiles(docs.ToList(), filenames.ToList(), wnd, OnSingleDownload));
                JCUIDispatcher.ContinueWithUI(t, () => wnd.DialogResult = true);
            };

            wnd.ShowDialog();
            return failedDownloads;
        }

        /// <summary>
        /// The document's key names the remote source, and filename is the local destination.
        /// </summary>
        public bool DoDownloadFile(JaltetroDoc doc, string filename, IJCProgress progress)
        {
            return JaltetroTransfertServiceHelper.DownloadFile(doc.Context, filename, doc.PhysicalKey, progress, Path.GetFileName(filename));
        }

        public bool DoDownloadOrMoveFile(JaltetroDoc doc, string filename, IJCProgress progress)
        {
            try
            {
                // Source and destination are swapped compared with the upload move; a non-empty
                // returned string counts as success.
                return !string.IsNullOrEmpty(JaltetroTransfertServiceHelper.MoveRemoteFile(doc.Context, doc.PhysicalKey, filename, progress, Path.GetFileName(filename)));
            }
            catch (ActionNotSupportedException)
            {
                return DoDownloadFile(doc, filename, progress);
            }
        }

        /// <summary>
        /// Mirrors DoUploadFiles, but the failures are returned as documents rather than paths, and
        /// no document fields change; a count mismatch likewise returns an empty list.
        /// </summary>
        public List<JaltetroDoc> DoDownloadFiles(List<JaltetroDoc> docs, List<string> filenames, IJCProgress progress, Action<JaltetroDoc, string> OnSingleDownload = null)
        {
            var failedDownloads = new List<JaltetroDoc>();

            if (docs.Count == filenames.Count)
            {
                for (int i = 0; i < docs.Count; i++)
                {
                    var doc = docs[i];
                    var filename = filenames[i];
                    var msg = string.Format(UIStrings.TxtMultipleProgress, i, filenames.Count, System.IO.Path.GetFileName(filename));

                    if (!JaltetroTransfertServiceHelper.DownloadFile(doc.Context, filename, doc.PhysicalKey, progress, msg))
                        failedDownloads.Add(doc);
                    else if (OnSingleDownload != null)
                    {
                        OnSingleDownload(doc, filename);
                    }
                }
            }

            return failedDownloads;
        }

        public bool DeleteFile(JaltetroDoc doc)
        {
            return JaltetroTransfertServiceHelper.DeleteFile(doc.Context, doc.PhysicalKey);
        }

        /// <summary>
        /// Runs on the caller's thread with no window. Each document is tried separately, so one
        /// failure does not stop the rest; the callback runs only after a successful delete.
        /// </summary>
        public IEnumerable<JaltetroDoc> DeleteFiles(IEnumerable<JaltetroDoc> docs, Action<JaltetroDoc> OnSingleDelete = null)
        {
            var nonDeletedDocs = new List<JaltetroDoc>();
            foreach (var doc in docs)
            {
                if (!JaltetroTransfertServiceHelper.DeleteFile(doc.Context, doc.PhysicalKey))
                {
                    nonDeletedDocs.Add(doc);
                }
                else if (OnSingleDelete != null)
                {
                    OnSingleDelete(doc);
                }
            }
            return nonDeletedDocs;
        }

        /// <summary>
        /// Declare the file as uploaded, the doc instance will be upadted with new parameters
        /// </summary>
        /// <param name="doc">The file to declare</param>
        /// <param name="filename">The path of the file</param>
        /// <returns>True when sucessful</returns>
        public bool UploadOrMoveFile(JaltetroDoc doc, string filename)
        {
            bool? result = null;
            // Same modal window and task pattern as UploadFile, but the worker tries a remote move
            // first.
            JaltetroTransfertWindow wnd = new JaltetroTransfertWindow(isUpload: true);

            wnd.Loaded += (x, y) =>
            {
                var t = JCUIDispatcher.ExecuteTask(() => result = DoUploadOrMoveFile(doc, filename, wnd));
                JCUIDispatcher.ContinueWithUI(t, () => wnd.DialogResult = true);
            };

            wnd.ShowDialog();
            return result.Value;
        }

        public bool DownloadOrMoveFile(JaltetroDoc doc, string filename)
        {
            bool? result = null;
            // Download counterpart of UploadOrMoveFile; the document is not modified on this path.
            JaltetroTransfertWindow wnd = new JaltetroTransfertWindow(isUpload: false);

            wnd.Loaded += (x, y) =>
            {
                var t = JCUIDispatcher.ExecuteTask(() => result = DoDownloadOrMoveFile(doc, filename, wnd));
                JCUIDispatcher.ContinueWithUI(t, () => wnd.DialogResult = true);
            };

            wnd.ShowDialog();
            return result.Value;
        }

        #endregion IJaltetroTransfert Methods
    }
}
