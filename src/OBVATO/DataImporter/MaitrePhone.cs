namespace OBVATO.DataImporter
{
    /// <summary>
    /// One phone number of a contact (tblMMPhones), with its type kept as an ID.
    /// </summary>
    public class MaitrePhone
    {
        public int ID { get; set; }
        public int pMMPhoneTypeID { get; set; }
        public string AreaCode { get; set; }
        public string PhoneNumber { get; set; }
        public string Extension { get; set; }
        public int pMMCountryCodeID { get; set; }
    }
}
