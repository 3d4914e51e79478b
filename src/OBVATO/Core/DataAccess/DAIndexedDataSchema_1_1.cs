/*
 * Version 1.1 keeps the 1.0 actor registration through the base constructor and overrides
 * BuildCreateQuery to return an empty builder, so it appends no creation text of its own.
 */
using System;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataAccess
{
    internal class DAIndexedDataSchema_1_1 : DAIndexedDataSchema_1_0
    {
        /// <summary>
        /// Constructeur, stockage en argument
        /// </summary>
        /// <param name="storage">object de stockage</param>
        public DAIndexedDataSchema_1_1(DbStorage storage) : this(new Version("1.1"), storage) { }
        public DAIndexedDataSchema_1_1(Version version, DbStorage storage)
            : base(version, storage) { }

        protected override QueryBuilder BuildCreateQuery()
        {
            return Storage.CreateQueryBuilder();
        }
    }
}
