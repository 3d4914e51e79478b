/*
 * Declares the list schema step that follows ListSchema_1_7; it adds no Migrate override and only
 * hands out a DAListSchema_1_8 built over the given storage.
 */
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;
using OBVATO.Core.Types;
using OBVATO.Classes;
using OBVATO.Utilities.Logging;
using System.Reflection;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Schema for List.
    /// </summary>
    public sealed class ListSchema_1_8 : Schema
    {
        /// <summary>
        /// Initializes the schema.
        /// </summary>
        public ListSchema_1_8()
            : base("list")
        {
            AddParent("ListSchema_1_7");
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        { return new DAListSchema_1_8(storage); }

        Logger m_logger; 

        private Logger Log
        {
            get
            {
                // Made on the first read of Log and reused afterwards; its name is this class's
                // full name, read from the getter's declaring type.
                if (m_logger == null)
                { m_logger = OBVATO.Utilities.Logging.Logger.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType.FullName); }
                return m_logger;
            }
        }
    }
}
