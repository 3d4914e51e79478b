namespace OBVATO.Core.BusinessTools.LEDESXML20
{
    using System.Xml.Serialization;

    /// <summary>
    /// Clase para mapeo de elemento tax_item_fee
    /// </summary>
    public class TaxItemFeeSegment
    {
        /// <summary>
        /// Tag de Id
        /// </summary>
        [XmlElement(ElementName = "tx_id")]
        public string Id { get; set; }
        /// <summary>
        /// Tag de File Itemnbr
        /// </summary>
        [XmlElement(ElementName = "file_item_nbr")]
        public int ItemNbr { get; set; }
        /// <summary>
        /// Metodo para finalizar la construccion del segmento
        /// </summary>
        /// <param name="nbr">Variable para control del numero de file_item</param>
        public void Finalize(ref int nbr)
        {
            // A tax item takes the next number after its fee or after the tax item before it.
            this.ItemNbr = nbr++;
        }
    }
}
