/*
 * Supplies host and API credentials for the case account and the Notaire account.
 */
namespace OBVATO.Consigno
{
    public interface IConsignoAccountParamsProvider
    {
        ConsignoAccountParameters GetConsignoCaseAccount();
        ConsignoAccountParameters GetConsignoNotaireAccount();
    }
}
