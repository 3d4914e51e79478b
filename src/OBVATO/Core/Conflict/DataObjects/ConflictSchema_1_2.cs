using OBVATO.Core.Conflict.DataAccess;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.Conflict.DataObjects
{
    /// <summary>
    /// Version 1.2 of the "conflict" schema, after 1.0. Its tables and script come from
    /// DAConflictSchema_1_2.
    /// </summary>
    public sealed class ConflictSchema_1_2 : Schema
    {
        public ConflictSchema_1_2()
            : base(DAConflictSchema_1_0.c_name)
        {
            AddParent("ConflictSchema_1_0");
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DAConflictSchema_1_2(storage);
        }
    }
}
