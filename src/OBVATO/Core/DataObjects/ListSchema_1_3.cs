using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Version 1.3 of the "list" schema, after 1.2. Its tables and script come from
    /// DAListSchema_1_3.
    /// </summary>
    public sealed class ListSchema_1_3 : Schema
    {
        public const string c_name = "list";

        public ListSchema_1_3()
            : base(c_name)
        {
            AddParent("ListSchema_1_2");
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DAListSchema_1_3(storage);
        }
    }
}
