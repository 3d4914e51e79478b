/*
 * Declares seven versions, 1.20 through 1.26, of the schema named "business". Each is a sealed
 * Schema subclass that names its predecessor through AddParent, so together they form one chain
 * running back to version 1.19. None of these versions overrides Migrate. Each one only supplies
 * its matching data-access object through GetDataAccessInstance. Version 1.20 also records a
 * dependency on EventSchema_1_16, which belongs to another chain. Every class keeps its own
 * logger, created on first use and named after the class's full type name.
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
    /// This is the newest business version. Its only link is to parent 1.25, and it declares no
    /// migration step of its own.
    /// </summary>
    public sealed class BusinessSchema_1_26 : Schema
    {
        /// <summary>
        /// Every business version repeats this same constant, so all seven register under one
        /// schema name and differ only in class, parent and data-access type.
        /// </summary>
        public const string c_name = "business";			// FW-FIXED-VALUES

        #region Constructors

        /// <summary>
        /// The constructor hands the shared name to the Schema base first and then registers the
        /// parent. The parent is named by a string, so renaming a version class also means changing
        /// that string in its successor.
        /// </summary>
        public BusinessSchema_1_26()
            : base(c_name)
        {
            // Links to version 1.25. BusinessSchema_1_26 is in turn the only class here that no
            // other class names as its parent.
            this.AddParent("BusinessSchema_1_25");
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Pairs this version with DABusinessSchema_1_26, built over the storage the caller passes
        /// in. The version suffix of the returned type matches this class's suffix.
        /// </summary>
        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DABusinessSchema_1_26(storage);
        }

        #endregion Methods

        #region Migrate methods

        #endregion Migrate methods

        #region Data members

        #endregion Data members

        #region Public properties

        #endregion Public properties

        #region Logging

        /// <summary>
        /// Stays null until the Log property is first read.
        /// </summary>
        private Logger m_logger;
        /// <summary>
        /// Creates the logger on first read and reuses it afterwards. The string passed to
        /// GetLogger spells out this class's namespace and name, so a copied version class needs
        /// that string changed too.
        /// </summary>
        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.BusinessSchema_1_26");
                }

                return m_logger;
            }
        }

        #endregion Logging
    }

    /// <summary>
    /// Version 1.25 sits between 1.24 and 1.26 and carries no data changes of its own.
    /// </summary>
    public sealed class BusinessSchema_1_25 : Schema
    {
        public const string c_name = "business";			// FW-FIXED-VALUES

        #region Constructors

        public BusinessSchema_1_25()
            : base(c_name)
        {
            // Names 1.24 as its parent, while BusinessSchema_1_26 names this class as its own
            // parent.
            this.AddParent("BusinessSchema_1_24");
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Returns the 1.25 data-access object for the given storage.
        /// </summary>
        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DABusinessSchema_1_25(storage);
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
                    // The 1.25 suffix in the logger name keeps this version's log output apart
                    // from the other business versions.
                    m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.BusinessSchema_1_25");
                }

                return m_logger;
            }
        }

        #endregion Logging
    }

    /// <summary>
    /// Version 1.24 has parent 1.23 and no migration.
    /// </summary>
    public sealed class BusinessSchema_1_24 : Schema
    {
        public const string c_name = "business";			// FW-FIXED-VALUES

        #region Constructors

        public BusinessSchema_1_24()
            : base(c_name)
        {
            // A typo in this name string would break the link to 1.23, because no compile-time
            // reference ties the two classes together.
            this.AddParent("BusinessSchema_1_23");
        }

        #endregion Constructors

        #region Methods

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            // Returns the 1.24 data-access object for the given storage.
            return new DABusinessSchema_1_24(storage);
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
                    m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.BusinessSchema_1_24");
                }

                return m_logger;
            }
        }

        #endregion Logging
    }

    /// <summary>
    /// Version 1.23 has parent 1.22 and no migration.
    /// </summary>
    public sealed class BusinessSchema_1_23 : Schema
    {
        public const string c_name = "business";			// FW-FIXED-VALUES

        #region Constructors

        public BusinessSchema_1_23()
            : base(c_name)
        {
            // Links to version 1.22.
            this.AddParent("BusinessSchema_1_22");
        }

        #endregion Constructors

        #region Methods

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            // Returns the 1.23 data-access object for the given storage.
            return new DABusinessSchema_1_23(storage);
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
                    m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.BusinessSchema_1_23");
                }

                return m_logger;
            }
        }

        #endregion Logging
    }

    /// <summary>
    /// Version 1.22 has parent 1.21 and no migration.
    /// </summary>
    public sealed class BusinessSchema_1_22 : Schema
    {
        public const string c_name = "business";			// FW-FIXED-VALUES

        #region Constructors

        public BusinessSchema_1_22()
            : base(c_name)
        {
            // Links to version 1.21.
            this.AddParent("BusinessSchema_1_21");
        }

        #endregion Constructors

        #region Methods

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            // Returns the 1.22 data-access object for the given storage.
            return new DABusinessSchema_1_22(storage);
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
                    m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.BusinessSchema_1_22");
                }

                return m_logger;
            }
        }

        #endregion Logging
    }

    /// <summary>
    /// Version 1.21 has parent 1.20 and no migration.
    /// </summary>
    public sealed class BusinessSchema_1_21 : Schema
    {
        public const string c_name = "business";			// FW-FIXED-VALUES

        #region Constructors

        public BusinessSchema_1_21()
            : base(c_name)
        {
            // Links to version 1.20, the oldest business class in this file.
            this.AddParent("BusinessSchema_1_20");
        }

        #endregion Constructors

        #region Methods

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            // Returns the 1.21 data-access object for the given storage.
            return new DABusinessSchema_1_21(storage);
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
                    m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.BusinessSchema_1_21");
                }

                return m_logger;
            }
        }

        #endregion Logging
    }

    /// <summary>
    /// Version 1.20 is the oldest business version here and the only one that declares a dependency
    /// on a schema outside the business chain.
    /// </summary>
    public sealed class BusinessSchema_1_20 : Schema
    {
        public const string c_name = "business";			// FW-FIXED-VALUES

        #region Constructors

        public BusinessSchema_1_20()
            : base(c_name)
        {
            // Links to version 1.19.
            this.AddParent("BusinessSchema_1_19");
            // Adds EventSchema_1_16 as a dependency. Unlike the parent, this is a schema with a
            // different name, from the event chain. It is identified by string, so the string must
            // match that class name exactly.
            AddDependency("EventSchema_1_16");
        }

        #endregion Constructors

        #region Methods

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DABusinessSchema_1_20(storage);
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
                    // The logger name follows the same pattern as the other versions, with the
                    // 1.20 suffix.
                    m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.BusinessSchema_1_20");
                }

                return m_logger;
            }
        }

        #endregion Logging
    }
}
