/*
 * Defines the XML-serializable pieces of an e-billing file: an expense line, the tax references
 * nested under it, and reusable address and contact blocks. Each decimal amount is kept as a
 * Decimal that is not serialized, and a companion string property writes it with exactly four
 * decimal places and reads it back leniently. Finalize methods pass a shared counter by reference
 * and stamp sequential file_item_nbr values in the order they visit segments. Address and contact
 * blocks carry no number, so their Finalize leaves the counter unchanged.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Globalization;

namespace OBVATO.Core.BusinessTools.LEDESXML20
{
    /// <summary>
    /// One expense charge. Its own item number comes first, and its tax references are numbered
    /// straight after it.
    /// </summary>
    public class ExpenseSegment
    {
        /// <summary>
        /// DataType "date" makes XmlSerializer write only the year-month-day part and drop the time
        /// of day; an unset value writes the DateTime minimum date.
        /// </summary>
        [XmlElement(ElementName = "charge_date", DataType = "date")]
        public DateTime Date { get; set; }

        [XmlElement(ElementName = "tk_id")]
        public string TkId { get; set; }

        [XmlElement(ElementName = "tk_level")]
        public string TkLevel { get; set; }

        [XmlElement(ElementName = "work_location")]
        public string WorkLocation { get; set; }

        [XmlElement(ElementName = "charge_desc")]
        public string Description { get; set; }

        [XmlElement(ElementName = "task_code")]
        public string TaskCode { get; set; }

        [XmlElement(ElementName = "expense_code")]
        public string ExpenseCode { get; set; }

        [XmlElement(ElementName = "charge_type")]
        public string ChargeType { get; set; }

        /// <summary>
        /// Not serialized itself; UnitStr carries this value in and out of the XML.
        /// </summary>
        [XmlIgnore]
        public Decimal Unit { get; set; }
        [XmlElement(ElementName = "units")]
        public string UnitStr
        {
            // Math.Round uses its default round-half-to-even mode before the fixed four-place
            // format, so 1.23456 becomes "1.2346", 2.5 becomes "2.5000" and 0.00005 becomes
            // "0.0000"; the invariant culture keeps a dot separator whatever the thread culture
            // is.
            get { return Math.Round(this.Unit, 4).ToString("0.0000", CultureInfo.InvariantCulture); }
            set
            {
                decimal iValue = new Decimal();
                // NumberStyles.Number with the invariant culture accepts a sign, surrounding
                // spaces, commas as group separators and a dot, so "1,234.5" gives 1234.5, while
                // exponents and currency symbols fail; on failure or null input the previous Unit
                // is kept and no exception is raised.
                if (Decimal.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out iValue))
                {
                    this.Unit = iValue;
                }
            }
        }

        [XmlIgnore]
        public Decimal Rate { get; set; }
        /// <summary>
        /// Rate uses the same round-to-four-places output and lenient parse as UnitStr.
        /// </summary>
        [XmlElement(ElementName = "rate")]
        public string RateStr
        {
            get { return Math.Round(this.Rate, 4).ToString("0.0000", CultureInfo.InvariantCulture); }
            set
            {
                decimal iValue = new Decimal();
                if (Decimal.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out iValue))
                {
                    this.Rate = iValue;
                }
            }
        }

        [XmlIgnore]
        public Decimal BaseAmount { get; set; }
        [XmlElement(ElementName = "base_amount")]
        public string BaseAmountStr
        {
            get { return Math.Round(this.BaseAmount, 4).ToString("0.0000", CultureInfo.InvariantCulture); }
            set
            {
                decimal iValue = new Decimal();
                if (Decimal.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out iValue))
                {
                    this.BaseAmount = iValue;
                }
            }
        }

        [XmlIgnore]
        public Decimal DiscAmount { get; set; }
        /// <summary>
        /// The sign is kept as stored, so a negative discount or credit writes a leading minus, for
        /// example -10 becomes "-10.0000".
        /// </summary>
        [XmlElement(ElementName = "item_disc_cred_amount")]
        public string DiscAmountStr
        {
            get { return Math.Round(this.DiscAmount, 4).ToString("0.0000", CultureInfo.InvariantCulture); }
            set
            {
                decimal iValue = new Decimal();
                if (Decimal.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out iValue))
                {
                    this.DiscAmount = iValue;
                }
            }
        }

        [XmlIgnore]
        public Decimal TotalAmount { get; set; }
        [XmlElement(ElementName = "total_amount")]
        public string TotalAmountStr
        {
            get { return Math.Round(this.TotalAmount, 4).ToString("0.0000", CultureInfo.InvariantCulture); }
            set
            {
                decimal iValue = new Decimal();
                if (Decimal.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out iValue))
                {
                    this.TotalAmount = iValue;
                }
            }
        }

        /// <summary>
        /// Stays 0 until Finalize assigns it; an int is always serialized, so a segment that was
        /// never finalized writes file_item_nbr 0.
        /// </summary>
        [XmlElement(ElementName = "file_item_nbr")]
        public int ItemNbr { get; set; }

        private List<TaxItemExpenseSegment> m_TaxItem;
        /// <summary>
        /// XmlElement on a list writes each item as its own tax_item_expense element, with no
        /// wrapping element.
        /// </summary>
        [XmlElement(ElementName = "tax_item_expense")]
        public List<TaxItemExpenseSegment> TaxItem
        {
            // Created on first read, so callers can Add without a null check; assigning null only
            // makes the next read create a fresh empty list.
            get
            {
                if (this.m_TaxItem == null)
                {
                    this.m_TaxItem = new List<TaxItemExpenseSegment>();
                }

                return this.m_TaxItem;
            }
            set
            {
                // This is a reference comparison, so assigning the same list instance again does
                // nothing.
                if (this.m_TaxItem != value)
                {
                    this.m_TaxItem = value;
                }
            }
        }

        /// <summary>
        /// Pre-order numbering: the expense takes the current counter and then passes the advanced
        /// counter to each tax item in list order; for example, with the counter at 5 and two tax
        /// items, the expense gets 5, the taxes get 6 and 7, and the caller's counter ends at 8.
        /// </summary>
        public void Finalize(ref int nbr)
        {
            this.ItemNbr = nbr++;
            foreach (TaxItemExpenseSegment i in this.TaxItem)
            {
                i.Finalize(ref nbr);
            }
        }
    }

    public class TaxItemExpenseSegment
    {
        [XmlElement(ElementName = "tx_id")]
        public string Id { get; set; }

        [XmlElement(ElementName = "file_item_nbr")]
        public int ItemNbr { get; set; }

        /// <summary>
        /// Takes exactly one number and advances the caller's counter by one.
        /// </summary>
        public void Finalize(ref int nbr)
        {
            this.ItemNbr = nbr++;
        }
    }

    public class AddressSegment
    {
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
        /// Takes no number and leaves the counter untouched, but keeps the same signature so parent
        /// segments can call it the same way as on numbered children.
        /// </summary>
        public void Finalize(ref int nbr)
        {
        }
    }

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

        /// <summary>
        /// Like the address block, a contact has no file_item_nbr, so nothing is assigned and the
        /// counter is not advanced.
        /// </summary>
        public void Finalize(ref int nbr)
        {
        }
    }
}
