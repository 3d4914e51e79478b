/*
 * Plain data holder for a RENBEDOR product; JCESCSearchParameters.SetProduct copies its fields
 * into the matching search parameters.
 */
namespace OBVATO.RENBEDOR
{
    public class RENBEDORProduct
    {
        public string Family { get; set; }
        public string ProductName { get; set; }
        public string Jurisdiction { get; set; }
        public string SubJurisdiction { get; set; }
        public string SubProduct { get; set; }
        public string AdditionalInformation { get; set; }
    }
}
