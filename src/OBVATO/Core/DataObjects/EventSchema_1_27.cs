using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Version 1.27 of the "event" schema, after 1.26. Its tables and script come from
    /// DAEventSchema_1_27.
    /// </summary>
    public sealed class EventSchema_1_27 : Schema
    {
        public const string c_name = "event";

        public EventSchema_1_27()
            : base(c_name)
        {
            AddParent("EventSchema_1_26");
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DAEventSchema_1_27(storage);
        }
    }
}
