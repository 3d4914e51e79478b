/*
 * Holds two static helpers for Jaltetro documents. One creates the default folder tree of a matter
 * type on disk under a base path. The other imports a batch of external documents into one matter
 * after a write-permission check, and gathers the failures into a single error message.
 */
using OBVATO.Core;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;
using OBVATO.Utilities;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace OBVATO.Business.UI
{
    public static class JaltetroHelper
    {
        public static void CreateDefaultFolders(Context context, string basePath, int matterTypeId)
        {
            // A null flat dictionary means there is nothing to create, so the method returns
            // before touching the disk.
            var folders = BTJaltetro.GetDefaultFolders(context, matterTypeId).GetFlatDictionaryItems();
            if (folders == null)
                return;

            //NOTE:Since the default folder can be chosen at any level in the hierarchy, this function creates folders with orphan children
            foreach (var folder in folders.Values)
            {
                // A folder is skipped only when it has a nonzero parent id but no loaded Parent;
                // root folders, with a null or zero parent id, are always created.
                if (folder.ParentId.HasValue)
                {
                    if (folder.ParentId.Value != 0 && folder.Parent == null)
                        continue;
                }

                // PathValue is joined under basePath, and CreateDirectory also builds any missing
                // intermediate directories.
                string folderPath = Path.Combine(basePath, folder.PathValue);
                if (!(Directory.Exists(folderPath)))
                    Directory.CreateDirectory(folderPath);
            }
        }

        public static void CreateJaltetroDocFromExternalJaltetroDocs(Context context, ExternalJaltetroDocCollection externalJaltetroDocs, int matterId)
        {
            if (externalJaltetroDocs != null && externalJaltetroDocs.Any())
            {
                // Write permission on the document feature is needed before any document is
                // imported.
                if (!Singleton<PermissionManager>.Instance.HasAccess(OBVATO.Classes.FeatureIds.DocumentCRUDFeature, BTFeaturePermission.Actions.Write, context))
                {
                    JCMsgBox.ShowError(UIStrings.InvalidReadRights);
                    return;
                }

                List<string> ErrorList = new List<string>();
                // The same two dictionaries go to every import call, so state gathered while
                // importing one document is visible to the next ones.
                Dictionary<int, Matter> matterDictionary = new Dictionary<int, Matter>();
                Dictionary<int, JaltetroFolder> folderDictionary = new Dictionary<int, JaltetroFolder>();
                foreach (ExternalJaltetroDoc externalJaltetroDoc in externalJaltetroDocs)
                {
                    try
                    {
                        // Every document is forced onto the target matter, whatever matter it
                        // carried before.
                        externalJaltetroDoc.MatterId = matterId;
                        BTExternalJaltetro.DoImportJaltetroDocDesktop(externalJaltetroDoc, matterDictionary, folderDictionary);
                    }
                    catch (Exception ex)
                    {
                        // A failing document does not stop the loop; its message is kept, and all
                        // messages are shown together at the end.
                        ErrorList.Add(ex.Message);
                    }
                }
                if (ErrorList.Count > 0)
                    JCMsgBox.ShowError(string.Format(CoreStrings.ErrExternalJaltetroDocConvertion, BTMisc.FormatErrorMsg(ErrorList, "      • ")), BUIStrings.ExternalJaltetroDocsManagement);
            }
        }
    }
}
