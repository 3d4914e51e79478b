/*
 * Maps one tax_summary element inside a matter: a tx_id plus four amounts for detail fees, tax on
 * fees, detail expenses and tax on expenses. Each amount is a decimal excluded from XML and
 * serialized through a string twin that rounds to four places in invariant format and parses back
 * the same way. Finalize numbers the element from the counter MatterSegment passes down, and there
 * are no children to number.
 */
namespace OBVATO.Core.BusinessTools.LEDESXML20
{
    using System.Globalization;
    using System.Xml.Serialization;

    /// <summary>
    /// Clase para mapeo de Tax summary
    /// </summary>
    public class TaxSummarySegment
    {
        /// <summary>
        /// Tag de tx_id
        /// </summary>
        [XmlElement(ElementName = "tx_id")]
        public string Id { get; set; }
        /// <summary>
        /// Backing value for tax_total_detail_fees; only TotalDetailsFeesStr appears in the XML.
        /// </summary>
        [XmlIgnore]
        public decimal TotalDetailsFees { get; set; }
        /// <summary>
        /// Tag de tax_total_detail_fees
        /// </summary>
        [XmlElement(ElementName = "tax_total_detail_fees")]
        public string TotalDetailsFeesStr
        {
            get
            {
                // Rounded to four places, then padded: 150 gives "150.0000" and 19.99995 gives
                // "20.0000", since rounding can carry into the integer part.
                return System.Math.Round(this.TotalDetailsFees,4).ToString("0.0000", CultureInfo.InvariantCulture);
            }
            set
            {
                decimal tmp = 0;
                if(decimal.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out tmp))
                {
                    this.TotalDetailsFees = tmp;
                }
            }
        }
        [XmlIgnore]
        public decimal TaxFees { get; set; }
        [XmlElement(ElementName = "total_tax_on_fees")]
        public string TaxFeesStr
        {
            get
            {
                return System.Math.Round(this.TaxFees,4).ToString("0.0000", CultureInfo.InvariantCulture);
            }
            set
            {
                decimal tmp = 0;
                // A failed parse, including null or empty text, keeps the earlier TaxFees, so a
                // blank total_tax_on_fees element leaves the value as it was, zero on a new
                // object.
                if(decimal.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out tmp))
                {
                    this.TaxFees = tmp;
                }
            }
        }
        /// <summary>
        /// Variable de apoyo para tax_total_detail_expense
        /// </summary>
        [XmlIgnore]
        public decimal TotalDetailsExpenses { get; set; }
        /// <summary>
        /// Tag de tax_total_detail_expense
        /// </summary>
        [XmlElement(ElementName = "tax_total_detail_expense")]
        public string TotalDetailsExpensesStr
        {
            get
            {
                return System.Math.Round(this.TotalDetailsExpenses,4).ToString("0.0000", CultureInfo.InvariantCulture);
            }
            set
            {
                decimal tmp = 0;
                if(decimal.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out tmp))
                {
                    this.TotalDetailsExpenses = tmp;
                }
            }
        }
        /// <summary>
        /// Backing value for total_tax_on_expense, serialized only through TaxExpensesStr.
        /// </summary>
        [XmlIgnore]
        public decimal TaxExpenses { get; set; }
        [XmlElement(ElementName = "total_tax_on_expense")]
        public string TaxExpensesStr
        {
            get
            {
                return System.Math.Round(this.TaxExpenses,4).ToString("0.0000", CultureInfo.InvariantCulture);
            }
            set
            {
                decimal tmp = 0;
                if(decimal.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out tmp))
                {
                    this.TaxExpenses = tmp;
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
            // Takes the counter's current value and advances it by one, so the next tax summary,
            // or the first tksum, gets the following number.
            this.ItemNbr = nbr++;
        }

    }
}
