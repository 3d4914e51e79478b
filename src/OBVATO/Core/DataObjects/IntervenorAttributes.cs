/*
 * Names an intervenor's attributes: matter, actor, adverse-party flag and reference number.
 */
namespace OBVATO.Core.DataObjects
{
  public enum IntervenorAttributes
  {
    MatterId,
    ActorId,
    IsAdverseParty,
    ReferenceNumber
  }
}
