using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Creates the mail data of the e-mail documents: read by id (the id of the document), or
    /// around attributes already read.
    /// </summary>
    public class IndexedJaltetroDocMsgCreator : Singleton<IndexedJaltetroDocMsgCreator>, IBusinessObjectCreator<IndexedJaltetroDocMsg>
    {
        /// <summary>
        /// The mail data of that document; a new one for an id of 0 or less; null when it cannot
        /// be read.
        /// </summary>
        public IndexedJaltetroDocMsg Create(int id, Context context)
        {
            IndexedJaltetroDocMsg result = new IndexedJaltetroDocMsg(id, context);
            if (id > 0 && result.Load() != Status.Success)
                return null;
            return result;
        }

        public IndexedJaltetroDocMsg Create(JCAttributeCollection attributes, Context context)
        {
            return new IndexedJaltetroDocMsg(attributes, context);
        }
    }
}
