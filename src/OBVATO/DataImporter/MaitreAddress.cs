namespace OBVATO.DataImporter
{
    /// <summary>
    /// One address of a contact (tblMMAddresses); Country is the country code read for
    /// pMMCountryID, CA when unknown.
    /// </summary>
    public class MaitreAddress
    {
        public int ID { get; set; }
        public int pMMAddressTypeID { get; set; }
        public string Street { get; set; }
        public string City { get; set; }
        public string Region { get; set; }
        public int pMMCountryID { get; set; }
        public string PostalCode { get; set; }
        public string Country { get; set; }
    }
}
