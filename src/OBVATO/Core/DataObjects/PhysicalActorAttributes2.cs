/*
 * Names two more physical actor attributes: marital status and spouse.
 */
namespace OBVATO.Core.DataObjects
{
  public enum PhysicalActorAttributes2
  {
    MaritalStatus,
    SpouseActorId
  }
}
