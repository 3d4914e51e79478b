using System;
using Newtonsoft.Json;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to the metadata of objects. The metadata object is kept as JSON text in the column and read back into
    /// the concrete BaseMetaData type that was stored (MetaDataConverter).
    /// </summary>
    internal class DAMetaData : DataAccessBase
    {
        public DAMetaData(DbStorage storage)
            : base(BusinessEntity.MetaData, storage)
        {
        }

        public override object ToAttribute(Enum attribute, object value)
        {
            if (attribute.Equals(MetaDataAttributes.MetaDataObject))
            {
                string text = value as string;
                return string.IsNullOrEmpty(text) || text == "null" ? null : JsonConvert.DeserializeObject<BaseMetaData>(text, new MetaDataConverter());
            }

            return base.ToAttribute(attribute, value);
        }

        public override object FromAttribute(Enum attribute, object value)
        {
            if (attribute.Equals(MetaDataAttributes.MetaDataObject) && value is BaseMetaData)
                return JsonConvert.SerializeObject(value);

            return base.FromAttribute(attribute, value);
        }
    }
}
