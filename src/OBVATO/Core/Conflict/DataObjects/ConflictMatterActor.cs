/*
 * Holds one row linking a matter to an actor. MatterId, ActorId and RelationId are required ints,
 * while FromActorId and PositionId are nullable and go through SetNullableAttribute; the rest go
 * through SetAttribute. Every getter converts its ConflictMatterActorAttributes value with CastTo.
 * Only ids are kept, so the matter, actor and relation themselves are not loaded here. Storage
 * goes through a DAConflictMatterActor on the context's storage.
 */
using System;
using System.Collections.Generic;
using OBVATO.Core.Conflict.DataAccess;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.Conflict.DataObjects
{
    /// <summary>
    /// An actor in a matter, under a relation (role), possibly the opposite party, possibly through another actor.
    /// </summary>
    public class ConflictMatterActor : BusinessObject
    {
        public ConflictMatterActor(Context context = null) : this(0, context)
        {
        }

        public ConflictMatterActor(int internalId, Context context = null) : base(internalId, context)
        {
        }

        /// <summary>
        /// Builds from a ready attribute collection, as ConflictMatterActorCreator does, without a
        /// Load.
        /// </summary>
        public ConflictMatterActor(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        /// <summary>
        /// A new DAConflictMatterActor on each call, bound to Context.Storage.
        /// </summary>
        internal override DataAccessBase GetDAInstance()
        {
            return new DAConflictMatterActor(Context.Storage);
        }

        public int MatterId
        {
            get { return Attributes[ConflictMatterActorAttributes.MatterId].CastTo<int>(); }
            set { SetAttribute(ConflictMatterActorAttributes.MatterId, value, "MatterId"); }
        }

        public int ActorId
        {
            get { return Attributes[ConflictMatterActorAttributes.ActorId].CastTo<int>(); }
            set { SetAttribute(ConflictMatterActorAttributes.ActorId, value, "ActorId"); }
        }

        public int RelationId
        {
            get { return Attributes[ConflictMatterActorAttributes.RelationId].CastTo<int>(); }
            set { SetAttribute(ConflictMatterActorAttributes.RelationId, value, "RelationId"); }
        }

        /// <summary>
        /// Reads and writes the OppositeParty key, while the setter is given the property name
        /// IsOppositeParty.
        /// </summary>
        public bool IsOppositeParty
        {
            get { return Attributes[ConflictMatterActorAttributes.OppositeParty].CastTo<bool>(); }
            set { SetAttribute(ConflictMatterActorAttributes.OppositeParty, value, "IsOppositeParty"); }
        }

        /// <summary>
        /// Nullable, so a row may name no second actor; any value is another actor id, held as an
        /// int only.
        /// </summary>
        public int? FromActorId
        {
            get { return Attributes[ConflictMatterActorAttributes.FromActorId].CastTo<int?>(); }
            set { SetNullableAttribute(ConflictMatterActorAttributes.FromActorId, value, "FromActorId"); }
        }

        public int? PositionId
        {
            get { return Attributes[ConflictMatterActorAttributes.PositionId].CastTo<int?>(); }
            set { SetNullableAttribute(ConflictMatterActorAttributes.PositionId, value, "PositionId"); }
        }

        public string MetaData
        {
            get { return Attributes[ConflictMatterActorAttributes.MetaData].CastTo<string>(); }
            set { SetAttribute(ConflictMatterActorAttributes.MetaData, value, "MetaData"); }
        }
    }
}
