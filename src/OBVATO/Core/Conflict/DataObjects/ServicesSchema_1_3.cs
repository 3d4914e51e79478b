/*
 * Registers version 1.3 of the "services" schema under the same name as the earlier versions, with
 * ServicesSchema_1_2 as its parent, and supplies DAServicesSchema_1_3 as the data access built on
 * a given storage.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.Conflict.DataObjects
{
    public sealed class ServicesSchema_1_3 : Schema
    {
        public const string c_name = "services";
        private Logger m_logger;

        public ServicesSchema_1_3()
                : base(c_name)
        {
            AddParent(nameof(ServicesSchema_1_2));                          
        }
        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DAServicesSchema_1_3(storage);
        }
        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    // The logger is created on first use and then reused for the life of this
                    // instance.
                    m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.ServicesSchema_1_3");
                }
                return m_logger;
            }
        }
    }
}
