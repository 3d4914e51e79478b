/*
 * Loads and saves indexed client rows, joining the actor table three times under separate aliases
 * to bring the client's own, the responsible and the attention actor's values into one row. Each
 * load query selects the client table's columns plus actor columns renamed to client attribute
 * column names, and gets its tables from BuildFromTableQuery. The id load also adds a computed
 * flag telling whether the client has no matter. ToAttribute turns raw integer actor type and
 * gender back into enums. Save and create null out the joined and computed attributes before the
 * base class builds its statement.
 */
using System;
using System.Collections.Generic;
using OBVATO.Classes;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Logging;
using OBVATO.Core.Security;
using OBVATO.Core.StorageCockroachDB.Extension;
using System.Text;
using OBVATO.Core.SearchANN;

namespace OBVATO.Core.DataAccess
{
    #region IndexedClient data access

    //----------------------------------------------------------------------
    internal class DAIndexedClient : DAIndexedDataBase
    {
        /// <summary>
        /// Alias for the actor join on the client's own ActorId. The three aliases let one actor
        /// table be joined three times in the same query, and the load queries use the same alias
        /// to pick columns from that join.
        /// </summary>
        public const string c_ClientActorAlias = "client_actor";
        /// <summary>
        /// Alias for the actor join on ResponsibleActorId; only its name column is selected.
        /// </summary>
        public const string c_ResponsibleActorAlias = "responsible_actor";
        /// <summary>
        /// Alias for the actor join on AttentionActorId; only its name column is selected.
        /// </summary>
        public const string c_AttentionActorAlias = "attention_actor";

        //----------------------------------------
        #region Private members


        Logger m_logger = null;

        #endregion
        //----------------------------------------
        #region Constructors

        public DAIndexedClient(DbStorage storage) : base(IndexedDataEntity.Client, storage)
        {
        }

        #endregion
        //----------------------------------------
        #region Public methods

        public Status DeleteIndexes()
        {
            // Runs the fixed index-deletion text as a non-query and returns the Status that
            // ExecuteNonQuery gives back.
            QueryBuilder queryBuilder = Storage.CreateQueryBuilder();
            queryBuilder += DAIndexedClientRes.DeleteClientIndexes;
            return ExecuteNonQuery(queryBuilder);
        }

        /// <summary>
        /// Counterpart of DeleteIndexes: runs the fixed index-creation text the same way and
        /// returns its Status.
        /// </summary>
        public Status CreateIndexes()
        {
            QueryBuilder queryBuilder = Storage.CreateQueryBuilder();
            queryBuilder += DAIndexedClientRes.CreateClientIndexes;
            return ExecuteNonQuery(queryBuilder);
        }

        /// <summary>
        /// Converts raw column values for the two actor attributes whose stored form is an integer.
        /// Every other attribute, and these two when the value is not an Int32, go to the base
        /// conversion.
        /// </summary>
        public override object ToAttribute(Enum attribute, object value)
        {
            // Only 0 means Physical; any other integer, such as 1 or 5, yields Moral.
            if (attribute.Equals(IndexedClientAttributes.ActorType) && value is Int32)
                return ((Int32)value == 0 ? ActorType.Physical : ActorType.Moral);

            if (attribute.Equals(IndexedClientAttributes.ActorGender) && value is Int32)
            {
                // A stored -1 and the cast fallback both end in the -1 case below, which returns
                // null.
                int intVal = value.CastTo<Int32>(-1);

                Gender? gender = null;
                // 0, 1 and 2 map to Male, Female and NotGendered. Any other integer, such as 7,
                // matches no case, leaves gender null and so also returns null.
                switch (intVal)
                {
                    case -1: return null;
                    case  0: gender = Gender.Male;          break;
                    case  1: gender = Gender.Female;        break;
                    case  2: gender = Gender.NotGendered;   break;
                }

                return gender;
            }

            return base.ToAttribute(attribute, value);
        }

