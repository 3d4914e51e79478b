using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Version 1.24 of the "event" schema, after 1.23. Its tables and script come from
    /// DAEventSchema_1_24.
    /// </summary>
    public sealed class EventSchema_1_24 : Schema
    {
        public const string c_name = "event";

        public EventSchema_1_24()
            : base(c_name)
        {
            AddParent("EventSchema_1_23");
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DAEventSchema_1_24(storage);
        }
    }
}
