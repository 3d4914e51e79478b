/*
 * Enumerations shared by the request code: request types and statuses, incorporation wizard
 * states, name and enterprise search kinds, and the attribute numbers of registry requests, the
 * indexed request list and the request report. IndexedRequest stores OrderType and OrderStatus as
 * integers, so the numbers persist and must not change. Aliases give extra names to existing
 * numbers without adding values, and which name ToString returns for a shared number is not fixed
 * by the language. LocalizableDescription ties a member to display text in ThirdPartyStrings;
 * members without one have no such text.
 */
using OBVATO.Utilities;
using OBVATO.Core.Types;
using JCR = OBVATO.Core.Resources;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.BusinessTools.IndexedXXX;
using JCCORELIBTHIRDPARTY = OBVATO.Core.ThirdParty;

namespace OBVATO.Core.ThirdParty.DataObjects
{
	/// <summary>
	/// Every distinct type has an explicit number from 0 to 11. IndexedRequest maps requests that
	/// are neither registry nor Maitre imports to ConsignO, AsyncReport or ConflictImport, falling
	/// back to DataExtract.
	/// </summary>
	public enum JCRequestType
	{
		[LocalizableDescription("CorpoRequestIncorporation", typeof(JCCORELIBTHIRDPARTY.Resources.ThirdPartyStrings))]
		Incorporation = 0,
		[LocalizableDescription("CorpoRequestNameSearch", typeof(JCCORELIBTHIRDPARTY.Resources.ThirdPartyStrings))]
		NameSearch = 1,
		[LocalizableDescription("CorpoRequestEntrepriseSearch", typeof(JCCORELIBTHIRDPARTY.Resources.ThirdPartyStrings))]
		EntrepriseSearch = 2,
		DataExtract = 3,
		InitialReturn = 4,
		ImportMaitre = 5,
		ConsignO = 6,
		[LocalizableDescription("HardDeleteMatterRequestType", typeof(JCCORELIBTHIRDPARTY.Resources.ThirdPartyStrings))]
		HardDeleteMatter = 7,
		[LocalizableDescription("InvoiceDraftRequestType", typeof(JCCORELIBTHIRDPARTY.Resources.ThirdPartyStrings))]
		InvoiceDraft = 8,
		[LocalizableDescription("JurieditRequestType", typeof(JCCORELIBTHIRDPARTY.Resources.ThirdPartyStrings))]
		Juriedi = 9,
		[LocalizableDescription("ConflictImportRequestType", typeof(JCCORELIBTHIRDPARTY.Resources.ThirdPartyStrings))]
		ConflictImport = 10,
		/// <summary>
		/// BTRequest.IsReportAlreadyRequested filters the index on this value.
		/// </summary>
		AsyncReport = 11, 
		// Names the other parts use for the types above.
		Corpo = EntrepriseSearch,
		Entreprise = EntrepriseSearch,
		Name = NameSearch,
		OntarioDataExtract = DataExtract,
		DataExtractFRCorporate = DataExtract,
	}

	/// <summary>
	/// Statuses 0 to 12 are explicit, the aliases reuse them, and the answer statuses continue from
	/// 13 to 19. A new status needs the next free number, 20.
	/// </summary>
	public enum JCRequestStatus
	{
		[LocalizableDescription("RENBEDORRequestOrderRequested", typeof(JCCORELIBTHIRDPARTY.Resources.ThirdPartyStrings))]
		Requested = 0,
		[LocalizableDescription("RENBEDORRequestOrderComplete", typeof(JCCORELIBTHIRDPARTY.Resources.ThirdPartyStrings))]
		Complete = 1,
		[LocalizableDescription("RENBEDORRequestOrderFailed", typeof(JCCORELIBTHIRDPARTY.Resources.ThirdPartyStrings))]
		Failed = 2,
		[LocalizableDescription("RENBEDORRequestOrderInvoiced", typeof(JCCORELIBTHIRDPARTY.Resources.ThirdPartyStrings))]
		Invoiced = 3,
		[LocalizableDescription("RENBEDORRequestOrderListResults", typeof(JCCORELIBTHIRDPARTY.Resources.ThirdPartyStrings))]
		ListResults = 4,
		[LocalizableDescription("RENBEDORRequestOrderDeleted", typeof(JCCORELIBTHIRDPARTY.Resources.ThirdPartyStrings))]
		Deleted = 5,
		[LocalizableDescription("RequestOrderInProgress", typeof(JCCORELIBTHIRDPARTY.Resources.ThirdPartyStrings))]
		InProgress = 6,
		[LocalizableDescription("RequestOrderReady", typeof(JCCORELIBTHIRDPARTY.Resources.ThirdPartyStrings))]
		Ready = 7,
		[LocalizableDescription("RequestOrderDeclined", typeof(JCCORELIBTHIRDPARTY.Resources.ThirdPartyStrings))]
		Declined = 8,
		[LocalizableDescription("RequestOrderExpired", typeof(JCCORELIBTHIRDPARTY.Resources.ThirdPartyStrings))]
		Expired = 9,
		[LocalizableDescription("RequestOrderDraft", typeof(JCCORELIBTHIRDPARTY.Resources.ThirdPartyStrings))]
		Draft = 10,
		[LocalizableDescription("RequestOrderDraftArchived", typeof(JCCORELIBTHIRDPARTY.Resources.ThirdPartyStrings))]
		DraftArchived = 11,
		[LocalizableDescription("RequestOrderInactive", typeof(JCCORELIBTHIRDPARTY.Resources.ThirdPartyStrings))]
		Inactive = 12,
		// Names the other parts use for the statuses above: an order just placed, done, invoiced
		// (which ends a service order successfully), declined.
		Pending = Requested,
		Completed = Complete,
		Realized = Complete,
		Invoice = Invoiced,
		Succeed = Invoiced,
		Refused = Declined,
		Rejected = Declined,
		// Statuses of the government services' answers and of the incorporation steps.
		Accepted = 13,
		Approved = Accepted,
		New = 14,
		Waiting = 15,
		Cancelled = 16,
		Adjourned = 17,
		CreateEnterprise = 18,
		Unknown = 19,
	}

