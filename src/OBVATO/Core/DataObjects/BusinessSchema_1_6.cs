using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Version 1.6 of the "business" schema, after 1.5. Its tables and script come from
    /// DABusinessSchema_1_6.
    /// </summary>
    public sealed class BusinessSchema_1_6 : Schema
    {
        public const string c_name = "business";

        public BusinessSchema_1_6()
            : base(c_name)
        {
            AddParent("BusinessSchema_1_5");
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DABusinessSchema_1_6(storage);
        }
    }
}
