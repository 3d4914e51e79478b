using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Version 1.37 of the "business" schema, after 1.36. Its tables and script come from
    /// DABusinessSchema_1_37.
    /// </summary>
    public sealed class BusinessSchema_1_37 : Schema
    {
        public const string c_name = "business";

        public BusinessSchema_1_37()
            : base(c_name)
        {
            AddParent("BusinessSchema_1_36");
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DABusinessSchema_1_37(storage);
        }
    }
}
