/*
 * Presents one row of an invoiced-activity report as typed, read-only properties over an attribute
 * collection, joining time entry, matter, definition, fee and invoice columns. The constructor
 * hands the collection and context to BaseReportItem. Each property looks up its key in
 * InvoicedActivityReportAttributes and converts the stored value with CastTo on every read. No
 * value is stored in this class.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Utilities.Extensions;
using System;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Holds no fields of its own; every property reads from the inherited Attributes.
    /// </summary>
    public class InvoicedActivityReportItem : BaseReportItem
    {
        /// <summary>
        /// Passes both arguments straight to BaseReportItem and adds no checks of its own.
        /// </summary>
        public InvoicedActivityReportItem(JCAttributeCollection attributes, Context context) : base(attributes, context)
        {
        }

        #region Properties

        //Time Entry
        /// <summary>
        /// Primary Key
        /// type: String, pattern = MATTERID-TIMEENTRYID-FEEID
        /// Combien of the different Invoice tables Primary Key
        /// Used to hopefully verify / match existing comparable reports
        /// Invoice+TimeEntry = MATTERID-TIMEENTRYID-FEEID
        /// Invoice(Fixed)    = MATTERID-TIMEENTRYID-FEEID
        /// TimeEntry         = MATTERID-TIMEENTRYID-FEEID
        /// </summary>
        public string UniqueCombinedId => Attributes[InvoicedActivityReportAttributes.UniqueCombinedId].CastTo<string>();

        /// <summary>
        /// Primary Key
        /// </summary>
        public int TimeEntryId => Attributes[InvoicedActivityReportAttributes.TimeEntryId].CastTo<int>();
        /// <summary>
        /// These cast to a non-nullable int, unlike the int? properties further down, so an absent
        /// id cannot come back as null through them.
        /// </summary>
        public int ActivityId => Attributes[InvoicedActivityReportAttributes.ActivityId].CastTo<int>();
        public int EmployeeId => Attributes[InvoicedActivityReportAttributes.EmployeeId].CastTo<int>();
        public string EmployeeName => Attributes[InvoicedActivityReportAttributes.EmployeeName].CastTo<string>();
        /// <summary>
        /// Info Bureau = Matter
        /// </summary>
        public int InfoBureauId => Attributes[InvoicedActivityReportAttributes.InfoBureauId].CastTo<int>();
        /// <summary>
        /// MatterNumber
        /// </summary>
        public string InfoBureauIdentifiant => Attributes[InvoicedActivityReportAttributes.InfoBureauIdentifiant].CastTo<string>();
        /// <summary>
        /// Reads its own key beside InfoBureauId; nothing here ties the two values together.
        /// </summary>
        public int MatterId => Attributes[InvoicedActivityReportAttributes.MatterId].CastTo<int>();
        /// <summary>
        /// MatterNumber
        /// </summary>
        public string MatterNumber => Attributes[InvoicedActivityReportAttributes.MatterNumber].CastTo<string>();
        /// <summary>
        /// Plain string lookup, returned as stored with no trimming or formatting.
        /// </summary>
        public string MatterDescription => Attributes[InvoicedActivityReportAttributes.MatterDescription].CastTo<string>();
        public string ClientName => Attributes[InvoicedActivityReportAttributes.ClientName].CastTo<string>();
        /// <summary>
        /// ERCActorId and ERDActorId read two distinct keys, each cast to a non-nullable int.
        /// </summary>
        public int ERCActorId => Attributes[InvoicedActivityReportAttributes.ERCActorId].CastTo<int>();
        public int ERDActorId => Attributes[InvoicedActivityReportAttributes.ERDActorId].CastTo<int>();

        /// <summary>
        /// TimeKeepingCode Definition
        /// </summary>
        public int DefinitionId => Attributes[InvoicedActivityReportAttributes.DefinitionId].CastTo<int>();
        /// <summary>
        /// Belongs with DefinitionId above. The code and the color come back as raw strings; the
        /// color is not parsed here.
        /// </summary>
        public string DefinitionCode => Attributes[InvoicedActivityReportAttributes.DefinitionCode].CastTo<string>();
        public string DefinitionColor => Attributes[InvoicedActivityReportAttributes.DefinitionColor].CastTo<string>();
        /// <summary>
        /// Returned as stored, separate from MatterDescription.
        /// </summary>
        public string Description => Attributes[InvoicedActivityReportAttributes.Description].CastTo<string>();

        /// <summary>
        /// EntityState
        /// </summary>
        public int? ActivityState => Attributes[InvoicedActivityReportAttributes.State].CastTo<int?>();
        /// <summary>
        /// Time in hours
        /// </summary>
        public decimal ElapsedTime => Attributes[InvoicedActivityReportAttributes.ElapsedTime].CastTo<decimal>();
        /// <summary>
        /// OccurredOn is non-nullable while EndTime below is DateTime?, so a row may lack an end
        /// time but OccurredOn always yields a DateTime.
        /// </summary>
        public DateTime OccurredOn => Attributes[InvoicedActivityReportAttributes.OccurredOn].CastTo<DateTime>();
        /// <summary>
        /// Any duration is left to callers; this property is not checked against OccurredOn or
        /// ElapsedTime.
        /// </summary>
        public DateTime? EndTime => Attributes[InvoicedActivityReportAttributes.EndTime].CastTo<DateTime?>();

        //Fee
        /// <summary>
        /// FK
        /// </summary>
        public int FeeId => Attributes[InvoicedActivityReportAttributes.FeeId].CastTo<int>();
        /// <summary>
        /// Fee
        /// </summary>
        public string FeeCode => Attributes[InvoicedActivityReportAttributes.FeeCode].CastTo<string>();
        /// <summary>
        /// The set Rate for the activity
        /// </summary>
        public decimal FeeRate => Attributes[InvoicedActivityReportAttributes.FeeRate].CastTo<decimal>();
        /// <summary>
        /// Is endrolled
        /// Takes into account Matter / Matter Staff Role / Mattter Billing Code relationship
        /// </summary>
        public bool Billable => Attributes[InvoicedActivityReportAttributes.Billable].CastTo<bool>();
        /// <summary>
        /// IsLegalFees and IsOutlay read separate keys, and nothing here stops both from being true
        /// at once.
        /// </summary>
        public bool IsLegalFees => Attributes[InvoicedActivityReportAttributes.IsLegalFees].CastTo<bool>();
        public bool IsOutlay => Attributes[InvoicedActivityReportAttributes.IsOutlay].CastTo<bool>();

        /// <summary>
        /// Decimal = In hour equivalent = Time
        /// Or Decimal.Zero = No Time
        /// </summary>
        public decimal Quantity => Attributes[InvoicedActivityReportAttributes.Quantity].CastTo<decimal>();
        /// <summary>
        /// Read on its own, apart from Quantity and FeeRate; no amount is computed here. For
        /// example, a Quantity of 1.5 and a UnitPrice of 200 come back as stored, and any 300 total
        /// is left to callers.
        /// </summary>
        public decimal UnitPrice => Attributes[InvoicedActivityReportAttributes.UnitPrice].CastTo<decimal>();
        /// <summary>
        /// Non-nullable, while InvoiceDate, InvoicePriceMode and InvoiceType below are nullable.
        /// </summary>
        public int InvoiceId => Attributes[InvoicedActivityReportAttributes.InvoiceId].CastTo<int>();
        public DateTime? InvoiceDate => Attributes[InvoicedActivityReportAttributes.InvoiceDate].CastTo<DateTime?>();
        public string InvoiceNumber => Attributes[InvoicedActivityReportAttributes.InvoiceNumber].CastTo<string>();
        /// <summary>
        /// InvoicePriceMode and InvoiceType stay raw int? codes with no mapping to named values.
        /// </summary>
        public int? InvoicePriceMode => Attributes[InvoicedActivityReportAttributes.InvoicePriceMode].CastTo<int?>();
        public DateTime? TecDate => Attributes[InvoicedActivityReportAttributes.TecDate].CastTo<DateTime?>();
        public int? InvoiceType => Attributes[InvoicedActivityReportAttributes.InvoiceType].CastTo<int?>();
        /// <summary>
        /// Outlay through TimePB are all decimal?, so an absent value can be null, distinct from
        /// zero, and callers adding them up must handle null.
        /// </summary>
        public decimal? Outlay => Attributes[InvoicedActivityReportAttributes.Outlay].CastTo<decimal?>();
        public decimal? FeeBillableHourly => Attributes[InvoicedActivityReportAttributes.FeeBillableHourly].CastTo<decimal?>();
        public decimal? FeeBillableFixed => Attributes[InvoicedActivityReportAttributes.FeeBillableFixed].CastTo<decimal?>();
        public decimal? TimeBillable => Attributes[InvoicedActivityReportAttributes.TimeBillable].CastTo<decimal?>();
        public decimal? TimeNonBillable => Attributes[InvoicedActivityReportAttributes.TimeNonBillable].CastTo<decimal?>();
        public decimal? TimePB => Attributes[InvoicedActivityReportAttributes.TimePB].CastTo<decimal?>();
        #endregion
    }
}
