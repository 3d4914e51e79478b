using System;
using System.Linq;

namespace OBVATO.Jaltetro.Common
{    
    public class JaltetroWallOperation
    {
        /// <summary>
        /// Longest stored file name allowed: a name must be shorter than this many characters.
        /// </summary>
        public const int C_MAXFILENAME = 200;

        private OBVATO.Core.DataObjects.Context m_Context;

        private bool m_Local;

        public JaltetroWallOperation(OBVATO.Core.DataObjects.Context context = null, bool local = false)
        {
            // Without a context, the current one at construction time is used and kept for the
            // object's lifetime.
            if (context != null) this.m_Context = context;
            else
                this.m_Context = OBVATO.Utilities.Singleton<OBVATO.Core.DataObjects.Contexts>.Instance.CurrentContext;
            // local is passed to every JaltetroMatterFiles created by this object.
            this.m_Local = local;
        }

        private OBVATO.Core.DataObjects.Context Context { get { return this.m_Context; } }

        /// <summary>
        /// Restore the latest file for consultation
        /// </summary>
        /// <param name="docId">The ID of the jaltetro document</param>
        /// <returns>Returns the path of the restored file</returns>
        public string RestoreConsult(int docId)
        {
            return this.RestoreConsult(this.LoadDoc(docId));
        }

        /// <summary>
        /// Restore the latest files for consultation
        /// </summary>
        /// <param name="docsId">The ID of the jaltetro documents</param>
        /// <returns>Returns the path of the restored files</returns>
        public System.Collections.Generic.List<string> RestoreConsult(System.Collections.Generic.IEnumerable<int> docsId, System.Action<OBVATO.Core.DataObjects.JaltetroDoc, string> onSingleRestore = null)
        {
            return this.RestoreConsult(this.LoadDocs(docsId), onSingleRestore);
        }

        /// <summary>
        /// Restore the latest file for consultation
        /// </summary>
        /// <param name="doc">The document</param>
        /// <returns>Returns the path of the restored file</returns>
        public string RestoreConsult(OBVATO.Core.DataObjects.JaltetroDoc doc)
        {
            return this.Restore(doc, false);
        }

        /// <summary>
        /// Restore the latest files for consultation
        /// </summary>
        /// <param name="docs">The documents</param>
        /// <returns>Returns the path of the restored files</returns>
        public System.Collections.Generic.List<string> RestoreConsult(System.Collections.Generic.IEnumerable<OBVATO.Core.DataObjects.JaltetroDoc> docs, System.Action<OBVATO.Core.DataObjects.JaltetroDoc,string> onSingleRestore = null)
        {
            return this.Restore(docs, false, onSingleRestore);
        }

        /// <summary>
        /// Restore the latest file for modification
        /// </summary>
        /// <param name="docId">The ID of the jaltetro document</param>
        /// <returns>Returns the path of the restored file</returns>
        public string RestoreModif(int docId)
        {
            return this.RestoreModif(this.LoadDoc(docId));
        }

        /// <summary>
        /// Restore the latest files for modification
        /// </summary>
        /// <param name="docsId">The ID of the jaltetro documents</param>
        /// <returns>Returns the path of the restored files</returns>
        public System.Collections.Generic.List<string> RestoreModif(System.Collections.Generic.IEnumerable<int> docsId, System.Action<OBVATO.Core.DataObjects.JaltetroDoc, string> onSingleRestore = null)
        {
            return this.RestoreModif(this.LoadDocs(docsId), onSingleRestore);
        }

        /// <summary>
        /// Restore the latest file for modification
        /// </summary>
        /// <param name="doc">The document</param>
        /// <returns>Returns the path of the restored file</returns>
        public string RestoreModif(OBVATO.Core.DataObjects.JaltetroDoc doc)
        {
            return this.Restore(doc, true);
        }

        /// <summary>
        /// Restore the latest files for modification
        /// </summary>
        /// <param name="docs">The documents</param>
        /// <returns>Returns the path of the restored files</returns>
        public System.Collections.Generic.List<string> RestoreModif(System.Collections.Generic.IEnumerable<OBVATO.Core.DataObjects.JaltetroDoc> docs, System.Action<OBVATO.Core.DataObjects.JaltetroDoc, string> onSingleRestore = null)
        {
            return this.Restore(docs, true, onSingleRestore);
        }

        /// <summary>
        /// Restore the latest file
        /// </summary>
        /// <param name="doc">The JALTETRO document</param>
        /// <param name="checkout">true to checkout and bind the document to the current user, false otherwise</param>
        /// <returns>The path of the restored file</returns>
        public string Restore(OBVATO.Core.DataObjects.JaltetroDoc doc, bool checkout)
        {
            // The method returns an empty string for a null document, a refused overwrite, a path
            // that is too long or a failed download. A non-empty value means the file was written.
            string Path = "";
            bool browse;
            bool riterate;
            string Message;
            if (doc != null)
            {
                // A document with no folder is restored directly into the matter base path.
                string subFolder = doc.Folder != null ? doc.Folder.PathValue : string.Empty; //<-- not in a directory
                JaltetroMatterFiles files = new JaltetroMatterFiles(this.LoadMatter(doc.ObjectId), this.m_Local);
                string destName = "";
                browse = false;
                riterate = false;
                Message = UIString.Txt_RestoreOriginalFolder;
                if (OBVATO.Core.UI.JCMsgBox.ShowYesNo(Message, OBVATO.Core.UI.MessageBoxYesNoAction.RestoreOriginalFolder, "", System.Windows.MessageBoxImage.Question) == System.Windows.MessageBoxResult.Yes)
                {
                    string directory = System.IO.Path.Combine(files.MatterBasePath, subFolder);
                    // The original folder is checked against the 260-character path limit before
                    // it is created. Too long a path aborts the restore, returning an empty
                    // string, rather than falling back to browsing.
                    if (directory.Length >= 260)
                    {
                        OBVATO.Core.UI.JCMsgBox.ShowError(string.Format(UIString.Err_PathTooLong, 260), "");
                        return "";
                    }
                    try
                    {
                        System.IO.Directory.CreateDirectory(directory);
                        destName = System.IO.Path.Combine(directory, doc.Name);
                    }
                    catch
                    {
                        // If the original folder cannot be created, the user is offered the folder
                        // browser instead of failing.
                        browse = true;
                    }
                }
                else
                {
                    browse = true;
                }
                System.Windows.Forms.FolderBrowserDialog browser = null;
                // This loop repeats only when the user refuses to overwrite an existing file. Each
                // pass reopens the same browser, which keeps its last selected path.
                do
                {
                    riterate = false;
                    if (browse)
                    {
                        // The folder dialog is shown through the UI dispatcher, so this method can
                        // be called from a non-UI thread. The lambda writes destName and browser
                        // back to the caller.
                        OBVATO.Utilities.Singleton<OBVATO.Utilities.JCUIDispatcher>.Instance.Current.Invoke(() =>
                        {
                            if (browser == null)
                            {
                                browser = new System.Windows.Forms.FolderBrowserDialog();
                                browser.SelectedPath = System.IO.Path.Combine(files.MatterBasePath, subFolder);
                            }
                            System.Windows.Forms.DialogResult res = browser.ShowDialog();
                            if (res == System.Windows.Forms.DialogResult.OK)
                            {
                                destName = System.IO.Path.Combine(browser.SelectedPath, doc.Name);
                            }
                        });
                    }
                    browse = false;
                    // An empty destName here means the user cancelled the browser. Nothing is
                    // downloaded and an empty path is returned.
                    if (!string.IsNullOrEmpty(destName))
                    {
                        // The final path, including the file name, must also stay below 260
                        // characters, otherwise the restore is abandoned.
                        if (destName.Length >= 260)
                        {
                            OBVATO.Core.UI.JCMsgBox.ShowError(string.Format(UIString.Err_PathTooLong, 260), "");
                            return "";
                        }
                        else if (System.IO.File.Exists(destName))
                        {
                            Message = string.Format(UIString.Txt_RestoreOverwrite, doc.Name);
                            System.Windows.MessageBoxResult yna3 = OBVATO.Core.UI.JCMsgBox.ShowYesNoCancel(Message, OBVATO.Core.UI.MessageBoxYesNoAction.YesNo, "", System.Windows.MessageBoxImage.Question);
                            if (yna3 == System.Windows.MessageBoxResult.Yes)
                            {
                                //Nothing to do -> overwrite
                            }
                            else if (yna3 == System.Windows.MessageBoxResult.No) //Choose another folder
                            {
                                riterate = true;
                                browse = true;
                            }
                            else //Cancel
                            {
                                // Cancel on the overwrite question ends the whole restore with an
                                // empty path.
                                return "";
                            }
                        }
                    }
                } while (riterate);

                if (!string.IsNullOrEmpty(destName))
                {
                    // checkout decides whether the document is locked to the current user
                    // (modification) or only read (consultation).
                    if (files.DownloadFile(doc, destName, checkout, false))
                    {
                        Path = destName;
                    }
                    else
                    {
                        try
                        {
                            // A failed download can leave an empty file behind at the destination.
                            // Only a zero-length file is removed, so an existing file with content
                            // that was not overwritten is kept. Errors during this cleanup are
                            // ignored so the error message below is still shown.
                            if (System.IO.File.Exists(destName) && new System.IO.FileInfo(destName).Length == 0)
                            {
                                System.IO.File.Delete(destName);
                            }
                        }
                        catch { }
                        OBVATO.Core.UI.JCMsgBox.ShowError(UIString.Err_Restore, "");
                    }
                }
            }
            return Path;
        }

