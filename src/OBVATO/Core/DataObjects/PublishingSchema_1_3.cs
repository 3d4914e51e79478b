using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Version 1.3 of the "publishing" schema, after 1.2. Its tables and script come from
    /// DAPublishingSchema_1_3.
    /// </summary>
    public sealed class PublishingSchema_1_3 : Schema
    {
        public const string c_name = "publishing";

        public PublishingSchema_1_3()
            : base(c_name)
        {
            AddParent("PublishingSchema_1_2");
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DAPublishingSchema_1_3(storage);
        }
    }
}
