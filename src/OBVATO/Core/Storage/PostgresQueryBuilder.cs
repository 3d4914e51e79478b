using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;

namespace OBVATO.Core.Storage
{
    /// <summary>
    /// QueryBuilder for PostgreSQL: LIKE tests ignore case (ILIKE), the array tests use @> and
    /// &amp;&amp;, byte arrays are bytea literals and sequences array literals such as '{1,2}'.
    /// Contains with a text value looks for that text inside the column as Like does. An array
    /// compared (Equal or Contains) to a column of one value means one of its values, as In.
    /// </summary>
    public class PostgresQueryBuilder : QueryBuilder
    {
        private readonly Func<string, bool> m_isArrayColumn;
        private readonly HashSet<string> m_arrays = new HashSet<string>();

        public PostgresQueryBuilder()
        {
        }

        /// <summary>
        /// isArrayColumn tells whether a column (as the condition names it) holds arrays; without
        /// it every column compared to an array is taken as one.
        /// </summary>
        public PostgresQueryBuilder(Func<string, bool> isArrayColumn)
        {
            m_isArrayColumn = isArrayColumn;
        }

        /// <summary>
        /// The SQL token of a comparison, for example "=" or "IN".
        /// </summary>
        public override string Operator(Criterion.Operators criterionOperator)
        {
            switch (criterionOperator)
            {
                case Criterion.Operators.Equal: return "=";
                case Criterion.Operators.NotEqual: return "<>";
                case Criterion.Operators.LessThan: return "<";
                case Criterion.Operators.LessThanOrEqual: return "<=";
                case Criterion.Operators.GreaterThan: return ">";
                case Criterion.Operators.GreaterThanOrEqual: return ">=";
                case Criterion.Operators.In: return "IN";
                case Criterion.Operators.NotIn: return "NOT IN";
                case Criterion.Operators.Like:
                case Criterion.Operators.Similar:
                case Criterion.Operators.StartsLike:
                case Criterion.Operators.EndsLike: return "ILIKE";
                case Criterion.Operators.NotLike: return "NOT ILIKE";
                case Criterion.Operators.IsNull: return "IS NULL";
                case Criterion.Operators.IsNotNull: return "IS NOT NULL";
                case Criterion.Operators.BitwiseEqual: return "&";
                case Criterion.Operators.Contains: return "@>";
                case Criterion.Operators.Overlaps: return "&&";
                default: throw new ArgumentException("No single SQL token for the operator " + criterionOperator);
            }
        }

        /// <summary>
        /// A whole condition: "left op right". The null tests take only the left side; the case
        /// insensitive equality compares lower cases; Contains is ILIKE '%text%' for a text value,
        /// @> for an array (= ANY, as Equal to an array, on a column of one value); the array tests
        /// "not contains" and "not overlaps" negate @> and &amp;&amp;.
        /// </summary>
        public override string Operator(Criterion.Operators criterionOperator, string left, string right = null)
        {
            switch (criterionOperator)
            {
                case Criterion.Operators.IsNull:
                case Criterion.Operators.IsNotNull:
                    return left + " " + Operator(criterionOperator);
                case Criterion.Operators.Equal:
                case Criterion.Operators.NotEqual:
                    // Equal or not to no value (null) tests for none: "= NULL" is never true.
                    if (right == "NULL")
                        return left + " " + Operator(criterionOperator == Criterion.Operators.Equal ? Criterion.Operators.IsNull : Criterion.Operators.IsNotNull);
                    if (criterionOperator == Criterion.Operators.Equal && IsMembership(left, right))
                        return left + " = ANY (" + right + ")";
                    return left + " " + Operator(criterionOperator) + " " + right;
                case Criterion.Operators.EqualIgnoreCase:
                    return "lower(" + left + ") = lower(" + right + ")";
                case Criterion.Operators.BitwiseEqual:
                    return "(" + left + " & " + right + ")";
                case Criterion.Operators.Contains:
                    if (IsMembership(left, right))
                        return left + " = ANY (" + right + ")";
                    return IsTextLiteral(right) ? left + " ILIKE '%" + right.Substring(1, right.Length - 2) + "%'" : left + " @> " + right;
                case Criterion.Operators.NotContains:
                    return "NOT (" + left + " @> " + right + ")";
                case Criterion.Operators.NotOverlaps:
                    return "NOT (" + left + " && " + right + ")";
                case Criterion.Operators.Literal:
                    return right;
                default:
                    return left + " " + Operator(criterionOperator) + " " + right;
            }
        }

        /// <summary>
        /// The value is an array this builder wrote and the column holds one value.
        /// </summary>
        private bool IsMembership(string left, string right)
        {
            return m_arrays.Contains(right) && m_isArrayColumn != null && !m_isArrayColumn(left);
        }

        /// <summary>
        /// A quoted text value, not an array literal '{...}'.
        /// </summary>
        private static bool IsTextLiteral(string value)
        {
            return value != null && value.Length >= 2 && value[0] == '\'' && value[value.Length - 1] == '\''
                && !(value.StartsWith("'{") && value.EndsWith("}'"));
        }

        protected override string FormatBytes(byte[] bytes)
        {
            return "'\\x" + BitConverter.ToString(bytes).Replace("-", string.Empty) + "'::bytea";
        }

        protected override string FormatArray(IEnumerable<object> items)
        {
            string literal = Quote("{" + string.Join(",", items.Select(FormatArrayItem)) + "}");
            m_arrays.Add(literal);
            return literal;
        }

        private static string FormatArrayItem(object item)
        {
            if (item == null || item is DBNull)
                return "NULL";
            if (item is Enum)
                return Convert.ToInt64(item, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
            if (item is bool b)
                return b ? "true" : "false";
            if (IsNumber(item))
                return ((IFormattable)item).ToString(null, CultureInfo.InvariantCulture);

            return "\"" + item.ToString().Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
        }
    }
}
