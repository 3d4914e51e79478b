/*
 * Data classes that XmlSerializer turns into a nested XML record of billing data. A matter element
 * holds three contacts and repeated tax summary, timekeeper, fee and expense elements, and each
 * fee or expense holds its own tax item references. Every decimal value is hidden from the
 * serializer and written through a string twin property, fixed to four places in the invariant
 * culture. Child contacts and lists are created by their getters on first read, so a freshly built
 * tree can be filled without null checks. Once the tree is complete, the caller runs Finalize on
 * the matter with a counter. Finalize walks the tree depth first and stamps each segment's
 * file_item_nbr, so serialization belongs after that call, since unnumbered segments are written
 * with 0.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Globalization;


namespace OBVATO.Core.BusinessTools.LEDESXML21
{
    /// <summary>
    /// Matter-level block of the invoice export, with its contacts, tax summaries, timekeeper
    /// summaries, fees and expenses nested as child elements.
    /// </summary>
    public class MatterSegment
    {
        /// <summary>
        /// Backing fields stay null until a getter first reads them or a setter assigns them. The
        /// getters fill any null with a new empty object, and Finalize reads only through the
        /// properties, so it never sees a null.
        /// </summary>
        private ContactSegment m_ManagingContact;
        private ContactSegment m_Contact;
        private ContactSegment m_ClientContact;
        /// <summary>
        /// Same lazy scheme for the four child lists: a list is allocated on first read, so a
        /// matter that never received expenses still yields an empty list when Finalize or the
        /// serializer reads it.
        /// </summary>
        private List<TaxSummarySegment> m_TaxSummary;
        private List<TKSumSegment> m_TKSum;
        private List<FeeSegment> m_Fee;
        private List<ExpenseSegment> m_Expense;

        /// <summary>
        /// Plain string members are written as they are. A null string produces no element at all,
        /// while an empty string produces an empty element, so callers choose between omission and
        /// an empty tag by what they assign.
        /// </summary>
        [XmlElement(ElementName = "cl_matter_id")]
        public string ClientMatterId { get; set; }
        [XmlElement(ElementName = "lf_matter_id")]
        public string LawFirmMatterId { get; set; }
        [XmlElement(ElementName = "matter_name")]
        public string Name { get; set; }
        [XmlElement(ElementName = "matter_desc")]
        public string Description { get; set; }
        [XmlElement(ElementName = "po_number")]
        public string PurchaseNumber { get; set; }
        [XmlElement(ElementName = "account_type")]
        public string AccountType { get; set; }
        [XmlElement(ElementName = "lf_managing_contact")]
        public ContactSegment ManagingContact
        {
            // The getter never returns null, so Finalize and the serializer always see a contact;
            // an empty ContactSegment is created on first read.
            get
            {
                if (m_ManagingContact == null) m_ManagingContact = new ContactSegment();
                return m_ManagingContact;
            }
            set
            {
                // Assigning null is allowed, but the next read replaces it with a fresh empty
                // contact.
                if (m_ManagingContact != value) m_ManagingContact = value;
            }
        }
        [XmlElement(ElementName = "lf_contact")]
        public ContactSegment Contact
        {
            get
            {
                if (m_Contact == null) m_Contact = new ContactSegment();
                return m_Contact;
            }
            set
            {
                // The inequality test compares references, since ContactSegment defines no
                // operator. Assigning the same instance again does nothing, and any other
                // instance, even one with equal field values, replaces the stored one.
                if (m_Contact != value) m_Contact = value;
            }
        }
        [XmlElement(ElementName = "cl_contact")]
        public ContactSegment ClientContact
        {
            get
            {
                if (m_ClientContact == null) m_ClientContact = new ContactSegment();
                return m_ClientContact;
            }
            set
            {
                if (m_ClientContact != value) m_ClientContact = value;
            }
        }
        [XmlElement(ElementName = "matter_billing_type")]
        public string BillingType { get; set; }
        [XmlElement(ElementName = "matter_final_bill")]
        public string FinalBill { get; set; }
        /// <summary>
        /// The decimal holds the working value and the serializer skips it; only its string twin
        /// below reaches the XML, so code sets and reads the decimal and leaves the string to
        /// serialization.
        /// </summary>
        [XmlIgnore]
        public decimal TotalDetailsFees { get; set; }
        [XmlElement(ElementName = "matter_total_detail_fees")]
        public string TotalDetailsFeesStr
        {
            // Every amount is written with exactly four decimals and invariant culture, so output
            // does not depend on the machine locale. Example: 12.5 becomes "12.5000" and 3.14159
            // becomes "3.1416".
            get { return Math.Round(TotalDetailsFees, 4).ToString("0.0000", CultureInfo.InvariantCulture); }
            // Uses the invariant culture on read, matching the invariant culture used on write. Text that
            // does not parse leaves the previous value unchanged and raises no error.
            set
            {
                decimal temp = 0m;
                // NumberStyles.Number accepts surrounding spaces, a leading or trailing sign, a
                // period as decimal point and commas as group separators. So " 1,234.50 " reads as
                // 1234.50, while "1.5E3" or "$10" fail and leave TotalDetailsFees as it was.
                if (decimal.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out temp)) TotalDetailsFees = temp;
            }
        }
        [XmlIgnore]
        public decimal TotalDetailExpenses { get; set; }
        [XmlElement(ElementName = "matter_total_detail_exp")]
        public string TotalDetailExpensesStr
        {
            // Math.Round on a decimal rounds midpoints to the even neighbour before formatting, so
            // 1.23445 becomes "1.2344" and 1.23455 becomes "1.2346". The format string then only
            // pads: 7 prints as "7.0000" and -2.5 as "-2.5000".
            get { return Math.Round(TotalDetailExpenses, 4).ToString("0.0000", CultureInfo.InvariantCulture); }
            set
            {
                decimal temp = 0m;
                if (decimal.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out temp)) TotalDetailExpenses = temp;
            }
        }
        [XmlIgnore]
        public decimal DiscFees { get; set; }
        [XmlElement(ElementName = "matter_disc_credit_fees")]
        public string DiscFeesStr
        {
            get { return Math.Round(DiscFees, 4).ToString("0.0000", CultureInfo.InvariantCulture); }
            set
            {
                decimal temp = 0m;
                // An empty element arrives as the empty string, which fails to parse, so DiscFees
                // keeps its previous value, which is 0 on a new object.
                if (decimal.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out temp)) DiscFees = temp;
            }
        }
        /// <summary>
        /// DiscExpenses, like the other matter totals, is never derived from the fee or expense
        /// lists here. Each total is whatever the caller assigned, so keeping totals consistent
        /// with the line items rests with the code that fills them.
        /// </summary>
        [XmlIgnore]
        public decimal DiscExpenses { get; set; }
        [XmlElement(ElementName = "matter_disc_credit_exp")]
        public string DiscExpensesStr
        {
            get { return Math.Round(DiscExpenses, 4).ToString("0.0000", CultureInfo.InvariantCulture); }
            set
            {
                decimal temp = 0m;
                if (decimal.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out temp)) DiscExpenses = temp;
            }
        }
        /// <summary>
        /// DiscTotal is stored separately from DiscFees and DiscExpenses and nothing here adds
        /// them. With those two set to 10 and 5, DiscTotal stays 0 unless it is also set to 15.
        /// </summary>
        [XmlIgnore]
        public decimal DiscTotal { get; set; }
        [XmlElement(ElementName = "matter_disc_cred_total")]
        public string DiscTotalStr
        {
            get { return Math.Round(DiscTotal, 4).ToString("0.0000", CultureInfo.InvariantCulture); }
            set
            {
                decimal temp = 0m;
                if (decimal.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out temp)) DiscTotal = temp;
            }
        }
        /// <summary>
        /// Percentages are written without any scaling: 12.5 is output as "12.5000" and 0.125 as
        /// "0.1250", so the scale the caller chose is exactly what appears in the file.
        /// </summary>
        [XmlIgnore]
        public decimal DiscPercentFees { get; set; }
        [XmlElement(ElementName = "matter_perc_shar_fees")]
        public string DiscPercentFeesStr
        {
            get { return Math.Round(DiscPercentFees, 4).ToString("0.0000", CultureInfo.InvariantCulture); }
            set
            {
                decimal temp = 0m;
                if (decimal.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out temp)) DiscPercentFees = temp;
            }
        }
        [XmlIgnore]
        public decimal DiscPercentExpenses { get; set; }
        [XmlElement(ElementName = "matter_perc_shar_exp")]
        public string DiscPercentExpensesStr
        {
            get { return Math.Round(DiscPercentExpenses, 4).ToString("0.0000", CultureInfo.InvariantCulture); }
            set
            {
                decimal temp = 0m;
                if (decimal.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out temp)) DiscPercentExpenses = temp;
            }
        }
        [XmlIgnore]
        public decimal DiscBillPercentFees { get; set; }
        [XmlElement(ElementName = "matter_disc_bill_pct_fees")]
        public string DiscBillPercentFeesStr
        {
            get { return Math.Round(DiscBillPercentFees, 4).ToString("0.0000", CultureInfo.InvariantCulture); }
            set
            {
                decimal temp = 0m;
                if (decimal.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out temp)) DiscBillPercentFees = temp;
            }
        }
        [XmlIgnore]
        public decimal DiscBillPercentExpenses { get; set; }
        [XmlElement(ElementName = "matter_disc_bill_pct_exp")]
        public string DiscBillPercentExpensesStr
        {
            get { return Math.Round(DiscBillPercentExpenses, 4).ToString("0.0000", CultureInfo.InvariantCulture); }
            set
            {
                decimal temp = 0m;
                if (decimal.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out temp)) DiscBillPercentExpenses = temp;
            }
        }
        [XmlIgnore]
        public decimal TaxFees { get; set; }
        [XmlElement(ElementName = "matter_tax_on_fees")]
        public string TaxFeesStr
        {
            get { return Math.Round(TaxFees, 4).ToString("0.0000", CultureInfo.InvariantCulture); }
            set
            {
                decimal temp = 0m;
                if (decimal.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out temp)) TaxFees = temp;
            }
        }
        [XmlIgnore]
        public decimal TaxExpenses { get; set; }
        [XmlElement(ElementName = "matter_tax_on_exp")]
        public string TaxExpensesStr
        {
            get { return Math.Round(TaxExpenses, 4).ToString("0.0000", CultureInfo.InvariantCulture); }
            set
            {
                decimal temp = 0m;
                if (decimal.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out temp)) TaxExpenses = temp;
            }
        }
        [XmlIgnore]
        public decimal NetFees { get; set; }
        [XmlElement(ElementName = "matter_net_fees")]
        public string NetFeesStr
        {
            get { return Math.Round(NetFees, 4).ToString("0.0000", CultureInfo.InvariantCulture); }
            set
            {
                decimal temp = 0m;
                // Written exactly as assigned, after rounding; no fee, discount or tax figure is
                // combined into it in this class.
                if (decimal.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out temp)) NetFees = temp;
            }
        }
        [XmlIgnore]
        public decimal NetExpenses { get; set; }
        [XmlElement(ElementName = "matter_net_exp")]
        public string NetExpensesStr
        {
            get { return Math.Round(NetExpenses, 4).ToString("0.0000", CultureInfo.InvariantCulture); }
            set
            {
                decimal temp = 0m;
                if (decimal.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out temp)) NetExpenses = temp;
            }
        }
        [XmlIgnore]
        public decimal FundsApplied { get; set; }
        [XmlElement(ElementName = "matter_funds_applied")]
        public string FundsAppliedStr
        {
            get { return Math.Round(FundsApplied, 4).ToString("0.0000", CultureInfo.InvariantCulture); }
            set
            {
                decimal temp = 0m;
                if (decimal.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out temp)) FundsApplied = temp;
            }
        }
        /// <summary>
        /// TotalDue is a plain stored value as well; no fee, expense, tax or funds figure feeds
        /// into it inside this class.
        /// </summary>
        [XmlIgnore]
        public decimal TotalDue { get; set; }
        [XmlElement(ElementName = "matter_total_due")]
        public string TotalDueStr
        {
            get { return Math.Round(TotalDue, 4).ToString("0.0000", CultureInfo.InvariantCulture); }
            set
            {
                decimal temp = 0m;
                if (decimal.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out temp)) TotalDue = temp;
            }
        }
        /// <summary>
        /// Written verbatim as one string element; the class neither builds nor splits any list
        /// from it.
        /// </summary>
        [XmlElement(ElementName = "associated_line_items")]
        public string AssociatedLineItems { get; set; }
        /// <summary>
        /// An int is always serialized, so before Finalize runs this element still appears, holding
        /// 0.
        /// </summary>
        [XmlElement(ElementName = "file_item_nbr")]
        public int ItemNbr { get; set; }
        /// <summary>
        /// An XmlElement on a list writes each entry as its own tax_summary element directly inside
        /// the matter, with no wrapping parent element.
        /// </summary>
        [XmlElement(ElementName = "tax_summary")]
        public List<TaxSummarySegment> TaxSummary
        {
            // Lazily created so callers can Add without a null check; an empty list produces no
            // tax_summary elements.
            get
            {
                if (m_TaxSummary == null) m_TaxSummary = new List<TaxSummarySegment>();
                return m_TaxSummary;
            }
            set
            {
                // The assigned list is stored by reference, not copied, so later changes to the
                // caller's list show up in this matter. Assigning null is undone by the getter,
                // which makes a new empty list on the next read.
                if (m_TaxSummary != value) m_TaxSummary = value;
            }
        }
        [XmlElement(ElementName = "tksum")]
        public List<TKSumSegment> TKSum
        {
            get
            {
                if (m_TKSum == null) m_TKSum = new List<TKSumSegment>();
                return m_TKSum;
            }
            set
            {
                if (m_TKSum != value) m_TKSum = value;
            }
        }
        /// <summary>
        /// Fees are written as repeated fee elements, each carrying its own nested tax_item_fee
        /// entries.
        /// </summary>
        [XmlElement(ElementName = "fee")]
        public List<FeeSegment> Fee
        {
            get
            {
                if (m_Fee == null) m_Fee = new List<FeeSegment>();
                return m_Fee;
            }
            set
            {
                if (m_Fee != value) m_Fee = value;
            }
        }
        /// <summary>
        /// Expenses are numbered after all fees and their tax items.
        /// </summary>
        [XmlElement(ElementName = "expense")]
        public List<ExpenseSegment> Expense
        {
            get
            {
                if (m_Expense == null) m_Expense = new List<ExpenseSegment>();
                return m_Expense;
            }
            set
            {
                if (m_Expense != value) m_Expense = value;
            }
        }

        /// <summary>
        /// Gives this matter and everything under it consecutive file_item_nbr values in the order
        /// they are written to the file. Call it after all children are added. nbr is the next free
        /// number and is left one past the last number used. Example: starting at 5 with no tax,
        /// timekeeper, fee or expense entries, the matter gets 5, the three contacts get 6, 7 and
        /// 8, and nbr ends at 9.
        /// </summary>
        public void Finalize(ref int nbr)
        {
            // The matter takes its number before its children, so parents always number lower than
            // their descendants.
            ItemNbr = nbr++;

            // The getters never return null, so these checks always pass and all three contacts
            // are numbered.
            if (ManagingContact != null)
                ManagingContact.Finalize(ref nbr);
            if (Contact != null)
                Contact.Finalize(ref nbr);
            if (ClientContact != null)
                ClientContact.Finalize(ref nbr);

            // Numbering order follows the declared element order: tax summaries, then timekeepers,
            // then fees, then expenses. Reordering these loops changes the numbers assigned.
            foreach (var item in TaxSummary)
                item.Finalize(ref nbr);
            // Timekeeper entries have no children, so each takes exactly one number.
            foreach (var item in TKSum)
                item.Finalize(ref nbr);
            // Example starting at 1 with one tax summary, one timekeeper, one fee with two tax
            // items and one expense with none. The matter gets 1, the contacts 2 to 4, the tax
            // summary 5, the timekeeper 6, the fee 7 with tax items 8 and 9, and the expense 10;
            // nbr ends at 11.
            foreach (var item in Fee)
                item.Finalize(ref nbr);
            // Calling Finalize again with a new start overwrites every number, so renumbering
            // after adding or removing children means rerunning it on the matter.
            foreach (var item in Expense)
                item.Finalize(ref nbr);
        }
    }


    /// <summary>
    /// Per-tax-id totals of taxable fees and expenses, with the tax charged on each, at matter
    /// level.
    /// </summary>
    public class TaxSummarySegment
    {
        /// <summary>
        /// The id is written as given. Nothing here checks that tax items on fees or expenses use
        /// an id that has a summary entry, or that ids are unique.
        /// </summary>
        [XmlElement(ElementName = "tx_id")]
        public string Id { get; set; }
        /// <summary>
        /// The four totals below are stored separately; no code here sums the fee or expense tax
        /// items into them.
        /// </summary>
        [XmlIgnore]
        public decimal TotalDetailsFees { get; set; }
        [XmlElement(ElementName = "tax_total_detail_fees")]
        public string TotalDetailsFeesStr
        {
            get { return Math.Round(TotalDetailsFees, 4).ToString("0.0000", CultureInfo.InvariantCulture); }
            set
            {
                decimal temp = 0m;
                if (decimal.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out temp)) TotalDetailsFees = temp;
            }
        }
        [XmlIgnore]
        public decimal TaxFees { get; set; }
        [XmlElement(ElementName = "total_tax_on_fees")]
        public string TaxFeesStr
        {
            get { return Math.Round(TaxFees, 4).ToString("0.0000", CultureInfo.InvariantCulture); }
            set
            {
                decimal temp = 0m;
                if (decimal.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out temp)) TaxFees = temp;
            }
        }
        [XmlIgnore]
        public decimal TotalDetailsExpenses { get; set; }
        [XmlElement(ElementName = "tax_total_detail_expense")]
        public string TotalDetailsExpensesStr
        {
            get { return Math.Round(TotalDetailsExpenses, 4).ToString("0.0000", CultureInfo.InvariantCulture); }
            set
            {
                decimal temp = 0m;
                if (decimal.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out temp)) TotalDetailsExpenses = temp;
            }
        }
        [XmlIgnore]
        public decimal TaxExpenses { get; set; }
        [XmlElement(ElementName = "total_tax_on_expense")]
        public string TaxExpensesStr
        {
            get { return Math.Round(TaxExpenses, 4).ToString("0.0000", CultureInfo.InvariantCulture); }
            set
            {
                decimal temp = 0m;
                if (decimal.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out temp)) TaxExpenses = temp;
            }
        }
        [XmlElement(ElementName = "file_item_nbr")]
        public int ItemNbr { get; set; }

        /// <summary>
        /// Leaf segment, so it uses exactly one number.
        /// </summary>
        public void Finalize(ref int nbr)
        {
            // The number is taken before the counter is advanced, so the next segment gets the
            // following value.
            ItemNbr = nbr++;
        }
    }


    /// <summary>
    /// One timekeeper's identity, level and rate for the matter.
    /// </summary>
    public class TKSumSegment
    {
        /// <summary>
        /// Fees and expenses refer to a timekeeper through their own tk_id strings; no lookup or
        /// check ties them to this entry.
        /// </summary>
        [XmlElement(ElementName = "tk_id")]
        public string Id { get; set; }
        [XmlElement(ElementName = "tk_lname")]
        public string LastName { get; set; }
        [XmlElement(ElementName = "tk_fname")]
        public string FirstName { get; set; }
        [XmlElement(ElementName = "tk_level")]
        public string Level { get; set; }
        /// <summary>
        /// Same four-decimal, invariant formatting as the matter amounts: a rate of 350 is written
        /// as "350.0000".
        /// </summary>
        [XmlIgnore]
        public decimal Rate { get; set; }
        [XmlElement(ElementName = "tk_rate")]
        public string RateStr
        {
            get { return Math.Round(Rate, 4).ToString("0.0000", CultureInfo.InvariantCulture); }
            set
            {
                decimal temp = 0m;
                if (decimal.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out temp)) Rate = temp;
            }
        }
        [XmlElement(ElementName = "file_item_nbr")]
        public int ItemNbr { get; set; }

        /// <summary>
        /// Has no children, so it advances nbr by exactly one.
        /// </summary>
        public void Finalize(ref int nbr)
        {
            ItemNbr = nbr++;
        }
    }

    /// <summary>
    /// A single fee line item. Each of its tax references is numbered directly after it.
    /// </summary>
    public class FeeSegment
    {
        private List<TaxItemFeeSegment> m_TaxItem;
        /// <summary>
        /// DataType "date" makes the serializer write only the calendar date and drop the time of
        /// day. An unset DateTime is written as 0001-01-01 rather than being left out.
        /// </summary>
        [XmlElement(ElementName = "charge_date", DataType = "date")]
        public DateTime Date { get; set; }
        [XmlElement(ElementName = "tk_id")]
        public string TkId { get; set; }
        [XmlElement(ElementName = "tk_level")]
        public string TkLevel { get; set; }
        [XmlElement(ElementName = "work_location_country")]
        public string WorkLocationCountry { get; set; }
        [XmlElement(ElementName = "work_location_locality")]
        public string WorkLocationLocality { get; set; }
        [XmlElement(ElementName = "charge_desc")]
        public string Description { get; set; }
        [XmlElement(ElementName = "task_code")]
        public string TaskCode { get; set; }
        [XmlElement(ElementName = "task_activity")]
        public string TaskActivity { get; set; }
        [XmlElement(ElementName = "charge_type")]
        public string ChargeType { get; set; }
        /// <summary>
        /// Quantity of the charge; the class never multiplies it by Rate.
        /// </summary>
        [XmlIgnore]
        public decimal Unit { get; set; }
        [XmlElement(ElementName = "units")]
        public string UnitStr
        {
            // Written with four decimals, like all amounts. Example: 0.25 units becomes "0.2500".
            get { return Math.Round(Unit, 4).ToString("0.0000", CultureInfo.InvariantCulture); }
            set
            {
                decimal temp = 0m;
                // Parsing ignores the machine culture, so "0,25" reads as 25: the comma is taken
                // as a group separator, not a decimal mark.
                if (decimal.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out temp)) Unit = temp;
            }
        }
        [XmlIgnore]
        public decimal Rate { get; set; }
        [XmlElement(ElementName = "rate")]
        public string RateStr
        {
            get { return Math.Round(Rate, 4).ToString("0.0000", CultureInfo.InvariantCulture); }
            set
            {
                decimal temp = 0m;
                if (decimal.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out temp)) Rate = temp;
            }
        }
        /// <summary>
        /// BaseAmount, DiscAmount and TotalAmount are independent stored values. With Unit 2 and
        /// Rate 100, BaseAmount stays 0 until the caller sets it to 200, and TotalAmount is not
        /// reduced by DiscAmount here.
        /// </summary>
        [XmlIgnore]
        public decimal BaseAmount { get; set; }
        [XmlElement(ElementName = "base_amount")]
        public string BaseAmountStr
        {
            get { return Math.Round(BaseAmount, 4).ToString("0.0000", CultureInfo.InvariantCulture); }
            set
            {
                decimal temp = 0m;
                if (decimal.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out temp)) BaseAmount = temp;
            }
        }
        [XmlIgnore]
        public decimal DiscAmount { get; set; }
        [XmlElement(ElementName = "item_disc_cred_amount")]
        public string DiscAmountStr
        {
            get { return Math.Round(DiscAmount, 4).ToString("0.0000", CultureInfo.InvariantCulture); }
            set
            {
                decimal temp = 0m;
                if (decimal.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out temp)) DiscAmount = temp;
            }
        }
        [XmlIgnore]
        public decimal TotalAmount { get; set; }
        [XmlElement(ElementName = "total_amount")]
        public string TotalAmountStr
        {
            get { return Math.Round(TotalAmount, 4).ToString("0.0000", CultureInfo.InvariantCulture); }
            set
            {
                decimal temp = 0m;
                if (decimal.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out temp)) TotalAmount = temp;
            }
        }
        [XmlElement(ElementName = "file_item_nbr")]
        public int ItemNbr { get; set; }
        /// <summary>
        /// Each tax reference is written as a tax_item_fee element nested inside this fee; an empty
        /// list writes none.
        /// </summary>
        [XmlElement(ElementName = "tax_item_fee")]
        public List<TaxItemFeeSegment> TaxItem
        {
            get
            {
                if (m_TaxItem == null) m_TaxItem = new List<TaxItemFeeSegment>();
                return m_TaxItem;
            }
            set
            {
                // Stores the caller's list by reference, like the matter's list setters.
                if (m_TaxItem != value) m_TaxItem = value;
            }
        }

        /// <summary>
        /// Numbers the fee first and then its tax items, so a fee with two tax items uses three
        /// consecutive numbers.
        /// </summary>
        public void Finalize(ref int nbr)
        {
            ItemNbr = nbr++;

            // Tax items take the numbers right after their fee and before the next fee, in list
            // order, so a fee with no tax items uses just one number.
            foreach (var item in TaxItem)
                item.Finalize(ref nbr);
        }
    }


    /// <summary>
    /// Links a fee to a tax id that appears in the matter's tax summary.
    /// </summary>
    public class TaxItemFeeSegment
    {
        /// <summary>
        /// Id of the tax applied to this fee, written verbatim.
        /// </summary>
        [XmlElement(ElementName = "tx_id")]
        public string Id { get; set; }
        [XmlElement(ElementName = "file_item_nbr")]
        public int ItemNbr { get; set; }

        public void Finalize(ref int nbr)
        {
            ItemNbr = nbr++;
        }
    }


    /// <summary>
    /// A single expense line item. It has the same layout as a fee, except that it carries an
    /// expense code and a payee name.
    /// </summary>
    public class ExpenseSegment
    {
        /// <summary>
        /// Lazily created like the fee's tax item list, but typed to the expense-specific item, so
        /// the two lists cannot hold each other's entries.
        /// </summary>
        private List<TaxItemExpenseSegment> m_TaxItem;
        /// <summary>
        /// Same date-only output as fees; the time part of the DateTime is not written.
        /// </summary>
        [XmlElement(ElementName = "charge_date", DataType = "date")]
        public DateTime Date { get; set; }
        [XmlElement(ElementName = "tk_id")]
        public string TkId { get; set; }
        [XmlElement(ElementName = "tk_level")]
        public string TkLevel { get; set; }
        [XmlElement(ElementName = "work_location_country")]
        public string WorkLocationCountry { get; set; }
        [XmlElement(ElementName = "work_location_locality")]
        public string WorkLocationLocality { get; set; }
        [XmlElement(ElementName = "charge_desc")]
        public string Description { get; set; }
        [XmlElement(ElementName = "task_code")]
        public string TaskCode { get; set; }
        /// <summary>
        /// Expenses carry expense_code where fees carry task_activity; an expense has no
        /// task_activity element.
        /// </summary>
        [XmlElement(ElementName = "expense_code")]
        public string ExpenseCode { get; set; }
        [XmlElement(ElementName = "charge_type")]
        public string ChargeType { get; set; }
        [XmlIgnore]
        public decimal Unit { get; set; }
        [XmlElement(ElementName = "units")]
        public string UnitStr
        {
            get { return Math.Round(Unit, 4).ToString("0.0000", CultureInfo.InvariantCulture); }
            set
            {
                decimal temp = 0m;
                if (decimal.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out temp)) Unit = temp;
            }
        }
        [XmlIgnore]
        public decimal Rate { get; set; }
        [XmlElement(ElementName = "rate")]
        public string RateStr
        {
            get { return Math.Round(Rate, 4).ToString("0.0000", CultureInfo.InvariantCulture); }
            set
            {
                decimal temp = 0m;
                if (decimal.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out temp)) Rate = temp;
            }
        }
        [XmlIgnore]
        public decimal BaseAmount { get; set; }
        [XmlElement(ElementName = "base_amount")]
        public string BaseAmountStr
        {
            get { return Math.Round(BaseAmount, 4).ToString("0.0000", CultureInfo.InvariantCulture); }
            set
            {
                decimal temp = 0m;
                if (decimal.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out temp)) BaseAmount = temp;
            }
        }
        [XmlIgnore]
        public decimal DiscAmount { get; set; }
        [XmlElement(ElementName = "item_disc_cred_amount")]
        public string DiscAmountStr
        {
            get { return Math.Round(DiscAmount, 4).ToString("0.0000", CultureInfo.InvariantCulture); }
            set
            {
                decimal temp = 0m;
                if (decimal.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out temp)) DiscAmount = temp;
            }
        }
        [XmlIgnore]
        public decimal TotalAmount { get; set; }
        [XmlElement(ElementName = "total_amount")]
        public string TotalAmountStr
        {
            get { return Math.Round(TotalAmount, 4).ToString("0.0000", CultureInfo.InvariantCulture); }
            set
            {
                decimal temp = 0m;
                if (decimal.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out temp)) TotalAmount = temp;
            }
        }
        /// <summary>
        /// Left out of the output when null, since this class assigns it no default.
        /// </summary>
        [XmlElement(ElementName = "payee_name")]
        public string PayeeName { get; set; }
        [XmlElement(ElementName = "file_item_nbr")]
        public int ItemNbr { get; set; }
        /// <summary>
        /// Written as tax_item_expense, a different element name from the fee's tax_item_fee,
        /// though both item types carry only a tax id and a number.
        /// </summary>
        [XmlElement(ElementName = "tax_item_expense")]
        public List<TaxItemExpenseSegment> TaxItem
        {
            get
            {
                if (m_TaxItem == null) m_TaxItem = new List<TaxItemExpenseSegment>();
                return m_TaxItem;
            }
            set
            {
                if (m_TaxItem != value) m_TaxItem = value;
            }
        }

        /// <summary>
        /// Numbers the expense first and then its tax items in list order.
        /// </summary>
        public void Finalize(ref int nbr)
        {
            ItemNbr = nbr++;

            // As with fees, an expense numbered 10 with two tax items gives them 11 and 12 and
            // leaves nbr at 13.
            foreach(var item in TaxItem)
                item.Finalize(ref nbr);
        }
    }


    /// <summary>
    /// Links an expense to a tax id.
    /// </summary>
    public class TaxItemExpenseSegment
    {
        /// <summary>
        /// Written verbatim; not checked against the matter's tax summaries.
        /// </summary>
        [XmlElement(ElementName = "tx_id")]
        public string Id { get; set; }
        [XmlElement(ElementName = "file_item_nbr")]
        public int ItemNbr { get; set; }

        public void Finalize(ref int nbr)
        {
            ItemNbr = nbr++;
        }
    }

    /// <summary>
    /// Postal address block. The classes shown here never create or number one.
    /// </summary>
    public class AddressSegment
    {
        /// <summary>
        /// Only phone and fax get defaults. The address lines, city, state, postal code and country
        /// stay null until set, and a null one is left out of the output.
        /// </summary>
        [XmlElement(ElementName = "address_1")]
        public string Address1 { get; set; }
        [XmlElement(ElementName = "address_2")]
        public string Address2 { get; set; }
        [XmlElement(ElementName = "address_3")]
        public string Address3 { get; set; }
        [XmlElement(ElementName = "city")]
        public string City { get; set; }
        [XmlElement(ElementName = "state_province")]
        public string State { get; set; }
        [XmlElement(ElementName = "zip_postal_code")]
        public string ZipCode { get; set; }
        [XmlElement(ElementName = "country")]
        public string Country { get; set; }
        [XmlElement(ElementName = "phone")]
        public string Phone { get; set; }
        [XmlElement(ElementName = "fax")]
        public string Fax { get; set; }
        /// <summary>
        /// Stays 0 unless Finalize is called on this address directly.
        /// </summary>
        [XmlElement(ElementName = "file_item_nbr")]
        public int ItemNbr { get; set; }

        /// <summary>
        /// Phone and fax start as empty strings, so those elements are written empty rather than
        /// left out when they are not set. The serializer omits null strings.
        /// </summary>
        public AddressSegment()
        {
            Phone = "";
            Fax = "";
        }

        /// <summary>
        /// Uses one number, like any other leaf segment.
        /// </summary>
        public void Finalize(ref int nbr)
        {
            ItemNbr = nbr++;
        }
    }

    /// <summary>
    /// Contact person. Name, phone, fax and email default to empty strings so that each element is
    /// always present in the output. ContactId stays null and is omitted unless it is set.
    /// </summary>
    public class ContactSegment
    {
        [XmlElement(ElementName = "contact_lname")]
        public string LastName { get; set; }
        [XmlElement(ElementName = "contact_fname")]
        public string FirstName { get; set; }
        [XmlElement(ElementName = "contact_id")]
        public string ContactId { get; set; }
        [XmlElement(ElementName = "contact_phone")]
        public string Phone { get; set; }
        [XmlElement(ElementName = "contact_fax")]
        public string Fax { get; set; }
        [XmlElement(ElementName = "contact_email")]
        public string Email { get; set; }
        [XmlElement(ElementName = "file_item_nbr")]
        public int ItemNbr { get; set; }

        /// <summary>
        /// XmlSerializer needs a public parameterless constructor to create the object when reading
        /// XML. MatterSegment's contact getters call this same constructor, so lazily created
        /// contacts also start with empty strings.
        /// </summary>
        public ContactSegment()
        {
            LastName = "";
            FirstName = "";
            Phone = "";
            Fax = "";
            Email = "";
        }

        /// <summary>
        /// Each contact of a matter takes one number, in the order ManagingContact, Contact,
        /// ClientContact.
        /// </summary>
        public void Finalize(ref int nbr)
        {
            ItemNbr = nbr++;
        }
    }
}
