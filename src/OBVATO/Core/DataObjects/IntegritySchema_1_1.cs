using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Version 1.1 of the "integrity" schema, after 1.0. Its tables and script come from
    /// DAIntegritySchema_1_1.
    /// </summary>
    public sealed class IntegritySchema_1_1 : Schema
    {
        public const string c_name = "integrity";

        public IntegritySchema_1_1()
            : base(c_name)
        {
            AddParent("IntegritySchema_1_0");
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DAIntegritySchema_1_1(storage);
        }
    }
}
