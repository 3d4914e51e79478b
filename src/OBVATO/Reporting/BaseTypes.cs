/*
 * Flattens domain objects (emails, ID numbers, classification links, phones and notes) into small
 * row classes of strings and dates that reports can bind to, and also builds a generated list of
 * sample people with addresses. Each row class copies the values it needs in its constructor and
 * keeps no link to the source object. Parameterless constructors leave every property at its
 * default.
 */
#region Using

using System;
using System.ComponentModel;
using System.Collections.Generic;

#endregion

namespace OBVATO.Reporting
{
	#region Usings

	using System;
	using System.Collections.Generic;

	using OBVATO.Core.DataObjects;
	using OBVATO.Utilities;

	#endregion

	#region PersonData

	public class PersonData
	{
		#region Entities

		public int Id { get; set; }
		public string Name { get; set; }
		public DateTime? Bithday { get; set; }
		public AddressOneData Address { get; set; }

		#endregion

		#region Methods

		/// <summary>
		/// Get the list of Person data.
		/// </summary>
		public static List<PersonData> GetPersonData()
		{
			// Builds nine people with Ids 1 through 9, because the loop stops before 10. Each
			// person gets its own new address object, so no two people share one.
			List<PersonData> items = new List<PersonData>();
			for(int i = 1; i < 10; i++)
			{
				var person = new PersonData();
				person.Id = i;
				person.Name = "Name - " + i;
				// Only even Ids get a birthday, set that many years before today: Id 4 gets today
				// minus four years. Odd Ids leave Bithday null.
				if(i % 2 == 0)
					person.Bithday = DateTime.Today.AddYears( -i );

				var location = new AddressOneData();
				location.Street = i + " Street";
				location.City = "City";
				person.Address = location;

				items.Add( person );
			}

			return items;
		}

		#endregion
	}

	#endregion

	#region Address

	public class AddressOneData
	{
		#region Properties

		public string Street { get; set; }
		public string City { get; set; }

		#endregion
	}

	#endregion

	#region RpEmail

	public class RpEmail
	{
		#region Entities

		public string Email { get; set; }
		public string Type { get; set; }

		#endregion

		#region Constructor

		public RpEmail( Email mail )
		{
			Email = mail.Address;
			// There is no null guard here, unlike RpPhone, so mail and mail.Type must both be set.
			Type = mail.Type.Value;
		}

		#endregion
	}

	#endregion

	#region IdNumber

	public class RpIdNumberRow
	{
		#region Entities

		public string Number { get; set; }
		public string Type { get; set; }

		#endregion

		#region Constructor

		public RpIdNumberRow()
		{
		}

		public RpIdNumberRow( IdNumber number )
		{
			Number = number.Value;
			// Reads through Descriptor and then Description, so each of these must be non-null.
			Type = number.Descriptor.Description.Value;
		}

		#endregion
	}

	#endregion

	#region RpClassificationItemLinkRow

	public class RpClassificationItemLinkRow
	{
		#region Entities

		public string Classification { get; set; }
		public string Definition { get; set; }

		#endregion

		#region Constructor

		public RpClassificationItemLinkRow()
		{
		}

		public RpClassificationItemLinkRow( ClassificationItemLink link )
		{
			Classification = link.ClassificationItem.Value.Value;
			Definition = link.ClassificationItem.Definition.Name.Value;
		}

		#endregion
	}

	#endregion

	#region Phone

	public class RpPhone
	{
		#region Entities

		public string Number { get; set; }
		public string Type { get; set; }

		#endregion

		#region Constructor

		public RpPhone( Phone phone )
		{
			// A null phone leaves both Number and Type null instead of throwing.
			if(phone == null)
				return;

			Number = phone.ToString();
			Type = phone.Type.Value;
		}

		#endregion
	}

	#endregion

	#region Note

	public class RpNoteRow
	{
		#region Entities

		public string Note { get; set; }
		public DateTime Date { get; set; }

		#endregion

		#region Constructor

		public RpNoteRow()
		{
		}

		public RpNoteRow( string note, DateTime? date )
		{
			Note = note;
			// Without a date, Date stays at DateTime.MinValue, because the property is not
			// nullable.
			if(date.HasValue)
				Date = date.Value;
		}

		#endregion
	}

	#endregion
}
