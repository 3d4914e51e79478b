/*
 * Exposes one row of an external outlay report as typed, read-only properties over the attribute
 * collection held by the base report item. Each getter reads its key from that collection and
 * converts it with CastTo on every access, with nothing cached.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Utilities.Extensions;
using System;

namespace OBVATO.Core.DataObjects
{
    public class ExternalOutlayReportItem : BaseReportItem
    {
        /// <summary>
        /// Hands both arguments to the base class and keeps no state of its own.
        /// </summary>
        public ExternalOutlayReportItem(JCAttributeCollection attributes, Context context)
            : base(attributes, context)
        {

        }

        #region Properties

        /// <summary>
        /// Unlike the document item, ids here are cast to non-nullable int, so a caller can't test
        /// for a missing id through these properties.
        /// </summary>
        public int ActivityId { get { return Attributes[ExternalOutlayReportAttributes.ActivityId].CastTo<int>(); } }
        public int MatterId { get { return Attributes[ExternalOutlayReportAttributes.MatterId].CastTo<int>(); } }
        public string ExistingMatterNumber { get { return Attributes[ExternalOutlayReportAttributes.ExistingMatterNumber].CastTo<string>(); } }
        public string ExternalId { get { return Attributes[ExternalOutlayReportAttributes.ExternalId].CastTo<string>(); } }
        public string MatterNumber { get { return Attributes[ExternalOutlayReportAttributes.MatterNumber].CastTo<string>(); } }
        public string ActivityCode { get { return Attributes[ExternalOutlayReportAttributes.ActivityCode].CastTo<string>(); } }
        public string ActivityDescription { get { return Attributes[ExternalOutlayReportAttributes.ActivityDescription].CastTo<string>(); } }
        /// <summary>
        /// OccurredOn is the only nullable value-type property here, so a row may carry no date.
        /// </summary>
        public DateTime? OccurredOn { get { return Attributes[ExternalOutlayReportAttributes.OccurredOn].CastTo<DateTime?>(); } }
        /// <summary>
        /// Quantity, Price and Amount are each read from their own attribute, and Amount is not
        /// computed from the other two in this class.
        /// </summary>
        public decimal Quantity { get { return Attributes[ExternalOutlayReportAttributes.Quantity].CastTo<decimal>(); } }
        public decimal Price { get { return Attributes[ExternalOutlayReportAttributes.Price].CastTo<decimal>(); } }
        public decimal Amount { get { return Attributes[ExternalOutlayReportAttributes.Amount].CastTo<decimal>(); } }
        public string Note { get { return Attributes[ExternalOutlayReportAttributes.Note].CastTo<string>(); } }
        public string Source { get { return Attributes[ExternalOutlayReportAttributes.Source].CastTo<string>(); } }
        public string ActorName { get { return Attributes[ExternalOutlayReportAttributes.ActorName].CastTo<string>(); } }
        public int ActorId { get { return Attributes[ExternalOutlayReportAttributes.ActorId].CastTo<int>(); } }
        /// <summary>
        /// Inactive is cast to a plain bool, so an absent flag can't be told apart from false here.
        /// </summary>
        public bool Inactive { get { return Attributes[ExternalOutlayReportAttributes.Inactive].CastTo<bool>();  } }
    }
    #endregion Properties
}
