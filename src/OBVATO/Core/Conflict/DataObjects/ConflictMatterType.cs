/*
 * Exposes a matter type's external id, entity id and per-language name as typed views over the
 * base object's attribute collection. It binds the type to DAConflictMatterType for reading and
 * writing.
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
    /// A type of matter of a firm, with its name by language.
    /// </summary>
    public class ConflictMatterType : BusinessObject
    {
        public ConflictMatterType(Context context = null) : this(0, context)
        {
        }

        public ConflictMatterType(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public ConflictMatterType(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        /// <summary>
        /// A new data-access object is made on each call, on the storage of the object's current
        /// Context.
        /// </summary>
        internal override DataAccessBase GetDAInstance()
        {
            return new DAConflictMatterType(Context.Storage);
        }

        public int ExternalId
        {
            get { return Attributes[ConflictMatterTypeAttributes.ExternalId].CastTo<int>(); }
            set { SetAttribute(ConflictMatterTypeAttributes.ExternalId, value, "ExternalId"); }
        }

        public int EntityId
        {
            get { return Attributes[ConflictMatterTypeAttributes.EntityId].CastTo<int>(); }
            set { SetAttribute(ConflictMatterTypeAttributes.EntityId, value, "EntityId"); }
        }

        /// <summary>
        /// The getter casts the stored attribute to a string-keyed dictionary. The last setter
        /// argument repeats the property name, so renaming the property means updating that string
        /// too.
        /// </summary>
        public Dictionary<string, string> Value
        {
            get { return Attributes[ConflictMatterTypeAttributes.Value].CastTo<Dictionary<string, string>>(); }
            set { SetAttribute(ConflictMatterTypeAttributes.Value, value, "Value"); }
        }
    }
}
