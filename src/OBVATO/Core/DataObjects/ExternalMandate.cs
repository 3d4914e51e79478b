/*
 * Links a matter to a supplier actor and, optionally, a representative actor, and keeps the ids,
 * description, reference number and rank in Attributes. Initialize ties one LazyBusinessObject to
 * each id attribute, using the matching creator singleton. The object getters return that
 * wrapper's value, and the object setters pass through SetObjectProperty. The wrapper fields are
 * null until Initialize runs, so the Matter, Supplier and Representative properties depend on it
 * having run.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using System;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// A mandate that a matter gives to an outside supplier (a correspondent firm...): the supplier, its representative, a description and the reference number of the supplier.
    /// </summary>
    public class ExternalMandate : LifetimeBusinessObject, IRankableObject
    {
        private LazyBusinessObject<Matter> m_Matter;
        private LazyBusinessObject<Actor> m_Supplier;
        private LazyBusinessObject<Actor> m_Representative;

        public ExternalMandate(Context context = null) : base(context)
        {
        }

        public ExternalMandate(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public ExternalMandate(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        protected override void Initialize()
        {
            // The base setup runs first; the three wrappers then take this object's Context.
            base.Initialize();
            // Each wrapper gets the creator that builds its type and the attribute holding the id
            // it resolves.
            m_Matter = new LazyBusinessObject<Matter>(Singleton<MatterCreator>.Instance, this, ExternalMandateAttributes.MatterId, false, Context);
            m_Supplier = new LazyBusinessObject<Actor>(Singleton<ActorCreator>.Instance, this, ExternalMandateAttributes.SupplierId, false, Context);
            m_Representative = new LazyBusinessObject<Actor>(Singleton<ActorCreator>.Instance, this, ExternalMandateAttributes.RepresentativeId, false, Context);
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DAExternalMandate(Context.Storage);
        }

        #region Properties

        public int MatterId
        {
            get { return Attributes[ExternalMandateAttributes.MatterId].CastTo<int>(); }
            set { SetAttribute(ExternalMandateAttributes.MatterId, value); }
        }

        /// <summary>
        /// The actor of the supplier that takes the mandate.
        /// </summary>
        public int SupplierId
        {
            get { return Attributes[ExternalMandateAttributes.SupplierId].CastTo<int>(); }
            set { SetAttribute(ExternalMandateAttributes.SupplierId, value); }
        }

        /// <summary>
        /// The actor who represents the supplier.
        /// </summary>
        public int? RepresentativeId
        {
            // Nullable, unlike SupplierId: a mandate without a representative reads null rather
            // than 0, and writing null goes through SetNullableAttribute.
            get { return Attributes[ExternalMandateAttributes.RepresentativeId].CastTo<int?>(); }
            set { SetNullableAttribute(ExternalMandateAttributes.RepresentativeId, value); }
        }

        public string Description
        {
            get { return Attributes[ExternalMandateAttributes.Description] as string; }
            set { SetAttribute(ExternalMandateAttributes.Description, value); }
        }

        /// <summary>
        /// The reference of the mandate at the supplier.
        /// </summary>
        public string ReferenceNumber
        {
            get { return Attributes[ExternalMandateAttributes.ReferenceNumber] as string; }
            set { SetAttribute(ExternalMandateAttributes.ReferenceNumber, value); }
        }

        public Matter Matter
        {
            // Returns the object the wrapper resolves from the MatterId attribute, not a field of
            // this object.
            get { return m_Matter.Value; }
            set { SetObjectProperty(nameof(Matter), m_Matter, value); }
        }

        /// <summary>
        /// The actor of the supplier that takes the mandate.
        /// </summary>
        public Actor Supplier
        {
            get { return m_Supplier.Value; }
            set { SetObjectProperty(nameof(Supplier), m_Supplier, value); }
        }

        public Actor Representative
        {
            get { return m_Representative.Value; }
            set { SetObjectProperty(nameof(Representative), m_Representative, value); }
        }

        public int Rank
        {
            // Stored under the shared RankAttributes.Rank key rather than an
            // ExternalMandateAttributes one; this Rank is the one this class exposes as an
            // IRankableObject.
            get { return Attributes[RankAttributes.Rank].CastTo<int>(); }
            set { SetAttribute(RankAttributes.Rank, value); }
        }

        #endregion
    }
}
