/*
 * Maps one matter element of a ledesxml invoice: text fields, a managing contact, money and
 * percentage amounts, and child lists of tax summaries, timekeeper sums, fees and expenses. Each
 * amount is a decimal marked XmlIgnore. It reaches the XML only through a paired string property,
 * which rounds it to four places in invariant format and parses it back the same way. The contact
 * and the lists are created on first read, so their getters never return null. Once the tree is
 * filled and before writing, Finalize takes the file_item_nbr counter handed down by
 * InvoiceSegment and numbers this matter, then each child in element order.
 */
namespace OBVATO.Core.BusinessTools.LEDESXML20
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Xml.Serialization;

    /// <summary>
    /// Clase para mapeo de Matter segment
    /// </summary>
    public class MatterSegment
    {
        /// <summary>
        /// Variable de apoyo para tag de Contact
        /// </summary>
        private ContactSegment m_Contact = null;
        /// <summary>
        /// Variable de apoyo para tag de TaxSummary
        /// </summary>
        private List<TaxSummarySegment> m_TaxSummary = null;
        /// <summary>
        /// Variable de apoyo para tag de TKSum
        /// </summary>
        private List<TKSumSegment> m_TKSum = null;
        /// <summary>
        /// Variable de apoyo para tag de Fee
        /// </summary>
        private List<FeeSegment> m_Fee = null;
        /// <summary>
        /// Variable de apoyo para tag de Expense
        /// </summary>
        private List<ExpenseSegment> m_Expense = null;
        /// <summary>
        /// Tag de cl_matter_id
        /// </summary>
        [XmlElement(ElementName = "cl_matter_id")]
        public string ClientMatterId { get; set; }
        /// <summary>
        /// Tag de lf_matter_id
        /// </summary>
        [XmlElement(ElementName = "lf_matter_id")]
        public string LawFirmMatterId { get; set; }
        /// <summary>
        /// Tag de matter_name
        /// </summary>
        [XmlElement(ElementName = "matter_name")]
        public string Name { get; set; }
        /// <summary>
        /// Tag de lf_managing_contact
        /// </summary>
        [XmlElement(ElementName = "lf_managing_contact")]
        public ContactSegment Contact 
        { 
            // Builds an empty ContactSegment on first read, so the serializer always finds an
            // object and writes an lf_managing_contact element even if no contact was assigned.
            get 
            {
                if(this.m_Contact == null)
                {
                    this.m_Contact = new ContactSegment();
                }
                return this.m_Contact;
            }
            // Assigning null clears the field, but the next read creates a fresh empty contact, so
            // Contact is never seen as null; the inequality check only skips reassigning the same
            // reference.
            set 
            {
                if(this.m_Contact != value)
                {
                    this.m_Contact = value;
                }
            }
        }
        /// <summary>
        /// Tag de matter_desc
        /// </summary>
        [XmlElement(ElementName = "matter_desc")]
        public string Description { get; set; }
        /// <summary>
        /// Tag de matter_billing_type
        /// </summary>
        [XmlElement(ElementName = "matter_billing_type")]
        public string BillingType { get; set; }
        /// <summary>
        /// Tag de matter_final_bill
        /// </summary>
        [XmlElement(ElementName = "matter_final_bill")]
        public string FinalBill { get; set; }
        /// <summary>
        /// Variable de apoyo para matter_total_detail_fees
        /// </summary>
        [XmlIgnore]
        public decimal TotalDetailsFees { get; set; }
        /// <summary>
        /// Tag de matter_total_detail_fees
        /// </summary>
        [XmlElement(ElementName = "matter_total_detail_fees")]
        public string TotalDetailsFeesStr
        {
            get
            {
                // Math.Round to four places rounds midpoints to even, then the "0.0000" pattern
                // pads to exactly four decimals with a period separator: 1234.56789 gives
                // "1234.5679", 12.5 gives "12.5000", 2.00005 gives "2.0000" but 2.00015 gives
                // "2.0002". No group separators are written, so 1234567 becomes "1234567.0000".
                return System.Math.Round(this.TotalDetailsFees,4).ToString("0.0000", CultureInfo.InvariantCulture);
            }
            set
            {
                decimal tmp = 0;
                // Setting the Str property from text reads invariant text, the same format that
                // reading it always produces.
                if(decimal.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out tmp))
                {
                    // Reached only when the parse succeeds; a null, empty or non-numeric value
                    // leaves TotalDetailsFees at its earlier value instead of resetting it to
                    // zero.
                    this.TotalDetailsFees = tmp;
                }
            }
        }
        /// <summary>
        /// Variable de apoyo para matter_total_detail_exp
        /// </summary>
        [XmlIgnore]
        public decimal TotalDetailExpenses { get; set; }
        /// <summary>
        /// Tag de matter_total_detail_exp
        /// </summary>
        [XmlElement(ElementName = "matter_total_detail_exp")]
        public string TotalDetailExpensesStr
        {
            get
            {
                return System.Math.Round(this.TotalDetailExpenses,4).ToString("0.0000", CultureInfo.InvariantCulture);
            }
            set
            {
                decimal tmp = 0;
                // NumberStyles.Number accepts surrounding spaces, a leading or trailing sign, a
                // decimal point and comma group separators, so " -1,234.5 " reads as -1234.5,
                // while "1.5E3" or text with a currency symbol fails and is ignored.
                if(decimal.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out tmp))
                {
                    this.TotalDetailExpenses = tmp;
                }
            }
        }
        /// <summary>
        /// Variable de apoyo para matter_disc_credit_fees
        /// </summary>
        [XmlIgnore]
        public decimal DiscFees { get; set; }
        /// <summary>
        /// Tag de matter_disc_credit_fees
        /// </summary>
        [XmlElement(ElementName = "matter_disc_credit_fees")]
        public string DiscFeesStr
        {
            get
            {
                // Negative amounts keep their sign through rounding and formatting, so a credit of
                // -12.3 is written as "-12.3000"; nothing here forces discounts to be positive or
                // negative.
                return System.Math.Round(this.DiscFees,4).ToString("0.0000", CultureInfo.InvariantCulture);
            }
            set
            {
                decimal tmp = 0;
                if(decimal.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out tmp))
                {
                    this.DiscFees = tmp;
                }
            }
        }
        /// <summary>
        /// Variable de apoyo para matter_disc_credit_exp
        /// </summary>
        [XmlIgnore]
        public decimal DiscExpenses { get; set; }
        /// <summary>
        /// Tag de matter_disc_credit_exp
        /// </summary>
        [XmlElement(ElementName = "matter_disc_credit_exp")]
        public string DiscExpensesStr
        {
            get
            {
                return System.Math.Round(this.DiscExpenses,4).ToString("0.0000", CultureInfo.InvariantCulture);
            }
            set
            {
                decimal tmp = 0;
                if(decimal.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out tmp))
                {
                    this.DiscExpenses = tmp;
                }
            }
        }
        /// <summary>
        /// Variable de apoyo para matter_disc_cred_total
        /// </summary>
        [XmlIgnore]
        public decimal DiscTotal { get; set; }
        /// <summary>
        /// tag de matter_disc_cred_total
        /// </summary>
        [XmlElement(ElementName = "matter_disc_cred_total")]
        public string DiscTotalStr
        {
            get
            {
                // DiscTotal is written as stored: no member of this class derives it from DiscFees
                // and DiscExpenses, so it matches them only if the caller keeps it in step.
                return System.Math.Round(this.DiscTotal,4).ToString("0.0000", CultureInfo.InvariantCulture);
            }
            set
            {
                decimal tmp = 0;
                if(decimal.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out tmp))
                {
                    this.DiscTotal = tmp;
                }
            }
        }
        /// <summary>
        /// Variable de apoyo para matter_perc_shar_fees
        /// </summary>
        [XmlIgnore]
        public decimal DiscPercentFees { get; set; }
        /// <summary>
        /// TAg de matter_perc_shar_fees
        /// </summary>
        [XmlElement(ElementName = "matter_perc_shar_fees")]
        public string DiscPercentFeesStr
        {
            get
            {
                // The percentage is stored and written as given with no range check, so 150 is
                // emitted as "150.0000" and -5 as "-5.0000".
                return System.Math.Round(this.DiscPercentFees,4).ToString("0.0000", CultureInfo.InvariantCulture);
            }
            set
            {
                decimal tmp = 0;
                if(decimal.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out tmp))
                {
                    this.DiscPercentFees = tmp;
                }
            }
        }
        /// <summary>
        /// Variable de apoyo para matter_perc_shar_exp
        /// </summary>
        [XmlIgnore]
        public decimal DiscPercentExpenses { get; set; }
        /// <summary>
        /// Tag de matter_perc_shar_exp
        /// </summary>
        [XmlElement(ElementName = "matter_perc_shar_exp")]
        public string DiscPercentExpensesStr
        {
            get
            {
                return System.Math.Round(this.DiscPercentExpenses,4).ToString("0.0000", CultureInfo.InvariantCulture);
            }
            set
            {
                decimal tmp = 0;
                if(decimal.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out tmp))
                {
                    this.DiscPercentExpenses = tmp;
                }
            }
        }
        /// <summary>
        /// Backing value for matter_tax_on_fees; XmlIgnore keeps the raw decimal out of the XML, so
        /// only the rounded TaxFeesStr text is written or read.
        /// </summary>
        [XmlIgnore]
        public decimal TaxFees { get; set; }
        [XmlElement(ElementName = "matter_tax_on_fees")]
        public string TaxFeesStr
        {
            get
            {
                return System.Math.Round(this.TaxFees,4).ToString("0.0000", CultureInfo.InvariantCulture);
            }
            set
            {
                decimal tmp = 0;
                if(decimal.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out tmp))
                {
                    this.TaxFees = tmp;
                }
            }
        }
        /// <summary>
        /// Backing value for matter_tax_on_exp, used the same way as TaxFees through
        /// TaxExpensesStr.
        /// </summary>
        [XmlIgnore]
        public decimal TaxExpenses { get; set; }
        [XmlElement(ElementName = "matter_tax_on_exp")]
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
        /// Variable de apoyo para matter_net_fees
        /// </summary>
        [XmlIgnore]
        public decimal NetFees { get; set; }
        /// <summary>
        /// Tag de matter_net_fees
        /// </summary>
        [XmlElement(ElementName = "matter_net_fees")]
        public string NetFeesStr
        {
            get
            {
                return System.Math.Round(this.NetFees,4).ToString("0.0000", CultureInfo.InvariantCulture);
            }
            set
            {
                decimal tmp = 0;
                if(decimal.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out tmp))
                {
                    this.NetFees = tmp;
                }
            }
        }
        /// <summary>
        /// Variable de apoyo para  matter_net_exp
        /// </summary>
        [XmlIgnore]
        public decimal NetExpenses { get; set; }
        /// <summary>
        /// Tag de matter_net_exp
        /// </summary>
        [XmlElement(ElementName = "matter_net_exp")]
        public string NetExpensesStr
        {
            get
            {
                return System.Math.Round(this.NetExpenses,4).ToString("0.0000", CultureInfo.InvariantCulture);
            }
            set
            {
                decimal tmp = 0;
                if(decimal.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out tmp))
                {
                    this.NetExpenses = tmp;
                }
            }
        }
        /// <summary>
        /// Backing value for matter_total_due. This class does not compute this value, NetFees or
        /// NetExpenses from the detail, discount or tax amounts; each is written exactly as stored,
        /// after rounding.
        /// </summary>
        [XmlIgnore]
        public decimal TotalDue { get; set; }
        /// <summary>
        /// Tag de matter_total_due
        /// </summary>
        [XmlElement(ElementName = "matter_total_due")]
        public string TotalDueStr
        {
            get
            {
                return System.Math.Round(this.TotalDue,4).ToString("0.0000", CultureInfo.InvariantCulture);
            }
            set
            {
                decimal tmp = 0;
                if(decimal.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out tmp))
                {
                    this.TotalDue = tmp;
                }
            }
        }
        /// <summary>
        /// Tag de file_item_nbr
        /// </summary>
        [XmlElement(ElementName = "file_item_nbr")]
        public int ItemNbr { get; set; }
        /// <summary>
        /// Tag de tax_summary
        /// </summary>
        [XmlElement(ElementName = "tax_summary")]
        public List<TaxSummarySegment> TaxSummary
        {
            // Created on first read so callers can add tax summaries directly; an empty list
            // writes no tax_summary elements, and Finalize numbers nothing for it.
            get
            {
                if(this.m_TaxSummary == null)
                {
                    this.m_TaxSummary = new List<TaxSummarySegment>();
                }
                return this.m_TaxSummary;
            }
            // Replacing the list swaps the reference, so items later added to the old list are no
            // longer serialized; assigning null makes the next read return a new empty list.
            set
            {
                if(this.m_TaxSummary != value)
                {
                    this.m_TaxSummary = value;
                }
            }
        }
        /// <summary>
        /// Tag de tksum
        /// </summary>
        [XmlElement(ElementName = "tksum")]
        public List<TKSumSegment> TKSum
        {
            get
            {
                if(this.m_TKSum == null)
                {
                    this.m_TKSum = new List<TKSumSegment>();
                }
                return this.m_TKSum;
            }
            set
            {
                if(this.m_TKSum != value)
                {
                    this.m_TKSum = value;
                }
            }
        }
        /// <summary>
        /// Tag de fee
        /// </summary>
        [XmlElement(ElementName = "fee")]
        public List<FeeSegment> Fee
        {
            // Fees keep insertion order, which is the order they are written and numbered by
            // Finalize.
            get
            {
                if(this.m_Fee == null)
                {
                    this.m_Fee = new List<FeeSegment>();
                }
                return this.m_Fee;
            }
            set
            {
                if(this.m_Fee != value)
                {
                    this.m_Fee = value;
                }
            }
        }
        /// <summary>
        /// Tag de Expense
        /// </summary>
        [XmlElement(ElementName = "expense")]
        public List<ExpenseSegment> Expense
        {
            // Like Fee, created on first read, so Finalize and the serializer always see a list,
            // possibly empty.
            get
            {
                if(this.m_Expense == null)
                {
                    this.m_Expense = new List<ExpenseSegment>();
                }
                return this.m_Expense;
            }
            set
            {
                if(this.m_Expense != value)
                {
                    this.m_Expense = value;
                }
            }
        }
        /// <summary>
        /// Metodo para finalizar la construccion del segmento
        /// </summary>
        /// <param name="nbr">Variable para control del numero de file_item</param>
        public void Finalize(ref int nbr)
        {
            // Post-increment gives this matter the counter's current value and leaves the counter
            // one higher for the children. Example: with nbr at 5, one tax summary, two tksum
            // entries, one fee carrying one tax_item_fee and no expenses, the numbers run as
            // follows. The matter gets 5, the tax summary 6, the tksums 7 and 8, the fee 9 and its
            // tax item 10, and the counter leaves at 11 for whatever the caller numbers next.
            // Items added after Finalize keep ItemNbr 0 until it runs again.
            this.ItemNbr = nbr++;
            // The loop order fixes the numbering: tax summaries, then tksums, fees and expenses,
            // matching the order the list properties are declared; reordering these loops
            // renumbers every child of this matter.
            foreach(TaxSummarySegment item in this.TaxSummary)
            {
                item.Finalize(ref nbr);
            }
            foreach(TKSumSegment item in this.TKSum)
            {
                item.Finalize(ref nbr);
            }
            // Each fee numbers its own tax_item_fee children before the next fee is reached, so a
            // fee's tax items take the numbers directly after it.
            foreach(FeeSegment item in this.Fee)
            {
                item.Finalize(ref nbr);
            }
            // Expenses are numbered last, starting from wherever the fees and their tax items left
            // the counter.
            foreach(ExpenseSegment item in this.Expense)
            {
                item.Finalize(ref nbr);
            }
        }
    }
}
