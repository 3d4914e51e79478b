using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Version 1.0 of the "base" schema, the first one. Its tables and script come from
    /// DABaseSchema_1_0.
    /// </summary>
    public sealed class BaseSchema_1_0 : Schema
    {
        public const string c_name = "base";

        public BaseSchema_1_0()
            : base(c_name)
        {
            // The first version has no parent.
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DABaseSchema_1_0(storage);
        }
    }
}
