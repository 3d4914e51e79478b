/*
 * Declares event schema versions 1.17, 1.18 and 1.19. Each is named by EventSchema_1_1.c_name and
 * linked to its predecessor by class name. None of them migrates data; each returns its own
 * DAEventSchema object and creates its logger on first use. Other chains refer to this one by
 * string: business 1.20 depends on EventSchema_1_16, and indexed data 1.29 depends on
 * EventSchema_1_18.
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
    /// <summary>
    /// Version 1.19 is the newest event version here, with parent 1.18.
    /// </summary>
    public sealed class EventSchema_1_19 : Schema
    {
        #region Constructors

        public EventSchema_1_19()
            : base(EventSchema_1_1.c_name)
        {
            // Links to version 1.18.
            this.AddParent("EventSchema_1_18");
        }

        #endregion Constructors

        #region Methods

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            // Returns the 1.19 data-access object for the given storage.
            return new DAEventSchema_1_19(storage);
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
                    m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.EventSchema_1_19");
                }

                return m_logger;
            }
        }

        #endregion Logging
    }

    /// <summary>
    /// Version 1.18 is the event version that IndexedDataSchema_1_29 names as a dependency.
    /// </summary>
    public sealed class EventSchema_1_18 : Schema
    {
        #region Constructors

        public EventSchema_1_18()
            : base(EventSchema_1_1.c_name)
        {
            // Links to version 1.17.
            this.AddParent("EventSchema_1_17");
        }

        #endregion Constructors

        #region Methods

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DAEventSchema_1_18(storage);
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
                    m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.EventSchema_1_18");
                }

                return m_logger;
            }
        }

        #endregion Logging
    }

    /// <summary>
    /// Version 1.17 has parent 1.16, the event version that BusinessSchema_1_20 names as a
    /// dependency.
    /// </summary>
    public sealed class EventSchema_1_17 : Schema
    {
        #region Constructors

        public EventSchema_1_17()
            : base(EventSchema_1_1.c_name)
        {
            // Links to version 1.16.
            this.AddParent("EventSchema_1_16");
        }

        #endregion Constructors

        #region Methods

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            // Returns the 1.17 data-access object for the given storage.
            return new DAEventSchema_1_17(storage);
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
                    m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.EventSchema_1_17");
                }

                return m_logger;
            }
        }

        #endregion Logging
    }
}
