/*
 * Extends a document view so that saving a virtual wall document can also rename it or move it to
 * another folder. Save keeps the original file extension, then compares the view's name and folder
 * with those stored on the wall. It runs the base save and, if either changed, the wall's own save
 * inside one storage transaction. On failure the wall is reloaded and the view fields are restored
 * from it; on success they become the new originals. Default data is marked as a virtual "WALL"
 * and takes its class and id from the storage mapping when one exists.
 */
using System;
using OBVATO.Core.DataObjects;
using System.IO;
using OBVATO.Core.Storage;
using OBVATO.Core.Tools;
using static OBVATO.Core.Storage.DbStorage;
using OBVATO.Core.BusinessTools;

namespace OBVATO.Business.UI
{
    public class JaltetroWallDocumentView : JaltetroDocumentView
    {
        public JaltetroWallDocumentView(JaltetroDoc data, IJaltetroStorage store, OBVATO.Core.DataObjects.Context context)
            : base(data, store, context)
        {
        }

        // ✅ Override Save to handle both metadata and file save
        protected override bool ExecuteSave(object parameter)
        {
            if (!string.IsNullOrEmpty(m_OriginalFileName))
            {
                var ext = Path.GetExtension(m_OriginalFileName);

                // Example: with original "plan.pdf", a typed "plan " becomes "plan.pdf", while
                // "plan.pdf" is left unchanged.
                if (!FileName.EndsWith(ext))
                {
                    FileName = FileName.Trim(' ') + ext;
                }
            }


            var wall = Data;

            var oldname = wall.Name;
            // A missing folder counts as an empty string, so it matches an empty Folder in the
            // view.
            var oldFolder = wall.Folder != null ? wall.Folder.PathValue : string.Empty;

            var newname = FileName;
            var newfolder = Folder;

            if (oldname != newname || oldFolder != newfolder)
            {
                Data.Name = newname;
                wall.Name = newname;
                // An empty folder path clears the folder instead of creating one.
                wall.Folder = !string.IsNullOrEmpty(newfolder) ? BTJaltetroFolder.GetOrCreateFolder(Context, newfolder, wall.ObjectClassId, wall.ObjectId, false) : null;
            }

            var res = Data.Context.Storage.Transaction(new MethodInTransaction(() =>
            {
                var doSave = base.ExecuteSave(parameter);

                if (doSave)
                {
                    if (oldname != newname || oldFolder != newfolder)
                    {
                        // Any false result returns Error, so the whole transaction reports
                        // failure.
                        doSave = wall.Save() == Status.NoError;
                    }
                }

                return doSave ? Status.NoError : Status.Error;
            }), false, false);

            if (res != Status.NoError)
            {
                // Reloading undoes the in-memory rename and keeps the view fields in step with the
                // stored values.
                wall.Refresh();
                Data.Name = wall.Name;
                FileName = wall.Name;
                Folder = wall.Folder != null ? wall.Folder.PathValue : string.Empty;
            }
            else
            {
                m_OriginalFileName = FileName;
                m_OriginalFolder = Folder;
            }

            UpdateIsDirty();

            return res == Status.NoError;
        }


        public override void CreateDefaultData()
        {
            base.CreateDefaultData();

            if (JaltetroStorage is JaltetroPhysicalStorage && ((JaltetroPhysicalStorage)JaltetroStorage).Mapping != null)
            {
                Data.ObjectClassId = ((JaltetroPhysicalStorage)JaltetroStorage).Mapping.ClassId;
                Data.ObjectId = ((JaltetroPhysicalStorage)JaltetroStorage).Mapping.Id;
            }

            Data.PhysicalKey = Path.Combine(Folder, FileName);
            Data.IsVirtual = true;
            Data.VirtualType = "WALL";

            // Reset after the defaults are filled in, so a new document starts as not dirty.
            Data.IsDirty = false;
        }
    }
}
