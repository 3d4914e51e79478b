/*
 * Builds one query for a corporation's address-change register. An inner query takes all of the
 * company's non-deleted addresses and pairs each with its predecessor through LAG. The outer query
 * then applies the period, the caller's criteria, the order and the paging. The corporation and
 * period are fixed at construction, and BuildAddressText supplies the one-line address used on
 * both sides of each pair.
 */
using System;
using OBVATO.Core.Corporate.DataObjects;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// The register of the changes of address of a corporation: every address of its company, in
    /// the order of their start, with the address it replaced (the one before it, none for the
    /// first), the company's name and the date of the change. Only the changes dated in the period
    /// (StartDate to EndDate, each open) are listed; deleted addresses are left out.
    /// </summary>
    internal class DAAddressChangeReport : DataAccessCollector
    {
        private readonly int m_CorporationId;
        private readonly string m_Language;
        /// <summary>
        /// Each bound compares on its date part only; null leaves that side of the period open.
        /// </summary>
        private readonly DateTime? m_StartDate;
        private readonly DateTime? m_EndDate;

        public DAAddressChangeReport(DbStorage storage, int corporationId, string language, DateTime? startDate, DateTime? endDate)
            : base(storage, "acr", typeof(AddressChangeReportAttributes))
        {
            m_CorporationId = corporationId;
            m_Language = language;
            m_StartDate = startDate;
            m_EndDate = endDate;
        }

        public override QueryBuilder BuildLoadQuery(ICriteria criteria, SortDescriptor sortDescriptor, int offset = 0, int limit = 0)
        {
            QueryBuilder qb = Storage.CreateQueryBuilder();
            string start = Column("ad", BusinessEntity.Address, LifetimeAttributes.Start);
            string address = BuildAddressText();

            // The date filters sit outside this subquery so that LAG sees every address: the first
            // change inside the period still gets the address before it, even when that one
            // started earlier.
            qb += "SELECT * FROM (";
            qb += "SELECT " + Column("ad", BusinessEntity.Address, StandardAttributes.Id) + As(StandardAttributes.Id);
            qb += "      ," + Column("a", BusinessEntity.Actor, ActorAttributes.FullName) + As(AddressChangeReportAttributes.Name);
            // The window is ordered by start date, with null ones leading and the id breaking
            // ties, so From is the address just before in that order, and null for the first one.
            qb += "      ,LAG(" + address + ") OVER (ORDER BY " + start + " NULLS FIRST, " + Column("ad", BusinessEntity.Address, StandardAttributes.Id) + ")" + As(AddressChangeReportAttributes.From);
            qb += "      ," + address + As(AddressChangeReportAttributes.To);
            qb += "      ," + start + As(AddressChangeReportAttributes.Date);
            qb += "FROM " + TableName(BusinessEntity.Address) + " ad";
            // The address is linked to the corporation through the company's actor, whose id the
            // address rows carry.
            qb += "JOIN " + TableName(CorporateEntities.CorporationInfo) + " ci ON " + Column("ci", CorporateEntities.CorporationInfo, CorporationInfoAttributes.ActorId) + " = " + Column("ad", BusinessEntity.Address, AddressAttributes.ActorId);
            qb += "JOIN " + TableName(BusinessEntity.Actor) + " a ON " + Column("a", BusinessEntity.Actor, StandardAttributes.Id) + " = " + Column("ad", BusinessEntity.Address, AddressAttributes.ActorId);
            // Left joins, because an address has either a North American part or an international
            // part; the division gives the province abbreviation for the former.
            qb += "LEFT JOIN " + TableName(BusinessEntity.NorthAmericaAddress) + " nad ON " + Column("nad", BusinessEntity.Address, StandardAttributes.Id) + " = " + Column("ad", BusinessEntity.Address, StandardAttributes.Id);
            qb += "LEFT JOIN " + TableName(BusinessEntity.InternationalAddress) + " iad ON " + Column("iad", BusinessEntity.Address, StandardAttributes.Id) + " = " + Column("ad", BusinessEntity.Address, StandardAttributes.Id);
            qb += "LEFT JOIN " + TableName(BusinessEntity.Division) + " di ON " + Column("di", BusinessEntity.Division, StandardAttributes.Id) + " = " + Column("nad", BusinessEntity.NorthAmericaAddress, NorthAmericaAddressAttributes.DivisionId);
            // Restricting to the corporation inside the subquery keeps LAG from pairing addresses
            // of different corporations.
            qb += "WHERE " + Column("ci", CorporateEntities.CorporationInfo, StandardAttributes.Id) + " = " + qb.FormatParam(m_CorporationId);
            // Deleted addresses are dropped before LAG, so the next address's From passes over
            // them to the one before.
            qb += "AND NOT " + Column("ad", BusinessEntity.Address, TrackingAttributes.Deleted);
            qb += ") changes";

            // The constant true condition lets every optional filter below start with AND.
            qb.AppendWhereOrAnd();
            qb += "1 = 1";
            // A null Date fails either comparison, so with a bound set, addresses without a start
            // are not listed, though they still supply a From.
            if (m_StartDate.HasValue)
                qb += "AND " + Column(AddressChangeReportAttributes.Date) + " >= " + qb.FormatParam(m_StartDate.Value.Date);
            // The end bound is midnight of the next day, exclusive: an EndDate at 15:00 on a given
            // day keeps changes from any time that day.
            if (m_EndDate.HasValue)
                qb += "AND " + Column(AddressChangeReportAttributes.Date) + " < " + qb.FormatParam(m_EndDate.Value.Date.AddDays(1));
            if (criteria != null && !criteria.IsEmpty)
                qb += "AND (" + criteria.ToString(this) + ")";
            // Same order as the LAG window, so each listed From is the row shown before it
            // whenever no filter removes rows in between.
            qb += "ORDER BY " + Column(AddressChangeReportAttributes.Date) + " NULLS FIRST, " + Column(StandardAttributes.Id);
            if (limit > 0)
                qb += "LIMIT " + limit.ToString();
            if (offset > 0)
                qb += "OFFSET " + offset.ToString();
            return qb;
        }

        /// <summary>
        /// The address on one line: civic address, city, province and postal code for a North
        /// American address, its lines otherwise.
        /// </summary>
        private string BuildAddressText()
        {
            // The North American branch is taken when the nad join found a row. trim removes only
            // the outer spaces, so the separators between parts stay when one part is empty.
            return "CASE WHEN " + Column("nad", BusinessEntity.Address, StandardAttributes.Id) + " IS NOT NULL"
                + " THEN trim(both ' ' from concat(" + Column("nad", BusinessEntity.NorthAmericaAddress, NorthAmericaAddressAttributes.CivicAddress)
                + ", ', ', " + Column("nad", BusinessEntity.NorthAmericaAddress, NorthAmericaAddressAttributes.City)
                + ", ' ', " + Column("di", BusinessEntity.Division, TerritoryAttributes.Abbreviation)
                + ", ' ', " + Column("nad", BusinessEntity.NorthAmericaAddress, NorthAmericaAddressAttributes.PostalCode) + "))"
                + " ELSE trim(both ' ' from concat(" + Column("iad", BusinessEntity.InternationalAddress, InternationalAddressAttributes.Line1)
                + ", ' ', " + Column("iad", BusinessEntity.InternationalAddress, InternationalAddressAttributes.Line2) + "))"
                + " END";
        }
    }
}
