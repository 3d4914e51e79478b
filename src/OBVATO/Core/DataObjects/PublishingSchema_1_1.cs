using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Version 1.1 of the "publishing" schema, after 1.0. Its tables and script come from
    /// DAPublishingSchema_1_1.
    /// </summary>
    public sealed class PublishingSchema_1_1 : Schema
    {
        public const string c_name = "publishing";

        public PublishingSchema_1_1()
            : base(c_name)
        {
            AddParent("PublishingSchema_1_0");
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DAPublishingSchema_1_1(storage);
        }
    }
}
