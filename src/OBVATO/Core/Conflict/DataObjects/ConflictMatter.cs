/*
 * Holds one matter row as keyed attributes. Each getter converts its ConflictMatterAttributes
 * entry with CastTo. Each setter passes key, value and property name to SetAttribute, or to
 * SetNullableAttribute for the five nullable properties (ErdId, OpenedOn, ClosedOn, ClientActorId,
 * MatterTypeId). The client actor and matter type are held as int ids only, not as loaded objects.
 * Storage goes through a DAConflictMatter on the context's storage, the same type
 * ConflictMatterCollection creates.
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
    /// A matter of a firm: number, description, dates, responsible lawyer (ERD), client actor and type.
    /// </summary>
    public class ConflictMatter : BusinessObject
    {
        /// <summary>
        /// Chains to internal id 0 with the given context or a null one.
        /// </summary>
        public ConflictMatter(Context context = null) : this(0, context)
        {
        }

        public ConflictMatter(int internalId, Context context = null) : base(internalId, context)
        {
        }

        /// <summary>
        /// Fills the matter from a ready attribute collection, as ConflictMatterCreator does, with
        /// no Load.
        /// </summary>
        public ConflictMatter(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DAConflictMatter(Context.Storage);
        }

        public int ExternalId
        {
            get { return Attributes[ConflictMatterAttributes.ExternalId].CastTo<int>(); }
            set { SetAttribute(ConflictMatterAttributes.ExternalId, value, "ExternalId"); }
        }

        public int EntityId
        {
            get { return Attributes[ConflictMatterAttributes.EntityId].CastTo<int>(); }
            set { SetAttribute(ConflictMatterAttributes.EntityId, value, "EntityId"); }
        }

        /// <summary>
        /// A string, unlike the int ids, so the number is kept exactly as written.
        /// </summary>
        public string MatterNumber
        {
            get { return Attributes[ConflictMatterAttributes.MatterNumber].CastTo<string>(); }
            set { SetAttribute(ConflictMatterAttributes.MatterNumber, value, "MatterNumber"); }
        }

        public int? ErdId
        {
            get { return Attributes[ConflictMatterAttributes.ErdId].CastTo<int?>(); }
            set { SetNullableAttribute(ConflictMatterAttributes.ErdId, value, "ErdId"); }
        }

        public string Description
        {
            get { return Attributes[ConflictMatterAttributes.Description].CastTo<string>(); }
            set { SetAttribute(ConflictMatterAttributes.Description, value, "Description"); }
        }

        /// <summary>
        /// OpenedOn and ClosedOn are each nullable and set on their own, and nothing here checks
        /// that ClosedOn comes after OpenedOn.
        /// </summary>
        public DateTime? OpenedOn
        {
            get { return Attributes[ConflictMatterAttributes.OpenedOn].CastTo<DateTime?>(); }
            set { SetNullableAttribute(ConflictMatterAttributes.OpenedOn, value, "OpenedOn"); }
        }

        public DateTime? ClosedOn
        {
            get { return Attributes[ConflictMatterAttributes.ClosedOn].CastTo<DateTime?>(); }
            set { SetNullableAttribute(ConflictMatterAttributes.ClosedOn, value, "ClosedOn"); }
        }

        public string SearchString
        {
            get { return Attributes[ConflictMatterAttributes.SearchString].CastTo<string>(); }
            set { SetAttribute(ConflictMatterAttributes.SearchString, value, "SearchString"); }
        }

        public int? ClientActorId
        {
            get { return Attributes[ConflictMatterAttributes.ClientActorId].CastTo<int?>(); }
            set { SetNullableAttribute(ConflictMatterAttributes.ClientActorId, value, "ClientActorId"); }
        }

        public string MetaData
        {
            get { return Attributes[ConflictMatterAttributes.MetaData].CastTo<string>(); }
            set { SetAttribute(ConflictMatterAttributes.MetaData, value, "MetaData"); }
        }

        /// <summary>
        /// The property and key differ: it reads and writes the Deleted key, while the name handed
        /// to SetAttribute is the property name IsMatterDeleted.
        /// </summary>
        public bool IsMatterDeleted
        {
            get { return Attributes[ConflictMatterAttributes.Deleted].CastTo<bool>(); }
            set { SetAttribute(ConflictMatterAttributes.Deleted, value, "IsMatterDeleted"); }
        }

        /// <summary>
        /// The last of the nullable ids: a null is passed through SetNullableAttribute rather than
        /// SetAttribute.
        /// </summary>
        public int? MatterTypeId
        {
            get { return Attributes[ConflictMatterAttributes.MatterTypeId].CastTo<int?>(); }
            set { SetNullableAttribute(ConflictMatterAttributes.MatterTypeId, value, "MatterTypeId"); }
        }
    }
}
