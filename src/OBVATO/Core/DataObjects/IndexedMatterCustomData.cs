using System.Collections.Generic;
using Newtonsoft.Json;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// The index row of one value of a custom field of a matter (table indexed_data.matter_custom_data),
    /// that the matter search reads: the matter, its custom metadata and the matter type's definition
    /// of it, the key of the field, its section and label by language (kept as JSON text) and its value.
    /// </summary>
    public class IndexedMatterCustomData : BusinessObject
    {
        public IndexedMatterCustomData(Context context = null) : base(context)
        {
        }

        public IndexedMatterCustomData(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public IndexedMatterCustomData(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DAIndexedMatterCustomData(Context.Storage);
        }

        #region Properties

        public int MatterId
        {
            get { return Attributes[IndexedMatterCustomDataAttributes.MatterId].CastTo<int>(); }
            set { SetAttribute(IndexedMatterCustomDataAttributes.MatterId, value); }
        }

        public int CustomMetadataId
        {
            get { return Attributes[IndexedMatterCustomDataAttributes.MetadataId].CastTo<int>(); }
            set { SetAttribute(IndexedMatterCustomDataAttributes.MetadataId, value); }
        }

        public int? CustomMetadataDefinitionId
        {
            get { return Attributes[IndexedMatterCustomDataAttributes.DefMetadataId].CastTo<int?>(); }
            set { SetAttribute(IndexedMatterCustomDataAttributes.DefMetadataId, value); }
        }

        public string CustomKey
        {
            get { return Attributes[IndexedMatterCustomDataAttributes.CustomKey] as string; }
            set { SetAttribute(IndexedMatterCustomDataAttributes.CustomKey, value); }
        }

        /// <summary>
        /// The section of the field by language.
        /// </summary>
        public Dictionary<string, string> Section
        {
            get { return FromJson(Attributes[IndexedMatterCustomDataAttributes.Section] as string); }
            set { SetAttribute(IndexedMatterCustomDataAttributes.Section, ToJson(value)); }
        }

        /// <summary>
        /// The label of the field by language.
        /// </summary>
        public Dictionary<string, string> Label
        {
            get { return FromJson(Attributes[IndexedMatterCustomDataAttributes.Label] as string); }
            set { SetAttribute(IndexedMatterCustomDataAttributes.Label, ToJson(value)); }
        }

        public string CustomValue
        {
            get { return Attributes[IndexedMatterCustomDataAttributes.CustomValue] as string; }
            set { SetAttribute(IndexedMatterCustomDataAttributes.CustomValue, value); }
        }

        #endregion

        private static Dictionary<string, string> FromJson(string json)
        {
            return string.IsNullOrEmpty(json) ? null : JsonConvert.DeserializeObject<Dictionary<string, string>>(json);
        }

        private static string ToJson(Dictionary<string, string> value)
        {
            return value == null ? null : JsonConvert.SerializeObject(value);
        }
    }
}
