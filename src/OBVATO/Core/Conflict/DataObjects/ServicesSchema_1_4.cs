/*
 * Registers version 1.4 of the "services" schema under the same name as the earlier versions, with
 * ServicesSchema_1_3 as its parent, and supplies DAServicesSchema_1_4 as the data access built on
 * a given storage.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.Conflict.DataObjects
{
    public sealed class ServicesSchema_1_4 : Schema
    {
        public const string c_name = "services";
        private Logger m_logger;

        public ServicesSchema_1_4()
                : base(c_name)
        {
            // nameof yields the string "ServicesSchema_1_3", so the parent link follows a rename
            // of that class.
            AddParent(nameof(ServicesSchema_1_3));                          
        }
        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DAServicesSchema_1_4(storage);
        }
        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.ServicesSchema_1_4");
                }
                return m_logger;
            }
        }
    }
}
