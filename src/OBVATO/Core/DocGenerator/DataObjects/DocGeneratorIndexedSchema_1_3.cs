/*
 * Declares version 1.3 of the "DocGeneratorIndexed" schema family. AddParent chains it to 1_1, so
 * the indexed versions run 1_0, 1_1, 1_3. GetDataAccessInstance returns the 1.3 data access object
 * for the given storage.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DocGenerator.DataObjects
{
    /// <summary>
    /// The search index of the document generator with the Excel templates (version 1.3).
    /// </summary>
    public sealed class DocGeneratorIndexedSchema_1_3 : OBVATO.Core.DataObjects.Schema
    {
        public DocGeneratorIndexedSchema_1_3() : base("DocGeneratorIndexed")
        {
            // The parent is 1_1; no 1_2 appears in this chain.
            AddParent("DocGeneratorIndexedSchema_1_1");
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DataAccess.DADocGeneratorIndexedSchema_1_3(storage);
        }

        private Logger Log
        {
            get => m_logger ?? (m_logger = Logger.GetLogger("OBVATO.Core.DocGenerator.DataObjects.DocGeneratorIndexedSchema_1_3"));
        }

        private Logger m_logger = null;
    }
}
