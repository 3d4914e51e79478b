namespace OBVATO.Core.BusinessTools.LEDESXML20
{
    using System.Globalization;
    using System.Xml.Serialization;

    /// <summary>
    /// Clase para mapeo de elemento de TKSum
    /// </summary>
    public class TKSumSegment
    {
        /// <summary>
        /// Tag de tk_id
        /// </summary>
        [XmlElement(ElementName = "tk_id")]
        public string Id { get; set; }
        /// <summary>
        /// Tag de tk_lname
        /// </summary>
        [XmlElement(ElementName = "tk_lname")]
        public string LastName { get; set; }
        /// <summary>
        /// Tag de tk_fname
        /// </summary>
        [XmlElement(ElementName = "tk_fname")]
        public string FirstName { get; set; }
        /// <summary>
        /// Tag de tk_level
        /// </summary>
        [XmlElement(ElementName = "tk_level")]
        public string Level { get; set; }
        /// <summary>
        /// Variable de apoyo para tk_rate
        /// </summary>
        [XmlIgnore]
        public decimal Rate { get; set; }
        /// <summary>
        /// Tag de tk_rate
        /// </summary>
        [XmlElement(ElementName = "tk_rate")]
        public string RateStr
        {
            get
            {
                // The rate is written with four decimals, so 350 is written as 350.0000.
                return System.Math.Round(this.Rate,4).ToString("0.0000", CultureInfo.InvariantCulture);
            }
            set
            {
                decimal tmp = 0;
                // Parsing uses the invariant culture, matching the format used when writing,
                // so a round trip does not depend on the current culture.
                if(decimal.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out tmp))
                {
                    this.Rate = tmp;
                }
            }
        }
        /// <summary>
        /// Tag de file_item_nbr
        /// </summary>
        [XmlElement(ElementName = "file_item_nbr")]
        public int ItemNbr { get; set; }
        /// <summary>
        /// Metodo para finalizar la construccion del segmento
        /// </summary>
        /// <param name="nbr">Variable para control del numero de file_item</param>
        public void Finalize(ref int nbr)
        {
            // A timekeeper summary takes one number and gets nothing else.
            this.ItemNbr = nbr++;
        }
    }
}
