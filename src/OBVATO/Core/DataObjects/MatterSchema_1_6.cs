using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Version 1.6 of the "matter" schema, after 1.5. Its tables and script come from
    /// DAMatterSchema_1_6.
    /// </summary>
    public sealed class MatterSchema_1_6 : Schema
    {
        public const string c_name = "matter";

        public MatterSchema_1_6()
            : base(c_name)
        {
            AddParent("MatterSchema_1_5");
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DAMatterSchema_1_6(storage);
        }
    }
}
