/*
 * Lists five entity types, with Director as the default zero value.
 */
namespace OBVATO.ESCCRAC.UI
{
    public enum EntityType
    {
        Director,
        Officer,
        Shareholder,
        Signatory,
        Incorporator
    }
}
