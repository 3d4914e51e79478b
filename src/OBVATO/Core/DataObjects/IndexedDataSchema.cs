/*
 * Declares indexed data schema versions 1.29 and 1.30, each registered under the "indexed_data"
 * name from its own constant. Version 1.30 links to 1.29, and 1.29 links to 1.28 and also depends
 * on EventSchema_1_18. Neither version migrates data; each returns its matching data-access object
 * and creates its logger on first use.
 */
using OBVATO.Classes;
using OBVATO.Core.Types;
using OBVATO.Core.Types.Exceptions;
using OBVATO.Core.Filter;
using OBVATO.Core.Storage;
using OBVATO.Core.DataAccess;
using OBVATO.Core.BusinessTools;
using OBVATO.Utilities.Exceptions;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataObjects
{
    public sealed class IndexedDataSchema_1_30 : Schema
    {
        /// <summary>
        /// Both versions repeat this constant, so they register under one schema name.
        /// </summary>
        public const string c_name = "indexed_data";			// FW-FIXED-VALUES

        #region Constructors

        public IndexedDataSchema_1_30()
            : base(c_name)
        {
            // Links to version 1.29.
            this.AddParent("IndexedDataSchema_1_29");
        }

        #endregion Constructors

        #region Methods

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            // Returns the 1.30 data-access object for the given storage.
            return new DAIndexedDataSchema_1_30(storage);
        }

        #endregion Methods

        #region Migrate methods

        #endregion Migrate methods

        #region Data members

        #endregion Data members

        #region Public properties

        #endregion Public properties

        #region Logging

        private Logger m_logger;
        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.IndexedDataSchema_1_30");
                }

                return m_logger;
            }
        }

        #endregion Logging
    }

    public sealed class IndexedDataSchema_1_29 : Schema
    {
        public const string c_name = "indexed_data";			// FW-FIXED-VALUES

        #region Constructors

        public IndexedDataSchema_1_29()
            : base(c_name)
        {
            // Links to version 1.28.
            this.AddParent("IndexedDataSchema_1_28");
            // Adds the event schema 1.18 as a dependency of a different name, identified by
            // string.
            AddDependency("EventSchema_1_18");
        }

        #endregion Constructors

        #region Methods

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            // Returns the 1.29 data-access object for the given storage.
            return new DAIndexedDataSchema_1_29(storage);
        }

        #endregion Methods

        #region Migrate methods

        #endregion Migrate methods

        #region Data members

        #endregion Data members

        #region Public properties

        #endregion Public properties

        #region Logging

        private Logger m_logger;
        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.IndexedDataSchema_1_29");
                }

                return m_logger;
            }
        }

        #endregion Logging
    }
}
