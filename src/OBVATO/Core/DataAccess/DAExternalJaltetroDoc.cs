using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to a document that an outside source brought in (business.external_gdedoc): one row of its table per object.
    /// </summary>
    internal class DAExternalJaltetroDoc : DataAccessBase
    {
        public DAExternalJaltetroDoc(DbStorage storage)
            : base(JaltetroEntity.ExternalJaltetroDoc, storage)
        {
        }
    }
}
