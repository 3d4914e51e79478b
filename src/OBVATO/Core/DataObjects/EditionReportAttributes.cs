/*
 * Numbers the edition report columns, matching EditionAttributes value for value.
 */
namespace OBVATO.Core.DataObjects
{
    public enum EditionReportAttributes
    {
        Name = 0,
        IsActive = 1,
        LicenceExternalId = 2
    }
}
