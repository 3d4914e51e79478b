/*
 * Exposes one time-ventilation report row (employee, time, fee code and rate) as typed, read-only
 * properties, each fetched by key from the attribute collection given to the base class and
 * converted with CastTo on every read.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataAccess.JCRP;
using OBVATO.Core.DataAccess.Providers;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.DataObjects
{
    public class TECVentilationReportItem : BaseReportItem
    {
        public TECVentilationReportItem(JCAttributeCollection attributes, Context context) : base(attributes, context) { }
        public int EmployeeId { get { return Attributes[TECVentilationReportAttributes.EmployeeId].CastTo<int>(); } }
        public string EmployeeName { get { return Attributes[TECVentilationReportAttributes.EmployeeName].CastTo<string>(); } }
        /// <summary>
        /// Time and FeeRate are cast to nullable decimals, while the two ids above and below use
        /// non-nullable int.
        /// </summary>
        public decimal? Time { get { return Attributes[TECVentilationReportAttributes.Time].CastTo<decimal?>(); } }
        public int FeeId { get { return Attributes[TECVentilationReportAttributes.FeeId].CastTo<int>(); } }
        public string FeeCode { get { return Attributes[TECVentilationReportAttributes.FeeCode].CastTo<string>(); } }
        public decimal? FeeRate { get { return Attributes[TECVentilationReportAttributes.FeeRate].CastTo<decimal?>(); } }
    }
}
