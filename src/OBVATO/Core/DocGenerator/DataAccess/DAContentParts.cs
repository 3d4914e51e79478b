/*
 * Data access object for content-part entities, built on the shared data access base with a lazily
 * created logger.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Core.DocGenerator.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;
using System.Data.Common;

namespace OBVATO.Core.DocGenerator.DataAccess
{
    internal class DAContentParts : DataAccessBase
    {
        Logger m_logger;
        public DAContentParts(DbStorage storage)
            : base(DocGeneratorEntity.ContentParts, storage)
        {
        }
        /// <summary>
        /// The logger is created on first use and then cached in m_logger.
        /// </summary>
        private Logger Log { get { return m_logger ?? (m_logger = Logger.GetLogger("OBVATO.Core.DocGenerator.DataAccess.DAWordElemParts")); } }
    }
}
