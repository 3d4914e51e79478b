using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;

namespace OBVATO.Core
{
    /// <summary>
    /// Finds the actors whose records hold an entry of a string list (a phone, e-mail or address
    /// type, a title, a contact role, an employee position), so the list screen can show them
    /// before the entry is removed and open each actor to change it. One relation per actor and
    /// kind of record; an entry of a list no actor record uses has none.
    /// </summary>
    public static class LocalizableStringRelationFinders
    {
        /// <summary>
        /// A record that keeps an entry id of the list: the ids of the actors whose records hold
        /// the entry, the kind of the record, and whether only moral (true) or physical (false)
        /// actors take their entries from that list (the physical and moral lists number their
        /// entries each on its own: the same id may be in both).
        /// </summary>
        private class Reference
        {
            public string ListTypeName;
            public Func<string> RecordName;
            public Func<Context, int, IEnumerable<int>> FindActorIds;
            public bool? MoralActors;
        }

        private static readonly List<Reference> s_References = new List<Reference>
        {
            PhoneReference(ListTypeNames.PhysicalPhoneType, false),
            PhoneReference(ListTypeNames.MoralPhoneType, true),
            EmailReference(ListTypeNames.PhysicalEmailType, false),
            EmailReference(ListTypeNames.MoralEmailType, true),
            AddressReference(ListTypeNames.PhysicalAddressType, false),
            AddressReference(ListTypeNames.MoralAddressType, true),
            new Reference
            {
                ListTypeName = ListTypeNames.PhysicalActorTitle,
                RecordName = () => CoreStrings.PhysicalActorClassTypeName,
                FindActorIds = (context, id) => LoadedIds(new ActorCollection(context), new Criterion(BusinessEntity.PhysicalActor, PhysicalActorAttributes.Title, id)),
            },
            new Reference
            {
                ListTypeName = ListTypeNames.ContactRole,
                RecordName = () => CoreStrings.ContactClassTypeName,
                FindActorIds = (context, id) => new ContactCollection(context).GetIds(ContactAttributes.ContactOfId, new Criterion(BusinessEntity.Contact, ContactAttributes.RoleId, id)),
            },
            new Reference
            {
                ListTypeName = ListTypeNames.EmployeePosition,
                RecordName = () => CoreStrings.EmployeeClassTypeName,
                FindActorIds = (context, id) => new EmployeeCollection(context).GetIds(EmployeeAttributes.ActorId, new Criterion(BusinessEntity.Employee, EmployeeAttributes.Position, id)),
            },
        };

        private static Reference PhoneReference(string listTypeName, bool moralActors)
        {
            return new Reference
            {
                ListTypeName = listTypeName,
                MoralActors = moralActors,
                RecordName = () => CoreStrings.PhoneClassTypeName,
                FindActorIds = (context, id) => new PhoneCollection(context).GetIds(PhoneAttributes.ActorId, new Criterion(BusinessEntity.Phone, PhoneAttributes.TypeId, id)),
            };
        }

        private static Reference EmailReference(string listTypeName, bool moralActors)
        {
            return new Reference
            {
                ListTypeName = listTypeName,
                MoralActors = moralActors,
                RecordName = () => CoreStrings.EmailClassTypeName,
                FindActorIds = (context, id) => new EmailCollection(context).GetIds(EmailAttributes.ActorId, new Criterion(BusinessEntity.Email, EmailAttributes.TypeId, id)),
            };
        }

        private static Reference AddressReference(string listTypeName, bool moralActors)
        {
            return new Reference
            {
                ListTypeName = listTypeName,
                MoralActors = moralActors,
                RecordName = () => CoreStrings.AddressClassTypeName,
                FindActorIds = (context, id) => new AddressCollection(context).GetIds(AddressAttributes.ActorId, new Criterion(BusinessEntity.Address, AddressAttributes.Type, id)),
            };
        }

        private static IEnumerable<int> LoadedIds(ActorCollection actors, ICriteria criteria)
        {
            return actors.Load(criteria) == Status.Success ? actors.Select(x => x.Id).ToList() : null;
        }

        /// <summary>
        /// The actors whose records hold the entry of the list listTypeName, sorted by name.
        /// </summary>
        public static List<DataRelation> FindRelations(Context context, LocalizableString localizableString, string listTypeName)
        {
            List<DataRelation> relations = new List<DataRelation>();
            if (localizableString == null || localizableString.Id == 0)
                return relations;

            foreach (Reference reference in s_References.Where(x => x.ListTypeName == listTypeName))
            {
                IEnumerable<int> actorIds = reference.FindActorIds(context, localizableString.Id);
                int[] ids = actorIds?.Where(x => x != 0).Distinct().ToArray();
                if (ids == null || ids.Length == 0)
                    continue;

                ActorCollection actors = new ActorCollection(context);
                actors.Load(new Criterion(BusinessEntity.Actor, StandardAttributes.Id, ids, Criterion.Operators.In));
                foreach (Actor actor in actors)
                {
                    if (reference.MoralActors != null && BTActor.IsMoralActorType(actor) != reference.MoralActors.Value)
                        continue;

                    relations.Add(new DataRelation
                    {
                        ObjectReference = reference.RecordName(),
                        Name = actor.DisplayName,
                        Relations = new List<string> { CoreStrings.ActorObject },
                        ObjectId = actor.Id,
                        ClassId = OBVATO.Classes.ClassIds.Get(typeof(Actor)),
                        Ref = actor,
                    });
                }
            }

            return relations.OrderBy(x => x.Name).ToList();
        }
    }
}
