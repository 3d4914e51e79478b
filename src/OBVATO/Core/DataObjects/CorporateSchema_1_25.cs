/*
 * Declares version 1.25 of the "corporate" schema, with CorporateSchema_1_24 named by class name
 * as its parent. Its data-access object is a DACorporateSchema_1_25 bound to the given storage. It
 * adds no migration of its own and creates its logger on first use.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataAccess.Schema;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataObjects
{
    public sealed class CorporateSchema_1_25 : Schema
    {
        public CorporateSchema_1_25() : base("corporate")
        {
            AddParent(nameof(CorporateSchema_1_24));
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DACorporateSchema_1_25(storage);
        }

        private OBVATO.Utilities.Logging.Logger m_logger;
        private OBVATO.Utilities.Logging.Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = OBVATO.Utilities.Logging.Logger.GetLogger("OBVATO.Core.DataObjects.CorporateSchema_1_25");
                }
                return m_logger;
            }
        }
    }
}
