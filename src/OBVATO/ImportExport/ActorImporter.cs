/*
 * Copies actors, both physical and moral, from the source context into the target context,
 * plugging into BaseImporter's paged loop. The constructor supplies a source collection sorted by
 * name, then by descending id. Initialize can narrow the load to Context.ActorIds, and
 * AfterSourceLoad bulk-fetches each page's related data before the items are imported. Import
 * copies one actor, saves it, and records source-to-target ids in Context.Mappings for actors,
 * addresses and emails. Id-number descriptors created here are cached per importer instance in
 * m_IdNumberDescriptor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DataObjects.Database;
using OBVATO.Core.Filter;
using OBVATO.Core.Types;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Logging;
using OBVATO.Classes;
using ActorPropIds = OBVATO.Classes.ActorPropIds;

namespace OBVATO.ImportExport
{
    /// <summary>
    /// Each source actor is copied into a new target actor of the same kind, and its related lists
    /// are re-pointed to the target context's lookups.
    /// </summary>
    class ActorImporter : BaseImporter<Actor, Actor>
    {
        /// <summary>
        /// The factory runs once for the count and once per page, so every load shares the same
        /// ordering. Stable paging by offset needs that.
        /// </summary>
        public ActorImporter(MigrationContext context)
             : base(context, "person", (x) => 
             {
                var collection = new ActorCollection(x);                
                collection.SortDescriptor.Add(BusinessEntity.Actor, ActorAttributes.Name, SortOrder.Ascending);
                collection.SortDescriptor.Add(BusinessEntity.Actor, StandardAttributes.Id, SortOrder.Descending);
                return collection;
             })
        {

        }

        public override bool Validate()
        {
            return true; 
        }

        protected override OBVATO.Core.DataObjects.Status Initialize()
        {
            // A null or empty ActorIds leaves Criteria as the base constructor set it, which is
            // null here, so every actor is loaded.
            if(Context.ActorIds != null && Context.ActorIds.Length > 0)
                Criteria = new Criterion(BusinessEntity.Actor, StandardAttributes.Id, Context.ActorIds, Criterion.Operators.InList);
            
            return base.Initialize();
        }

        protected override Status Import(Actor actorFrom)
        {
            // Being already mapped makes the call idempotent. It is also what stops a company
            // imported early from CopyPhysicalActor from being copied a second time when its own
            // turn comes.
            if (Context.Mappings.ActorMapping.ContainsKey(actorFrom.Id))
                return Status.Success;

            var actorTo = CopyActor(actorFrom);
            if (actorTo == null)
                return Status.Error;

            var status = actorTo.Save();
            if (status != Status.Success)
                return status;

            // Recorded only after Save succeeds, so actorTo.Id is the saved target id.
            Context.Mappings.ActorMapping.Add(actorFrom.Id, actorTo.Id);
            
            
            // Address and email ids are paired by index. This relies on the saved target lists
            // holding the same count and order as the source lists.
            for (var i = 0; i < actorFrom.Addresses.Count; i++)
            {
                Context.Mappings.AddressMapping.Add(actorFrom.Addresses[i].Id, actorTo.Addresses[i].Id);
            }
            
            for (var i = 0; i < actorFrom.Emails.Count; i++)
            {
                Context.Mappings.EmailMapping.Add(actorFrom.Emails[i].Id, actorTo.Emails[i].Id);
            }
            
            return status;
        }

        /// <summary>
        /// Loads related data for the whole page at once, before any item is imported, because
        /// CopyActor reads these lists from every source actor.
        /// </summary>
        protected override void AfterSourceLoad(BusinessObjectCollection<Actor> collection)
        {
            var actors = collection.CastTo<ActorCollection>();
            actors.FetchAddresses();
            actors.FetchClassifications();
            actors.FetchEmails();
            actors.FetchPhones();
            actors.FetchProperties();
            actors.FetchIdNumbers();
            actors.FetchNotes();
        }
        
        private Actor CopyActor(Actor actorFrom)
        {
            Actor actorTo;

            // Any actor that is not a PhysicalActor goes down the moral branch.
            if (actorFrom is PhysicalActor)
                actorTo = CopyPhysicalActor(actorFrom as PhysicalActor);
            else
                actorTo = CopyMoralActor(actorFrom as MoralActor);

            actorTo.Start = actorFrom.Start;
            actorTo.End = actorFrom.End;
            
            actorTo.Language = actorFrom.Language;
            
            // Each Transfert call copies one list into the target actor. The matching Fix call
            // then swaps the list's type values and references for their target-context
            // equivalents.
            BTActor.TransfertAddresses(actorTo, actorFrom.Addresses, true);
            FixAddresses(actorTo);

            BTActor.TransfertPhones(actorTo, actorFrom.Phones, true);
            FixPhones(actorTo);

            BTActor.TransfertEmails(actorTo, actorFrom.Emails, true);
            FixEmails(actorTo);

            BTActor.TransfertIdNumbers(actorTo, actorFrom.IdNumbers, true);
            FixIdNumbers(actorTo);

            BTActor.TransferNotes(actorTo, actorFrom.Notes);
            
            TransferNotifications(actorTo, actorFrom.Notifications);

            MigrationUtils.TransfertClassificationItemLink(actorTo, actorFrom.Classifications, Context);

            //Remove transfert to outlook
            var outlookTransfert =
                actorFrom.Properties.FirstOrDefault(x => x.Definition.SystemId == ActorPropIds.TransfertToOutlook);
            // The property is removed from the source actor's own Properties list, so it is not
            // carried into the target actor.
            if (outlookTransfert != null)
                actorFrom.Properties.Remove(outlookTransfert);
            
            BTActor.TransferProperties(Context.ContextTo, actorTo, actorFrom.Properties);
            FixProrperties(actorTo);

            return actorTo;
        }

        private PhysicalActor CopyPhysicalActor(PhysicalActor actor)
        {
            var actorTo = new PhysicalActor(Context.ContextTo);

            // Emails are left out here; CopyActor adds them afterwards with TransfertEmails.
            actorTo.CopyFrom(actor, excludeMetaDatas: false, pcToNotCopy: PhysicalActorAttributes.Emails);

            actorTo.Title = MigrationUtils.GetLocalizableString("physical_actor_title",
                                                                actor.Title,
                                                                Context);

            // A company not yet imported in this run (the order is by name) is imported first, so
            // the person links to its copy in the target; Import skips one already mapped.
            if (actor.Company != null)
                Import(actor.Company);
            // A result of 0 means the company has no mapping, for example because its import
            // failed. CompanyId is then left as CopyFrom set it. If company 42 maps to 108,
            // CompanyId becomes 108.
            var companyId = Context.Mappings.ActorMapping.Get(actor.CompanyId);
            if (companyId != 0)
                actorTo.CompanyId = companyId;
            
            return actorTo;
        }

        private MoralActor CopyMoralActor(MoralActor actor)
        {
            var actorTo = new MoralActor(Context.ContextTo, ActorType.Moral);

            // Type is excluded because the constructor already fixed it to ActorType.Moral.
            actorTo.CopyFrom(actor, excludeMetaDatas: false, pcToNotCopy: ActorAttributes.Type);

            return actorTo;
        }

        private void FixAddresses(Actor actor)
        {
            foreach (var address in actor.Addresses)
            {
                // The division abbreviation is read before Country is replaced, because the
                // division belongs to the source country's territory list.
                string fromDivision = null;
                if (address is NorthAmericanAddress && address.CastTo<NorthAmericanAddress>().Division != null)
                    fromDivision = (address.CastTo<NorthAmericanAddress>().Division as Territory).Abbreviation;

                if (address.Country != null && !String.IsNullOrWhiteSpace(((Territory)address.Country).Abbreviation))
                {
                    // The country is swapped for the target territory with the same abbreviation.
                    // Addresses with no country or a blank abbreviation keep their current value.
                    address.Country = BTAddress.GetFromCode(((Territory)address.Country).Abbreviation, Context.ContextTo);
                }
                
                address.Type = MigrationUtils.GetLocalizableString(address.ListTypeName, address.Type, Context);

                if (address is NorthAmericanAddress)
                {
                    var address1 = address as NorthAmericanAddress;

                    if(fromDivision != null)
                    {
                        // The division is matched by abbreviation within the target country's
                        // Divisions. If nothing matches, Division becomes null.
                        address1.Division = address.Country.Divisions.FirstOrDefault(x => ((Territory)x).Abbreviation.Equals(fromDivision));
                    }

                    // A postal code that is non-empty but fails IsValid is cleared rather than
                    // carried over.
                    if (address1.PostalCode != null && !String.IsNullOrEmpty(address1.PostalCode.ToString()) && !address1.PostalCode.IsValid())
                    {
                        address1.PostalCode = null;
                    }
                }
            }
        }

        private void FixPhones(Actor actor)
        {
            foreach (var phone in actor.Phones)
            {
                phone.Type = MigrationUtils.GetLocalizableString(phone.ListTypeName, phone.Type, Context);
            }
        }

        private void FixEmails(Actor actor)
        {
            foreach (var email in actor.Emails)
            {
                email.Type = MigrationUtils.GetLocalizableString(email.ListTypeName, email.Type, Context);
            }
        }

        private void FixIdNumbers(Actor actor)
        {
            foreach (var number in actor.IdNumbers)
            {
                // A non-negative SystemId marks a descriptor that is looked up in the target by
                // SystemId; a miss leaves Descriptor null. A negative SystemId gets a copied
                // descriptor from GetIdNumberDescriptor.
                if (number.Descriptor.SystemId >= 0)
                    number.Descriptor = IdNumberDescriptorCollection.Get(actor.GetType(), Context.ContextTo)
                        .FirstOrDefault(x => x.SystemId == number.Descriptor.SystemId);
                else
                    number.Descriptor = GetIdNumberDescriptor(number.Descriptor);
            }
        }

        /// <summary>
        /// Keyed by the source descriptor's Id, so each such descriptor is created in the target at
        /// most once per importer instance.
        /// </summary>
        private Dictionary<int, IdNumberDescriptor> m_IdNumberDescriptor =
            new Dictionary<int, IdNumberDescriptor>();
        
        private IdNumberDescriptor GetIdNumberDescriptor(IdNumberDescriptor idNumberDescriptor)
        {
            if (!m_IdNumberDescriptor.ContainsKey(idNumberDescriptor.Id))
            {
                var descriptor = new IdNumberDescriptor(Context.ContextTo); 
                // Description is excluded from CopyFrom and rebuilt as a target-context
                // localizable string from the source values.
                descriptor.CopyFrom(idNumberDescriptor, excludeMetaDatas: false, pcToNotCopy: IdNumberDescriptorAttributes.Description);
                descriptor.Description = Singleton<LocalizableStringManager>.Instance.CreateLocalisableString(
                    "id_number_type", idNumberDescriptor.Description.Values, Context.ContextTo);
                var status = descriptor.Save();

                if (status != Status.Success)
                {
                    Log.Error("Unable to copy id number descriptor {0}", idNumberDescriptor.Description.Value);
                    // Failures are not cached, so the next actor using this descriptor tries
                    // again. Meanwhile this id number is given a null descriptor.
                    return null;
                }

                m_IdNumberDescriptor[idNumberDescriptor.Id] = descriptor;

            }
            
            return m_IdNumberDescriptor[idNumberDescriptor.Id];
        }

        private void FixProrperties(Actor actor)
        {
            foreach (var property in actor.Properties)
            {
                // Property definitions are matched by SystemId among the target definitions for
                // the actor's runtime type. A miss sets Definition to null.
                property.Definition = BusinessObjectPropertyDefCollection.Get(actor.GetType(), Context.ContextTo)
                    .FirstOrDefault(x => x.SystemId == property.Definition.SystemId);
            }
        }

        private void TransferNotifications(Actor actor, IEnumerable<OBVATO.Core.DataObjects.Notification> notificationCollection)
        {
            // Only Message, Title and Level are carried over, into new notifications created in
            // the target actor's context.
            foreach (var notification in notificationCollection)
            {
                var myNotification = new OBVATO.Core.DataObjects.Notification(actor.Context);

                myNotification.Message = notification.Message;
                myNotification.Title = notification.Title;
                myNotification.Level = notification.Level;

                actor.Notifications.Add(myNotification);
            }
        }
    }
}
