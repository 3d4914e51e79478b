using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Version 1.0 of the "juris_mandat" schema, the first one. Its tables and script come from
    /// DAJurisMandatSchema_1_0.
    /// </summary>
    public sealed class JurisMandatSchema_1_0 : Schema
    {
        public const string c_name = "juris_mandat";

        public JurisMandatSchema_1_0()
            : base(c_name)
        {
            // The first version has no parent.
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DAJurisMandatSchema_1_0(storage);
        }
    }
}
