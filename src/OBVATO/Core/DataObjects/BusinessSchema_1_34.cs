using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Version 1.34 of the "business" schema, after 1.33. Its tables and script come from
    /// DABusinessSchema_1_34.
    /// </summary>
    public sealed class BusinessSchema_1_34 : Schema
    {
        public const string c_name = "business";

        public BusinessSchema_1_34()
            : base(c_name)
        {
            AddParent("BusinessSchema_1_33");
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DABusinessSchema_1_34(storage);
        }
    }
}
