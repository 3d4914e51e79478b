using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Version 1.0 of the "matter" schema, the first one. Its tables and script come from
    /// DAMatterSchema_1_0.
    /// </summary>
    public sealed class MatterSchema_1_0 : Schema
    {
        public const string c_name = "matter";

        public MatterSchema_1_0()
            : base(c_name)
        {
            // The first version has no parent.
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DAMatterSchema_1_0(storage);
        }
    }
}
