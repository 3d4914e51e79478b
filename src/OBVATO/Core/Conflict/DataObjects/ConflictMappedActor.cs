/*
 * Stores a pair of actor ids as two int attributes, read with CastTo and written with
 * SetAttribute, and persists them through a DAConflictMappedActor on the context's storage. The
 * class sets no rule on which id goes in which property.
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
    /// Two actors known to be the same person (the conflict search takes one for the other).
    /// </summary>
    public class ConflictMappedActor : BusinessObject
    {
        public ConflictMappedActor(Context context = null) : this(0, context)
        {
        }

        public ConflictMappedActor(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public ConflictMappedActor(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        /// <summary>
        /// Creates a new DAConflictMappedActor on each call, the same type
        /// ConflictMappedActorCollection creates.
        /// </summary>
        internal override DataAccessBase GetDAInstance()
        {
            return new DAConflictMappedActor(Context.Storage);
        }

        public int ActorId
        {
            get { return Attributes[ConflictMappedActorAttributes.ActorId].CastTo<int>(); }
            set { SetAttribute(ConflictMappedActorAttributes.ActorId, value, "ActorId"); }
        }

        /// <summary>
        /// Both ids are plain ints and neither is nullable, so SetAttribute handles each.
        /// </summary>
        public int OtherActorId
        {
            get { return Attributes[ConflictMappedActorAttributes.OtherActorId].CastTo<int>(); }
            set { SetAttribute(ConflictMappedActorAttributes.OtherActorId, value, "OtherActorId"); }
        }
    }
}
