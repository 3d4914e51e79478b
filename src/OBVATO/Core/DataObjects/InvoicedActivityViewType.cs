/*
 * Lists the views of invoiced activities, with explicit values 0 to 6, and tags each primary view
 * except TecDetailed with a CoreStrings label key. The lower block adds alias names that share
 * those values, so a switch cannot hold an alias and its primary as separate cases, since they are
 * the same value.
 */
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
  public enum InvoicedActivityViewType
  {
    [LocalizableDescription("ViewTypeDetail", typeof(CoreStrings))]
    Detailed = 0,
    [LocalizableDescription("MatterClassTypeName", typeof(CoreStrings))]
    Matters = 1,
    [LocalizableDescription("ViewTypeEmploye", typeof(CoreStrings))]
    Employee = 2,
    [LocalizableDescription("ViewTypeEmployeMatter", typeof(CoreStrings))]
    EmployeeMatter = 3,
    [LocalizableDescription("ViewTypeEmployeCode", typeof(CoreStrings))]
    EmployeeCode = 4,
    [LocalizableDescription("ViewTypeCode", typeof(CoreStrings))]
    Code = 5,
    /// <summary>
    /// TecDetailed (6) and its alias ByNumberTecDate carry no label attribute.
    /// </summary>
    TecDetailed = 6,

    // Other names callers give the same views (with the same label, whichever name ToString gives).
    [LocalizableDescription("ViewTypeDetail", typeof(CoreStrings))]
    Detail = Detailed,
    ByNumberTecDate = TecDetailed,
    [LocalizableDescription("MatterClassTypeName", typeof(CoreStrings))]
    ByMatter = Matters,
    [LocalizableDescription("ViewTypeEmploye", typeof(CoreStrings))]
    ByEmploye = Employee,
    /// <summary>
    /// This alias maps to Employee (2), so it repeats Employee's label.
    /// </summary>
    [LocalizableDescription("ViewTypeEmploye", typeof(CoreStrings))]
    ByEmployeeMatter = Employee,
    [LocalizableDescription("ViewTypeEmployeMatter", typeof(CoreStrings))]
    MatterEmploye = EmployeeMatter,
    [LocalizableDescription("ViewTypeEmployeMatter", typeof(CoreStrings))]
    ByEmployeeMatterCode = EmployeeMatter,
    /// <summary>
    /// This alias and EmployeeAbsence both resolve to EmployeeCode (4); ByCode and ByAbsenceCode
    /// likewise both resolve to Code (5).
    /// </summary>
    [LocalizableDescription("ViewTypeEmployeCode", typeof(CoreStrings))]
    ByEmployeeMatterTimeCode = EmployeeCode,
    [LocalizableDescription("ViewTypeEmployeCode", typeof(CoreStrings))]
    EmployeeAbsence = EmployeeCode,
    [LocalizableDescription("ViewTypeCode", typeof(CoreStrings))]
    ByCode = Code,
    [LocalizableDescription("ViewTypeCode", typeof(CoreStrings))]
    ByAbsenceCode = Code,
  }
}
