/*
 * Holds one client row as keyed attributes. Getters read ConflictClientAttributes entries through
 * CastTo, and setters pass key, value and property name to SetAttribute. The nullable ErcId and
 * RespondantId go through SetNullableAttribute instead. The client links to an actor only by the
 * int ActorId, and no actor object is loaded here. Reads and writes use a DAConflictClient on the
 * context's storage.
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
    /// A client of a firm: its number, its actor, the lawyer responsible for the file (ERC) and the respondent.
    /// </summary>
    public class ConflictClient : BusinessObject
    {
        /// <summary>
        /// With no arguments this chains to internal id 0 and a null context.
        /// </summary>
        public ConflictClient(Context context = null) : this(0, context)
        {
        }

        public ConflictClient(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public ConflictClient(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        /// <summary>
        /// A new DAConflictClient is made on each call on Context.Storage, matching the type
        /// ConflictClientCollection builds.
        /// </summary>
        internal override DataAccessBase GetDAInstance()
        {
            return new DAConflictClient(Context.Storage);
        }

        public int ExternalId
        {
            get { return Attributes[ConflictClientAttributes.ExternalId].CastTo<int>(); }
            set { SetAttribute(ConflictClientAttributes.ExternalId, value, "ExternalId"); }
        }

        public int EntityId
        {
            get { return Attributes[ConflictClientAttributes.EntityId].CastTo<int>(); }
            set { SetAttribute(ConflictClientAttributes.EntityId, value, "EntityId"); }
        }

        /// <summary>
        /// Kept as a string, so leading zeros or letters in a client number are kept as written.
        /// </summary>
        public string ClientNumber
        {
            get { return Attributes[ConflictClientAttributes.ClientNumber].CastTo<string>(); }
            set { SetAttribute(ConflictClientAttributes.ClientNumber, value, "ClientNumber"); }
        }

        public int ActorId
        {
            get { return Attributes[ConflictClientAttributes.ActorId].CastTo<int>(); }
            set { SetAttribute(ConflictClientAttributes.ActorId, value, "ActorId"); }
        }

        public int? ErcId
        {
            get { return Attributes[ConflictClientAttributes.ErcId].CastTo<int?>(); }
            set { SetNullableAttribute(ConflictClientAttributes.ErcId, value, "ErcId"); }
        }

        /// <summary>
        /// The name passed to the setter is spelled RespondantId, like the property, so keep both
        /// in step if one is renamed.
        /// </summary>
        public int? RespondantId
        {
            get { return Attributes[ConflictClientAttributes.RespondantId].CastTo<int?>(); }
            set { SetNullableAttribute(ConflictClientAttributes.RespondantId, value, "RespondantId"); }
        }

        public string MetaData
        {
            get { return Attributes[ConflictClientAttributes.MetaData].CastTo<string>(); }
            set { SetAttribute(ConflictClientAttributes.MetaData, value, "MetaData"); }
        }
    }
}
