/*
 * Names an intervenor role definition's role item, reference flag and matter types.
 */
namespace OBVATO.Core.DataObjects
{
  public enum IntervenorRoleDefAttributes
  {
    RoleClassItemId,
    IsReference,
    MatterTypeSystemIds
  }
}
