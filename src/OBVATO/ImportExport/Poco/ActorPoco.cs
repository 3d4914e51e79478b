/*
 * Holds an actor's data as settable properties without logic; nested lists are never created here,
 * so each stays null until assigned.
 */
using System.Collections.Generic;
using System;

namespace OBVATO.ImportExport.Poco
{
	public class ActorPoco
	{
		/// <summary>
		/// Type is a plain int, so nothing limits it to these two constants.
		/// </summary>
		public const int c_PhysicalActor = 0;
		public const int c_MoralActor = 1;
		public string UniqueIdentifier { get; set; }
		public int Type { get; set; }
		public string Name { get; set; }
		public string FirstName { get; set; }
		public string LastName { get; set; }
		public string Language { get; set; }
		public int Gender { get; set; }
		public List<PhonePoco> Phones { get; set; }
		public List<EmailPoco> Emails { get; set; }
		public List<AddressPoco> Addresses { get; set; }
		public List<ClassificationPoco> Classifications { get; set; }
		public List<IdNumberPoco> IdNumbers { get; set; }
		public DateTime? Start { get; set; }
		public DateTime? End { get; set; }
		public List<ContactPoco> Contacts { get; set; }
		/// <summary>
		/// Company is itself an actor, allowing nesting.
		/// </summary>
		public ActorPoco Company { get; set; }
		public bool IsEmployee { get; set; }
	}
}
