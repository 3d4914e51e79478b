namespace OBVATO.Core.BusinessTools.LEDESXML20
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Xml.Serialization;

    /// <summary>
    /// Clase para mapeo de elemento Fee
    /// </summary>
    public class FeeSegment
    {
        /// <summary>
        /// Variable de apoyo para tax_item_fee
        /// </summary>
        private List<TaxItemFeeSegment> m_TaxItem = null;
        /// <summary>
        /// Tag de charge_date
        /// </summary>
        [XmlElement(ElementName = "charge_date", DataType = "date")]
        public DateTime Date { get; set; }
        /// <summary>
        /// Tag de tk_id
        /// </summary>
        [XmlElement(ElementName = "tk_id")]
        public string TkId { get; set; }
        /// <summary>
        /// Tag de tk_level
        /// </summary>
        [XmlElement(ElementName = "tk_level")]
        public string TkLevel { get; set; }
        /// <summary>
        /// Tag de fee_work_location
        /// </summary>
        [XmlElement(ElementName = "fee_work_location")]
        public string WorkLocation { get; set; }
        /// <summary>
        /// Tag de charge_desc
        /// </summary>
        [XmlElement(ElementName = "charge_desc")]
        public string Description { get; set; }
        /// <summary>
        /// Tag de task_code
        /// </summary>
        [XmlElement(ElementName = "task_code")]
        public string TaskCode { get; set; }
        /// <summary>
        /// Tag de task_activity
        /// </summary>
        [XmlElement(ElementName = "task_activity")]
        public string TaskActivity { get; set; }
        /// <summary>
        /// Tag de charge_type
        /// </summary>
        [XmlElement(ElementName = "charge_type")]
        public string ChargeType { get; set; }
        /// <summary>
        /// Varible de apoyo para units
        /// </summary>
        [XmlIgnore]
        public decimal Unit { get; set; }
        /// <summary>
        /// Tag de units
        /// </summary>
        [XmlElement(ElementName = "units")]
        public string UnitStr
        {
            get
            {
                // Units are written with four decimals, so 1.5 hours is written as 1.5000.
                return System.Math.Round(this.Unit,4).ToString("0.0000", CultureInfo.InvariantCulture);
            }
            set
            {
                decimal tmp = 0;
                if(decimal.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out tmp))
                {
                    this.Unit = tmp;
                }
            }
        }
        /// <summary>
        /// Variable de apoyo para Rate
        /// </summary>
        [XmlIgnore]
        public decimal Rate { get; set; }
        /// <summary>
        /// Tag de rate
        /// </summary>
        [XmlElement(ElementName = "rate")]
        public string RateStr
        {
            get
            {
                return System.Math.Round(this.Rate,4).ToString("0.0000", CultureInfo.InvariantCulture);
            }
            set
            {
                decimal tmp = 0;
                if(decimal.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out tmp))
                {
                    this.Rate = tmp;
                }
            }
        }
        /// <summary>
        /// This is the decimal behind base_amount; nothing here computes it from Unit and Rate.
        /// </summary>
        [XmlIgnore]
        public decimal BaseAmount { get; set; }
        /// <summary>
        /// Tag de base_amount
        /// </summary>
        [XmlElement(ElementName = "base_amount")]
        public string BaseAmountStr
        {
            get
            {
                // For example, 1.5 units at 200 would need BaseAmount to be set to 300, which is
                // written as 300.0000.
                return System.Math.Round(this.BaseAmount,4).ToString("0.0000", CultureInfo.InvariantCulture);
            }
            set
            {
                decimal tmp = 0;
                if(decimal.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out tmp))
                {
                    this.BaseAmount = tmp;
                }
            }
        }
        /// <summary>
        /// Variable de apoyo para item_disc_cred_amount
        /// </summary>
        [XmlIgnore]
        public decimal DiscAmount { get; set; }
        /// <summary>
        /// Tag de item_disc_cred_amount
        /// </summary>
        [XmlElement(ElementName = "item_disc_cred_amount")]
        public string DiscAmountStr
        {
            get
            {
                return System.Math.Round(this.DiscAmount,4).ToString("0.0000", CultureInfo.InvariantCulture);
            }
            set
            {
                decimal tmp = 0;
                if(decimal.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out tmp))
                {
                    this.DiscAmount = tmp;
                }
            }
        }
        /// <summary>
        /// Variable de apoyo para total_amount
        /// </summary>
        [XmlIgnore]
        public decimal TotalAmount { get; set; }
        /// <summary>
        /// Tag de total_amount
        /// </summary>
        [XmlElement(ElementName = "total_amount")]
        public string TotalAmountStr
        {
            get
            {
                // The total is written exactly as it was set; the discount and the tax are not
                // applied here.
                return System.Math.Round(this.TotalAmount,4).ToString("0.0000", CultureInfo.InvariantCulture);
            }
            set
            {
                decimal tmp = 0;
                // Text that cannot be parsed leaves TotalAmount unchanged.
                if(decimal.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out tmp))
                {
                    this.TotalAmount = tmp;
                }
            }
        }
        /// <summary>
        /// Tag de file_item_nbr
        /// </summary>
        [XmlElement(ElementName = "file_item_nbr")]
        public int ItemNbr { get; set; }
        /// <summary>
        /// Tag de tax_item_fee
        /// </summary>
        [XmlElement(ElementName = "tax_item_fee")]
        public List<TaxItemFeeSegment> TaxItem 
        {
            get
            {
                // The list is created on demand, so a fee without tax items serializes no
                // tax_item_fee elements and Finalize has nothing to loop over.
                if(this.m_TaxItem == null)
                {
                    this.m_TaxItem = new List<TaxItemFeeSegment>();
                }
                return this.m_TaxItem;
            }
            set
            {
                if(this.m_TaxItem != value)
                {
                    this.m_TaxItem = value;
                }
            }
        }
        /// <summary>
        /// Metodo para finalizar la construccion del segmento
        /// </summary>
        /// <param name="nbr">Variable para control del numero de file_item</param>
        public void Finalize(ref int nbr)
        {
            // The fee takes its number before its tax items, so those items follow it directly in
            // the sequence.
            this.ItemNbr = nbr++;
            foreach(TaxItemFeeSegment item in this.TaxItem)
            {
                item.Finalize(ref nbr);
            }
        }
    }
}
