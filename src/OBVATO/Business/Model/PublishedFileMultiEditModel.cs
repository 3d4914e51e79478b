/*
 * Edits the login permissions of a set of published files in one pass. InitializeFilePermissions
 * reads the files' existing permissions and turns them into one FilePermissionMultiEditModel row
 * per login actor, plus one row for files that have no permission at all. IsValid and Save each
 * rebuild per-file edit models through SetPublishedFileEditModels, which replays every row's
 * change onto a per-file list of (actor id, login name) pairs and then syncs each file's
 * permissions to that list. GetErrorMessage reads the edit models left by the last IsValid, Save
 * or Delete call, so it returns empty text before any of them has run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Business.Model
{
    public class PublishedFileMultiEditModel : JCBaseModel
    {
        /// <summary>
        /// Null until SetPublishedFileEditModels or Delete runs. Each of those calls replaces it
        /// with edit models built from freshly loaded files.
        /// </summary>
        private PublishedFileEditCollectionModel m_PublisehdFileEdits;
        private Context m_Context;
        private int[] m_PublishedFileIds;

        public PublishedFileMultiEditModel(Context context, int[] publishedFileIds)
        {
            m_Context = context;
            m_PublishedFileIds = publishedFileIds;
        }

        #region Properties

        public int[] PublishedFileIds
        {
            get { return m_PublishedFileIds; }
        }

        public Context Context
        {
            get { return m_Context; }
        }

        private ObservableItemCollection<FilePermissionMultiEditModel> m_FilePermissions;

        /// <summary>
        /// Created lazily, so reading it never yields null.
        /// </summary>
        public ObservableItemCollection<FilePermissionMultiEditModel> FilePermissions
        {
            get
            {
                if (m_FilePermissions == null)
                    m_FilePermissions = new ObservableItemCollection<FilePermissionMultiEditModel>();

                return m_FilePermissions;
            }
            set
            {
                if (m_FilePermissions != value)
                {
                    m_FilePermissions = value;
                    NotifyPropertyChanged("FilePermissions");
                }
            }
        }

        #endregion

        /// <summary>
        /// Clears the rows first so that calling this again does not duplicate them. With no file
        /// ids, the list stays empty.
        /// </summary>
        public void InitializeFilePermissions()
        {
            FilePermissions.Clear();
            var publishedFileIds = m_PublishedFileIds;
            if (publishedFileIds == null || publishedFileIds.Length == 0)
            {
                return;
            }

            FilePermissionCollection filePermissions = new FilePermissionCollection(m_Context);
            filePermissions.Load(new Criterion(PublishingEntity.FilePermission, FilePermissionAttributes.PublishedFileId, publishedFileIds, Criterion.Operators.In));
            // Distinct login actor ids across all selected files. Permissions without a login
            // reference are ignored here and in the grouping below.
            var filePermissionLoginIds = filePermissions.Where(x => x.PublishedLoginRef != null).DistinctBy(x => x.PublishedLoginRef.ObjectId).Select(x => x.PublishedLoginRef.ObjectId).ToArray();

            if (filePermissionLoginIds.Length != 0)
            {
                IndexedActorCollection actors = new IndexedActorCollection(m_Context);
                actors.Query(new Enum[]{StandardAttributes.Id, IndexedActorAttributes.Name, IndexedActorAttributes.EmailAddress}, new Criterion(IndexedDataEntity.IndexedActor, StandardAttributes.ObjectID, filePermissionLoginIds, Criterion.Operators.In));
                // Maps actor id to display name. Permissions whose actor is missing from this map
                // get no row.
                var actorNameDic = actors.Cast<IndexedActor>().ToDictionary(x => x.Id, x => x.Name);

                var groupedPermissionsByLogin = filePermissions.Where(x => x.PublishedLoginRef != null).GroupBy(x => x.PublishedLoginId);
                foreach (var logingroup in groupedPermissionsByLogin)
                {
                    // A login can hold several permissions on the selected files, but the
                    // duplicate check below keeps only the first row per actor id and login name.
                    foreach (var group in logingroup)
                    {
                        if (!actorNameDic.TryGetValue(group.PublishedLoginRef.ObjectId, out var name))
                        {
                            continue;
                        }
                        // this happens when either AddCaseFile or AddMatterVolume
                        // because we're adding on both matter and case file permissions 
                        // to each of the publishedfiles, we need to check against dups 
                        EmailCollection emails = new EmailCollection(Context);
                        emails.Load(new Criterion(BusinessEntity.Email, EmailAttributes.ActorId, group.PublishedLoginRef.ObjectId));
                        if (FilePermissions.Any(x => x.NewActorId == group.PublishedLoginRef.ObjectId && x.OldEmailAddress == group.PublishedLoginRef.LoginName))
                        {
                            continue;
                        }

                        // IsPartial example: with 3 files selected and a login that has one
                        // permission on each of 2 of them, the count is 2, which differs from 3,
                        // so the row is partial. Because NewActorId starts equal to OldActorId, a
                        // row the user leaves untouched causes no change in
                        // SetPublishedFileEditModels.
                        FilePermissions.Add(new FilePermissionMultiEditModel()
                        {
                            IsPartial = logingroup.Count() != publishedFileIds.Length,
                            OldActorId = group.PublishedLoginRef.ObjectId,
                            NewActorId = group.PublishedLoginRef.ObjectId,
                            ActorName = name,
                            MatterIds = logingroup.Select(x => x.PublishedFileRef.LinkToObjectId).Distinct().ToArray(),
                            OldEmailAddress = group.PublishedLoginRef.LoginName,
                            Emails = emails
                        });
                    }
                }
            }

            PublishedFileCollection allFilesNotReferenced = new PublishedFileCollection(Context);
            Criteria alLFileCrit = new Criteria();
            // Files with no permission of any kind, including permissions without a login. Except
            // also drops repeated ids.
            var publishedFileIdsWithoutpermissions = publishedFileIds
                .Except(filePermissions.Select(x => x.PublishedFileId).Distinct()).ToArray();

            if (publishedFileIdsWithoutpermissions.Any())
            {
                allFilesNotReferenced.Load(new Criterion(PublishingEntity.PublishedFile, StandardAttributes.ObjectID, publishedFileIdsWithoutpermissions, Criterion.Operators.In));

                if (allFilesNotReferenced.Count != 0)
                {
                    // Catch-all row with both actor ids left at 0. Example: with 5 files selected,
                    // 2 of them without permissions, and one actor row already present, this row
                    // is partial and EmptyIds holds those 2 file ids.
                    FilePermissions.Add(new FilePermissionMultiEditModel()
                    {
                        IsPartial = FilePermissions.Count != 0,
                        ActorName = CoreStrings.EmptyFilterItemName,
                        MatterIds = allFilesNotReferenced.Select(x => x.LinkToObjectId).Distinct().ToArray(),
                        EmptyIds = allFilesNotReferenced.Select(x => x.Id).ToArray()
                    });
                }
            }
        }

        /// <summary>
        /// Returns Modified if any file's save reports a change, otherwise NoChange. The target
        /// permission lists are rebuilt from stored data each time, so the work done during an
        /// earlier IsValid is not compounded.
        /// </summary>
        public Status Save()
        {
            Status status = Status.NoChange;
            SetPublishedFileEditModels(out var filePermissionsDic);

            foreach (PublishedFileEditModel item in m_PublisehdFileEdits)
            {
                if (filePermissionsDic.TryGetValue(item.Id, out var assigneeList))
                {
                    // The three lambdas pair an existing permission with a list entry by actor id,
                    // update a matched permission's email, and create a permission for an entry
                    // that has no match.
                    item.FilePermissions.SyncFrom(assigneeList, (assignee, filePermission) => filePermission.ActorId == assignee.Item1, (assignee, filePermission) =>
                        {
                            if (filePermission.PublishedLogin != null)
                            {
                                // A matched permission whose login name already equals the entry's
                                // is left as it is.
                                if (filePermission.PublishedLogin.LoginName != assignee.Item2)
                                {
                                    filePermission.EmailAddress = assignee.Item2;
                                }
                            }
                        }, (assignee) => item.CreateNewFilePermissionModel(assignee.Item1, assignee.Item2));

                    var s = item.Save();
                    if (s != Status.NoChange)
                    {
                        status = Status.Modified;
                    }
                }
            }
            return status;
        }

        /// <summary>
        /// Uses the same sync as Save but with an empty update step, so email changes are not
        /// applied during validation. Every file is checked without stopping early, so the error
        /// messages cover all of them.
        /// </summary>
        public bool IsValid()
        {
            bool valid = true;

            SetPublishedFileEditModels(out var filePermissionsDic);

            foreach (PublishedFileEditModel item in m_PublisehdFileEdits)
            {
                if (filePermissionsDic.TryGetValue(item.Id, out var assigneeList))
                {
                    item.FilePermissions.SyncFrom(assigneeList, (assignee, filePermission) => filePermission.ActorId == assignee.Item1, (assignee, filePermission) =>
                        {
                        }, (assignee) => item.CreateNewFilePermissionModel(assignee.Item1, assignee.Item2));

                    if (!item.IsValid())
                    {
                        valid = false;
                    }
                }
            }

            return valid;
        }

        /// <summary>
        /// Builds each loaded file's target list, starting from its stored login permissions as
        /// (actor id, login name) pairs. It then applies the rows in FilePermissions order, so a
        /// later row sees the edits of earlier ones.
        /// </summary>
        private void SetPublishedFileEditModels(out Dictionary<int, List<Tuple<int, string>>> filePermissionsDic)
        {
            filePermissionsDic = new Dictionary<int, List<Tuple<int, string>>>();
            PublishedFileCollection collection = new PublishedFileCollection(Context);

            if (m_PublishedFileIds != null && m_PublishedFileIds.Any())
            {
                collection.Load(new Criterion(PublishingEntity.PublishedFile, StandardAttributes.ObjectID, m_PublishedFileIds, Criterion.Operators.In));
                foreach (PublishedFile publishedFile in collection)
                {
                    List<Tuple<int, string>> assigneeNames = new List<Tuple<int, string>>();
                    assigneeNames = publishedFile.Permissions.Where(x => x.PublishedLoginRef != null).Select(x => new Tuple<int, string>(x.PublishedLoginRef.ObjectId, x.PublishedLoginRef.LoginName)).ToList();
                    filePermissionsDic.Add(publishedFile.Id, assigneeNames);
                }
            }

            // Built even when no ids were given, in which case the collection is empty and the
            // loops below change nothing.
            m_PublisehdFileEdits = new PublishedFileEditCollectionModel(collection);

            // Find the files that need to be modified
            foreach (FilePermissionMultiEditModel multiEditItem in FilePermissions)
            {
                if (multiEditItem.OldActorId == 0) // Apply to all
                {
                    if (multiEditItem.NewActorId != 0)
                    {
                        // Only the catch-all row has EmptyIds, so a new actor chosen there goes
                        // only to the files that had no permission. Otherwise the actor is added
                        // to every file.
                        if (multiEditItem.EmptyIds != null)
                        {
                            foreach (var item in filePermissionsDic.Where(x => multiEditItem.EmptyIds.Contains(x.Key)))
                            {
                                item.Value.Add(new Tuple<int, string>(multiEditItem.NewActorId, multiEditItem.EmailAddress));
                            }
                        }
                        else
                        {
                            foreach (var item in filePermissionsDic)
                            {
                                item.Value.Add(new Tuple<int, string>(multiEditItem.NewActorId, multiEditItem.EmailAddress));
                            }
                        }
                    }
                }
                else if (multiEditItem.NewActorId == 0 || multiEditItem.Deleted)  // Remove from all
                {
                    foreach (var item in filePermissionsDic)
                    {
                        item.Value.RemoveAll(x => x.Item1 == multiEditItem.OldActorId);
                    }
                }
                else if (multiEditItem.OldActorId != multiEditItem.NewActorId)  // Swap actors
                {
                    foreach (var item in filePermissionsDic)
                    {
                        var n = item.Value.RemoveAll(x => x.Item1 == multiEditItem.OldActorId);
                        if (n > 0)
                            item.Value.Add(new Tuple<int, string>(multiEditItem.NewActorId, multiEditItem.EmailAddress));
                    }
                }
                else if (multiEditItem.OldEmailAddress != multiEditItem.EmailAddress)   // Keep Actor, Changing email
                {
                    foreach (var item in filePermissionsDic.Where(x => x.Value.Any(y => y.Item1 == multiEditItem.NewActorId)))
                    {
                        var n = item.Value.RemoveAll(x => x.Item1 == multiEditItem.NewActorId);
                        if (n > 0)
                            item.Value.Add(new Tuple<int, string>(multiEditItem.NewActorId, multiEditItem.EmailAddress));
                    }
                }
            }
        }

        /// <summary>
        /// Loads the selected files and calls Delete on each file's edit model. Returns Modified if
        /// any of those calls reports a change.
        /// </summary>
        public Status Delete()
        {
            Status status = Status.NoChange;
            Dictionary<int, HashSet<int>> filePermissionLoginIdsDic = new Dictionary<int, HashSet<int>>();

            PublishedFileCollection fileCollection = new PublishedFileCollection(Context);
            if (m_PublishedFileIds != null && m_PublishedFileIds.Any())
            {
                fileCollection.Load(new Criterion(PublishingEntity.PublishedFile, StandardAttributes.ObjectID, m_PublishedFileIds, Criterion.Operators.In));
                foreach (PublishedFile item in fileCollection)
                {
                    filePermissionLoginIdsDic.Add(item.Id, item.Permissions.Where(x => x.PublishedLoginRef != null).Select(x => x.PublishedLoginRef.ObjectId).ToHashSet());
                }
            }

            m_PublisehdFileEdits = new PublishedFileEditCollectionModel(fileCollection);

            foreach (PublishedFileEditModel item in m_PublisehdFileEdits)
            {
                if (filePermissionLoginIdsDic.TryGetValue(item.Id, out var ids))
                {
                    var s = item.Delete();
                    if (s != Status.NoChange)
                    {
                        status = Status.Modified;
                    }
                }
            }

            return status;
        }

        /// <summary>
        /// Joins the per-file errors of the last built edit models, each marked with a bullet
        /// prefix, at the given error level.
        /// </summary>
        public string GetErrorMessage(int errorLevel = 0)
        {
            string message = string.Empty;

            if (m_PublisehdFileEdits != null && m_PublisehdFileEdits.Any())
            {
                message = m_PublisehdFileEdits.GetCollectionErrorMsg("  • ", errorLevel);
            }

            return message;
        }
    }
}
