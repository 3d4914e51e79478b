using OBVATO.DataContracts;

using OBVATO.Core.DataObjects;
using OBVATO.Core.BusinessTools;

using OBVATO.Classes;

using System;
using System.Collections.Generic;
using System.Linq;

using OBVATO.Utilities;

using OBVATO.ImportExport.DataObjects;

namespace OBVATO.ImportExport
{
	/// <summary>
	/// Client converter class implementation.
	/// </summary>
	public class ClientConverter : ObjectConverter<DCClient, ClientBO>
	{
		/// <summary>
		/// Constructor. 
		/// </summary>
		public ClientConverter(ConverterContext context)
			: base(context)
		{
		}

		/// <summary>
		/// Creates the business object from the dc class.
		/// </summary>
		/// <param name="dcClient">
		/// The dc client.
		/// </param>
		protected override ClientBO CreateObject(DCClient dcClient, BusinessObject parent = null)
		{
			return new ClientBO(Context);
		}

		/// <summary>
		/// Creates the business dc class from the object.
		/// </summary>
		/// <param name="businessObjectClient">
		/// The business object client.
		/// </param>
		protected override DCClient CreateObject(ClientBO businessObjectClient)
		{
			return new DCClient();
		}

		/// <summary>
		/// Loads the business object.
		/// </summary>
		/// <param name="id">The id of the business object.</param>
		/// <returns>The business object with the specified id.</returns>
		protected override ClientBO LoadObject(int id)
		{
			return Singleton<ClientBOCreator>.Instance.Create(id, Context);
		}

		/// <summary>
		/// Converts the dc client to a business object.
		/// </summary>
		/// <param name="dcClient">Dc client.</param>
		/// <param name="client">Client.</param>
		/// <returns>False if the actor could not be found.</returns>
		protected override bool DoConvert(DCClient dcClient, ClientBO client, BusinessObject parent = null)
		{
			// The base conversion runs first, and its result is overridden with false when the
			// actor cannot be resolved.
			bool ret = base.DoConvert(dcClient, client, parent);

			int actorId = GetActorId(dcClient.ActorId);
			// An actor id of 0 means the external actor was not found. In that case nothing else
			// is copied, including the number, classifications and optional references.
			if (actorId != 0)
			{
				client.Number = dcClient.Number;
				client.ActorId = actorId;

				int responsableId = GetActorId(dcClient.ResponsibleId);
				// A responsible or respondent person that cannot be resolved leaves the current
				// value on the client unchanged instead of clearing it.
				if (responsableId != 0)
					client.ResponsibleId = responsableId;
				int respondentId = GetActorId(dcClient.RespondentId);
				if (respondentId != 0)
					client.RespondentId = respondentId;

				if (dcClient.CorrespondingAddressId != null)
					client.CorrespondingAddressId = GetAddressId(dcClient.CorrespondingAddressId);

				if (dcClient.EmailIds != null)
				{
					List<int> emails = new List<int>();
					// Email ids that cannot be resolved are added as 0, so the list always has the
					// same length as the source list.
					foreach (string id in dcClient.EmailIds)
						emails.Add(GetEmailId(id));

					client.EmailIds = emails;
				}

				if (dcClient.Start != null)
					client.Start = dcClient.Start;
				if (dcClient.End != null)
					client.End = dcClient.End;

				ConvertHelpers.Convert(dcClient.Classifications, client.Classifications, client, Context);
			}
			else
				ret = false;

			return ret;
		}

		/// <summary>
		/// Converts a business object to a dc object.
		/// </summary>
		/// <param name="client">Business object client.</param>
		/// <param name="dcClient">Dc client.</param>
		protected override void DoConvert(ClientBO client, DCClient dcClient)
		{
			base.DoConvert(client, dcClient);

			dcClient.Number = client.Number;
			// ActorId is written as its plain numeric id. It is not looked up in the id mappings.
			dcClient.ActorId = client.ActorId.ToString();

			if (client.ResponsibleId != null)
				dcClient.ResponsibleId = client.ResponsibleId.ToString();

			if (client.RespondentId != null)
				dcClient.RespondentId = client.RespondentId.ToString();

			if (client.CorrespondingAddressId != null)
				dcClient.CorrespondingAddressId = client.CorrespondingAddressId.ToString();

			// An empty email list leaves dcClient.EmailIds unset instead of writing an empty
			// array.
			if (client.EmailIds != null && client.EmailIds.Count > 0)
				dcClient.EmailIds = client.EmailIds.Select(x => x.ToString()).ToArray();

			if (client.Start != null)
				dcClient.Start = client.Start;
			if (client.End != null)
				dcClient.End = client.End;

			dcClient.Classifications = ConvertHelpers.Convert<DCClassificationItemLink>(client.Classifications, Context);
		}

		/// <summary>
		/// Gets the actor id.
		/// </summary>
		/// <param name="stringId">
		/// The string id.
		/// </param>
		private int GetActorId(string stringId)
		{
			return GetBusinessObjectId(stringId, ClassIds.Get(typeof(Actor)).ToString());
		}

		/// <summary>
		/// Gets the address id.
		/// </summary>
		/// <param name="stringId">
		/// The string id.
		/// </param>
		private int GetAddressId(string stringId)
		{
			return GetBusinessObjectId(stringId, ClassIds.Get(typeof(Address)).ToString());
		}

		/// <summary>
		/// Gets the email id.
		/// </summary>
		/// <param name="stringId">
		/// The string id.
		/// </param>
		private int GetEmailId(string stringId)
		{
			return GetBusinessObjectId(stringId, ClassIds.Get(typeof(Email)).ToString());
		}

		/// <summary>
		/// Turns an external id into a business object id, either by parsing it directly or by
		/// looking it up in the context's id mappings for the given class. Returns 0 for an empty
		/// id or a missing mapping.
		/// </summary>
		private int GetBusinessObjectId(string stringId, string stringClassId)
		{
			int id = 0;
			if (!string.IsNullOrEmpty(stringId))
			{
				if (Context.UseBusinessObjectlId)
				{
					id = ConvertHelpers.ToBOId(stringId);
				}
				else if (!string.IsNullOrEmpty(stringClassId))
				{
					IdMapping mapping =
						Context.IdMappings.Get(stringClassId, stringId);
					if (mapping != null)
					{
						id = mapping.ObjectId;
					}
				}
			}
			return id;
		}
	}
}
