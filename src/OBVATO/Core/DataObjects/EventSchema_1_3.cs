using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Version 1.3 of the "event" schema, after 1.2. Its tables and script come from
    /// DAEventSchema_1_3.
    /// </summary>
    public sealed class EventSchema_1_3 : Schema
    {
        public const string c_name = "event";

        public EventSchema_1_3()
            : base(c_name)
        {
            AddParent("EventSchema_1_2");
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DAEventSchema_1_3(storage);
        }
    }
}
