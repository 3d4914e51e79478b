using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Version 1.3 of the "matter" schema, after 1.2. Its tables and script come from
    /// DAMatterSchema_1_3.
    /// </summary>
    public sealed class MatterSchema_1_3 : Schema
    {
        public const string c_name = "matter";

        public MatterSchema_1_3()
            : base(c_name)
        {
            AddParent("MatterSchema_1_2");
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DAMatterSchema_1_3(storage);
        }
    }
}
