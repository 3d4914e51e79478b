/*
 * Publishes, re-permissions or deletes a benchmark document on the remote benchmark sharing
 * service, keeping one copy for each office (InfoBureau) loaded for the context. Each public
 * method builds an in-memory Matter per office through GetMatters and GetMatter. It then opens a
 * session per matter on a client bound to the benchmark service URL and resolves or creates the
 * local PublishedFile record through GetPublishedFile, which creates the remote matter when no
 * remote key is stored. Finally it acts on that record and terminates the session. Every public
 * method returns an empty string on success or an error message, and returns the message of any
 * caught exception.
 */
using System;
using System.IO;
using System.Linq;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Licensing;
using OBVATO.Utilities;
using OBVATO.FileSharing.Client.WebFileSharing;
using OBVATO.Classes;

namespace OBVATO.FileSharing.Client
{
    /// <summary>
    /// Contains method used to publishe Benchmark documents
    /// </summary>
    public class Benchmark
    {
        /// <summary>
        /// publish a Benchmark document to a given list of actor
        /// </summary>
        /// <param name="context">current context</param>
        /// <param name="allowedActors">Actors to wied allow to see this document</param>
        /// <param name="excludedNotifyActors">Actors to exlude from email </param>
        /// <returns>error description or empty string</returns>
        public static string Publish(Context context, System.Collections.Generic.List<Actor> allowedActors, System.Collections.Generic.List<Actor> excludedNotifyActors = null)
        {
            // The error is cleared only when a matter's upload and save both succeed, and a later
            // failing matter never restores it, so an empty result means at least one office was
            // published, not all of them.
            string error = FileSharingStrings.ErrPublishingDocument;
            try
            {
                var matters = GetMatters(context);
                // GetMatters returns null when the offices fail to load; both that case and an
                // empty office list return the failure message before any server call.
                if (matters == null || matters.Count() == 0) return error;

                FileSharingModule module = FileSharingModule.GetModule(context);
                // One client serves every matter and is disposed after the loop, while sessions
                // are opened and closed per matter.
                using (FileSharingClient webClient = FileSharingHelper.GetFileSharingClient(module.GetBenchmarkSharingServiceURL()))
                {
                    foreach (Matter matter in matters)
                    {
                        string sessionKey = FileSharingHelper.InitSession(webClient, context);
                        // The definition's Id is one of the criteria GetPublishedFile uses to find
                        // the stored record for this matter.
                        FileDefinition defintion = GetFileDefinition(context);
                        PublishedFile publishedFile = GetPublishedFile(webClient, matter, context, sessionKey, defintion);
                        // An empty RemoteBOKey here means the remote matter could not be created,
                        // so the matter is skipped and the error is left as it was.
                        if (publishedFile != null && !string.IsNullOrEmpty(publishedFile.RemoteBOKey))
                        {
                            // The timestamp is only set in memory; it is persisted by the Save
                            // further down, together with the new file key.
                            publishedFile.LastPublish = DateTime.Now;
                            // Permissions are read after this call, so the login keys used below
                            // come from publishedFile.Permissions as this call leaves them.
                            FileSharingHelper.UpdateFilePermission(webClient, publishedFile, allowedActors, sessionKey);

                            System.Collections.Generic.List<string> excludedKeys = new System.Collections.Generic.List<string>();
                            if (excludedNotifyActors != null)
                            {
                                foreach (var actor in excludedNotifyActors)
                                {
                                    // An excluded actor is matched to a permission by class id and
                                    // object id; an actor without a permission on this file adds
                                    // no key.
                                    FilePermission permission = publishedFile.Permissions.FirstOrDefault(x => x.PublishedLoginRef.ObjectClassId == actor.ClassId && x.PublishedLoginRef.ObjectId == actor.Id);
                                    if (permission != null)
                                        excludedKeys.Add(permission.PublishedLoginRef.LoginKey);
                                }
                            }

                            string fileKey = publishedFile.RemoteFileKey;
                            // Matters whose office actor has no language fall back to "fr".
                            string lang = matter.Language != null ? matter.Language.Code : "fr";
                            // For example, with language "en" and a localized "en" value, the name
                            // is that value ("Benchmark"); for a language missing from the
                            // dictionary, definition.Name is used.
                            string name = (defintion.LocalizableName != null && defintion.LocalizableName.Values.ContainsKey(lang)) ? defintion.LocalizableName.Values[lang] : defintion.Name;
                            // A freshly written temp file is uploaded as name + ".txt", passing
                            // the current remote file key so an existing upload can be replaced.
                            // Every permission login key is sent as a recipient, and excludedKeys
                            // lists those not to be emailed.
                            fileKey = FileSharingHelper.UploadFile(webClient, CreateTmpFile(), name + ".txt", fileKey, publishedFile.RemoteBOKey, PublishedFileType.Document.ToString(), publishedFile.Permissions.Select(x => x.PublishedLoginRef.LoginKey).ToList(), sessionKey, excludedKeys, false);
                            if (!string.IsNullOrEmpty(fileKey))
                            {
                                publishedFile.RemoteFileKey = fileKey;
                                // When the save fails the error message stays set, so this matter
                                // does not count as a success.
                                if (publishedFile.Save() != Status.OK)
                                    webClient.DeleteRemoteFile(sessionKey, publishedFile.RemoteBOKey, fileKey); //roolback upload if could not save
                                else
                                    error = "";
                            }
                        }

                        webClient.TerminatesSession(sessionKey);
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception message replaces the result even when earlier matters were already
                // published.
                error = ex.Message;
            }
            return error;
        }

        private static System.Collections.Generic.IEnumerable<Matter> GetMatters(Context context)
        {
            InfoBureauCollection bureaux = new InfoBureauCollection(context);
            if (bureaux.Load() != Status.OK)
                return null;
            // Office names get the office identifier appended only when there are several offices,
            // so their descriptions can be told apart.
            bool addSuccursaleName = bureaux.Count > 1;
            // ToArray builds the matters once; without it, the Count() and foreach in the callers
            // would each rerun GetMatter and create new Matter objects.
            return bureaux.Select(x => GetMatter(x, addSuccursaleName, context)).ToArray();
        }

        private static Matter GetMatter(InfoBureau infoBureau, bool addSuccursaleName, Context context)
        {
            Matter matter = OBVATO.Core.BusinessTools.BTMatter.CreateMatter(7, context, null);
            // The number joins the registered client number and the office id, e.g. client 123 and
            // office 4 give "123-4".
            matter.Number = string.Format("{0}-{1}", LicensingModule.GetLicensingModule(context).RegClientNo, infoBureau.Id);
            // The Id is derived from the office id (office 4 gives -4) and is used as
            // LinkToObjectId when looking up the PublishedFile, so the same office finds the same
            // record on every call.
            matter.Id = -infoBureau.Id; //take negative offset
            matter.Description = addSuccursaleName ? infoBureau.ActorRef.DisplayName + " (" + infoBureau.Identifiant + ")" : infoBureau.ActorRef.DisplayName;
            matter.InfoBureauRef = infoBureau;
            if (infoBureau.ActorRef.Language != null)
                matter.Language = new JCLanguage(infoBureau.ActorRef.Language.Code);

            OBVATO.Core.BusinessTools.BTMatter.AddIntervenor(matter, GetResponsible(context), IntervenorRoleSystemIds.MatterResponsible, false);
            OBVATO.Core.BusinessTools.BTMatter.AddIntervenor(matter, infoBureau.ActorRef, IntervenorRoleSystemIds.Client, false);
            //Update Ids. BtMatter add can not compute ids in a repeatable way
            matter.Intervenors[0].Id = matter.Id * 10 - 1;
            // Index 0 is the responsible and index 1 the client, in the order they were added
            // above; with matter Id -4 they get -41 and -42.
            matter.Intervenors[1].Id = matter.Id * 10 - 2;
            // Each intervenor is expected to have at least one classification, which gets the same
            // derived id as its intervenor.
            matter.Intervenors[0].Classifications[0].Id = matter.Id * 10 - 1;
            matter.Intervenors[1].Classifications[0].Id = matter.Id * 10 - 2;

            return matter;
        }

        private static Actor GetResponsible(Context context)
        {
            PhysicalActor actor = new PhysicalActor(context);
            // The responsible is built in memory only, with a fixed Id of int.MaxValue and the
            // name System, and its language is taken from the current office's actor.
            actor.Id = int.MaxValue;
            actor.FirstName = "System";
            actor.LastName = "System";
            actor.Language = context.GetCurrentInfoBureau().ActorRef.Language;
            actor.Gender = Gender.Unknown;
            return actor;
        }

        private static FileDefinition GetFileDefinition(Context context)
        {
            FileDefinition fileDefinition = new FileDefinition(context);
            fileDefinition.FileType = PublishedFileType.Benchmark;
            fileDefinition.Name = "Benchmark";
            // Both French and English values are "Benchmark", so the uploaded name is the same
            // whichever of these languages the matter has.
            fileDefinition.LocalizableName = Singleton<LocalizableStringManager>.Instance.CreateLocalisableString("file_definition_name", new System.Collections.Generic.Dictionary<string,string> { 
                {"fr","Benchmark"}, {"en","Benchmark"}}, context, false, 0, 0);
            return fileDefinition;
        }

        private static string CreateTmpFile()
        {
            string tempFile = Singleton<TempFileManager>.Instance.GetTempFileName();
            try
            {
                // The file content is only the current date and time as text.
                File.WriteAllText(tempFile, DateTime.Now.ToString());
            }
            catch (Exception)
            {
                //ignore
            }
            // The path is returned even when writing failed, so the upload may receive a missing
            // or empty file.
            return tempFile;
        }

        /// <summary>
        /// updates the permissions of a Benchmark document to a given list of actor
        /// </summary>
        /// <param name="context">current context</param>
        /// <param name="allowedActors">Actors to wied allow to see this document</param>
        /// <param name="excludedNotifyActors">Actors to exlude from email </param>
        /// <returns>error description or empty string</returns>
        public static string UpdatePermissions(Context context, System.Collections.Generic.List<Actor> allowedActors, System.Collections.Generic.List<Actor> excludedNotifyActors = null)
        {
            // Unlike Publish, each matter's outcome overwrites the error, so the result mostly
            // reflects the last matter processed; when the server update succeeds but the save
            // fails, the previous value is kept.
            string error = "Error while updating document permission";
            try
            {
                var matters = GetMatters(context);
                if (matters == null || matters.Count() == 0) return error;

                FileSharingModule module = FileSharingModule.GetModule(context);
                using (FileSharingClient webClient = FileSharingHelper.GetFileSharingClient(module.GetBenchmarkSharingServiceURL()))
                {
                    foreach (Matter matter in matters)
                    {
                        string sessionKey = FileSharingHelper.InitSession(webClient, context);
                        FileDefinition defintion = GetFileDefinition(context);
                        PublishedFile publishedFile = GetPublishedFile(webClient, matter, context, sessionKey, defintion);
                        if (publishedFile != null && !string.IsNullOrEmpty(publishedFile.RemoteBOKey))
                        {
                            publishedFile.LastPublish = DateTime.Now;
                            FileSharingHelper.UpdateFilePermission(webClient, publishedFile, allowedActors, sessionKey);

                            System.Collections.Generic.List<string> excludedKeys = new System.Collections.Generic.List<string>();
                            if (excludedNotifyActors != null)
                            {
                                foreach (var actor in excludedNotifyActors)
                                {
                                    FilePermission permission = publishedFile.Permissions.FirstOrDefault(x => x.PublishedLoginRef.ObjectClassId == actor.ClassId && x.PublishedLoginRef.ObjectId == actor.Id);
                                    if (permission != null)
                                        excludedKeys.Add(permission.PublishedLoginRef.LoginKey);
                                }
                            }

                            // Only the permissions of the already uploaded RemoteFileKey are
                            // updated on the server; the file itself is not uploaded again.
                            bool updateResult = FileSharingHelper.UpdateFilePermissions(webClient, publishedFile.RemoteFileKey, publishedFile.RemoteBOKey, publishedFile.Permissions.Select(x => x.PublishedLoginRef.LoginKey).ToList(), sessionKey, excludedKeys);
                            if (updateResult)
                            {
                                if (publishedFile.Save() == OBVATO.Core.DataObjects.Status.OK)
                                    error = "";
                            }
                            else
                            {
                                error = "Le serveur a retourné une erreur";
                            }
                        }
                        else
                        {
                            // This branch is reached when no remote matter key could be obtained
                            // for the office.
                            error = "Le fichier n'existe pas";
                        }

                        webClient.TerminatesSession(sessionKey);
                    }
                }
            }
            catch (Exception ex)
            {
                error = ex.Message;
            }
            return error;
        }

        /// <summary>
        /// Deletes a benchmark document
        /// </summary>
        /// <param name="context">current context</param>
        /// <returns>error description or empty string</returns>
        public static string Delete(Context context)
        {
            string error = "Error while deleting document";
            try
            {
                var matters = GetMatters(context);
                if (matters == null || matters.Count() == 0) return error;

                FileSharingModule module = FileSharingModule.GetModule(context);
                using (FileSharingClient webClient = FileSharingHelper.GetFileSharingClient(module.GetBenchmarkSharingServiceURL()))
                {
                    foreach (Matter matter in matters)
                    {
                        string sessionKey = FileSharingHelper.InitSession(webClient, context);
                        FileDefinition defintion = GetFileDefinition(context);
                        PublishedFile publishedFile = GetPublishedFile(webClient, matter, context, sessionKey, defintion);
                        // Both keys are required; a record whose file was never uploaded reports
                        // that the file does not exist. Because GetPublishedFile runs first,
                        // deleting for an office that was never published still creates its remote
                        // matter and local record.
                        if (publishedFile != null && !string.IsNullOrEmpty(publishedFile.RemoteBOKey) && !string.IsNullOrEmpty(publishedFile.RemoteFileKey))
                        {
                            if (webClient.DeleteRemoteFile(sessionKey, publishedFile.RemoteBOKey, publishedFile.RemoteFileKey))
                            {
                                error = "";
                                // After a successful remote delete, the local record is reset so a
                                // later Publish uploads a new file. The Save result is not
                                // checked, so the error stays empty.
                                publishedFile.LastPublish = null;
                                publishedFile.RemoteFileKey = "";
                                publishedFile.Permissions.Clear();
                                publishedFile.Save();
                            }
                            else
                                error = "Le serveur a retourné une erreur";
                        }
                        else
                            error = "Le fichier n'existe pas";

                        webClient.TerminatesSession(sessionKey);
                    }
                }
            }
            catch (Exception ex)
            {
                error = ex.Message;
            }
            return error;
        }

        private static PublishedFile GetPublishedFile(FileSharingClient webClient, Matter matter, Context context, string sessionKey, FileDefinition definition)
        {
            PublishedFile publishedFile = new PublishedFile(context);
            Criteria filter = new Criteria();
            // The record is found by the matter's class id, its derived negative Id, the Benchmark
            // file type and the definition Id.
            filter.Add(new Criterion(PublishingEntity.PublishedFile, PublishedFileAttributes.LinkToClassID, matter.ClassId));
            filter.Add(new Criterion(PublishingEntity.PublishedFile, PublishedFileAttributes.LinkToObjectId, matter.Id));
            filter.Add(new Criterion(PublishingEntity.PublishedFile, PublishedFileAttributes.FileType, PublishedFileType.Benchmark));
            filter.Add(new Criterion(PublishingEntity.PublishedFile, PublishedFileAttributes.DefinitionId, definition.Id));
            if (publishedFile.Load(filter) == Status.OK)
            {
                if (!string.IsNullOrEmpty(publishedFile.RemoteBOKey))
                {
                    if (!webClient.CheckMatterId(sessionKey, publishedFile.RemoteBOKey))
                    {
                        //if the bureau is not found on remote server reset both key to relaunch a upload
                        publishedFile.RemoteBOKey = "";
                        publishedFile.RemoteFileKey = "";
                    }
                }
            }
            else
            {
                //no file add 
                publishedFile = new PublishedFile(context);
                publishedFile.FileType = PublishedFileType.Benchmark;
                publishedFile.LinkToClassId = matter.ClassId;
                publishedFile.LinkToObjectId = matter.Id;
                publishedFile.DefinitionId = definition.Id;
            }

            // This covers both new records and records whose keys were just reset because the
            // remote matter was not found.
            if (string.IsNullOrEmpty(publishedFile.RemoteBOKey))
            {
                //create new Office on remote server
                publishedFile.RemoteBOKey = FileSharingHelper.CreateMatter(webClient, matter, sessionKey);
                // The record is saved right away so the remote matter key is kept even if the
                // later upload or permission update fails. If CreateMatter returns an empty key,
                // callers see an empty RemoteBOKey and skip the matter.
                publishedFile.Save();
            }

            return publishedFile;
        }
    }
}
