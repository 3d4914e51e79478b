using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Version 1.5 of the "publishing" schema, after 1.4. Its tables and script come from
    /// DAPublishingSchema_1_5.
    /// </summary>
    public sealed class PublishingSchema_1_5 : Schema
    {
        public const string c_name = "publishing";

        public PublishingSchema_1_5()
            : base(c_name)
        {
            AddParent("PublishingSchema_1_4");
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DAPublishingSchema_1_5(storage);
        }
    }
}
