/*
 * Static helpers for folder records. They build query criteria from search words, filters and
 * extra criteria, and use it to load folder reports as a tree, a page, an id list or a count, and
 * to sync filter options. A folder is deleted together with its whole subtree inside one storage
 * transaction. Folders are resolved and created from slash-separated paths, either scoped to an
 * owner (class id plus object id) or limited to folders without an owner. Path handling walks one
 * segment at a time, and each lookup is constrained by the id of the previous segment's folder.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Storage;
using OBVATO.Utilities;
using OBVATO.Utilities.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;

namespace OBVATO.Core.BusinessTools
{
    public class BTJaltetroFolder
    {
        /// <summary>
        /// Shared by every caller of the path-based GetOrCreateFolder in this process. It
        /// serialises threads only; exclusion across processes depends on the optional storage lock
        /// taken inside that method.
        /// </summary>
        private static object m_JaltetroFolderLock = new object();
        #region JaltetroFolder

        /// <summary>
        /// Loads the matching folders recursively as a tree. Any non-success status becomes null,
        /// so callers cannot tell why loading failed. The criteria passed on is null when no search
        /// words, filters or extra criteria were given.
        /// </summary>
        public static JaltetroFolderReport GetJaltetroFolderReportTree(Context context, SortDescriptor sortDescriptor = null, string[] searchWords = null, FilterCollection filters = null, ICriteria additionalCriteria = null)
        {
            JaltetroFolderReport obj = new JaltetroFolderReport(context);
            var criteria = BuildCriteria(searchWords, filters, additionalCriteria);
            obj.SortDescriptor = sortDescriptor;
            var status = obj.LoadRecursive(criteria);
            if (status != Status.Success)
                obj = null;
            return obj;
        }

        /// <summary>
        /// With attributes set, Query loads only those attributes; otherwise Load reads full
        /// records. Offset and limit are passed through unchanged in both cases.
        /// </summary>
        public static JaltetroFolderReport GetJaltetroFolderReportList(Context context, SortDescriptor sortDescriptor = null, string[] searchWords = null, FilterCollection filters = null, ICriteria additionalCriteria = null, Enum[] attributes = null, int limit = 0, int offset = 0)
        {
            JaltetroFolderReport obj = new JaltetroFolderReport(context);
            var criteria = BuildCriteria(searchWords, filters, additionalCriteria);
            obj.SortDescriptor = sortDescriptor;
            Status status = Status.Success;
            if (attributes != null)
            {
                status = obj.Query(attributes, criteria, offset, limit);
            }
            else
            {
                status = obj.Load(criteria, offset, limit);
            }
            if (status != Status.Success)
                obj = null;
            return obj;
        }

        public static List<int> GetJaltetroFolderReportIds(Context context, SortDescriptor sortDescriptor = null, string[] searchWords = null, FilterCollection filters = null, ICriteria additionalCriteria = null, Enum idAttribute = null)
        {
            JaltetroFolderReport obj = new JaltetroFolderReport(context);
            var criteria = BuildCriteria(searchWords, filters, additionalCriteria);
            obj.SortDescriptor = sortDescriptor;
            return obj.GetIds(null, idAttribute, null, criteria, true);
        }

        /// <summary>
        /// Builds criteria the same way as the list and tree methods, so the count matches their
        /// results for the same inputs. Sorting plays no part in a count.
        /// </summary>
        public static long GetJaltetroFolderReportCount(Context context, string[] searchWords = null, FilterCollection filters = null, ICriteria additionalCritria = null)
        {
            JaltetroFolderReport report = new JaltetroFolderReport(context);
            var criteria = BuildCriteria(searchWords, filters, additionalCritria);
            return report.QueryCount(criteria);
        }

       
        public static JaltetroFolderReportFilters CreateFilters(Context context)
        {
            JaltetroFolderReportFilters filters = new JaltetroFolderReportFilters(context);
            filters.Initialize(true);
            return filters;
        }
        /// <summary>
        /// Does nothing unless the permission manager reports that the context could have access to
        /// folders at level 1. With syncWithSearchWordsOnly left true, the filters are left out of
        /// the criteria used to compute the options. Option values then reflect only the search
        /// words and extra criteria, not the filters currently selected; passing false narrows them
        /// by the filters too.
        /// </summary>
        public static void SyncFilters(Context context, FilterCollection filters, string[] searchWords = null, ICriteria additionalCriteria = null, bool syncWithSearchWordsOnly = true)
        {
            if (Singleton<PermissionManager>.Instance.CouldHaveAccess(typeof(JaltetroFolder), 1, context))
            {
                DAJaltetroFolderReport collector = new DAJaltetroFolderReport(context.Storage);
                ICriteria criteria = BuildCriteria(searchWords, syncWithSearchWordsOnly ? null : filters, additionalCriteria);
                BTFilter.SyncFilters(collector, criteria, filters, context);
            }
        }



        /// <summary>
        /// Every part is ANDed, so a folder must match each search word, the filters and the extra
        /// criteria. For example, ["tax", " ", "draft"] with no filters gives Name Like tax AND
        /// Name Like draft, because the blank word is dropped. When nothing was added (null or
        /// all-blank words, no filters, no extra criteria), null is returned instead of an empty
        /// Criteria.
        /// </summary>
        public static Criteria BuildCriteria(string[] searchWords, FilterCollection filters, ICriteria additionalCritria)
        {
            Criteria criteria = new Criteria();
            if (searchWords != null)
            {
                foreach (var word in searchWords.Where(x => !string.IsNullOrWhiteSpace(x)))
                {
                    // Each word sits in its own nested group, so every word is a separate
                    // condition on Name.
                    Criteria innerCriteria = new Criteria();
                    innerCriteria.Add(new Criterion(JaltetroEntity.JaltetroFolder, JaltetroFolderAttributes.Name, word, Criterion.Operators.Like), Criteria.LogicalOperartors.And);
                    criteria.Add(innerCriteria, Criteria.LogicalOperartors.And);
                }
            }
            if (filters != null)
            {
                criteria.Add(filters.ToCriteria(), Criteria.LogicalOperartors.And);
            }
            if (additionalCritria != null)
            {
                criteria.Add(additionalCritria, Criteria.LogicalOperartors.And);
            }
            return criteria.IsEmpty ? null : criteria;
        }

        public static Status DeleteFolder(JaltetroFolder folder, bool deleteJaltetroDocs = false, bool canRecoverFiles = false)
        {
            Context context = folder.Context;
            // All checks and deletions run inside one storage transaction, and the lambda's status
            // becomes the method's result.
            var status = context.Storage.Transaction(() =>
            {
                Status s = Status.Success;
                // The list holds the folder itself first, then its descendants level by level, so
                // it is never empty.
                var allFolderIds = GetAllSubFolderIds(folder.Id, context);
                JaltetroDocCollection docs = new JaltetroDocCollection(context);
                if (allFolderIds.Any())
                {
                    Criteria criteria = new Criteria();
                    criteria.Add(new Criterion(JaltetroEntity.JaltetroDoc, JaltetroDocAttributes.FolderId, allFolderIds.ToArray(), Criterion.Operators.In), Criteria.LogicalOperartors.And);
                    // Only documents whose VirtualType is one of these three link types are
                    // counted. Other documents in the subtree neither block the delete nor are
                    // removed here.
                    criteria.Add(new Criterion(JaltetroEntity.JaltetroDoc, JaltetroDocAttributes.VirtualType, new string[] { JaltetroPublicLinkTypes.WEB.ToString(), JaltetroPublicLinkTypes.WEBSHARED.ToString(), JaltetroPublicLinkTypes.VDR.ToString() }, Criterion.Operators.In), Criteria.LogicalOperartors.And);
                    long docCount = docs.QueryCount(criteria);
                    if (docCount > 0)
                    {
                        if (deleteJaltetroDocs)
                        {
                            // Documents are deleted before any folder, so folders are never
                            // removed while matching documents remain.
                            s = DeleteJaltetroDocFromFolders(context, criteria, docCount, canRecoverFiles);
                            if (s != Status.Success)
                            {
                                return s;
                            }
                        }
                        else
                        {
                            // Matching documents exist but the caller did not allow their
                            // deletion, so nothing is deleted.
                            return Status.ObjectInUse;
                        }
                    }
                    // Deletes the top folder first, then its descendants in level order. The first
                    // failure stops the loop and its status is returned.
                    foreach (var folderId in allFolderIds)
                    {
                        JaltetroFolder deleteFolder = new JaltetroFolder(folderId, context);
                        s = deleteFolder.Delete();
                        if (s != Status.Success)
                            break;
                    }
                }
                return s;
            });
            return status;
        }

        /// <summary>
        /// Deletes documents one at a time, in pages of 1000 by ascending Id. The page loader
        /// ignores the offset it receives and always reads the first matches from 0. This relies on
        /// each deleted document no longer matching the filter, so the remaining ones move to the
        /// front. The first failed delete returns its status at once.
        /// </summary>
        private static Status DeleteJaltetroDocFromFolders(Context context, Criteria filter, long docCount, bool canRecoverFiles)
        {
            Status status = Status.Success;
            JaltetroDocCollection docsToDelete = new JaltetroDocCollection(context);
            foreach (var doc in EnumerableHelper.Paginate(docCount, (offset, limit) =>
            {
                docsToDelete = new JaltetroDocCollection(context);
                docsToDelete.SortDescriptor.Add(JaltetroEntity.JaltetroDoc, StandardAttributes.Id, SortOrder.Ascending, SortNullOptions.Default);
                docsToDelete.Load(filter, 0, limit);
                return docsToDelete;
            }, 1000))
            {
                status = BTJaltetro.Delete(doc, canRecoverFiles);
                if (status != Status.Success)
                {
                    return status;
                }
            }
            return status;
        }


        /// <summary>
        /// Returns folderId followed by every descendant id. For example, if folder 5 has children
        /// 7 and 8, and 8 has child 9, the result is [5, 7, 8, 9]. An id with no children, or one
        /// that does not exist, yields just [folderId].
        /// </summary>
        public static IEnumerable<int> GetAllSubFolderIds(int folderId, Context context)
        {
            List<int> allFolderIds = new List<int>();
            allFolderIds.Add(folderId);
            JaltetroFolderCollection folders = new JaltetroFolderCollection(context);
            List<int> fids = folders.GetIds(StandardAttributes.Id, new Criterion(JaltetroEntity.JaltetroFolder, HierarchicalAttributes.ParentId, folderId, Criterion.Operators.Equal), true);

            if (fids.Count > 0)
            {
                allFolderIds.AddRange(fids);
                allFolderIds.AddRange(GetAllSubFolderIds(fids, context));
            }
            return allFolderIds;
        }

        /// <summary>
        /// Runs one In query per tree level over all ids of that level, so the number of queries
        /// follows the tree depth, not the folder count. The input ids are not part of the result,
        /// and the recursion stops at the first level with no children.
        /// </summary>
        public static IEnumerable<int> GetAllSubFolderIds(IEnumerable<int> folderIds, Context context)
        {
            List<int> allFolderIds=new List<int>();
            JaltetroFolderCollection folders = new JaltetroFolderCollection(context);
            List<int> fids = folders.GetIds(StandardAttributes.Id, new Criterion(JaltetroEntity.JaltetroFolder, HierarchicalAttributes.ParentId, folderIds.ToArray(), Criterion.Operators.In), true);

            if (fids.Count > 0)
            {
                allFolderIds.AddRange(fids);
                allFolderIds.AddRange(GetAllSubFolderIds(fids, context));
            }
            return allFolderIds;
        }

        /// <summary>
        /// Item1 is the folder name, Item2 the parent path and Item3 the classification system ids.
        /// Folders are created in list order, so a parent must come before its children. The first
        /// failure returns at once, and folders saved before it stay saved. An empty list returns
        /// Success.
        /// </summary>
        public static Status CreateFolders(List<Tuple<string, string, int[]>> folders, Context context)
        {
            Status status = Status.Success;
            foreach (var folder in folders)
            {
                status = CreateFolder(folder.Item1, folder.Item2, context, folder.Item3);
                if (status != Status.Success)
                {
                    return status;
                }
            }

            return status;
        }

        /// <summary>
        /// Each folderType is looked up as a system id in the MatterTypes classification, and ids
        /// that are not found are skipped without error. A blank parentName creates a root folder.
        /// Otherwise the parent path is resolved with no owner ids, so only folders whose ObjectId
        /// is null qualify. An unknown parent returns InvalidArguments before anything is saved.
        /// </summary>
        public static Status CreateFolder(string name, string parentName, Context context, IEnumerable<int> folderTypes = null)
        {
            JaltetroFolder folder = new JaltetroFolder(context);
            folder.Name = name;
            if (folderTypes != null)
            {
                foreach (var folderType in folderTypes)
                {
                    var matterType = BTClassification.GetClassificationItemBySystemId(folderType, OBVATO.Classes.ClassificationSystemIds.MatterTypes, context);
                    if (matterType != null)
                        folder.Classifications.Add(new ClassificationItemLink(context) { ClassificationItem = matterType });
                }
            }
            if (!string.IsNullOrWhiteSpace(parentName))
            {
                //search to find the folder with parent folder path as parentName and parent folder must not have objectid
                var parent = GetFolderByName(parentName, context);
                if (parent == null)
                    return Status.InvalidArguments;
                folder.Parent = parent;
            }
            return folder.Save();
        }

        public static JaltetroFolder GetFolderByName(string name, Context context, int? objectClassId = null, int? objectId = null)
        {
            // Both slash kinds separate segments and empty pieces are dropped, so "A//B/" gives
            // ["A", "B"]. An empty or separator-only name yields no segments, and names[0] then
            // throws IndexOutOfRangeException.
            var names = name.Split(new char[] { '\\', '/' }, StringSplitOptions.RemoveEmptyEntries);

            JaltetroFolder parent = new JaltetroFolder(context);
            Criteria criteria = new Criteria();
            // The first segment must be a root folder (null ParentId) whose name matches without
            // regard to case.
            criteria.Add(new Criterion(JaltetroEntity.JaltetroFolder, JaltetroFolderAttributes.Name, names[0], Criterion.Operators.EqualIgnoreCase), Criteria.LogicalOperartors.And);
            // Owner scoping applies only when both ids are given. Otherwise only folders with a
            // null ObjectId match.
            if (objectClassId.HasValue && objectId.HasValue)
            {
                criteria.Add(new Criterion(JaltetroEntity.JaltetroFolder, JaltetroFolderAttributes.ObjectClassId, objectClassId.Value, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
                criteria.Add(new Criterion(JaltetroEntity.JaltetroFolder, JaltetroFolderAttributes.ObjectId, objectId.Value, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
            }
            else
            {
                criteria.Add(new Criterion(JaltetroEntity.JaltetroFolder, JaltetroFolderAttributes.ObjectId, null, Criterion.Operators.IsNull), Criteria.LogicalOperartors.And);
            }
            criteria.Add(new Criterion(JaltetroEntity.JaltetroFolder, HierarchicalAttributes.ParentId, null, Criterion.Operators.IsNull), Criteria.LogicalOperartors.And);
            if (parent.Load(criteria) != Status.Success)
                return null;

            // Each later segment is searched among the children of the previous match. For "A/B",
            // root A with id 10 is found first, then B with ParentId 10. Any segment not found
            // returns null.
            for (int i = 1; i < names.Length; ++i)
            {
                var parentId = parent.Id;
                parent = new JaltetroFolder(context);
                criteria = new Criteria();
                criteria.Add(new Criterion(JaltetroEntity.JaltetroFolder, JaltetroFolderAttributes.Name, names[i], Criterion.Operators.EqualIgnoreCase), Criteria.LogicalOperartors.And);
                if (objectClassId.HasValue && objectId.HasValue)
                {
                    criteria.Add(new Criterion(JaltetroEntity.JaltetroFolder, JaltetroFolderAttributes.ObjectClassId, objectClassId.Value, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
                    criteria.Add(new Criterion(JaltetroEntity.JaltetroFolder, JaltetroFolderAttributes.ObjectId, objectId.Value, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
                }
                else
                {
                    criteria.Add(new Criterion(JaltetroEntity.JaltetroFolder, JaltetroFolderAttributes.ObjectId, null, Criterion.Operators.IsNull), Criteria.LogicalOperartors.And);
                }
                criteria.Add(new Criterion(JaltetroEntity.JaltetroFolder, HierarchicalAttributes.ParentId, parentId, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
                if (parent.Load(criteria) != Status.Success)
                    return null;
            }
            return parent;
        }

        /// <summary>
        /// Walks the path from the root, reusing matching folders and creating missing ones. If the
        /// storage lock is requested and not obtained, null is returned before anything is touched.
        /// The lock name includes objectClassId and objectId, so different owners use different
        /// locks. A path with no segments returns null.
        /// </summary>
        public static JaltetroFolder GetOrCreateFolder(Context context, string fullPath, int objectClassId, int objectId, bool useDBLock = false)
        {
            lock (m_JaltetroFolderLock)
            {
                if (useDBLock && context.Storage.SetLock($"JaltetroFolderLock_{objectClassId}_{objectId}") != Status.Success)
                {
                    return null;
                }

                var names = fullPath.Split(new char[] { '\\', '/' }, StringSplitOptions.RemoveEmptyEntries);
                JaltetroFolder folder = null;
                foreach (var name in names)
                {
                    folder = GetOrCreateFolder(context, name, objectClassId, objectId, folder);

                    // A new segment is saved at once because the next segment's lookup and
                    // ParentId use this folder's Id. On a failed save null is returned, and
                    // segments saved earlier stay saved.
                    if (folder.IsNew)
                    {
                        if (folder.Save() != Status.Success)
                        {
                            return null;
                        }
                    }
                }
                return folder;
            }
        }

        /// <summary>
        /// Both ids are needed for owner scoping; otherwise only folders with a null ObjectId are
        /// loaded. The loaded folders are flattened with GetRecursiveList and ordered by PathValue.
        /// </summary>
        public static IEnumerable<JaltetroFolder> GetAvailableFolders(Context context, int? objectClassId, int? objectId = null)
        {
            JaltetroFolderCollection folders = new JaltetroFolderCollection(context);
            Criteria criteria = new Criteria();
            if (objectClassId.HasValue && objectId.HasValue)
            {
                criteria.Add(new Criterion(JaltetroEntity.JaltetroFolder, JaltetroFolderAttributes.ObjectClassId, objectClassId, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
                criteria.Add(new Criterion(JaltetroEntity.JaltetroFolder, JaltetroFolderAttributes.ObjectId, objectId, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
            }
            else
            {
                criteria.Add(new Criterion(JaltetroEntity.JaltetroFolder, JaltetroFolderAttributes.ObjectId, null, Criterion.Operators.IsNull), Criteria.LogicalOperartors.And);
            }
            folders.Load(criteria, 0, 0);
            return folders.GetRecursiveList().OrderBy(x => x.PathValue);
        }

        /// <summary>
        /// An objectClassId of 0 means no owner. Lookup then requires both owner columns to be
        /// null, and a new folder gets 0 for both. When no match exists, an unsaved folder is
        /// returned and the caller must save it. The parent must already be saved, because its Id
        /// is used both in the lookup and as ParentId.
        /// </summary>
        internal static JaltetroFolder GetOrCreateFolder(Context context, string name, int objectClassId, int objectId, JaltetroFolder parent)
        {
            JaltetroFolder folder = new JaltetroFolder(context);
            var criteria = new Criteria();
            criteria.Add(new Criterion(JaltetroEntity.JaltetroFolder, JaltetroFolderAttributes.Name, name, Criterion.Operators.EqualIgnoreCase), Criteria.LogicalOperartors.And);

            if (objectClassId != 0)
            {
                criteria.Add(new Criterion(JaltetroEntity.JaltetroFolder, JaltetroFolderAttributes.ObjectClassId, objectClassId, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
                criteria.Add(new Criterion(JaltetroEntity.JaltetroFolder, JaltetroFolderAttributes.ObjectId, objectId, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
            }
            else
            {
                criteria.Add(new Criterion(JaltetroEntity.JaltetroFolder, JaltetroFolderAttributes.ObjectClassId, null, Criterion.Operators.IsNull), Criteria.LogicalOperartors.And);
                criteria.Add(new Criterion(JaltetroEntity.JaltetroFolder, JaltetroFolderAttributes.ObjectId, null, Criterion.Operators.IsNull), Criteria.LogicalOperartors.And);
            }
            if (parent != null)
            {
                criteria.Add(new Criterion(JaltetroEntity.JaltetroFolder, HierarchicalAttributes.ParentId, parent.Id, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
            }
            else
            {
                criteria.Add(new Criterion(JaltetroEntity.JaltetroFolder, HierarchicalAttributes.ParentId, null, Criterion.Operators.IsNull), Criteria.LogicalOperartors.And);
            }

            if (folder.Load(criteria) == Status.Success)
                return folder;

            folder = new JaltetroFolder(context);
            folder.Name = name;
            if (objectClassId != 0)
            {
                folder.ObjectClassId = objectClassId;
                folder.ObjectId = objectId;
            }
            else
            {
                folder.ObjectClassId = 0;
                folder.ObjectId = 0;
            }
            if (parent != null)
            {
                folder.ParentId = parent.Id;
            }

            return folder;
        }

        /// <summary>
        /// Mirrors the matter's default folder template onto the matter. Each template folder's
        /// PathValue is fetched or created as a folder owned by the matter, and the template's role
        /// links are merged in. A null result means the path could not be created, and that folder
        /// is skipped. The status of the final Save is not checked.
        /// </summary>
        public static void CreateDefaultFolders(Context context, Matter matter)
        {
            var folders = BTJaltetro.GetDefaultFolders(context, matter);
            foreach (var folder in folders.GetRecursiveList())
            {
                //Get matter virtual folder, create if not exists
                JaltetroFolder obj = GetOrCreateFolder(context, folder.PathValue, matter.ClassId, matter.Id);
                //Apply default role object links, merge with existing roles
                if (obj != null)
                {
                    foreach (var roleObjectLink in folder.RoleObjectLinks)
                    {
                        // Merges by RoleId: a role already linked keeps its existing link and
                        // Exclude value, and only roles that are not yet linked are added.
                        if (!obj.RoleObjectLinks.Any(x => x.RoleId == roleObjectLink.RoleId))
                        {
                            obj.RoleObjectLinks.Add(new RoleObjectLink(context) { RoleId = roleObjectLink.RoleId, Exclude = roleObjectLink.Exclude });
                        }
                    }
                    obj.Save();
                }
            }
        }
        #endregion
    }
}
