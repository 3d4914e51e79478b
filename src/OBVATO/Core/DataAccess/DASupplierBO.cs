using System;
using Newtonsoft.Json;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to suppliers. The supplier data is kept as JSON text in the column and read back into
    /// the concrete BaseMetaData type that was stored (MetaDataConverter).
    /// </summary>
    internal class DASupplierBO : DataAccessBase
    {
        public DASupplierBO(DbStorage storage)
            : base(MatterEntity.SupplierBO, storage)
        {
        }

        public override object ToAttribute(Enum attribute, object value)
        {
            if (attribute.Equals(SupplierBOAttributes.SupplierData))
            {
                string text = value as string;
                return string.IsNullOrEmpty(text) || text == "null" ? null : JsonConvert.DeserializeObject<BaseMetaData>(text, new MetaDataConverter());
            }

            return base.ToAttribute(attribute, value);
        }

        public override object FromAttribute(Enum attribute, object value)
        {
            if (attribute.Equals(SupplierBOAttributes.SupplierData) && value is BaseMetaData)
                return JsonConvert.SerializeObject(value);

            return base.FromAttribute(attribute, value);
        }
    }
}
