/*
 * Presents one fee report row as typed, read-only properties. Each property looks up its key in
 * the attribute collection held by the base report item and converts the value with CastTo on
 * every read, so nothing is cached between reads.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.DataObjects
{
    public class FeeReportItem : BaseReportItem
    {
        /// <summary>
        /// Holds no state of its own and hands both arguments straight to the base class.
        /// </summary>
        public FeeReportItem(JCAttributeCollection attributes, Context context) : base(attributes, context) { }

        public int ObjectId => Attributes[FeeReportAttributes.ObjectId].CastTo<int>();

        public string ObjectName => Attributes[FeeReportAttributes.ObjectName].CastTo<string>();

        public int ObjectClassId => Attributes[FeeReportAttributes.ObjectClassId].CastTo<int>();

        public string ObjectClassName => Attributes[FeeReportAttributes.ObjectClassName].CastTo<string>();

        public int InfoBureauId => Attributes[FeeReportAttributes.InfoBureauId].CastTo<int>();

        public string InfoBureauName => Attributes[FeeReportAttributes.InfoBureauName].CastTo<string>();

        public int Rank => Attributes[FeeReportAttributes.Rank].CastTo<int>();

        /// <summary>
        /// Reads the level as a nullable int, unlike the plain int properties above.
        /// </summary>
        public int? LevelId => Attributes[FeeReportAttributes.LevelId].CastTo<int?>();

        public string LevelValue => Attributes[FeeReportAttributes.LevelValue].CastTo<string>();

        public string Code => Attributes[FeeReportAttributes.Code].CastTo<string>();

        public string Description => Attributes[FeeReportAttributes.Description].CastTo<string>();

        public FeeOperation Operation => Attributes[FeeReportAttributes.Operation].CastTo<FeeOperation>();

        public decimal Amount => Attributes[FeeReportAttributes.Amount].CastTo<decimal>();

        /// <summary>
        /// Start and End are read as nullable DateTime values.
        /// </summary>
        public DateTime? Start => Attributes[FeeReportAttributes.Start].CastTo<DateTime?>();

        public DateTime? End => Attributes[FeeReportAttributes.End].CastTo<DateTime?>();
    }
}
