namespace OBVATO.Core.BusinessTools.LEDESXML20
{
    using System.Globalization;
    using System.Xml.Serialization;

    /// <summary>
    /// Clase para mapeo de elemento Tax
    /// </summary>
    public class TaxSegment
    {
        /// <summary>
        /// Tag de Id
        /// </summary>
        [XmlElement(ElementName = "tx_id")]
        public string Id { get; set; }
        /// <summary>
        /// Tag de tax_id_number
        /// </summary>
        [XmlElement(ElementName = "tax_id_number")]
        public string IdNumber { get; set; }
        /// <summary>
        /// Tag de type
        /// </summary>
        [XmlElement(ElementName = "tax_type")]
        public string Type { get; set; }
        /// <summary>
        /// Variable apoyo para tax_rate_percent
        /// </summary>
        [XmlIgnore]
        public decimal Rate { get; set; }
        /// <summary>
        /// Tag tax_rate_percent
        /// </summary>
        [XmlElement(ElementName = "tax_rate_percent")]
        public string RateStr
        {
            get
            {
                // Rounding to four places with an invariant format gives a dot separator whatever
                // the thread culture is, so 8.25 is written as 8.2500.
                return System.Math.Round(this.Rate,4).ToString("0.0000", CultureInfo.InvariantCulture);
            }
            set
            {
                decimal tmp = 0;
                // The parse uses the invariant culture, matching the written format, so 8.2500
                // is read the same whatever the thread culture is; when the parse fails, the
                // earlier Rate is kept.
                if(decimal.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out tmp))
                {
                    this.Rate = tmp;
                }
            }
        }
        /// <summary>
        /// Tag de Jurisdiction
        /// </summary>
        [XmlElement(ElementName = "taxing_jurisdiction")]
        public string Jurisdiction { get; set; }
        /// <summary>
        /// Tag de File_Item_Nbr
        /// </summary>
        [XmlElement(ElementName = "file_item_nbr")]
        public int ItemNbr { get; set; }
        /// <summary>
        /// Metodo para finalizar la construccion del segmento
        /// </summary>
        /// <param name="nbr">Variable para control del numero de file_item</param>
        public void Finalize(ref int nbr)
        {
            // A tax entry has no children, so it takes exactly one number.
            this.ItemNbr = nbr++;
        }
    }
}
