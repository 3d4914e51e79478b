/*
 * Lists the kinds of relation between a matter and an actor, valued implicitly from Employee = 0
 * to Adversary = 12. Every member except the last two carries a CoreStrings label key. Inserting a
 * member before the end renumbers every member after it.
 */
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
  public enum MatterActorRelationType
  {
    [LocalizableDescription("EmployeeClassTypeName", typeof(CoreStrings))]
    Employee,
    [LocalizableDescription("ColleagueClassTypeName", typeof(CoreStrings))]
    Colleague,
    [LocalizableDescription("IntervenorClassTypeName", typeof(CoreStrings))]
    Intervenor,
    [LocalizableDescription("IntervenorRelationClassTypeName", typeof(CoreStrings))]
    IntervenorRelation,
    [LocalizableDescription("CorporationInfoClassTypeName", typeof(CoreStrings))]
    CorporationInfo,
    [LocalizableDescription("AdministratorClassTypeName", typeof(CoreStrings))]
    Administrator,
    [LocalizableDescription("DirectorClassTypeName", typeof(CoreStrings))]
    Director,
    [LocalizableDescription("ShareholderClassTypeName", typeof(CoreStrings))]
    Shareholder,
    [LocalizableDescription("AccountantClassTypeName", typeof(CoreStrings))]
    Accountant,
    [LocalizableDescription("AccountantFirmRelationTypeName", typeof(CoreStrings))]
    AccountantFirm,
    [LocalizableDescription("IncorporatorClassTypeName", typeof(CoreStrings))]
    Incorporator,
    /// <summary>
    /// CorpoActor (11) has no label attribute, unlike the members above it.
    /// </summary>
    CorpoActor,
    /// <summary>
    /// The opposing party (the roles the conflict CSV import reads).
    /// </summary>
    Adversary,
  }
}
