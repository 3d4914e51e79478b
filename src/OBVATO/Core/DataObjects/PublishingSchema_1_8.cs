using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Version 1.8 of the "publishing" schema, after 1.7. Its tables and script come from
    /// DAPublishingSchema_1_8.
    /// </summary>
    public sealed class PublishingSchema_1_8 : Schema
    {
        public const string c_name = "publishing";

        public PublishingSchema_1_8()
            : base(c_name)
        {
            AddParent("PublishingSchema_1_7");
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DAPublishingSchema_1_8(storage);
        }
    }
}