        /// <summary>
        /// Restore the latest files
        /// </summary>
        /// <param name="docs">The JALTETRO documents</param>
        /// <param name="checkout">true to checkout and bind the document to the current user, false otherwise</param>
        /// <returns>The path of the restored files</returns>
        public System.Collections.Generic.List<string> Restore(System.Collections.Generic.IEnumerable<OBVATO.Core.DataObjects.JaltetroDoc> docs, bool checkout, System.Action<OBVATO.Core.DataObjects.JaltetroDoc, string> onSingleRestore)
        {
            bool? yna1 = null;
            bool? yna3 = null;
            System.Collections.Generic.List<string> notRestored   = new System.Collections.Generic.List<string>();
            System.Collections.Generic.List<OBVATO.Core.DataObjects.JaltetroDoc> restoreFailed = new System.Collections.Generic.List<OBVATO.Core.DataObjects.JaltetroDoc>();
            System.Collections.Generic.List<string> restored = new System.Collections.Generic.List<string>();
            System.Collections.Generic.List<OBVATO.Core.DataObjects.JaltetroDoc> toBeRestored = new System.Collections.Generic.List<OBVATO.Core.DataObjects.JaltetroDoc>();
            System.Collections.Generic.List<string> destNames = new System.Collections.Generic.List<string>();
            // files is replaced for each document, so the download below runs with the
            // JaltetroMatterFiles of the last non-null document. It stays null when docs is empty or
            // only holds nulls, and in that case no download happens.
            JaltetroMatterFiles files = null;
            string lastBrowse = "";
            foreach (var doc in docs)
            {
                if (doc != null)
                {
                    string subFolder = doc.Folder != null ? doc.Folder.PathValue : string.Empty; //<-- not in a directory
                    files = new JaltetroMatterFiles(this.LoadMatter(doc.ObjectId), this.m_Local);
                    string destName = "";
                    bool browse = false;
                    bool riterate = false;
                    string Message = UIString.Txt_RestoreOriginalFolder;
                    // yna1 carries the same-answer-to-all choice across the loop. After the user
                    // ticks it, later documents reuse the answer without asking again.
                    if (OBVATO.Core.UI.JCMsgBox.ShowYesNo(ref yna1, Message, OBVATO.Core.UI.MessageBoxYesNoAction.RestoreOriginalFolder, UIString.Txt_WallCaption, OBVATO.Core.UI.UIStrings.TxtSameAnswerToAll, System.Windows.MessageBoxImage.Question) == System.Windows.MessageBoxResult.Yes)
                    {
                        destName = System.IO.Path.Combine(files.MatterBasePath, subFolder, doc.Name);
                    }
                    else
                    {
                        // In the batch restore, only the first folder chosen by the user is
                        // remembered in lastBrowse. Later documents that answer No to the original
                        // folder go there directly without a dialog, unless an overwrite answer of
                        // No forces a new browse.
                        browse = string.IsNullOrEmpty(lastBrowse);
                        if (!browse) destName = System.IO.Path.Combine(lastBrowse, doc.Name);
                    }

                    System.Windows.Forms.FolderBrowserDialog browser = null;
                    do
                    {
                        riterate = false;
                        if (browse)
                        {
                            OBVATO.Utilities.Singleton<OBVATO.Utilities.JCUIDispatcher>.Instance.Current.Invoke(() =>
                            {
                                if (browser == null)
                                {
                                    browser = new System.Windows.Forms.FolderBrowserDialog();
                                    browser.SelectedPath = System.IO.Path.Combine(files.MatterBasePath, subFolder);
                                }
                                System.Windows.Forms.DialogResult res = browser.ShowDialog();
                                if (res == System.Windows.Forms.DialogResult.OK)
                                {
                                    destName = System.IO.Path.Combine(browser.SelectedPath, doc.Name);
                                    // lastBrowse is set only once, so picking another folder after
                                    // an overwrite conflict does not change where later documents
                                    // go.
                                    if (string.IsNullOrEmpty(lastBrowse)) lastBrowse = browser.SelectedPath;
                                }
                            });
                        }
                        browse = false;
                        if (!string.IsNullOrEmpty(destName))
                        {
                            // 260 is the classic Windows MAX_PATH limit. A path must stay below
                            // it, so length 259 is the longest accepted.
                            if (destName.Length >= 260)
                            {
                                // Paths of 260 characters or more are collected and reported
                                // together after the loop, instead of stopping the batch. The
                                // document is not queued because destName is cleared after being
                                // added. The do loop then exits because riterate is false.
                                notRestored.Add(destName);
                                destName = "";
                            }
                            else if (System.IO.File.Exists(destName))
                            {
                                Message = string.Format(UIString.Txt_RestoreOverwrite, doc.Name);
                                // yna3 likewise remembers the overwrite answer for the rest of the
                                // batch. A remembered No re-opens the folder browser for every
                                // later conflicting file.
                                System.Windows.MessageBoxResult overwriteAnswer = OBVATO.Core.UI.JCMsgBox.ShowYesNoCancel(ref yna3, Message, OBVATO.Core.UI.MessageBoxYesNoAction.YesNo, UIString.Txt_WallCaption, OBVATO.Core.UI.UIStrings.TxtSameAnswerToAll, System.Windows.MessageBoxImage.Question);
                                if (overwriteAnswer == System.Windows.MessageBoxResult.Yes)
                                {
                                    //Nothing to do -> overwrite
                                }
                                else if (overwriteAnswer == System.Windows.MessageBoxResult.No) //Choose another folder
                                {
                                    riterate = true;
                                    browse = true;
                                }
                                else //Cancel
                                {
                                    // Cancel drops only this document from the batch. The loop
                                    // continues with the next one, unlike the single restore,
                                    // where Cancel aborts.
                                    destName = "";
                                    riterate = false;
                                }
                            }
                        }
                    } while (riterate);

                    if (!string.IsNullOrEmpty(destName))
                    {
                        toBeRestored.Add(doc);
                        destNames.Add(destName);
                    }
                }
            }
            //We had one or more bad paths, inform user
            if (System.Linq.Enumerable.Any(notRestored))
            {
                OBVATO.Core.UI.JCMsgBox.ShowError(UIString.Err_PathTooLong + System.Environment.NewLine + string.Join("\n -", notRestored), "");
            }
            //We attempt to restore files
            if (files != null)
            {
                // All queued documents are downloaded in one call after every dialog has been
                // answered, so no file is written while the user is still choosing folders.
                restoreFailed = files.DownloadFiles(toBeRestored, destNames, checkout, onSingleRestore).ToList();
                // Successes are found by pairing each document with its destination at the same
                // index. This only works while both lists have the same length. If they differ,
                // nothing is reported as restored, even though the download was attempted.
                if (toBeRestored.Count == destNames.Count)
                {
                    for (int riterate = 0; riterate < toBeRestored.Count; riterate++)
                    {
                        // A null failure list leaves restored empty, so the caller sees no paths
                        // at all.
                        if (restoreFailed != null && !restoreFailed.Contains(toBeRestored[riterate]))
                        {
                            restored.Add(destNames[riterate]);
                        }
                    }
                }
                //We had the directories at least, but the file was not copied as request.
                if (restoreFailed != null && System.Linq.Enumerable.Any(restoreFailed))
                {
                    OBVATO.Core.UI.JCMsgBox.ShowError(UIString.Err_RestoreFailFiles + string.Join("\n -", restoreFailed.Select(x => x.Name)), "");
                }
            }
            return restored;
        }

