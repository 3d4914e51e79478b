using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Version 1.1 of the "juris_mandat" schema, after 1.0. Its tables and script come from
    /// DAJurisMandatSchema_1_1.
    /// </summary>
    public sealed class JurisMandatSchema_1_1 : Schema
    {
        public const string c_name = "juris_mandat";

        public JurisMandatSchema_1_1()
            : base(c_name)
        {
            AddParent("JurisMandatSchema_1_0");
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DAJurisMandatSchema_1_1(storage);
        }
    }
}
