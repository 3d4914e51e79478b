using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Version 1.63 of the "business" schema, after 1.62. Its tables and script come from
    /// DABusinessSchema_1_63.
    /// </summary>
    public sealed class BusinessSchema_1_63 : Schema
    {
        public const string c_name = "business";

        public BusinessSchema_1_63()
            : base(c_name)
        {
            AddParent("BusinessSchema_1_62");
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DABusinessSchema_1_63(storage);
        }
    }
}
