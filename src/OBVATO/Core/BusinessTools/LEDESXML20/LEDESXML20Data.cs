namespace OBVATO.Core.BusinessTools.LEDESXML20
{
    using System.Collections.Generic;
    using System.Xml.Serialization;

    /// <summary>
    /// Clase principal para mapeo de LEDESXML20 Data
    /// </summary>
    [XmlRoot("ledesxml")]
    public class LEDESXML20Data
    {
        /// <summary>
        /// Variable de apoyo para tag firm
        /// </summary>
        private FirmSegment m_Firm = null;
        /// <summary>
        /// Tag firm
        /// </summary>
        [XmlElement(ElementName = "firm")]
        public FirmSegment Firm 
        { 
            get 
            {
                // Reading Firm creates an empty segment, so Finalize and serialization always see
                // a firm element, even when it was never set.
                if(this.m_Firm == null)
                {
                    this.m_Firm = new FirmSegment();
                }
                return this.m_Firm;
            }
            set 
            {
                if(this.m_Firm != value)
                {
                    this.m_Firm = value;
                }
            } 
        }
        /// <summary>
        /// Variable de apoyo para tag Tax
        /// </summary>
        private List<TaxSegment> m_Tax = null;
        /// <summary>
        /// Tag tax
        /// </summary>
        [XmlElement(ElementName = "tax")]
        public List<TaxSegment> Tax
        {
            // Lazy creation lets callers Add to Tax directly, and it also lets the serializer fill
            // the list when it reads a document back.
            get
            {
                if (this.m_Tax == null)
                {
                    this.m_Tax = new List<TaxSegment>();
                }
                return this.m_Tax;
            }
            set
            {
                if(this.m_Tax != value)
                {
                    this.m_Tax = value;
                }
            }
        }
        /// <summary>
        /// Metodo para finalizar la construccion del XML con LEDESXML 20
        /// </summary>
        public void Finalize()
        {
            // Numbering starts at 1 and is shared by the whole document, so the firm always gets 1
            // and the top-level tax entries are numbered after the entire firm subtree.
            int col = 1;
            // The firm goes first because its recursive pass numbers client, invoice, matter and
            // every line item before the tax list gets a number.
            this.Firm.Finalize(ref col);
            // An empty tax list adds no numbers, and the last firm-subtree number plus one is
            // where the first tax entry starts.
            foreach(TaxSegment item in this.Tax)
            {
                item.Finalize(ref col);
            }
        }
    }
}
