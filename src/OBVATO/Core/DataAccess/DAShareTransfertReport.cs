/*
 * Builds the SQL for a share transfer report, covering one corporation's transactions dated before
 * a given day. The load query selects each transaction with its category and then adds correlated
 * subqueries that resolve the transferor name, the assignee name and the canceled and issued
 * certificate numbers. A flag chooses between two ways of handling canceled certificates: join the
 * certificate operations, which gives one row per operation with its quantity, or aggregate the
 * canceled certificate numbers into one string per transaction. Every builder shares the alias t
 * for the outer transaction, and the subqueries refer back to it.
 */
using System;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Corporate.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
	class DAShareTransfertReport : DataAccessCollector
	{
		/// <summary>
		/// Limits the report to transactions whose corporation column equals this id.
		/// </summary>
		private int m_corpoId;

		/// <summary>
		/// Exclusive upper bound: only transactions dated strictly before this value are reported.
		/// </summary>
		private DateTime m_reportDate;

		private string m_language;

		/// <summary>
		/// When false, certificate operations and canceled certificates are inner-joined, so a
		/// transfer touching two certificates yields two rows. When true, the canceled numbers are
		/// aggregated in a subquery instead.
		/// </summary>
		private bool m_OptGroupCanceled;

		/// <summary>
		/// Constructor for report for shares transfert.
		/// </summary>
		public DAShareTransfertReport(DbStorage storage, int corporationId, DateTime reportDate, string language)
			: base(storage, "shtr", typeof(ShareTransfertReportAttributes))
		{
			m_corpoId = corporationId;
			m_reportDate = reportDate;
			m_language = language;
			// Grouping starts off, so the load query runs in the per-operation join mode.
			m_OptGroupCanceled = false;
		}

		/// <inheritdoc />
		public override QueryBuilder BuildLoadQuery(ICriteria criteria, SortDescriptor sortDescriptor, int offset = 0, int limit = 0)
		{
			// Build the query
			QueryBuilder queryBuilder = Storage.CreateQueryBuilder();

			// The transaction id is selected first and is also the last sort key, so rows that tie
			// on category, number and date still come out in a fixed order.
			queryBuilder += "SELECT "   + Column("t", CorporateEntities.ShareTransaction, StandardAttributes.Id) + As(StandardAttributes.Id);
			queryBuilder += "      ,"   + Column("c", CorporateEntities.ShareCategory, ShareCategoryAttributes.CategoryName) + As(ShareTransfertReportAttributes.Category);
			queryBuilder += "      ,"   + Column("c", CorporateEntities.ShareCategory, ShareCategoryAttributes.Series) + As(ShareTransfertReportAttributes.Series);
			queryBuilder += "      ,"   + Column("c", CorporateEntities.ShareCategory, ShareCategoryAttributes.Description) + As(ShareTransfertReportAttributes.CategoryDescription);
			queryBuilder += "      ,"   + Column("c", CorporateEntities.ShareCategory, StandardAttributes.Id) + As(ShareTransfertReportAttributes.CategoryId);

			queryBuilder += "      ,"   + Column("t", CorporateEntities.ShareTransaction, ShareTransactionAttributes.TransfertNumber) + As(ShareTransfertReportAttributes.Number);
			queryBuilder += "      ,"   + Column("t", CorporateEntities.ShareTransaction, ShareTransactionAttributes.Date) + As(ShareTransfertReportAttributes.Date);
			queryBuilder += "      ,"   + Column("t", CorporateEntities.ShareTransaction, ShareTransactionAttributes.CreditedQuantity) + As(ShareTransfertReportAttributes.NumberOfShares);

			// Each helper returns a full select expression that carries its own alias. Any
			// trailing semicolon is already stripped, so the fragment can be embedded after the
			// comma.
			queryBuilder += "      ,"   + BuildTransferorQuery();
			queryBuilder += "      ,"   + BuildAssigneeQuery();
			queryBuilder += "      ,"   + BuildCanceledCertificateQuery();
			queryBuilder += "      ,"   + BuildIssuedCertificateQuery();

			// This column reads the cop alias, which exists only when the joins below are added,
			// so both checks of the flag must stay in step.
			if (!m_OptGroupCanceled)
			{
				queryBuilder += "      ,"   + Column("cop", CorporateEntities.CertificateOperation, CertificateOperationAttributes.Quantity) + As(ShareTransfertReportAttributes.CanceledQuantity);
			}

			// The category is reached through the credit account, so the category shown is that of
			// the receiving account.
			queryBuilder += "FROM " + TableName(CorporateEntities.ShareTransaction) + " t";
			queryBuilder += "JOIN " + TableName(CorporateEntities.ShareAccount) + " ac";
			queryBuilder += "   ON " + Column("ac", CorporateEntities.ShareAccount, StandardAttributes.Id);
			queryBuilder += "       = " + Column("t", CorporateEntities.ShareTransaction, ShareTransactionAttributes.CreditAccountId);
			queryBuilder += "JOIN " + TableName(CorporateEntities.ShareCategory) + " c";
			queryBuilder += "   ON " + Column("c", CorporateEntities.ShareCategory, StandardAttributes.Id);
			queryBuilder += "       = " + Column("ac", CorporateEntities.ShareAccount, ShareAccountAttributes.ShareCategoryId);
			if (!m_OptGroupCanceled)
			{
				// These are inner joins, so in this mode a transaction with no certificate
				// operation drops out of the report entirely.
				queryBuilder += "JOIN " + TableName(CorporateEntities.CertificateOperation) + " cop";
				queryBuilder += "   ON " + Column("t", CorporateEntities.ShareTransaction, StandardAttributes.Id);
				queryBuilder += "       = " + Column("cop", CorporateEntities.CertificateOperation, CertificateOperationAttributes.TransactionId);
				queryBuilder += "JOIN " + TableName(CorporateEntities.ShareCertificate) + " canc";
				queryBuilder += "   ON " + Column("canc", CorporateEntities.ShareCertificate, StandardAttributes.Id);
				queryBuilder += "       = " + Column("cop", CorporateEntities.CertificateOperation, CertificateOperationAttributes.CertificateId);
			}

			queryBuilder += "WHERE";
			queryBuilder += "       " + Column("t", CorporateEntities.ShareTransaction, ShareTransactionAttributes.CorporationId);
			// The corporation id and the date go through FormatParam, while the operation bounds
			// below are written into the text as integer literals.
			queryBuilder += "       = " + queryBuilder.FormatParam(m_corpoId);
			queryBuilder += "   AND " + Column("t", CorporateEntities.ShareTransaction, ShareTransactionAttributes.Date);
			// Strict less-than, so a transaction dated exactly on the report date is excluded.
			queryBuilder += "       < " + queryBuilder.FormatParam(m_reportDate);
			queryBuilder += "   AND " + Column("t", CorporateEntities.ShareTransaction, ShareTransactionAttributes.Operation);
			// Relies on the enum values from Transfert to ChangeRegisteredHolder being contiguous; an
			// operation added between them in the enum would be picked up too.
			queryBuilder += "       >= " + ((int)ShareOperations.Transfert).ToString();
			queryBuilder += "   AND " + Column("t", CorporateEntities.ShareTransaction, ShareTransactionAttributes.Operation);
			queryBuilder += "       <= " + ((int)ShareOperations.ChangeRegisteredHolder).ToString();
			queryBuilder += "   AND " + Column("t", CorporateEntities.ShareTransaction, TrackingAttributes.Deleted);
			// Transactions whose deleted flag is set are excluded by requiring that flag to be
			// false.
			queryBuilder += "   = " + queryBuilder.FormatParam(false);

			// Caller criteria are rendered against this collector and wrapped in parentheses, so
			// an OR inside them cannot widen the fixed conditions. Null or empty criteria add
			// nothing.
			if ((criteria != null) && !criteria.IsEmpty)
			{
				queryBuilder += "AND ";
				queryBuilder += "(" + criteria.ToString(this) + ")";
			}

			// Sorting uses the report aliases for category, number and date, then the transaction
			// id as the final tiebreaker.
			queryBuilder += "ORDER BY " + Column(ShareTransfertReportAttributes.Category)
				+ ", " + Column(ShareTransfertReportAttributes.Number);
			queryBuilder += "         ," + Column(ShareTransfertReportAttributes.Date)
				+ ", " + Column("t", CorporateEntities.ShareTransaction, StandardAttributes.Id);

			return queryBuilder;
		}

		/// <summary>
		/// Builds the query which get name (physical or moral) from a transferor.
		/// </summary>
		private string BuildNaturalNameQuery(string physicalTable, string moralTable)
		{
			// Joins first name, last name and moral name with single spaces and trims the outer
			// spaces. Because concat skips nulls, a moral actor named M gives "  M", which trims
			// to "M", and a physical actor F L gives "F L ", which trims to "F L".
			return "trim(both ' ' from concat("
				+ Column(physicalTable, BusinessEntity.PhysicalActor, PhysicalActorAttributes.FirstName)
				+ ",' '," + Column(physicalTable, BusinessEntity.PhysicalActor, PhysicalActorAttributes.LastName) + ",' ',"
				+ Column(moralTable, BusinessEntity.MoralActor, MoralActorAttributes.Name) + "))";
		}

		/// <summary>
		/// Builds the query which get transferor name.
		/// </summary>
		private string BuildTransferorQuery()
		{
			// Correlated subquery keyed on the debit account of the outer transaction t. It goes
			// from account to corporate actor to actor, then left-joins the physical and moral
			// tables so either kind of actor yields a name.
			string query = (Storage.CreateQueryBuilder()
				+ ("(SELECT " + BuildNaturalNameQuery("p", "m"))
				+ ("FROM " + TableName(CorporateEntities.ShareAccount) + " ac2")
				+ ("JOIN " + TableName(CorporateEntities.CorpoActor) + " sh")
				+ ("   ON " + Column("sh", CorporateEntities.CorpoActor, StandardAttributes.Id))
				+ ("    = " + Column("ac2", CorporateEntities.ShareAccount, ShareAccountAttributes.CorpoActorId))
				+ ("JOIN " + TableName(BusinessEntity.Actor) + " a")
				+ ("   ON " + Column("a", BusinessEntity.Actor, StandardAttributes.Id))
				+ ("    = " + Column("sh", CorporateEntities.CorpoActor, CorpoActorAttributes.ActorId))
				+ ("LEFT JOIN " + TableName(BusinessEntity.PhysicalActor) + " p")
				+ ("   ON " + Column("p", BusinessEntity.Actor, StandardAttributes.Id))
				+ ("       = " + Column("sh", CorporateEntities.CorpoActor, CorpoActorAttributes.ActorId))
				+ ("LEFT JOIN " + TableName(BusinessEntity.MoralActor) + " m")
				+ ("   ON " + Column("m", BusinessEntity.Actor, StandardAttributes.Id))
				+ ("       = " + Column("sh", CorporateEntities.CorpoActor, CorpoActorAttributes.ActorId))
				+ ("WHERE " + Column("ac2", CorporateEntities.ShareAccount, StandardAttributes.Id))
				+ ("             = " + Column("t", CorporateEntities.ShareTransaction, ShareTransactionAttributes.DebitAccountId))
				+ (")" + As(ShareTransfertReportAttributes.Transferor))).CommandText.TrimEnd(';');

			return query;
		}

		/// <summary>
		/// Builds the query which get name (physical or moral) from an assignee.
		/// </summary>
		private string BuildAssigneeQuery()
		{
			// Same shape as the transferor subquery, but keyed on the credit account, so it names
			// the holder who receives the shares.
			string query = (Storage.CreateQueryBuilder()
				+ ("(SELECT " + BuildNaturalNameQuery("p", "m"))
				+ ("FROM " + TableName(CorporateEntities.ShareAccount) + " ac2")
				+ ("JOIN " + TableName(CorporateEntities.CorpoActor) + " sh")
				+ ("   ON " + Column("sh", CorporateEntities.CorpoActor, StandardAttributes.Id))
				+ ("    = " + Column("ac2", CorporateEntities.ShareAccount, ShareAccountAttributes.CorpoActorId))
				+ ("JOIN " + TableName(BusinessEntity.Actor) + " a")
				+ ("   ON " + Column("a", BusinessEntity.Actor, StandardAttributes.Id))
				+ ("    = " + Column("sh", CorporateEntities.CorpoActor, CorpoActorAttributes.ActorId))
				+ ("LEFT JOIN " + TableName(BusinessEntity.PhysicalActor) + " p")
				+ ("   ON " + Column("p", BusinessEntity.Actor, StandardAttributes.Id))
				+ ("       = " + Column("sh", CorporateEntities.CorpoActor, CorpoActorAttributes.ActorId))
				+ ("LEFT JOIN " + TableName(BusinessEntity.MoralActor) + " m")
				+ ("   ON " + Column("m", BusinessEntity.Actor, StandardAttributes.Id))
				+ ("       = " + Column("sh", CorporateEntities.CorpoActor, CorpoActorAttributes.ActorId))
				+ ("WHERE " + Column("ac2", CorporateEntities.ShareAccount, StandardAttributes.Id))
				+ ("             = " + Column("t", CorporateEntities.ShareTransaction, ShareTransactionAttributes.CreditAccountId))
				+ (")" + As(ShareTransfertReportAttributes.Assignee))).CommandText.TrimEnd(';');

			return query;
		}

		/// <summary>
		/// Builds the query which gets concatenated canceled shares.
		/// </summary>
		private string BuildCanceledCertificateQuery()
		{
			QueryBuilder queryBuilder = Storage.CreateQueryBuilder();

			// Grouped mode aggregates every certificate whose canceled-from id is this transaction
			// into one string such as "12, 15". With no such certificate, array_agg yields null,
			// and so does the string.
			if (m_OptGroupCanceled)
			{
				queryBuilder += "(SELECT array_to_string(array_agg(" + Column("cert", CorporateEntities.ShareCertificate,
					ShareCertificateAttributes.Number) + "), ', ')";
				queryBuilder += "FROM " + TableName(CorporateEntities.ShareCertificate) + " cert";
				queryBuilder += "WHERE " + Column("cert", CorporateEntities.ShareCertificate,
					ShareCertificateAttributes.CanceledFromId);
				queryBuilder += "       = " + Column("t", CorporateEntities.ShareTransaction, StandardAttributes.Id);
				queryBuilder += ")" + As(ShareTransfertReportAttributes.CanceledCertificate);
			}
			else
			{
				// Ungrouped mode reads the number straight from the canc alias joined in the main
				// query.
				queryBuilder += Column("canc", CorporateEntities.ShareCertificate,
					ShareCertificateAttributes.Number) + As(ShareTransfertReportAttributes.CanceledCertificate);
			}

			// Any trailing semicolon is trimmed so the fragment fits inside the outer select list.
			return queryBuilder.CommandText.TrimEnd(';');
		}

		/// <summary>
		/// Builds the query which gets concatenated issued shares.
		/// </summary>
		private string BuildIssuedCertificateQuery()
		{
			// This is a scalar subquery with no aggregation, so the database accepts it only while
			// at most one certificate is issued from the transaction. When none is issued, it
			// yields null.
			string query = (Storage.CreateQueryBuilder()
				+ ("(SELECT " + Column("cert", CorporateEntities.ShareCertificate, ShareCertificateAttributes.Number))
				+ ("FROM " + TableName(CorporateEntities.ShareCertificate) + " cert")
				+ ("WHERE " + Column("cert", CorporateEntities.ShareCertificate, ShareCertificateAttributes.IssuedFromId))
				+ ("       = " + Column("t", CorporateEntities.ShareTransaction, StandardAttributes.Id))
				+ (")" + As(ShareTransfertReportAttributes.IssuedCertificate))).CommandText.TrimEnd(';');

			return query;
		}
	}
}
