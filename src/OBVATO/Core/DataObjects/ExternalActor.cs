/*
 * Holds one outside-directory entry as a business object whose properties all read from and write
 * to the shared Attributes collection, and it persists through a DAExternalActor built on the
 * context's storage. The metadata stays as JSON text until its first read. That read parses it and
 * stores the parsed object back in place of the text, so later reads skip parsing.
 */
using System;
using Newtonsoft.Json;
using OBVATO.Core.DataAccess;
using OBVATO.Core.MetaData;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// A person or a company read from an outside directory (its source and its id there), with
    /// the data it came with (ExternalActorMetaData, kept as JSON) and, once converted, the actor
    /// of the firm it became (ActorId).
    /// </summary>
    public class ExternalActor : BusinessObject
    {
        public ExternalActor(Context context = null) : base(context)
        {
        }

        public ExternalActor(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public ExternalActor(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DAExternalActor(Context.Storage);
        }

        public override string ToString()
        {
            // Falls back to an empty string, so an actor without a name never displays as null.
            return ActorName ?? string.Empty;
        }

        #region Properties

        public string ExternalId
        {
            get { return Attributes[ExternalActorAttributes.ExternalId] as string; }
            set { SetAttribute(ExternalActorAttributes.ExternalId, value); }
        }

        public string Source
        {
            get { return Attributes[ExternalActorAttributes.Source] as string; }
            set { SetAttribute(ExternalActorAttributes.Source, value); }
        }

        /// <summary>
        /// The actor of the firm the external actor was converted into; 0 before.
        /// </summary>
        public int ActorId
        {
            // A missing attribute becomes 0 through the nullable cast. For example, an entry that
            // was never converted reads ActorId 0.
            get { return Attributes[ExternalActorAttributes.ActorId].CastTo<int?>() ?? 0; }
            set { SetAttribute(ExternalActorAttributes.ActorId, value); }
        }

        public string ActorName
        {
            get { return Attributes[ExternalActorAttributes.ActorName] as string; }
            set { SetAttribute(ExternalActorAttributes.ActorName, value); }
        }

        public string SearchString
        {
            get { return Attributes[ExternalActorAttributes.SearchString] as string; }
            set { SetAttribute(ExternalActorAttributes.SearchString, value); }
        }

        public ExternalActorMetaData MetaData
        {
            get
            {
                // Only a string value is parsed. Blank text or the JSON literal "null" gives null;
                // any other text goes through MetaDataConverter as BaseMetaData. The result
                // overwrites the text in Attributes, so a second read finds an object and skips
                // this branch.
                object value = Attributes[ExternalActorAttributes.MetaData];
                string text = value as string;
                if (text != null)
                {
                    value = string.IsNullOrWhiteSpace(text) || text == "null" ? null : JsonConvert.DeserializeObject<BaseMetaData>(text, new MetaDataConverter());
                    Attributes[ExternalActorAttributes.MetaData] = value;
                }
                // The as-cast gives null when the stored metadata is empty or is a BaseMetaData of
                // another type, so a caller can get null even after a parse succeeds.
                return value as ExternalActorMetaData;
            }
            set { SetAttribute(ExternalActorAttributes.MetaData, value); }
        }

        #endregion
    }
}
