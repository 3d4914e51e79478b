using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Version 1.1 of the "list" schema, after 1.0. Its tables and script come from
    /// DAListSchema_1_1.
    /// </summary>
    public sealed class ListSchema_1_1 : Schema
    {
        public const string c_name = "list";

        public ListSchema_1_1()
            : base(c_name)
        {
            AddParent("ListSchema_1_0");
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DAListSchema_1_1(storage);
        }
    }
}
