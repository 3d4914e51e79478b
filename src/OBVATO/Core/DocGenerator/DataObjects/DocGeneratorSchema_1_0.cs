/*
 * Declares the first version of the "DocGenerator" schema family. It registers no parent, so it is
 * the root that 1_7, and through 1_7 also 1_13, chain back to. GetDataAccessInstance supplies the
 * data access object of version 1.0 for a given storage.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DocGenerator.DataObjects
{
    /// <summary>
    /// The document generator's tables of content items and plural forms (first version).
    /// </summary>
    public sealed class DocGeneratorSchema_1_0 : OBVATO.Core.DataObjects.Schema
    {
        /// <summary>
        /// Because no AddParent call is made here, this version has no predecessor in the family.
        /// </summary>
        public DocGeneratorSchema_1_0() : base("DocGenerator")
        {
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DataAccess.DADocGeneratorSchema_1_0(storage);
        }

        private Logger Log
        {
            get => m_logger ?? (m_logger = Logger.GetLogger("OBVATO.Core.DocGenerator.DataObjects.DocGeneratorSchema_1_0"));
        }

        private Logger m_logger = null;
    }
}