	/// <summary>
	/// States 0 to 9 are explicit. From NotYetSent = 10 on, each member takes the previous value
	/// plus one, so inserting a member renumbers every later one.
	/// </summary>
	public enum JCIncorporationState
	{
		EditActor = 0,
		EditMatter = 1,
		InCreation = 2,
		Created = 3,
		NameValidationInProgress = 4,
		[LocalizableDescription("RENBEDORRequestOrderRequested", typeof(JCCORELIBTHIRDPARTY.Resources.ThirdPartyStrings))]
		Sent = 5,
		[LocalizableDescription("RENBEDORRequestOrderInvoiced", typeof(JCCORELIBTHIRDPARTY.Resources.ThirdPartyStrings))]
		Invoiced = 6,
		[LocalizableDescription("RENBEDORRequestOrderComplete", typeof(JCCORELIBTHIRDPARTY.Resources.ThirdPartyStrings))]
		Completed = 7,
		[LocalizableDescription("RENBEDORRequestOrderFailed", typeof(JCCORELIBTHIRDPARTY.Resources.ThirdPartyStrings))]
		Failed = 8,
		// The steps of the Ontario wizard, under the names its parts use: actor, matter, NUANS
		// reports (the wizard started), creation of the articles, sending, sent to the service,
		// invoiced by it.
		NotStarted = EditActor,
		GeneralInfo = EditMatter,
		Names = InCreation,
		StartedWizard = InCreation,
		/// <summary>
		/// This adds the value 9 even though it sits among the aliases; NotYetSent follows with 10.
		/// </summary>
		CreateIncorporation = 9,
		AddressOrBorrowed = CreateIncorporation,
		SentIncorporation = Created,
		CommittedServices = Sent,
		Finalized = Invoiced,
		Sended = Sent,
		Creating = InCreation,
		// The steps of the other incorporation wizards.
		NotYetSent = 10,
		PerformingSearch,
		FormDataEntering,
		SendingToGov,
		SendingToSYRANOR,
		Editing,
		Initial,
		PartialData,
		Verified,
		SentToRC,
		Docs,
		Accepted,
		Aborted,
		Rejected,
		WaitToSend,
		Realized,
		Validated,
		CreatingDocument,
		CreatingClient,
		CreatingMatter,
		SendingDocument,
		FoundFromMCO,
		CreatingScanning,
		Scanning,
		Closed,
		New,
		ActorStepDone,
		RequestStepDone0,
		MatterStepDone,
		SetCorpo,
		Refusedincorpo,
		SendCorpo,
		Request,
		RefusedRequest,
		ActorCreated,
		Form,
		IncoCreated,
		Refused,
		Approved,
		Adjourned,
		MatterCreated,
		StartIncorporation,
		NewIncorporation,
		IncorporationInformationQuerry,
		ContinueIncorporation,
		NotIncorporated,
		Incorporated,
	}

	#region RENBEDORRequest
	/// <summary>
	/// Explicit numbers 0 to 8.
	/// </summary>
	public enum RENBEDORRequestAttributes
	{
		OrderId = 0,
		OrderName = 1,
		OrderStatus = 2,
		OrderDate = 3,
		OrderUser = 4,
		OrderType = 5,
		IncorporationRefNumber = 6,
		MatterId = 7,
		DivisionId = 8,
	}

