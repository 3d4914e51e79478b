using System;
using Newtonsoft.Json;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to clients. The client data is kept as JSON text in the column and read back into
    /// the concrete BaseMetaData type that was stored (MetaDataConverter).
    /// </summary>
    internal class DAClientBO : DataAccessBase
    {
        public DAClientBO(DbStorage storage)
            : base(MatterEntity.ClientBO, storage)
        {
        }

        public override object ToAttribute(Enum attribute, object value)
        {
            if (attribute.Equals(ClientBOAttributes.ClientData))
            {
                string text = value as string;
                return string.IsNullOrEmpty(text) || text == "null" ? null : JsonConvert.DeserializeObject<BaseMetaData>(text, new MetaDataConverter());
            }

            return base.ToAttribute(attribute, value);
        }

        public override object FromAttribute(Enum attribute, object value)
        {
            if (attribute.Equals(ClientBOAttributes.ClientData) && value is BaseMetaData)
                return JsonConvert.SerializeObject(value);

            return base.FromAttribute(attribute, value);
        }
    }
}
