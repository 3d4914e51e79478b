/*
 * Declares the JaltetroIndexed schema step whose parent is IndexedJaltetroSchema_1_4. It hands out
 * a DAJaltetroIndexedSchema_1_5 built over the given storage, and keeps a logger that is made on
 * demand.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;
using OBVATO.Core.Types;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Schema for JaltetroIndexed; public for unit test.
    /// </summary>
    public sealed class IndexedJaltetroSchema_1_5 : Schema
    {
        /// <summary>
        /// Schema name given to the base constructor; as a public const, its value is compiled into
        /// any code that reads it.
        /// </summary>
        public const string c_name = "JaltetroIndexed";

        /// <summary>
        /// Initializes the schema.
        /// </summary>
        public IndexedJaltetroSchema_1_5()
            : base(c_name)
        { AddParent("IndexedJaltetroSchema_1_4"); }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        { return new DAJaltetroIndexedSchema_1_5(storage); }
        Logger m_logger; 

        private Logger Log
        {
            get
            {
                if (m_logger == null)
                { m_logger = OBVATO.Utilities.Logging.Logger.GetLogger("OBVATO.Core.DataObjects.JaltetroIndexedSchema_1_4"); }
                return m_logger;
            }
        }
    }
}
