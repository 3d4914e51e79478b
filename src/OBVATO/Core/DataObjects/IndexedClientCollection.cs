/*
 * Loads indexed client rows together with columns from up to three joined person records: the
 * client person itself, a responsible person and an attention person, each reached through its own
 * table alias. The collection has two query builders. The full load selects every client column
 * plus all the joined columns. The attribute-driven builder emits only the columns it is asked
 * for. Both builders take the FROM text from the data access object and then append the default
 * WHERE, so every alias named here must be one that FROM text declares.
 */
using System;
using System.Collections.Generic;
using Localization = OBVATO.Core.CoreStrings;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;
using OBVATO.Utilities.Logging;
using OBVATO.Classes;

namespace OBVATO.Core.DataObjects
{
	public class IndexedClientCollection: IndexedObjectCollection<ClientBO>
	{
		/// <summary>
		/// Table alias for the person row that is the client itself; the filter class repeats the
		/// literal "client_actor", so the two must change together.
		/// </summary>
		public const string c_ClientActorAlias = "client_actor";
		/// <summary>
		/// Aliases for the two other person joins; each of them contributes only its name column.
		/// </summary>
		public const string c_ResponsibleActorAlias = "responsible_actor";
		public const string c_AttentionActorAlias = "attention_actor";

		public IndexedClientCollection(Context context = null, string[] searchWords = null) : base(context, searchWords)
		{
		}

		/// <summary>
		/// Builds the query that loads whole client objects: every column of the client table
		/// through the table-qualified star, then the joined person columns renamed to client
		/// attribute names so a row reader finds them under those names.
		/// </summary>
		protected override QueryBuilder BuildDefaultLoadQuery()
		{
			QueryBuilder query = Context.Storage.CreateQueryBuilder();
			// The lawyer flag is computed, not stored: it is true when the lawyer role id appears
			// in the client person's role-id array and false when the array lacks it.
			query += "SELECT " +
			         TableName() + ".*, " +
			         ColumnName(IndexedDataEntity.Actor, IndexedActorAttributes.Name, c_ClientActorAlias) + " AS " + ColumnName(IndexedClientAttributes.ActorName) + ", " +
			         ColumnName(IndexedDataEntity.Actor, IndexedActorAttributes.Start, c_ClientActorAlias) + " AS " + ColumnName(IndexedClientAttributes.ActorStart) + ", " +
			         ColumnName(IndexedDataEntity.Actor, IndexedActorAttributes.End, c_ClientActorAlias) + " AS " + ColumnName(IndexedClientAttributes.ActorEnd) + ", " +
			         ColumnName(IndexedDataEntity.Actor, IndexedActorAttributes.Gender, c_ClientActorAlias) + " AS " + ColumnName(IndexedClientAttributes.ActorGender) + ", " +
			         ColumnName(IndexedDataEntity.Actor, IndexedActorAttributes.Type, c_ClientActorAlias) + " AS " + ColumnName(IndexedClientAttributes.ActorType) + ", " +
			         ColumnName(IndexedDataEntity.Actor, IndexedActorAttributes.IsRestricted, c_ClientActorAlias) + " AS " + ColumnName(IndexedClientAttributes.ActorIsRestricted) + ", " +
			         ActorPropIds.Lawyer + " = ANY (" + ColumnName(IndexedDataEntity.Actor, IndexedActorAttributes.SystemRolesIds, c_ClientActorAlias) + ") AS " + ColumnName(IndexedClientAttributes.ActorIsLawyer) + ", " +
			         ColumnName(IndexedDataEntity.Actor, IndexedActorAttributes.Name, c_ResponsibleActorAlias) + " AS " + ColumnName(IndexedClientAttributes.ResponsibleActorName) + ", " +
			         ColumnName(IndexedDataEntity.Actor, IndexedActorAttributes.Name, c_AttentionActorAlias) + " AS " + ColumnName(IndexedClientAttributes.AttentionActorName);
			// The FROM part is appended after the column list because the text is built strictly
			// in order.
			query += "FROM " + DataAccessInstance.BuildFromTableQuery(query);

			// The WHERE part must follow FROM; appending it earlier would place conditions before
			// the table list.
			AddDefaultWhere(query);
			return query;
		}

