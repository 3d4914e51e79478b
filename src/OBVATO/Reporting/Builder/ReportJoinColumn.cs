using System;

namespace OBVATO.Reporting.Builder
{
    /// <summary>
    /// A column of one of the tables that a report's query joins: the entity (table) and its
    /// attribute, as new Criterion(entity, attribute, value, operator) names them.
    /// </summary>
    public sealed class ReportJoinColumn
    {
        public ReportJoinColumn(Enum entity, Enum attribute)
        {
            Entity = entity;
            Attribute = attribute;
        }

        public Enum Entity { get; }

        public Enum Attribute { get; }
    }
}
