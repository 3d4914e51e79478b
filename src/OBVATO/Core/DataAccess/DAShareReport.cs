/*
 * Produces the share register rows for one corporation. BuildLoadQuery assembles a single SQL
 * select over share transactions and joins each one to its accounts, categories, holders and
 * issued certificates. Most columns are correlated scalar subqueries built by the private Build
 * helpers: address, category label, description, certificates, signed share count and running
 * balance. Every helper except BuildNaturalNameQuery refers to the outer aliases t, ac, c, sh, a
 * or cert, so its text only works inside the query BuildLoadQuery builds. The constructor fixes
 * the corporation, the exclusive report date and the language of country names, and these values
 * are read while the text is built. After the query runs, ReadRecord processes each record and
 * splits the signed share count into separate positive and negative columns.
 */
using System;
using System.Data;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Corporate.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Builds and reads the share register rows for one corporation, listing transactions before
    /// the report date with each holder's address, share movement and running balance.
    /// </summary>
    internal class DAShareReport: DataAccessCollector
    {
        /// <summary>
        /// Compared with each transaction's corporation id, so only that corporation's transactions
        /// are listed. Accounts, holders and the balance subquery are not filtered by it
        /// separately.
        /// </summary>
        private int m_corpoId;
        /// <summary>
        /// Exclusive upper bound on transaction dates, and also the date at which a holder's
        /// address must be in force; BuildLoadQuery and BuildAddressQuery hold the exact
        /// comparisons.
        /// </summary>
        private DateTime m_reportDate;
        /// <summary>
        /// Language code matched against the system strings that hold country names in addresses;
        /// the operation descriptions come from CoreStrings and do not use it.
        /// </summary>
        private string m_language;
        /// <summary>
        /// Chooses between the aggregated canceled-certificate subquery (true) and a
        /// per-certificate join (false). Both sides must agree: BuildLoadQuery adds the canc join,
        /// and BuildCanceledCertificateQuery reads canc, only when this is false.
        /// </summary>
        private bool m_OptGroupCanceled;
        
        /// <summary>
        /// Only stores the arguments; no SQL is built or run here, and the stored values are read
        /// when BuildLoadQuery assembles its text.
        /// </summary>
        public DAShareReport(DbStorage storage, int corporationId, DateTime reportDate, string language):
            base(storage, "shr", typeof(ShareReportAttributes))
        {
            m_corpoId   = corporationId;
            m_reportDate = reportDate;
            m_language = language;
            // Always true, so the aggregated canceled-certificate column is used and the extra
            // canc join in BuildLoadQuery is never added.
            m_OptGroupCanceled = true;
        }

        /// <summary>
        /// Yields one row per transaction, per account side it touches and per certificate it
        /// issued, filtered to the corporation and the report date, and sorted so rows group by
        /// category and holder. Each column is either a plain column or a scalar subquery from a
        /// Build helper, and those subqueries refer to the aliases declared in the FROM and JOIN
        /// clauses here, so renaming an alias means changing the helpers too.
        /// </summary>
        public override QueryBuilder BuildLoadQuery(ICriteria criteria, SortDescriptor sortDescriptor, int offset = 0, int limit = 0)
        {
            QueryBuilder qb = Storage.CreateQueryBuilder();
            
            // Because of the account and certificate joins, this Id repeats: a transfer yields at
            // least two rows with the same transaction id, so the Id is not a unique row key.
            qb += "SELECT " + Column("t", CorporateEntities.ShareTransaction, StandardAttributes.Id) + As(StandardAttributes.Id);
            qb += "      ," + Column("a", BusinessEntity.Actor, StandardAttributes.Id) + As(ShareReportAttributes.PER_Id);
            // The unformatted full name is what holders are sorted by, while the Name column below
            // is the display form.
            qb += "      ," + Column("a", BusinessEntity.Actor, ActorAttributes.FullName) + As(ShareReportAttributes.OrderedName);
            // The display name is rebuilt from the physical and moral actor tables; concat never
            // yields null, so a holder found in neither table gets an empty string.
            qb += "      ," + BuildNaturalNameQuery("p", "m") + As(ShareReportAttributes.Name);
            qb += "      ," + BuildAddressQuery();
            // Category columns come from the account on this row, so the two rows of a conversion
            // between accounts of different categories carry different category ids.
            qb += "      ," + Column("c", CorporateEntities.ShareCategory, StandardAttributes.Id) + As(ShareReportAttributes.CategoryId);
            qb += "      ," + BuildCategoryNameQuery();
            qb += "      ," + Column("c", CorporateEntities.ShareCategory, ShareCategoryAttributes.Series) + As(ShareReportAttributes.Series);
            qb += "      ," + Column("t", CorporateEntities.ShareTransaction, ShareTransactionAttributes.Date) + As(ShareReportAttributes.Date);
            qb += "      ," + BuildDetailsQuery();
            qb += "      ," + Column("t", CorporateEntities.ShareTransaction, ShareTransactionAttributes.TransfertNumber) + As(ShareReportAttributes.TransfertNumber);
            qb += "      ," + BuildCertificateQuery();
            qb += "      ," + Column("t", CorporateEntities.ShareTransaction, ShareTransactionAttributes.ConsiderationPerShare) + As(ShareReportAttributes.ConsiderationPerShare);
            qb += "      ," + Column("t", CorporateEntities.ShareTransaction, ShareTransactionAttributes.TotalConsideration) + As(ShareReportAttributes.ConsiderationTotal);
            qb += "      ," + BuildNumberOfShareQuery();
            qb += "      ," + BuildBalanceQuery();
            qb += "      ," + Column("t", CorporateEntities.ShareTransaction, ShareTransactionAttributes.TotalPaid) + As(ShareReportAttributes.PaidTotal);
            qb += "      ," + Column("t", CorporateEntities.ShareTransaction, ShareTransactionAttributes.LinkedTransactionId) + As(ShareReportAttributes.LinkedTransactionId);
            qb += "      ," + Column("it", IndexedDataEntity.ShareTransaction, IndexedShareTransactionAttributes.TotalAmountDue) + As(ShareReportAttributes.DueTotal);
            qb += "      ," + Column("t", CorporateEntities.ShareTransaction, ShareTransactionAttributes.Note) + As(ShareReportAttributes.Note);
            qb += "      ," + Column("t", CorporateEntities.ShareTransaction, ShareTransactionAttributes.Detail) + As(ShareReportAttributes.CustomDetails);
            // Raw operation code; Details, the share count, the balance and the category label all
            // branch on this same value.
            qb += "      ," + Column("t", CorporateEntities.ShareTransaction, ShareTransactionAttributes.Operation) + As(ShareReportAttributes.Type);
            qb += "      ," + BuildCanceledCertificateQuery();
            qb += "FROM "  + TableName(CorporateEntities.ShareTransaction) + " t";
            // A LEFT JOIN keeps transactions that have no indexed row; their amount due is then
            // null.
            qb += "LEFT JOIN " + TableName(IndexedDataEntity.ShareTransaction) + " it";
            qb += "   ON " + Column("it", IndexedDataEntity.ShareTransaction, StandardAttributes.Id);
            qb += "       = " + Column("t", CorporateEntities.ShareTransaction, StandardAttributes.Id);
            // A transaction with several issued certificates repeats its row once per certificate.
            qb += "LEFT JOIN " + TableName(CorporateEntities.ShareCertificate) + " cert";
            qb += "   ON " + Column("cert", CorporateEntities.ShareCertificate, ShareCertificateAttributes.IssuedFromId);
            qb += "       = " + Column("t", CorporateEntities.ShareTransaction, StandardAttributes.Id);
            // A transaction whose credit and debit accounts are the same matches one account row,
            // not two. When neither id finds an account, a row with ac null remains, every side
            // test in the CASE expressions fails, and the WHERE clause keeps that row only for
            // capital increase and decrease.
            qb += "LEFT JOIN " + TableName(CorporateEntities.ShareAccount) + " ac";
            qb += "   ON " + Column("ac", CorporateEntities.ShareAccount, StandardAttributes.Id);
            // The OR join yields one row per side of a transaction: a transfer produces a
            // credit-side row and a debit-side row, and the CASE expressions below tell them apart
            // by comparing ac.Id with the credit or debit account id.
            qb += "       = " + Column("t", CorporateEntities.ShareTransaction, ShareTransactionAttributes.CreditAccountId);
            qb += "   OR " + Column("ac", CorporateEntities.ShareAccount, StandardAttributes.Id);
            qb += "       = " + Column("t", CorporateEntities.ShareTransaction, ShareTransactionAttributes.DebitAccountId);
            // Joined through the account rather than the transaction, so each side shows the
            // category of its own account.
            qb += "LEFT JOIN " + TableName(CorporateEntities.ShareCategory) + " c";
            qb += "   ON " + Column("c", CorporateEntities.ShareCategory, StandardAttributes.Id);
            qb += "       = " + Column("ac", CorporateEntities.ShareAccount, ShareAccountAttributes.ShareCategoryId);
            // sh, a, p and m describe the holder of this row's account. All are LEFT JOINs, so an
            // account without a holder still reaches the WHERE clause, which then filters on sh.
            qb += "LEFT JOIN " + TableName(CorporateEntities.CorpoActor) + " sh";
            qb += "   ON " + Column("sh", CorporateEntities.CorpoActor, StandardAttributes.Id);
            qb += "       = " + Column("ac", CorporateEntities.ShareAccount, ShareAccountAttributes.CorpoActorId);
            qb += "LEFT JOIN " + TableName(BusinessEntity.Actor) + " a";
            qb += "   ON " + Column("a", BusinessEntity.Actor, StandardAttributes.Id);
            qb += "       = " + Column("sh", CorporateEntities.CorpoActor, CorpoActorAttributes.ActorId);
            // Both p and m are matched on the holder's actor id, so BuildNaturalNameQuery can read
            // whichever table has a row for that actor.
            qb += "LEFT JOIN " + TableName(BusinessEntity.PhysicalActor) + " p";
            qb += "   ON " + Column("p", BusinessEntity.Actor, StandardAttributes.Id);
            qb += "       = " + Column("sh", CorporateEntities.CorpoActor, CorpoActorAttributes.ActorId);
            qb += "LEFT JOIN " + TableName( BusinessEntity.MoralActor) + " m";
            qb += "   ON " + Column("m", BusinessEntity.Actor, StandardAttributes.Id);
            qb += "       = " + Column("sh", CorporateEntities.CorpoActor, CorpoActorAttributes.ActorId);
            // m_OptGroupCanceled is set to true in the constructor, so this inner join is skipped
            // and canceled certificates are aggregated per row instead. When the join is used, it
            // emits one row per canceled certificate and drops transactions that have none.
            if (!m_OptGroupCanceled)
            {
                qb += "JOIN " + TableName(CorporateEntities.ShareCertificate) + " canc";
                qb += "   ON " + Column("t", CorporateEntities.ShareTransaction, StandardAttributes.Id);
                qb += "       = " + Column("canc", CorporateEntities.ShareCertificate, ShareCertificateAttributes.CanceledFromId);
            }
            qb += "WHERE";
            // Rows without a holder are dropped, except capital increase and decrease, which have
            // no holder and still belong on the report.
            qb += "   (" + Column("sh", CorporateEntities.CorpoActor, CorpoActorAttributes.ActorId) + " IS NOT NULL OR ";
            // Operation codes are inlined as integer literals taken from the ShareOperations enum,
            // so renumbering the enum changes which stored rows match here and in every helper.
            qb += Column("t", CorporateEntities.ShareTransaction, ShareTransactionAttributes.Operation) + " = " + ((int)ShareOperations.CapitalActionIncrease).ToString() + " OR ";
            qb += Column("t", CorporateEntities.ShareTransaction, ShareTransactionAttributes.Operation) + " = " + ((int)ShareOperations.CapitalActionDecrease).ToString();
            // The closing parenthesis ends the holder-or-capital test before the corporation
            // filter is ANDed on, so that OR does not widen the remaining conditions.
            qb += ")  AND " + Column("t", CorporateEntities.ShareTransaction, ShareTransactionAttributes.CorporationId);
            qb += "       = " + qb.FormatParam(m_corpoId);
            qb += " AND " + Column("t", CorporateEntities.ShareTransaction, ShareTransactionAttributes.Operation);
            // Series nominal value changes are not listed at all. The running balance subquery
            // does not apply this exclusion, so such a transaction still counts there unless its
            // code is at or above StockBalance.
            qb += "  != " + ((int)ShareOperations.ChangeNominalValueOfSeries).ToString();
            // The report date is exclusive: transactions dated on the report date itself are left
            // out. The address lifetime tests in BuildAddressQuery use the same boundary.
            qb += "   AND " + Column("t", CorporateEntities.ShareTransaction, ShareTransactionAttributes.Date);
            qb += "       < " + qb.FormatParam(m_reportDate);
            // Soft-deleted transactions are dropped through their Deleted flag; the balance
            // subquery applies the same flag to the transactions it sums.
            qb += "   AND " + Column("t", CorporateEntities.ShareTransaction, TrackingAttributes.Deleted);
            qb += "   = " + qb.FormatParam(false);
            // Caller criteria are appended inside parentheses so that any OR they contain cannot
            // loosen the fixed filters above.
            if (criteria != null && !criteria.IsEmpty)
            {
                qb += "AND ";
                qb += "(" + criteria.ToString(this) + ")";
            }
            // Rows are grouped by category, then by holder, then in chronological order. Ids
            // follow each name as a tie-breaker, so equal names still stay grouped and the order
            // is deterministic.
            qb += "ORDER BY " + Column("c", CorporateEntities.ShareCategory, ShareCategoryAttributes.CategoryName) + ", " + Column("c", CorporateEntities.ShareCategory, StandardAttributes.Id);
            // OrderedName is the select alias of the actor's full name, so it is referenced by
            // alias here.
            qb += "         ," + Column(ShareReportAttributes.OrderedName) + ", " + Column("a", BusinessEntity.Actor, StandardAttributes.Id);
            qb += "         ," + Column("t", CorporateEntities.ShareTransaction, ShareTransactionAttributes.Date) + ", " + Column("t", CorporateEntities.ShareTransaction, StandardAttributes.Id);
            return qb;
        }
        
        internal override void ReadRecord(IDataRecord record, StorageAttributesMapper attributeMappings, JCAttributeCollection attributes)
        {
            // The split below reads attributes[NumberOfShare], so the base mapping of the record
            // into attributes has to run first.
            base.ReadRecord(record, attributeMappings, attributes);
            // The signed share count is split into two unsigned columns: -30 sets NumberOfShareNeg
            // to 30, and 30 sets NumberOfSharePos to 30. Zero goes to the positive column. A
            // non-decimal or null value leaves both columns unset.
            if (attributes[ShareReportAttributes.NumberOfShare] != null && attributes[ShareReportAttributes.NumberOfShare] is decimal)
            {
                decimal numberOfShare = (decimal)attributes[ShareReportAttributes.NumberOfShare];
                if (numberOfShare < 0)
                {
                    // Only the magnitude is stored; NumberOfShare itself keeps its sign and is not
                    // cleared, so afterwards the signed value and one split value are both
                    // present.
                    attributes[ShareReportAttributes.NumberOfShareNeg] = -numberOfShare;
                }
                else
                {
                    attributes[ShareReportAttributes.NumberOfSharePos] =  numberOfShare;
                }
                
            }
        }
        
        /// <summary>
        /// Takes the physical and moral aliases as arguments so the same expression serves the
        /// outer select (p, m) and the from/to subqueries (p2, m2).
        /// </summary>
        private string BuildNaturalNameQuery(string physicalTable, string moralTable)
        {
            // First name, last name and moral name are all concatenated, because an actor matches
            // only one of the physical or moral tables and concat treats the missing ones as
            // empty. Trim removes the spaces left over; for a moral actor, for example, it removes
            // the two leading spaces.
            return "trim(both ' ' from concat("
                + Column(physicalTable, BusinessEntity.PhysicalActor, PhysicalActorAttributes.FirstName) + ",' ',"
                + Column(physicalTable, BusinessEntity.PhysicalActor, PhysicalActorAttributes.LastName) + ",' ',"
                + Column(moralTable, BusinessEntity.MoralActor, MoralActorAttributes.Name) + "))";
        }
        
        /// <summary>
        /// Returns a correlated scalar subquery that picks the holder's address in force at the
        /// report date and formats it as multi-line text. It reads the outer sh and a aliases, so
        /// it only works inside BuildLoadQuery's select. With no qualifying address, the column is
        /// null.
        /// </summary>
        private string BuildAddressQuery()
        {
            QueryBuilder qb = Storage.CreateQueryBuilder();
            qb += "(SELECT ";
            // Canadian North American addresses leave out the country line; other North American
            // addresses append the localized country name. Everything else is treated as
            // international, where the second line is optional, and coalesce keeps a null Line2
            // from nulling the whole string.
            qb += "       CASE WHEN " + Column("ad", BusinessEntity.Address, AddressAttributes.Format) + "=" + qb.FormatParam("northamerica");
            qb += "                AND " + Column("cn", BusinessEntity.Country, TerritoryAttributes.Abbreviation ) + "=" + qb.FormatParam("CA");
            qb += "            THEN";
            // In SQL, || propagates null, so in both North American branches a null civic address,
            // city, division abbreviation or postal code makes the whole address null; only Line2
            // in the international branch is guarded. C# resolves the escapes in ' \r\n', so the
            // SQL literal holds a space followed by real CR and LF characters.
            qb += "                " + Column("nad", BusinessEntity.NorthAmericaAddress, NorthAmericaAddressAttributes.CivicAddress );
            qb += "             || ' \r\n' || " + Column("nad", BusinessEntity.NorthAmericaAddress, NorthAmericaAddressAttributes.City );
            qb += "             || ' ' || " + Column("di", BusinessEntity.Division, TerritoryAttributes.Abbreviation );
            qb += "             || '   ' || " + Column("nad", BusinessEntity.NorthAmericaAddress, NorthAmericaAddressAttributes.PostalCode );
            qb += "            WHEN " + Column("ad", BusinessEntity.Address, AddressAttributes.Format) + "=" + qb.FormatParam("northamerica");
            qb += "            THEN";
            qb += "                " + Column("nad", BusinessEntity.NorthAmericaAddress, NorthAmericaAddressAttributes.CivicAddress );
            qb += "             || ' \r\n' || " + Column("nad", BusinessEntity.NorthAmericaAddress, NorthAmericaAddressAttributes.City );
            qb += "             || ' ' || " + Column("di", BusinessEntity.Division, TerritoryAttributes.Abbreviation );
            qb += "             || '   ' || " + Column("nad", BusinessEntity.NorthAmericaAddress, NorthAmericaAddressAttributes.PostalCode );
            // The country name comes from scn, the system string joined for m_language, so it
            // appears only on non-Canadian North American and international addresses.
            qb += "             || ' \r\n' || " + Column ("scn", ListEntity.SystemString, SystemStringAttributes.Value);
            qb += "            ELSE";
            qb += "                " + Column("iad", BusinessEntity.InternationalAddress, InternationalAddressAttributes.Line1);
            qb += "             || coalesce(' \r\n' || " + Column("iad", BusinessEntity.InternationalAddress, InternationalAddressAttributes.Line2)+ ", '')";
            qb += "             || ' \r\n' || " + Column ("scn", ListEntity.SystemString, SystemStringAttributes.Value);
            qb += "            END";
            qb += "       FROM " + TableName(BusinessEntity.Address) + " ad";
            // The FULL JOINs let one subquery read both the North American and the international
            // detail tables. The inner join to the country on ad.CountryId and the WHERE on ad
            // drop every row without an address record, so in effect these act as left joins from
            // ad.
            qb += "       FULL JOIN " + TableName(BusinessEntity.NorthAmericaAddress) + " nad";
            qb += "               ON " + Column("nad", BusinessEntity.Address, StandardAttributes.Id);
            qb += "                  = " + Column("ad", BusinessEntity.Address, StandardAttributes.Id);
            qb += "       FULL JOIN " + TableName(BusinessEntity.InternationalAddress) + " iad";
            qb += "               ON " + Column("iad", BusinessEntity.Address, StandardAttributes.Id);
            qb += "                  = " + Column("ad", BusinessEntity.Address, StandardAttributes.Id);
            // The division is reached only through the North American detail row, so international
            // addresses have a null division, which their ELSE branch never reads.
            qb += "       FULL JOIN " + TableName(BusinessEntity.Division) + " di";
            qb += "               ON " + Column("di", BusinessEntity.Division, StandardAttributes.Id);
            qb += "                  = " + Column("nad", BusinessEntity.NorthAmericaAddress, NorthAmericaAddressAttributes.DivisionId);  
            // These are inner joins, so an address whose country has no name string in m_language
            // yields no row, and the Address column becomes null.
            qb += "       JOIN " + TableName(BusinessEntity.Country) + " cn";
            qb += "               ON " + Column("cn", BusinessEntity.Country, StandardAttributes.Id);
            qb += "                  = " + Column("ad", BusinessEntity.Address, AddressAttributes.CountryId);
            qb += "       JOIN " + TableName(ListEntity.SystemString) + " scn";
            qb += "               ON " + Column("scn", ListEntity.SystemString, SystemStringAttributes.StringId);
            qb += "                  = " + Column("cn", BusinessEntity.Country, TerritoryAttributes.Name);
            qb += "               AND " + Column("scn", ListEntity.SystemString, SystemStringAttributes.Type);
            qb += "                  = " + qb.FormatParam("country_name");
            qb += "               AND " + Column("scn", ListEntity.SystemString, SystemStringAttributes.Language);
            qb += "                  = " + qb.FormatParam(m_language);
            // Moral actors may use any address type; for other actors only types -1 and -2
            // qualify. The address must be valid at the report date.
            qb += "       WHERE " + Column("ad", BusinessEntity.Address, AddressAttributes.ActorId);
            // Correlates with the outer query's holder; the actor-type test below reads the outer
            // a alias in the same way.
            qb += "             = " + Column("sh", CorporateEntities.CorpoActor, CorpoActorAttributes.ActorId);
            qb += "             AND (";
            qb += "                  " + Column("a", BusinessEntity.Actor, ActorAttributes.Type) + " = 'moral' ";
            qb += "                  OR " + Column("ad", BusinessEntity.Address, AddressAttributes.Type) + " = -1";
            qb += "                  OR " + Column("ad", BusinessEntity.Address, AddressAttributes.Type) + " = -2";
            qb += "                 )";
            qb += "             AND (";
            // Start is exclusive and End inclusive against the report date. An address starting on
            // the report date does not qualify, while one ending on it still does. A null bound
            // counts as open.
            qb += "             " + Column("ad", BusinessEntity.Address, LifetimeAttributes.Start) + " is NULL OR ";
            qb += "             " + Column("ad", BusinessEntity.Address, LifetimeAttributes.Start) + " < " + qb.FormatParam(m_reportDate);
            qb += "                 )";
            qb += "             AND (";
            qb += "             " + Column("ad", BusinessEntity.Address, LifetimeAttributes.End) + " is NULL OR ";
            qb += "             " + Column("ad", BusinessEntity.Address, LifetimeAttributes.End) + " >= " + qb.FormatParam(m_reportDate);
            qb += "                 )";
            qb += "             AND " + Column("ad", BusinessEntity.Address, TrackingAttributes.Deleted);
            qb += "             = " + qb.FormatParam(false);
            // When several addresses qualify, the lowest rank wins, and within a rank the earliest
            // start date. LIMIT 1 keeps the scalar subquery to a single value.
            qb += "       ORDER BY " + Column("ad", BusinessEntity.Address, RankAttributes.Rank) + ", " + Column("ad", BusinessEntity.Address, LifetimeAttributes.Start);
            qb += "       LIMIT 1";
            qb += ")" + As(ShareReportAttributes.Address);
            // The trailing semicolon that the builder may add is stripped so the text can be
            // embedded as a subexpression in the outer select. The other Build helpers do the
            // same.
            return qb.CommandText.TrimEnd(new char[]{';'});
        }
        
        /// <summary>
        /// Builds the category label. The credit side shows the name as is and the debit side wraps
        /// it in parentheses, so a category named A reads A on the receiving row and (A) on the
        /// giving row. A capital decrease never gets the plain form and a capital increase never
        /// gets the bracketed one; a row matching neither branch gets null. When the credit and
        /// debit accounts are equal, the first branch wins.
        /// </summary>
        private string BuildCategoryNameQuery()
        {
            QueryBuilder qb = Storage.CreateQueryBuilder();
            qb += "(SELECT " +
                      "       CASE WHEN " + Column("ac", CorporateEntities.ShareAccount, StandardAttributes.Id) +
                      "               = " + Column("t", CorporateEntities.ShareTransaction, ShareTransactionAttributes.CreditAccountId) +
                      "            AND  " + Column("t", CorporateEntities.ShareTransaction, ShareTransactionAttributes.Operation) +
                      "              != " + ((int)ShareOperations.CapitalActionDecrease).ToString() +
                      "           THEN " + Column("c", CorporateEntities.ShareCategory, ShareCategoryAttributes.CategoryName) +
                      "           WHEN " + Column("ac", CorporateEntities.ShareAccount, StandardAttributes.Id) +
                      "               = " + Column("t", CorporateEntities.ShareTransaction, ShareTransactionAttributes.DebitAccountId) +
                      "            AND  " + Column("t", CorporateEntities.ShareTransaction, ShareTransactionAttributes.Operation) +
                      "              != " + ((int)ShareOperations.CapitalActionIncrease).ToString() +
                      "           THEN '(' || " + Column("c", CorporateEntities.ShareCategory, ShareCategoryAttributes.CategoryName) + " || ')'" +
                      "       END" +
                      ")" + As(ShareReportAttributes.Category);
            
            return qb.CommandText.TrimEnd(new char[]{';'});
        }
        
        /// <summary>
        /// Builds the Details text from the operation code and, for two-sided operations, from
        /// whether this row's account is the credit or the debit account. For a transfer from
        /// holder X to holder Y, Y's row reads the transfer text, the from text and X, while X's
        /// row reads the transfer text, the to text and Y.
        /// </summary>
        private string BuildDetailsQuery()
        {
            QueryBuilder qb = Storage.CreateQueryBuilder();
            qb += "(SELECT ";
            // Operations that have two sides pick their wording by which account this row belongs
            // to. The credit side names where the shares came from and the debit side names where
            // they went. An operation listed in neither form gives a null description.
            qb += "       CASE WHEN " + Column("t", CorporateEntities.ShareTransaction, ShareTransactionAttributes.Operation);
            qb += "                   = " + ((int)ShareOperations.Emission).ToString();
            qb += "           THEN " + qb.FormatParam(CoreStrings.ShareOperationsEmission);
            qb += "           WHEN " + Column("t", CorporateEntities.ShareTransaction, ShareTransactionAttributes.Operation);
            qb += "                   = " + ((int)ShareOperations.Allocation).ToString();
            qb += "           THEN " + qb.FormatParam(CoreStrings.ShareOperationsAllocation);
            qb += "           WHEN " + Column("t", CorporateEntities.ShareTransaction, ShareTransactionAttributes.Operation);
            qb += "                   = " + ((int)ShareOperations.BalanceInitialization).ToString();
            qb += "           THEN " + qb.FormatParam(CoreStrings.ShareOperationsBalanceInitialization);
            qb += "           WHEN " + Column("t", CorporateEntities.ShareTransaction, ShareTransactionAttributes.Operation);
            qb += "                   = " + ((int)ShareOperations.Rolling).ToString();
            qb += "           THEN " + qb.FormatParam(CoreStrings.ShareOperationsRolling);
            qb += "           WHEN " + Column("t", CorporateEntities.ShareTransaction, ShareTransactionAttributes.Operation);
            qb += "                   = " + ((int)ShareOperations.Crystallization).ToString();
            qb += "           THEN " + qb.FormatParam(CoreStrings.ShareOperationsCrystallization);
            qb += "           WHEN " + Column("t", CorporateEntities.ShareTransaction, ShareTransactionAttributes.Operation);
            qb += "                   = " + ((int)ShareOperations.CallForPayment).ToString();
            qb += "           THEN " + qb.FormatParam(CoreStrings.ShareOperationsCallForPayment);
            // Transfer, transmission and change of registered holder append the counterparty
            // holder's name. The credit test comes first, so when both accounts are the same the
            // from wording is used.
            qb += "           WHEN " + Column("t", CorporateEntities.ShareTransaction, ShareTransactionAttributes.Operation);
            qb += "                   = " + ((int)ShareOperations.Transfert).ToString();
            qb += "                   AND " + Column("t", CorporateEntities.ShareTransaction, ShareTransactionAttributes.CreditAccountId);
            qb += "                   = " + Column("ac", CorporateEntities.ShareAccount, StandardAttributes.Id);
            qb += "           THEN " + qb.FormatParam(CoreStrings.ShareOperationsTransfert) + " || ' ' || " + BuildFromQuery();
            qb += "           WHEN " + Column("t", CorporateEntities.ShareTransaction, ShareTransactionAttributes.Operation);
            qb += "                   = " + ((int)ShareOperations.Transfert).ToString();
            qb += "                   AND " + Column("t", CorporateEntities.ShareTransaction, ShareTransactionAttributes.DebitAccountId);
            qb += "                   = " + Column("ac", CorporateEntities.ShareAccount, StandardAttributes.Id);
            qb += "           THEN " + qb.FormatParam(CoreStrings.ShareOperationsTransfert) + " || ' ' || " + BuildToQuery();
            qb += "           WHEN " + Column("t", CorporateEntities.ShareTransaction, ShareTransactionAttributes.Operation);
            qb += "                   = " + ((int)ShareOperations.Transmission).ToString();
            qb += "                   AND " + Column("t", CorporateEntities.ShareTransaction, ShareTransactionAttributes.CreditAccountId);
            qb += "                   = " + Column("ac", CorporateEntities.ShareAccount, StandardAttributes.Id);
            qb += "           THEN " + qb.FormatParam(CoreStrings.ShareOperationsTransmission) + " || ' ' || " + BuildFromQuery();
            qb += "           WHEN " + Column("t", CorporateEntities.ShareTransaction, ShareTransactionAttributes.Operation);
            qb += "                   = " + ((int)ShareOperations.Transmission).ToString();
            qb += "                   AND " + Column("t", CorporateEntities.ShareTransaction, ShareTransactionAttributes.DebitAccountId);
            qb += "                   = " + Column("ac", CorporateEntities.ShareAccount, StandardAttributes.Id);
            qb += "           THEN " + qb.FormatParam(CoreStrings.ShareOperationsTransmission) + " || ' ' || " + BuildToQuery();
            qb += "           WHEN " + Column("t", CorporateEntities.ShareTransaction, ShareTransactionAttributes.Operation);
            qb += "                   = " + ((int)ShareOperations.ChangeRegisteredHolder).ToString();
            qb += "                   AND " + Column("t", CorporateEntities.ShareTransaction, ShareTransactionAttributes.CreditAccountId);
            qb += "                   = " + Column("ac", CorporateEntities.ShareAccount, StandardAttributes.Id);
            qb += "           THEN " + qb.FormatParam(CoreStrings.ShareOperationsChangeRegisteredHolder) + " || ' ' || " + BuildFromQuery();
            qb += "           WHEN " + Column("t", CorporateEntities.ShareTransaction, ShareTransactionAttributes.Operation);
            qb += "                   = " + ((int)ShareOperations.ChangeRegisteredHolder).ToString();
            qb += "                   AND " + Column("t", CorporateEntities.ShareTransaction, ShareTransactionAttributes.DebitAccountId);
            qb += "                   = " + Column("ac", CorporateEntities.ShareAccount, StandardAttributes.Id);
            qb += "           THEN " + qb.FormatParam(CoreStrings.ShareOperationsChangeRegisteredHolder) + " || ' ' || " + BuildToQuery();
            // Conversion, exchange, split, reverse split, modification and redesignation append
            // the counterparty account's category name instead of a holder name.
            qb += "           WHEN " + Column("t", CorporateEntities.ShareTransaction, ShareTransactionAttributes.Operation);
            qb += "                   = " + ((int)ShareOperations.Conversion).ToString();
            qb += "                   AND " + Column("t", CorporateEntities.ShareTransaction, ShareTransactionAttributes.CreditAccountId);
            qb += "                   = " + Column("ac", CorporateEntities.ShareAccount, StandardAttributes.Id);
            qb += "           THEN " + qb.FormatParam(CoreStrings.ShareOperationsConversion) + " || ' ' || " + BuildFromCategoryQuery();
            qb += "           WHEN " + Column("t", CorporateEntities.ShareTransaction, ShareTransactionAttributes.Operation);
            qb += "                   = " + ((int)ShareOperations.Conversion).ToString();
            qb += "                   AND " + Column("t", CorporateEntities.ShareTransaction, ShareTransactionAttributes.DebitAccountId);
            qb += "                   = " + Column("ac", CorporateEntities.ShareAccount, StandardAttributes.Id);
            qb += "           THEN " + qb.FormatParam(CoreStrings.ShareOperationsConversion) + " || ' ' || " + BuildToCategoryQuery();
            qb += "           WHEN " + Column("t", CorporateEntities.ShareTransaction, ShareTransactionAttributes.Operation);
            qb += "                   = " + ((int)ShareOperations.Exchange).ToString();
            qb += "                   AND " + Column("t", CorporateEntities.ShareTransaction, ShareTransactionAttributes.CreditAccountId);
            qb += "                   = " + Column("ac", CorporateEntities.ShareAccount, StandardAttributes.Id);
            qb += "           THEN " + qb.FormatParam(CoreStrings.ShareOperationsExchange) + " || ' ' || " + BuildFromCategoryQuery();
            qb += "           WHEN " + Column("t", CorporateEntities.ShareTransaction, ShareTransactionAttributes.Operation);
            qb += "                   = " + ((int)ShareOperations.Exchange).ToString();
            qb += "                   AND " + Column("t", CorporateEntities.ShareTransaction, ShareTransactionAttributes.DebitAccountId);
            qb += "                   = " + Column("ac", CorporateEntities.ShareAccount, StandardAttributes.Id);
            qb += "           THEN " + qb.FormatParam(CoreStrings.ShareOperationsExchange) + " || ' ' || " + BuildToCategoryQuery();
            qb += "           WHEN " + Column("t", CorporateEntities.ShareTransaction, ShareTransactionAttributes.Operation);
            qb += "                   = " + ((int)ShareOperations.Split).ToString();
            qb += "                   AND " + Column("t", CorporateEntities.ShareTransaction, ShareTransactionAttributes.CreditAccountId);
            qb += "                   = " + Column("ac", CorporateEntities.ShareAccount, StandardAttributes.Id);
            qb += "           THEN " + qb.FormatParam(CoreStrings.ShareOperationsSplit) + " || ' ' || " + BuildFromCategoryQuery();
            qb += "           WHEN " + Column("t", CorporateEntities.ShareTransaction, ShareTransactionAttributes.Operation);
            qb += "                   = " + ((int)ShareOperations.Split).ToString();
            qb += "                   AND " + Column("t", CorporateEntities.ShareTransaction, ShareTransactionAttributes.DebitAccountId);
            qb += "                   = " + Column("ac", CorporateEntities.ShareAccount, StandardAttributes.Id);
            qb += "           THEN " + qb.FormatParam(CoreStrings.ShareOperationsSplit) + " || ' ' || " + BuildToCategoryQuery();
            qb += "           WHEN " + Column("t", CorporateEntities.ShareTransaction, ShareTransactionAttributes.Operation);
            qb += "                   = " + ((int)ShareOperations.ReverseSplit).ToString();
            qb += "                   AND " + Column("t", CorporateEntities.ShareTransaction, ShareTransactionAttributes.CreditAccountId);
            qb += "                   = " + Column("ac", CorporateEntities.ShareAccount, StandardAttributes.Id);
            qb += "           THEN " + qb.FormatParam(CoreStrings.ShareOperationsReverseSplit) + " || ' ' || " + BuildFromCategoryQuery();
            qb += "           WHEN " + Column("t", CorporateEntities.ShareTransaction, ShareTransactionAttributes.Operation);
            qb += "                   = " + ((int)ShareOperations.ReverseSplit).ToString();
            qb += "                   AND " + Column("t", CorporateEntities.ShareTransaction, ShareTransactionAttributes.DebitAccountId);
            qb += "                   = " + Column("ac", CorporateEntities.ShareAccount, StandardAttributes.Id);
            qb += "           THEN " + qb.FormatParam(CoreStrings.ShareOperationsReverseSplit) + " || ' ' || " + BuildToCategoryQuery();
            qb += "           WHEN " + Column("t", CorporateEntities.ShareTransaction, ShareTransactionAttributes.Operation);
            qb += "                   = " + ((int)ShareOperations.Modification).ToString();
            qb += "                   AND " + Column("t", CorporateEntities.ShareTransaction, ShareTransactionAttributes.CreditAccountId);
            qb += "                   = " + Column("ac", CorporateEntities.ShareAccount, StandardAttributes.Id);
            qb += "           THEN " + qb.FormatParam(CoreStrings.ShareOperationsModification) + " || ' ' || " + BuildFromCategoryQuery();
            qb += "           WHEN " + Column("t", CorporateEntities.ShareTransaction, ShareTransactionAttributes.Operation);
            qb += "                   = " + ((int)ShareOperations.Modification).ToString();
            qb += "                   AND " + Column("t", CorporateEntities.ShareTransaction, ShareTransactionAttributes.DebitAccountId);
            qb += "                   = " + Column("ac", CorporateEntities.ShareAccount, StandardAttributes.Id);
            qb += "           THEN " + qb.FormatParam(CoreStrings.ShareOperationsModification) + " || ' ' || " + BuildToCategoryQuery();
            qb += "           WHEN " + Column("t", CorporateEntities.ShareTransaction, ShareTransactionAttributes.Operation);
            qb += "                   = " + ((int)ShareOperations.Redesignation).ToString();
            qb += "                   AND " + Column("t", CorporateEntities.ShareTransaction, ShareTransactionAttributes.CreditAccountId);
            qb += "                   = " + Column("ac", CorporateEntities.ShareAccount, StandardAttributes.Id);
            qb += "           THEN " + qb.FormatParam(CoreStrings.ShareOperationsRedesignation) + " || ' ' || " + BuildFromCategoryQuery();
            qb += "           WHEN " + Column("t", CorporateEntities.ShareTransaction, ShareTransactionAttributes.Operation);
            qb += "                   = " + ((int)ShareOperations.Redesignation).ToString();
            qb += "                   AND " + Column("t", CorporateEntities.ShareTransaction, ShareTransactionAttributes.DebitAccountId);
            qb += "                   = " + Column("ac", CorporateEntities.ShareAccount, StandardAttributes.Id);
            qb += "           THEN " + qb.FormatParam(CoreStrings.ShareOperationsRedesignation) + " || ' ' || " + BuildToCategoryQuery();
            // From here on the text is fixed and does not depend on the row's side, so both rows
            // of such an operation carry the same description.
            qb += "           WHEN " + Column("t", CorporateEntities.ShareTransaction, ShareTransactionAttributes.Operation);
            qb += "                   = " + ((int)ShareOperations.Purchase).ToString();
            qb += "           THEN " + qb.FormatParam(CoreStrings.ShareOperationsPurchase);
            qb += "           WHEN " + Column("t", CorporateEntities.ShareTransaction, ShareTransactionAttributes.Operation);
            qb += "                   = " + ((int)ShareOperations.CompanyRedemption).ToString();
            qb += "           THEN " + qb.FormatParam(CoreStrings.ShareOperationsCompanyRedemption);
            qb += "           WHEN " + Column("t", CorporateEntities.ShareTransaction, ShareTransactionAttributes.Operation);
            qb += "                   = " + ((int)ShareOperations.ShareholderRedemption).ToString();
            qb += "           THEN " + qb.FormatParam(CoreStrings.ShareOperationsShareholderRedemption);
            qb += "           WHEN " + Column("t", CorporateEntities.ShareTransaction, ShareTransactionAttributes.Operation);
            qb += "                   = " + ((int)ShareOperations.Cancellation).ToString();
            qb += "           THEN " + qb.FormatParam(CoreStrings.ShareOperationsCancellation);
            qb += "           WHEN " + Column("t", CorporateEntities.ShareTransaction, ShareTransactionAttributes.Operation);
            qb += "                   = " + ((int)ShareOperations.StockBalance).ToString();
            qb += "           THEN " + qb.FormatParam(CoreStrings.ShareOperationsStockBalance);
            qb += "           WHEN " + Column("t", CorporateEntities.ShareTransaction, ShareTransactionAttributes.Operation);
            qb += "                   = " + ((int)ShareOperations.Consolidation).ToString();
            qb += "           THEN " + qb.FormatParam(CoreStrings.ShareOperationsConsolidation);
            qb += "           WHEN " + Column("t", CorporateEntities.ShareTransaction, ShareTransactionAttributes.Operation);
            qb += "                   = " + ((int)ShareOperations.CertificateReplacement).ToString();
            qb += "           THEN " + qb.FormatParam(CoreStrings.ShareOperationsCertificateReplacement);
            qb += "           WHEN " + Column("t", CorporateEntities.ShareTransaction, ShareTransactionAttributes.Operation);
            qb += "                   = " + ((int)ShareOperations.CertificateReplacementFromLoss).ToString();
            qb += "           THEN " + qb.FormatParam(CoreStrings.ShareOperationsCertificateReplacementFromLoss);
            qb += "           WHEN " + Column("t", CorporateEntities.ShareTransaction, ShareTransactionAttributes.Operation);
            qb += "                   = " + ((int)ShareOperations.CapitalActionIncrease).ToString();
            qb += "           THEN " + qb.FormatParam(CoreStrings.ShareOperationsCapitalActionIncrease);
            qb += "           WHEN " + Column("t", CorporateEntities.ShareTransaction, ShareTransactionAttributes.Operation);
            qb += "                   = " + ((int)ShareOperations.CapitalActionDecrease).ToString();
            qb += "           THEN " + qb.FormatParam(CoreStrings.ShareOperationsCapitalActionDecrease);
            // With no ELSE, unlisted codes such as CapitalRedesignation get null, and so does a
            // two-sided operation on a row whose account is neither side. A null from a from or to
            // subquery also makes the concatenated text null.
            qb += "       END";
            qb += ")" + As(ShareReportAttributes.Details);
            return qb.CommandText.TrimEnd(new char[]{';'});
        }
        
        /// <summary>
        /// Names the holder of the debit account, that is the source of the shares, for credit-side
        /// descriptions.
        /// </summary>
        private string BuildFromQuery()
        {
            QueryBuilder qb = Storage.CreateQueryBuilder();
            // If the debit account has no holder or actor, the inner joins leave no row, the
            // subquery yields null, and the description built from it becomes null.
            qb += "(SELECT " + qb.FormatParam(CoreStrings.ShareReportFrom) + " || ' ' || " + BuildNaturalNameQuery("p2", "m2");
            // The aliases carry the suffix 2 so they stay distinct from the outer ones; the only
            // outer reference is t in the WHERE clause.
            qb += "FROM " + TableName(CorporateEntities.ShareAccount) + " ac2";
            qb += "JOIN " + TableName(CorporateEntities.CorpoActor) + " sh2";
            qb += "   ON " + Column("sh2", CorporateEntities.CorpoActor, StandardAttributes.Id);
            qb += "       = " + Column("ac2", CorporateEntities.ShareAccount, ShareAccountAttributes.CorpoActorId);
            qb += "JOIN " + TableName(BusinessEntity.Actor) + " a2";
            qb += "   ON " + Column("a2", BusinessEntity.Actor, StandardAttributes.Id);
            qb += "       = " + Column("sh2", CorporateEntities.CorpoActor, CorpoActorAttributes.ActorId);
            qb += "LEFT JOIN " + TableName(BusinessEntity.PhysicalActor) + " p2";
            qb += "   ON " + Column("p2", BusinessEntity.Actor, StandardAttributes.Id);
            qb += "       = " + Column("sh2", CorporateEntities.CorpoActor, CorpoActorAttributes.ActorId);
            qb += "LEFT JOIN " + TableName(BusinessEntity.MoralActor) + " m2";
            qb += "   ON " + Column("m2", BusinessEntity.Actor, StandardAttributes.Id);
            qb += "       = " + Column("sh2", CorporateEntities.CorpoActor, CorpoActorAttributes.ActorId);
            qb += "WHERE " + Column("ac2", CorporateEntities.ShareAccount, StandardAttributes.Id);
            qb += "       = " + Column("t", CorporateEntities.ShareTransaction, ShareTransactionAttributes.DebitAccountId);
            qb += ")";
            return qb.CommandText.TrimEnd(new char[]{';'});
        }

        /// <summary>
        /// Names the holder of the credit account, that is the destination of the shares, for
        /// debit-side descriptions.
        /// </summary>
        private string BuildToQuery()
        {
            QueryBuilder qb = Storage.CreateQueryBuilder();
            // Mirrors BuildFromQuery on the credit account, with the to text as prefix; the same
            // null rule applies when that account has no holder.
            qb += "(SELECT " + qb.FormatParam(CoreStrings.ShareReportTo) + " || ' ' || " + BuildNaturalNameQuery("p2", "m2");
            qb += "FROM " + TableName(CorporateEntities.ShareAccount) + " ac2";
            qb += "JOIN " + TableName(CorporateEntities.CorpoActor) + " sh2";
            qb += "   ON " + Column("sh2", CorporateEntities.CorpoActor, StandardAttributes.Id);
            qb += "       = " + Column("ac2", CorporateEntities.ShareAccount, ShareAccountAttributes.CorpoActorId);
            qb += "JOIN " + TableName(BusinessEntity.Actor) + " a2";
            qb += "   ON " + Column("a2", BusinessEntity.Actor, StandardAttributes.Id);
            qb += "       = " + Column("sh2", CorporateEntities.CorpoActor, CorpoActorAttributes.ActorId);
            qb += "LEFT JOIN " + TableName(BusinessEntity.PhysicalActor) + " p2";
            qb += "   ON " + Column("p2", BusinessEntity.Actor, StandardAttributes.Id);
            qb += "       = " + Column("sh2", CorporateEntities.CorpoActor, CorpoActorAttributes.ActorId);
            qb += "LEFT JOIN " + TableName(BusinessEntity.MoralActor) + " m2";
            qb += "   ON " + Column("m2", BusinessEntity.Actor, StandardAttributes.Id);
            qb += "       = " + Column("sh2", CorporateEntities.CorpoActor, CorpoActorAttributes.ActorId);
            qb += "WHERE " + Column("ac2", CorporateEntities.ShareAccount, StandardAttributes.Id);
            qb += "       = " + Column("t", CorporateEntities.ShareTransaction, ShareTransactionAttributes.CreditAccountId);
            qb += ")";
            return qb.CommandText.TrimEnd(new char[]{';'});
        }

        /// <summary>
        /// Names the category of the debit account, for credit-side descriptions of
        /// category-changing operations.
        /// </summary>
        private string BuildFromCategoryQuery()
        {
            // An account with no category gives no row here, so the description becomes null; the
            // prefix is the same from text used for holder names.
            QueryBuilder qb = Storage.CreateQueryBuilder();
            qb += "(SELECT " + qb.FormatParam(CoreStrings.ShareReportFrom) + " || ' ' || " + Column("c2", CorporateEntities.ShareCategory, ShareCategoryAttributes.CategoryName);
            qb += "FROM " + TableName(CorporateEntities.ShareAccount) + " ac2";
            qb += "JOIN " + TableName(CorporateEntities.ShareCategory) + " c2";
            qb += "   ON " + Column("c2", CorporateEntities.ShareCategory, StandardAttributes.Id);
            qb += "       = " + Column("ac2", CorporateEntities.ShareAccount, ShareAccountAttributes.ShareCategoryId);
            qb += "WHERE " + Column("ac2", CorporateEntities.ShareAccount, StandardAttributes.Id);
            qb += "       = " + Column("t", CorporateEntities.ShareTransaction, ShareTransactionAttributes.DebitAccountId);
            qb += ")";
            return qb.CommandText.TrimEnd(new char[]{';'});
        }
        /// <summary>
        /// Names the category of the credit account, for debit-side descriptions of
        /// category-changing operations.
        /// </summary>
        private string BuildToCategoryQuery()
        {
            // Mirrors BuildFromCategoryQuery on the credit account, with the to text as prefix.
            QueryBuilder qb = Storage.CreateQueryBuilder();
            qb += "(SELECT " + qb.FormatParam(CoreStrings.ShareReportTo) + " || ' ' || " + Column("c2", CorporateEntities.ShareCategory, ShareCategoryAttributes.CategoryName);
            qb += "FROM " + TableName(CorporateEntities.ShareAccount) + " ac2";
            qb += "JOIN " + TableName(CorporateEntities.ShareCategory) + " c2";
            qb += "   ON " + Column("c2", CorporateEntities.ShareCategory, StandardAttributes.Id);
            qb += "       = " + Column("ac2", CorporateEntities.ShareAccount, ShareAccountAttributes.ShareCategoryId);
            qb += "WHERE " + Column("ac2", CorporateEntities.ShareAccount, StandardAttributes.Id);
            qb += "       = " + Column("t", CorporateEntities.ShareTransaction, ShareTransactionAttributes.CreditAccountId);
            qb += ")";
            return qb.CommandText.TrimEnd(new char[]{';'});
        }
        
        /// <summary>
        /// Builds the issued certificate number shown on the receiving row. Because the outer cert
        /// join repeats a transaction once per issued certificate, each receiving row carries one
        /// number. A receiving row with no issued certificate gets null, not the empty string.
        /// </summary>
        private string BuildCertificateQuery()
        {
            QueryBuilder qb = Storage.CreateQueryBuilder();
            // Only the receiving side shows the issued certificate number; the debit-side row
            // shows an empty string.
            qb += "(SELECT " +
                      "       CASE WHEN " + Column("t", CorporateEntities.ShareTransaction, ShareTransactionAttributes.CreditAccountId) +
                      "                   = " + Column("ac", CorporateEntities.ShareAccount, StandardAttributes.Id) +
                      "           THEN " + Column("cert", CorporateEntities.ShareCertificate, ShareCertificateAttributes.Number) +
                      "           ELSE ''" +
                      "       END" +
                      ") " + As(ShareReportAttributes.CertificateNumber);
            return qb.CommandText.TrimEnd(new char[]{';'});
        }
        
        private string BuildCanceledCertificateQuery()
        {
            QueryBuilder qb = Storage.CreateQueryBuilder();
            if (m_OptGroupCanceled)
            {
                // All distinct canceled certificate numbers are joined with line breaks, and only
                // on the debit-side row. The credit-side row and a transaction with no canceled
                // certificates both get null.
                qb += "(SELECT array_to_string(array_agg(DISTINCT(" + Column("cert", CorporateEntities.ShareCertificate, ShareCertificateAttributes.Number) + ")), '\n')";
                // The subquery declares its own cert alias, which hides the outer
                // issued-certificate join, so it reads the certificates canceled by this
                // transaction. Because the outer query repeats a transaction for each issued
                // certificate, the same list repeats on each such debit-side row. C# resolves the
                // '\n' separator to a real line feed, unlike the CR LF pairs in the address.
                qb += "FROM " + TableName(CorporateEntities.ShareCertificate) + " cert";
                qb += "WHERE " + Column("cert", CorporateEntities.ShareCertificate, ShareCertificateAttributes.CanceledFromId);
                qb += "       = " + Column("t", CorporateEntities.ShareTransaction, StandardAttributes.Id);
                // The side test sits in the WHERE of the aggregate, so on credit-side rows nothing
                // is aggregated, and array_agg over zero rows yields null.
                qb += "AND " + Column("ac", CorporateEntities.ShareAccount, StandardAttributes.Id);
                qb += "       = " + Column("t", CorporateEntities.ShareTransaction, ShareTransactionAttributes.DebitAccountId);
                qb += ")" + As(ShareReportAttributes.CanceledCertificate);
            }
            else
            {
                // This per-row form is used only together with the canc join, which is what
                // declares the canc alias.
                qb += Column("canc", CorporateEntities.ShareCertificate, ShareCertificateAttributes.Number) + As(ShareReportAttributes.CanceledCertificate);
            }
            return qb.CommandText.TrimEnd(new char[]{';'});
        }
        
        /// <summary>
        /// Builds the signed share movement for this row. The WHEN order matters: capital
        /// operations are tested before the StockBalance threshold, so they stay null whatever
        /// their codes. For a transfer of 30 shares, the receiving row shows 30 and the giving row
        /// -30. When both accounts are the same, the credit test wins and only the credited
        /// quantity is shown, while the balance uses the net.
        /// </summary>
        private string BuildNumberOfShareQuery()
        {
            QueryBuilder qb = Storage.CreateQueryBuilder();
            qb += "(SELECT " +
                      "       CASE WHEN " + Column("t", CorporateEntities.ShareTransaction, ShareTransactionAttributes.Operation) +
                      "                   = " + ((int)ShareOperations.CapitalRedesignation).ToString() +
                      "              OR " + Column("t", CorporateEntities.ShareTransaction, ShareTransactionAttributes.Operation) +
                      "                   = " + ((int)ShareOperations.CapitalActionIncrease).ToString() +
                      "              OR " + Column("t", CorporateEntities.ShareTransaction, ShareTransactionAttributes.Operation) +
                      "                   = " + ((int)ShareOperations.CapitalActionDecrease).ToString() +
                      "           THEN NULL" +
                      "           WHEN " + Column("t", CorporateEntities.ShareTransaction, ShareTransactionAttributes.Operation) +
                      "                   >= " + ((int)ShareOperations.StockBalance).ToString() +
                      "           THEN " + ((int)0).ToString() +
                      "           WHEN " + Column("t", CorporateEntities.ShareTransaction, ShareTransactionAttributes.CreditAccountId) +
                      "                   = " + Column("ac", CorporateEntities.ShareAccount, StandardAttributes.Id) +
                      "           THEN " + Column("t", CorporateEntities.ShareTransaction, ShareTransactionAttributes.CreditedQuantity) +
                      "           ELSE -1*" + Column("t", CorporateEntities.ShareTransaction, ShareTransactionAttributes.DebitedQuantity) +
                      "       END" +
                      ") " + As(ShareReportAttributes.NumberOfShare);
            return qb.CommandText.TrimEnd(new char[]{';'});
        }
        
        /// <summary>
        /// Correlated on the outer t and ac, so each row's balance is the account's position right
        /// after that transaction. The sum includes t itself, which the main query has already
        /// required to be undeleted. Its date is before the report date, so every summed
        /// transaction is before it as well.
        /// </summary>
        private string BuildBalanceQuery()
        {
            QueryBuilder qb = Storage.CreateQueryBuilder();
            qb += "(SELECT ";
            // Capital operations carry no share movement, so their balance is left null rather
            // than shown as zero.
            qb += "       CASE WHEN " + Column("t", CorporateEntities.ShareTransaction, ShareTransactionAttributes.Operation);
            qb += "                   = " + ((int)ShareOperations.CapitalRedesignation).ToString();
            qb += "              OR " + Column("t", CorporateEntities.ShareTransaction, ShareTransactionAttributes.Operation);
            qb += "                   = " + ((int)ShareOperations.CapitalActionIncrease).ToString();
            qb += "              OR " + Column("t", CorporateEntities.ShareTransaction, ShareTransactionAttributes.Operation);
            qb += "                   = " + ((int)ShareOperations.CapitalActionDecrease).ToString();
            qb += "           THEN NULL";
            qb += "           ELSE";
            // Running balance for the account on this row: the sum of every non-deleted movement
            // on that account up to and including this transaction, ordered by date and then by
            // id. Ties on date are broken by id, so two transactions on the same day accumulate in
            // id order, matching the ORDER BY of the main query.
            qb += "           (SELECT SUM(tmp.quantity)";
            qb += "           FROM (";
            qb += "                  SELECT";
            // Operations numbered at or above StockBalance move no shares and contribute zero,
            // which relies on those enum values being placed last in ShareOperations.
            qb += "                      CASE WHEN " + Column("t2", CorporateEntities.ShareTransaction, ShareTransactionAttributes.Operation);
            qb += "                                  >= " + ((int)ShareOperations.StockBalance).ToString();
            qb += "                          THEN " + ((int)0).ToString();
            // A transaction whose debit and credit accounts are the same contributes its net
            // movement, credited minus debited; without this branch it would count only the
            // credited quantity. For example, credited 100 and debited 40 gives 60.
            qb += "                          WHEN " + Column("t2", CorporateEntities.ShareTransaction, ShareTransactionAttributes.DebitAccountId);
            qb += "                                  = " + Column("t2", CorporateEntities.ShareTransaction, ShareTransactionAttributes.CreditAccountId);
            qb += "                          THEN " + Column("t2", CorporateEntities.ShareTransaction, ShareTransactionAttributes.CreditedQuantity);
            qb += "                                  - " + Column("t2", CorporateEntities.ShareTransaction, ShareTransactionAttributes.DebitedQuantity);
            qb += "                          WHEN " + Column("t2", CorporateEntities.ShareTransaction, ShareTransactionAttributes.CreditAccountId);
            qb += "                                  = " + Column("ac", CorporateEntities.ShareAccount, StandardAttributes.Id);
            qb += "                          THEN " + Column("t2", CorporateEntities.ShareTransaction, ShareTransactionAttributes.CreditedQuantity);
            qb += "                          ELSE -1*" + Column("t2", CorporateEntities.ShareTransaction, ShareTransactionAttributes.DebitedQuantity);
            qb += "                      END as quantity";
            // t2 is not filtered by corporation; it is tied to the report only through the account
            // on this row.
            qb += "                  FROM " + TableName(CorporateEntities.ShareTransaction) + " t2";
            qb += "                  WHERE (";
            qb += "                         " + Column("t2", CorporateEntities.ShareTransaction, ShareTransactionAttributes.CreditAccountId);
            qb += "                       = " + Column("ac", CorporateEntities.ShareAccount, StandardAttributes.Id);
            qb += "                      OR " + Column("t2", CorporateEntities.ShareTransaction, ShareTransactionAttributes.DebitAccountId);
            qb += "                       = " + Column("ac", CorporateEntities.ShareAccount, StandardAttributes.Id);
            qb += "                      )";
            // Take an account that receives 100 on day 1 as id 5, gives 30 on day 1 as id 7 and
            // receives 10 on day 2 as id 6. Its rows read 100, 70 and 80: the date is compared
            // before the id, so id 6 is counted after id 7.
            qb += "                      AND ((" + Column("t2", CorporateEntities.ShareTransaction, ShareTransactionAttributes.Date);
            qb += "                          < " + Column("t", CorporateEntities.ShareTransaction, ShareTransactionAttributes.Date) + ")";
            qb += "                           OR (" + Column("t2", CorporateEntities.ShareTransaction, ShareTransactionAttributes.Date);
            qb += "                             = " + Column("t", CorporateEntities.ShareTransaction, ShareTransactionAttributes.Date);
            qb += "                           AND " + Column("t2", CorporateEntities.ShareTransaction, StandardAttributes.Id);
            qb += "                            <= " + Column("t", CorporateEntities.ShareTransaction, StandardAttributes.Id) + "))";
            qb += "                      AND " + Column("t2", CorporateEntities.ShareTransaction, TrackingAttributes.Deleted);
            qb += "                       = " + qb.FormatParam(false);
            qb += "                ) as tmp )";
            qb += "       END";
            qb += ") " + As(ShareReportAttributes.Balance);
            return qb.CommandText.TrimEnd(new char[]{';'});
        }
    }
}
