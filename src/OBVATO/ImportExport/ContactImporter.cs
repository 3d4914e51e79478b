using OBVATO.Core.DataObjects;

namespace OBVATO.ImportExport
{
	/// <summary>
	/// Imports contacts whose actor and contact-of both map to imported actors.
	/// </summary>
	internal class ContactImporter : BaseImporter<Contact, Contact>
	{
		public ContactImporter(MigrationContext context) : base(context, "contacts",
			x => new ContactCollection(x) { SortDescriptor = { { BusinessEntity.Contact, StandardAttributes.ID, SortOrder.Ascending } } }) { }

		public override bool Validate()
		{
			// Always passes here because actor mappings only exist after the actor import has run.
			return true; // we want to do the validation in the Import function, after the requested Actors are imported.
		}

		/// <summary>
		/// Without actor IDs, no criterion is set and the base query loads every contact.
		/// </summary>
		protected override Status Initialize()
		{
			// if an actor wasn't discarded, add it to the condition
			if (this.Context.ActorIds != null && this.Context.ActorIds.Length > 0)
				this.Criteria = new OBVATO.Core.Filter.Criterion(BusinessEntity.Contact, ContactAttributes.ActorId, this.Context.ActorIds, OBVATO.Core.Filter.Criterion.Operators.IN);

			return base.Initialize();
		}

		protected override Status Import(Contact contactFrom)
		{
			var contactTo = new Contact(0, Context.ContextTo);
			contactTo.CopyFrom(contactFrom, false, null);

			// Returning NEW counts the skip as success, so unmapped contacts leave no mapping
			// entry and do not stop the import.
			contactTo.ActorId = this.Context.Mappings.ActorMapping.Get(contactFrom.ActorId);
			//skip if either Actor isn't found in the mapping
			if (contactTo.ActorId == 0)
				return Status.NEW;

			contactTo.ContactOfId = this.Context.Mappings.ActorMapping.Get(contactFrom.ContactOfId);
			//skip if either ContactOf isn't found in the mapping
			if (contactTo.ContactOfId == 0)
				return Status.NEW;

			contactTo.Role = MigrationUtils.GetLocalizableString("contact_role", contactFrom.Role, this.Context);

			var status = contactTo.Save();
			if (status != Status.NEW)
			{
				Log.Error("Unable to import contact {0} of {1}", contactFrom.Actor.DisplayName, contactFrom.ContactOf.DisplayName);
				return status;
			}

			// Added only after a successful save, so the mapping never points to an unsaved
			// contact.
			this.Context.Mappings.ContactMapping.Add(contactFrom.Id, contactTo.Id);

			return status;
		}
	}
}
