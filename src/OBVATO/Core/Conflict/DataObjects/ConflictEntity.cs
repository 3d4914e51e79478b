/*
 * Holds one entity row as keyed attributes: each getter converts its ConflictEntityAttributes
 * value with CastTo, and each setter passes key, value and property name to SetAttribute. Unlike
 * actors, clients and matters, it has no ExternalId or EntityId and no nullable field, so
 * SetNullableAttribute is never used. Storage goes through a DAConflictEntity on the context's
 * storage.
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
    /// A firm (source of data) whose actors, clients and matters the conflict search reads; found by its registration key.
    /// </summary>
    public class ConflictEntity : BusinessObject
    {
        public ConflictEntity(Context context = null) : this(0, context)
        {
        }

        public ConflictEntity(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public ConflictEntity(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        /// <summary>
        /// Each call builds a new DAConflictEntity on Context.Storage.
        /// </summary>
        internal override DataAccessBase GetDAInstance()
        {
            return new DAConflictEntity(Context.Storage);
        }

        public string Name
        {
            get { return Attributes[ConflictEntityAttributes.Name].CastTo<string>(); }
            set { SetAttribute(ConflictEntityAttributes.Name, value, "Name"); }
        }

        public string RegistrationKey
        {
            get { return Attributes[ConflictEntityAttributes.RegistrationKey].CastTo<string>(); }
            set { SetAttribute(ConflictEntityAttributes.RegistrationKey, value, "RegistrationKey"); }
        }

        /// <summary>
        /// The getter casts the stored value to bool with CastTo, and IsExternalSource below works
        /// the same way.
        /// </summary>
        public bool IsActive
        {
            get { return Attributes[ConflictEntityAttributes.IsActive].CastTo<bool>(); }
            set { SetAttribute(ConflictEntityAttributes.IsActive, value, "IsActive"); }
        }

        public bool IsExternalSource
        {
            get { return Attributes[ConflictEntityAttributes.IsExternalSource].CastTo<bool>(); }
            set { SetAttribute(ConflictEntityAttributes.IsExternalSource, value, "IsExternalSource"); }
        }
    }
}
