/*
 * Loads indexed supplier rows together with columns from two joined person records, the supplier
 * person and an attention person, plus a ledger account number. There are two query builders. The
 * full load selects every supplier column and all the joined columns. The attribute-driven builder
 * emits only the requested columns, in the order given. Both builders take the FROM text from the
 * data access object and then add the default WHERE. The lawyer flag is derived from a person's
 * role-id array rather than read from a stored column.
 */
using System;
using System.Collections.Generic;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;
using OBVATO.Utilities.Logging;
using OBVATO.Classes;

namespace OBVATO.Core.DataObjects
{
	public class IndexedSupplierCollection: IndexedObjectCollection<SupplierBO>
	{
		/// <summary>
		/// Person alias for the supplier itself; the supplier filter class repeats "supplier_actor"
		/// as a literal, so the two must change together.
		/// </summary>
		public const string c_SupplierActorAlias = "supplier_actor";
		/// <summary>
		/// Alias for the attention person, which contributes only its name.
		/// </summary>
		public const string c_AttentionActorAlias = "attention_actor";

		public IndexedSupplierCollection(Context context = null, string[] searchWords = null) : base(context, searchWords)
		{
		}

		/// <summary>
		/// Builds the full load: every supplier table column through the qualified star, then the
		/// joined person columns and the ledger account number, each renamed to a supplier
		/// attribute name.
		/// </summary>
		protected override QueryBuilder BuildDefaultLoadQuery()
		{
			QueryBuilder query = Context.Storage.CreateQueryBuilder();
			// The account number is qualified by the ledger account entity with no alias, unlike
			// the person columns. The lawyer flag is true only when the lawyer role id is an
			// element of the supplier person's role-id array.
			query += "SELECT " +
			         TableName() + ".*, " +
			         ColumnName(IndexedDataEntity.Actor, IndexedActorAttributes.Name, c_SupplierActorAlias) + " AS " + ColumnName(IndexedSupplierAttributes.ActorName) + ", " +
			         ColumnName(IndexedDataEntity.Actor, IndexedActorAttributes.Start, c_SupplierActorAlias) + " AS " + ColumnName(IndexedSupplierAttributes.ActorStart) + ", " +
			         ColumnName(IndexedDataEntity.Actor, IndexedActorAttributes.End, c_SupplierActorAlias) + " AS " + ColumnName(IndexedSupplierAttributes.ActorEnd) + ", " +
			         ColumnName(IndexedDataEntity.Actor, IndexedActorAttributes.Gender, c_SupplierActorAlias) + " AS " + ColumnName(IndexedSupplierAttributes.ActorGender) + ", " +
			         ColumnName(IndexedDataEntity.Actor, IndexedActorAttributes.Type, c_SupplierActorAlias) + " AS " + ColumnName(IndexedSupplierAttributes.ActorType) + ", " +
			         ColumnName(IndexedDataEntity.Actor, IndexedActorAttributes.IsRestricted, c_SupplierActorAlias) + " AS " + ColumnName(IndexedSupplierAttributes.ActorIsRestricted) + ", " +
			         ActorPropIds.Lawyer + " = ANY (" + ColumnName(IndexedDataEntity.Actor, IndexedActorAttributes.SystemRolesIds, c_SupplierActorAlias) + ") AS " + ColumnName(IndexedSupplierAttributes.ActorIsLawyer) + ", " +
			         ColumnName(IndexedDataEntity.Actor, IndexedActorAttributes.Name, c_AttentionActorAlias) + " AS " + ColumnName(IndexedSupplierAttributes.AttentionActorName) + ", " +
			         ColumnName(LedgerEntity.GLAccount, GLAccountAttributes.Number) + " AS " + ColumnName(IndexedSupplierAttributes.GLAccountNumber);
			query += "FROM " + DataAccessInstance.BuildFromTableQuery(query);

			// The WHERE part is appended last so that it follows the table list.
			AddDefaultWhere(query);
			return query;
		}

