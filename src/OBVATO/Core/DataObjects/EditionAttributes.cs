/*
 * Numbers the three edition attributes: Name, IsActive and LicenceExternalId.
 */
namespace OBVATO.Core.DataObjects
{
    public enum EditionAttributes
    {
        Name = 0,
        IsActive = 1,
        LicenceExternalId = 2
    }
}
