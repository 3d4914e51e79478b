/*
 * Builds correlated SQL subqueries for actor reports. Each one returns a single array column of
 * formatted text: phones, emails, currently active addresses or identification numbers. Each
 * helper creates its own query builder from the storage and writes an ARRAY(SELECT ...) subquery
 * whose rows are tied to the actor row of the enclosing query. It names the result with a report
 * attribute and returns the text so a subclass can place it in its select list. Every subquery
 * leaves out rows flagged as deleted, and the phone, email and address arrays are ordered by rank.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Storage;
using OBVATO.Classes;

using System;
using System.Data.Common;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Handles data access for base actor reports.
    /// </summary>
    internal abstract class DABaseActorReport : DataAccessCollector
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DABaseActorReport"/> class.
        /// </summary>
        /// <param name="storage">The storage.</param>
        /// <param name="aliasPrefix">The alias prefix.</param>
        public DABaseActorReport(DbStorage storage, string aliasPrefix)
            : base(storage, aliasPrefix, typeof(BaseActorReportAttributes))
        {

        }

        /// <summary>
        /// Builds the phones query.
        /// </summary>
        /// <returns>Query command text.</returns>
        protected string BuildPhonesQuery()
        {
            // Each helper starts its own builder and hands back only its command text, so the
            // fragments can be built in any order and joined by the caller.
            QueryBuilder qb = Storage.CreateQueryBuilder();
            qb += "(SELECT ";
            // ARRAY(SELECT ...) gathers every matching row into one PostgreSQL array, so the
            // report gets exactly one column per actor; an actor with no phones gets an empty
            // array rather than losing its row.
            qb += "       ARRAY(";
            // Each element is the number followed by the type id in parentheses, for example
            // number 12345 with type 2 gives '12345 (2)'; in PostgreSQL a NULL operand of || makes
            // that whole element NULL.
            qb += "           SELECT " + Column("ph", BusinessEntity.Phone, PhoneAttributes.Number);
            qb += "                  || ' ('";
            qb += "                  || " + Column("ph", BusinessEntity.Phone, PhoneAttributes.TypeId);
            qb += "                  || ')'";
            qb += "           FROM " + TableName(BusinessEntity.Phone) + " ph";
            qb += "           JOIN " + TableName(BusinessEntity.Actor) + " a";
            qb += "                   ON " + Column("a", BusinessEntity.Actor, StandardAttributes.Id);
            qb += "                      = " + Column("ph", BusinessEntity.Phone, PhoneAttributes.ActorId);
            // Comparing the inner alias a with the actor id column written without an alias ties
            // the subquery to the actor row of the enclosing query, so the outer query must join
            // the actor table under its plain table name, as DAMoralActorReport does.
            qb += "           WHERE " + Column("a", BusinessEntity.Actor, StandardAttributes.Id);
            qb += "                 = " + Column(BusinessEntity.Actor, StandardAttributes.Id, true);
            // Soft-deleted phones are left out; the false value is added through the builder as a
            // parameter rather than written as a literal.
            qb += "                 AND " + Column("ph", BusinessEntity.Phone, TrackingAttributes.Deleted);
            qb += "                 = " + qb.FormatParam(false);
            // Rank sets the order of the elements inside the array.
            qb += "           ORDER BY " + Column("PH", BusinessEntity.Phone, RankAttributes.Rank);
            qb += "       )";
            // The alias names the whole subquery so the reader can fetch the array by the Phones
            // report attribute.
            qb += ")" + As(BaseActorReportAttributes.Phones);
            // Trailing semicolons are stripped because a statement terminator inside a select list
            // would break the enclosing query.
            return qb.CommandText.TrimEnd(';');
        }

        /// <summary>
        /// Builds the emails query.
        /// </summary>
        /// <returns>Query command text.</returns>
        protected string BuildEmailsQuery()
        {
            QueryBuilder qb = Storage.CreateQueryBuilder();
            qb += "(SELECT ";
            qb += "       ARRAY(";
            // Same shape as the phone subquery, but each element is the bare email address with no
            // suffix.
            qb += "           SELECT " + Column("em", BusinessEntity.Email, EmailAttributes.Address);
            qb += "           FROM " + TableName(BusinessEntity.Email) + " em";
            qb += "           JOIN " + TableName(BusinessEntity.Actor) + " a";
            qb += "                   ON " + Column("a", BusinessEntity.Actor, StandardAttributes.Id);
            qb += "                      = " + Column("em", BusinessEntity.Email, EmailAttributes.ActorId);
            qb += "           WHERE " + Column("a", BusinessEntity.Actor, StandardAttributes.Id);
            qb += "                 = " + Column(BusinessEntity.Actor, StandardAttributes.Id, true);
            qb += "                 AND " + Column("em", BusinessEntity.Email, TrackingAttributes.Deleted);
            qb += "                 = " + qb.FormatParam(false);
            qb += "           ORDER BY " + Column("em", BusinessEntity.Email, RankAttributes.Rank);
            qb += "       )";
            qb += ")" + As(BaseActorReportAttributes.Emails);
            return qb.CommandText.TrimEnd(';');
        }

        /// <summary>
        /// Builds the addresses query.
        /// </summary>
        /// <returns>Query command text.</returns>
        protected string BuildAddressesQuery()
        {
            QueryBuilder qb = Storage.CreateQueryBuilder();
            qb += "(SELECT ";
            qb += "       ARRAY(";
            qb += "           SELECT";
            qb += "               CASE";
            // The format column picks the layout: 'northamerica' rows use the North American
            // columns, and any other value, including NULL, falls to ELSE and uses the three
            // international lines.
            qb += "                   WHEN " + Column("ad", BusinessEntity.Address, AddressAttributes.Format) + " = " + qb.FormatParam("northamerica");
            qb += "                   THEN";
            qb += "                       " + Column("nad", BusinessEntity.NorthAmericaAddress, NorthAmericaAddressAttributes.CivicAddress);
            // The C# escapes place a real carriage return and line feed, after a space, inside the
            // SQL literal, so each part lands on its own line. For example, civic '10 Main St',
            // city 'Springfield', division 'ON' and postal 'K1A 0B1' give '10 Main St', a line
            // break, then 'Springfield ON   K1A 0B1' with three spaces before the postal code.
            qb += "                    || ' \r\n' || " + Column("nad", BusinessEntity.NorthAmericaAddress, NorthAmericaAddressAttributes.City);
            qb += "                    || ' ' || " + Column("di", BusinessEntity.Division, TerritoryAttributes.Abbreviation);
            qb += "                    || '   ' || " + Column("nad", BusinessEntity.NorthAmericaAddress, NorthAmericaAddressAttributes.PostalCode);
            qb += "                   ELSE";
            qb += "                       " + Column("iad", BusinessEntity.InternationalAddress, InternationalAddressAttributes.Line1);
            qb += "                    || ' \r\n' || " + Column("iad", BusinessEntity.InternationalAddress, InternationalAddressAttributes.Line2);
            qb += "                    || ' \r\n' || " + Column("iad", BusinessEntity.InternationalAddress, InternationalAddressAttributes.Line3);
            qb += "                   END";
            // Country abbreviation and address type are appended after either branch, so every
            // element ends with a line such as 'CA (home)'.
            qb += "               || ' \r\n' || " + Column("cn", BusinessEntity.Country, TerritoryAttributes.Abbreviation);
            qb += "               || ' ('";
            qb += "               || " + Column("ad", BusinessEntity.Address, AddressAttributes.Type);
            qb += "               || ')'";
            qb += "           FROM " + TableName(BusinessEntity.Address) + " ad";
            // FULL JOINs keep the address row whether it has a North American detail row, an
            // international one or neither; the columns of the missing side are NULL.
            qb += "           FULL JOIN " + TableName(BusinessEntity.NorthAmericaAddress) + " nad";
            qb += "                   ON " + Column("nad", BusinessEntity.Address, StandardAttributes.Id);
            qb += "                      = " + Column("ad", BusinessEntity.Address, StandardAttributes.Id);
            qb += "           FULL JOIN " + TableName(BusinessEntity.InternationalAddress) + " iad";
            qb += "                   ON " + Column("iad", BusinessEntity.Address, StandardAttributes.Id);
            qb += "                      = " + Column("ad", BusinessEntity.Address, StandardAttributes.Id);
            // LEFT JOIN because only North American addresses carry a division; an inner join
            // would drop every international address.
            qb += "           LEFT JOIN " + TableName(BusinessEntity.Division) + " di";
            qb += "                   ON " + Column("di", BusinessEntity.Division, StandardAttributes.Id);
            qb += "                      = " + Column("nad", BusinessEntity.NorthAmericaAddress, NorthAmericaAddressAttributes.DivisionId);
            // Inner join on country: an address whose country id matches no country row is left
            // out of the array.
            qb += "           JOIN " + TableName(BusinessEntity.Country) + " cn";
            qb += "                   ON " + Column("cn", BusinessEntity.Country, StandardAttributes.Id);
            qb += "                      = " + Column("ad", BusinessEntity.Address, AddressAttributes.CountryId);
            qb += "           JOIN " + TableName(BusinessEntity.Actor) + " a";
            qb += "                   ON " + Column("a", BusinessEntity.Actor, StandardAttributes.Id);
            qb += "                      = " + Column("ad", BusinessEntity.Address, AddressAttributes.ActorId);
            qb += "           WHERE " + Column("a", BusinessEntity.Actor, StandardAttributes.Id);
            qb += "                 = " + Column(BusinessEntity.Actor, StandardAttributes.Id, true);
            // Only addresses current at query time are kept, and a NULL start or end counts as
            // open. For example, start yesterday with end NULL passes, while an end equal to now()
            // fails because the end bound is exclusive.
            qb += "                 AND (";
            qb += "                 " + Column("ad", BusinessEntity.Address, LifetimeAttributes.Start) + " is NULL OR ";
            qb += "                 " + Column("ad", BusinessEntity.Address, LifetimeAttributes.Start) + " <= now() )";
            qb += "                 AND (";
            qb += "                 " + Column("ad", BusinessEntity.Address, LifetimeAttributes.End) + " is NULL OR ";
            qb += "                 " + Column("ad", BusinessEntity.Address, LifetimeAttributes.End) + " > now() )";
            qb += "                 AND " + Column("ad", BusinessEntity.Address, TrackingAttributes.Deleted);
            qb += "                 = " + qb.FormatParam(false);
            // Rank orders the address elements, as it does for phones and emails.
            qb += "           ORDER BY " + Column("ad", BusinessEntity.Address, RankAttributes.Rank);
            qb += "       )";
            qb += ")" + As(BaseActorReportAttributes.Addresses);
            // Same trimming as the other helpers so the fragment fits in a select list.
            return qb.CommandText.TrimEnd(';');
        }

        /// <summary>
        /// Builds the identifications query.
        /// </summary>
        /// <param name="classId">The class id.</param>
        /// <returns>Query command text.</returns>
        protected string BuildIdsQuery(int classId)
        {
            QueryBuilder qb = Storage.CreateQueryBuilder();
            qb += "(SELECT ";
            qb += "       ARRAY(";
            // Each element is the id value followed by its descriptor text in parentheses.
            qb += "           SELECT " + Column("idn", BusinessEntity.IdNumber, IdNumberAttributes.Value);
            qb += "                  || ' ('";
            qb += "                  || " + Column("idd", BusinessEntity.IdNumberDescriptor, IdNumberDescriptorAttributes.Description);
            qb += "                  || ')'";
            qb += "           FROM " + TableName(BusinessEntity.IdNumber) + " idn";
            qb += "           JOIN " + TableName(BusinessEntity.IdNumberDescriptor) + " idd";
            qb += "                   ON " + Column("idd", BusinessEntity.IdNumberDescriptor, StandardAttributes.Id);
            qb += "                      = " + Column("idn", BusinessEntity.IdNumber, IdNumberAttributes.DescriptorId);
            // Joining on both object id and object class id keeps out id numbers that belong to
            // objects of another class sharing the same numeric id.
            qb += "           JOIN " + TableName(BusinessEntity.Actor) + " a";
            qb += "                   ON " + Column("a", BusinessEntity.Actor, StandardAttributes.Id);
            qb += "                      = " + Column("idn", BusinessEntity.IdNumber, IdNumberAttributes.ObjectId);
            qb += "                           AND " + Column("idn", BusinessEntity.IdNumber, IdNumberAttributes.ObjectClassId);
            // classId is written into the SQL as an integer literal rather than a parameter; as an
            // int it renders only as digits with an optional minus sign.
            qb += "                      = " + classId;
            qb += "           WHERE " + Column("a", BusinessEntity.Actor, StandardAttributes.Id);
            qb += "                 = " + Column(BusinessEntity.Actor, StandardAttributes.Id, true);
            qb += "                 AND " + Column("idn", BusinessEntity.IdNumber, TrackingAttributes.Deleted);
            qb += "                 = " + qb.FormatParam(false);
            // There is no ORDER BY here, so the element order is whatever the database produces.
            qb += "       )";
            qb += ")" + As(BaseActorReportAttributes.Ids);
            return qb.CommandText.TrimEnd(';');
        }
    }
}
