namespace OBVATO.Core.BusinessTools.LEDESXML20
{
    using System;
    using System.Globalization;
    using System.Xml.Serialization;

    /// <summary>
    /// Clase de aoyo para tag de invoice
    /// </summary>
    public class InvoiceSegment
    {
        /// <summary>
        /// Variable de apoyo para Matter
        /// </summary>
        private MatterSegment m_Matter = null;
        /// <summary>
        /// Tag de inv_id
        /// </summary>
        [XmlElement(ElementName = "inv_id")]
        public string Id { get; set; }
        /// <summary>
        /// Tag de inv_date
        /// </summary>
        [XmlElement(ElementName = "inv_date", DataType = "date")]
        public DateTime Date { get; set; }
        /// <summary>
        /// Tag de inv_due_date
        /// </summary>
        [XmlElement(ElementName = "inv_due_date", DataType = "date")]
        public DateTime DueDate { get; set; }
        /// <summary>
        /// Tag de inv_currency
        /// </summary>
        [XmlElement(ElementName = "inv_currency")]
        public string Currency { get; set; }
        /// <summary>
        /// Tag de inv_start_date
        /// </summary>
        [XmlElement(ElementName = "inv_start_date", DataType = "date")]
        public DateTime StartDate { get; set; }
        /// <summary>
        /// Tag de inv_end_date
        /// </summary>
        [XmlElement(ElementName = "inv_end_date", DataType = "date")]
        public DateTime EndDate { get; set; }
        /// <summary>
        /// Tag de inv_desc
        /// </summary>
        [XmlElement(ElementName = "inv_desc")]
        public string Description { get; set; }
        /// <summary>
        /// Tag de inv_payment_terms
        /// </summary>
        [XmlElement(ElementName = "inv_payment_terms")]
        public string PaymentTerms { get; set; }
        /// <summary>
        /// Variable de apoyo para inv_total_tax
        /// </summary>
        [XmlIgnore]
        public decimal TotalTax { get; set; }
        /// <summary>
        /// Tag de inv_total_tax
        /// </summary>
        [XmlElement(ElementName = "inv_total_tax")]
        public string TotalTaxStr
        {
            get
            {
                // Decimal Math.Round rounds halves to even, so 0.12345 becomes 0.1234 and not
                // 0.1235.
                return System.Math.Round(this.TotalTax,4).ToString("0.0000", CultureInfo.InvariantCulture);
            }
            set
            {
                decimal tmp = 0;
                // A text that cannot be parsed leaves TotalTax unchanged, and for a fresh object
                // that value is 0.
                if(decimal.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out tmp))
                {
                    this.TotalTax = tmp;
                }
            }
        }
        /// <summary>
        /// Variable de apoyo para inv_total_tax_other_iso
        /// </summary>
        [XmlIgnore]
        public decimal TotalTaxISO { get; set; }
        /// <summary>
        /// Tag de inv_total_tax_other_iso
        /// </summary>
        [XmlElement(ElementName = "inv_total_tax_other_iso")]
        public string TotalTaxISOStr
        {
            get
            {
                // The amount in the other currency uses the same four-decimal invariant format as
                // the main total.
                return System.Math.Round(this.TotalTaxISO,4).ToString("0.0000", CultureInfo.InvariantCulture);
            }
            set
            {
                decimal tmp = 0;
                if(decimal.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out tmp))
                {
                    this.TotalTaxISO = tmp;
                }
            }
        }
        /// <summary>
        /// Variable de apoyo para inv_total_net_due
        /// </summary>
        [XmlIgnore]
        public decimal TotalNetDue { get; set; }
        /// <summary>
        /// Tag de inv_total_net_due
        /// </summary>
        [XmlElement(ElementName = "inv_total_net_due")]
        public string TotalNetDueStr
        {
            get
            {
                // A value with more than four decimals is rounded only in the output; the stored
                // decimal keeps its full precision.
                return System.Math.Round(this.TotalNetDue,4).ToString("0.0000", CultureInfo.InvariantCulture);
            }
            set
            {
                decimal tmp = 0;
                // When the parse fails, nothing is reported and the earlier value stays.
                if (decimal.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out tmp))
                {
                    this.TotalNetDue = tmp;
                }
            }
        }
        /// <summary>
        /// Variable de apoyo para  inv_total_net_due_other_iso
        /// </summary>
        [XmlIgnore]
        public decimal TotalNetDueISO { get; set; }
        /// <summary>
        /// Tag de inv_total_net_due_other_iso
        /// </summary>
        [XmlElement(ElementName = "inv_total_net_due_other_iso")]
        public string TotalNetDueISOStr
        {
            get
            {
                return System.Math.Round(this.TotalNetDueISO,4).ToString("0.0000", CultureInfo.InvariantCulture);
            }
            set
            {
                decimal tmp = 0;
                if (decimal.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out tmp))
                {
                    this.TotalNetDueISO = tmp;
                }
            }
        }
        /// <summary>
        /// Tag de file_item_nbr
        /// </summary>
        [XmlElement(ElementName = "file_item_nbr")]
        public int ItemNbr { get; set; }
        /// <summary>
        /// Tag de matter
        /// </summary>
        [XmlElement(ElementName = "matter")]
        public MatterSegment Matter 
        { 
            get 
            {
                if(this.m_Matter == null)
                {
                    this.m_Matter = new MatterSegment();
                }
                return this.m_Matter;
            }
            set 
            {
                if(this.m_Matter != value)
                {
                    this.m_Matter = value;
                }
            }
        }
        /// <summary>
        /// Metodo para finalizar la construccion del segmento
        /// </summary>
        /// <param name="nbr">Variable para control del numero de file_item</param>
        public void Finalize(ref int nbr)
        {
            // The invoice takes one number and then hands the counter to its matter.
            this.ItemNbr = nbr++;
            this.Matter.Finalize(ref nbr);
        }
    }
}
