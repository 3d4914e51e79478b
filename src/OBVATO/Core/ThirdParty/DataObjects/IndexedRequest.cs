using System.Data.SqlTypes;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.ThirdParty.DataAccess;
using OBVATO.Core.Types;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using System;

namespace OBVATO.Core.ThirdParty.DataObjects
{
	/// <summary>
	/// Implicit values from 0; keep the member order stable.
	/// </summary>
	public enum SYRANORIncorporationAttributes
	{
		ActorId,
		IncorporationData,
		CreatedToSYRANOR,
		IncorporationSended,
		RefNumber,
		State,
		Provincial,
		UserId,
		MatterId
	}

	/// <summary>
	/// Member order differs from SYRANORIncorporationAttributes, so the same name maps to different
	/// numbers.
	/// </summary>
	public enum RENBEDORIncorporationAttributes
	{
		ActorId, 
		IncorporationData,
		SentRENBEDOR,
		UserId,
		MatterId,
		State,
		RefNumber,
	}

	/// <summary>
	/// Entry of the request list (third_party.indexed_request) for one request: who ordered it and
	/// when, its number, status and type, and its matter. Its id is the request's id.
	/// </summary>
	public class IndexedRequest : IndexedObject<ThirdPartyData>
	{
		private const int c_NumberOfPredeterminedColumns = 1;

		public IndexedRequest(Context context = null)
			: this(0, context)
		{
		}

		public IndexedRequest(int internalId, Context context = null)
			: base(internalId, c_NumberOfPredeterminedColumns, context)
		{
		}

		public IndexedRequest(JCAttributeCollection attributes, Context context = null)
			: base(attributes, c_NumberOfPredeterminedColumns, context)
		{
		}

		internal override DataAccessBase GetDAInstance()
		{
			return new DAIndexedRequest(Context.Storage);
		}

		protected override IBusinessObjectCreator<ThirdPartyData> InstanceCreator
		{
			get { return ThirdPartyDataCreator.Instance; }
		}

		/// <summary>
		/// Brings the entry in line with the request: a deleted request removes it; otherwise the
		/// fields the list shows and searches are copied (order number first, then the searched
		/// name) and the entry is saved.
		/// </summary>
		public override void SyncFrom(ThirdPartyData request)
		{
			if (request.IsDeleted)
			{
				if (!IsNew)
					Delete();
				return;
			}

			Id = request.Id;
			CorpoRequestData corpoRequest = request as CorpoRequestData;
			if (corpoRequest != null)
			{
				OrderType = corpoRequest.RequestType;
				OrderStatus = corpoRequest.RequestStatus;
				OrderNumber = corpoRequest.ServiceRefNumber;
				OrderDate = corpoRequest.Ordered;
				OrderByActorId = corpoRequest.EmployeeId;
				MatterId = GetMatterId(corpoRequest);
			}
			else if (request is ImportMaitreData)
			{
				ImportMaitreBaseMetaData import = (request as ImportMaitreData).MetaData;
				OrderType = JCRequestType.ImportMaitre;
				OrderStatus = (JCRequestStatus)import.OrderStatus;
				OrderNumber = import.OrderNumber;
				OrderDate = import.OrderDate;
				OrderByActorId = import.OrderByActorId;
				MatterId = import.ImportedMatterId == 0 ? (int?)null : import.ImportedMatterId;
			}
			else
			{
				OrderType = GetRequestType(request);
				MatterId = request.Attributes[ThirdPartyDataAttributes.MatterId].CastTo<int?>();
				// A request that follows an order (a signature...) shows where its order stands.
				RequestBaseMetaData order = request.ObjectData as RequestBaseMetaData;
				if (order != null)
				{
					OrderStatus = (JCRequestStatus)order.OrderStatus;
					RequestMode = order.OrderType;
					OrderNumber = order.OrderNumber;
					OrderDate = order.OrderDate;
					OrderByActorId = order.OrderByActorId;
				}
			}

			AddToSearchParts(OrderNumber, true);
			if (request is NameSearchData)
				AddToSearchParts((request as NameSearchData).SearchedName);
			else if (request is EntrepriseSearchData)
				AddToSearchParts((request as EntrepriseSearchData).SearchedName);
			FinalizeSearchParts();
			Save();
		}

		private static int? GetMatterId(CorpoRequestData request)
		{
			int matterId = 0;
			if (request is IncorporationData)
				matterId = (request as IncorporationData).MatterId;
			else if (request is NameSearchData)
				matterId = (request as NameSearchData).MatterId;
			else if (request is DataExtractData)
				matterId = (request as DataExtractData).MatterId;
			else if (request is InitialReturnData)
				matterId = (request as InitialReturnData).MatterId;
			return matterId == 0 ? (int?)null : matterId;
		}

		/// <summary>
		/// The type of a request that is not a registry request, from its class.
		/// </summary>
		private static JCRequestType GetRequestType(ThirdPartyData request)
		{
			if (request is ConsignoRequest)
				return JCRequestType.ConsignO;
			if (request is AsyncReportRequest)
				return JCRequestType.AsyncReport;
			if (request is ConflictCSVImportRequest)
				return JCRequestType.ConflictImport;
			return JCRequestType.DataExtract;
		}

		public int OrderByActorId
		{
			get { return Attributes[IndexedRequestAttributes.OrderByActorId].CastTo<int>(); }
			set { SetAttribute(IndexedRequestAttributes.OrderByActorId, value, nameof(OrderByActorId)); }
		}

		public DateTime? OrderDate
		{
			get { return Attributes[IndexedRequestAttributes.OrderDate].CastTo<DateTime?>(); }
			set { SetNullableAttribute(IndexedRequestAttributes.OrderDate, value, nameof(OrderDate)); }
		}

		public string OrderNumber
		{
			get { return Attributes[IndexedRequestAttributes.OrderNumber].CastTo<string>(); }
			set { SetAttribute(IndexedRequestAttributes.OrderNumber, value, nameof(OrderNumber)); }
		}

		public JCRequestStatus OrderStatus
		{
			get { return (JCRequestStatus)Attributes[IndexedRequestAttributes.OrderStatus].CastTo<int>(); }
			set { SetAttribute(IndexedRequestAttributes.OrderStatus, (int)value, nameof(OrderStatus)); }
		}

		public JCRequestType OrderType
		{
			get { return (JCRequestType)Attributes[IndexedRequestAttributes.OrderType].CastTo<int>(); }
			set { SetAttribute(IndexedRequestAttributes.OrderType, (int)value, nameof(OrderType)); }
		}

		/// <summary>
		/// The kind of the order that the request follows (RequestBaseMetaData.OrderType, an
		/// IndexedRequestData.RequestMode); null for a request that follows no order.
		/// </summary>
		public int? RequestMode
		{
			get { return Attributes[IndexedRequestAttributes.RequestMode].CastTo<int?>(); }
			set { SetNullableAttribute(IndexedRequestAttributes.RequestMode, value, nameof(RequestMode)); }
		}

		public int? MatterId
		{
			get { return Attributes[IndexedRequestAttributes.MatterId].CastTo<int?>(); }
			set { SetNullableAttribute(IndexedRequestAttributes.MatterId, value, nameof(MatterId)); }
		}
	}
}
