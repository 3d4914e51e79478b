/*
 * Declares version 2.1.4 of the "DocGenerator" schema family and links it to 2_1_3 by name. For
 * the given storage it supplies the data access object that belongs to 2.1.4. The version 2_1_5
 * names this class as its own parent in turn.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DocGenerator.DataObjects
{
    /// <summary>
    /// The document generator, version 2.1.4: no change of tables or data.
    /// </summary>
    public sealed class DocGeneratorSchema2_1_4 : OBVATO.Core.DataObjects.Schema
    {
        public DocGeneratorSchema2_1_4() : base("DocGenerator")
        {
            // The parent is referenced only by its class name as a string, so that string must
            // match the class name exactly.
            AddParent("DocGeneratorSchema2_1_3");
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DataAccess.DADocGeneratorSchema2_1_4(storage);
        }

        private Logger Log
        {
            get => m_logger ?? (m_logger = Logger.GetLogger("OBVATO.Core.DocGenerator.DataObjects.DocGeneratorSchema2_1_4"));
        }

        private Logger m_logger = null;
    }
}
