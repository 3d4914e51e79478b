/*
 * Polls the status of in-progress corporate requests (name searches, enterprise searches,
 * incorporations, data extracts and initial returns) from two external services, the SYRANOR
 * client and the RENBEDOR client, and stores the mapped status on each request.
 * RefreshAllIncoStatus loads the in-progress index entries, builds each typed request through
 * ThirdPartyDataCreator and sends it by order type to a refresh method. That method asks the right
 * client, chosen per request by IsFromRENBEDORService where both apply, and maps the answer
 * through one of the Convert methods. Other helpers fetch result files, store them as temporary
 * Jaltetro documents on the request, move them to a matter, and answer lookup and permission
 * questions. The only shared state is the lazily created logger.
 */
using OBVATO.SYRANOR;
using OBVATO.SYRANOR.MainObject;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.ThirdParty;
using OBVATO.Core.ThirdParty.DataObjects;
using OBVATO.RENBEDOR;
using OBVATO.RENBEDOR.BusinessTool;
using OBVATO.RENBEDOR.RENBEDORSoap;
using OBVATO.Utilities;
using OBVATO.Utilities.Helpers;
using OBVATO.Utilities.Logging;
using System;
using System.Collections.Generic;
using System.IO;
using Criteria = OBVATO.Core.Filter.Criteria;
using Criterion = OBVATO.Core.Filter.Criterion;

namespace OBVATO.Core.Incorporation
{
    /// <summary>
    /// Apart from the cached logger the class holds no state. Each method uses clients and a
    /// Context from its caller, or creates a client itself.
    /// </summary>
    public static class BTCorpoRequest
    {
        /// <summary>
        /// Format of the NUANS report date in a completed RENBEDOR name-search result. It is parsed
        /// with an English culture built from the context.
        /// </summary>
        private const string c_DateFormat = "MM/dd/yyyy";

        /// <summary>
        /// Backing field for the Log property. It stays null until the first access and is then
        /// shared by every call.
        /// </summary>
        private static Logger m_logger;

