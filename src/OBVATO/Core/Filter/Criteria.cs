using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using OBVATO.Core.DataAccess;
using Newtonsoft.Json;

namespace OBVATO.Core.Filter
{
    /// <summary>
    /// Ordered list of conditions, each joined to the one before by its own operator; the first
    /// entry's operator is never written.
    /// </summary>
    [JsonObject]
    public class Criteria : ICriteria, System.Collections.IEnumerable
    {
        private List<Tuple<ICriteria, LogicalOperartors>> m_criterions;

        public Criteria()
        {
            m_criterions = new List<Tuple<ICriteria, LogicalOperartors>>();
        }

        /// <summary>
        /// The conditions held, in order (so that a collection initializer can fill a Criteria).
        /// </summary>
        public System.Collections.IEnumerator GetEnumerator()
        {
            return m_criterions.Select(x => x.Item1).GetEnumerator();
        }

        public Criteria Add(ICriteria criterion, LogicalOperartors logicalOperator = LogicalOperartors.And)
        {
            // Null and empty conditions are dropped, so callers can add optional parts without
            // checks.
            if (criterion == null || criterion.IsEmpty)
                return this;

            m_criterions.Add(new Tuple<ICriteria, LogicalOperartors>(criterion, logicalOperator));
            return this;
        }

        /// <summary>
        /// Adds one condition (callers name it c1).
        /// </summary>
        public Criteria Add(Criterion c1, LogicalOperartors logicalOperator = LogicalOperartors.And)
        {
            return Add((ICriteria)c1, logicalOperator);
        }

        /// <summary>
        /// Adds a group of conditions, kept in parentheses (callers name it sc).
        /// </summary>
        public Criteria Add(Criteria sc, LogicalOperartors logicalOperator = LogicalOperartors.And)
        {
            return Add((ICriteria)sc, logicalOperator);
        }

        /// <summary>
        /// Adds the condition "attribute of entity (or of the alias) op value", joined with And
        /// unless another operator is given.
        /// </summary>
        public Criteria Add(Enum entity, Enum attribute, object value, Criterion.Operators op = Criterion.Operators.Equal, string alias = null, LogicalOperartors logicalOperator = LogicalOperartors.And)
        {
            return Add(new Criterion(entity, attribute, value, op, alias), logicalOperator);
        }

        public int Count
        {
            get { return m_criterions.Count; }
        }
        public string ToString(IDataAccess dataAccessBase)
        {
            var queryBuilder = dataAccessBase.Storage.CreateQueryBuilder();
            StringBuilder sql = new StringBuilder();
            for (int i = 0; i < m_criterions.Count; i++)
            {
                if (i > 0)
                {
                    sql.Append(" ");
                    sql.Append(queryBuilder.Operator(m_criterions[i].Item2));
                    sql.Append(" ");
                }

                // Nested groups are parenthesised so their inner AND/OR keeps its grouping, e.g.
                // "a AND (b OR c)".
                if (m_criterions[i].Item1 is Criteria)
                    sql.Append("(");

                sql.Append(m_criterions[i].Item1.ToString(dataAccessBase));

                if (m_criterions[i].Item1 is Criteria)
                    sql.Append(")");
            }

            return sql.ToString();
        }

        /// <summary>
        /// Returns the live list, so changes made by callers alter this object.
        /// </summary>
        internal List<Tuple<ICriteria, LogicalOperartors>> GetCriterions()
        {
            return m_criterions;
        }

        public bool IsEmpty
        {
            get
            {
                return m_criterions.Count == 0;
            }
        }
        public enum LogicalOperartors
        {
            And,
            Or,
            // Other names that callers give the same operators.
            NA = And,
            OR = Or,
            AND = And,
            // The operator of a group's first criterion, which is never written.
            None = And
        }

        public List<Tuple<ICriteria, LogicalOperartors>> Criterions
        {
            get
            {
                return m_criterions;
            }

            set
            {
                this.m_criterions = value;
            }
        }
    }
}
