/*
 * Keeps a flat copy of an actor in its own row under the actor's id, so lists and filters can read
 * the actor's kind, name, gender, first address and city, classifications, roles and client number
 * without loading the actor. SyncFrom is the write path here. It copies the values, picks the
 * first live address by rank, turns true system properties into a role id array, then builds the
 * search text and saves; a deleted actor deletes the row instead. IsLawyer is computed from the
 * stored roles, and the other properties map one attribute each.
 */
using System;
using System.Linq;
using OBVATO.Classes;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// The search index entry of an actor (table indexed_data.actor, same id): its kind, name,
    /// first address, gender, lifetime, classifications, system roles (the ActorPropIds whose
    /// property the actor holds), client number, lawyer number, legal form and minute book,
    /// which the actor lists and filters read. The searched texts are the name, the address and
    /// the city.
    /// </summary>
    public class IndexedActor : IndexedObject<Actor>
    {
        /// <summary>
        /// Handed to IndexedObject by every constructor; activities pass the same 3, while
        /// documents and matters pass 2.
        /// </summary>
        private const int c_NumberOfPredeterminedColumns = 3;

        public IndexedActor(Context context = null)
            : this(0, context)
        {
        }

        public IndexedActor(int internalId, Context context = null)
            : base(internalId, c_NumberOfPredeterminedColumns, context)
        {
        }

        public IndexedActor(JCAttributeCollection attributes, Context context = null)
            : base(attributes, c_NumberOfPredeterminedColumns, context)
        {
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DAIndexedActor(Context.Storage);
        }

        protected override IBusinessObjectCreator<Actor> InstanceCreator
        {
            get { return Singleton<ActorCreator>.Instance; }
        }

        public override string ToString()
        {
            return Name ?? string.Empty;
        }

        /// <summary>
        /// Brings the entry in line with the actor and saves it; a deleted actor removes its entry.
        /// </summary>
        public override void SyncFrom(Actor actor)
        {
            if (actor.IsDeleted)
            {
                // Only a stored entry of a saved actor is deleted, and nothing is saved after a
                // delete.
                if (actor.Id != 0 && !IsNew)
                    Delete();
                return;
            }

            Id = actor.Id;
            Type = actor.Type;
            // The indexed name is the actor's DisplayName, which is also what ToString shows.
            Name = actor.DisplayName;
            Start = actor.Start;
            End = actor.End;

            PhysicalActor physical = actor as PhysicalActor;
            // Only a PhysicalActor gets a gender. Any other actor gets null rather than 0, so it
            // does not read as Male, the zero value.
            Gender = physical != null ? physical.Gender : (Gender?)null;

            MoralActor moral = actor as MoralActor;
            // Any actor that is not a MoralActor stores 0 here.
            MinuteBookId = moral != null ? moral.MinuteBookId : 0;

            // Deleted addresses are skipped and the lowest Rank wins; OrderBy is stable, so equal
            // ranks keep collection order. Ranks 2, 1 (deleted) and 3 pick rank 2. No live address
            // leaves the address, its type and the city null.
            Address address = actor.Addresses.Where(x => !x.IsDeleted).OrderBy(x => x.Rank).FirstOrDefault();
            Address = address?.FormatedAddress;
            AddressType = address?.Attributes[AddressAttributes.Type].CastTo<int?>();
            // Only a NorthAmericanAddress has a City, so any other address type gives null.
            City = (address as NorthAmericanAddress)?.City;

            ClassificationDefIds = IndexedDataUtility.AddClassificationDefIds(actor.Classifications);
            ClassificationItemIds = IndexedDataUtility.AddClassificationItemIds(actor.Classifications);

            // The system roles are the actor properties of a system id that hold true.
            int[] roles = actor.Properties
                .Where(x => !x.IsDeleted && x.Definition != null && x.BoolValue == true)
                .Select(x => x.Definition.SystemId).Distinct().ToArray();
            // Deleted properties, properties without a definition, and values that are false or
            // null are left out. Each system id appears once, and an empty result is stored as
            // null.
            SystemRolesIds = roles.Length > 0 ? roles : null;

            // The client number is looked up only when BTActor.IsClient says the actor is a
            // client; otherwise it is null.
            ClientNumber = BTActor.IsClient(actor) ? actor.GetClientBO()?.Number : null;

            // The search text is finalized after the last part is added and before the row is
            // saved.
            AddToSearchParts(Name, true);
            AddToSearchParts(Address, true);
            AddToSearchParts(City, true);
            FinalizeSearchParts();
            Save();
        }

        #region Properties

        public ActorType Type
        {
            get { return Attributes[IndexedActorAttributes.Type].CastTo<ActorType>(); }
            set { SetAttribute(IndexedActorAttributes.Type, value); }
        }

        public string Name
        {
            get { return Attributes[IndexedActorAttributes.Name] as string; }
            set { SetAttribute(IndexedActorAttributes.Name, value); }
        }

        public string Address
        {
            get { return Attributes[IndexedActorAttributes.Address] as string; }
            set { SetAttribute(IndexedActorAttributes.Address, value); }
        }

        /// <summary>
        /// The type (list item id) of the first address.
        /// </summary>
        public int? AddressType
        {
            get { return Attributes[IndexedActorAttributes.AddressType].CastTo<int?>(); }
            set { SetNullableAttribute(IndexedActorAttributes.AddressType, value); }
        }

        public string City
        {
            get { return Attributes[IndexedActorAttributes.City] as string; }
            set { SetAttribute(IndexedActorAttributes.City, value); }
        }

        public int[] ClassificationDefIds
        {
            get { return Attributes[IndexedActorAttributes.ClassificationDefIds] as int[]; }
            set { SetAttribute(IndexedActorAttributes.ClassificationDefIds, value); }
        }

        public int[] ClassificationItemIds
        {
            get { return Attributes[IndexedActorAttributes.ClassificationItemIds] as int[]; }
            set { SetAttribute(IndexedActorAttributes.ClassificationItemIds, value); }
        }

        /// <summary>
        /// The ActorPropIds of the roles the actor holds (lawyer, bank, client, supplier...).
        /// </summary>
        public int[] SystemRolesIds
        {
            get { return Attributes[IndexedActorAttributes.SystemRolesIds] as int[]; }
            set { SetAttribute(IndexedActorAttributes.SystemRolesIds, value); }
        }

        public bool IsLawyer
        {
            // Computed from the stored roles and not saved; with no roles it is false.
            get { return SystemRolesIds != null && SystemRolesIds.Contains(ActorPropIds.Lawyer); }
        }

        public Gender? Gender
        {
            get { return Attributes[IndexedActorAttributes.Gender].CastTo<Gender?>(); }
            set { SetNullableAttribute(IndexedActorAttributes.Gender, value); }
        }

        public DateTime? Start
        {
            get { return Attributes[IndexedActorAttributes.Start].CastTo<DateTime?>(); }
            set { SetNullableAttribute(IndexedActorAttributes.Start, value); }
        }

        public DateTime? End
        {
            get { return Attributes[IndexedActorAttributes.End].CastTo<DateTime?>(); }
            set { SetNullableAttribute(IndexedActorAttributes.End, value); }
        }

        /// <summary>
        /// The minute book (matter) of the organization; 0 when it has none.
        /// </summary>
        public int MinuteBookId
        {
            get { return Attributes[IndexedActorAttributes.MinuteBookId].CastTo<int>(); }
            set { SetAttribute(IndexedActorAttributes.MinuteBookId, value); }
        }

        public string ClientNumber
        {
            get { return Attributes[IndexedActorAttributes.ClientNumber] as string; }
            set { SetAttribute(IndexedActorAttributes.ClientNumber, value); }
        }

        /// <summary>
        /// SyncFrom does not write LawyerId, LegalFormId or IsRestricted, so their values come only
        /// from whatever loads or sets these attributes.
        /// </summary>
        public int? LawyerId
        {
            get { return Attributes[IndexedActorAttributes.LawyerId].CastTo<int?>(); }
            set { SetNullableAttribute(IndexedActorAttributes.LawyerId, value); }
        }

        public int? LegalFormId
        {
            get { return Attributes[IndexedActorAttributes.LegalFormId].CastTo<int?>(); }
            set { SetNullableAttribute(IndexedActorAttributes.LegalFormId, value); }
        }

        public bool IsRestricted
        {
            get { return Attributes[IndexedActorAttributes.IsRestricted].CastTo<bool>(); }
            set { SetAttribute(IndexedActorAttributes.IsRestricted, value); }
        }

        #endregion
    }
}
