/*
 * Holds one actor record as a keyed attribute collection. Each property getter reads its
 * ConflictActorAttributes key and converts the value with CastTo. Each setter hands key, value and
 * property name to SetAttribute, or to SetNullableAttribute for the nullable StartDate. Storage
 * goes through a DAConflictActor built on the context's storage, the same type
 * ConflictActorCollection creates.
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
    /// A person or organization of a firm, with its other names and the search text built from its names.
    /// </summary>
    public class ConflictActor : BusinessObject
    {
        /// <summary>
        /// Chains to the id constructor with internal id 0, so new ConflictActor() ends as base(0,
        /// null).
        /// </summary>
        public ConflictActor(Context context = null) : this(0, context)
        {
        }

        public ConflictActor(int internalId, Context context = null) : base(internalId, context)
        {
        }

        /// <summary>
        /// Takes an already filled attribute collection, as ConflictActorCreator does, with no read
        /// from storage here.
        /// </summary>
        public ConflictActor(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        /// <summary>
        /// Builds a fresh data access object on each call, bound to Context.Storage.
        /// </summary>
        internal override DataAccessBase GetDAInstance()
        {
            return new DAConflictActor(Context.Storage);
        }

        public int ExternalId
        {
            get { return Attributes[ConflictActorAttributes.ExternalId].CastTo<int>(); }
            set { SetAttribute(ConflictActorAttributes.ExternalId, value, "ExternalId"); }
        }

        public int EntityId
        {
            get { return Attributes[ConflictActorAttributes.EntityId].CastTo<int>(); }
            set { SetAttribute(ConflictActorAttributes.EntityId, value, "EntityId"); }
        }

        public string Name
        {
            get { return Attributes[ConflictActorAttributes.Name].CastTo<string>(); }
            set { SetAttribute(ConflictActorAttributes.Name, value, "Name"); }
        }

        public ActorType Type
        {
            get { return Attributes[ConflictActorAttributes.Type].CastTo<ActorType>(); }
            set { SetAttribute(ConflictActorAttributes.Type, value, "Type"); }
        }

        /// <summary>
        /// All the names are held as one string[] attribute value under a single key, not one
        /// attribute per name.
        /// </summary>
        public string[] OtherNames
        {
            get { return Attributes[ConflictActorAttributes.OtherNames].CastTo<string[]>(); }
            set { SetAttribute(ConflictActorAttributes.OtherNames, value, "OtherNames"); }
        }

        public string SearchString
        {
            get { return Attributes[ConflictActorAttributes.SearchString].CastTo<string>(); }
            set { SetAttribute(ConflictActorAttributes.SearchString, value, "SearchString"); }
        }

        public string MetaData
        {
            get { return Attributes[ConflictActorAttributes.MetaData].CastTo<string>(); }
            set { SetAttribute(ConflictActorAttributes.MetaData, value, "MetaData"); }
        }

        public string Address
        {
            get { return Attributes[ConflictActorAttributes.Address].CastTo<string>(); }
            set { SetAttribute(ConflictActorAttributes.Address, value, "Address"); }
        }

        /// <summary>
        /// The only nullable property here, so it alone uses SetNullableAttribute instead of
        /// SetAttribute.
        /// </summary>
        public DateTime? StartDate
        {
            get { return Attributes[ConflictActorAttributes.StartDate].CastTo<DateTime?>(); }
            set { SetNullableAttribute(ConflictActorAttributes.StartDate, value, "StartDate"); }
        }
    }
}