        /// <summary>
        /// Unlock and save a document
        /// </summary>
        /// <param name="docId">The document ID</param>
        /// <returns>true on success, false otherwise</returns>
        public bool Unlock(int docId)
        {
            return this.Unlock(this.LoadDoc(docId));
        }

        /// <summary>
        /// Unlock and save documents
        /// </summary>
        /// <param name="docsId">The documents ID</param>
        /// <returns>Returns a list for result of unlocking</returns>
        public System.Collections.Generic.List<bool> Unlock(System.Collections.Generic.IEnumerable<int> docsId)
        {
            return this.Unlock(this.LoadDocs(docsId));
        }

        /// <summary>
        /// Unlock and save a document
        /// </summary>
        /// <param name="doc">The document</param>
        /// <returns>true on unlock succes, false otherwise</returns>
        public bool Unlock(OBVATO.Core.DataObjects.JaltetroDoc doc)
        {
            bool unlocked = false;
            if (doc != null)
            {
                if (doc.IsCheckedout)
                {
                    bool unlock = true;
                    // Unlocking a document locked by another user needs confirmation. The message
                    // names that user when the lock owner can be loaded.
                    if (doc.CheckoutUserId != this.Context.CurrentLoginId)
                    {
                        string Message = UIString.Txt_UnlockUnknown;
                        OBVATO.Core.DataObjects.UserLogin usw = doc.CheckoutUser;
                        if(usw !=null) Message = string.Format(UIString.Txt_UnlockUser, usw.UserName.Trim());
                        unlock = (OBVATO.Core.UI.JCMsgBox.ShowYesNo(Message, OBVATO.Core.UI.MessageBoxYesNoAction.Unlock, "", System.Windows.MessageBoxImage.Question) == System.Windows.MessageBoxResult.Yes);
                    
                    }
                    // For a document that is not locked, or when the user answers No, nothing is
                    // saved and false is returned.
                    if(unlock)
                    {
                        doc.IsCheckedout = false;
                        // Success means the save reported SaveOK, not merely that the flag was
                        // changed.
                        unlocked = (doc.Save() == OBVATO.Core.DataObjects.Status.SaveOK);
                    }
                }
            }
            return unlocked;
        }

        /// <summary>
        /// Unlock and save documents
        /// </summary>
        /// <param name="docs">The documents</param>
        /// <returns>Returns a list for result of unlocking</returns>
        public System.Collections.Generic.List<bool> Unlock(System.Collections.Generic.IEnumerable<OBVATO.Core.DataObjects.JaltetroDoc> docs)
        {
            System.Collections.Generic.List<bool> resultList = new System.Collections.Generic.List<bool>();
            foreach (var doc in docs)
            {
                bool unlocked = false;
                if (doc != null)
                {
                    if (doc.IsCheckedout)
                    {
                        bool unlock = true;
                        if (doc.CheckoutUserId != this.Context.CurrentLoginId)
                        {
                            string Message = UIString.Txt_UnlockUnknown;
                            OBVATO.Core.DataObjects.UserLogin usw = doc.CheckoutUser;
                            if (usw != null) Message = string.Format(UIString.Txt_UnlockUser, usw.UserName.Trim());
                            unlock = (OBVATO.Core.UI.JCMsgBox.ShowYesNo(Message, OBVATO.Core.UI.MessageBoxYesNoAction.Unlock, "", System.Windows.MessageBoxImage.Question) == System.Windows.MessageBoxResult.Yes);

                        }
                        if (unlock)
                        {
                            doc.IsCheckedout = false;
                            unlocked = (doc.Save() == OBVATO.Core.DataObjects.Status.SaveOK);
                        }
                    }
                }
                // One result per input item, in order. Null or unlocked documents yield false.
                resultList.Add(unlocked);
            }
            return resultList;
        }

        /// <summary>
        /// Delete a source file for a JALTETRO document
        /// </summary>
        /// <param name="docId">The JALTETRO document to delete</param>
        /// <returns>true on success false otherwise</returns>
        public bool Delete(int docId)
        {
            return this.Delete(this.LoadDoc(docId));
        }

        /// <summary>
        /// Delete the source files for JALTETRO document
        /// </summary>
        /// <param name="docsId">The JALTETRO documents to delete</param>
        /// <returns>Returns a list for the result of deletion</returns>
        public System.Collections.Generic.List<bool> Delete(System.Collections.Generic.IEnumerable<int> docsId, System.Action<OBVATO.Core.DataObjects.JaltetroDoc> OnSingleDelete = null)
        {
            return this.Delete(this.LoadDocs(docsId), OnSingleDelete);
        }

        /// <summary>
        /// Delete a source file for a JALTETRO document
        /// </summary>
        /// <param name="doc">The JALTETRO document to delete</param>
        /// <returns>true on success false otherwise</returns>
        public bool Delete(OBVATO.Core.DataObjects.JaltetroDoc doc)
        {
            bool deleted = false;
            if (doc != null)
            {
                JaltetroMatterFiles files = new JaltetroMatterFiles(this.LoadMatter(doc.ObjectId), this.m_Local);
                deleted = files.DeleteFile(doc);
                if (!deleted)
                {
                    // The single delete asks no confirmation. Callers must confirm before calling
                    // it.
                    OBVATO.Core.UI.JCMsgBox.ShowWarning(UIString.Err_DeleteWall, "");
                }
            }
            return deleted;
        }

        /// <summary>
        /// Delete the source files for JALTETRO document
        /// </summary>
        /// <param name="docs">The JALTETRO documents to delete</param>
        /// <returns>Returns a list for the result of deletion</returns>
        public System.Collections.Generic.List<bool> Delete(System.Collections.Generic.IEnumerable<OBVATO.Core.DataObjects.JaltetroDoc> docs, System.Action<OBVATO.Core.DataObjects.JaltetroDoc> OnSingleDelete = null)
        {
            bool? yna1 = null;
            System.Collections.Generic.List<bool> resultList = new System.Collections.Generic.List<bool>();
            foreach (var doc in docs)
            {
                bool deleted = false;
                if (doc != null)
                {
                    var Message = string.Format(UIString.Txt_DeleteWallConfirm, doc.Name);
                    // yna1 lets one answer apply to all remaining documents in this batch.
                    if (OBVATO.Core.UI.JCMsgBox.ShowYesNo(ref yna1, Message
                        , OBVATO.Core.UI.MessageBoxYesNoAction.DeleteWall, UIString.Txt_WallCaption, OBVATO.Core.UI.UIStrings.TxtSameAnswerToAll, System.Windows.MessageBoxImage.Question) == System.Windows.MessageBoxResult.Yes)
                    {
                        JaltetroMatterFiles files = new JaltetroMatterFiles(this.LoadMatter(doc.ObjectId), this.m_Local);
                        deleted = files.DeleteFile(doc);
                        if (!deleted)
                        {
                            Message = UIString.Err_DeleteWall;
                            OBVATO.Core.UI.JCMsgBox.ShowWarning(Message, "");
                        }else
                        {
                            // The callback fires only for documents actually deleted.
                            if (OnSingleDelete != null) OnSingleDelete(doc);
                        }
                    }
                }
                // Refused, null and failed documents all add false, so the list stays aligned with
                // the input.
                resultList.Add(deleted);
            }
            return resultList;
        }

