/*
 * Registers version 1.2 of the "services" schema, with version 1.1 as its parent, and supplies
 * DAServicesSchema_1_2 as the data access built on a given storage.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.Conflict.DataObjects
{
    public sealed class ServicesSchema_1_2 : Schema
    {
        public const string c_name = "services";
        private Logger m_logger;

        public ServicesSchema_1_2()
                : base(c_name)
        {
            // The parent is named by a plain string, so renaming that class does not update this
            // link.
            AddParent("ServicesSchema_1_1");
        }
        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DAServicesSchema_1_2(storage);
        }
        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.ServicesSchema_1_2");
                }
                return m_logger;
            }
        }
    }
}
