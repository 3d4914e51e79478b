using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Version 1.2 of the "list" schema, after 1.1. Its tables and script come from
    /// DAListSchema_1_2.
    /// </summary>
    public sealed class ListSchema_1_2 : Schema
    {
        public const string c_name = "list";

        public ListSchema_1_2()
            : base(c_name)
        {
            AddParent("ListSchema_1_1");
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DAListSchema_1_2(storage);
        }
    }
}