        /// <summary>
        /// Secure a document. That is to say, put a background copy in the repository
        /// </summary>
        /// <param name="fullname">When in DESKTOP mode :
        ///     fullname = Full name of the file (with path) to secure in the JALTETRO
        ///     When in APP mode :
        ///     fullname = Full name of the file (with path) of the copy existing. (In Go lib)      
        /// </param>
        /// <param name="matterId">The matter Id</param>
        /// <returns>The document Id</returns>
        public int SecureSelectedDoc(ref bool? showReplaceAlert, string fullname, int matterId, string subFolder)
        {
            return this.SecureSelectedDoc(ref showReplaceAlert, fullname, this.LoadMatter(matterId), subFolder);
        }

        /// <summary>
        /// Secure a collection of documents. That is to say, put a background copy in the repository
        /// </summary>
        /// <param name="fullnames">When in DESKTOP mode :
        ///     fullname = Full name of the file (with path) to secure in the JALTETRO
        ///     When in APP mode :
        ///     fullname = Full name of the file (with path) of the copy existing. (In Go lib)      
        /// </param>
        /// <param name="matterId">The matter Id</param>
        /// <param name="OnSingleSecure">Event triggered when a file was secured in the repository</param>
        /// <returns>The document list</returns>
        public System.Collections.Generic.List<OBVATO.Core.DataObjects.BusinessObject> SecureSelectedDocs(System.Collections.Generic.List<string> fullnames, System.Collections.Generic.List<string> subfolders, int matterId, bool deleteOriginalFile = true, System.Action<OBVATO.Core.DataObjects.BusinessObject> OnSingleSecure = null)
        {
            return this.SecureSelectedDocs(fullnames, subfolders, null, this.LoadMatter(matterId), deleteOriginalFile, OnSingleSecure);
        }