        /// <summary>
        /// Builds the table part shared by the load queries: the client table followed by three
        /// LEFT JOINs to the actor table, one per actor reference. LEFT JOIN keeps a client row
        /// even when a reference matches no actor; the selected columns of that join are then null.
        /// </summary>
        public override string BuildFromTableQuery(QueryBuilder queryBuilder)
        {
            StringBuilder queryTables = new StringBuilder();

            //------------------------
            // Add current table

            queryTables.Append(TableName);

            //------------------------
            // Add actor table

            queryTables.Append(" LEFT JOIN   " +
                                    Storage.TableName(IndexedDataEntity.Actor) + " AS " + c_ClientActorAlias + " ON " +
                                            ColumnName(IndexedDataEntity.Actor, StandardAttributes.Id, c_ClientActorAlias) + " = " +
                                            ColumnName(TableName, IndexedClientAttributes.ActorId));

            //------------------------
            // Add responsible actor table

            queryTables.Append(" LEFT JOIN   " +
                                    Storage.TableName(IndexedDataEntity.Actor) + " AS " + c_ResponsibleActorAlias + " ON " +
                                            ColumnName(IndexedDataEntity.Actor, StandardAttributes.Id, c_ResponsibleActorAlias) + " = " +
                                            ColumnName(TableName, IndexedClientAttributes.ResponsibleActorId));

            //------------------------
            // Add attention actor table

            queryTables.Append(" LEFT JOIN   " +
                                    Storage.TableName(IndexedDataEntity.Actor) + " AS " + c_AttentionActorAlias + " ON " +
                                            ColumnName(IndexedDataEntity.Actor, StandardAttributes.Id, c_AttentionActorAlias) + " = " +
                                            ColumnName(TableName, IndexedClientAttributes.AttentionActorId));

            // Only the table text is returned; callers write the FROM keyword themselves.
            return queryTables.ToString();
        }

        #endregion
        //----------------------------------------
        #region Protected methods

        protected override QueryBuilder BuildLoadQuery(ICriteria criteria)
        {
            // Load by criteria: selects every client column plus the joined actor values, each
            // renamed with AS to the column name of the matching client attribute, so the result
            // row reads as client attributes.
            QueryBuilder queryBuilder = Storage.CreateQueryBuilder();

            // Of the three load queries, only this one also selects ActorIsRestricted. The ANY
            // test is true when the lawyer id is in the client actor's system role id array, false
            // when the array lacks it, and null when no actor row joined.
            queryBuilder += @"SELECT "  + TableName + ".*, " +

                                        ColumnName(IndexedDataEntity.Actor,      IndexedActorAttributes.Name, c_ClientActorAlias) + @" AS " +
                                        ColumnName(IndexedClientAttributes.ActorName) + @", " +

                                        ColumnName(IndexedDataEntity.Actor,      IndexedActorAttributes.Start, c_ClientActorAlias) + @" AS " +
                                        ColumnName(IndexedClientAttributes.ActorStart) + @", " +

                                        ColumnName(IndexedDataEntity.Actor,      IndexedActorAttributes.End, c_ClientActorAlias) + @" AS " +
                                        ColumnName(IndexedClientAttributes.ActorEnd) + @", " +

                                        ColumnName(IndexedDataEntity.Actor,      IndexedActorAttributes.Gender, c_ClientActorAlias) + @" AS " +
                                        ColumnName(IndexedClientAttributes.ActorGender) + @", " +

                                        ColumnName(IndexedDataEntity.Actor,      IndexedActorAttributes.Type, c_ClientActorAlias) + @" AS " +
                                        ColumnName(IndexedClientAttributes.ActorType) + @", " +

                                        ColumnName(IndexedDataEntity.Actor,      IndexedActorAttributes.IsRestricted, c_ClientActorAlias) + @" AS " +
                                        ColumnName(IndexedClientAttributes.ActorIsRestricted) + @", " +

                                        ActorPropIds.Lawyer + @" = ANY (" +
                                        ColumnName(IndexedDataEntity.Actor,      IndexedActorAttributes.SystemRolesIds, c_ClientActorAlias) + @") AS " +
                                        ColumnName(IndexedClientAttributes.ActorIsLawyer) + @", " +

                                        ColumnName(IndexedDataEntity.Actor, IndexedActorAttributes.Name, c_ResponsibleActorAlias) + @" AS " +
                                        ColumnName(IndexedClientAttributes.ResponsibleActorName) + @", " +

                                        ColumnName(IndexedDataEntity.Actor, IndexedActorAttributes.Name, c_AttentionActorAlias) + @" AS " +
                                        ColumnName(IndexedClientAttributes.AttentionActorName);

            // The select list refers to columns of all three aliases, so the FROM clause must
            // carry all three aliased joins.
            queryBuilder += " FROM " + BuildFromTableQuery(queryBuilder);

            queryBuilder += " WHERE ";

            // The deleted condition is added only when the client table maps the Deleted tracking
            // column. It compares that column to a false parameter, so rows marked deleted are
            // left out.
            if (HasColumn(TrackingAttributes.Deleted))
            {
                queryBuilder += ColumnName(TrackingAttributes.Deleted) + "=" + queryBuilder.FormatParam(false) + " AND ";
            }

            // Parentheses keep the criteria as one unit after the AND. Criteria "a OR b" give
            // "deleted = false AND (a OR b)", so the OR cannot bypass the deleted test.
            queryBuilder += "(" + criteria.ToString(this) + ")";

            return queryBuilder;
        }

