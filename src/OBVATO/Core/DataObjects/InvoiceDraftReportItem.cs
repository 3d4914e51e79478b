/*
 * Exposes one row of an invoice draft report as typed, read-only values taken from the attribute
 * collection passed to the base class. Each getter looks up its entry and converts it with CastTo
 * on every access, so nothing is cached. MatterRef is the only settable member and is not filled
 * from the attributes.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities.Extensions;
using System;

namespace OBVATO.Core.DataObjects
{
    public class InvoiceDraftReportItem : BaseReportItem
    {
        public InvoiceDraftReportItem(JCAttributeCollection attributes, Context context) : base(attributes, context) { }

        public int MatterId => Attributes[InvoiceDraftReportAttributes.MatterId].CastTo<int>();

        /// <summary>
        /// Starts as null and is never set here; nothing in this class ties it to MatterId.
        /// </summary>
        public Matter MatterRef { get; set; }

        public string MatterNumber => Attributes[InvoiceDraftReportAttributes.MatterNumber].CastTo<string>();

        public string Client => Attributes[InvoiceDraftReportAttributes.Client].CastTo<string>();

        public string Description => Attributes[InvoiceDraftReportAttributes.Description].CastTo<string>();

        public DateTime InvoiceDate => Attributes[InvoiceDraftReportAttributes.InvoiceDate].CastTo<DateTime>();

        public DateTime ModifiedOn => Attributes[InvoiceDraftReportAttributes.ModifiedOn].CastTo<DateTime>();

        /// <summary>
        /// SubTotal and Total are read as separate attributes, and neither is computed from the
        /// other here.
        /// </summary>
        public decimal SubTotal => Attributes[InvoiceDraftReportAttributes.SubTotal].CastTo<decimal>();

        public decimal Total => Attributes[InvoiceDraftReportAttributes.Total].CastTo<decimal>();

        public int StatusId => Attributes[InvoiceDraftReportAttributes.StatusId].CastTo<int>();

        public string StatusName => Attributes[InvoiceDraftReportAttributes.StatusName].CastTo<string>();
    }

}
