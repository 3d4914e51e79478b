using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Version 1.33 of the "business" schema, after 1.32. Its tables and script come from
    /// DABusinessSchema_1_33.
    /// </summary>
    public sealed class BusinessSchema_1_33 : Schema
    {
        public const string c_name = "business";

        public BusinessSchema_1_33()
            : base(c_name)
        {
            AddParent("BusinessSchema_1_32");
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DABusinessSchema_1_33(storage);
        }
    }
}
