/*
 * Converts the call's data attribute between the JSON text stored in the database and a
 * CallLogRecord; every other attribute goes to the base conversion.
 */
using System;
using Newtonsoft.Json;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;

namespace OBVATO.Core.BusinessConnect
{
    /// <summary>
    /// Data access to the calls: the call log record last received is stored as JSON text.
    /// </summary>
    internal class DABCCall : DataAccessBase
    {
        public DABCCall(DbStorage storage)
            : base(BusinessConnectEntity.Call, storage)
        {
        }

        public override object ToAttribute(Enum attribute, object value)
        {
            // Null passes through in both directions, so a row with no data reads back as null
            // rather than failing to parse.
            if (attribute.Equals(BusinessConnectAttributes.BusinessConnectData))
                return value == null ? null : JsonConvert.DeserializeObject<CallLogRecord>(value.ToString());

            return base.ToAttribute(attribute, value);
        }

        public override object FromAttribute(Enum attribute, object value)
        {
            if (attribute.Equals(BusinessConnectAttributes.BusinessConnectData))
                return value == null ? null : JsonConvert.SerializeObject(value);

            return base.FromAttribute(attribute, value);
        }
    }
}
