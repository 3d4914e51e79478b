using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
  /// <summary>
  /// Values are fixed explicitly, so changing any of them changes what a stored choice means.
  /// </summary>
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
    /// TecDetailed has no LocalizableDescription and so no localized label.
    /// </summary>
    TecDetailed = 6
  }
}