        /// <summary>
        /// Load by id: the same joined columns as the criteria load but without ActorIsRestricted,
        /// plus the NoMatter flag. No Deleted condition is added, so the row is found by id alone.
        /// </summary>
        protected override QueryBuilder BuildLoadQuery(int id)
        {
            QueryBuilder queryBuilder = Storage.CreateQueryBuilder();

            // The select list ends in a comma because BuildHasExistingMatterQuery writes the last
            // column right after it.
            queryBuilder += @"SELECT "  + TableName + ".*, " +

                                        ColumnName(IndexedDataEntity.Actor,      IndexedActorAttributes.Name, c_ClientActorAlias) + @" AS " +
                                        ColumnName(IndexedClientAttributes.ActorName) + @", " +

                                        ColumnName(IndexedDataEntity.Actor,      IndexedActorAttributes.Start, c_ClientActorAlias) + @" AS " +
                                        ColumnName(IndexedClientAttributes.ActorStart) + @", " +

                                        ColumnName(IndexedDataEntity.Actor,      IndexedActorAttributes.End, c_ClientActorAlias) + @" AS " +
                                        ColumnName(IndexedClientAttributes.ActorEnd) + @", " +

                                        ColumnName(IndexedDataEntity.Actor,      IndexedActorAttributes.Gender, c_ClientActorAlias) + @" AS " +
                                        ColumnName(IndexedClientAttributes.ActorGender) + @", " +

                                        ColumnName(IndexedDataEntity.Actor,      IndexedActorAttributes.Type, c_ClientActorAlias) + @" AS " +
                                        ColumnName(IndexedClientAttributes.ActorType) + @", " +

                                        ActorPropIds.Lawyer + @" = ANY (" +
                                        ColumnName(IndexedDataEntity.Actor,      IndexedActorAttributes.SystemRolesIds, c_ClientActorAlias) + @") AS " +
                                        ColumnName(IndexedClientAttributes.ActorIsLawyer) + @", " +

                                        ColumnName(IndexedDataEntity.Actor, IndexedActorAttributes.Name, c_ResponsibleActorAlias) + @" AS " +
                                        ColumnName(IndexedClientAttributes.ResponsibleActorName) + @", " +

                                        ColumnName(IndexedDataEntity.Actor, IndexedActorAttributes.Name, c_AttentionActorAlias) + @" AS " +
                                        ColumnName(IndexedClientAttributes.AttentionActorName) + @", ";

             // Adds the NOT EXISTS expression aliased as the NoMatter column, closing the select
             // list before FROM.
             BuildHasExistingMatterQuery(queryBuilder, IndexedClientAttributes.NoMatter);

            queryBuilder += "FROM   " + BuildFromTableQuery(queryBuilder);

            // The id is passed through FormatParam rather than written into the text.
            queryBuilder += "WHERE " + ColumnName(TableName, StandardAttributes.Id) + "="  +
                                       queryBuilder.FormatParam(id);

            return queryBuilder;
        }

