/*
 * Lookup row: an int ID, the text columns Fr, En and Code, and two phone strings. Keeping the
 * phone values as strings preserves leading zeros and signs.
 */
namespace OBVATO.DataImporter
{
    public class MaitreCountry
    {
        public int ID { get; set; }
        public string Fr { get; set; }
        public string En { get; set; }
        public string Code { get; set; }
        public string PhoneCountryCode { get; set; }
        public string PhoneIDD { get; set; }
    }
}
