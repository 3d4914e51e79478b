using OBVATO.Core.DataObjects;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace OBVATO.Business.UI
{
    /// <summary>
    /// Document store owned by a parent business object, handling open, delete, paste, async
    /// loading into a caller's list, and metadata reads.
    /// </summary>
    public interface IJaltetroStorage
    {
        string Name { get; }
        BusinessObject Parent { get; }
        bool Open(JaltetroDocumentView model);
        bool Delete(JaltetroDocumentView model);

        /// <summary>
        /// Each tuple pairs a string with a document view.
        /// </summary>
        bool Paste(List<Tuple<string, JaltetroDocumentView>> fileToPaste, bool isCut);

        /// <summary>
        /// The caller supplies the target list along with a lock object and a detach handler.
        /// </summary>
        Task AttachDocumentsCollection(Context context, IList<JaltetroDocumentView> documents, object collectionLock, EventHandler onDetachCollection);

        Dictionary<string, string> GetMetaData(JaltetroDocumentView doc);
    }
}
