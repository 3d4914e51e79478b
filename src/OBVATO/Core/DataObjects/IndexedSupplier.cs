/*
 * Keeps a supplier's search index entry in step with the supplier. SyncFrom is the single way in:
 * for a deleted supplier it deletes the entry. Otherwise it copies the supplier's own fields,
 * turns its actor, address, respondent and general ledger account into flat values, builds the
 * searched text and saves. Every property reads and writes one slot of the inherited Attributes
 * collection, so the entry holds only copied values and no references to the objects they came
 * from.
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
    /// The search index entry of a supplier (table indexed_data.supplier, same id): its number,
    /// period, actor (type, gender, period, name, whether a lawyer or restricted), address and
    /// city, classifications, the person to the attention of whom it is written (the
    /// respondent) and its general ledger account. The searched texts are the number, the actor
    /// name and the attention name.
    /// </summary>
    public class IndexedSupplier : IndexedObject<SupplierBO>
    {
        /// <summary>
        /// Every constructor hands this same count of 2 to the base, so all entries are built
        /// alike.
        /// </summary>
        private const int c_NumberOfPredeterminedColumns = 2;

        /// <summary>
        /// Chains with id 0, the value that SyncFrom also treats as no supplier id.
        /// </summary>
        public IndexedSupplier(Context context = null)
            : this(0, context)
        {
        }

        public IndexedSupplier(int internalId, Context context = null)
            : base(internalId, c_NumberOfPredeterminedColumns, context)
        {
        }

        public IndexedSupplier(JCAttributeCollection attributes, Context context = null)
            : base(attributes, c_NumberOfPredeterminedColumns, context)
        {
        }

        /// <summary>
        /// A new data access object over the context's storage is made on each call.
        /// </summary>
        internal override DataAccessBase GetDAInstance()
        {
            return new DAIndexedSupplier(Context.Storage);
        }

        /// <summary>
        /// The shared creator that the base uses to make the SupplierBO this entry is synced from.
        /// </summary>
        protected override IBusinessObjectCreator<SupplierBO> InstanceCreator
        {
            get { return Singleton<SupplierBOCreator>.Instance; }
        }

        /// <summary>
        /// Brings the entry in line with the supplier and saves it; a deleted supplier removes
        /// its entry.
        /// </summary>
        public override void SyncFrom(SupplierBO supplier)
        {
            // A deleted supplier deletes the entry only when the supplier has a real id and the
            // entry was already stored. Either way the method returns before any field is copied
            // or saved.
            if (supplier.IsDeleted)
            {
                if (supplier.Id != 0 && !IsNew)
                    Delete();
                return;
            }

            Id = supplier.Id;
            Number = supplier.Number;
            Start = supplier.Start;
            End = supplier.End;
            ActorId = supplier.ActorId;
            // Both id arrays are rebuilt together from the same classifications on every sync.
            ClassificationDefIds = IndexedDataUtility.AddClassificationDefIds(supplier.Classifications);
            ClassificationItemIds = IndexedDataUtility.AddClassificationItemIds(supplier.Classifications);

            // An ActorId of 0 skips loading the actor. Every actor field then becomes null and
            // both flags become false. Gender is kept only for a PhysicalActor.
            Actor actor = supplier.ActorId != 0 ? supplier.Actor : null;
            ActorType = actor?.Type;
            ActorGender = (actor as PhysicalActor)?.Gender;
            ActorStart = actor?.Start;
            ActorEnd = actor?.End;
            ActorName = actor?.FullName;
            ActorIsLawyer = actor != null && BTActor.IsLawyer(actor);
            ActorIsRestricted = actor != null && BTActor.IsRestricted(actor.Id, Context);

            // The supplier's corresponding address wins. Otherwise the actor's non-deleted address
            // with the lowest Rank is used: with ranks 2 and 1 and rank 1 deleted, rank 2 is
            // picked. City is filled only for a NorthAmericanAddress.
            Address address = supplier.CorrespondingAddressRef
                ?? actor?.Addresses.Where(x => !x.IsDeleted).OrderBy(x => x.Rank).FirstOrDefault();
            Address = address?.FormatedAddress;
            City = (address as NorthAmericanAddress)?.City;

            AttentionActorId = supplier.RespondentId;
            // The respondent is read only when RespondentId has a value, and a respondent that
            // cannot be loaded leaves the name null.
            AttentionActorName = supplier.RespondentId.HasValue ? supplier.Respondent?.FullName : null;

            GLAccountId = supplier.GLAccountId;
            // The account number is looked up through the cached creator and copied. An account
            // that is not found gives null.
            GLAccountNumber = supplier.GLAccountId.HasValue
                ? Singleton<GLAccountCachedCreator>.Instance.Create(supplier.GLAccountId.Value, Context)?.Number
                : null;

            // Number and actor name are added with true, and the attention name without it. The
            // parts are finalized before Save so that the stored entry carries them.
            AddToSearchParts(Number, true);
            AddToSearchParts(ActorName, true);
            AddToSearchParts(AttentionActorName);
            FinalizeSearchParts();
            Save();
        }

        #region Properties

        /// <summary>
        /// String getters use as, so an absent or non-string value reads as null. Other getters
        /// convert through CastTo.
        /// </summary>
        public string Number
        {
            get { return Attributes[IndexedSupplierAttributes.Number] as string; }
            set { SetAttribute(IndexedSupplierAttributes.Number, value); }
        }

        /// <summary>
        /// Nullable values are written through SetNullableAttribute, and non-nullable ones through
        /// SetAttribute.
        /// </summary>
        public DateTime? Start
        {
            get { return Attributes[IndexedSupplierAttributes.Start].CastTo<DateTime?>(); }
            set { SetNullableAttribute(IndexedSupplierAttributes.Start, value); }
        }

        public DateTime? End
        {
            get { return Attributes[IndexedSupplierAttributes.End].CastTo<DateTime?>(); }
            set { SetNullableAttribute(IndexedSupplierAttributes.End, value); }
        }

        public int ActorId
        {
            get { return Attributes[IndexedSupplierAttributes.ActorId].CastTo<int>(); }
            set { SetAttribute(IndexedSupplierAttributes.ActorId, value); }
        }

        public ActorType? ActorType
        {
            get { return Attributes[IndexedSupplierAttributes.ActorType].CastTo<ActorType?>(); }
            set { SetNullableAttribute(IndexedSupplierAttributes.ActorType, value); }
        }

        public Gender? ActorGender
        {
            get { return Attributes[IndexedSupplierAttributes.ActorGender].CastTo<Gender?>(); }
            set { SetNullableAttribute(IndexedSupplierAttributes.ActorGender, value); }
        }

        public DateTime? ActorStart
        {
            get { return Attributes[IndexedSupplierAttributes.ActorStart].CastTo<DateTime?>(); }
            set { SetNullableAttribute(IndexedSupplierAttributes.ActorStart, value); }
        }

        public DateTime? ActorEnd
        {
            get { return Attributes[IndexedSupplierAttributes.ActorEnd].CastTo<DateTime?>(); }
            set { SetNullableAttribute(IndexedSupplierAttributes.ActorEnd, value); }
        }

        public string ActorName
        {
            get { return Attributes[IndexedSupplierAttributes.ActorName] as string; }
            set { SetAttribute(IndexedSupplierAttributes.ActorName, value); }
        }

        /// <summary>
        /// Filled by SyncFrom from BTActor.IsLawyer; false when the supplier has no actor.
        /// </summary>
        public bool ActorIsLawyer
        {
            get { return Attributes[IndexedSupplierAttributes.ActorIsLawyer].CastTo<bool>(); }
            set { SetAttribute(IndexedSupplierAttributes.ActorIsLawyer, value); }
        }

        public string Address
        {
            get { return Attributes[IndexedSupplierAttributes.Address] as string; }
            set { SetAttribute(IndexedSupplierAttributes.Address, value); }
        }

        public string City
        {
            get { return Attributes[IndexedSupplierAttributes.City] as string; }
            set { SetAttribute(IndexedSupplierAttributes.City, value); }
        }

        public int[] ClassificationDefIds
        {
            get { return Attributes[IndexedSupplierAttributes.ClassificationDefIds].CastTo<int[]>(); }
            set { SetAttribute(IndexedSupplierAttributes.ClassificationDefIds, value); }
        }

        public int[] ClassificationItemIds
        {
            get { return Attributes[IndexedSupplierAttributes.ClassificationItemIds].CastTo<int[]>(); }
            set { SetAttribute(IndexedSupplierAttributes.ClassificationItemIds, value); }
        }

        /// <summary>
        /// The supplier's RespondentId, copied as it is even when the respondent itself cannot be
        /// loaded.
        /// </summary>
        public int? AttentionActorId
        {
            get { return Attributes[IndexedSupplierAttributes.AttentionActorId].CastTo<int?>(); }
            set { SetNullableAttribute(IndexedSupplierAttributes.AttentionActorId, value); }
        }

        public string AttentionActorName
        {
            get { return Attributes[IndexedSupplierAttributes.AttentionActorName] as string; }
            set { SetAttribute(IndexedSupplierAttributes.AttentionActorName, value); }
        }

        public int? GLAccountId
        {
            get { return Attributes[IndexedSupplierAttributes.GLAccountId].CastTo<int?>(); }
            set { SetNullableAttribute(IndexedSupplierAttributes.GLAccountId, value); }
        }

        /// <summary>
        /// Holds the number as read at the last SyncFrom, beside GLAccountId.
        /// </summary>
        public string GLAccountNumber
        {
            get { return Attributes[IndexedSupplierAttributes.GLAccountNumber] as string; }
            set { SetAttribute(IndexedSupplierAttributes.GLAccountNumber, value); }
        }

        /// <summary>
        /// Filled by SyncFrom from BTActor.IsRestricted for the actor's id; false when there is no
        /// actor.
        /// </summary>
        public bool ActorIsRestricted
        {
            get { return Attributes[IndexedSupplierAttributes.ActorIsRestricted].CastTo<bool>(); }
            set { SetAttribute(IndexedSupplierAttributes.ActorIsRestricted, value); }
        }

        #endregion
    }
}
