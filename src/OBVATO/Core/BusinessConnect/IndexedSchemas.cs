/*
 * Declares two database schemas, each of which returns its own DASchema data-access object for a
 * DbStorage. BusinessConnectSchema_1_0 registers under "BusinessConnect" and depends on
 * BaseSchema_1_13. BusinessConnectIndexedSchema_1_0 registers under "DocGeneratorIndexed" and
 * depends on the first schema and on IndexedDataSchema_1_0.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.BusinessConnect
{
    public sealed class BusinessConnectSchema_1_0 : Schema
    {
        /// <summary>
        /// Hides the base constant with new; its value matches the name passed to the base
        /// constructor.
        /// </summary>
        public new const string c_name = "BusinessConnect";

        private Logger m_logger;

        public BusinessConnectSchema_1_0()
            : base("BusinessConnect")
        {
            AddDependency("BaseSchema_1_13");
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DABusinessConnectSchema_1_0(storage);
        }

        private Logger Log
        {
            get
            {
                if(m_logger == null)
                    m_logger = Logger.GetLogger("OBVATO.Core.BusinessConnect.BusinessConnectSchema_1_0");

                return m_logger;
            }
        }
    }

    public sealed class BusinessConnectIndexedSchema_1_0 : Schema
    {
        public new const string c_name = "DocGeneratorIndexed";

        private Logger m_logger;

        public BusinessConnectIndexedSchema_1_0()
            : base("DocGeneratorIndexed")
        {
            // Dependencies are given as class-name strings, not type references.
            AddDependency("BusinessConnectSchema_1_0");
            AddDependency("IndexedDataSchema_1_0");
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DABusinessConnectIndexedSchema_1_0(storage);
        }

        private Logger Log
        {
            get
            {
                if(m_logger == null)
                    m_logger = Logger.GetLogger("OBVATO.Core.BusinessConnect.BusinessConnectIndexedSchema_1_0");

                return m_logger;
            }
        }
    }
}