        /// <summary>
        /// Load by an attribute filter: each pair becomes column = parameter, joined with AND. The
        /// WHERE keyword is always written, so the filter needs at least one pair for the query to
        /// carry a condition.
        /// </summary>
        protected override QueryBuilder BuildLoadQuery(JCAttributeCollection filter)
        {
            QueryBuilder queryBuilder = Storage.CreateQueryBuilder();

            queryBuilder += @"SELECT "  + TableName + ".*, " +

                                        ColumnName(IndexedDataEntity.Actor,      IndexedActorAttributes.Name, c_ClientActorAlias) + @" AS " +
                                        ColumnName(IndexedClientAttributes.ActorName) + @", " +

                                        ColumnName(IndexedDataEntity.Actor,      IndexedActorAttributes.Start, c_ClientActorAlias) + @" AS " +
                                        ColumnName(IndexedClientAttributes.ActorStart) + @", " +

                                        ColumnName(IndexedDataEntity.Actor,      IndexedActorAttributes.End, c_ClientActorAlias) + @" AS " +
                                        ColumnName(IndexedClientAttributes.ActorEnd) + @", " +

                                        ColumnName(IndexedDataEntity.Actor,      IndexedActorAttributes.Gender, c_ClientActorAlias) + @" AS " +
                                        ColumnName(IndexedClientAttributes.ActorGender) + @", " +

                                        ColumnName(IndexedDataEntity.Actor,      IndexedActorAttributes.Type, c_ClientActorAlias) + @" AS " +
                                        ColumnName(IndexedClientAttributes.ActorType) + @", " +

                                        ActorPropIds.Lawyer + @" = ANY (" +
                                        ColumnName(IndexedDataEntity.Actor,      IndexedActorAttributes.SystemRolesIds, c_ClientActorAlias) + @") AS " +
                                        ColumnName(IndexedClientAttributes.ActorIsLawyer) + @", " +

                                        ColumnName(IndexedDataEntity.Actor, IndexedActorAttributes.Name, c_ResponsibleActorAlias) + @" AS " +
                                        ColumnName(IndexedClientAttributes.ResponsibleActorName) + @", " +

                                        ColumnName(IndexedDataEntity.Actor, IndexedActorAttributes.Name, c_AttentionActorAlias) + @" AS " +
                                        ColumnName(IndexedClientAttributes.AttentionActorName);

            queryBuilder += "FROM   " + BuildFromTableQuery(queryBuilder);
            queryBuilder += "WHERE ";

            // Tracks whether a pair has been written yet, so AND goes only between pairs. Pairs
            // (A, 1) and (B, 2) give "A = p1 AND B = p2", with 1 and 2 sent as parameters.
            bool firstAttribute = true;

            foreach (KeyValuePair<Enum, object> pair in filter)
            {
                if (!firstAttribute)
                    queryBuilder += " AND ";

                // Values go in through FormatParam, never as literal text.
                queryBuilder += ColumnName(pair.Key) + "=" + queryBuilder.FormatParam(pair.Value);

                firstAttribute = false;
            }

            return queryBuilder;
        }

        /// <summary>
        /// Resolves an attribute to a column for any entity. A null entity falls back to the
        /// single-argument ColumnName. An entity stored in this same table uses the table-qualified
        /// overload, and any other entity is written as table.column from that entity's own
        /// attribute mapping. For Matter and ClientActorId, the result is the matter table name, a
        /// dot and the column mapped for ClientActorId.
        /// </summary>
        public override string ColumnName(Enum entity, Enum attribute)
        {
            if (entity == null)
            {
                return ColumnName(attribute);
            }

            string tableName = Storage.TableName(entity);
            // Table names are compared rather than entities, so any entity mapped to the client
            // table is treated as local.
            if (tableName == TableName)
            {
                return ColumnName(TableName, attribute);
            }

            StorageAttributesMapper mapping = Storage.GetAttributesMapping(entity);

            return tableName + "." +  mapping.Get(attribute);
        }

