/*
 * Names an info bureau's attributes: actor, address, currency, identifier and master flag.
 */
namespace OBVATO.Core.DataObjects
{
  public enum InfoBureauAttributes
  {
    ActorId,
    AddressId,
    CurrencyId,
    Identifiant,
    IsMaster
  }
}
