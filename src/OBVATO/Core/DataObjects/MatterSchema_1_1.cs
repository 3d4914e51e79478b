using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Version 1.1 of the "matter" schema, after 1.0. Its tables and script come from
    /// DAMatterSchema_1_1.
    /// </summary>
    public sealed class MatterSchema_1_1 : Schema
    {
        public const string c_name = "matter";

        public MatterSchema_1_1()
            : base(c_name)
        {
            AddParent("MatterSchema_1_0");
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DAMatterSchema_1_1(storage);
        }
    }
}
