/*
 * Gathers an actor's client settings for reports: client number, responsible and attention-of
 * names, invoice address, invoice emails, credit limits, and invoice and statement template names.
 * Each related record is loaded by id through a singleton creator. A field is filled only when its
 * id is positive and the lookup returns something, so a missing link leaves null, zero or false.
 * An actor that is not a client keeps IsClient false and an empty InvoiceEmails collection.
 */
namespace OBVATO.Reporting
{
	using System;
	using System.Collections.Generic;
	using System.Linq;

	using OBVATO.Core.BusinessTools;
	using OBVATO.Core.DataObjects;
	using OBVATO.Utilities;

	using OBVATO.Reporting.BusinessTools;

	public class RpActorClientInfo
	{
		public RpActorClientInfo( Actor actor )
		{
			// Created before the client check, so the collection is non-null after construction
			// even for non-clients.
			InvoiceEmails = new RpActorCardRowCollection();

			var client = BTActor.GetClientBO( actor );
			// Both conditions are needed: a client record must exist and BTActor.IsClient must
			// accept the actor.
			if(client != null && BTActor.IsClient( actor ))
			{
				IsClient = true;

				Number = client.Number;

				//if user is dead it doesn't find it...
				if(client.ResponsibleId.HasValue && client.ResponsibleId.Value > 0)
				{
					var erc = Singleton<ActorCreator>.Instance.Create( client.ResponsibleId.Value, actor.Context );
					if(erc != null)
						ERC = erc.DisplayName;
				}
				//if user is dead it doesn't find it...
				if(client.RespondentId.HasValue && client.RespondentId.Value > 0)
				{
					var aoff = Singleton<ActorCreator>.Instance.Create( client.RespondentId.Value, actor.Context );
					if(aoff != null)
						AttentionOf = aoff.DisplayName;
				}

				if(client.CorrespondingAddressId.GetValueOrDefault() > 0)
				{
					var invoiceaddr = Singleton<AddressCreator>.Instance.Create( client.CorrespondingAddressId.GetValueOrDefault(), actor.Context );
					if(invoiceaddr != null)
					{
						InvoiceAddress = BTRpData.FormatAddress( invoiceaddr, false );
					}
				}

				if(client.EmailIds != null && client.EmailIds.Any())
				{
					foreach(var id in client.EmailIds)
					{
						// Emails are loaded with the client's context, while the other lookups use
						// the actor's context.
						var invoiceemail = Singleton<EmailCreator>.Instance.Create( id, client.Context );
						if(invoiceemail != null)
							InvoiceEmails.Add( invoiceemail.Address, invoiceemail.Type.ToString() );
					}
				}

				if(client.CreditLimitInfo != null)
				{
					var ci = new Business.Model.CreditLimitInfoModel( client.CreditLimitInfo, actor.Context );

					UseCreditLimit = ci.UseCreditLimit.GetValueOrDefault();
					// The four limit amounts are read only when UseCreditLimit is true; otherwise
					// they stay 0. A missing value inside an enabled limit also becomes 0.
					if(UseCreditLimit)
					{
						CreditLimitMnt = ci.CreditPriceLimit.GetValueOrDefault();
						CreditLimitHrs = ci.CreditTimeLimit.GetValueOrDefault();
						CreditBlockMnt = ci.CreditPriceBlocking.GetValueOrDefault();
						CreditBlockHrs = ci.CreditTimeBlocking.GetValueOrDefault();
					}
				}

				if(client.InvoiceTemplateId.GetValueOrDefault() > 0)
				{
					var ft = Singleton<FinancialTemplateCreator>.Instance.Create( client.InvoiceTemplateId.GetValueOrDefault(), actor.Context );
					if(ft != null)
						InvoiceTemplate = ft.Name.ToString();
				}

				if(client.AccountStatementTemplateId.GetValueOrDefault() > 0)
				{
					var ft = Singleton<FinancialTemplateCreator>.Instance.Create( client.AccountStatementTemplateId.GetValueOrDefault(), actor.Context );
					if(ft != null)
						StatementTemplate = ft.Name.ToString();
				}

				// ManageStatement is copied for every client, whether or not any template id was
				// set.
				ManageStatement = client.ManageAccountStatement;
			}
		}


		public bool IsClient { get; set; }
		public string Number { get; set; }
		public string ERC { get; set; }
		public string AttentionOf { get; set; }
		public string InvoiceAddress { get; set; }
		public RpActorCardRowCollection InvoiceEmails { get; set; }
		public bool UseCreditLimit { get; set; }
		public decimal CreditLimitMnt { get; set; }
		public decimal CreditLimitHrs { get; set; }
		public decimal CreditBlockMnt { get; set; }
		public decimal CreditBlockHrs { get; set; }
		public string InvoiceTemplate { get; set; }
		public string StatementTemplate { get; set; }
		public bool ManageStatement { get; set; }
	}
}
