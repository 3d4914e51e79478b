using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Version 1.26 of the "event" schema, after 1.25. Its tables and script come from
    /// DAEventSchema_1_26.
    /// </summary>
    public sealed class EventSchema_1_26 : Schema
    {
        public const string c_name = "event";

        public EventSchema_1_26()
            : base(c_name)
        {
            AddParent("EventSchema_1_25");
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DAEventSchema_1_26(storage);
        }
    }
}
