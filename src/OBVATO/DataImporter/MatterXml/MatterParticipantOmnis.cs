namespace OBVATO.DataImporter.MatterXml
{
    /// <summary>
    /// A person of the matter: is_client and is_adverse_party are "yes" or "no".
    /// </summary>
    public class MatterParticipantOmnis
    {
        public IdOmnis participant_id { get; set; }
        public string name { get; set; }
        public string firstname { get; set; }
        public AddressOmnis residence_address { get; set; }
        public string residence_tel { get; set; }
        public string business_tel { get; set; }
        public string is_client { get; set; }
        public string is_adverse_party { get; set; }
    }
}
