using System.Linq;

namespace OBVATO.DataImporter.MatterXml
{
    /// <summary>
    /// An address of the file; country is the country's name, province its abbreviation.
    /// </summary>
    public class AddressOmnis
    {
        public string address1 { get; set; }
        public string city { get; set; }
        public string province { get; set; }
        public string postal_code { get; set; }
        public string country { get; set; }

        /// <summary>
        /// The address on one line, its filled parts separated by commas (the event location of the
        /// matter).
        /// </summary>
        public string ToLocation()
        {
            return string.Join(", ", new[] { address1, city, province, postal_code, country }
                .Where(x => !string.IsNullOrWhiteSpace(x))
                .Select(x => x.Trim()));
        }
    }
}
