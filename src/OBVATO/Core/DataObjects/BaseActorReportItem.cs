/*
 * Exposes an actor's report data (type, phones, emails, addresses, id numbers) stored in the
 * inherited attribute collection, keyed by BaseActorReportAttributes. Phones, addresses and ids
 * are turned into display lines by FormatLinesWithStringId, which is given a list type name; for
 * phones and addresses that name depends on whether Type is a moral actor type.
 */
using System;
using System.Linq.Expressions;
using System.Net.Http;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects.Immovables;
using OBVATO.Core.DataObjects.ReportItems;
using OBVATO.Core.Exceptions;
using OBVATO.Utilities.Extensions;


namespace OBVATO.Core.DataObjects
{
	public class BaseActorReportItem : BaseReportItem
	{
		
		/// <summary>
		/// The base constructor runs first, so the attribute collection exists when Type is
		/// written; the other constructor relies on the supplied attributes already holding a type.
		/// </summary>
		public BaseActorReportItem(ActorType actorType, JCAttributeCollection attributes, Context context) : base(attributes, context)
		{
			this.Type = actorType;
		}

		public BaseActorReportItem(JCAttributeCollection attributes, Context context) : base(attributes, context)
		{
		}


		public ActorType Type
		{
			get
			{
				return this.Attributes[(Enum)BaseActorReportAttributes.Type].CastTo<ActorType>();
			}
			private set
			{
				// Type is stored as an int and cast back to ActorType by the getter.
				this.Attributes[(Enum)BaseActorReportAttributes.Type] = ((object)value).CastTo<int>();
			}
		}

		public string[] Phones
		{
			get
			{
				return this.FormatLinesWithStringId(this.Attributes[(Enum)BaseActorReportAttributes.Phones], this.GetPhoneListTypeName());
			}
		}

		public string[] Emails
		{
			get
			{
				// `as` yields null when the stored value is not a string array.
				return this.Attributes[(Enum)BaseActorReportAttributes.Emails] as string[];
			}
		}

		public string[] Addresses
		{
			get
			{
				return this.FormatLinesWithStringId(this.Attributes[(Enum)BaseActorReportAttributes.Addresses], this.GetAddressListTypeName());
			}
		}

		public string[] NumberIds
		{
			get
			{
				return this.FormatLinesWithStringId(this.Attributes[(Enum)BaseActorReportAttributes.Ids], "id_number_type");
			}
		}

		private string GetAddressListTypeName()
		{
            // Phones and Addresses read Type here, so the type attribute must be set before either
            // is read.
            if(BTActor.IsMoralActorType(this.Type))
            {
				return "moral_address_type";
			}

			return "physical_address_type";
		}

		private string GetPhoneListTypeName()
		{
			if (BTActor.IsMoralActorType(this.Type))
			{
				return "moral_phone_type";
			}

			return "physical_phone_type";
		}

		private string GetEmailListTypeName()
		{
			if (BTActor.IsMoralActorType(this.Type))
			{
				return "moral_email_type";
			}

			return "physical_email_type";
		}

	}
}
