using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Version 1.2 of the "integrity" schema, after 1.1. Its tables and script come from
    /// DAIntegritySchema_1_2.
    /// </summary>
    public sealed class IntegritySchema_1_2 : Schema
    {
        public const string c_name = "integrity";

        public IntegritySchema_1_2()
            : base(c_name)
        {
            AddParent("IntegritySchema_1_1");
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DAIntegritySchema_1_2(storage);
        }
    }
}
