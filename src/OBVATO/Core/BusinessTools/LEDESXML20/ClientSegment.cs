namespace OBVATO.Core.BusinessTools.LEDESXML20
{
    using System.Xml.Serialization;

    /// <summary>
    /// Clase para mapeo de Client
    /// </summary>
    public class ClientSegment
    {
        /// <summary>
        /// Variable de apoyo para tag de Invoice
        /// </summary>
        private InvoiceSegment m_Invoice = null;
        /// <summary>
        /// Tag de Id
        /// </summary>
        [XmlElement(ElementName = "cl_id")]
        public string Id { get; set; }
        /// <summary>
        /// TAg de LawFirmId
        /// </summary>
        [XmlElement(ElementName = "cl_lf_id")]
        public string LawFirmId { get; set; }
        /// <summary>
        /// Tag de Name
        /// </summary>
        [XmlElement(ElementName = "cl_name")]
        public string Name { get; set; }
        /// <summary>
        /// Tag de Addrss
        /// </summary>
        [XmlElement(ElementName = "cl_address")]
        public AddressSegment Address { get; set; }
        /// <summary>
        /// Tag de TaxId
        /// </summary>
        [XmlElement(ElementName = "cl_tax_id")]
        public string TaxId { get; set; }
        /// <summary>
        /// Tag de File_Item_Nbr
        /// </summary>
        [XmlElement(ElementName = "file_item_nbr")]
        public int ItemNbr { get; set; }
        /// <summary>
        /// Tag de Invoice
        /// </summary>
        [XmlElement(ElementName = "invoice")]
        public InvoiceSegment Invoice 
        { 
            get 
            {
                // The invoice is created on demand, so Finalize never has to deal with a null
                // invoice.
                if(this.m_Invoice == null)
                {
                    this.m_Invoice = new InvoiceSegment();
                }
                return this.m_Invoice;
            }
            set 
            {
                if(this.m_Invoice != value)
                {
                    this.m_Invoice = value;
                }
            }
        }
        /// <summary>
        /// Metodo para finalizar la construccion del segmento
        /// </summary>
        /// <param name="nbr">Variable para control del numero de file_item</param>
        public void Finalize(ref int nbr)
        {
            // The client takes its number before the invoice, so the numbering runs firm, client,
            // invoice, matter as one chain.
            ItemNbr = nbr++;
            Invoice.Finalize(ref nbr);
        }
    }
}
