/*
 * Declares version 1.13 of the "DocGenerator" schema family. AddParent links it to 1_7, so the
 * chain runs 1_0, 1_7, 1_13. GetDataAccessInstance returns the data access object of version 1.13
 * for the given storage.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DocGenerator.DataObjects
{
    /// <summary>
    /// The document generator with the subject of the e-mail contents (version 1.13).
    /// </summary>
    public sealed class DocGeneratorSchema_1_13 : OBVATO.Core.DataObjects.Schema
    {
        public DocGeneratorSchema_1_13() : base("DocGenerator")
        {
            // The parent is 1_7, the version immediately before this one in the chain shown here.
            AddParent("DocGeneratorSchema_1_7");
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DataAccess.DADocGeneratorSchema_1_13(storage);
        }

        private Logger Log
        {
            get => m_logger ?? (m_logger = Logger.GetLogger("OBVATO.Core.DocGenerator.DataObjects.DocGeneratorSchema_1_13"));
        }

        private Logger m_logger = null;
    }
}
