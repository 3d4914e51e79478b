using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Version 1.13 of the "matter" schema, after 1.12. Its tables and script come from
    /// DAMatterSchema_1_13.
    /// </summary>
    public sealed class MatterSchema_1_13 : Schema
    {
        public const string c_name = "matter";

        public MatterSchema_1_13()
            : base(c_name)
        {
            AddParent("MatterSchema_1_12");
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DAMatterSchema_1_13(storage);
        }
    }
}
