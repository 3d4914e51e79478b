/*
 * Exposes one row of the corporate agent report as typed, read-only properties over the attributes
 * handed to the constructor. Every value is read through CastTo at each access. Nothing is cached,
 * and nothing is written back.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// One row of the corporate agent report.
    /// </summary>
    public class CorpoAgentReportItem : BaseReportItem
    {
        public CorpoAgentReportItem(JCAttributeCollection attributes, Context context) : base(attributes, context)
        {
        }

        /// <summary>
        /// CorpoId and ActorId are read as plain int, since every row of the report names a
        /// corporation and an actor.
        /// </summary>
        public int CorpoId => Attributes[CorpoAgentReportAttributes.CorpoId].CastTo<int>();
        public int ActorId => Attributes[CorpoAgentReportAttributes.ActorId].CastTo<int>();
        public string ActorName => Attributes[CorpoAgentReportAttributes.ActorName].CastTo<string>();
        /// <summary>
        /// The responsible person, function, dates and jurisdiction are read as nullable types, so
        /// a row may lack any of them. Each id travels with its display name, so no lookup is
        /// needed.
        /// </summary>
        public int? ResponsibleId => Attributes[CorpoAgentReportAttributes.ResponsibleId].CastTo<int?>();
        public string ResponsibleName => Attributes[CorpoAgentReportAttributes.ResponsibleName].CastTo<string>();
        public int? FunctionId => Attributes[CorpoAgentReportAttributes.FunctionId].CastTo<int?>();
        public string FunctionName => Attributes[CorpoAgentReportAttributes.FunctionName].CastTo<string>();
        public DateTime? StartDate => Attributes[CorpoAgentReportAttributes.StartDate].CastTo<DateTime?>();
        public DateTime? EndDate => Attributes[CorpoAgentReportAttributes.EndDate].CastTo<DateTime?>();
        public int? JurisdictionId => Attributes[CorpoAgentReportAttributes.JurisdictionId].CastTo<int?>();
        public string JurisdictionName => Attributes[CorpoAgentReportAttributes.JurisdictionName].CastTo<string>();
    }
}
