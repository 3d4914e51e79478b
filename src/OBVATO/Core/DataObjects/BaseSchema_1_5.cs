using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Version 1.5 of the "base" schema, after 1.4. Its tables and script come from
    /// DABaseSchema_1_5.
    /// </summary>
    public sealed class BaseSchema_1_5 : Schema
    {
        public const string c_name = "base";

        public BaseSchema_1_5()
            : base(c_name)
        {
            AddParent("BaseSchema_1_4");
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DABaseSchema_1_5(storage);
        }
    }
}
