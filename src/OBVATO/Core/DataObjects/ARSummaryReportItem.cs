/*
 * Presents one row of a summary report as typed read-only properties. Each getter looks up its key
 * from ARSummaryReportAttributes in the Attributes collection inherited from BaseReportItem and
 * converts the stored value with CastTo, so nothing is cached and every read repeats the lookup
 * and conversion.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.DataObjects
{
    public class ARSummaryReportItem : BaseReportItem
    {
        /// <summary>
        /// Hands both arguments unchanged to the base class and adds no state of its own.
        /// </summary>
        public ARSummaryReportItem(JCAttributeCollection attributes, Context context)
            : base(attributes, context)
        {
        }

        public int MatterId { get { return Attributes[ARSummaryReportAttributes.MatterId].CastTo<int>(); } }
        /// <summary>
        /// The amount columns convert to decimal rather than a floating type, which keeps decimal
        /// values exact.
        /// </summary>
        public decimal Invoiced { get { return Attributes[ARSummaryReportAttributes.Invoiced].CastTo<decimal>(); } }
        public decimal Payment { get { return Attributes[ARSummaryReportAttributes.Payment].CastTo<decimal>(); } }
        public decimal Credit { get { return Attributes[ARSummaryReportAttributes.Credit].CastTo<decimal>(); } }
        public decimal Other { get { return Attributes[ARSummaryReportAttributes.Other].CastTo<decimal>(); } }
        public decimal Radiation { get { return Attributes[ARSummaryReportAttributes.Radiation].CastTo<decimal>(); } }
        public decimal BadDeptProv { get { return Attributes[ARSummaryReportAttributes.BadDeptProv].CastTo<decimal>(); } }
        public decimal TrustFee { get { return Attributes[ARSummaryReportAttributes.TrustFee].CastTo<decimal>(); } }
        public decimal TrustSettlement { get { return Attributes[ARSummaryReportAttributes.TrustSettlement].CastTo<decimal>(); } }
        /// <summary>
        /// Unlike the amounts, both dates convert to DateTime?, so their type allows a row to carry
        /// no date.
        /// </summary>
        public DateTime? LastInvoice { get { return Attributes[ARSummaryReportAttributes.LastInvoice].CastTo<DateTime?>(); } }
        public DateTime? LastPayment { get { return Attributes[ARSummaryReportAttributes.LastPayment].CastTo<DateTime?>(); } }
    }
}
