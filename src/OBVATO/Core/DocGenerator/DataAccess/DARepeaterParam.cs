using OBVATO.Core.DataAccess;
using OBVATO.Core.DocGenerator.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DocGenerator.DataAccess
{
    /// <summary>
    /// Data access for the repeat settings of documents; it adds no conversions to the base class.
    /// </summary>
    internal class DARepeaterParam : DataAccessBase
    {
        private Logger m_logger;

        public DARepeaterParam(DbStorage storage)
            : base(DocGeneratorEntity.RepeaterParam, storage)
        {
        }

        private Logger Log { get { return m_logger ?? (m_logger = Logger.GetLogger("OBVATO.Core.DocGenerator.DataAccess.DARepeaterParam")); } }
    }
}
