namespace OBVATO.RENBEDOR
{
    /// <summary>
    /// An address of an Ontario corporation profile report, as its seven lines: care-of, two
    /// street lines, suite, city, province, country (with the postal code taken out).
    /// </summary>
    public class JCESCOBNISAddress
    {
        public string COLine { get; set; }
        public string MainStreetNumberName { get; set; }
        public string SecondMainStreetNumberName { get; set; }
        public string Suite { get; set; }
        public string City { get; set; }
        public string Province { get; set; }
        public string Country { get; set; }
        public string PostalCode { get; set; }

        /// <summary>
        /// The province or state of the address; null when the report gives none.
        /// </summary>
        public string State
        {
            get { return string.IsNullOrEmpty(Province) ? null : Province; }
        }
    }
}
