/*
 * Defines version 1.0 of the schema named business\2, mapped to BusinessEntity2. It registers no
 * tables, and its create query is just an empty builder.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;
using System;

namespace OBVATO.Core.DataAccess
{
    internal class DABusinessSchema2_1_0 : DASchema
    {
        #region constant

        /// <summary>
        /// Verbatim string, so the backslash is a literal character in the schema name.
        /// </summary>
        public static string c_name = @"business\2";
        #endregion

        /// <summary>
        /// This constructor maps to the BusinessEntity2 type, as the later versions pass it through
        /// the four-argument constructor.
        /// </summary>
        public DABusinessSchema2_1_0(Version version, DbStorage storage)
            : base(typeof(BusinessEntity2), c_name, version, storage)
        {
        }

        /// <summary>
        /// Lets derived schemas pass their own type and name straight through to DASchema.
        /// </summary>
        public DABusinessSchema2_1_0(Type schemaType, string name, Version version, DbStorage storage) : base(schemaType, name, version, storage)
        {
        }

        public DABusinessSchema2_1_0(DbStorage storage) : this(new Version(1, 0), storage)
        { }

        protected override QueryBuilder BuildCreateQuery()
        {
            // Nothing is appended to the builder, so this version creates no tables.
            return (Storage.CreateQueryBuilder());
        }

        #region Logging

        private Logger m_logger;
        private Logger Log
        {
            get
            {
                if (m_logger == null) m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DABusinessSchema2_1_0");
                return m_logger;
            }
        }

        #endregion
    }
}
