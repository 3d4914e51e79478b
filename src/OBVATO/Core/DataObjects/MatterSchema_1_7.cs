using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Version 1.7 of the "matter" schema, after 1.6. Its tables and script come from
    /// DAMatterSchema_1_7.
    /// </summary>
    public sealed class MatterSchema_1_7 : Schema
    {
        public const string c_name = "matter";

        public MatterSchema_1_7()
            : base(c_name)
        {
            AddParent("MatterSchema_1_6");
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DAMatterSchema_1_7(storage);
        }
    }
}
