/*
 * Stores and reads sub-ledger transactions as one main-table row plus, depending on the
 * transaction type, one row in a client, trust or supplier child table that shares the same id.
 * The create, load, save and delete queries are built as text through the storage's query builder.
 * The child branch is chosen by testing TransType against the client, trust and supplier type sets
 * of BTSubLedgerTransaction. ToAttribute and FromAttribute convert the Taxes JSON and the
 * TransType and TransMode enums between object and column form. Several columns are read or
 * written only when Storage reports a given ledger schema version as created. ApplyPaymentAmount
 * takes a per-id lock, loads the balance and type, recomputes the balance and paid flag and reruns
 * the save query, while table names and the logger are looked up once and cached in fields.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.Common;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.IO;
using OBVATO.Utilities.Logging;
using Newtonsoft.Json;
using OBVATO.Core.Storage;
using OBVATO.Core.BusinessTools.Ledger;
using System.Linq;
using OBVATO.Core.Security;
using OBVATO.Utilities;
using System.Security.Cryptography;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Implementation of Data Access for SubLedger class
    /// </summary>
    internal class DASubLedgerTransaction : DataAccessBase
    {
        /// <summary>
        /// Table names cached by the matching properties below; each stays null until its property
        /// is first read, and is then reused for the life of the instance.
        /// </summary>
        string m_SubLedgerTransactionTableName;
        string m_ClientTransactionTableName;
        string m_TrustTransactionTableName;
        string m_SupplierTransactionTableName;

        /// <summary>
        /// Backing field for the Log property, created on first use.
        /// </summary>
        Logger m_logger;

        /// <summary>
        /// Passes the main sub-ledger entity and its three child entities, together with the
        /// storage, to the base class in one list.
        /// </summary>
        public DASubLedgerTransaction(DbStorage storage) : base(new List<Enum> { LedgerEntity.SubLedgerTransaction, LedgerEntity.ClientTransaction,
            LedgerEntity.TrustTransaction, LedgerEntity.SupplierTransaction }, storage)
        {

        }

        /// <summary>
        /// the SubLedgerTransaction table name of DB table
        /// </summary>
        public string SubLedgerTransactionTableName
        {
            get
            {
                // On first read the base class's TableName is copied into the field; if that
                // lookup gave null, it is simply repeated on the next read.
                if (m_SubLedgerTransactionTableName == null)
                    m_SubLedgerTransactionTableName = TableName;

                return m_SubLedgerTransactionTableName;
            }
        }

        /// <summary>
        /// the ClientTransaction table name of DB table
        /// </summary>
        public string ClientTransactionTableName
        {
            get
            {
                // Same lazy lookup as above, but resolved through Storage.TableName for the client
                // child entity; the trust and supplier properties below follow the same pattern.
                if (m_ClientTransactionTableName == null)
                    m_ClientTransactionTableName = Storage.TableName(LedgerEntity.ClientTransaction);

                return m_ClientTransactionTableName;
            }
        }

        /// <summary>
        /// the TrustTransaction table name of DB table
        /// </summary>
        public string TrustTransactionTableName
        {
            get
            {
                // Resolved once through Storage for the trust child entity and then served from
                // the field.
                if (m_TrustTransactionTableName == null)
                    m_TrustTransactionTableName = Storage.TableName(LedgerEntity.TrustTransaction);

                return m_TrustTransactionTableName;
            }
        }

        /// <summary>
        /// the SupplierTransaction table name of DB table
        /// </summary>
        public string SupplierTransactionTableName
        {
            get
            {
                // Resolved once through Storage for the supplier child entity and then served from
                // the field.
                if (m_SupplierTransactionTableName == null)
                    m_SupplierTransactionTableName = Storage.TableName(LedgerEntity.SupplierTransaction);

                return m_SupplierTransactionTableName;
            }
        }

        /// <summary>
        /// Converts from database to SubLedgerTransaction-object's attribute-value
        /// </summary>
        /// <param name="attribute"> Attribute </param>
        /// <param name="value"> Value to be converted </param>
        /// <returns> converted value </returns>
        public override object ToAttribute(Enum attribute, object value)
        {
            //convert clob to objects that has compound type
            if (attribute.Equals(ClientTransactionAttributes.Taxes) || attribute.Equals(SupplierTransactionAttributes.Taxes))
            {
                // Both a database null and the four-letter text null, which is how JSON writes a
                // null value, map to null instead of being deserialized.
                if (value == null || value.ToString() == "null")
                    return null;
                else
                {
                    string szvalue = value.CastTo<string>();
                    // The stored text is read back into a BaseMetaData with MetaDataConverter;
                    // FromAttribute writes it with plain JsonConvert.SerializeObject, without that
                    // converter.
                    return JsonConvert.DeserializeObject<BaseMetaData>(szvalue, new MetaDataConverter());
                }
                    
            }
            else if (attribute.Equals(SubLedgerTransactionAttributes.TransType))
                return (SubLedgerTransactionType)value;
            else if (attribute.Equals(SubLedgerTransactionAttributes.TransMode))
                return (SubLedgerTransactionMode)value;

            // TransType and TransMode above are cast straight from the column value to their enum
            // types; every other attribute, including the child-table amounts, goes through the
            // base conversion.
            return base.ToAttribute(attribute, value);
        }

        /// <summary>
        /// Converts SubLedgerTransaction-object's attribute-value to database format
        /// </summary>
        /// <param name="attribute"> Attribute </param>
        /// <param name="value"> Value to be stored </param>
        /// <returns> converted value </returns>
        public override object FromAttribute(Enum attribute, object value)
        {
            // A null attribute returns before the Equals calls below, which would otherwise be
            // invoked on a null reference; the value passes through unconverted.
            if(attribute == null)
                return value;

            //save the objects that has compound type
            if (attribute.Equals(ClientTransactionAttributes.Taxes) || attribute.Equals(SupplierTransactionAttributes.Taxes))
            {
                // Null Taxes stay null rather than being serialized to the JSON text null.
                if (value == null)
                    return null;
                else
                {
                    // Serialized with default JsonConvert settings; ToAttribute reverses this
                    // using MetaDataConverter.
                    return JsonConvert.SerializeObject(value);
                }
            }
            else if (attribute.Equals(SubLedgerTransactionAttributes.TransType) || attribute.Equals(SubLedgerTransactionAttributes.TransMode))
            {
                // An array, for instance of several enum values, is converted element by element
                // with CastTo<int>, so a two-element array yields a two-element int[] in the same
                // order; a single value becomes one int.
                if (value is Array)
                {
                    Array array = value as Array;
                    int[] tmp = new int[array.Length];
                    for (int i = 0; i < tmp.Length; i++)
                        tmp[i] = array.GetValue(i).CastTo<int>();

                    return tmp;
                }
                else
                    return value.CastTo<int>();
            }

            // All remaining attributes use the base conversion.
            return base.FromAttribute(attribute, value);
        }

        /// <summary>
        /// Builds query to create a new SubLedgerTransaction object
        /// </summary>
        /// <param name="attributes"> Collection to store data </param>
        /// <returns> the query builder with the sql expression to create a new object </returns>
        protected override QueryBuilder BuildCreateQuery(JCAttributeCollection attributes)
        {
            // Builds one statement: a WITH clause inserts the main row and returns its id, and the
            // statement after it inserts the matching child row with that id, so both rows are
            // written by a single command.
            QueryBuilder query = Storage.CreateQueryBuilder();

            query += "WITH elem_insert AS";
            query += "   (";
            query += "   INSERT INTO " + TableName;
            query += "                    (";
            // Id is written only when non-zero, and CreatedBy and ModifiedBy only when set,
            // otherwise the columns are left out of the insert; each carries its own trailing
            // comma because Number, which follows, is always present and starts without one.
            if (attributes[StandardAttributes.Id].CastTo<int>() != 0)
                query += ColumnName(StandardAttributes.Id) + ",";
            if (attributes[TrackingAttributes.CreatedBy] != null)
                query += ColumnName(TrackingAttributes.CreatedBy) + ",";
            if (attributes[TrackingAttributes.ModifiedBy] != null)
                query += ColumnName(TrackingAttributes.ModifiedBy) + ",";
            query += "                     " + ColumnName(SubLedgerTransactionAttributes.Number);
            query += "                    ," + ColumnName(SubLedgerTransactionAttributes.Reference);
            query += "                    ," + ColumnName(SubLedgerTransactionAttributes.Description);
            query += "                    ," + ColumnName(SubLedgerTransactionAttributes.TransType);
            query += "                    ," + ColumnName(SubLedgerTransactionAttributes.TransDate);
            query += "                    ," + ColumnName(SubLedgerTransactionAttributes.TransMode);
            // Optional columns are left out when null. The column list here and the VALUES list
            // below test the same conditions in the same order, and they must stay in step or
            // values land in the wrong columns.
            if (attributes[SubLedgerTransactionAttributes.MatterId] != null)
                query += "                    ," + ColumnName(SubLedgerTransactionAttributes.MatterId);
            if (attributes[SubLedgerTransactionAttributes.ActorId] != null)
                query += "                    ," + ColumnName(SubLedgerTransactionAttributes.ActorId);
            query += "                    ," + ColumnName(SubLedgerTransactionAttributes.TotalTransAmount);
            query += "                    ," + ColumnName(SubLedgerTransactionAttributes.TotalPayAmount);
            query += "                    ," + ColumnName(SubLedgerTransactionAttributes.Balance);
            query += "                    ," + ColumnName(SubLedgerTransactionAttributes.IsPaid);
            query += "                    ," + ColumnName(SubLedgerTransactionAttributes.IsCanceled);
            query += "                    ," + ColumnName(SubLedgerTransactionAttributes.MainAccountId);
            query += "                    ," + ColumnName(SubLedgerTransactionAttributes.HasCheck);
            query += "                    ," + ColumnName(SubLedgerTransactionAttributes.HasReceipt);
            query += "                    ," + ColumnName(SubLedgerTransactionAttributes.Immutable);
            if (attributes[SubLedgerTransactionAttributes.DepositId] != null)
                query += "                    ," + ColumnName(SubLedgerTransactionAttributes.DepositId);
            // SrcTransId, PricingModeSystemId and TypeId are listed only when set and when Storage
            // reports schema 1.10, 1.22 and 1.27 respectively as created, so older schemas are not
            // asked for these columns.
            if (attributes[SubLedgerTransactionAttributes.SrcTransId] != null && Storage.IsSchemaCreated(DALedgerSchema_1_0.c_name, "1.10"))
                query += "                    ," + ColumnName(SubLedgerTransactionAttributes.SrcTransId);
            if (attributes[SubLedgerTransactionAttributes.PricingModeSystemId] != null && Storage.IsSchemaCreated(DALedgerSchema_1_0.c_name, "1.22"))
                query += "                    ," + ColumnName(SubLedgerTransactionAttributes.PricingModeSystemId);
            if (attributes[SubLedgerTransactionAttributes.TypeId] != null && Storage.IsSchemaCreated(DALedgerSchema_1_0.c_name, "1.27"))
                query += "                    ," + ColumnName(SubLedgerTransactionAttributes.TypeId);
            query += "                    )";
            query += "   VALUES (";
            // The values repeat the column-side tests one for one, with the same trailing commas,
            // so each value lines up with its column.
            if (attributes[StandardAttributes.Id].CastTo<int>() != 0)
                query += query.FormatParam(attributes[StandardAttributes.Id]) + ",";
            if (attributes[TrackingAttributes.CreatedBy] != null)
                query += query.FormatParam(attributes[TrackingAttributes.CreatedBy]) + ",";
            if (attributes[TrackingAttributes.ModifiedBy] != null)
                query += query.FormatParam(attributes[TrackingAttributes.ModifiedBy]) + ",";
            query += "           " + query.FormatParam(attributes[SubLedgerTransactionAttributes.Number]);
            query += "          ," + query.FormatParam(attributes[SubLedgerTransactionAttributes.Reference]);
            query += "          ," + query.FormatParam(attributes[SubLedgerTransactionAttributes.Description]);
            // TransType and TransMode go through FromAttribute so they are stored as ints, not
            // enum objects.
            query += "          ," + query.FormatParam(FromAttribute(SubLedgerTransactionAttributes.TransType, attributes[SubLedgerTransactionAttributes.TransType]));
            query += "          ," + query.FormatParam(attributes[SubLedgerTransactionAttributes.TransDate]);
            query += "          ," + query.FormatParam(FromAttribute(SubLedgerTransactionAttributes.TransMode, attributes[SubLedgerTransactionAttributes.TransMode]));
            if (attributes[SubLedgerTransactionAttributes.MatterId] != null)
                query += "          ," + query.FormatParam(attributes[SubLedgerTransactionAttributes.MatterId]);
            if (attributes[SubLedgerTransactionAttributes.ActorId] != null)
                query += "          ," + query.FormatParam(attributes[SubLedgerTransactionAttributes.ActorId]);
            query += "          ," + query.FormatParam(attributes[SubLedgerTransactionAttributes.TotalTransAmount]);
            query += "          ," + query.FormatParam(attributes[SubLedgerTransactionAttributes.TotalPayAmount]);
            query += "          ," + query.FormatParam(attributes[SubLedgerTransactionAttributes.Balance]);
            query += "          ," + query.FormatParam(attributes[SubLedgerTransactionAttributes.IsPaid]);
            query += "          ," + query.FormatParam(attributes[SubLedgerTransactionAttributes.IsCanceled]);
            query += "          ," + query.FormatParam(attributes[SubLedgerTransactionAttributes.MainAccountId]);
            query += "          ," + query.FormatParam(attributes[SubLedgerTransactionAttributes.HasCheck]);
            query += "          ," + query.FormatParam(attributes[SubLedgerTransactionAttributes.HasReceipt]);
            query += "          ," + query.FormatParam(attributes[SubLedgerTransactionAttributes.Immutable]);
            if (attributes[SubLedgerTransactionAttributes.DepositId] != null)
                query += "          ," + query.FormatParam(attributes[SubLedgerTransactionAttributes.DepositId]);
            // Same schema gates as in the column list; changing one side without the other shifts
            // every later value.
            if (attributes[SubLedgerTransactionAttributes.SrcTransId] != null && Storage.IsSchemaCreated(DALedgerSchema_1_0.c_name, "1.10"))
                query += "          ," + query.FormatParam(attributes[SubLedgerTransactionAttributes.SrcTransId]);
            if (attributes[SubLedgerTransactionAttributes.PricingModeSystemId] != null && Storage.IsSchemaCreated(DALedgerSchema_1_0.c_name, "1.22"))
                query += "          ," + query.FormatParam(attributes[SubLedgerTransactionAttributes.PricingModeSystemId]);
            if (attributes[SubLedgerTransactionAttributes.TypeId] != null && Storage.IsSchemaCreated(DALedgerSchema_1_0.c_name, "1.27"))
                query += "          ," + query.FormatParam(attributes[SubLedgerTransactionAttributes.TypeId]);
            query += "          )";
            // The inner insert hands its new id to the outer statement through elem_insert.
            query += "   RETURNING " + ColumnName(StandardAttributes.Id);
            query += "   )";

            //includes the extra tables also
            if (BTSubLedgerTransaction.ClientTransactionTypes.Contains(attributes[SubLedgerTransactionAttributes.TransType].CastTo<SubLedgerTransactionType>()))
            {
                // Client types are tested first, then trust, then supplier; the first set that
                // contains TransType decides which child row is inserted. The child insert uses
                // SELECT without a column list, so the values must follow the child table's column
                // order: the id from elem_insert, the literal false, then the type-specific
                // columns.
                query += "INSERT INTO " + Storage.TableName(LedgerEntity.ClientTransaction);
                query += "SELECT " + ColumnName(StandardAttributes.Id);
                // The literal false fills the child table's second column for every new child row.
                query += "      ," + query.FormatParam(false);
                query += "      ," + query.FormatParam(attributes[ClientTransactionAttributes.MntFee]);
                query += "      ," + query.FormatParam(attributes[ClientTransactionAttributes.MntFeeJudicial]);
                query += "      ," + query.FormatParam(attributes[ClientTransactionAttributes.MntOutlay]);
                query += "      ," + query.FormatParam(attributes[ClientTransactionAttributes.MntOutlayJudicial]);
                query += "      ," + query.FormatParam(attributes[ClientTransactionAttributes.MntBeforeTax]);
                query += "      ," + query.FormatParam(attributes[ClientTransactionAttributes.MntTotalTax]);
                // Taxes is written as JSON text through FromAttribute.
                query += "      ," + query.FormatParam(FromAttribute(ClientTransactionAttributes.Taxes, attributes[ClientTransactionAttributes.Taxes]));
                // ByPayor is appended as a trailing value only when it is set and schema 1.24 is
                // reported created.
                if (attributes[ClientTransactionAttributes.ByPayor] != null && Storage.IsSchemaCreated(DALedgerSchema_1_0.c_name, "1.24"))
                    query += "      ," + query.FormatParam(attributes[ClientTransactionAttributes.ByPayor]);
            }
            else if (BTSubLedgerTransaction.TrustTransactionTypes.Contains(attributes[SubLedgerTransactionAttributes.TransType].CastTo<SubLedgerTransactionType>()))
            {
                // Same positional layout as the client branch: id, false, then the seven trust
                // columns in table order.
                query += "INSERT INTO " + Storage.TableName(LedgerEntity.TrustTransaction);
                query += "SELECT " + ColumnName(StandardAttributes.Id);
                query += "      ," + query.FormatParam(false);
                query += "      ," + query.FormatParam(attributes[TrustTransactionAttributes.MntFee]);
                query += "      ," + query.FormatParam(attributes[TrustTransactionAttributes.MntSettlement]);
                query += "      ," + query.FormatParam(attributes[TrustTransactionAttributes.MntBalanceFee]);
                query += "      ," + query.FormatParam(attributes[TrustTransactionAttributes.MntBalanceSettlement]);
                query += "      ," + query.FormatParam(attributes[TrustTransactionAttributes.MainTransactionId]);
                query += "      ," + query.FormatParam(attributes[TrustTransactionAttributes.DisponibilityDate]);
                query += "      ," + query.FormatParam(attributes[TrustTransactionAttributes.WithdrawToSelf]);
            }
            else if (BTSubLedgerTransaction.SupplierTransactionTypes.Contains(attributes[SubLedgerTransactionAttributes.TransType].CastTo<SubLedgerTransactionType>()))
            {
                // Supplier rows hold only the id, the false literal and the Taxes JSON.
                query += "INSERT INTO " + Storage.TableName(LedgerEntity.SupplierTransaction);
                query += "SELECT " + ColumnName(StandardAttributes.Id);
                query += "      ," + query.FormatParam(false);
                query += "      ," + query.FormatParam(FromAttribute(SupplierTransactionAttributes.Taxes, attributes[SupplierTransactionAttributes.Taxes]));
            }

            // The child SELECT reads the id from elem_insert, which holds the one inserted main
            // row, and the final RETURNING gives that id back as the statement's result.
            query += "FROM elem_insert";
            query += "RETURNING " + ColumnName(StandardAttributes.Id);

            return query;
        }

        /// <summary>
        /// Collections load from the main table joined with the three child tables, so criteria
        /// may name the columns of any of them (a transaction has a row in at most one). The join
        /// is on the id and the deleted flag, which the child rows share with the main row, so the
        /// base class's unqualified deleted condition names one column.
        /// </summary>
        public override string BuildFromTableQuery(QueryBuilder queryBuilder)
        {
            // The text reads main LEFT JOIN client USING (id column, deleted column), then the
            // same for trust and supplier; a main row with no child row still appears, with its
            // child columns null.
            string shared = " USING (" + ColumnName(StandardAttributes.Id) + ", " + ColumnName(TrackingAttributes.Deleted) + ")";
            return TableName
                + " LEFT JOIN " + ClientTransactionTableName + shared
                + " LEFT JOIN " + TrustTransactionTableName + shared
                + " LEFT JOIN " + SupplierTransactionTableName + shared;
        }

        /// <summary>
        /// Builds query to load a SubLedgerTransaction object from database
        /// </summary>
        /// <param name="id"> Id of data to be loaded </param>
        /// <returns> the query builder with the sql expression to load </returns>
        protected override QueryBuilder BuildLoadQuery(int id)
        {
            // Selects every main column and every child column, each qualified by its entity, for
            // one id; the columns of child tables with no matching row come back null.
            QueryBuilder query = Storage.CreateQueryBuilder();

            //load the subledger transaction
            query += "SELECT " + ColumnName(LedgerEntity.SubLedgerTransaction, StandardAttributes.Id);
            query += "      ," + ColumnName(LedgerEntity.SubLedgerTransaction, TrackingAttributes.CreatedOn);
            query += "      ," + ColumnName(LedgerEntity.SubLedgerTransaction, TrackingAttributes.CreatedBy);
            query += "      ," + ColumnName(LedgerEntity.SubLedgerTransaction, TrackingAttributes.ModifiedOn);
            query += "      ," + ColumnName(LedgerEntity.SubLedgerTransaction, TrackingAttributes.ModifiedBy);
            query += "      ," + ColumnName(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.Number);
            query += "      ," + ColumnName(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.Reference);
            query += "      ," + ColumnName(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.Description);
            query += "      ," + ColumnName(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.TransType);
            query += "      ," + ColumnName(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.TransDate);
            query += "      ," + ColumnName(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.TransMode);
            query += "      ," + ColumnName(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.MatterId);
            query += "      ," + ColumnName(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.ActorId);
            query += "      ," + ColumnName(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.TotalTransAmount);
            query += "      ," + ColumnName(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.TotalPayAmount);
            query += "      ," + ColumnName(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.Balance);
            query += "      ," + ColumnName(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.IsPaid);
            query += "      ," + ColumnName(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.IsCanceled);
            query += "      ," + ColumnName(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.MainAccountId);
            query += "      ," + ColumnName(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.HasCheck);
            query += "      ," + ColumnName(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.HasReceipt);
            query += "      ," + ColumnName(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.Immutable);
            query += "      ," + ColumnName(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.DepositId);
            // Schema-dependent columns are selected only when their version is reported created,
            // matching the gates in the create and save queries.
            if (Storage.IsSchemaCreated(DALedgerSchema_1_0.c_name, "1.10"))
                query += "      ," + ColumnName(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.SrcTransId);
            if (Storage.IsSchemaCreated(DALedgerSchema_1_0.c_name, "1.22"))
                query += "      ," + ColumnName(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.PricingModeSystemId);
            if (Storage.IsSchemaCreated(DALedgerSchema_1_0.c_name, "1.27"))
                query += "      ," + ColumnName(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.TypeId);

            //load the client transaction too
            query += "      ," + ColumnName(LedgerEntity.ClientTransaction, ClientTransactionAttributes.MntFee);
            // Child columns are qualified by entity so that attributes of the same name in
            // different tables, such as MntFee in client and trust, are told apart.
            query += "      ," + ColumnName(LedgerEntity.ClientTransaction, ClientTransactionAttributes.MntFeeJudicial);
            query += "      ," + ColumnName(LedgerEntity.ClientTransaction, ClientTransactionAttributes.MntOutlay);
            query += "      ," + ColumnName(LedgerEntity.ClientTransaction, ClientTransactionAttributes.MntOutlayJudicial);
            query += "      ," + ColumnName(LedgerEntity.ClientTransaction, ClientTransactionAttributes.MntBeforeTax);
            query += "      ," + ColumnName(LedgerEntity.ClientTransaction, ClientTransactionAttributes.MntTotalTax);
            query += "      ," + ColumnName(LedgerEntity.ClientTransaction, ClientTransactionAttributes.Taxes);
            // ByPayor is selected only when schema 1.24 is reported created.
            if (Storage.IsSchemaCreated(DALedgerSchema_1_0.c_name, "1.24"))
                query += "      ," + ColumnName(LedgerEntity.ClientTransaction, ClientTransactionAttributes.ByPayor);

            //load the trust transaction too
            query += "      ," + ColumnName(LedgerEntity.TrustTransaction, TrustTransactionAttributes.MntFee);
            query += "      ," + ColumnName(LedgerEntity.TrustTransaction, TrustTransactionAttributes.MntSettlement);
            query += "      ," + ColumnName(LedgerEntity.TrustTransaction, TrustTransactionAttributes.MntBalanceFee);
            query += "      ," + ColumnName(LedgerEntity.TrustTransaction, TrustTransactionAttributes.MntBalanceSettlement);
            query += "      ," + ColumnName(LedgerEntity.TrustTransaction, TrustTransactionAttributes.MainTransactionId);
            query += "      ," + ColumnName(LedgerEntity.TrustTransaction, TrustTransactionAttributes.DisponibilityDate);
            query += "      ," + ColumnName(LedgerEntity.TrustTransaction, TrustTransactionAttributes.WithdrawToSelf);

            //load the supplier transaction too
            query += "      ," + ColumnName(LedgerEntity.SupplierTransaction, SupplierTransactionAttributes.Taxes);

            // Rows coming only from a child table have a null main id and are dropped by the WHERE
            // clause, so in effect the FULL JOINs act as left joins from the main table.
            query += "FROM   " + TableName;
            query += "FULL JOIN " + Storage.TableName(LedgerEntity.ClientTransaction);
            query += "       ON " + ColumnName(LedgerEntity.SubLedgerTransaction, StandardAttributes.Id) + "=" + ColumnName(LedgerEntity.ClientTransaction, StandardAttributes.Id);
            query += "FULL JOIN " + Storage.TableName(LedgerEntity.TrustTransaction);
            query += "       ON " + ColumnName(LedgerEntity.SubLedgerTransaction, StandardAttributes.Id) + "=" + ColumnName(LedgerEntity.TrustTransaction, StandardAttributes.Id);
            query += "FULL JOIN " + Storage.TableName(LedgerEntity.SupplierTransaction);
            query += "       ON " + ColumnName(LedgerEntity.SubLedgerTransaction, StandardAttributes.Id) + "=" + ColumnName(LedgerEntity.SupplierTransaction, StandardAttributes.Id);
            query += "WHERE " + ColumnName(LedgerEntity.SubLedgerTransaction, StandardAttributes.Id) + "=" + query.FormatParam(id);
            // Only the main row's deleted flag is tested; the child tables' flags are not checked
            // here.
            query += "  AND " + ColumnName(LedgerEntity.SubLedgerTransaction, TrackingAttributes.Deleted) + "=" + query.FormatParam(false);

            return query;
        }

        /// <summary>
        /// Builds query to save SubLedgerTransaction object attribute data
        /// </summary>
        /// <param name="attributes"> Collection to save data </param>
        /// <returns> the query builder with the sql expression to save </returns>
        protected override QueryBuilder BuildSaveQuery(JCAttributeCollection attributes)
        {
            // Updates the main row by id, then appends a second update for the child table picked
            // by TransType, the two separated by a semicolon so both run as one command text.
            QueryBuilder query = Storage.CreateQueryBuilder();

            query += "UPDATE " + TableName;
            query += "SET    " + ColumnName(SubLedgerTransactionAttributes.Number) + "=" + query.FormatParam(attributes[SubLedgerTransactionAttributes.Number]);
            query += "      ," + ColumnName(SubLedgerTransactionAttributes.Reference) + "=" + query.FormatParam(attributes[SubLedgerTransactionAttributes.Reference]);
            query += "      ," + ColumnName(SubLedgerTransactionAttributes.Description) + "=" + query.FormatParam(attributes[SubLedgerTransactionAttributes.Description]);
            query += "      ," + ColumnName(SubLedgerTransactionAttributes.TransType) + "=" + query.FormatParam(FromAttribute(SubLedgerTransactionAttributes.TransType, attributes[SubLedgerTransactionAttributes.TransType]));
            query += "      ," + ColumnName(SubLedgerTransactionAttributes.TransDate) + "=" + query.FormatParam(attributes[SubLedgerTransactionAttributes.TransDate]);
            query += "      ," + ColumnName(SubLedgerTransactionAttributes.TransMode) + "=" + query.FormatParam(FromAttribute(SubLedgerTransactionAttributes.TransMode, attributes[SubLedgerTransactionAttributes.TransMode]));
            // MatterId, ActorId, ModifiedBy, DepositId and the schema-gated columns are left out
            // of SET when null, so a null leaves the stored value unchanged instead of clearing
            // it.
            if (attributes[SubLedgerTransactionAttributes.MatterId] != null)
                query += "      ," + ColumnName(SubLedgerTransactionAttributes.MatterId) + "=" + query.FormatParam(attributes[SubLedgerTransactionAttributes.MatterId]);
            if (attributes[SubLedgerTransactionAttributes.ActorId] != null)
                query += "      ," + ColumnName(SubLedgerTransactionAttributes.ActorId) + "=" + query.FormatParam(attributes[SubLedgerTransactionAttributes.ActorId]);
            query += "      ," + ColumnName(SubLedgerTransactionAttributes.TotalTransAmount) + "=" + query.FormatParam(attributes[SubLedgerTransactionAttributes.TotalTransAmount]);
            query += "      ," + ColumnName(SubLedgerTransactionAttributes.TotalPayAmount) + "=" + query.FormatParam(attributes[SubLedgerTransactionAttributes.TotalPayAmount]);
            query += "      ," + ColumnName(SubLedgerTransactionAttributes.Balance) + "=" + query.FormatParam(attributes[SubLedgerTransactionAttributes.Balance]);
            query += "      ," + ColumnName(SubLedgerTransactionAttributes.IsPaid) + "=" + query.FormatParam(attributes[SubLedgerTransactionAttributes.IsPaid]);
            query += "      ," + ColumnName(SubLedgerTransactionAttributes.IsCanceled) + "=" + query.FormatParam(attributes[SubLedgerTransactionAttributes.IsCanceled]);
            query += "      ," + ColumnName(SubLedgerTransactionAttributes.MainAccountId) + "=" + query.FormatParam(attributes[SubLedgerTransactionAttributes.MainAccountId]);
            query += "      ," + ColumnName(SubLedgerTransactionAttributes.HasCheck) + "=" + query.FormatParam(attributes[SubLedgerTransactionAttributes.HasCheck]);
            query += "      ," + ColumnName(SubLedgerTransactionAttributes.HasReceipt) + "=" + query.FormatParam(attributes[SubLedgerTransactionAttributes.HasReceipt]);
            query += "      ," + ColumnName(SubLedgerTransactionAttributes.Immutable) + "=" + query.FormatParam(attributes[SubLedgerTransactionAttributes.Immutable]);
            if (attributes[TrackingAttributes.ModifiedBy] != null)
                query += "      ," + ColumnName(TrackingAttributes.ModifiedBy) + "=" + query.FormatParam(attributes[TrackingAttributes.ModifiedBy]);
            if (attributes[SubLedgerTransactionAttributes.DepositId] != null)
                query += "      ," + ColumnName(SubLedgerTransactionAttributes.DepositId) + "=" + query.FormatParam(attributes[SubLedgerTransactionAttributes.DepositId]);
            // Same schema gates as in the create query: 1.10 for SrcTransId, 1.22 for
            // PricingModeSystemId, 1.27 for TypeId.
            if (attributes[SubLedgerTransactionAttributes.SrcTransId] != null && Storage.IsSchemaCreated(DALedgerSchema_1_0.c_name, "1.10"))
                query += "      ," + ColumnName(SubLedgerTransactionAttributes.SrcTransId) + "=" + query.FormatParam(attributes[SubLedgerTransactionAttributes.SrcTransId]);
            if (attributes[SubLedgerTransactionAttributes.PricingModeSystemId] != null && Storage.IsSchemaCreated(DALedgerSchema_1_0.c_name, "1.22"))
                query += "      ," + ColumnName(SubLedgerTransactionAttributes.PricingModeSystemId) + "=" + query.FormatParam(attributes[SubLedgerTransactionAttributes.PricingModeSystemId]);
            if (attributes[SubLedgerTransactionAttributes.TypeId] != null && Storage.IsSchemaCreated(DALedgerSchema_1_0.c_name, "1.27"))
                query += "      ," + ColumnName(SubLedgerTransactionAttributes.TypeId) + "=" + query.FormatParam(attributes[SubLedgerTransactionAttributes.TypeId]);

            query += "WHERE  " + ColumnName(StandardAttributes.Id) + "=" + query.FormatParam(attributes[StandardAttributes.Id]);
            // The semicolon ends the main update so the child update can follow in the same text.
            query += ";";

            //update for extra tables also
            if (BTSubLedgerTransaction.ClientTransactionTypes.Contains(attributes[SubLedgerTransactionAttributes.TransType].CastTo<SubLedgerTransactionType>()))
            {
                // Only the child table matching the current TransType is updated, tested in the
                // same client, trust, supplier order as in create; when no set contains the type,
                // only the main row is updated.
                query += "UPDATE " + Storage.TableName(LedgerEntity.ClientTransaction);
                query += "SET    " + ColumnName(ClientTransactionAttributes.MntFee) + "=" + query.FormatParam(attributes[ClientTransactionAttributes.MntFee]);
                query += "      ," + ColumnName(ClientTransactionAttributes.MntFeeJudicial) + "=" + query.FormatParam(attributes[ClientTransactionAttributes.MntFeeJudicial]);
                query += "      ," + ColumnName(ClientTransactionAttributes.MntOutlay) + "=" + query.FormatParam(attributes[ClientTransactionAttributes.MntOutlay]);
                query += "      ," + ColumnName(ClientTransactionAttributes.MntOutlayJudicial) + "=" + query.FormatParam(attributes[ClientTransactionAttributes.MntOutlayJudicial]);
                query += "      ," + ColumnName(ClientTransactionAttributes.MntBeforeTax) + "=" + query.FormatParam(attributes[ClientTransactionAttributes.MntBeforeTax]);
                query += "      ," + ColumnName(ClientTransactionAttributes.MntTotalTax) + "=" + query.FormatParam(attributes[ClientTransactionAttributes.MntTotalTax]);
                query += "      ," + ColumnName(ClientTransactionAttributes.Taxes) + "=" + query.FormatParam(FromAttribute(ClientTransactionAttributes.Taxes, attributes[ClientTransactionAttributes.Taxes]));
                // Unlike create, ByPayor is written here without a null check; it is only written on schema 1.24 or later.
                if (Storage.IsSchemaCreated(DALedgerSchema_1_0.c_name, "1.24"))
                    query += "      ," + ColumnName(ClientTransactionAttributes.ByPayor) + "=" + query.FormatParam(attributes[ClientTransactionAttributes.ByPayor]);
                // Child rows are keyed by the same id as the main row, so the main id selects the
                // child row.
                query += "WHERE  " + ColumnName(StandardAttributes.Id) + "=" + query.FormatParam(attributes[StandardAttributes.Id]);
                query += ";";
            }
            else if (BTSubLedgerTransaction.TrustTransactionTypes.Contains(attributes[SubLedgerTransactionAttributes.TransType].CastTo<SubLedgerTransactionType>()))
            {
                // All seven trust columns are rewritten from the collection in one statement.
                query += "UPDATE " + Storage.TableName(LedgerEntity.TrustTransaction);
                query += "SET    " + ColumnName(TrustTransactionAttributes.MntFee) + "=" + query.FormatParam(attributes[TrustTransactionAttributes.MntFee]);
                query += "      ," + ColumnName(TrustTransactionAttributes.MntSettlement) + "=" + query.FormatParam(attributes[TrustTransactionAttributes.MntSettlement]);
                query += "      ," + ColumnName(TrustTransactionAttributes.MntBalanceFee) + "=" + query.FormatParam(attributes[TrustTransactionAttributes.MntBalanceFee]);
                query += "      ," + ColumnName(TrustTransactionAttributes.MntBalanceSettlement) + "=" + query.FormatParam(attributes[TrustTransactionAttributes.MntBalanceSettlement]);
                query += "      ," + ColumnName(TrustTransactionAttributes.MainTransactionId) + "=" + query.FormatParam(attributes[TrustTransactionAttributes.MainTransactionId]);
                query += "      ," + ColumnName(TrustTransactionAttributes.DisponibilityDate) + "=" + query.FormatParam(attributes[TrustTransactionAttributes.DisponibilityDate]);
                query += "      ," + ColumnName(TrustTransactionAttributes.WithdrawToSelf) + "=" + query.FormatParam(attributes[TrustTransactionAttributes.WithdrawToSelf]);
                query += "WHERE  " + ColumnName(StandardAttributes.Id) + "=" + query.FormatParam(attributes[StandardAttributes.Id]);
                query += ";";
            }
            else if (BTSubLedgerTransaction.SupplierTransactionTypes.Contains(attributes[SubLedgerTransactionAttributes.TransType].CastTo<SubLedgerTransactionType>()))
            {
                // Supplier rows have only Taxes to update, again serialized through FromAttribute.
                query += "UPDATE " + Storage.TableName(LedgerEntity.SupplierTransaction);
                query += "SET    " + ColumnName(SupplierTransactionAttributes.Taxes) + "=" + query.FormatParam(FromAttribute(SupplierTransactionAttributes.Taxes, attributes[SupplierTransactionAttributes.Taxes]));
                query += "WHERE  " + ColumnName(StandardAttributes.Id) + "=" + query.FormatParam(attributes[StandardAttributes.Id]);
                query += ";";
            }

            return query;
        }

        /// <summary>
        /// Builds query to delete a SubLedgerTransaction object
        /// </summary>
        /// <param name="id"> Id of data to be deleted </param>
        /// <returns> the query builder with the sql expression to delete </returns>
        protected override QueryBuilder BuildDeleteQuery(int id, string deletedBy = null, bool hardDelete = false)
        {
             
            // Child-table statements come first, and the base class's delete query for the main
            // row is appended after them.
            QueryBuilder query = Storage.CreateQueryBuilder();

            // A soft delete sets the deleted flag in all three child tables by id, whatever the
            // type; tables with no row for that id simply match nothing. deletedBy is passed only
            // to the base class, not to these statements.
            if (!hardDelete)
            {
                query += "UPDATE " + Storage.TableName(LedgerEntity.ClientTransaction);
                query += "SET " + ColumnName(TrackingAttributes.Deleted) + "=" + query.FormatParam(true);
                query += "WHERE " + ColumnName(StandardAttributes.Id) + "=" + query.FormatParam(id);
                query += ";";

                query += "UPDATE " + Storage.TableName(LedgerEntity.TrustTransaction);
                query += "SET " + ColumnName(TrackingAttributes.Deleted) + "=" + query.FormatParam(true);
                query += "WHERE " + ColumnName(StandardAttributes.Id) + "=" + query.FormatParam(id);
                query += ";";

                query += "UPDATE " + Storage.TableName(LedgerEntity.SupplierTransaction);
                query += "SET " + ColumnName(TrackingAttributes.Deleted) + "=" + query.FormatParam(true);
                query += "WHERE " + ColumnName(StandardAttributes.Id) + "=" + query.FormatParam(id);
                query += ";";
            }
            else
            {
                // A hard delete removes the child rows outright, again in all three tables.
                query += "DELETE FROM " + Storage.TableName(LedgerEntity.ClientTransaction);
                query += "WHERE " + ColumnName(StandardAttributes.Id) + "=" + query.FormatParam(id);
                query += ";";

                query += "DELETE FROM " + Storage.TableName(LedgerEntity.TrustTransaction);
                query += "WHERE " + ColumnName(StandardAttributes.Id) + "=" + query.FormatParam(id);
                query += ";";

                query += "DELETE FROM " + Storage.TableName(LedgerEntity.SupplierTransaction);
                query += "WHERE " + ColumnName(StandardAttributes.Id) + "=" + query.FormatParam(id);
                query += ";";
            }

            // The base delete query is appended to this builder, so child and main statements
            // travel together.
            query += base.BuildDeleteQuery(id, deletedBy, hardDelete);

            return query;
        }

        /// <summary>
        /// Adjusts a transaction's balance by delta and recomputes its paid flag, writing the
        /// result through the full save query.
        /// </summary>
        internal Status ApplyPaymentAmount(int id, decimal delta)
        {
            // Takes a lock whose key embeds the id, e.g. DAClientTransaction.ApplyPaymentAmount.42
            // for id 42, before reading; a non-success status is returned at once.
            Status status = Storage.SetLock("DAClientTransaction.ApplyPaymentAmount."+id, true);
            if (status != Status.Success)
                return status;

            // The collection starts with the id and the three keys whose values are read back
            // after DoLoad.
            JCAttributeCollection attributes = new JCAttributeCollection();

            attributes[StandardAttributes.Id] = id;
            attributes[SubLedgerTransactionAttributes.Balance] = null;
            attributes[SubLedgerTransactionAttributes.IsPaid] = null;
            attributes[SubLedgerTransactionAttributes.TransType] = null;

            // A failed load returns its status without saving anything.
            status = DoLoad(id, attributes);
            if (status != Status.Success)
                return status;

            // TransType is read as an int and cast to the enum, which picks one of the three rules
            // below.
            SubLedgerTransactionType transType = (SubLedgerTransactionType)attributes[SubLedgerTransactionAttributes.TransType].CastTo<int>();
            // Multi-payment transactions are set to balance zero and paid, whatever delta is.
            if (transType == SubLedgerTransactionType.MultiPayment)
            {
                attributes[SubLedgerTransactionAttributes.Balance] = decimal.Zero;
                attributes[SubLedgerTransactionAttributes.IsPaid] = true;
            }
            else if (transType == SubLedgerTransactionType.Provision)
            {
                // Provisions get a zero balance but are marked unpaid, and delta is likewise
                // ignored.
                attributes[SubLedgerTransactionAttributes.Balance] = decimal.Zero;
                attributes[SubLedgerTransactionAttributes.IsPaid] = false;
            }
            else
            {
                // Every other type adds delta, passed through AsAmount, to the stored balance, and
                // IsPaid follows AmountIsZero on the result; e.g., a stored 150.00 and a delta of
                // -100.00 give 50.00 if AsAmount returns the delta unchanged.
                decimal amount = attributes[SubLedgerTransactionAttributes.Balance].CastTo<decimal>();

                amount += delta.AsAmount();

                attributes[SubLedgerTransactionAttributes.Balance] = amount;
                attributes[SubLedgerTransactionAttributes.IsPaid] = amount.AmountIsZero();
            }

            try
            {
                // The update comes from BuildSaveQuery over this collection, which still holds
                // TransType, so the child-table update for that type is included too; only the
                // builder's CommandText is given to the command.
                using (DbCommand command = Storage.CreateCommand())
                {
                    command.CommandType = System.Data.CommandType.Text;
                    command.CommandText = BuildSaveQuery(attributes).CommandText;
                    command.ExecuteNonQuery();
                }
            }
            catch (Exception e)
            {
                // Errors are logged by message and turned into a status by Storage.GetStatus
                // instead of being rethrown; on success the Success status from DoLoad is
                // returned.
                Log.Error("an exception occurred when trying to save data. {0}", e.Message);
                status = Storage.GetStatus(e);
            }

            return status;
        }

        /// <summary>
        /// Creates its logger on first use under the name
        /// OBVATO.Core.DataAccess.DAClientTransaction, so entries from this class appear under that
        /// name.
        /// </summary>
        Logger Log
        {
            get
            {
                if (m_logger == null)
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAClientTransaction");

                return m_logger;
            }
        }


    }
}
