/*
 * Defines indexed-data schema version 1.40 over 1.39 and introduces a new indexed table for
 * external outlays. After the base constructors have registered their own tables, the constructor
 * registers indexed_data.external_outlay with its entity key and mapping builder. The create query
 * is the 1.40 tables resource text. The mapping binds the standard id, outlay fields such as
 * activity, matter, amount, price and quantity, and the standard search columns.
 */
#region Using Directives

using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Core.DataAccess.Schema.IndexedData;
using OBVATO.Utilities.Exceptions;
using OBVATO.Utilities.Logging;
using System;

#endregion

namespace OBVATO.Core.DataAccess
{

    internal class DAIndexedDataSchema_1_40 : DAIndexedDataSchema_1_39
    {
        #region Constructor

        public DAIndexedDataSchema_1_40(DbStorage storage)
            : this(new Version(1, 40), storage)
        {
        }

        public DAIndexedDataSchema_1_40(Version version, DbStorage storage)
            : base(version, storage)
        {
            // This runs after the 1.39 constructor chain completes, so the table is registered
            // after every table the bases register. The method group binds with virtual dispatch,
            // so a subclass override of BuildExternalOutlayMapping is the one passed.
            RegisterTable(
                IndexedDataEntity.ExternalOutlay,
                "indexed_data.external_outlay",
                BuildExternalOutlayMapping
                );
        }

        #endregion

        #region DAIndexedDataSchema

        protected override QueryBuilder BuildCreateQuery()
        {
            return Storage.CreateQueryBuilder() + IndexedDataSchemaRes_1_40.tables;
        }

        /// <summary>
        /// The method is virtual so that a later version can call this base and append columns, the
        /// same way the other mappings are extended.
        /// </summary>
        protected virtual void BuildExternalOutlayMapping(StorageAttributesMapper mapper)
        {
            mapper.AddMapping(
                StandardAttributes.Id,
                "id"
                );
            mapper.AddMapping(
                IndexedExternalOutlayAttributes.ActivityCode,
                "activity_code"
                );
            mapper.AddMapping(
                IndexedExternalOutlayAttributes.ActivityDescription,
                "activity_description"
                );
            mapper.AddMapping(
                IndexedExternalOutlayAttributes.ActivityId,
                "activity_id"
                );
            mapper.AddMapping(
                IndexedExternalOutlayAttributes.MatterId,
                "matter_id"
                );
            mapper.AddMapping(
                IndexedExternalOutlayAttributes.Amount,
                "amount"
                );
            mapper.AddMapping(
                IndexedExternalOutlayAttributes.ExternalId,
                "external_id"
                );
            mapper.AddMapping(
                IndexedExternalOutlayAttributes.MatterNumber,
                "matter_number"
                );
            mapper.AddMapping(
                IndexedExternalOutlayAttributes.Note,
                "note"
                );
            // The column name is used exactly as written and must match the database column.
            mapper.AddMapping(
                IndexedExternalOutlayAttributes.OccurredOn,
                "occured_on"
                );
            mapper.AddMapping(
                IndexedExternalOutlayAttributes.Price,
                "price"
                );

            mapper.AddMapping(
                IndexedExternalOutlayAttributes.Quantity,
                "quantity"
                );
            // The Source attribute is stored under entry_source, not under a column called source.
            mapper.AddMapping(
                IndexedExternalOutlayAttributes.Source,
                "entry_source"
                );
            // The search columns come from the shared indexed attributes rather than the outlay
            // attributes.
            mapper.AddMapping(
               StandardIndexedAttributes.SearchParts,
               "search_parts"
               );
            mapper.AddMapping(
                StandardIndexedAttributes.SearchString,
                "search_string"
              );
        }

        #endregion

        #region class private members

        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAIndexedDataSchema_1_40");
                }
                return m_logger;
            }
        }
        private Logger m_logger;

        #endregion
    }
}
