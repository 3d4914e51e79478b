/*
 * Keeps the search index row of a client in step with that client. SyncFrom copies the client's
 * own fields, then reads through its actor, address, respondent and responsible to store names and
 * flags. It then builds the searched text and saves, or it deletes the row when the client is
 * deleted. Each property maps one IndexedClientAttributes column, and NoMatter is only ever filled
 * by reads. The entry and the client share one id, and ClientBOCreator gives the base class its
 * client objects.
 */
using System;
using System.Linq;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// The search index entry of a client (table indexed_data.client, same id): its number,
    /// period, actor (type, gender, period, name, whether a lawyer or restricted), address and
    /// city, classifications, its responsible, the person to the attention of whom it is written
    /// (the respondent) and its tax group. The searched texts are the number, the actor name, the
    /// responsible's name and the attention name.
    /// </summary>
    public class IndexedClient : IndexedObject<ClientBO>
    {
        private const int c_NumberOfPredeterminedColumns = 2;

        /// <summary>
        /// Id 0 stands for an entry not yet stored, and SyncFrom later sets the client's id.
        /// </summary>
        public IndexedClient(Context context = null)
            : this(0, context)
        {
        }

        public IndexedClient(int internalId, Context context = null)
            : base(internalId, c_NumberOfPredeterminedColumns, context)
        {
        }

        public IndexedClient(JCAttributeCollection attributes, Context context = null)
            : base(attributes, c_NumberOfPredeterminedColumns, context)
        {
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DAIndexedClient(Context.Storage);
        }

        protected override IBusinessObjectCreator<ClientBO> InstanceCreator
        {
            get { return Singleton<ClientBOCreator>.Instance; }
        }

        /// <summary>
        /// Brings the entry in line with the client and saves it; a deleted client removes
        /// its entry.
        /// </summary>
        public override void SyncFrom(ClientBO client)
        {
            // Deleted clients are handled before any field is copied, so the entry of a removed
            // client is never rewritten.
            if (client.IsDeleted)
            {
                // Only a stored entry of a client that has an id is deleted, because an entry that
                // is still new has nothing to remove.
                if (client.Id != 0 && !IsNew)
                    Delete();
                return;
            }

            Id = client.Id;
            Number = client.Number;
            Start = client.Start;
            End = client.End;
            ActorId = client.ActorId;
            // Definition ids and item ids are taken separately from the same classifications, so
            // the filters can match on either column.
            ClassificationDefIds = IndexedDataUtility.AddClassificationDefIds(client.Classifications);
            ClassificationItemIds = IndexedDataUtility.AddClassificationItemIds(client.Classifications);

            // An ActorId of 0 means there is no actor, and the Actor property is then not read;
            // every actor field below becomes null or false.
            Actor actor = client.ActorId != 0 ? client.Actor : null;
            ActorType = actor?.Type;
            // Gender exists only on a PhysicalActor, so other actors leave it null.
            ActorGender = (actor as PhysicalActor)?.Gender;
            ActorStart = actor?.Start;
            ActorEnd = actor?.End;
            ActorName = actor?.FullName;
            // Without an actor, both flags are false rather than null.
            ActorIsLawyer = actor != null && BTActor.IsLawyer(actor);
            // The restricted flag comes from BTActor by actor id and context, not from the actor
            // object.
            ActorIsRestricted = actor != null && BTActor.IsRestricted(actor.Id, Context);

            // The client's corresponding address wins. Otherwise the actor's non-deleted address
            // with the lowest Rank is used, and with neither, Address and City are null.
            Address address = client.CorrespondingAddressRef
                ?? actor?.Addresses.Where(x => !x.IsDeleted).OrderBy(x => x.Rank).FirstOrDefault();
            Address = address?.FormatedAddress;
            // City is kept only for a NorthAmericanAddress; any other address type leaves it null.
            City = (address as NorthAmericanAddress)?.City;

            AttentionActorId = client.RespondentId;
            // The name is read only when an id is set, and an id whose actor cannot be read still
            // gives null through ?.
            AttentionActorName = client.RespondentId.HasValue ? client.Respondent?.FullName : null;

            ResponsibleActorId = client.ResponsibleId;
            ResponsibleActorName = client.ResponsibleId.HasValue ? client.Responsible?.FullName : null;
            TaxId = client.TaxGroupClassificationItemId;

            // Number and actor name are added with true, and the responsible and attention names
            // with the default, in this order.
            AddToSearchParts(Number, true);
            AddToSearchParts(ActorName, true);
            AddToSearchParts(ResponsibleActorName);
            AddToSearchParts(AttentionActorName);
            // The search parts are finalized after the last addition and before Save, so the saved
            // row includes them.
            FinalizeSearchParts();
            Save();
        }

        #region Properties

        public string Number
        {
            get { return Attributes[IndexedClientAttributes.Number] as string; }
            set { SetAttribute(IndexedClientAttributes.Number, value); }
        }

        public DateTime? Start
        {
            get { return Attributes[IndexedClientAttributes.Start].CastTo<DateTime?>(); }
            set { SetNullableAttribute(IndexedClientAttributes.Start, value); }
        }

        public DateTime? End
        {
            get { return Attributes[IndexedClientAttributes.End].CastTo<DateTime?>(); }
            set { SetNullableAttribute(IndexedClientAttributes.End, value); }
        }

        public int ActorId
        {
            get { return Attributes[IndexedClientAttributes.ActorId].CastTo<int>(); }
            set { SetAttribute(IndexedClientAttributes.ActorId, value); }
        }

        public ActorType? ActorType
        {
            get { return Attributes[IndexedClientAttributes.ActorType].CastTo<ActorType?>(); }
            set { SetNullableAttribute(IndexedClientAttributes.ActorType, value); }
        }

        public Gender? ActorGender
        {
            get { return Attributes[IndexedClientAttributes.ActorGender].CastTo<Gender?>(); }
            set { SetNullableAttribute(IndexedClientAttributes.ActorGender, value); }
        }

        public DateTime? ActorStart
        {
            get { return Attributes[IndexedClientAttributes.ActorStart].CastTo<DateTime?>(); }
            set { SetNullableAttribute(IndexedClientAttributes.ActorStart, value); }
        }

        public DateTime? ActorEnd
        {
            get { return Attributes[IndexedClientAttributes.ActorEnd].CastTo<DateTime?>(); }
            set { SetNullableAttribute(IndexedClientAttributes.ActorEnd, value); }
        }

        public string ActorName
        {
            get { return Attributes[IndexedClientAttributes.ActorName] as string; }
            set { SetAttribute(IndexedClientAttributes.ActorName, value); }
        }

        public bool ActorIsLawyer
        {
            get { return Attributes[IndexedClientAttributes.ActorIsLawyer].CastTo<bool>(); }
            set { SetAttribute(IndexedClientAttributes.ActorIsLawyer, value); }
        }

        public string Address
        {
            get { return Attributes[IndexedClientAttributes.Address] as string; }
            set { SetAttribute(IndexedClientAttributes.Address, value); }
        }

        public string City
        {
            get { return Attributes[IndexedClientAttributes.City] as string; }
            set { SetAttribute(IndexedClientAttributes.City, value); }
        }

        public int[] ClassificationDefIds
        {
            get { return Attributes[IndexedClientAttributes.ClassificationDefIds].CastTo<int[]>(); }
            set { SetAttribute(IndexedClientAttributes.ClassificationDefIds, value); }
        }

        public int[] ClassificationItemIds
        {
            get { return Attributes[IndexedClientAttributes.ClassificationItemIds].CastTo<int[]>(); }
            set { SetAttribute(IndexedClientAttributes.ClassificationItemIds, value); }
        }

        public int? AttentionActorId
        {
            get { return Attributes[IndexedClientAttributes.AttentionActorId].CastTo<int?>(); }
            set { SetNullableAttribute(IndexedClientAttributes.AttentionActorId, value); }
        }

        public string AttentionActorName
        {
            get { return Attributes[IndexedClientAttributes.AttentionActorName] as string; }
            set { SetAttribute(IndexedClientAttributes.AttentionActorName, value); }
        }

        public int? ResponsibleActorId
        {
            get { return Attributes[IndexedClientAttributes.ResponsibleActorId].CastTo<int?>(); }
            set { SetNullableAttribute(IndexedClientAttributes.ResponsibleActorId, value); }
        }

        public string ResponsibleActorName
        {
            get { return Attributes[IndexedClientAttributes.ResponsibleActorName] as string; }
            set { SetAttribute(IndexedClientAttributes.ResponsibleActorName, value); }
        }

        /// <summary>
        /// The tax group (classification item id) of the client.
        /// </summary>
        public int? TaxId
        {
            get { return Attributes[IndexedClientAttributes.TaxId].CastTo<int?>(); }
            set { SetNullableAttribute(IndexedClientAttributes.TaxId, value); }
        }

        /// <summary>
        /// The client has no matter (read by the list query, not stored).
        /// </summary>
        public bool NoMatter
        {
            // There is no setter, so SyncFrom cannot fill this value and a synced entry keeps
            // whatever the attributes already hold.
            get { return Attributes[IndexedClientAttributes.NoMatter].CastTo<bool>(); }
        }

        public bool ActorIsRestricted
        {
            get { return Attributes[IndexedClientAttributes.ActorIsRestricted].CastTo<bool>(); }
            set { SetAttribute(IndexedClientAttributes.ActorIsRestricted, value); }
        }

        #endregion
    }
}
