/*
 * Handles a document stored as a physical file. Default data gets a key built from folder and file
 * name, plus the mapping's class and object ids when the storage is a mapped physical storage.
 * Saving keeps the original file extension, works out a new key and owner, then runs the base save
 * together with a rename or a move to another storage inside one storage transaction. On failure
 * the id, name, key, owner, folder and storage are restored from values captured before the save.
 * On success the current file name, folder and storage become the originals for the next save.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;
using System;
using System.IO;

namespace OBVATO.Business.UI
{
    public class JaltetroPhysicalDocumentView : JaltetroDocumentView
    {
        public JaltetroPhysicalDocumentView(JaltetroDoc data, IJaltetroStorage store, Context context)
            : base(data, store, context)
        {
        }

        public override void CreateDefaultData()
        {
            base.CreateDefaultData();
            // Only a physical storage with a mapping supplies owner ids; otherwise the ids set by
            // the base stay.
            if (JaltetroStorage is JaltetroPhysicalStorage gdestorage && gdestorage.Mapping != null)
            {
                Data.ObjectClassId = gdestorage.Mapping.ClassId;
                Data.ObjectId = gdestorage.Mapping.Id;
            }

            Data.PhysicalKey = Path.Combine(Folder, FileName);
            Data.IsVirtual = false;
            Data.VirtualType = "PHYSICAL";
            Data.IsDirty = false;
        }

        protected override bool ExecuteSave(object parameter)
        {
            // With no storage chosen, the save targets the original storage.
            if (JaltetroStorage == null)
                JaltetroStorage = m_OriginalJaltetroStorage;

            if (!string.IsNullOrEmpty(m_OriginalFileName))
            {
                // Example: original "report.pdf" and FileName "report " gives "report.pdf"; a name
                // already ending in ".pdf" is left as is.
                string e = Path.GetExtension(m_OriginalFileName);
                if (!FileName.EndsWith(e))
                    FileName = FileName.Trim(' ') + e;
            }

            // Snapshot used to roll the document back if the transaction fails.
            int originalId = Data.Id;
            var originalClassId = Data.ObjectClassId;
            var originalObjectId = Data.ObjectId;
            string oldkey = Data.PhysicalKey;
            // An empty folder makes the key just the file name; otherwise folder and name are
            // joined with the platform separator.
            string newkey = string.IsNullOrWhiteSpace(Folder) ? FileName : Path.Combine(Folder, FileName);

            // A change of storage also changes the owner, taken from the mapping or else from the
            // storage's parent.
            if (JaltetroStorage != m_OriginalJaltetroStorage)
            {
                if (JaltetroStorage is JaltetroPhysicalStorage gdestorage && gdestorage.Mapping != null)
                {
                    Data.ObjectClassId = gdestorage.Mapping.ClassId;
                    Data.ObjectId = gdestorage.Mapping.Id;
                }
                else
                {
                    Data.ObjectClassId = JaltetroStorage.Parent.ClassId;
                    Data.ObjectId = JaltetroStorage.Parent.Id;
                }
            }

            if (newkey != oldkey)
            {
                Data.Name = FileName;
                Data.Folder = !string.IsNullOrEmpty(Folder) ? OBVATO.Core.BusinessTools.BTJaltetroFolder.GetOrCreateFolder(Context, Folder, Data.ObjectClassId, Data.ObjectId, false) : null;
                Data.PhysicalKey = newkey;
            }

            Status err = Data.Context.Storage.Transaction(() =>
               {
                   bool ok = base.ExecuteSave(parameter);
                   if (ok)
                   {
                       // Same storage with a new key renames the file. A different storage has the
                       // original storage move the file, using a temporary view that carries the
                       // target storage, folder and name.
                       if ((JaltetroStorage == m_OriginalJaltetroStorage) && (newkey != oldkey))
                       {
                           ok = (JaltetroStorage as JaltetroPhysicalStorage).Rename(oldkey, newkey);
                       }
                       else if (JaltetroStorage != m_OriginalJaltetroStorage)
                       {
                           JaltetroDocumentView view = new JaltetroDocumentView(Data, JaltetroStorage, Context) { Folder = Folder, FileName = FileName };
                           ok = (m_OriginalJaltetroStorage as JaltetroPhysicalStorage).ChangeFileStorage(oldkey, view);
                       }
                   }

                   // Any false result becomes UnknownError, so the transaction reports failure.
                   return ok ? Status.OK : Status.UnknownError;
               }, false, false);

            if (err != Status.OK)
            {
                Data.Id = originalId;
                // A document that had no id before the save counts as new again.
                Data.IsNew = (originalId == 0);
                Data.Name = m_OriginalFileName;
                Data.PhysicalKey = oldkey;
                Data.ObjectClassId = originalClassId;
                Data.ObjectId = originalObjectId;
                Data.Folder = !string.IsNullOrEmpty(m_OriginalFolder) ? OBVATO.Core.BusinessTools.BTJaltetroFolder.GetOrCreateFolder(Context, m_OriginalFolder, Data.ObjectClassId, Data.ObjectId, false) : null;
                JaltetroStorage = m_OriginalJaltetroStorage;
                FileName = m_OriginalFileName;
                Folder = m_OriginalFolder;
            }
            else
            {
                m_OriginalFileName = FileName;
                m_OriginalFolder = Folder;
                m_OriginalJaltetroStorage = JaltetroStorage;
            }

            // The dirty flag is recomputed after both success and failure.
            UpdateIsDirty();

            return err == Status.OK;
        }
    }
}
