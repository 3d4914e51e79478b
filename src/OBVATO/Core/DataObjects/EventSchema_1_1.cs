using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Version 1.1 of the "event" schema, after 1.0. Its tables and script come from
    /// DAEventSchema_1_1.
    /// </summary>
    public sealed class EventSchema_1_1 : Schema
    {
        public const string c_name = "event";

        public EventSchema_1_1()
            : base(c_name)
        {
            AddParent("EventSchema_1_0");
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DAEventSchema_1_1(storage);
        }
    }
}
