using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Version 1.7 of the "publishing" schema, after 1.6. Its tables and script come from
    /// DAPublishingSchema_1_7.
    /// </summary>
    public sealed class PublishingSchema_1_7 : Schema
    {
        public const string c_name = "publishing";

        public PublishingSchema_1_7()
            : base(c_name)
        {
            AddParent("PublishingSchema_1_6");
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DAPublishingSchema_1_7(storage);
        }
    }
}