        /// <summary>
        /// Writes a correlated subquery that is true when no matter row has this client's ActorId
        /// as its ClientActorId with a TypeSystemId other than 23. Matters of type 23 are ignored,
        /// so a client whose only matters are of that type still counts as having none.
        /// </summary>
        public void BuildHasExistingMatterQuery(QueryBuilder queryBuilder, Enum asAttribute)
        {
            queryBuilder += "(NOT EXISTS (SELECT 1";
            queryBuilder += "FROM "         + Storage.TableName(IndexedDataEntity.Matter);
            queryBuilder += "WHERE "        + ColumnName(IndexedDataEntity.Matter, IndexedMatterAttributes.ClientActorId);
            // The client side goes through the ColumnName override above, which qualifies it with
            // the client table so the subquery refers to the outer row.
            queryBuilder += " = "           + ColumnName(IndexedDataEntity.Client, IndexedClientAttributes.ActorId);
            queryBuilder += " AND "         + ColumnName(IndexedDataEntity.Matter, IndexedMatterAttributes.TypeSystemId) + " != " + 23.ToString();
            queryBuilder += "))";
            // With a null asAttribute the expression is left without an alias.
            if (asAttribute != null)
                queryBuilder += " AS " + ColumnName(asAttribute);
        }

        /// <summary>
        /// The joined actor values and the NoMatter flag come from the joins and the subquery of
        /// the load queries, not from the client table's own columns. A client that was loaded
        /// carries them, so they are set to null before base builds the save statement from the
        /// collection.
        /// </summary>
        protected override QueryBuilder BuildSaveQuery(JCAttributeCollection attributes)
        {
            attributes[IndexedClientAttributes.ActorName]           = null;
            attributes[IndexedClientAttributes.ActorStart]          = null;
            attributes[IndexedClientAttributes.ActorEnd]            = null;
            attributes[IndexedClientAttributes.ActorGender]         = null;
            attributes[IndexedClientAttributes.ActorType]           = null;
            attributes[IndexedClientAttributes.ActorIsRestricted]   = null;
            attributes[IndexedClientAttributes.ActorIsLawyer]       = null;
            attributes[IndexedClientAttributes.ResponsibleActorName]= null;
            attributes[IndexedClientAttributes.AttentionActorName]  = null;
            attributes[IndexedClientAttributes.NoMatter]            = null;

            return base.BuildSaveQuery(attributes);
        }

        /// <summary>
        /// Same clearing as BuildSaveQuery, on the create path. Both lists must change together
        /// when a joined or computed attribute is added to the load queries.
        /// </summary>
        protected override QueryBuilder BuildCreateQuery(JCAttributeCollection attributes)
        {
            attributes[IndexedClientAttributes.ActorName]            = null;
            attributes[IndexedClientAttributes.ActorStart]           = null;
            attributes[IndexedClientAttributes.ActorEnd]             = null;
            attributes[IndexedClientAttributes.ActorGender]          = null;
            attributes[IndexedClientAttributes.ActorType]           = null;
            attributes[IndexedClientAttributes.ActorIsRestricted]    = null;
            attributes[IndexedClientAttributes.ActorIsLawyer]        = null;
            attributes[IndexedClientAttributes.ResponsibleActorName] = null;
            attributes[IndexedClientAttributes.AttentionActorName]   = null;
            attributes[IndexedClientAttributes.NoMatter]             = null;

            return base.BuildCreateQuery(attributes);
        }

        #endregion
        //----------------------------------------
        #region Helper methods
        private Logger Log
        {
            get
            {
                if (m_logger == null)
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAIndexedClient");

                return m_logger;
            }
        }
        #endregion
    }

    #endregion
}
