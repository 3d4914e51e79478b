using System;
using Newtonsoft.Json;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to the definition of an event hook: one row of its table per object. Its hook
    /// definitions (HookDefs) are kept as JSON text and read back into the hook types stored, by
    /// their MetaDataType (MetaDataConverter), as EventHookFactory looks them up.
    /// </summary>
    internal class DAEventHookDef : DataAccessBase
    {
        public DAEventHookDef(DbStorage storage)
            : base(BaseEntity.EventHookDef, storage)
        {
        }

        public override object ToAttribute(Enum attribute, object value)
        {
            if (attribute.Equals(EventHookDefAttributes.HookDefinitions))
            {
                string text = value as string;
                return string.IsNullOrEmpty(text) || text == "null" ? null : JsonConvert.DeserializeObject<HookDefs>(text, new MetaDataConverter());
            }

            return base.ToAttribute(attribute, value);
        }

        public override object FromAttribute(Enum attribute, object value)
        {
            if (attribute != null && attribute.Equals(EventHookDefAttributes.HookDefinitions) && value is HookDefs)
                return JsonConvert.SerializeObject(value);

            return base.FromAttribute(attribute, value);
        }
    }
}
