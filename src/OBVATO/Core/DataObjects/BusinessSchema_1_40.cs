using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Version 1.40 of the "business" schema, after 1.39. Its tables and script come from
    /// DABusinessSchema_1_40.
    /// </summary>
    public sealed class BusinessSchema_1_40 : Schema
    {
        public const string c_name = "business";

        public BusinessSchema_1_40()
            : base(c_name)
        {
            AddParent("BusinessSchema_1_39");
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DABusinessSchema_1_40(storage);
        }
    }
}
