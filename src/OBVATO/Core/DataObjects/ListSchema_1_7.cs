/*
 * Declares the list schema step that follows ListSchema_1_6, supplying a DAListSchema_1_7 over the
 * given storage and no migration code of its own.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;
using OBVATO.Core.Types;
using OBVATO.Utilities.Logging;
using System.Reflection;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Schema for List.
    /// </summary>
    public sealed class ListSchema_1_7 : Schema
    {
        /// <summary>
        /// Initializes the schema.
        /// </summary>
        public ListSchema_1_7()
            : base("list")
        { AddParent("ListSchema_1_6"); }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        { return new DAListSchema_1_7(storage); }
        Logger m_logger; 

        private Logger Log
        {
            get
            {
                // Created on first use and cached; the logger is named after the class that
                // declares this getter.
                if (m_logger == null)
                { m_logger = OBVATO.Utilities.Logging.Logger.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType.FullName); }
                return m_logger;
            }
        }
    }
}