        /// <summary>
        /// Secure a document. That is to say, put a background copy in the repository
        /// When in DESKTOP mode :
        ///     fullname = Full name of the file (with path) to secure in the JALTETRO
        ///     When in APP mode :
        ///     fullname = Full name of the file (with path) of the copy existing. (In Go lib)  
        /// </summary>
        /// <param name="fullname">Full name of the file (with path) to secure in the JALTETRO</param>
        /// <param name="matter">The matter</param>
        /// <param name="deleteOriginalFile">true to delete the original file from the source, false to keep it.</param>
        /// <returns>The document Id</returns>
        public int SecureSelectedDoc(ref bool? showReplaceAlert, string fullname, OBVATO.Core.DataObjects.BusinessObject matter, string subFolder, bool deleteOriginalFile = true)
        {
            int bId = 0;
            if (matter != null)
            {
                string filename = System.IO.Path.GetFileName(fullname);
                // The bare file name must be shorter than C_MAXFILENAME (200 characters). Longer
                // names are refused before any lookup.
                if (filename.Length >= JaltetroWallOperation.C_MAXFILENAME)
                {
                    OBVATO.Core.UI.JCMsgBox.ShowError(string.Format(UIString.Err_FileNameTooLong, JaltetroWallOperation.C_MAXFILENAME) + System.Environment.NewLine + filename, "");
                    return bId;
                }
                // An empty subFolder means the matter's root, stored with no folder. Otherwise the
                // repository folder is looked up or created.
                OBVATO.Core.DataObjects.JaltetroFolder folder = !string.IsNullOrEmpty(subFolder)? OBVATO.Core.BusinessTools.BTJaltetroFolder.GetOrCreateFolder(this.Context, subFolder, matter.ClassId, matter.Id, false):null;
                OBVATO.Core.DataObjects.JaltetroDoc doc = new OBVATO.Core.DataObjects.JaltetroDoc(matter.Context);
                //1 - Look if there is a file already existing with same path and name
                OBVATO.Core.Filter.Criteria criteria = new OBVATO.Core.Filter.Criteria();
                criteria.Add(new OBVATO.Core.Filter.Criterion(OBVATO.Core.DataObjects.JaltetroEntity.JaltetroDoc, OBVATO.Core.DataObjects.JaltetroDocAttributes.ObjectId, matter.Id, OBVATO.Core.Filter.Criterion.Operators.Equal));
                criteria.Add(new OBVATO.Core.Filter.Criterion(OBVATO.Core.DataObjects.JaltetroEntity.JaltetroDoc, OBVATO.Core.DataObjects.JaltetroDocAttributes.ObjectClassId, matter.ClassId, OBVATO.Core.Filter.Criterion.Operators.Equal));
                criteria.Add(new OBVATO.Core.Filter.Criterion(OBVATO.Core.DataObjects.JaltetroEntity.JaltetroDoc, OBVATO.Core.DataObjects.JaltetroDocAttributes.Name, filename, OBVATO.Core.Filter.Criterion.Operators.EqualIgnoreCase));
                if(folder != null ) criteria.Add(new OBVATO.Core.Filter.Criterion(OBVATO.Core.DataObjects.JaltetroEntity.JaltetroDoc, OBVATO.Core.DataObjects.JaltetroDocAttributes.FolderId, folder.Id, OBVATO.Core.Filter.Criterion.Operators.Equal));
                else criteria.Add(new OBVATO.Core.Filter.Criterion(OBVATO.Core.DataObjects.JaltetroEntity.JaltetroDoc, OBVATO.Core.DataObjects.JaltetroDocAttributes.FolderId, null, OBVATO.Core.Filter.Criterion.Operators.IsNull));
                criteria.Add(new OBVATO.Core.Filter.Criterion(OBVATO.Core.DataObjects.JaltetroEntity.JaltetroDoc, OBVATO.Core.DataObjects.JaltetroDocAttributes.VirtualType, "WALL", OBVATO.Core.Filter.Criterion.Operators.Equal));
                if (doc.Load(criteria) != OBVATO.Core.DataObjects.Status.LoadOK) doc = null;
                if (doc != null)
                {
                    string message = UIString.Txt_ReplaceSecured;
                    // A document locked by another user cannot be replaced. One locked by the
                    // current user gets a different replace message.
                    if (doc.IsCheckedout)
                    {
                        if (doc.CheckoutUserId != this.Context.CurrentLoginId)
                        {
                            message = UIString.Txt_LockedUnknown;
                            OBVATO.Core.DataObjects.UserLogin usw = doc.CheckoutUser;
                            if (usw != null) message = string.Format(UIString.Txt_LockedUser, usw.UserName.Trim());
                            OBVATO.Core.UI.JCMsgBox.ShowWarning(message, "");
                            return 0;
                        }
                        message = UIString.Txt_ReplaceRestored;
                    }
                    // showReplaceAlert is passed by reference, so a same-answer-to-all choice made
                    // here is carried back to the caller for the next file.
                    if (OBVATO.Core.UI.JCMsgBox.ShowYesNo(ref showReplaceAlert, message, OBVATO.Core.UI.MessageBoxYesNoAction.ReplaceDocument, UIString.Txt_WallCaption, OBVATO.Core.UI.UIStrings.TxtSameAnswerToAll, System.Windows.MessageBoxImage.Question) == System.Windows.MessageBoxResult.Yes)
                    {
                        // Replacing also releases the current user's lock and re-marks the
                        // document as a stored copy.
                        doc.IsCheckedout = false;
                        doc.IsVirtual = true;
                        doc.VirtualType = "WALL";
                        bId = this.SecureSelectedDoc(fullname, doc, deleteOriginalFile);
                    }
                    else return 0;
                }
                else
                {
                    // A new document takes the current context, not the matter's context.
                    doc = new OBVATO.Core.DataObjects.JaltetroDoc(0, this.Context); //We use the Current context
                    doc.ObjectId = matter.Id;
                    doc.ObjectClassId = matter.ClassId;
                    // filename is already a bare name, so GetFileName returns it unchanged.
                    doc.Name = System.IO.Path.GetFileName(filename);
                    doc.Folder = folder;
                    doc.IsCheckedout = false;
                    doc.IsVirtual = true;
                    doc.VirtualType = "WALL";
                    
                    bId = this.SecureSelectedDoc(fullname, doc, deleteOriginalFile);
                }
                // Any failed upload, Id 0 or below, is reported once here. Early returns above
                // skip this warning.
                if (bId <= 0)
                {
                    var message = UIString.Err_Secure;
                    OBVATO.Core.UI.JCMsgBox.ShowWarning(message, "");
                }
            }
            return bId;
        }
        /// <summary>
        /// Secure a collection of documents. That is to say, put a background copy in the repository
        /// When in DESKTOP mode :
        ///     fullname = Full name of the file (with path) to secure in the JALTETRO
        ///     When in APP mode :
        ///     fullname = Full name of the file (with path) of the copy existing. (In Go lib)  
        /// </summary>
        /// <param name="fullnames">Full names of the files (with path) to secure in the JALTETRO</param>
        /// <param name="matter">The matter</param>
        /// <param name="deleteOriginalFile">true to delete the original file from the source, false to keep it.</param>
        /// <param name="OnSingleSecure">Event triggered when a file was secured in the repository</param>
        /// <returns>The document list</returns>
        public System.Collections.Generic.List<OBVATO.Core.DataObjects.BusinessObject> SecureSelectedDocs(System.Collections.Generic.List<string> fullnames, System.Collections.Generic.List<string> subfolders, System.Collections.Generic.List<string> remoteNames, OBVATO.Core.DataObjects.BusinessObject matter, bool deleteOriginalFile = true, System.Action<OBVATO.Core.DataObjects.JaltetroDoc> OnSingleSecure = null)
        {
            bool? yna1 = null;
            if (matter == null) return new System.Collections.Generic.List<OBVATO.Core.DataObjects.BusinessObject>();
            OBVATO.Core.Utils.JCJaltetroPathBuilder builder = new OBVATO.Core.Utils.JCJaltetroPathBuilder(this.Context);
            // Used only to derive subfolders when none are given. It is computed after the early
            // return for a null matter, as is the query below.
            var matterBase = builder.GetBusinessObjectPath(matter, null);
            System.Collections.Generic.List<OBVATO.Core.DataObjects.BusinessObject> resultList = new System.Collections.Generic.List<OBVATO.Core.DataObjects.BusinessObject>();
            OBVATO.Core.DataObjects.JaltetroDocCollection existingDocs = new OBVATO.Core.DataObjects.JaltetroDocCollection(this.Context);
            OBVATO.Core.Filter.Criteria crit = new OBVATO.Core.Filter.Criteria();
            crit.Add(new OBVATO.Core.Filter.Criterion(OBVATO.Core.DataObjects.JaltetroEntity.JaltetroDoc, OBVATO.Core.DataObjects.JaltetroDocAttributes.ObjectId, matter.Id, OBVATO.Core.Filter.Criterion.Operators.Equal));
            crit.Add(new OBVATO.Core.Filter.Criterion(OBVATO.Core.DataObjects.JaltetroEntity.JaltetroDoc, OBVATO.Core.DataObjects.JaltetroDocAttributes.ObjectClassId, matter.ClassId, OBVATO.Core.Filter.Criterion.Operators.Equal));
            crit.Add(new OBVATO.Core.Filter.Criterion(OBVATO.Core.DataObjects.JaltetroEntity.JaltetroDoc, OBVATO.Core.DataObjects.JaltetroDocAttributes.VirtualType, "WALL", OBVATO.Core.Filter.Criterion.Operators.Equal));
            existingDocs.Load(crit);
            if (matter != null)
            {
                System.Collections.Generic.List<OBVATO.Core.DataObjects.JaltetroDoc> docsToSecure = new System.Collections.Generic.List<OBVATO.Core.DataObjects.JaltetroDoc>();
                System.Collections.Generic.List<string> filesToSecure = new System.Collections.Generic.List<string>();
                // fullnames, subfolders and remoteNames are read by the same index i, so any
                // non-empty subfolders or remoteNames list must be at least as long as fullnames.
                for(int i = 0;i<fullnames.Count();i++)
                {
                    var fullname = fullnames[i];
                    string file_portion = System.IO.Path.GetFileName(fullname);
                    string filename = file_portion;
                    if (remoteNames != null && System.Linq.Enumerable.Any(remoteNames))
                    {
                        // When remote names are given, they are indexed in step with fullnames and
                        // become the stored document name. The length check below still applies to
                        // the local file name, not to the remote one.
                        filename = remoteNames[i];
                    }
                    if (file_portion.Length >= JaltetroWallOperation.C_MAXFILENAME)
                    {
                        OBVATO.Core.UI.JCMsgBox.ShowError(string.Format(UIString.Err_FileNameTooLong, JaltetroWallOperation.C_MAXFILENAME) + System.Environment.NewLine + file_portion, "");
                        continue;
                    }
                    //The subfolder is independant from the filename
                    string subFolder;
                    // When no subfolders are supplied, the subfolder is derived from the file's
                    // own path relative to the matter folder. For example, with a matter base of
                    // C:\M\A (6 characters) and the file C:\M\A\Sub\x.doc, removing 7 characters
                    // (the base plus its separator) leaves Sub\x.doc. Removing the file name then
                    // leaves Sub\, and trimming the trailing separator gives Sub. This assumes
                    // every full name starts with the matter base path.
                    if (subfolders != null && System.Linq.Enumerable.Any(subfolders)) subFolder = subfolders[i];
                    else subFolder = fullname.Remove(0, matterBase.Length+1).Replace(file_portion, string.Empty).TrimEnd(System.IO.Path.DirectorySeparatorChar); 
                    OBVATO.Core.DataObjects.JaltetroFolder folder = !string.IsNullOrEmpty(subFolder) ? OBVATO.Core.BusinessTools.BTJaltetroFolder.GetOrCreateFolder(this.Context, subFolder, matter.ClassId, matter.Id, false) : null;
                    // Lookup is in the preloaded list of stored documents for this matter, so
                    // there is no query per file. The name comparison ignores case. When folder is
                    // null, folder?.Id is null, so only documents with no folder (a null FolderId)
                    // match. A root file never matches a document stored in a subfolder.
                    OBVATO.Core.DataObjects.JaltetroDoc doc = existingDocs.FirstOrDefault(x => filename.Equals(x.Name, StringComparison.OrdinalIgnoreCase) && folder?.Id == x.FolderId);
                    //1 - Look if there is a file already existing with same path and name
                    if (doc != null)
                    {
                        string message;
                        if (doc.IsCheckedout)
                        {
                            if (doc.CheckoutUserId != this.Context.CurrentLoginId)
                            {
                                message = UIString.Txt_LockedUnknown;
                                OBVATO.Core.DataObjects.UserLogin usw = doc.CheckoutUser;
                                if (usw != null) message = string.Format(UIString.Txt_LockedUser, usw.UserName.Trim());
                                OBVATO.Core.UI.JCMsgBox.ShowWarning(message, "");
                                continue;
                            }
                            message = UIString.Txt_ReplaceRestored;
                        }
                        else
                        {
                            message = UIString.Txt_ReplaceSecured;
                        }
                        if (OBVATO.Core.UI.JCMsgBox.ShowYesNo(ref yna1, message, OBVATO.Core.UI.MessageBoxYesNoAction.ReplaceDocument, UIString.Txt_WallCaption, OBVATO.Core.UI.UIStrings.TxtSameAnswerToAll, System.Windows.MessageBoxImage.Question) == System.Windows.MessageBoxResult.Yes)
                        {
                            doc.IsCheckedout = false;
                            doc.IsVirtual = true;
                            doc.VirtualType = "WALL";
                            docsToSecure.Add(doc);
                            filesToSecure.Add(fullname);
                        }
                        else continue;
                    }
                    else
                    {
                        doc = new OBVATO.Core.DataObjects.JaltetroDoc(0, this.Context); //We use the Current context
                        doc.ObjectId = matter.Id;
                        doc.ObjectClassId = matter.ClassId;
                        doc.Name = filename;
                        doc.Folder = folder;
                        doc.IsCheckedout = false;
                        doc.IsVirtual = true;
                        doc.VirtualType = "WALL";
                        docsToSecure.Add(doc);
                        filesToSecure.Add(fullname);
                    }
                }
                // The two lists built above are kept in step, one entry per document, because the
                // upload pairs docs[i] with fullnames[i]. Files that were skipped are absent from
                // both lists.
                resultList = this.SecureSelectedDocs(filesToSecure, docsToSecure, matter, deleteOriginalFile, OnSingleSecure).ToList();
            }
            return resultList;
        }

