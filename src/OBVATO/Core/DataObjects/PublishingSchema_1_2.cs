using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Version 1.2 of the "publishing" schema, after 1.1. Its tables and script come from
    /// DAPublishingSchema_1_2.
    /// </summary>
    public sealed class PublishingSchema_1_2 : Schema
    {
        public const string c_name = "publishing";

        public PublishingSchema_1_2()
            : base(c_name)
        {
            AddParent("PublishingSchema_1_1");
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DAPublishingSchema_1_2(storage);
        }
    }
}
