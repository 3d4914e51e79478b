using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Version 1.2 of the "matter" schema, after 1.1. Its tables and script come from
    /// DAMatterSchema_1_2.
    /// </summary>
    public sealed class MatterSchema_1_2 : Schema
    {
        public const string c_name = "matter";

        public MatterSchema_1_2()
            : base(c_name)
        {
            AddParent("MatterSchema_1_1");
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DAMatterSchema_1_2(storage);
        }
    }
}
