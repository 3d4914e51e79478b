/*
 * Declares the first version of the "DocGeneratorIndexed" schema family. It is the only version in
 * the family that registers no parent, so the later versions 1_1 and 1_3 chain back to it.
 * GetDataAccessInstance gives the caller the data access object that belongs to this version for a
 * given storage.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DocGenerator.DataObjects
{
    /// <summary>
    /// The search index of the document generator's content items (first version).
    /// </summary>
    public sealed class DocGeneratorIndexedSchema_1_0 : OBVATO.Core.DataObjects.Schema
    {
        /// <summary>
        /// Passes only the family name and calls no AddParent, which makes this the root of the
        /// indexed schema chain.
        /// </summary>
        public DocGeneratorIndexedSchema_1_0() : base("DocGeneratorIndexed")
        {
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DataAccess.DADocGeneratorIndexedSchema_1_0(storage);
        }

        private Logger Log
        {
            get => m_logger ?? (m_logger = Logger.GetLogger("OBVATO.Core.DocGenerator.DataObjects.DocGeneratorIndexedSchema_1_0"));
        }

        private Logger m_logger = null;
    }
}
