/*
 * Checks the SQL text a PostgresQueryBuilder produces, without a database. FormatParam turns .NET
 * values into inline literals, and the + and += operators join pieces into CommandText.
 * AppendWhereOrAnd chooses between WHERE and AND, and Operator renders criterion and logical
 * operators. Each test builds its own builder, so the tests share no state.
 */
using System;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Storage;
using Xunit;

namespace OBVATO.Tests.Storage
{
    /// <summary>
    /// The SQL text the query builder writes: the values it puts in the text and how it joins the
    /// pieces the data-access classes add.
    /// </summary>
    public class QueryBuilderTests
    {
        [Fact]
        public void ValuesBecomeLiteralsThatCannotBreakOutOfTheirQuotes()
        {
            QueryBuilder query = new PostgresQueryBuilder();

            // A single quote inside the value is doubled within the quoted literal, so the
            // semicolon and the comment marker stay part of the string instead of ending the
            // statement.
            Assert.Equal("'O''Brien; DROP TABLE x; --'", query.FormatParam("O'Brien; DROP TABLE x; --"));
            Assert.Equal("NULL", query.FormatParam(null));
            Assert.Equal("TRUE", query.FormatParam(true));
            Assert.Equal("12.5", query.FormatParam(12.5m));
            // An enum value is written as its underlying integer, not as its name.
            Assert.Equal("1", query.FormatParam(Criterion.Operators.NotEqual));
            // A DateTime becomes a quoted text cast to timestamp, with six fractional digits after
            // the seconds.
            Assert.Equal("'2024-03-01 10:30:00.000000'::timestamp", query.FormatParam(new DateTime(2024, 3, 1, 10, 30, 0)));
            Assert.Equal("'{1,2}'", query.FormatParam(new[] { 1, 2 }));
            // String array elements are double-quoted, and an inner double quote is escaped with a
            // backslash; the whole array literal is then single-quoted like any text.
            Assert.Equal("'{\"a\\\"b\",\"c\"}'", query.FormatParam(new[] { "a\"b", "c" }));
            // A Litteral is inserted as it stands, without quotes, so it can carry raw SQL.
            Assert.Equal("x > 1", query.FormatParam(new Litteral("x > 1")));
        }

        [Fact]
        public void ListsForInAreParenthesizedAndAnEmptyListMatchesNothing()
        {
            QueryBuilder query = new PostgresQueryBuilder();

            // With the second argument true, each element is formatted on its own and the list is
            // put in parentheses for an IN clause; a single value becomes a one-item list.
            Assert.Equal("(1, 2, 3)", query.FormatParam(new[] { 1, 2, 3 }, true));
            Assert.Equal("('a', 'b''c')", query.FormatParam(new[] { "a", "b'c" }, true));
            Assert.Equal("(7)", query.FormatParam(7, true));
            // An empty list becomes (NULL), which keeps the SQL valid; since x IN (NULL) is never
            // true, it matches no row.
            Assert.Equal("(NULL)", query.FormatParam(new int[0], true));
        }

        [Fact]
        public void PiecesAreJoinedWithoutMergingWordsOrSplittingIdentifiers()
        {
            // Pieces added this way each start a new line in CommandText, so the last word of one
            // piece never runs into the first word of the next.
            QueryBuilder query = new PostgresQueryBuilder() + "SELECT version";
            query += "FROM base.schema_version";
            query += "WHERE name=" + query.FormatParam("base");
            Assert.Equal("SELECT version\nFROM base.schema_version\nWHERE name='base'", query.CommandText);

            // The + operator is left-associative, so each string is appended to the builder
            // separately. The expected text shows that pieces already ending or beginning with a
            // space or a quote are joined with nothing added, which keeps the quoted group name
            // whole.
            QueryBuilder grant = new PostgresQueryBuilder() + "GRANT " + "owner" + " TO \"" + "my group" + "\";";
            Assert.Equal("GRANT owner TO \"my group\";", grant.CommandText);
        }

        [Fact]
        public void AppendWhereOrAndContinuesOnlyATopLevelWhere()
        {
            // The inner WHERE sits inside parentheses and the word where sits inside a string
            // literal. Neither one counts, so the top-level WHERE is continued with AND.
            QueryBuilder query = new PostgresQueryBuilder() + "SELECT * FROM t WHERE a IN (SELECT b FROM u WHERE c = 'where')";
            query.AppendWhereOrAnd();
            query += "d = 1";
            Assert.EndsWith(") AND d = 1", query.CommandText);

            // Here the only WHERE is inside a parenthesized subquery, so a new top-level WHERE is
            // started.
            QueryBuilder other = new PostgresQueryBuilder() + "SELECT * FROM t JOIN (SELECT b FROM u WHERE c = 1) AS v ON true";
            other.AppendWhereOrAnd();
            other += "d = 1";
            Assert.EndsWith(" WHERE d = 1", other.CommandText);
        }

        [Fact]
        public void ConditionsUseThePostgresOperators()
        {
            QueryBuilder query = new PostgresQueryBuilder();

            // Like maps to ILIKE, the case-insensitive match.
            Assert.Equal("name ILIKE '%a%'", query.Operator(Criterion.Operators.Like, "name", query.FormatParam("%a%")));
            Assert.Equal("ids IS NULL", query.Operator(Criterion.Operators.IsNull, "ids"));
            // NotOverlaps wraps the array overlap operator && in NOT.
            Assert.Equal("NOT (ids && '{3}')", query.Operator(Criterion.Operators.NotOverlaps, "ids", query.FormatParam(new[] { 3 })));
            // EqualIgnoreCase applies lower to both the column and the value.
            Assert.Equal("lower(code) = lower('AB')", query.Operator(Criterion.Operators.EqualIgnoreCase, "code", query.FormatParam("AB")));
            Assert.Equal("OR", query.Operator(Criteria.LogicalOperartors.Or));
        }

        [Fact]
        public void ContainsSearchesAWordInTextAndKeepsTheArrayTest()
        {
            QueryBuilder query = new PostgresQueryBuilder();

            // Contains on a text value becomes ILIKE with % around the already formatted literal,
            // and the quote doubled by FormatParam stays inside the pattern.
            Assert.Equal("name ILIKE '%O''Brien%'", query.Operator(Criterion.Operators.Contains, "name", query.FormatParam("O'Brien")));
            // When the formatted value is an array literal, Contains uses the array containment
            // operator @> instead, so the operator chosen depends on the value.
            Assert.Equal("ids @> '{3,4}'", query.Operator(Criterion.Operators.Contains, "ids", query.FormatParam(new[] { 3, 4 })));
            Assert.Equal("names @> '{\"a\"}'", query.Operator(Criterion.Operators.Contains, "names", query.FormatParam(new[] { "a" })));
        }
    }
}
