using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Version 1.0 of the "event" schema, the first one. Its tables and script come from
    /// DAEventSchema_1_0.
    /// </summary>
    public sealed class EventSchema_1_0 : Schema
    {
        public const string c_name = "event";

        public EventSchema_1_0()
            : base(c_name)
        {
            // The first version has no parent.
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DAEventSchema_1_0(storage);
        }
    }
}