        /// <summary>
        /// Secure a document. That is to say, put a background copy in the repository
        /// </summary>
        /// <param name="fullname">Full name of the file (with path) to secure in the JALTETRO</param>
        /// <param name="doc">The virtual document to secure</param>
        /// <param name="deleteOriginalFile">true to delete the original file from the source, false to keep it.</param>
        /// <param name="allowMove">true to allow the file to be moved when the original file is deleted</param>
        /// <returns>The document Id, 0 on failure</returns>
        public int SecureSelectedDoc(string fullname, OBVATO.Core.DataObjects.JaltetroDoc doc, bool deleteOriginalFile = true, bool allowMove = false)
        {
            JaltetroMatterFiles files = new JaltetroMatterFiles(this.LoadMatter(doc.ObjectId), this.m_Local);
            // The file is moved rather than copied only when both allowMove and deleteOriginalFile
            // are true. Otherwise it is uploaded, and the source is then deleted separately if
            // requested.
            if (files.UploadFile(doc, fullname, doc.Context.CurrentLoginId, allowMove && deleteOriginalFile))
            {
                if (deleteOriginalFile)
                {
                    try
                    {
                        // Failure to delete the source is ignored. The document is already stored,
                        // so the method still reports its Id.
                        System.IO.File.Delete(fullname);
                    }
                    catch { }
                }
                // A non-zero Id is success. Callers treat any value of 0 or less as failure.
                return doc.Id;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Secure a collection of documents. That is to say, put a background copy in the repository
        /// </summary>
        /// <param name="fullnames">When in DESKTOP mode :
        ///     fullname = Full name of the file (with path) to secure in the JALTETRO
        ///     When in APP mode :
        ///     fullname = Full name of the file (with path) of the copy existing. (In Go lib)      
        /// </param>
        /// <param name="docs">Virtual documents to secure</param>
        /// <param name="matter">The selected matter</param>
        /// <param name="OnSingleSecure">Event triggered when a file was secured in the repository</param>
        /// <returns>The document list</returns>
        public System.Collections.Generic.IEnumerable<OBVATO.Core.DataObjects.BusinessObject> SecureSelectedDocs(System.Collections.Generic.List<string> fullnames, System.Collections.Generic.List<OBVATO.Core.DataObjects.JaltetroDoc> docs, OBVATO.Core.DataObjects.BusinessObject matter, bool deleteOriginalFile = true,System.Action<OBVATO.Core.DataObjects.JaltetroDoc> OnSingleSecure = null)
        {
            System.Collections.Generic.List<OBVATO.Core.DataObjects.JaltetroDoc> securedDocs =  new System.Collections.Generic.List<OBVATO.Core.DataObjects.JaltetroDoc>();
            JaltetroMatterFiles files = new JaltetroMatterFiles(matter, this.m_Local);
            System.Collections.Generic.IEnumerable<string> secureFailed = files.UploadFiles(docs, fullnames, matter.Context.CurrentLoginId,OnSingleSecure);
            // Same pairing rule as for restores: docs[i] was uploaded from fullnames[i]. A file
            // counts as secured only when its path is absent from the failure list. Only those
            // source files are deleted.
            if (docs.Count == fullnames.Count)
            {
                for (int i = 0; i < docs.Count; i++ )
                {
                    // A null failure list means no document is reported as secured and no source
                    // file is deleted.
                    if (secureFailed != null && !secureFailed.Contains(fullnames[i]))
                    {
                        if (deleteOriginalFile)
                        {
                            try
                            {
                                System.IO.File.Delete(fullnames[i]);
                            }
                            catch { }
                        }
                        securedDocs.Add(docs[i]);
                    }
                }
            }
            //We had the directories at least, but the file was not copied as request.
            if (secureFailed != null && System.Linq.Enumerable.Any(secureFailed))
            {    
                OBVATO.Core.UI.JCMsgBox.ShowError(UIString.Err_SecureFailFiles, "");
            }
            return securedDocs;
        }

        /// <summary>
        /// Secure a file selected by the user in its file system. That is to say, put a background copy in the repository
        /// </summary>
        /// <param name="matterId">The matter Id</param>
        /// <param name="subFolder">The subfolder in which document have to be secured</param>
        /// <returns>The document Id</returns>
        public int SecureOneDoc(int matterId, string subFolder = "")
        {
            return this.SecureOneDoc(this.LoadMatter(matterId), subFolder);
        }

        /// <summary>
        /// Secure a file selected by the user in its file system. That is to say, put a background copy in the repository
        /// </summary>
        /// <param name="matter">The matter</param>
        /// <param name="subFolder">The subfolder in which document have to be secured</param>
        /// <returns>The document Id</returns>
        public int SecureOneDoc(OBVATO.Core.DataObjects.BusinessObject matter, string subFolder = "")
        {
            int bId = 0;
            //The process of securing the document must have at least one document. So we start browsing right away.
            OBVATO.Core.Utils.JCJaltetroPathBuilder builder = new OBVATO.Core.Utils.JCJaltetroPathBuilder(this.Context);
            // The open dialog starts in the matter folder, or in its subfolder when one is given.
            // An empty matter path leaves the initial directory empty.
            var matterBase = builder.GetBusinessObjectPath(matter, null);
            if (!string.IsNullOrEmpty(matterBase))
            {
                if (!string.IsNullOrEmpty(subFolder)) matterBase = System.IO.Path.Combine(matterBase, subFolder);
            }
            System.Windows.Forms.OpenFileDialog ofd = new System.Windows.Forms.OpenFileDialog();
            ofd.CheckFileExists = true;
            ofd.InitialDirectory = matterBase;
            ofd.Title = UIString.Txt_SecureBrowseCaption;
            if (ofd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // A fresh null answer is used, so the replace question is always asked for this
                // one file.
                bool? yna3;
                yna3 = null;
                bId = this.SecureSelectedDoc(ref yna3, ofd.FileName, matter, subFolder);
            }
            return bId;
        }

        /// <summary>
        /// Secure a matter using the matter's folder as the base folder for JALTETRO relative paths
        /// </summary>
        /// <param name="matterId">The matter Id</param>
        /// <returns>The status of the operation</returns>
        public bool SecureMatter(int matterId)
        {
            return this.SecureMatter(this.LoadMatter(matterId));
        }

        /// <summary>
        /// Secure a matter using the matter's folder as the base folder for JALTETRO relative paths
        /// </summary>
        /// <param name="matter">The matter</param>
        /// <returns>The status of the operation</returns>
        public bool SecureMatter(OBVATO.Core.DataObjects.BusinessObject matter)
        {
            // Securing a whole matter replaces existing documents (newOnly true only skips new
            // ones? no) — it walks all subfolders, skips files already stored, and moves files
            // instead of copying them.
            return this.SecureFolder(matter, "", true, true, true);
        }

        /// <summary>
        /// Secure a matter using the given subfolder name as the base folder for JALTETRO relative paths
        /// </summary>
        /// <param name="matterId">The matter Id</param>
        /// <param name="subFolder">The sub folder</param>
        /// <param name="newOnly">Indicates if only new files should be added</param>
        /// <returns>The status of the operation</returns>
        public bool SecureFolder(int matterId, string subFolder, bool newOnly, bool recurse)
        {
            return this.SecureFolder(this.LoadMatter(matterId), subFolder, newOnly, recurse, false);
        }

        public bool SecureFolder(OBVATO.Core.DataObjects.BusinessObject matter, string subFolder, bool newOnly, bool recurse, bool allowMove = false)
        {
            bool status = false;
            int ignoredFile = 0;
            OBVATO.Core.DataObjects.JaltetroDocCollection oldDocs = new OBVATO.Core.DataObjects.JaltetroDocCollection(this.Context);
            OBVATO.Core.Filter.Criteria criteria = new OBVATO.Core.Filter.Criteria();
            criteria.Add(new OBVATO.Core.Filter.Criterion(OBVATO.Core.DataObjects.JaltetroEntity.JaltetroDoc, OBVATO.Core.DataObjects.JaltetroDocAttributes.ObjectId, matter.Id, OBVATO.Core.Filter.Criterion.Operators.Equal));
            criteria.Add(new OBVATO.Core.Filter.Criterion(OBVATO.Core.DataObjects.JaltetroEntity.JaltetroDoc, OBVATO.Core.DataObjects.JaltetroDocAttributes.ObjectClassId, matter.ClassId, OBVATO.Core.Filter.Criterion.Operators.Equal));
            criteria.Add(new OBVATO.Core.Filter.Criterion(OBVATO.Core.DataObjects.JaltetroEntity.JaltetroDoc, OBVATO.Core.DataObjects.JaltetroDocAttributes.VirtualType, "WALL", OBVATO.Core.Filter.Criterion.Operators.Equal));
            oldDocs.Load(criteria);
            OBVATO.Core.Utils.JCJaltetroPathBuilder builder = new OBVATO.Core.Utils.JCJaltetroPathBuilder(this.Context);
            var matterBase = builder.GetBusinessObjectPath(matter, null);
            if (!string.IsNullOrEmpty(matterBase))
            {
                if (!string.IsNullOrEmpty(subFolder)) matterBase = System.IO.Path.Combine(matterBase, subFolder);
                if (recurse)
                {
                    // oldDocs is loaded once for the matter and shared by the whole walk.
                    // Documents created during the walk are not added to it, so duplicate names
                    // are found only among those stored beforehand.
                    status = RecurseSecureFolder(matter, matterBase, subFolder, newOnly, ref ignoredFile, oldDocs, allowMove);
                }
                else 
                {
                    status = this.SecureOneFolder(matter, matterBase, subFolder, newOnly, ref ignoredFile, oldDocs, allowMove);
                }
            }
            else
            {
                OBVATO.Core.UI.JCMsgBox.ShowWarning(UIString.Txt_SecureNotFound, "");
                // A matter without a folder path shows a warning but counts as success, since
                // there is nothing to store.
                status = true;
            }
            if (ignoredFile > 0)
            {
                string message = "";
                // When every file succeeded, the ignored count only reflects files skipped because
                // of newOnly, so the message is informational. One file and several files get
                // different texts.
                if (status) message = (ignoredFile == 1 ? UIString.Txt_SecureMatterIgnoreOne : UIString.Txt_SecureMatterIgnoreMany);
                else
                {
                    // With allowMove, a run that had failures is still reported as successful. The
                    // error message is shown all the same.
                    if (allowMove) status = true;
                    message = UIString.Txt_SecureMatterWithError;
                }
                OBVATO.Core.UI.JCMsgBox.ShowWarning(message, "");
            }
            return status;
        }

        public bool RecurseSecureFolder(OBVATO.Core.DataObjects.BusinessObject matter, string fullPath, string subFolder, bool newOnly, ref int ignoredFile,System.Collections.Generic.IEnumerable<OBVATO.Core.DataObjects.JaltetroDoc> docs, bool allowMove)
        {
            bool status = this.SecureOneFolder(matter, fullPath, subFolder, newOnly, ref ignoredFile, docs, allowMove);
            // Without allowMove, the first folder with a failure stops the whole walk. With
            // allowMove, the walk continues and failures are counted in ignoredFile.
            if (!status && !allowMove) return status;
            foreach (string subfolder in System.IO.Directory.EnumerateDirectories(fullPath))
            {
                try
                {
                    string fullSubpath = subfolder;
                    // The relative subfolder is built by appending the child's name below fullPath
                    // to the parent's relative path. For example, the parent "" with the child
                    // C:\M\A\Sub gives "\Sub", which is trimmed to "Sub". Sub's child C:\M\A\Sub\X
                    // then gives "Sub\X".
                    string subFolderRelativePath = subFolder + "\\" + subfolder.Substring(fullPath.Length).Trim('\\');
                    subFolderRelativePath = subFolderRelativePath.Trim('\\');
                    // &= keeps status false once any subtree has failed, even when later subtrees
                    // succeed.
                    status &= RecurseSecureFolder(matter, fullSubpath, subFolderRelativePath, newOnly, ref ignoredFile, docs, allowMove);
                    if (!status && !allowMove) return status;
                }
                catch 
                {
                    if (!status && !allowMove) return status;
                }
            }
            return status;
        }
        public bool SecureOneFolder(OBVATO.Core.DataObjects.BusinessObject matter, string fullPath, string subFolder, bool newOnly, ref int ignoredFile, System.Collections.Generic.IEnumerable<OBVATO.Core.DataObjects.JaltetroDoc> docs, bool allowMove)
        {
            bool status = true;
            // Only the files directly in fullPath are handled here. Subfolders are left to
            // RecurseSecureFolder.
            foreach (string fileName in System.IO.Directory.EnumerateFiles(fullPath))
            {
                try
                {
                    // The repository folder is looked up or created for every file of the same
                    // folder, before it is known whether the file will be stored.
                    OBVATO.Core.DataObjects.JaltetroFolder folder = (!string.IsNullOrEmpty(subFolder)) ? OBVATO.Core.BusinessTools.BTJaltetroFolder.GetOrCreateFolder(this.Context, subFolder, matter.ClassId, matter.Id, false) : null;
                    string filename = System.IO.Path.GetFileName(fileName);
                    var doc = docs.FirstOrDefault(x => filename.Equals(x.Name, StringComparison.OrdinalIgnoreCase) && folder?.Id == x.FolderId);
                    if (doc != null)
                    {

                        if (!newOnly)
                        {
                            // A document locked by another user is not replaced; the warning and
                            // the failure are those of the other secure paths.
                            if (doc.IsCheckedout && doc.CheckoutUserId != this.Context.CurrentLoginId)
                            {
                                string message = UIString.Txt_LockedUnknown;
                                OBVATO.Core.DataObjects.UserLogin usw = doc.CheckoutUser;
                                if (usw != null) message = string.Format(UIString.Txt_LockedUser, usw.UserName.Trim());
                                OBVATO.Core.UI.JCMsgBox.ShowWarning(message, "");
                                status = false;
                                if (allowMove) ignoredFile += 1;
                            }
                            // The source file is always deleted after a successful upload here,
                            // because deleteOriginalFile is passed as true.
                            else if (!(this.SecureSelectedDoc(fileName, doc, true, allowMove) > 0))
                            {
                                status = false;
                                // ignoredFile counts failures only when allowMove is set. Without
                                // it, a failure just sets status to false.
                                if (allowMove) ignoredFile += 1;
                            }
                        }
                        else
                        {
                            // With newOnly, a file that already has a stored document is skipped
                            // and counted as ignored, not replaced.
                            ignoredFile += 1;
                        }
                    }
                    else
                    {
                        doc = new OBVATO.Core.DataObjects.JaltetroDoc(0, this.Context);
                        doc.ObjectId = matter.Id;
                        doc.ObjectClassId = matter.ClassId;
                        doc.Name = filename;
                        doc.Folder = folder;
                        doc.IsVirtual = true;
                        doc.VirtualType = "WALL";
                        if (!(this.SecureSelectedDoc(fileName, doc, true, allowMove) > 0))
                        {
                            status = false;
                            if (allowMove) ignoredFile += 1;
                        }
                    }
                }
                catch (System.Exception)
                {
                    // Any exception for one file marks the folder as failed, but the remaining
                    // files are still processed.
                    status = false;
                    if (allowMove) ignoredFile += 1;
                }
            }
            return status;
        }

        public bool UnSecureMatter(int matterId)
        {
            return this.UnSecureMatter(this.LoadMatter(matterId));
        }

        public bool UnSecureMatter(OBVATO.Core.DataObjects.BusinessObject matter)
        {
            bool status = true;
            OBVATO.Core.DataObjects.JaltetroDocCollection virtualDocs = new OBVATO.Core.DataObjects.JaltetroDocCollection(this.Context);
            OBVATO.Core.Filter.Criteria criteria = new OBVATO.Core.Filter.Criteria();
            criteria.Add(new OBVATO.Core.Filter.Criterion(OBVATO.Core.DataObjects.JaltetroEntity.JaltetroDoc, OBVATO.Core.DataObjects.JaltetroDocAttributes.ObjectId, matter.Id, OBVATO.Core.Filter.Criterion.Operators.Equal));
            criteria.Add(new OBVATO.Core.Filter.Criterion(OBVATO.Core.DataObjects.JaltetroEntity.JaltetroDoc, OBVATO.Core.DataObjects.JaltetroDocAttributes.ObjectClassId, matter.ClassId, OBVATO.Core.Filter.Criterion.Operators.Equal));
            criteria.Add(new OBVATO.Core.Filter.Criterion(OBVATO.Core.DataObjects.JaltetroEntity.JaltetroDoc, OBVATO.Core.DataObjects.JaltetroDocAttributes.VirtualType, "WALL", OBVATO.Core.Filter.Criterion.Operators.Equal));
            virtualDocs.Load(criteria);
            OBVATO.Core.Utils.JCJaltetroPathBuilder builder = new OBVATO.Core.Utils.JCJaltetroPathBuilder(this.Context);
            var matterBase = builder.GetBusinessObjectPath(matter, null);
            // An empty matter path is an error only when there are documents to bring back. A
            // matter with no stored documents returns true.
            if (string.IsNullOrEmpty(matterBase) && virtualDocs.Count > 0)
            {
                OBVATO.Core.UI.JCMsgBox.ShowError(UIString.Err_UnsecureInvalidPath, "");
                return false;
            }
            JaltetroMatterFiles files = new JaltetroMatterFiles(matter, this.m_Local);
            foreach (var doc in virtualDocs)
            {
                string directory = matterBase;
                if (doc.Folder != null) directory = System.IO.Path.Combine(directory, doc.Folder.PathValue);
                // Each document's folder is recreated under the matter path before the download,
                // so the original layout is restored.
                if (!System.IO.Directory.Exists(directory)) System.IO.Directory.CreateDirectory(directory);
                string destName = System.IO.Path.Combine(directory, doc.Name);
                // The stored copy is deleted only after its download succeeded, so a failed
                // download never loses the only copy. The result of the delete itself is not
                // checked.
                if (files.DownloadFile(doc, destName, false, true))
                {
                    files.DeleteFile(doc);
                }
                else
                {
                    status = false;
                }
            }
            return status;
        }

        public bool SecureLockedDoc(int docId)
        {
            return this.SecureLockedDoc(this.LoadDoc(docId));
        }

        public System.Collections.Generic.List<bool> SecureLockedDocs(System.Collections.Generic.IEnumerable<int> docsId)
        {
            return this.SecureLockedDocs(this.LoadDocs(docsId));
        }

        public bool SecureLockedDoc(OBVATO.Core.DataObjects.JaltetroDoc doc)
        {
            // Storing a locked document again only makes sense for one that was taken out for
            // editing. An unlocked document is refused with a warning.
            if (!doc.IsCheckedout)
            {//This is reverse-secure, the document must have been into the reposotory checked out
                OBVATO.Core.UI.JCMsgBox.ShowWarning(UIString.Txt_SecureUnlocked, "");
                return false;
            }
            // Only the user who holds the lock may store the document back.
            if (doc.CheckoutUserId != this.Context.CurrentLoginId)
            {
                //Warn User this document is locked by someone else
                string message = UIString.Txt_LockedUnknown;
                OBVATO.Core.DataObjects.UserLogin usw = doc.CheckoutUser;
                if (usw != null) message = string.Format(UIString.Txt_LockedUser, usw.UserName.Trim());
                OBVATO.Core.UI.JCMsgBox.ShowWarning(message, "");
                return false;
            }

            //The file exists somewhere in the file system, we attempt to find it, the rest is identical to an usual secure, except it is not a new file.
            OBVATO.Core.Utils.JCJaltetroPathBuilder builder = new OBVATO.Core.Utils.JCJaltetroPathBuilder(this.Context);
            string matterBase = builder.GetBusinessObjectPath(doc.ObjectId, doc.ObjectClassId, null);
            if (!string.IsNullOrEmpty(matterBase))
            {
                if (doc.Folder != null) matterBase = System.IO.Path.Combine(matterBase, doc.Folder.PathValue);
            }

            // result stays true when the user cancels the file dialog, so a cancel is not reported
            // as a failure.
            bool result = true;
            OBVATO.Utilities.Singleton<OBVATO.Utilities.JCUIDispatcher>.Instance.Current.Invoke(() =>
            {
                System.Windows.Forms.OpenFileDialog ofd = new System.Windows.Forms.OpenFileDialog();
                ofd.CheckFileExists = true;
                ofd.InitialDirectory = matterBase;
                ofd.Title = UIString.Txt_SecureBrowseCaption;
                if (ofd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // The lock flag is cleared on the object before the upload, so the upload
                    // saves the document as unlocked.
                    doc.IsCheckedout = false;
                    result = this.SecureSelectedDoc(ofd.FileName, doc, true) > 0;
                }
            });
            return result;
        }

        public System.Collections.Generic.List<bool> SecureLockedDocs(System.Collections.Generic.IEnumerable<OBVATO.Core.DataObjects.JaltetroDoc> docs)
        {
            System.Collections.Generic.List<bool> resultList = new System.Collections.Generic.List<bool>();
            foreach (var doc in docs)
            {
                // As in the single version, a cancelled dialog leaves this entry true.
                bool result = true;
                string message = "";
                // resultList gets exactly one entry for each document, in input order, including
                // refused ones, so callers can pair results by index.
                if (!doc.IsCheckedout)
                {//This is reverse-secure, the document must have been into the reposotory checked out
                    OBVATO.Core.UI.JCMsgBox.ShowWarning(UIString.Txt_SecureUnlocked, "");
                    resultList.Add(false);
                    continue;
                }
                if (doc.CheckoutUserId != this.Context.CurrentLoginId)
                {
                    //Warn User this document is locked by someone else
                    message = UIString.Txt_LockedUnknown;
                    OBVATO.Core.DataObjects.UserLogin usw = doc.CheckoutUser;
                    if (usw != null) message = string.Format(UIString.Txt_LockedUser, usw.UserName.Trim());
                    OBVATO.Core.UI.JCMsgBox.ShowWarning(message, "");
                    resultList.Add(false);
                    continue;
                }

                //The file exists somewhere in the file system, we attempt to find it, the rest is identical to an usual secure, except it is not a new file.
                OBVATO.Core.Utils.JCJaltetroPathBuilder builder = new OBVATO.Core.Utils.JCJaltetroPathBuilder(this.Context);
                string matterBase = builder.GetBusinessObjectPath(doc.ObjectId, doc.ObjectClassId, null);
                if (!string.IsNullOrEmpty(matterBase))
                {
                    if (doc.Folder != null) matterBase = System.IO.Path.Combine(matterBase, doc.Folder.PathValue);
                }


                OBVATO.Utilities.Singleton<OBVATO.Utilities.JCUIDispatcher>.Instance.Current.Invoke(() =>
                {

                    System.Windows.Forms.OpenFileDialog ofd = new System.Windows.Forms.OpenFileDialog();
                    ofd.CheckFileExists = true;
                    ofd.InitialDirectory = matterBase;
                    ofd.Title = UIString.Txt_SecureBrowseCaption;
                    if (ofd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        doc.IsCheckedout = false;
                        result = this.SecureSelectedDoc(ofd.FileName, doc, true) > 0;
                    }
                });
                resultList.Add(result);
            }
            return resultList;
        }

        #region private tools 
        private OBVATO.Core.DataObjects.JaltetroDoc LoadDoc(int id)
        {
            return OBVATO.Utilities.Singleton<OBVATO.Core.DataObjects.JaltetroDocCreator>.Instance.Create(id, this.Context);
        }
        private System.Collections.Generic.IEnumerable<OBVATO.Core.DataObjects.JaltetroDoc> LoadDocs(System.Collections.Generic.IEnumerable<int> ids)
        {
            OBVATO.Core.DataObjects.JaltetroDocCollection collection = new OBVATO.Core.DataObjects.JaltetroDocCollection(this.Context);
            // Duplicate Ids are removed before the IN query. The returned collection holds each
            // document once, and its order need not match the input.
            collection.Load(new OBVATO.Core.Filter.Criterion(OBVATO.Core.DataObjects.JaltetroEntity.JaltetroDoc, OBVATO.Core.DataObjects.StandardAttributes.ID, ids.Distinct().ToArray(), OBVATO.Core.Filter.Criterion.Operators.IN));
            return collection;
        }
        private OBVATO.Core.DataObjects.BusinessObject LoadMatter(int id)
        {
            return OBVATO.Utilities.Singleton<OBVATO.Core.DataObjects.MatterCreator>.Instance.Create(id, this.Context);
        }
        #endregion
    }
}
