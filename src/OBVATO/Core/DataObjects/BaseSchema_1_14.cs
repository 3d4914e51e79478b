/*
 * Declares a schema named "base" whose parent is given as the class name BaseSchema_1_13, and
 * which hands back a new DABaseSchema_1_14 for each storage it is asked about.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataObjects
{
    public sealed class BaseSchema_1_14 : Schema
    {
        public const string c_name = "base";
        private Logger m_logger;

        public BaseSchema_1_14() : base(c_name)
        {
            AddParent(nameof(BaseSchema_1_13));
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DABaseSchema_1_14(storage);
        }

        private Logger Log
        {
            get
            {
                if (this.m_logger == null)
                {
                    // The logger is created on the first read of Log, keyed by this class's full
                    // name, and reused on later reads.
                    m_logger = Logger.GetLogger(typeof(BaseSchema_1_14).FullName);
                }
                return m_logger;
            }
        }
    }
}
