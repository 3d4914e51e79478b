/*
 * Turns a contact into a report card with its actor id, display name, roles, and phone and email
 * rows. When the contact has no actor, the name is empty and both collections stay empty. Roles
 * holds at most the contact's single role value.
 */
namespace OBVATO.Reporting
{
	using System;
	using System.Collections.Generic;

	using OBVATO.Core.DataObjects;

	public class RpContactRegisterCard
	{
		public int ActorId { get; set; }
		public string Name { get; set; }
		public List<string> Roles { get; set; }
		public RpActorCardRowCollection Phones { get; set; }
		public RpActorCardRowCollection Emails { get; set; }

		public RpContactRegisterCard( Contact contact )
		{
			ActorId = contact.ActorId;

			Name = (contact.Actor != null) ? contact.Actor.DisplayName : string.Empty;

			Roles = new List<string>();
			if(contact.Role != null)
			{
				Roles.Add( contact.Role.Value );
			}

			Phones = new RpActorCardRowCollection();
			if(contact.Actor != null)
			{
				foreach(Phone phone in contact.Actor.Phones)
				{
					// Each number is formatted with the PhoneNumberFormat from the actor's context
					// settings.
					Phones.Add( phone.Number.ToString( contact.Actor.Context.ApplicationSettings.PhoneNumberFormat ), phone.Type.ToString() );
				}
			}

			Emails = new RpActorCardRowCollection();
			if(contact.Actor != null)
			{
				foreach(Email email in contact.Actor.Emails)
				{
					Emails.Add( email.Address, email.Type.ToString() );
				}
			}
		}
	}

}
