/*
 * Renders criteria in OpenSearch SQL. The first Operator gives the bare token for each criterion
 * operator. The second builds a whole expression and falls back to the first overload for plain
 * binary cases. FormatBytes and FormatArray turn values into text and pass it to FormatParam.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;

namespace OBVATO.Core.Types
{
    /// <summary>
    /// QueryBuilder for the SQL of OpenSearch (the business object log kept in an OpenSearch index,
    /// PGBusinessObjectLoggingStorage): plain comparison tokens, LIKE (case-insensitive there),
    /// byte arrays as base64 text and sequences as lists "(a, b)".
    /// </summary>
    public class OpenSearchQueryBuilder : QueryBuilder
    {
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
                // The four LIKE variants share one token, so this method does not tell them apart.
                case Criterion.Operators.Like:
                case Criterion.Operators.Similar:
                case Criterion.Operators.StartsLike:
                case Criterion.Operators.EndsLike: return "LIKE";
                case Criterion.Operators.NotLike: return "NOT LIKE";
                case Criterion.Operators.IsNull: return "IS NULL";
                case Criterion.Operators.IsNotNull: return "IS NOT NULL";
                case Criterion.Operators.BitwiseEqual: return "&";
                // EqualIgnoreCase and Literal have no case here and throw. The second overload
                // handles both of them without calling this one.
                default: throw new ArgumentException("No OpenSearch SQL token for the operator " + criterionOperator);
            }
        }

        public override string Operator(Criterion.Operators criterionOperator, string left, string right = null)
        {
            switch (criterionOperator)
            {
                case Criterion.Operators.IsNull:
                case Criterion.Operators.IsNotNull:
                    // The right side is ignored here, so "a" gives "a IS NULL".
                    return left + " " + Operator(criterionOperator);
                case Criterion.Operators.EqualIgnoreCase:
                    // Both sides are lowered, so the comparison ignores case on each side:
                    // LOWER(name) = LOWER(value).
                    return "LOWER(" + left + ") = LOWER(" + right + ")";
                case Criterion.Operators.BitwiseEqual:
                    // The result is wrapped in parentheses, so left "flags" and right "4" give
                    // "(flags & 4)".
                    return "(" + left + " & " + right + ")";
                case Criterion.Operators.Literal:
                    // Only the right text is returned, and left is dropped.
                    return right;
                default:
                    // For example, Equal with "a" and "b" gives "a = b". An operator with no token
                    // throws from the first overload.
                    return left + " " + Operator(criterionOperator) + " " + right;
            }
        }

        protected override string FormatBytes(byte[] bytes)
        {
            // The bytes are turned into base64 text, and that text goes through FormatParam like a
            // string.
            return FormatParam(Convert.ToBase64String(bytes));
        }

        protected override string FormatArray(IEnumerable<object> items)
        {
            // ToList materializes the sequence once before FormatParam receives it.
            return FormatParam(items.ToList(), true);
        }
    }
}