		/// <summary>
		/// Builds a SELECT holding only the requested attributes; an empty sequence writes no
		/// columns between SELECT and FROM.
		/// </summary>
		protected override QueryBuilder BuildDefaultQuery(IEnumerable<Enum> attributes)
		{
			QueryBuilder query = Context.Storage.CreateQueryBuilder();
			query += "SELECT ";
			// start keeps a comma from being written before the first column.
			bool start = true;

			foreach (Enum attribute in attributes)
			{
				if (!start)
					query += ", ";
				else
					start = false;

				// Person attributes map to the aliased person columns, the confidential flag
				// included, and the account number maps to the ledger table. Any other attribute
				// is read from the supplier table under its own column name.
				if (attribute.Equals(IndexedSupplierAttributes.ActorName))
					query += ColumnName(IndexedDataEntity.Actor, IndexedActorAttributes.Name, c_SupplierActorAlias) + " AS " + ColumnName(IndexedSupplierAttributes.ActorName);
				else if (attribute.Equals(IndexedSupplierAttributes.ActorStart))
					query += ColumnName(IndexedDataEntity.Actor, IndexedActorAttributes.Start, c_SupplierActorAlias) + " AS " + ColumnName(IndexedSupplierAttributes.ActorStart);
				else if (attribute.Equals(IndexedSupplierAttributes.ActorEnd))
					query += ColumnName(IndexedDataEntity.Actor, IndexedActorAttributes.End, c_SupplierActorAlias) + " AS " + ColumnName(IndexedSupplierAttributes.ActorEnd);
				else if (attribute.Equals(IndexedSupplierAttributes.ActorGender))
					query += ColumnName(IndexedDataEntity.Actor, IndexedActorAttributes.Gender, c_SupplierActorAlias) + " AS " + ColumnName(IndexedSupplierAttributes.ActorGender);
				else if (attribute.Equals(IndexedSupplierAttributes.ActorType))
					query += ColumnName(IndexedDataEntity.Actor, IndexedActorAttributes.Type, c_SupplierActorAlias) + " AS " + ColumnName(IndexedSupplierAttributes.ActorType);
				else if (attribute.Equals(IndexedSupplierAttributes.ActorIsRestricted))
					query += ColumnName(IndexedDataEntity.Actor, IndexedActorAttributes.IsRestricted, c_SupplierActorAlias) + " AS " + ColumnName(IndexedSupplierAttributes.ActorIsRestricted);
				else if (attribute.Equals(IndexedSupplierAttributes.ActorIsLawyer))
					query += ActorPropIds.Lawyer + " = ANY (" + ColumnName(IndexedDataEntity.Actor, IndexedActorAttributes.SystemRolesIds, c_SupplierActorAlias) + ") AS " + ColumnName(IndexedSupplierAttributes.ActorIsLawyer);
				else if (attribute.Equals(IndexedSupplierAttributes.AttentionActorName))
					query += ColumnName(IndexedDataEntity.Actor, IndexedActorAttributes.Name, c_AttentionActorAlias) + " AS " + ColumnName(IndexedSupplierAttributes.AttentionActorName);
				else if (attribute.Equals(IndexedSupplierAttributes.GLAccountNumber))
					query += ColumnName(LedgerEntity.GLAccount, GLAccountAttributes.Number) + " AS " + ColumnName(IndexedSupplierAttributes.GLAccountNumber);
				else
					query += ColumnName(TableName(), attribute);
			}

			// The FROM text comes from the data access object, which declares both person
			// aliases and the ledger account table that joined attributes refer to.
			query += "FROM " + DataAccessInstance.BuildFromTableQuery(query);

			// Default conditions go after the FROM text because the query is assembled strictly in
			// sequence.
			AddDefaultWhere(query);
			return query;
		}

		/// <summary>
		/// Supplies the shared creator that turns loaded rows into indexed supplier objects.
		/// </summary>
		protected override IBusinessObjectCreator<IndexedObject<SupplierBO>> InstanceCreator => Singleton<IndexedSupplierCreator>.Instance;

		internal override DataAccessBase CreateDAInstance()
		{
			// Each call returns a new supplier data access object bound to the context's storage.
			return new DataAccess.DAIndexedSupplier(Context.Storage);
		}

		#region Private

		Logger m_logger;

		/// <summary>
		/// Creates the logger on first read and keeps it for the life of the collection.
		/// </summary>
		private Logger Log
		{
			get
			{
				if (m_logger == null)
				{
					m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.IndexedSupplierCollection");
				}
				return m_logger;
			}
		}
		#endregion
	}
}
