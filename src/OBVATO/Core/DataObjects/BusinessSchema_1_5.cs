using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Version 1.5 of the "business" schema, after 1.4. Its tables and script come from
    /// DABusinessSchema_1_5.
    /// </summary>
    public sealed class BusinessSchema_1_5 : Schema
    {
        public const string c_name = "business";

        public BusinessSchema_1_5()
            : base(c_name)
        {
            AddParent("BusinessSchema_1_4");
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DABusinessSchema_1_5(storage);
        }
    }
}
