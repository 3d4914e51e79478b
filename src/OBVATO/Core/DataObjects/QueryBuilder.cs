using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using OBVATO.Core.Filter;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Builds the text of one SQL command; a storage hands out the builder of its dialect
    /// (DbStorage.CreateQueryBuilder). Pieces added with + or += are joined as they are, with a
    /// line break between them only where two words would run together: "SELECT a" + "FROM t"
    /// gives two lines, while "GRANT \"" + name + "\";" stays one identifier. Values go through
    /// FormatParam, which writes them as
    /// SQL literals (strings quoted and escaped; a Litteral is SQL text of the code and stays as
    /// it is), because the commands run the text as it stands;
    /// criteria render their conditions with a builder of their own and hand back only the text.
    /// </summary>
    public abstract class QueryBuilder
    {
        private readonly StringBuilder m_text = new StringBuilder();

        protected QueryBuilder()
        {
        }

        /// <summary>
        /// The SQL built so far.
        /// </summary>
        public string CommandText
        {
            get { return m_text.ToString(); }
        }

        public bool IsEmpty
        {
            get { return m_text.Length == 0; }
        }

        public static QueryBuilder operator +(QueryBuilder query, string text)
        {
            query.Append(text);
            return query;
        }

        public static QueryBuilder operator +(QueryBuilder query, QueryBuilder other)
        {
            if (other != null)
                query.Append(other.CommandText);
            return query;
        }

        /// <summary>
        /// Adds a piece; a line break goes before it when the text ends and the piece starts with
        /// a letter, digit or underscore. Null or empty pieces add nothing.
        /// </summary>
        public QueryBuilder Append(string text)
        {
            if (!string.IsNullOrEmpty(text))
            {
                if (m_text.Length > 0 && IsWordChar(m_text[m_text.Length - 1]) && IsWordChar(text[0]))
                    m_text.Append('\n');
                m_text.Append(text);
            }
            return this;
        }

        /// <summary>
        /// Adds a piece written with string.Format.
        /// </summary>
        public QueryBuilder Append(string format, params object[] arguments)
        {
            return Append(string.Format(CultureInfo.InvariantCulture, format, arguments));
        }

        private static bool IsWordChar(char c)
        {
            return char.IsLetterOrDigit(c) || c == '_';
        }

        /// <summary>
        /// Opens the WHERE clause, or continues it with AND when the query already has a WHERE
        /// outside parentheses and quotes.
        /// </summary>
        public void AppendWhereOrAnd()
        {
            Append(HasTopLevelWhere() ? " AND " : " WHERE ");
        }

        /// <summary>
        /// A value as an SQL literal: NULL, TRUE/FALSE, numbers in invariant form, enums as their
        /// number, dates as timestamps, byte arrays as bytea, text quoted with its quotes doubled.
        /// A sequence gives a list "(a, b)" for IN when asList is true, else an array literal
        /// '{a,b}'. A single value with asList gives "(a)"; an empty list gives "(NULL)", which
        /// matches nothing.
        /// </summary>
        public string FormatParam(object value, bool asList = false)
        {
            if (asList)
            {
                if (value == null || value is string || !(value is IEnumerable))
                    return "(" + FormatValue(value) + ")";

                string[] items = ((IEnumerable)value).Cast<object>().Select(FormatValue).ToArray();
                return items.Length == 0 ? "(NULL)" : "(" + string.Join(", ", items) + ")";
            }

            return FormatValue(value);
        }

        /// <summary>
        /// A name (role, user, database, column) quoted as an SQL identifier.
        /// </summary>
        public string EscapeName(string name)
        {
            return "\"" + (name ?? string.Empty).Replace("\"", "\"\"") + "\"";
        }

        /// <summary>
        /// The SQL token of a comparison, for example "=" or "IN".
        /// </summary>
        public abstract string Operator(Criterion.Operators criterionOperator);

        /// <summary>
        /// A whole condition: "left op right"; the null tests take only the left side.
        /// </summary>
        public abstract string Operator(Criterion.Operators criterionOperator, string left, string right = null);

        public string Operator(Criteria.LogicalOperartors logicalOperator)
        {
            return logicalOperator == Criteria.LogicalOperartors.Or ? "OR" : "AND";
        }

        /// <summary>
        /// "SUM(expression) AS alias"; without an alias only the call.
        /// </summary>
        public string AggregateFunction(AggregateFunctions function, string expression, string alias = null)
        {
            string name;
            switch (function)
            {
                case AggregateFunctions.Average: name = "AVG"; break;
                case AggregateFunctions.Max: name = "MAX"; break;
                case AggregateFunctions.Min: name = "MIN"; break;
                case AggregateFunctions.Count: name = "COUNT"; break;
                default: name = "SUM"; break;
            }

            string result = name + "(" + expression + ")";
            return string.IsNullOrEmpty(alias) ? result : result + " AS " + alias;
        }

        /// <summary>
        /// Whether the text holds the SQL keyword as a word (any case) from startIndex on, outside
        /// quoted literals.
        /// </summary>
        public bool ContainsKeyword(string keyword, int startIndex = 0)
        {
            return FindKeyword(keyword, startIndex, false) >= 0;
        }

        /// <summary>
        /// Makes the query built so far a common table expression of that name and selects all of
        /// it, so that what is added next (LIMIT, OFFSET) applies to the finished result:
        /// "q" becomes "WITH name AS (q) SELECT * FROM name".
        /// </summary>
        public void EncapsulateWithCTE(string name)
        {
            string query = CommandText.Trim().TrimEnd(';');
            m_text.Clear();
            m_text.Append("WITH " + name + " AS (" + query + ")\nSELECT * FROM " + name);
        }

        /// <summary>
        /// The command text with every quoted literal replaced by '***', for logs.
        /// </summary>
        public string GetObfuscatedCommandText()
        {
            string text = CommandText;
            StringBuilder result = new StringBuilder(text.Length);
            bool inQuote = false;
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (c == '\'')
                {
                    if (inQuote && i + 1 < text.Length && text[i + 1] == '\'')
                    {
                        i++;
                        continue;
                    }
                    inQuote = !inQuote;
                    result.Append(inQuote ? "'***" : "'");
                }
                else if (!inQuote)
                {
                    result.Append(c);
                }
            }
            return result.ToString();
        }

        public override string ToString()
        {
            return CommandText;
        }

        private string FormatValue(object value)
        {
            if (value == null || value is DBNull)
                return "NULL";
            if (value is Litteral)
                return value.ToString();
            if (value is string s)
                return Quote(s);
            if (value is char ch)
                return Quote(ch.ToString());
            if (value is bool b)
                return b ? "TRUE" : "FALSE";
            if (value is Enum)
                return Convert.ToInt64(value, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
            if (value is DateTime date)
                return Quote(date.ToString("yyyy-MM-dd HH:mm:ss.ffffff", CultureInfo.InvariantCulture)) + "::timestamp";
            if (value is DateTimeOffset offset)
                return Quote(offset.ToString("yyyy-MM-dd HH:mm:ss.ffffffzzz", CultureInfo.InvariantCulture)) + "::timestamptz";
            if (value is TimeSpan span)
                return Quote(span.TotalSeconds.ToString(CultureInfo.InvariantCulture) + " seconds") + "::interval";
            if (value is byte[] bytes)
                return FormatBytes(bytes);
            if (value is Guid)
                return Quote(value.ToString());
            if (value is double || value is float)
                return ((IFormattable)value).ToString("R", CultureInfo.InvariantCulture);
            if (IsNumber(value))
                return ((IFormattable)value).ToString(null, CultureInfo.InvariantCulture);
            if (value is IEnumerable sequence)
                return FormatArray(sequence.Cast<object>());

            return Quote(value.ToString());
        }

        /// <summary>
        /// A byte array as a binary literal of the dialect.
        /// </summary>
        protected abstract string FormatBytes(byte[] bytes);

        /// <summary>
        /// A sequence as an array literal of the dialect.
        /// </summary>
        protected abstract string FormatArray(IEnumerable<object> items);

        protected static bool IsNumber(object value)
        {
            return value is int || value is long || value is short || value is byte || value is sbyte
                || value is uint || value is ulong || value is ushort
                || value is decimal || value is double || value is float;
        }

        protected static string Quote(string text)
        {
            return "'" + text.Replace("'", "''") + "'";
        }

        private bool HasTopLevelWhere()
        {
            return FindKeyword("WHERE", 0, true) >= 0;
        }

        /// <summary>
        /// The position of the keyword as a whole word outside quoted literals (and outside
        /// parentheses when topLevel), or -1.
        /// </summary>
        private int FindKeyword(string keyword, int startIndex, bool topLevel)
        {
            string text = CommandText;
            int depth = 0;
            bool inQuote = false;
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (c == '\'')
                    inQuote = !inQuote;
                else if (inQuote)
                    continue;
                else if (c == '(')
                    depth++;
                else if (c == ')')
                    depth--;
                else if (i >= startIndex && (!topLevel || depth == 0)
                    && string.Compare(text, i, keyword, 0, keyword.Length, StringComparison.OrdinalIgnoreCase) == 0
                    && (i == 0 || !IsWordChar(text[i - 1]))
                    && (i + keyword.Length == text.Length || !IsWordChar(text[i + keyword.Length])))
                    return i;
            }
            return -1;
        }
    }
}