        /// <summary>
        /// Both clients come from the caller, so one pair of connections serves the whole batch. If
        /// the index load does not return NoError, nothing is refreshed and no error is reported.
        /// </summary>
        public static void RefreshAllIncoStatus(Context context, JCCRAC SYRANORClient, RENBEDOR.RENBEDOR RENBEDORClient)
        {
            var requests = new IndexedRequestCollection(context, null);
            var criteria = new Criteria();
            criteria.Add(new Criterion(IndexedThirdPartyEntity.IndexedRequest, IndexedRequestAttributes.Status, (int)JCRequestStatus.InProgress, Criterion.Operators.Equal));
            // This list of order types must stay in step with RequestListHaveRENBEDORRequest and
            // GetDefaultCriteriaCorpoRequestList. A type missing here is never refreshed.
            criteria.Add(new Criterion(IndexedThirdPartyEntity.IndexedRequest, IndexedRequestAttributes.OrderType, new[] { (int)JCRequestType.NameSearch, (int)JCRequestType.Entreprise,(int)JCRequestType.Incorporation,(int)JCRequestType.DataExtractFRCorporate,(int)JCRequestType.InitialReturn }, Criterion.Operators.ValueIn));
            if (requests.Load(criteria) == Status.NoError)
            {
                foreach (var request in requests)
                {
                    // Every entry loaded here matched the InProgress filter, so the previous
                    // status is fixed as InProgress. The refresh methods compare the new status
                    // with it to decide whether to save.
                    var oldStatus = JCRequestStatus.InProgress;
                    if (request != null)
                    {
                        if (request.OrderType == JCRequestType.NameSearch)
                        {
                            // Create returns the stored request as its concrete type. The as-cast
                            // gives null for any other type, and each refresh method returns early
                            // on null.
                            var nameSearchRequest = ThirdPartyDataCreator.Instance.Create(request.Id, context) as NameSearchData;
                            RefreshNameSearch(oldStatus, nameSearchRequest, RENBEDORClient, SYRANORClient, context);
                        }
                        else if (request.OrderType == JCRequestType.Entreprise)
                        {
                            var entreprise = ThirdPartyDataCreator.Instance.Create(request.Id, context) as EntrepriseSearchData;
                            RefreshEntrepriseSearch(oldStatus, entreprise, RENBEDORClient, context);
                        }
                        else if (request.OrderType == JCRequestType.Incorporation)
                        {
                            var incorporationData = ThirdPartyDataCreator.Instance.Create(request.Id, context) as IncorporationData;
                            RefreshIncorporation(oldStatus, incorporationData, RENBEDORClient, SYRANORClient, context);
                        }
                        else if (request.OrderType == JCRequestType.DataExtractFRCorporate)
                        {
                            var DataExtractData = ThirdPartyDataCreator.Instance.Create(request.Id, context) as DataExtractData;
                            RefreshDataExtract(oldStatus, DataExtractData, RENBEDORClient, context);
                        }
                        else if (request.OrderType == JCRequestType.InitialReturn)
                        {
                            var InitialReturnData = ThirdPartyDataCreator.Instance.Create(request.Id, context) as InitialReturnData;
                            RefreshInitialReturn(oldStatus, InitialReturnData, RENBEDORClient, context);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A null status from GetNameSearchStatus means the service could not be read, so the
        /// stored status is left as it is. A save here also persists the NUANS number and date that
        /// GetNameSearchStatus set on the request.
        /// </summary>
        private static void RefreshNameSearch(JCRequestStatus oldStatus, NameSearchData request, RENBEDOR.RENBEDOR RENBEDORClient, JCCRAC SYRANORClient, Context context)
        {
            if (request == null) return;

            var status = GetNameSearchStatus(request, context, RENBEDORClient, SYRANORClient);
            if (status != null)
            {
                // The nullable value is turned into the enum through its name. For example,
                // Completed becomes the text Completed and parses back to the same member.
                request.RequestStatus = (JCRequestStatus)Enum.Parse(typeof(JCRequestStatus), status.ToString());
                // A name search that is still InProgress is not saved, so polling it again costs
                // no write.
                if (oldStatus != request.RequestStatus)
                    request.Save();
            }
        }
        /// <summary>
        /// Same pattern as RefreshNameSearch. Enterprise searches are read only from RENBEDOR, so
        /// no SYRANOR client is passed.
        /// </summary>
        private static void RefreshEntrepriseSearch(JCRequestStatus oldStatus, EntrepriseSearchData request, RENBEDOR.RENBEDOR RENBEDORClient, Context context)
        {
            if (request == null) return;

            var status = GetEntrepriseSearchStatus(request, context, RENBEDORClient);
            if (status != null)
            {
                request.RequestStatus = (JCRequestStatus)Enum.Parse(typeof(JCRequestStatus), status.ToString());
                if (oldStatus != request.RequestStatus)
                    request.Save();
            }
        }
        /// <summary>
        /// oldStatus is not used here. Each GetIncoStatus overload decides for itself whether to
        /// save.
        /// </summary>
        private static void RefreshIncorporation(JCRequestStatus oldStatus, IncorporationData request, RENBEDOR.RENBEDOR RENBEDORClient, JCCRAC SYRANORClient, Context context)
        {
            if (request == null) return;

            if (request.IsFromRENBEDORService)
                GetIncoStatus(request, context, RENBEDORClient);
            else
                GetIncoStatus(request, context, SYRANORClient);
        }
        /// <summary>
        /// Any non-null errors value on the response stops the refresh, even an empty one. When
        /// orderNumber is null the status stays as stored.
        /// </summary>
        private static void RefreshDataExtract(JCRequestStatus oldStatus, DataExtractData request, RENBEDOR.RENBEDOR RENBEDORClient, Context context)
        {
            if (request == null) return;

            var RENBEDORGetStatusResults = RENBEDORClient.getResults(request.ServiceRefNumber);
            if (RENBEDORGetStatusResults == null || RENBEDORGetStatusResults.errors != null) return;
            if (RENBEDORGetStatusResults.orderNumber != null)
                request.RequestStatus = ConvertRENBEDORStatusToCorpoRequestStatus(RENBEDORClient.GetRENBEDOROrderStatus(RENBEDORGetStatusResults.orderStatus));
            // Only a change to Completed is saved. A change to Unknown is set on the object in
            // memory but not written, so the stored request stays InProgress and is polled again.
            if (request.RequestStatus == oldStatus) return;
            if (request.RequestStatus == JCRequestStatus.Completed)
            {
                request.Save();
            }
        }
        /// <summary>
        /// Step for step the same as RefreshDataExtract, applied to initial returns.
        /// </summary>
        private static void RefreshInitialReturn(JCRequestStatus oldStatus, InitialReturnData request, RENBEDOR.RENBEDOR RENBEDORClient, Context context)
        {
            if (request == null) return;

            var RENBEDORGetStatusResults = RENBEDORClient.getResults(request.ServiceRefNumber);
            if (RENBEDORGetStatusResults == null || RENBEDORGetStatusResults.errors != null) return;
            if (RENBEDORGetStatusResults.orderNumber != null)
                request.RequestStatus = ConvertRENBEDORStatusToCorpoRequestStatus(RENBEDORClient.GetRENBEDOROrderStatus(RENBEDORGetStatusResults.orderStatus));
            if (request.RequestStatus == oldStatus) return;
            if (request.RequestStatus == JCRequestStatus.Completed)
            {
                request.Save();
            }
        }
        /// <summary>
        /// Reads one extract's result without saving anything. A null response gives null. A load
        /// failure or any client exception gives a result built from the exception instead of
        /// throwing.
        /// </summary>
        public static JCESCDataExtractResult GetDataExtractStatus(int DataExtractId, RENBEDOR.RENBEDOR RENBEDORClient, Context context)
        {
            try
            {
                DataExtractData request = ThirdPartyDataCreator.Instance.Create(DataExtractId, context) as DataExtractData;
                // Thrown on purpose so the catch below turns a missing or wrongly typed request
                // into an error result.
                if (request == null) throw new Exception("Unable to load DataExtractData");

                RENBEDORResponse response = RENBEDORClient.getResults(request.ServiceRefNumber);
                if (response == null)
                    return null;
                JCESCDataExtractResult dataResult = new JCESCDataExtractResult(response, context);
                return dataResult;
            }
            catch (Exception e)
            {
                return new JCESCDataExtractResult(e);
            }
        }

        /// <summary>
        /// Any exception from the client call ends the refresh without logging. The status is
        /// replaced only when the response has no error and carries a JCCRACIncoStatus, and it is
        /// saved only when IsDirty reports a change. A response with no error but another payload
        /// type is ignored.
        /// </summary>
        private static void GetIncoStatus(IncorporationData request, Context context, JCCRAC SYRANORClient)
        {
            JCCRACResponseMessage msg = null;
            try
            {
                msg = SYRANORClient.GetIncoStatus(request.ServiceRefNumber, true);
            }
            catch
            {
                return;
            }
            if (msg == null)
                return;
            if (!msg.HasError && msg.Data is JCCRACIncoStatus)
            {
                if (msg.Data is JCCRACIncoStatus)
                {
                    request.RequestStatus = (msg.Data as JCCRACIncoStatus).IncoStatus;
                    if (request.IsDirty)
                        request.Save();
                }
            }
            else if (msg.HasError)
            {
                // Error messages are logged inside a method scope named RefreshStatus, one entry
                // per message.
                using (LoggerHelper.CreateMethodLogger(Log, "RefreshStatus"))
                {
                    foreach (JCCRACErrorMessage err in msg.Messages)
                    {
                        Log.Error((err.FullErrorMessage));
                    }
                }
            }
        }

        private static void GetIncoStatus(IncorporationData request, Context context, RENBEDOR.RENBEDOR RENBEDORClient)
        {
            // The RENBEDOR path leaves any saving to BTESCIncorporation. The returned result is not
            // used here.
            JCESCIncoResult iResult = BTESCIncorporation.GetIncoStatus(request, RENBEDORClient, context);
        }


        /// <summary>
        /// Doesn't save request because everytime we return the name search list, we will query the web service to get the status, which is not necessary.
        /// Thus, we do it only in the refresh status
        /// </summary>
        private static JCRequestStatus? GetNameSearchStatus(NameSearchData request, Context context, RENBEDOR.RENBEDOR RENBEDORClient, JCCRAC SYRANORClient)
        {
            // Both branches return null on any exception. The caller then leaves the request
            // untouched.
            if (request.IsFromRENBEDORService)
            {
                int? statusCode = null;
                try
                {
                    var result = RENBEDORClient.getResults(request.ServiceRefNumber);
                    if (result == null) return null;
                    statusCode = result.orderStatus;
                    // With no order status from the service, the request counts as still in
                    // progress.
                    JCRequestStatus status = JCRequestStatus.InProgress;
                    if (statusCode != null)
                        status = ConvertRENBEDORStatusToCorpoRequestStatus(RENBEDORClient.GetRENBEDOROrderStatus(statusCode));
                    if (status == JCRequestStatus.Completed)
                    {
                        // The report number is the first value of the first result and the date is
                        // the third value. A shorter array throws, and the catch returns null, so
                        // even the Completed status is not applied.
                        if (result.results != null && result.results[0].values != null)
                        {
                            request.NUANSReportNumber = result.results[0].values[0].value;
                            DateTime? date = RENBEDOR.Utils.ParseDateTime(result.results[0].values[2].value, c_DateFormat, Utils.ContextCultureInfoHelper.CreateCulture(context, "en"));
                            // Convert.ToDateTime turns a null parse result into DateTime.MinValue
                            // rather than throwing.
                            request.NUANSReportDate = Convert.ToDateTime(date);
                        }
                    }
                    return status;
                }

                catch
                {
                    return null;
                }
            }
            else
            {
                try
                {
                    // The SYRANOR service takes a numeric reference, so a non-numeric
                    // ServiceRefNumber throws and ends in the null return below.
                    JCCRACNameSearchStatus resultIntern = SYRANORClient.getNameSearchStatus(Convert.ToInt32(request.ServiceRefNumber));
                    // On the Proceed code, the reserved number and its date become the NUANS
                    // report number and date.
                    JCRequestStatus status = ConvertSYRANORNameSearchStatusToCorpoRequestStatus(resultIntern);
                    if (status == JCRequestStatus.Completed)
                    {
                        request.NUANSReportNumber = resultIntern.ReservedNumber;
                        request.NUANSReportDate = resultIntern.ReservedNumberDate;
                    }
                    return status;
                }
                catch
                {
                    return null;
                }
            }
        }
        /// <summary>
        /// Same status mapping as the RENBEDOR branch of GetNameSearchStatus, but it reads no
        /// result values. An exception or a null response gives null, and the caller then keeps the
        /// stored status.
        /// </summary>
        private static JCRequestStatus? GetEntrepriseSearchStatus(EntrepriseSearchData request, Context context, RENBEDOR.RENBEDOR RENBEDORClient)
        {
            int? statusCode = null;
            try
            {
                var result = RENBEDORClient.getResults(request.ServiceRefNumber);
                if (result == null) return null;
                statusCode = result.orderStatus;
                JCRequestStatus status = JCRequestStatus.InProgress;
                if (statusCode != null)
                    status = ConvertRENBEDORStatusToCorpoRequestStatus(RENBEDORClient.GetRENBEDOROrderStatus(statusCode));

                return status;
            }

            catch
            {
                return null;
            }
        }


        /// <summary>
        /// Status holds a numeric code, so each NameSearchStatus member is cast to int for the
        /// comparison. For example, the Reject code maps to Rejected.
        /// </summary>
        private static JCRequestStatus ConvertSYRANORNameSearchStatusToCorpoRequestStatus(JCCRACNameSearchStatus NameSearchStatus)
        {
            switch (NameSearchStatus.Status)
            {
                case (int)JCCRAC.NameSearchStatus.Pending:
                    return JCRequestStatus.InProgress;
                case (int)JCCRAC.NameSearchStatus.Proceed:
                    return JCRequestStatus.Completed;
                case (int)JCCRAC.NameSearchStatus.Reject:
                    return JCRequestStatus.Rejected;
                // Unrecognised SYRANOR codes are treated as still pending, so the order keeps being
                // polled.
                default:
                    return JCRequestStatus.InProgress;
            }
        }

        /// <summary>
        /// NOT_COMPLETE maps to Unknown. RefreshNameSearch and RefreshEntrepriseSearch save that as
        /// a change, while the extract and initial-return refreshes keep it in memory only.
        /// </summary>
        private static JCRequestStatus ConvertRENBEDORStatusToCorpoRequestStatus(RENBEDOROrderStatus RENBEDORStatus)
        {
            switch (RENBEDORStatus)
            {                
                case RENBEDOROrderStatus.PENDING:
                    return JCRequestStatus.InProgress;
                case RENBEDOROrderStatus.COMPLETED:
                    return JCRequestStatus.Completed;
                case RENBEDOROrderStatus.NOT_COMPLETE:
                    return JCRequestStatus.Unknown;
                // Unrecognised RENBEDOR statuses keep the order in progress, so it is polled again.
                default:
                    return JCRequestStatus.InProgress;
            }
        }

        /// <summary>
        /// A RENBEDOR client is created when none is passed. Null is returned unless the request is
        /// an enterprise search whose jurisdiction abbreviation is exactly ON; this comparison is
        /// case-sensitive.
        /// </summary>
        public static JCESCOBNISCorporation GetOBNISCorporationData(int requestid, Context context,RENBEDOR.RENBEDOR RENBEDORClient = null)
        {
            if (RENBEDORClient == null)
                RENBEDORClient = new RENBEDOR.RENBEDOR(context,true);
            var requestData = ThirdPartyDataCreator.Instance.Create(requestid, context) as EntrepriseSearchData;
            if (RENBEDORClient == null || requestData == null || requestData.JuridictionAbbrev != "ON")
                return null;
            JCESCOBNISCorporation result = RENBEDORClient.GetOBNISCorporation(requestData.ServiceRefNumber);
            return result;
        }
        /// <summary>
        /// The counterpart of GetOBNISCorporationData: it serves enterprise searches from any
        /// jurisdiction except ON. Here the comparison ignores case, so on also returns null.
        /// </summary>
        public static JCESCCOVRProfile GetCOVRProfile(int requestid, Context context, RENBEDOR.RENBEDOR RENBEDORClient = null)
        {
            if (RENBEDORClient == null)
                RENBEDORClient = new RENBEDOR.RENBEDOR(context,true);
            var requestData = ThirdPartyDataCreator.Instance.Create(requestid, context) as EntrepriseSearchData;
            if (RENBEDORClient == null || requestData == null ||  requestData.JuridictionAbbrev.ToLower() == "ON".ToLower())
                return null;
            JCESCCOVRProfile result = RENBEDORClient.GetCOVRProfile(requestData.ServiceRefNumber);
            return result;
        }

        /// <summary>
        /// Chooses the file source by the service the request came from. Each branch creates its
        /// own client. The RENBEDOR branch never returns null, and the SYRANOR branch returns an
        /// empty list when there is nothing to fetch.
        /// </summary>
        public static IEnumerable<IIncorpoFile> GetPDF(CorpoRequestData request, Context context)
        {
            if (request.IsFromRENBEDORService)
            {
                return GetESCPDF(request, context);
            }
            else
            {
                return GetCRACPDF(request, context);
            }
        }

        /// <summary>
        /// Looks only at status and order type, not at which service a request came from. Loading
        /// stops at one record because only whether a match exists is needed.
        /// </summary>
        public static bool RequestListHaveSYRANORRequest(Context context)
        {
            var ge2 = new IndexedRequestCollection(context);
            ge2.SortDescriptor.Add(IndexedThirdPartyEntity.IndexedRequest, StandardAttributes.ID);
            Criteria filterJurByUser = new Criteria();
            filterJurByUser.Add(new Criterion(IndexedThirdPartyEntity.IndexedRequest, IndexedRequestAttributes.Status, (int)JCRequestStatus.InProgress, Criterion.Operators.Equal));
            // Only name searches and incorporations can go through SYRANOR, so only those types are
            // checked.
            filterJurByUser.Add(new Criterion(IndexedThirdPartyEntity.IndexedRequest, IndexedRequestAttributes.OrderType, new[] { (int)JCRequestType.NameSearch,(int)JCRequestType.Incorporation }, Criterion.Operators.ValueIn));
            if (ge2.Load(filterJurByUser, 0, 1) == Status.NoError)
            {
                if (ge2.Count > 0)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Same existence check over the five order types that RefreshAllIncoStatus polls. It is
        /// true when any in-progress request of those types exists.
        /// </summary>
        public static bool RequestListHaveRENBEDORRequest(Context context)
        {
            var ge2 = new IndexedRequestCollection(context);
            ge2.SortDescriptor.Add(IndexedThirdPartyEntity.IndexedRequest, StandardAttributes.ID);
            Criteria filterJurByUser = new Criteria();
            filterJurByUser.Add(new Criterion(IndexedThirdPartyEntity.IndexedRequest, IndexedRequestAttributes.Status, (int)JCRequestStatus.InProgress, Criterion.Operators.Equal));
            filterJurByUser.Add(new Criterion(IndexedThirdPartyEntity.IndexedRequest, IndexedRequestAttributes.OrderType, new[] { (int)JCRequestType.NameSearch, (int)JCRequestType.Entreprise, (int)JCRequestType.Incorporation, (int)JCRequestType.DataExtractFRCorporate, (int)JCRequestType.InitialReturn }, Criterion.Operators.ValueIn));
            if (ge2.Load(filterJurByUser, 0, 1) == Status.NoError)
            {
                if (ge2.Count > 0)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Data is loaded from the index entry when the caller does not pass it. Any order type can
        /// be exported except an enterprise request whose specific type is not EntrepriseSearch.
        /// </summary>
        public static bool CanExportCorporationData(IndexedRequest IndexedRequestData, CorpoRequestData Data = null, OBVATO.Core.DataObjects.Context context = null)
        {
            if (IndexedRequestData == null) return false;
            else
            {
                if (Data == null)
                {
                    Data = ThirdPartyDataCreator.Instance.Create(IndexedRequestData.Id, context) as CorpoRequestData;
                    if (Data == null)
                        return false;
                }
                if (IndexedRequestData.OrderType == JCRequestType.Entreprise)
                {
                    if ((Data as EntrepriseSearchData).SpecificType != JCEntrepriseSearchTypeName.EntrepriseSearch)
                        return false;
                }                
                return true;
            }
        }

        /// <summary>
        /// Only an incorporation whose state is NotIncorporated can be reset. Any other order type,
        /// a missing entry or a failed load gives false.
        /// </summary>
        public static bool CanResetIncorporation(IndexedRequest IndexedRequestData, CorpoRequestData Data = null, OBVATO.Core.DataObjects.Context context = null)
        {
            if (IndexedRequestData == null || IndexedRequestData.OrderType != JCRequestType.Incorporation)
                return false;
            else
            {
                if (Data == null)
                {
                    Data = ThirdPartyDataCreator.Instance.Create(IndexedRequestData.Id, context) as IncorporationData;
                    if (Data == null)
                        return false;
                }
                if ((Data as IncorporationData).IncoStatus == JCIncorporationState.NotIncorporated)
                    return true;
                else
                    return false;
            }
        }

        /// <summary>
        /// Each result file is stored as a temporary Jaltetro document owned by the request (its Id
        /// and ClassId). The new document id is returned together with the file name. A file whose
        /// document creation fails is left out without an error.
        /// </summary>
        public static IEnumerable<CorpoRequestFile>  ReceiveCorpoFile(CorpoRequestData request, Context context)
        {
            var result = new List<CorpoRequestFile>();
            var files = GetPDF(request, context);
            if(files == null)
            {
                return result;
            }
            foreach (var incofile in files)
            {
                JaltetroDoc doc = null;
                var name = incofile.Name;
                // A name without an extension is stored with .pdf added, so report is saved as
                // report.pdf. The returned FileName keeps the name as received.
                if (!Path.HasExtension(name))
                {
                    name = name + ".pdf";
                }
                var status = OBVATO.Core.BusinessTools.BTJaltetro.CreateJALTETRODoc(out doc, context, request.Id, request.ClassId, name, incofile.Data, "", OBVATO.Core.BusinessTools.JaltetroDocSavingMethod.Temporary, "WEB");
                if (status == Status.NoError && doc != null)
                {
                    var file = new CorpoRequestFile();
                    file.FileId = doc.Id.ToString();
                    file.FileName = incofile.Name;
                    result.Add(file);
                }
            }
            return result;
        }

        /// <summary>
        /// Moves each document from the request to the matter: the record is saved with the matter
        /// as owner first, and the physical file is moved second. If the move throws, the owner is
        /// set back and saved again, and the exception is rethrown to the outer catch. That catch
        /// logs it and goes on with the next file.
        /// </summary>
        public static void MoveCorpoFileToMatter(Matter matter, IEnumerable<CorpoRequestFile> files, Context context)
        {
            int requestId = 0;
            int requestClassId = 0;
            foreach (var file in files)
            {
                int id;
                if (int.TryParse(file.FileId, out id))
                {
                    JaltetroDoc doc = JaltetroDocCreator.Instance.Create(id, context);
                    if (doc != null)
                    {
                        // These keep the owner of the last loaded document. The cleanup after the
                        // loop relies on them.
                        requestId = doc.ObjectId;
                        requestClassId = doc.ObjectClassId;
                        // The source path is read while the document still belongs to the request,
                        // and the destination is read after it is re-owned to the matter.
                        OBVATO.Core.BusinessTools.BTJaltetro.PreparePhysicalDocument(doc);
                        var source = OBVATO.Core.BusinessTools.BTJaltetro.GetJaltetroPhysicalPath(context, doc);
                        doc.Name = file.FileName;
                        doc.ObjectId = matter.Id;
                        doc.ObjectClassId = matter.ClassId;
                        var destination = OBVATO.Core.BusinessTools.BTJaltetro.GetJaltetroPhysicalPath(context, doc);
                        // A file is skipped, with its record untouched, when its source is gone or
                        // a file already exists at the destination.
                        if (File.Exists(source) && !File.Exists(destination))
                        {
                            try
                            {
                                if (doc.Save() == Status.NoError)
                                {
                                    try
                                    {
                                        File.Move(source, destination);
                                    }
                                    catch
                                    {
                                        doc.ObjectId = requestId;
                                        doc.ObjectClassId = requestClassId;
                                        doc.Save();
                                        throw;
                                    }
                                }
                            }
                            catch(Exception ex)
                            {
                                OBVATO.Utilities.Logging.LoggerHelper.Exception(Log, ex, Logger.Level.Error);
                            }
                        }
                    }
                }
            }
            // Every document still owned by the last seen request is then deleted, with its
            // physical file if that exists. This covers files that were not moved and any other
            // document on it. If no document loaded, the ids stay 0 and nothing is deleted.
            if (requestClassId > 0 && requestId > 0)
            {
                var DocList = new JaltetroDocCollection(context);
                var filter = new Criteria();
                filter.Add(new Criterion(JaltetroEntity.JaltetroDoc, JaltetroDocAttributes.ObjectId, requestId, Criterion.Operators.Equal));
                filter.Add(new Criterion(JaltetroEntity.JaltetroDoc, JaltetroDocAttributes.ObjectClassId, requestClassId, Criterion.Operators.Equal));
                if (DocList.Load(filter) == Status.NoError)
                {
                    foreach (var doc in DocList)
                    {
                        var source = OBVATO.Core.BusinessTools.BTJaltetro.GetJaltetroPhysicalPath(context, doc);
                        if (File.Exists(source))
                        {
                            OBVATO.Utilities.Helpers.FileHelper.DeleteOrRetry(source);
                        }
                        doc.Delete();
                    }
                }
            }
        }

        /// <summary>
        /// Returns 0 for request types that carry no matter, such as name and enterprise searches.
        /// </summary>
        public static int GetCorpoRequestMatterId(CorpoRequestData request)
        {
            int Result = 0;
            if (request is IncorporationData)
                Result = (request as IncorporationData).MatterId;
            else if (request is DataExtractData)
                Result = (request as DataExtractData).MatterId;
            else if (request is InitialReturnData)
                Result = (request as InitialReturnData).MatterId;
            return Result;
        }

        /// <summary>
        /// Only the order-type filter, with no status condition, so listings can include requests
        /// in any state. Callers can add further criteria to it.
        /// </summary>
        public static Criteria GetDefaultCriteriaCorpoRequestList()
        {
            var criteria = new Criteria();
            criteria.Add(new Criterion(IndexedThirdPartyEntity.IndexedRequest, IndexedRequestAttributes.OrderType, new[] { (int)JCRequestType.NameSearch, (int)JCRequestType.Entreprise, (int)JCRequestType.Incorporation, (int)JCRequestType.DataExtractFRCorporate, (int)JCRequestType.InitialReturn }, Criterion.Operators.ValueIn));
            return criteria;
        }     
        /// <summary>
        /// The jurisdiction abbreviation is compared with the Quebec and Ontario divisions,
        /// ignoring case. The result is null if either division cannot be loaded or if neither one
        /// matches.
        /// </summary>
        public static Division GetDivisionFromRequest(CorpoRequestData request, Context context)
        {
            var DivisionQuebec = BTIncorporation.GetQuebecDivision(context);
            var DivisionOntario = BTIncorporation.GetOntarioDivision(context);
            if (DivisionOntario == null || DivisionQuebec == null)
                return null;
            else if (request.JuridictionAbbrev.ToLower() == DivisionQuebec.Abbreviation.ToLower())
            {
                return DivisionQuebec;
            }
            else if (request.JuridictionAbbrev.ToLower() == DivisionOntario.Abbreviation.ToLower())
            {
                return DivisionOntario;
            }
            return null;
        }
        /// <summary>
        /// Creates its own SYRANOR client. Name searches always query the status, and request types
        /// other than name search and incorporation return the empty list at once.
        /// </summary>
        private static IEnumerable<IIncorpoFile> GetCRACPDF(CorpoRequestData request, Context context)
        {
            IEnumerable<IIncorpoFile> files = new List<JCCRACFinalDocument>();
            var SYRANORClient = new JCCRAC(context, true, true);
            IFinalDocumentStatus status = null;
            if (request is NameSearchData)
            {
                // Convert.ToInt32 throws on a non-numeric reference. There is no catch here, so
                // the exception reaches the caller.
                status = SYRANORClient.getNameSearchStatus(Convert.ToInt32(request.ServiceRefNumber));
            }
            else if (request is IncorporationData)
            {
                var incorporationData = request as IncorporationData;
                // SYRANOR only offers final documents once the incorporation is done. Before that, an
                // empty list is returned.
                if (incorporationData.IncoStatus == JCIncorporationState.Incorporated)
                {
                    var Result = SYRANORClient.GetIncoStatus(incorporationData.ServiceRefNumber, false);
                    // A null response, or a payload that is not a JCCRACIncoStatus, leaves status
                    // null and gives the empty list.
                    status = Result != null ? Result.Data as JCCRACIncoStatus : null;
                }
            }
            else
            {
                return files;
            }
            if (status != null && status.FinalDocument != null && status.FinalDocument.Count > 0)
            {
                // GetFileStream is called on the final-document list, and that same list is then
                // returned as the files.
                SYRANORClient.GetFileStream(status.FinalDocument);
                files = status.FinalDocument;
            }
            return files;
        }
        private static IEnumerable<IIncorpoFile> GetESCPDF(CorpoRequestData request, Context context)
        {
            var ESClient = new RENBEDOR.RENBEDOR(context, true);
            IEnumerable<IIncorpoFile> files = ESClient.getResultFiles(request.ServiceRefNumber);
            // A missing result from RENBEDOR becomes an empty list, so callers can iterate without a
            // null check.
            if (files == null)
                files = new List<IIncorpoFile>(); ;
            return files;
        }
        /// <summary>
        /// Creates the logger named OBVATO.Incorporation on first access and returns the cached one
        /// after that.
        /// </summary>
        private static Logger Log
        {
            get
            {
                if (m_logger == null)
                    m_logger = Logger.GetLogger("OBVATO.Incorporation");

                return m_logger;
            }
        }

    }
}
