namespace OBVATO.Core.BusinessTools.LEDESXML20
{
    using System.Xml.Serialization;

    /// <summary>
    /// Clase para mapeo de elemento Firm
    /// </summary>
    public class FirmSegment
    {
        /// <summary>
        /// Variable de apoyo para tag Client
        /// </summary>
        private ClientSegment m_Client = null;
        /// <summary>
        /// Tag de vendor_id
        /// </summary>
        [XmlElement(ElementName = "lf_vendor_id")]
        public string VendorId { get; set; }
        /// <summary>
        /// Tag de Id
        /// </summary>
        [XmlElement(ElementName = "lf_id")]
        public string Id { get; set; }
        /// <summary>
        /// Tag de Name
        /// </summary>
        [XmlElement(ElementName = "lf_name")]
        public string Name { get; set; }
        /// <summary>
        /// Tag de Address
        /// </summary>
        [XmlElement(ElementName = "lf_address")]
        public AddressSegment Address { get; set; }
        /// <summary>
        /// Tag de RemitAddress
        /// </summary>
        [XmlElement(ElementName = "lf_remit_address")]
        public AddressSegment RemitAddress { get; set; }
        /// <summary>
        /// Tag de COntact
        /// </summary>
        [XmlElement(ElementName = "lf_billing_contact")]
        public ContactSegment BillingContact { get; set;}
        /// <summary>
        /// Tag de Source_App
        /// </summary>
        [XmlElement(ElementName = "source_app")]
        public string SourceApp { get; set; }
        /// <summary>
        /// Tag App_Version
        /// </summary>
        [XmlElement(ElementName = "app_version")]
        public string AppVersion { get; set; }
        /// <summary>
        /// Tag Firm_URL
        /// </summary>
        [XmlElement(ElementName = "firm_URL")]
        public string FirmUrl { get; set; }
        /// <summary>
        /// Tag File_Item_Nbr
        /// </summary>
        [XmlElement(ElementName = "file_item_nbr")]
        public int ItemNbr { get; set; }
        /// <summary>
        /// Tag de Client
        /// </summary>
        [XmlElement(ElementName = "client")]
        public ClientSegment Client 
        { 
            get 
            {
                // A null client is replaced with an empty one, so the firm always has a client to
                // recurse into when numbering.
                if(this.m_Client == null)
                {
                    this.m_Client = new ClientSegment();
                }
                return this.m_Client;
            }
            set 
            {
                if(this.m_Client != value)
                {
                    this.m_Client = value;
                }
            }
        }

        /// <summary>
        /// Metodo para finalizar la construccion del segmento
        /// </summary>
        /// <param name="nbr">Variable para control del numero de file_item</param>
        public void Finalize(ref int nbr)
        {
            // The post-increment gives the firm the current number and hands the next one to the
            // client, so a parent always numbers lower than its children.
            this.ItemNbr = nbr++;
            // The client has to be numbered after the firm's own number is taken, otherwise the
            // order would no longer follow the order of the document.
            this.Client.Finalize(ref nbr);
        }

    }
}
