/*
 * Describes schema version 1.11, which inherits every column mapping from 1.10 unchanged. Its
 * create query is overridden to return a builder with nothing appended, so this version issues no
 * create statements of its own.
 */
using System;

using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Core.Validators;

using OBVATO.Core.DataAccess.Schema.Base;

using OBVATO.Core.Utils;

using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataAccess
{
    internal class DABaseSchema_1_11 : DABaseSchema_1_10
    {
        public DABaseSchema_1_11(DbStorage storage)
            : this(storage, new Version(1, 11))
        { }

        /// <summary>
        /// Passes the version through unchanged so a later schema class can derive from this one
        /// and report its own number.
        /// </summary>
        public DABaseSchema_1_11(DbStorage storage, Version version)
            : base(storage, version)
        { }
        protected override QueryBuilder BuildCreateQuery()
        {
            QueryBuilder query;

            query = Storage.CreateQueryBuilder();

            return query;
        }        

        #region Logging ------------------------------------------------

        private Logger m_logger;

        private Logger Log
        {
            get
            {
                if (m_logger == null)
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DABaseSchema_1_11");

                return m_logger;
            }
        }

        #endregion
    }
}
