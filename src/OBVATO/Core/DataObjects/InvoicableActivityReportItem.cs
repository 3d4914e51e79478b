using OBVATO.Core.DataAccess;
using OBVATO.Utilities.Extensions;
using System;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// One line of the invoicable activity report. Every value is looked up by key from the shared
    /// attribute collection.
    /// </summary>
    public class InvoicableActivityReportItem : BaseReportItem
    {
        /// <summary>
        /// Adds no state of its own. Each property below re-reads and re-casts its attribute from
        /// the collection passed to the base on every get, so nothing is cached between reads.
        /// </summary>
        public InvoicableActivityReportItem(JCAttributeCollection attributes, Context context) : base(attributes, context)
        {
        }

        /// <summary>
        /// Get the matter description in the report
        /// </summary>
        public string Description => Attributes[InvoicableActivityReportAttributes.Description].CastTo<string>();
        /// <summary>
        /// Get the matter definition  code in the report
        /// </summary>
        public string DefinitionCode => Attributes[InvoicableActivityReportAttributes.DefinitionCode].CastTo<string>();
        /// <summary>
        /// Get the matter number in the report
        /// </summary>
        public string MatterNumber => Attributes[InvoicableActivityReportAttributes.MatterNumber].CastTo<string>();
        /// <summary>
        /// Get the responsible employee in the report
        /// </summary>
        public string TecAssignee => Attributes[InvoicableActivityReportAttributes.TecAssignee].CastTo<string>();
        /// <summary>
        /// Get the employee that performed the activity in the report
        /// </summary>
        public string TecEmployee => Attributes[InvoicableActivityReportAttributes.TecEmployee].CastTo<string>();
        /// <summary>
        /// Get the matter name in the report
        /// </summary>
        public string MatterDescription => Attributes[InvoicableActivityReportAttributes.MatterDescription].CastTo<string>();
        /// <summary>
        /// Get the start date in the report
        /// </summary>
        public DateTime StartTime => Attributes[InvoicableActivityReportAttributes.StartTime].CastTo<DateTime>();
        /// <summary>
        /// Get the activity date in the report
        /// </summary>
        public DateTime? TecDate => Attributes[InvoicableActivityReportAttributes.TecDate].CastTo<DateTime?>();
        /// <summary>
        /// Get the color in the report
        /// </summary>
        public string Color => Attributes[InvoicableActivityReportAttributes.CodeColor].CastTo<string>();
        /// <summary>
        /// Get the InfoBureauIdentifiant in the report
        /// </summary>
        public string InfoBureauIdentifiant => Attributes[InvoicableActivityReportAttributes.InfoBureauIdentifiant].CastTo<string>();
        /// <summary>
        /// Get the invoicable amount in the report
        /// </summary>
        public decimal InvoicableAmount => Attributes[InvoicableActivityReportAttributes.InvoicableAmount].CastTo<decimal>();
        /// <summary>
        /// Get whether the federal sales tax (TPS) applies to the invoicable amount in the report.
        /// </summary>
        public bool IsTPS => Attributes[InvoicableActivityReportAttributes.IsTPS].CastTo<bool>();
        /// <summary>
        /// Get whether the provincial sales tax (TVQ) applies to the invoicable amount in the
        /// report.
        /// </summary>
        public bool IsTVQ => Attributes[InvoicableActivityReportAttributes.IsTVQ].CastTo<bool>();
        /// <summary>
        /// Get the activity's billing state as a raw integer in the report.
        /// </summary>
        public int State => Attributes[InvoicableActivityReportAttributes.State].CastTo<int>();
    }
}
