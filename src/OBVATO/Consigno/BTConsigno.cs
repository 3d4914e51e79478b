/*
 * Drives a remote signing workflow for a set of stored documents, from creation through status
 * polling to import of the signed results. CreateWorkflow logs in, resolves certificate subject
 * names for Certifio signers, builds the WorkflowRequest with ConvertToRequest, sends it, records
 * IdMapping rows linking each local document id to the remote original document id, and saves a
 * ConsignoRequest holding ConsignoMetadata. Refresh and UpdateRequests later pull the remote
 * workflow and turn its status into OrderStatus through SynchStatus. CompleteRequest downloads the
 * signed files, matches each back by document name through the saved IdMapping rows, and
 * overwrites or creates documents in the matter. Document names are the join key between the two
 * sides, so they must be unique within a project.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.IO.Compression;
using System.Linq;
using OBVATO.Classes;
using OBVATO.Core;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Events;
using OBVATO.Core.Filter;
using OBVATO.Core.ThirdParty.DataObjects;
using OBVATO.ImportExport.DataObjects;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Logging;

namespace OBVATO.Consigno
{
    /// <summary>
    /// Holds no state apart from the logger; every method takes its context and account parameters
    /// as arguments.
    /// </summary>
    public static class BTConsigno
    {
        /// <summary>
        /// ExternalName that AddIdMappings writes on each IdMapping and that GetJaltetroDocId
        /// filters on. Both sides must share this value, or signed files can no longer be matched
        /// to their originals.
        /// </summary>
        private const string c_IdMappingExternalName = "ConsignODocId";

        private static Logger m_logger;


        /// <summary>
        /// Returns the first non-Ok status from login, subject name lookup, the remote create call
        /// or the save. The Certifio-signer check and the duplicate-name check return
        /// ErrorWithMessage with a ConsignoMessages text in message. request stays null on early
        /// exits, while authToken is set as soon as login succeeds. Missing actors or documents
        /// make ConvertToRequest throw, and that exception is not caught here.
        /// </summary>
        public static Status CreateWorkflow(SigningProject signingProject,
            IConsignoAccountParamsProvider accountParamsProvider, Context context, out string message,
            out ConsignoRequest request, out string authToken)
        {
            message = null;
            request = null;
            authToken = null;

            var api = new ConsignoAPI(accountParamsProvider, context, signingProject.ForConsignoNotaire);
            var status = api.Login(out message, false);
            if (status != Status.Ok)
            {
                return status;
            }

            // Read right after login, so the caller gets the token even if a later step fails.
            authToken = api.LastAuthToken;

            // A project with no requester (0) is attributed to the logged-in user. This changes
            // the caller's project, which is then stored inside the metadata.
            if (signingProject.RequestByUserId == 0)
            {
                signingProject.RequestByUserId = context.CurrentLoginId;
            }

            // Must run before ConvertToRequest. It writes SubjectDN onto each Certifio signer, and
            // AddSigner reads SubjectDN both for the cloud check and for the signer payload.
            status = GetSubjectDN(api, signingProject, context, out message);
            if (status != Status.Ok)
            {
                return status;
            }

            // A project meant for notary use needs at least one Certifio signer. The check runs
            // after the certificate lookup, so a lookup failure is reported first.
            if (signingProject.ForConsignoNotaire && !signingProject.Signers.Any(x => x.Type == ConsignoSignerType.Certifio))
            {
                message = ConsignoMessages.NoSignerWithCertifio;
                return Status.ErrorWithMessage;
            }

            // ConvertToRequest fills this with local document id to document name. It is later the
            // only link between the returned remote documents and the local ids.
            var docNames = new Dictionary<int, string>();
            var workflow = ConvertToRequest(signingProject, context, docNames);

            // Checked before anything is sent remotely. AddIdMappings and GetJaltetroDocId match
            // documents by name, so two equal names would both resolve to the same first match.
            if (HasDuplicateNames(docNames))
            {
                message = ConsignoMessages.ErrDuplicateDocNames;
                return Status.ErrorWithMessage;
            }

            WorkflowResponse wokflowResponse = null;
            status = api.CreateSigningWorkflow(workflow, out wokflowResponse);
            if (status != Status.Ok)
            {
                return status;
            }

            // Mappings are written from the create response so the originalDocumentId values
            // returned remotely can be resolved back to local document ids when the signed files
            // come back.
            AddIdMappings(docNames, wokflowResponse, context);

            // New orders start in WaitingForSigners with OrderType Create, and the project name
            // doubles as the order number.
            var consignoMetadata = new ConsignoMetadata
            {
                SigningProject = signingProject,
                Workflow = wokflowResponse.response,
                OrderStatus = ConsignoOrderStatus.WaitingForSigners,
                OrderType = ConsignoOrderType.Create,
                OrderDate = DateTime.Now,
                OrderByActorId = context.GetCurrentUserActorId(),
                OrderNumber = signingProject.Name
            };

            // A project without a matter (0) is stored with a null MatterId.
            request = new ConsignoRequest(context)
            {
                ObjectData = consignoMetadata,
                MatterId = signingProject.MatterId == 0 ? (int?)null : signingProject.MatterId,
            };

            status = request.Save();
            if (status != Status.Ok)
            {
                return status;
            }
            
            // Published only after a successful save. The callback appends the project name to the
            // activity description produced for the hook.
            Singleton<EventBus>.Instance.Publish(new HookEvent("ConsignoProjectCreation", context,
                new HookEventParams
                {
                    MatterId = signingProject.MatterId,
                    PreviewSaveActivity = (Activity activity, CancelEventArgs arg) =>
                    {
                        activity.Description = activity.Definition.Description + ": " + signingProject.Name;
                    }
                }));

            return status;
        }

        /// <summary>
        /// Returns DataNotFound without calling the API when the request has no metadata or no
        /// stored workflow. On a successful fetch, the stored workflow is replaced, OrderStatus is
        /// derived from it and the request is saved. If the workflow is no longer found remotely,
        /// the order is marked Delete and saved. Any other API status is returned and nothing is
        /// saved.
        /// </summary>
        public static Status Refresh(ConsignoRequest request, IConsignoAccountParamsProvider accountParamsProvider, out string message)
        {
            message = null;

            var cm = request.GetConsignoMetadata();
            if (cm == null || cm.Workflow == null)
            {
                return Status.DataNotFound;
            }

            var api = new ConsignoAPI(accountParamsProvider, request.Context, cm.SigningProject.ForConsignoNotaire);

            var status = api.Login(out message, false);
            if (status != Status.Ok)
            {
                return status;
            }

            WorkflowResponse wkflResponse = null;

            // MatterId is copied from the stored project on every refresh. A project without a
            // matter (0) makes it null, as at creation.
            request.MatterId = cm.SigningProject == null || cm.SigningProject.MatterId == 0 ? (int?)null : cm.SigningProject.MatterId;

            // Queried by the workflow id that was saved at creation.
            status = api.GetWorkflow(cm.Workflow.id, out wkflResponse);
            if (status == Status.Ok)
            {
                cm.Workflow = wkflResponse.response;
                // Runs after the workflow is replaced, so the mapping reads the fresh remote
                // status.
                SynchStatus(request);

                return request.Save();
            }

            // A remote DataNotFound is treated as the workflow having been removed, so the order
            // moves to Delete instead of being reported as a failure.
            if (status == Status.DataNotFound)
            {
                cm.OrderStatus = ConsignoOrderStatus.Delete;
                return request.Save();
            }

            return status;
        }

        /// <summary>
        /// Only orders in Retrieving or Complete are processed; any other order gives
        /// ErrorWithMessage with message left null. Because Complete is accepted, running this
        /// again re-imports the signed files over the same documents. Downloads go to a subfolder
        /// named after the workflow id under tempFolderPath, and the finally block removes it
        /// whatever the outcome. Exceptions anywhere in the main block are logged and turned into
        /// Status.Error.
        /// </summary>
        public static Status CompleteRequest(ConsignoRequest request, IConsignoAccountParamsProvider accountParamsProvider,
            string tempFolderPath, out string message)
        {
            message = null;

            string tempPath = null;
            Status status = Status.Ok;

            var cm = request.GetConsignoMetadata();
            if (cm == null || cm.Workflow == null)
            {
                Log.Error("ConsignoRequest does not contains ConsignoMetadata or workflow.");
                return Status.DataNotFound;
            }

            if (cm.OrderStatus != ConsignoOrderStatus.Retrieving && cm.OrderStatus != ConsignoOrderStatus.Complete)
            {
                return Status.ErrorWithMessage;
            }

            var api = new ConsignoAPI(accountParamsProvider, request.Context, cm.SigningProject.ForConsignoNotaire);
            status = api.Login(out message, false);
            if (status != Status.Ok)
            {
                return status;
            }

            try
            {
                // Naming the folder after the workflow id keeps completions of different orders in
                // separate folders.
                tempPath = Path.Combine(tempFolderPath, cm.Workflow.id);
                Directory.CreateDirectory(tempPath);

                string zipPath;
                status = api.DownloadFinalDocument(cm.Workflow.id, tempPath, out zipPath);
                if (status != Status.Ok)
                {
                    return status;
                }

                // Only top-level *.pdf files in tempPath are imported below. With more than one
                // document the archive is extracted there; with one it is left as downloaded.
                if (cm.Workflow.documents.Length > 1)
                {
                    using (var archive = ZipFile.OpenRead(zipPath))
                    {
                        archive.ExtractToDirectory(tempPath);
                    }
                }

                // Needed before the transaction, because new documents for unmatched files and the
                // audit file are both created in this matter.
                var matter = Singleton<MatterCreator>.Instance.Create(cm.SigningProject.MatterId, request.Context);
                if (matter == null)
                {
                    Log.Error("Matter with id {0} does not exist", cm.SigningProject.MatterId);
                    return Status.DataNotFound;
                }

                // Everything inside runs as one storage transaction. An exception is caught,
                // logged and returned as Status.Error rather than escaping, and the first failing
                // create or recover returns its status at once.
                status = request.Context.Storage.Transaction(() =>
                    {
                        var status1 = Status.Ok;

                        try
                        {
                            var directory = new DirectoryInfo(tempPath);
                            foreach (var file in directory.EnumerateFiles("*.pdf", SearchOption.TopDirectoryOnly))
                            {
                                var fileName = Path.GetFileName(file.FullName);
                                // Zero means no mapping was found: either the file name is not
                                // among the workflow documents, or no IdMapping matches its
                                // original document id.
                                var jaltetroDocId = GetJaltetroDocId(fileName, request);
                                var jaltetroDoc = jaltetroDocId != 0 ? Singleton<JaltetroDocCreator>.Instance.Create(jaltetroDocId, request.Context) : null;
                                // An unmatched file becomes a new document in the matter under its
                                // own file name instead of being dropped.
                                if (jaltetroDoc == null)
                                {
                                    Log.Warn("The orginal document does not exist we create a new one.");
                                    using (var iStream = File.OpenRead(file.FullName))
                                    {
                                        status1 = BTJaltetro.CreateJALTETRODoc(out jaltetroDoc, matter, fileName, iStream, "",
                                            JaltetroDocSavingMethod.AllowToExist, "WEB");
                                        if (status1 != Status.Ok)
                                        {
                                            return status1;
                                        }
                                    }
                                }
                                else
                                {
                                    // Recover
                                    if (BTJaltetro.IsDeletedForRecovery(jaltetroDoc))
                                    {
                                        // A deleted original is recovered first, so the signed
                                        // version is written into a live document. A failed
                                        // recovery aborts the loop with its status.
                                        string message1 = null;
                                        status1 = BTJaltetro.Recover(jaltetroDoc, JaltetroDocSavingMethod.AllowToRecover, out message1);
                                        if (status1 != Status.Ok)
                                        {
                                            Log.Error(message1);
                                            return status1;
                                        }
                                    }

                                    // Copy the file
                                    BTJaltetro.PreparePhysicalDocument(jaltetroDoc, null);

                                    var jaltetroPhysicalPath = BTJaltetro.GetJaltetroPhysicalPath(request.Context, jaltetroDoc);
                                    // The signed file overwrites the existing physical file in
                                    // place, and the modification time is taken from the
                                    // downloaded file.
                                    File.Copy(file.FullName, jaltetroPhysicalPath, true);

                                    jaltetroDoc.FileModification = file.LastWriteTime;

                                    jaltetroDoc.Save();
                                }
                            }

                            // Change status, it has been retreave.
                            request.GetConsignoMetadata().OrderStatus = ConsignoOrderStatus.Complete;
                            // Reached only when every file was handled. The order is saved as
                            // Complete inside the same transaction as the document changes.
                            request.Save();
                        }
                        catch (Exception e)
                        {
                            Log.Error(e);
                            status1 = Status.Error;
                        }

                        return status1;
                    }
                    , false, false);

                if (status != Status.Ok)
                {
                    return status;
                }

                // Audit
                string auditPath;
                // The audit document is optional. A failed download is logged and the status is
                // reset to Ok, so the import still counts as successful.
                status = api.DownloadAuditDocument(cm.Workflow.id, tempPath, out auditPath);
                if (status != Status.Ok)
                {
                    Log.Error("Unable to get audit");
                    status = Status.Ok;
                }
                else
                {
                    using (var iStream = File.OpenRead(auditPath))
                    {
                        JaltetroDoc jaltetroDoc = null;
                        // The status of this create is not checked. The audit file is stored as a
                        // new document in the matter under its downloaded name.
                        BTJaltetro.CreateJALTETRODoc(out jaltetroDoc, matter, Path.GetFileName(auditPath), iStream, "", JaltetroDocSavingMethod.AllowToExist, "WEB");
                    }
                }

                // Raised only after the signed documents and the audit are handled. It uses the
                // matter's id and the project name for the activity description.
                Singleton<EventBus>.Instance.Publish(new HookEvent("ConsignoSignedDocRetreived", request.Context,
                new HookEventParams
                {
                    MatterId = matter.Id,
                    PreviewSaveActivity = (Activity activity, CancelEventArgs arg) =>
                    {
                        activity.Description = activity.Definition.Description + ": " + request.GetConsignoMetadata().SigningProject.Name;
                    }
                }));
           }
            catch (Exception e)
            {
                Log.Error(e);
                status = Status.Error;
            }
            finally
            {
                // Cleanup errors are swallowed so they cannot replace the status already computed.
                if (!string.IsNullOrWhiteSpace(tempPath) && Directory.Exists(tempPath))
                {
                    try
                    {
                        Directory.Delete(tempPath, true);
                    }
                    catch
                    {
                    }
                }
            }

            return status;
        }

        /// <summary>
        /// Extension used throughout to read the ConsignoMetadata stored in ObjectData. Callers
        /// here test the result for null before using it.
        /// </summary>
        public static ConsignoMetadata GetConsignoMetadata(this ConsignoRequest request)
        {
            return request.ObjectData.CastTo<ConsignoMetadata>();
        }

        /// <summary>
        /// Selects requests by request class id and by an order status of ReadyToRetrive or
        /// WaitingForSigners, then refreshes each in turn. The returned status is that of the last
        /// Refresh only, or Ok when nothing matches, and the messages are discarded. Orders that
        /// reach Complete, Refused or any other state are no longer selected.
        /// </summary>
        public static Status UpdateRequests(IConsignoAccountParamsProvider accountParamsProvider, Context context)
        {
            var status = Status.Ok;

            var requests = new IndexedRequestCollection(context);
            var criteria = new Criteria();
            criteria.Add(new Criterion(IndexedThirdPartyEntity.Request, IndexedRequestAttributes.RequestClassId, 6, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
            criteria.Add(new Criterion(IndexedThirdPartyEntity.Request, IndexedRequestAttributes.OrderStatus, 
                new[] {(int)ConsignoOrderStatus.ReadyToRetrive, (int)ConsignoOrderStatus.WaitingForSigners}, 
                Criterion.Operators.BeingOneOf), Criteria.LogicalOperartors.And);

            var ids = requests.GetIds(StandardAttributes.Id, criteria);
            foreach (var id in ids)
            {
                var request = Singleton<ThirdPartyDataCreator>.Instance.Create(id, context).CastTo<ConsignoRequest>();
                string message;
                status = Refresh(request, accountParamsProvider, out message);
            }

            return status;
        }
        
        /// <summary>
        /// Builds the outgoing payload: expiry is pushed to the end of the chosen day, PDF/A
        /// extraction is forced and the workflow starts OnGoing. Documents are added in
        /// DocumentsIds order and signers in Signers order, each signer getting Ref refId and a
        /// step equal to its position. For three signers that gives Refs "1", "2", "3" and steps 0,
        /// 1, 2. Only projects for notary use get a tag, chosen by IsNotarialAct.
        /// </summary>
        internal static WorkflowRequest ConvertToRequest(SigningProject signingProject, Context context, 
            Dictionary<int, string> docNames)
        {
            var workflow = new WorkflowRequest
            {
                name = signingProject.Name,
                expiresOn = AdjustExpiresOn(signingProject.ExpirationDate),
                pdfaPolicy = ConsignoPdfaPolicy.ForceExtraction,
                status = ConsignoSigningProjectStatus.OnGoing
            };

            foreach (var docId in signingProject.DocumentsIds)
            {
                AddDocument(docId, workflow, context, docNames);
            }

            int refId = 1;
            foreach (var signer in signingProject.Signers)
            {
                AddSigner(signer, workflow, refId++, context);
            }

            if (signingProject.ForConsignoNotaire)
            {
                workflow.tags = signingProject.IsNotarialAct
                    ? new[] { "technologyBasedNotarialAct" }
                    : new[] { "other" };
            }

            return workflow;
        }

        /// <summary>
        /// Expired is treated like OnGoing, so an expired workflow stays in WaitingForSigners and
        /// keeps being polled by UpdateRequests. A remote status outside the listed cases leaves
        /// OrderStatus unchanged.
        /// </summary>
        private static void SynchStatus(ConsignoRequest request)
        {
            var metaData = request.GetConsignoMetadata();
            if (metaData == null)
            {
                return;
            }

            switch (metaData.Workflow.status)
            {
                case ConsignoRequestStatus.OnGoing:
                case ConsignoRequestStatus.Expired:
                    metaData.OrderStatus = ConsignoOrderStatus.WaitingForSigners;
                        break;
                case ConsignoRequestStatus.Completed:
                    metaData.OrderStatus = ConsignoOrderStatus.ReadyToRetrive;
                    break;
                case ConsignoRequestStatus.Archived:
                    metaData.OrderStatus = ConsignoOrderStatus.Complete;
                    break;
                case ConsignoRequestStatus.Refusale:
                    metaData.OrderStatus = ConsignoOrderStatus.Refused;
                    break;
                case ConsignoRequestStatus.Error:
                    metaData.OrderStatus = ConsignoOrderStatus.ErrorWhileSigning;
                    break;
            }
        }

        /// <summary>
        /// Appends one remote action for the signer and throws when the actor is missing. Physical
        /// actors supply first and last name; any other actor gets an empty first name and its
        /// display name as last name. A missing or empty email becomes an empty string; otherwise
        /// the email is trimmed.
        /// </summary>
        private static void AddSigner(SignerInfo signer, WorkflowRequest request, int refId, 
            Context context)
        {
            if (request.actions == null)
            {
                request.actions = new List<Action>();
            }

            var actions = request.actions.CastTo<List<Action>>();
            var actor = Singleton<ActorCreator>.Instance.Create(signer.ActorId, context);
            if (actor == null)
            {
                throw new Exception(CoreStrings.ErrorStatusNotFound);
            }

            string firstName = null;
            string lastName = null;

            if (actor is PhysicalActor)
            {
                firstName = actor.CastTo<PhysicalActor>().FirstName;
                lastName = actor.CastTo<PhysicalActor>().LastName;
            }
            else
            {
                firstName = "";
                lastName = actor.DisplayName;
            }

            // step = actions.Count gives zero-based sequential steps, so signers act in the order
            // they are added.
            var action = new Action
            {
                mode = "remote",
                Ref = refId.ToString(),
                step = actions.Count
            };

            var email = Singleton<EmailCreator>.Instance.Create(signer.EmailId, context);
            // Cloud detection applies only to Certifio signers, and it drives both the signer type
            // string and the authentication list.
            var isCertifioCloud = signer.Type == ConsignoSignerType.Certifio && IsCertifioCloud(signer.SubjectDN);
            action.signer = new Signer
            {
                type = ToSignerType(signer.Type, isCertifioCloud),
                firstName = firstName,
                lastName = lastName,
                email = email != null && !string.IsNullOrEmpty(email.Address) ? email.Address.Trim() : string.Empty,
                amr = ToAMR(signer.SecondAuthenticationMethod, isCertifioCloud),
                lang = ToLang(actor.Language)
            };

            // Only Certifio signers carry a subject name, which GetSubjectDN set earlier.
            if (signer.Type == ConsignoSignerType.Certifio)
            {
                action.signer.subjectDN = signer.SubjectDN;
            }

            // Call and SMS need a phone in E.164 form, or an empty string when no phone is found.
            // A secret question sends the question and answer with the changed flag as the string
            // "true". Other methods add no extra fields.
            if (signer.SecondAuthenticationMethod == ConsignoSecondAuthenticationMethod.Call ||
                signer.SecondAuthenticationMethod == ConsignoSecondAuthenticationMethod.SMS)
            {
                var mobilePhone = Singleton<PhoneCreator>.Instance.Create(signer.PhoneId, context);
                action.signer.phone = mobilePhone != null ?
                    mobilePhone.Number.ToE164() : string.Empty;
            }
            else if (signer.SecondAuthenticationMethod == ConsignoSecondAuthenticationMethod.SecretQuestion)
            {
                action.signer.secretQuestion = signer.SecretQuestion;
                action.signer.secretAnswer = signer.SecretAnswer;
                action.signer.isSecretAnswerChanged = "true";
            }

            actions.Add(action);
        }

        /// <summary>
        /// A null language or code "fr" gives "fr"; every other code, such as "es", gives "en".
        /// </summary>
        private static string ToLang(JCLanguage jCLanguage)
        {
            return jCLanguage == null || jCLanguage.Code == "fr" ? "fr" : "en";
        }

        /// <summary>
        /// The list always starts with "link". A cloud certificate returns ["link",
        /// "certifiocloud"] and ignores the second method. Otherwise SMS gives ["link", "sms"],
        /// Call gives ["link", "call"], SecretQuestion gives ["link", "secret"], and any other
        /// method gives just ["link"].
        /// </summary>
        private static string[] ToAMR(ConsignoSecondAuthenticationMethod consignoSecondAuthenticationMethod, bool isCertifioCloud)
        {
            var amr = new List<string> { "link" };

            if (isCertifioCloud)
            {
                amr.Add("certifiocloud");
                return amr.ToArray();
            }

            switch (consignoSecondAuthenticationMethod)
            {
                case ConsignoSecondAuthenticationMethod.SMS:
                    amr.Add("sms");
                    break;
                case ConsignoSecondAuthenticationMethod.Call:
                    amr.Add("call");
                    break;
                case ConsignoSecondAuthenticationMethod.SecretQuestion:
                    amr.Add("secret");
                    break;
            }

            return amr.ToArray();
        }

        /// <summary>
        /// Returns null for a signer type not listed in the switch.
        /// </summary>
        private static string ToSignerType(ConsignoSignerType consignoSignerType, bool isCertifioCloud)
        {
            string signerType = null;
            switch (consignoSignerType)
            {
                case ConsignoSignerType.GenericElectronicSignature:
                    signerType = "esig";
                    break;
                case ConsignoSignerType.Certifio:
                    signerType = isCertifioCloud ? "certifiocloud" : "certifio";
                    break;
                case ConsignoSignerType.FreeZone:
                    signerType = "freezone";
                    break;
                case ConsignoSignerType.Approver:
                    signerType = "approver";
                    break;
            }

            return signerType;
        }

        /// <summary>
        /// Looks at the first comma-separated part that starts with "o=" (case-insensitive, spaces
        /// trimmed) and reports whether it contains "cloud". "CN=A B, O=Example Cloud" gives true
        /// and "CN=A B, O=Example" gives false. Null, empty or no organization part gives false,
        /// and later "o=" parts are not examined.
        /// </summary>
        private static bool IsCertifioCloud(string subjectDN)
        {
            if (string.IsNullOrEmpty(subjectDN))
            {
                return false;
            }

            var strings = subjectDN.Split(',');
            foreach (var str in strings)
            {
                var trim = str.Trim().ToLower();
                if (trim.StartsWith("o="))
                {
                    return trim.Contains("cloud");
                }
            }

            return false;
        }

        /// <summary>
        /// Maps "certifio", "freezone" and "approver" to their types. Any other string, including
        /// "esig", "certifiocloud" and null, yields GenericElectronicSignature, and matching is
        /// case-sensitive.
        /// </summary>
        public static ConsignoSignerType GetSignerType(string type)
        {
            var signerType = ConsignoSignerType.GenericElectronicSignature;
            switch (type)
            {
                case "certifio":
                    signerType = ConsignoSignerType.Certifio;
                    break;
                case "freezone":
                    signerType = ConsignoSignerType.FreeZone;
                    break;
                case "approver":
                    signerType = ConsignoSignerType.Approver;
                    break;
            }
            return signerType;
        }

        /// <summary>
        /// Throws when the document cannot be loaded, which aborts ConvertToRequest. The whole
        /// physical file is read into memory and sent as base64 under the document's name.
        /// </summary>
        private static void AddDocument(int docId, WorkflowRequest request, Context context, Dictionary<int, string> docName)
        {
            if (request.documents == null)
            {
                request.documents = new List<DocumentRequest>();
            }

            var documents = request.documents.CastTo<List<DocumentRequest>>();

            var jaltetroDoc = Singleton<JaltetroDocCreator>.Instance.Create(docId, context);
            if (jaltetroDoc == null)
            {
                throw new Exception(CoreStrings.ErrorStatusNotFound);
            }

            // Keyed by id, so listing the same document twice keeps one entry here while two
            // DocumentRequest entries are sent.
            docName[jaltetroDoc.Id] = jaltetroDoc.Name;

            BTJaltetro.PreparePhysicalDocument(jaltetroDoc, null);
            var jaltetroPhysicalPath = BTJaltetro.GetJaltetroPhysicalPath(context, jaltetroDoc);

            var documentRequest = new DocumentRequest
            {
                name = jaltetroDoc.Name,
                data = Convert.ToBase64String(File.ReadAllBytes(jaltetroPhysicalPath))
            };

            documents.Add(documentRequest);
        }

        /// <summary>
        /// Fewer than two entries cannot collide. Names are compared exactly, so "Deed.pdf" and
        /// "deed.pdf" count as different.
        /// </summary>
        private static bool HasDuplicateNames(Dictionary<int, string> jaltetroDocNames)
        {
            if (jaltetroDocNames.Count < 2)
            {
                return false;
            }

            var docNames = new HashSet<string>();
            foreach (var name in jaltetroDocNames.Values)
            {
                if (docNames.Contains(name))
                {
                    return true;
                }

                docNames.Add(name);
            }

            return false;
        }

        /// <summary>
        /// For each local document, the first returned document with exactly the same name supplies
        /// originalDocumentId. The row stores the local id, the class id, the fixed external name,
        /// and the class id as text for ExternalClassId. Documents with no name match get no
        /// mapping and will be imported as new documents on completion.
        /// </summary>
        private static void AddIdMappings(Dictionary<int, string> jaltetroDocNames, WorkflowResponse wokflowResponse, Context context)
        {
            var jaltetroDocClassId = ClassIds.Get(typeof(JaltetroDoc));
            foreach (var item in jaltetroDocNames)
            {
                var document = wokflowResponse.response.documents.FirstOrDefault(x => x.name.Equals(item.Value));
                if (document != null)
                {
                    var idMapping = new IdMapping(context) { ObjectId = item.Key, ObjectClassId = jaltetroDocClassId, ExternalName = c_IdMappingExternalName, ExternalClassId = jaltetroDocClassId.ToString(), ExternalId = document.originalDocumentId };

                    idMapping.Save();
                }
            }
        }

        /// <summary>
        /// The name lookup uses the workflow stored in the metadata, so downloaded file names must
        /// equal the document names that were sent. Returns 0 when the name is unknown or no
        /// mapping loads, and CompleteRequest then creates a new document.
        /// </summary>
        private static int GetJaltetroDocId(string name, ConsignoRequest request)
        {
            var doc = GetConsignoMetadata(request).Workflow.documents.FirstOrDefault(x => x.name.Equals(name));
            if (doc == null)
            {
                return 0;
            }

            var idMapping = new IdMapping(request.Context);
            var criteria = new Criteria();
            // Filters on the same three fields that AddIdMappings writes, so only rows created for
            // this kind of document are matched.
            criteria.Add(new Criterion(MappingEntity.IdMapping, IdMappingAttributes.ExternalName, c_IdMappingExternalName, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
            criteria.Add(new Criterion(MappingEntity.IdMapping, IdMappingAttributes.ExternalId, doc.originalDocumentId, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
            criteria.Add(new Criterion(MappingEntity.IdMapping, IdMappingAttributes.ExternalClassId, ClassIds.Get(typeof(JaltetroDoc)).ToString(), Criterion.Operators.Equal), Criteria.LogicalOperartors.And);

            var status = idMapping.Load(criteria);
            if (status != Status.Ok)
            {
                return 0;
            }

            return idMapping.ObjectId;
        }

        /// <summary>
        /// For each Certifio signer, looks up certificates by email and stores the chosen SubjectDN
        /// on the signer; other signers are untouched. A failed lookup returns its status with the
        /// service's msg, or an empty string, in message. No certificate gives DataNotFound with
        /// NoCertifioCertificateFound. A single certificate is taken as is, several are narrowed by
        /// notary code, and the first failing signer stops the loop.
        /// </summary>
        private static Status GetSubjectDN(ConsignoAPI api, SigningProject signingProject, Context context, out string message)
        {
            var status = Status.Ok;
            message = null;

            foreach (
                var signerInfo in signingProject.Signers.Where(x => x.Type == ConsignoSignerType.Certifio))
            {
                var email = Singleton<EmailCreator>.Instance.Create(signerInfo.EmailId, context);
                CertifioResponse certifioResponse = null;

                status = api.GetCertifioExt(email.Address, out certifioResponse);
                if (status != Status.Ok)
                {
                    message = certifioResponse != null ? certifioResponse.msg : "";
                    return status;
                }

                if (!certifioResponse.response.Any())
                {
                    message = ConsignoMessages.NoCertifioCertificateFound;
                    status = Status.DataNotFound;
                    return status;
                }

                if (certifioResponse.response.Length == 1)
                {
                    signerInfo.SubjectDN = certifioResponse.response.First().SubjectDN;
                    continue;
                }

                var certifo = GetCertifoFromNotaireCode(certifioResponse.response, signerInfo, email.Address, context,
                    out message);
                if (certifo == null)
                {
                    status = Status.DataNotFound;
                    return status;
                }

                signerInfo.SubjectDN = certifo.SubjectDN;
            }

            return status;
        }

        /// <summary>
        /// Picks among several certificates using the employee's notary code id number, returning
        /// the first certificate whose SubjectDN contains that code as a substring. A missing
        /// employee, a missing code or no matching certificate all return null with
        /// NoCertifioCertificateFound.
        /// </summary>
        private static CertifioModel GetCertifoFromNotaireCode(CertifioModel[] response, SignerInfo signer,
            string email,
            Context context, out string message)
        {
            message = null;
            var employee = BTEmployee.GetEmployee(signer.ActorId, context, false);
            if (employee == null)
            {
                message = ConsignoMessages.NoCertifioCertificateFound;
                return null;
            }

            var notaireCode = employee.IdNumbers.FirstOrDefault(x => x.Descriptor.SystemId == EmployeeIdNumbersSystemIds.NotaryCode);
            if (notaireCode == null)
            {
                message = ConsignoMessages.NoCertifioCertificateFound;
                return null;
            }

            var certifoModel = response.FirstOrDefault(x => x.SubjectDN.Contains(notaireCode.Value));
            if (certifoModel == null)
            {
                message = ConsignoMessages.NoCertifioCertificateFound;
                return null;
            }

            return certifoModel;
        }

        /// <summary>
        /// Without a date, one month from now is used. The time is then advanced by 23:59:59.999,
        /// so a date at midnight becomes the last millisecond of that day. The result is treated as
        /// local time and returned in UTC.
        /// </summary>
        private static DateTime AdjustExpiresOn(DateTime? expirationDate)
        {
            var time = (expirationDate ?? (expirationDate = DateTime.Now.AddMonths(1))).Value;
            time = time.AddHours(23);
            time = time.AddMinutes(59);
            time = time.AddSeconds(59.999);
            time = DateTime.SpecifyKind(time, DateTimeKind.Local);
            return TimeZoneInfo.ConvertTimeToUtc(time, TimeZoneInfo.Local);
        }

        /// <summary>
        /// The logger is created on first use and cached in m_logger.
        /// </summary>
        private static Logger Log => m_logger ?? (m_logger = Logger.GetLogger(nameof(BTConsigno)));
    }
}
