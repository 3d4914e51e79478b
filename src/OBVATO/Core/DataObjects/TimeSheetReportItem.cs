/*
 * Exposes one row of a time-sheet report as typed read-only properties. The constructor passes the
 * attribute collection and context to BaseReportItem. Each property then looks up its value in the
 * inherited Attributes by a TimeSheetReportAttributes key and converts it with CastTo. Nothing is
 * cached, so every read repeats the lookup and conversion against the collection's current
 * contents.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Declares no fields of its own, so the item shows whatever the supplied collection holds at
    /// the moment a property is read.
    /// </summary>
    public class TimeSheetReportItem : BaseReportItem
    {
        /// <summary>
        /// Does no work beyond the base call, so any problem with a single attribute can only
        /// appear when its property is read, not when the item is built.
        /// </summary>
        public TimeSheetReportItem(JCAttributeCollection attributes, Context context) : base(attributes, context) { }
        /// <summary>
        /// Every property follows this pattern: the TimeSheetReportAttributes key picks the entry,
        /// and the type argument of CastTo sets the result type, which must match the property
        /// type.
        /// </summary>
        public int TimeEntryId => Attributes[TimeSheetReportAttributes.TimeEntryId].CastTo<int>();
        public int ActivityId => Attributes[TimeSheetReportAttributes.ActivityId].CastTo<int>();
        public int ActorId => Attributes[TimeSheetReportAttributes.ActorId].CastTo<int>();
        public string ActorName => Attributes[TimeSheetReportAttributes.ActorName].CastTo<string>();
        public int UserLoginId => Attributes[TimeSheetReportAttributes.UserLoginId].CastTo<int>();
        public string UserLoginIdentifier => Attributes[TimeSheetReportAttributes.UserLoginIdentifier].CastTo<string>();
        public int InfoBureauId => Attributes[TimeSheetReportAttributes.InfoBureauId].CastTo<int>();
        public string InfoBureauIdentifiant => Attributes[TimeSheetReportAttributes.InfoBureauIdentifiant].CastTo<string>();
        public int MatterId => Attributes[TimeSheetReportAttributes.MatterId].CastTo<int>();
        public string MatterNumber => Attributes[TimeSheetReportAttributes.MatterNumber].CastTo<string>();
        public int ClientActorId => Attributes[TimeSheetReportAttributes.ClientActorId].CastTo<int>();
        public string ClientNumber => Attributes[TimeSheetReportAttributes.ClientNumber].CastTo<string>();
        public string MatterFullDescription => Attributes[TimeSheetReportAttributes.MatterFullDescription].CastTo<string>();
        public int DefinitionId => Attributes[TimeSheetReportAttributes.DefinitionId].CastTo<int>();
        public string DefinitionCode => Attributes[TimeSheetReportAttributes.DefinitionCode].CastTo<string>();
        public string DefinitionColor => Attributes[TimeSheetReportAttributes.DefinitionColor].CastTo<string>();
        public string Description => Attributes[TimeSheetReportAttributes.Description].CastTo<string>();
        /// <summary>
        /// ElapsedTime is a plain decimal and cannot be null, unlike the time, fee and outlay split
        /// amounts further down.
        /// </summary>
        public decimal ElapsedTime => Attributes[TimeSheetReportAttributes.ElapsedTime].CastTo<decimal>();
        public System.DateTime OccurredOn => Attributes[TimeSheetReportAttributes.OccurredOn].CastTo<System.DateTime>();
        public int FeeId => Attributes[TimeSheetReportAttributes.FeeId].CastTo<int>();
        public string FeeCode => Attributes[TimeSheetReportAttributes.FeeCode].CastTo<string>();
        public decimal TotalValue => Attributes[TimeSheetReportAttributes.TotalValue].CastTo<decimal>();
        public string Note => Attributes[TimeSheetReportAttributes.Note].CastTo<string>();
        public bool Billable => Attributes[TimeSheetReportAttributes.Billable].CastTo<bool>();
        public bool IsLegalFees => Attributes[TimeSheetReportAttributes.IsLegalFees].CastTo<bool>();
        public bool IsOutlay => Attributes[TimeSheetReportAttributes.IsOutlay].CastTo<bool>();
        /// <summary>
        /// From here on, amounts are cast to decimal?, so these properties can return null where
        /// the int, bool and plain decimal ones above cannot; callers that add them up must handle
        /// null.
        /// </summary>
        public decimal? Quantity => Attributes[TimeSheetReportAttributes.Quantity].CastTo<decimal?>();
        public decimal? UnitPrice => Attributes[TimeSheetReportAttributes.UnitPrice].CastTo<decimal?>();
        public decimal? OutlayBillable => Attributes[TimeSheetReportAttributes.OutlayBillable].CastTo<decimal?>();
        public decimal? OutlayNonBillable => Attributes[TimeSheetReportAttributes.OutlayNonBillable].CastTo<decimal?>();
        public decimal? FeeBillable => Attributes[TimeSheetReportAttributes.FeeBillable].CastTo<decimal?>();
        public decimal? FeeNonBillable => Attributes[TimeSheetReportAttributes.FeeNonBillable].CastTo<decimal?>();
        public decimal? TimeBillable => Attributes[TimeSheetReportAttributes.TimeBillable].CastTo<decimal?>();
        public decimal? TimeNonBillable => Attributes[TimeSheetReportAttributes.TimeNonBillable].CastTo<decimal?>();
        /// <summary>
        /// Timer state read from the same row: ChronoLastActivation can be null, while ChronoActive
        /// and ChronoTimeOffset cannot.
        /// </summary>
        public int ChronoId => Attributes[TimeSheetReportAttributes.ChronoId].CastTo<int>();
        public decimal ChronoTimeOffset => Attributes[TimeSheetReportAttributes.ChronoTimeOffset].CastTo<decimal>();
        public bool ChronoActive => Attributes[TimeSheetReportAttributes.ChronoActive].CastTo<bool>();
        public System.DateTime? ChronoLastActivation => Attributes[TimeSheetReportAttributes.ChronoLastActivation].CastTo<System.DateTime?>();
    }
}
