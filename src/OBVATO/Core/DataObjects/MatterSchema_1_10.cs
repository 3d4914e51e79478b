using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Version 1.10 of the "matter" schema, after 1.9. Its tables and script come from
    /// DAMatterSchema_1_10.
    /// </summary>
    public sealed class MatterSchema_1_10 : Schema
    {
        public const string c_name = "matter";

        public MatterSchema_1_10()
            : base(c_name)
        {
            AddParent("MatterSchema_1_9");
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DAMatterSchema_1_10(storage);
        }
    }
}