	/// <summary>
	/// The first five values take 0 to 4 implicitly; the SYRANOR values start at 10 and count upward,
	/// so inserting a member shifts every later value, None included.
	/// </summary>
	public enum JCNameSearchTypeName
	{
		ESCOBNISReport,
		RENBEDORStaffAssisted,
		ESCNUANSReport,
		RENBEDORCorporateFile,
		RENBEDORNationwideNameValidation,
		[LocalizableDescription("SYRANORSimpleSearch", typeof(JCCORELIBTHIRDPARTY.Resources.ThirdPartyStrings))]
		SYRANORSimpleSearch = 10,
		[LocalizableDescription("SYRANORSimpleSearchPriority", typeof(JCCORELIBTHIRDPARTY.Resources.ThirdPartyStrings))]
		SYRANORSimpleSearchPriority,
		[LocalizableDescription("SYRANORSimpleSearchReservation", typeof(JCCORELIBTHIRDPARTY.Resources.ThirdPartyStrings))]
		SYRANORSimpleSearchReservation,
		[LocalizableDescription("SYRANORSimpleSearchReservationPriority", typeof(JCCORELIBTHIRDPARTY.Resources.ThirdPartyStrings))]
		SYRANORSimpleSearchReservationPriority,
		[LocalizableDescription("SYRANORCompleteSearch", typeof(JCCORELIBTHIRDPARTY.Resources.ThirdPartyStrings))]
		SYRANORCompleteSearch,
		[LocalizableDescription("SYRANORCompleteSearchPriority", typeof(JCCORELIBTHIRDPARTY.Resources.ThirdPartyStrings))]
		SYRANORCompleteSearchPriority,
		[LocalizableDescription("SYRANORCompleteSearchReservation", typeof(JCCORELIBTHIRDPARTY.Resources.ThirdPartyStrings))]
		SYRANORCompleteSearchReservation,

		[LocalizableDescription("SYRANORSimpleSearchNUANS", typeof(JCCORELIBTHIRDPARTY.Resources.ThirdPartyStrings))]
		SYRANORSimpleSearchNUANS,
		[LocalizableDescription("SYRANORSimpleSearchNUANSPriority", typeof(JCCORELIBTHIRDPARTY.Resources.ThirdPartyStrings))]
		SYRANORSimpleSearchNUANSPriority,
		[LocalizableDescription("SYRANORCompleteSearchNUANS", typeof(JCCORELIBTHIRDPARTY.Resources.ThirdPartyStrings))]
		SYRANORCompleteSearchNUANS,
		[LocalizableDescription("SYRANORCompleteSearchNUANSPriority", typeof(JCCORELIBTHIRDPARTY.Resources.ThirdPartyStrings))]
		SYRANORCompleteSearchNUANSPriority,
		/// <summary>
		/// Counting up from SYRANORSimpleSearch = 10, None is 21.
		/// </summary>
		None,
		// A NUANS report ordered from the registry service.
		Regular = ESCNUANSReport,
		// The name validation of a Quebec incorporation.
		BTNameSearch,
	}

	/// <summary>
	/// Shares member names with JCNameSearchTypeName but not its numbers, e.g. RENBEDORCorporateFile is
	/// 2 here and 3 there.
	/// </summary>
	public enum JCEntrepriseSearchTypeName
	{
		ESCOBNISReport = 0,
		RENBEDORStaffAssisted = 1,
		RENBEDORCorporateFile = 2,
		RENBEDORNationwideNameValidation = 3,
		EntrepriseSearch = 4,
	}

	#endregion

	#region IndexedRequest

	/// <summary>
	/// The single entity, 0, that every criterion on the indexed request list names.
	/// </summary>
	public enum IndexedThirdPartyEntity
	{
		Request,
		IndexedRequest = Request,
	}

	/// <summary>
	/// Implicit numbers 0 to 6 in declaration order. Status and RequestClassId alias 3 and 4, and
	/// reordering members changes which column each property and criterion reads.
	/// </summary>
	public enum IndexedRequestAttributes
	{
		OrderByActorId,
		OrderDate,
		OrderNumber,
		OrderStatus,
		OrderType,
		MatterId,
		RequestMode,
		Status = OrderStatus,
		RequestClassId = OrderType,
	}

	#endregion

	#region RequestReport
	/// <summary>
	/// The first six members have the same names and numbers (0 to 5) as IndexedRequestAttributes.
	/// At 6 they part: MatterNumber here, RequestMode there.
	/// </summary>
	public enum RequestReportAttributes
	{
		OrderByActorId,
		OrderDate,
		OrderNumber,
		OrderStatus,
		OrderType,
		MatterId,
		MatterNumber,
		OrderByActorName,
		MatterDescription,
		MatterClientName,
		MatterResponsibleName,
		MatterClientResponsibleName,
		MatterResponsibleId,
		MatterClientResponsibleId

	}
	#endregion
}
