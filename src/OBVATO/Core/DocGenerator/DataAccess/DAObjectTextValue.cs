using OBVATO.Core.DataAccess;
using OBVATO.Core.DocGenerator.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DocGenerator.DataAccess
{
    /// <summary>
    /// Data access for the object text values; it adds no conversions to the base class.
    /// </summary>
    internal class DAObjectTextValue : DataAccessBase
    {
        private Logger m_logger;

        public DAObjectTextValue(DbStorage storage)
            : base(DocGeneratorEntity.ObjectTextValue, storage)
        {
        }

        private Logger Log { get { return m_logger ?? (m_logger = Logger.GetLogger("OBVATO.Core.DocGenerator.DataAccess.DAObjectTextValue")); } }
    }
}
