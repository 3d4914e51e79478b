using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to the mail data of the e-mail documents (indexed_data.gdedocmsg, one row a
    /// document, under the document id).
    /// </summary>
    internal class DAIndexedJaltetroDocMsg : DataAccessBase
    {
        public DAIndexedJaltetroDocMsg(DbStorage storage)
            : base(IndexedJaltetroEntity.JaltetroDocMsg, storage)
        {
        }
    }
}