		/// <summary>
		/// Builds a SELECT for only the given attributes, in the order given; an empty sequence
		/// leaves nothing between SELECT and FROM.
		/// </summary>
		protected override QueryBuilder BuildDefaultQuery(IEnumerable<Enum> attributes)
		{
			QueryBuilder query = Context.Storage.CreateQueryBuilder();
			query += "SELECT ";
			// start suppresses the separator before the first column, so attributes A and B give
			// "A, B" with no leading comma.
			bool start = true;

			foreach (Enum attribute in attributes)
			{
				if (!start)
					query += ", ";
				else
					start = false;

				// Attributes that live on a joined person are mapped to that alias's column and
				// renamed; every other attribute is read from the client table under its own
				// column name.
				if (attribute.Equals(IndexedClientAttributes.ActorName))
					query += ColumnName(IndexedDataEntity.Actor, IndexedActorAttributes.Name, c_ClientActorAlias) + " AS " + ColumnName(IndexedClientAttributes.ActorName);
				else if (attribute.Equals(IndexedClientAttributes.ActorStart))
					query += ColumnName(IndexedDataEntity.Actor, IndexedActorAttributes.Start, c_ClientActorAlias) + " AS " + ColumnName(IndexedClientAttributes.ActorStart);
				else if (attribute.Equals(IndexedClientAttributes.ActorEnd))
					query += ColumnName(IndexedDataEntity.Actor, IndexedActorAttributes.End, c_ClientActorAlias) + " AS " + ColumnName(IndexedClientAttributes.ActorEnd);
				else if (attribute.Equals(IndexedClientAttributes.ActorGender))
					query += ColumnName(IndexedDataEntity.Actor, IndexedActorAttributes.Gender, c_ClientActorAlias) + " AS " + ColumnName(IndexedClientAttributes.ActorGender);
				else if (attribute.Equals(IndexedClientAttributes.ActorType))
					query += ColumnName(IndexedDataEntity.Actor, IndexedActorAttributes.Type, c_ClientActorAlias) + " AS " + ColumnName(IndexedClientAttributes.ActorType);
				else if (attribute.Equals(IndexedClientAttributes.ActorIsLawyer))
					query += ActorPropIds.Lawyer + " = ANY (" + ColumnName(IndexedDataEntity.Actor, IndexedActorAttributes.SystemRolesIds, c_ClientActorAlias) + ") AS " + ColumnName(IndexedClientAttributes.ActorIsLawyer);
				else if (attribute.Equals(IndexedClientAttributes.ResponsibleActorName))
					query += ColumnName(IndexedDataEntity.Actor, IndexedActorAttributes.Name, c_ResponsibleActorAlias) + " AS " + ColumnName(IndexedClientAttributes.ResponsibleActorName);
				else if (attribute.Equals(IndexedClientAttributes.AttentionActorName))
					query += ColumnName(IndexedDataEntity.Actor, IndexedActorAttributes.Name, c_AttentionActorAlias) + " AS " + ColumnName(IndexedClientAttributes.AttentionActorName);
				else
					query += ColumnName(TableName(), attribute);
			}

			query += "FROM " + DataAccessInstance.BuildFromTableQuery(query);

			AddDefaultWhere(query);
			return query;
		}

		/// <summary>
		/// Supplies the shared creator that turns loaded rows into indexed client objects.
		/// </summary>
		protected override IBusinessObjectCreator<IndexedObject<ClientBO>> InstanceCreator => Singleton<IndexedClientCreator>.Instance;

		internal override DataAccessBase CreateDAInstance()
		{
			// Each call returns a new client data access object bound to the context's storage.
			return new DataAccess.DAIndexedClient(Context.Storage);
		}

		#region Private

		Logger m_logger;

		/// <summary>
		/// Creates the logger on first read and reuses it for the life of the collection.
		/// </summary>
		private Logger Log
		{
			get
			{
				if (m_logger == null)
				{
					m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.IndexedClientCollection");
				}
				return m_logger;
			}
		}
		#endregion
	}
}
