using OBVATO.Core.DataAccess;
using OBVATO.Core.Licensing.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.Licensing.DataAccess
{
    /// <summary>
    /// Data access of the TemplateLibrary records.
    /// </summary>
    internal class DATemplateLibrary : DataAccessBase
    {
        public DATemplateLibrary(DbStorage storage)
            : base(LicensingEntity.TemplateLibrary, storage)
        {
        }
    }
}
