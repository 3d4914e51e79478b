/*
 * Exposes a relation's ids, its MatterActorRelationType and its per-language description as typed
 * views over the base object's attributes, and binds it to DAConflictRelation for storage. Each
 * getter reads Attributes and converts with CastTo. Each setter goes through SetAttribute, passing
 * the property's own name as the last argument.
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
    /// A relation (role) of an actor in a matter, with its description by language.
    /// </summary>
    public class ConflictRelation : BusinessObject
    {
        public ConflictRelation(Context context = null) : this(0, context)
        {
        }

        public ConflictRelation(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public ConflictRelation(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        /// <summary>
        /// Each call makes a new data-access object on the storage of the current Context.
        /// </summary>
        internal override DataAccessBase GetDAInstance()
        {
            return new DAConflictRelation(Context.Storage);
        }

        public int ExternalId
        {
            get { return Attributes[ConflictRelationAttributes.ExternalId].CastTo<int>(); }
            set { SetAttribute(ConflictRelationAttributes.ExternalId, value, "ExternalId"); }
        }

        public int EntityId
        {
            get { return Attributes[ConflictRelationAttributes.EntityId].CastTo<int>(); }
            set { SetAttribute(ConflictRelationAttributes.EntityId, value, "EntityId"); }
        }

        public int SystemId
        {
            get { return Attributes[ConflictRelationAttributes.SystemId].CastTo<int>(); }
            set { SetAttribute(ConflictRelationAttributes.SystemId, value, "SystemId"); }
        }

        /// <summary>
        /// The stored value comes back through CastTo as a MatterActorRelationType, not as a raw
        /// number, so callers get the enum directly.
        /// </summary>
        public MatterActorRelationType Type
        {
            get { return Attributes[ConflictRelationAttributes.Type].CastTo<MatterActorRelationType>(); }
            set { SetAttribute(ConflictRelationAttributes.Type, value, "Type"); }
        }

        /// <summary>
        /// The getter casts to a string-keyed dictionary. The name passed to SetAttribute must stay
        /// equal to the property name if either is renamed.
        /// </summary>
        public Dictionary<string, string> Description
        {
            get { return Attributes[ConflictRelationAttributes.Description].CastTo<Dictionary<string, string>>(); }
            set { SetAttribute(ConflictRelationAttributes.Description, value, "Description"); }
        }
    }
}
