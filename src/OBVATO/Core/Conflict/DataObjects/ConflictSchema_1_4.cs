using OBVATO.Core.Conflict.DataAccess;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.Conflict.DataObjects
{
    /// <summary>
    /// Version 1.4 of the "conflict" schema, after 1.3. Its tables and script come from
    /// DAConflictSchema_1_4.
    /// </summary>
    public sealed class ConflictSchema_1_4 : Schema
    {
        public ConflictSchema_1_4()
            : base(DAConflictSchema_1_0.c_name)
        {
            AddParent("ConflictSchema_1_3");
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DAConflictSchema_1_4(storage);
        }
    }
}
