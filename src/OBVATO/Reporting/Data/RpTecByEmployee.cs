/*
 * Plain data shapes for time-entry reports with no logic of their own. A report holds overall
 * totals plus either per-employee rows or per-employee rows with nested per-matter rows. Alongside
 * these it carries a ventilation list that breaks each employee's time down by fee code and rate.
 */
using System.Collections.Generic;

namespace OBVATO.Reporting.Data
{
    /// <summary>
    /// Report root for the flat per-employee layout.
    /// </summary>
    public class RpTecByEmployees
    {
        public decimal TotalTime { get; set; }
        public decimal TotalFee { get; set; }
        public decimal TotalOutlay { get; set; }
        public decimal TotalAmount { get; set; }
        public IEnumerable<RpTecByEmployee> Employees { get; set; }
        public IEnumerable<RpTecVentilationEmployee> Ventilations { get; set; }
    }
    public class RpTecByEmployee
    {
        public int EmployeeId { get; set; }
        public string EmployeeName { get; set; }
        public decimal TotalTime { get; set; }
        public decimal TotalFee { get; set; }
        public decimal TotalOutlay { get; set; }
        public decimal TotalAmount { get; set; }
        /// <summary>
        /// Counts of distinct clients and matters for the employee, kept as long values.
        /// </summary>
        public long ClientCount { get; set; }
        public long MatterCount { get; set; }
    }
    /// <summary>
    /// Same totals as RpTecByEmployees, but each employee carries a per-matter breakdown.
    /// </summary>
    public class RpTecByEmployeeMatters
    {
        public decimal TotalTime { get; set; }
        public decimal TotalFee { get; set; }
        public decimal TotalOutlay { get; set; }
        public decimal TotalAmount { get; set; }
        public IEnumerable<RpTecByEmployeeMatter> Employees { get; set; }
        public IEnumerable<RpTecVentilationEmployee> Ventilations { get; set; }
    }
    public class RpTecByEmployeeMatter
    {
        public int EmployeeId { get; set; }
        public string EmployeeName { get; set; }
        public decimal TotalTime { get; set; }
        public decimal TotalFee { get; set; }
        public decimal TotalOutlay { get; set; }
        public decimal TotalAmount { get; set; }
        public IEnumerable<RpTecByMatter> Matters { get; set; }
    }
    /// <summary>
    /// One matter line under an employee in the nested layout.
    /// </summary>
    public class RpTecByMatter
    {
        public int MatterId { get; set; }
        public string MatterNumber { get; set; }
        public string MatterDescription { get; set; }
        public decimal TotalTime { get; set; }
        public decimal TotalFee { get; set; }
        public decimal TotalOutlay { get; set; }
        public decimal TotalAmount { get; set; }
    }
    /// <summary>
    /// Groups one employee's fee-code lines in the ventilation section.
    /// </summary>
    public class RpTecVentilationEmployee
    {
        public int EmployeeId { get; set; }
        public string EmployeeName { get; set; }
        public IEnumerable<RpTecVentilation> EmployeeVentilations { get; set; }
    }

    /// <summary>
    /// One fee code's rate and the time recorded under it.
    /// </summary>
    public class RpTecVentilation
    {
        public int FeeId { get; set; }

        public string FeeCode { get; set; }

        public decimal FeeRate { get; set; }

        public decimal Time { get; set; }
    }
}
