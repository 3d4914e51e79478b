/*
 * Defines the XML-serializable tree of an e-billing file: a root holding one firm and a list of
 * tax definitions, with the firm owning a client, the client an invoice, and the invoice a matter.
 * The root's Finalize starts a counter at 1, numbers the firm subtree depth-first with each
 * segment taking the next file_item_nbr before its children, and then continues through the tax
 * list. Single-child properties and the tax list are created on first read, so traversal never
 * meets null there, but reading them also creates empty segments. Address and contact properties
 * are plain and may be null, so Finalize checks them before calling. The address, contact and
 * expense-level types are reused from the 2.0 namespace.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Globalization;
using OBVATO.Core.BusinessTools.LEDESXML20;

namespace OBVATO.Core.BusinessTools.LEDESXML21
{
    /// <summary>
    /// XmlSerializer uses this root element name when the type is serialized directly.
    /// </summary>
    [XmlRoot("ledesxmlebilling2.1")]
    public class LEDESXML21Data
    {
        private FirmSegment m_Firm;
        [XmlElement(ElementName = "firm")]
        public FirmSegment Firm
        {
            // Created on first read, so a Firm exists after any access, including Finalize, and is
            // written even if it was never filled in.
            get
            {
                if (this.m_Firm == null)
                {
                    this.m_Firm = new FirmSegment();
                }

                return this.m_Firm;
            }
            set
            {
                if (this.m_Firm != value)
                {
                    this.m_Firm = value;
                }
            }
        }

        private List<TaxSegment> m_Tax;
        /// <summary>
        /// Each TaxSegment is written as its own repeated tax element directly under the root, with
        /// no wrapping element, and the getter never returns null.
        /// </summary>
        [XmlElement(ElementName = "tax")]
        public List<TaxSegment> Tax
        {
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
                if (this.m_Tax != value)
                {
                    this.m_Tax = value;
                }
            }
        }

        /// <summary>
        /// The counter is local and restarts at 1 on each call, so repeated calls give the same
        /// numbering for an unchanged tree. The firm gets 1, its client 2 and the invoice 3, and
        /// the matter subtree continues from 4; if Matter.Finalize leaves the counter at 10, two
        /// tax segments get 10 and 11. Call this after the tree is built; otherwise every
        /// file_item_nbr is written as 0.
        /// </summary>
        public void Finalize()
        {
            int iNbr = 1;
            this.Firm.Finalize(ref iNbr);
            foreach (TaxSegment i in this.Tax)
            {
                i.Finalize(ref iNbr);
            }
        }
    }

    /// <summary>
    /// Adds no members and only changes the root element name, so the same data can be written
    /// under either root by choosing which type to serialize.
    /// </summary>
    [XmlRoot("ledesxmlebilling21")]
    public class LEDESWoltersKluwerXML21Data : LEDESXML21Data
    {
    }

    public class FirmSegment
    {
        [XmlElement(ElementName = "lf_vendor_id")]
        public string VendorId { get; set; }

        [XmlElement(ElementName = "lf_id")]
        public string Id { get; set; }

        [XmlElement(ElementName = "lf_name")]
        public string Name { get; set; }

        /// <summary>
        /// Plain auto-properties: a null address or contact is left out of the XML by XmlSerializer
        /// and is skipped in Finalize.
        /// </summary>
        [XmlElement(ElementName = "lf_address")]
        public AddressSegment Address { get; set; }

        [XmlElement(ElementName = "lf_remit_address")]
        public AddressSegment RemitAddress { get; set; }

        [XmlElement(ElementName = "lf_billing_contact")]
        public ContactSegment BillingContact { get; set; }

        [XmlElement(ElementName = "source_app")]
        public string SourceApp { get; set; }

        [XmlElement(ElementName = "app_version")]
        public string AppVersion { get; set; }

        [XmlElement(ElementName = "firm_URL")]
        public string FirmUrl { get; set; }

        [XmlElement(ElementName = "file_item_nbr")]
        public int ItemNbr { get; set; }

        private ClientSegment m_Client;
        [XmlElement(ElementName = "client")]
        public ClientSegment Client
        {
            // Created on first read, so Finalize can call Client.Finalize without a null check.
            get
            {
                if (this.m_Client == null)
                {
                    this.m_Client = new ClientSegment();
                }

                return this.m_Client;
            }
            set
            {
                if (this.m_Client != value)
                {
                    this.m_Client = value;
                }
            }
        }

        /// <summary>
        /// The firm is numbered before anything below it. The address and contact calls never
        /// advance the counter but still need their null guards, whereas Client cannot be null.
        /// </summary>
        public void Finalize(ref int nbr)
        {
            this.ItemNbr = nbr++;
            if (this.Address != null)
            {
                this.Address.Finalize(ref nbr);
            }
            if (this.RemitAddress != null)
            {
                this.RemitAddress.Finalize(ref nbr);
            }
            if (this.BillingContact != null)
            {
                this.BillingContact.Finalize(ref nbr);
            }
            this.Client.Finalize(ref nbr);
        }
    }

    public class TaxSegment
    {
        [XmlElement(ElementName = "tx_id")]
        public string Id { get; set; }

        [XmlElement(ElementName = "tax_id_number")]
        public string IdNumber { get; set; }

        [XmlElement(ElementName = "tax_type")]
        public string Type { get; set; }

        /// <summary>
        /// A plain string, unlike the Decimal-backed amounts: it is written exactly as assigned,
        /// with no rounding, fixed format or numeric check.
        /// </summary>
        [XmlElement(ElementName = "tax_rate_percent")]
        public string RateStr { get; set; }

        [XmlElement(ElementName = "taxing_jurisdiction_country")]
        public string JurisdictionCountry { get; set; }

        [XmlElement(ElementName = "taxing_jurisdiction_locality")]
        public string JurisdictionLocality { get; set; }

        [XmlElement(ElementName = "tax_on_tax")]
        public string TaxOnTax { get; set; }

        [XmlElement(ElementName = "tax_on_tax_id")]
        public string TaxOnTaxId { get; set; }

        [XmlElement(ElementName = "increase_decrease")]
        public string IncreaseOrDecrease { get; set; }

        /// <summary>
        /// Taxes are numbered after the whole firm subtree, so their numbers are always higher than
        /// any number inside the firm.
        /// </summary>
        [XmlElement(ElementName = "file_item_nbr")]
        public int ItemNbr { get; set; }

        public void Finalize(ref int nbr)
        {
            this.ItemNbr = nbr++;
        }
    }

    public class ClientSegment
    {
        [XmlElement(ElementName = "cl_id")]
        public string Id { get; set; }

        [XmlElement(ElementName = "cl_lf_id")]
        public string LawFirmId { get; set; }

        [XmlElement(ElementName = "cl_name")]
        public string Name { get; set; }

        /// <summary>
        /// Optional; if null it is omitted from the XML and skipped by Finalize.
        /// </summary>
        [XmlElement(ElementName = "cl_address")]
        public AddressSegment Address { get; set; }

        [XmlElement(ElementName = "cl_tax_id")]
        public string TaxId { get; set; }

        [XmlElement(ElementName = "file_item_nbr")]
        public int ItemNbr { get; set; }

        private InvoiceSegment m_Invoice;
        [XmlElement(ElementName = "invoice")]
        public InvoiceSegment Invoice
        {
            // Created on first read, so every finalized client has an invoice, and an empty one is
            // created if none was assigned.
            get
            {
                if (this.m_Invoice == null)
                {
                    this.m_Invoice = new InvoiceSegment();
                }

                return this.m_Invoice;
            }
            set
            {
                if (this.m_Invoice != value)
                {
                    this.m_Invoice = value;
                }
            }
        }

        /// <summary>
        /// Client first, then its address (which takes no number), then the invoice, which
        /// continues from the client's number plus one.
        /// </summary>
        public void Finalize(ref int nbr)
        {
            this.ItemNbr = nbr++;
            if (this.Address != null)
            {
                this.Address.Finalize(ref nbr);
            }
            this.Invoice.Finalize(ref nbr);
        }
    }

    public class InvoiceSegment
    {
        [XmlElement(ElementName = "inv_id")]
        public string Id { get; set; }

        /// <summary>
        /// All four invoice dates are DateTime value types, so each one is always written in
        /// date-only form, and an unassigned one writes the DateTime minimum date.
        /// </summary>
        [XmlElement(ElementName = "inv_date", DataType = "date")]
        public DateTime Date { get; set; }

        [XmlElement(ElementName = "inv_due_date", DataType = "date")]
        public DateTime DueDate { get; set; }

        [XmlElement(ElementName = "inv_currency")]
        public string Currency { get; set; }

        [XmlElement(ElementName = "inv_start_date", DataType = "date")]
        public DateTime StartDate { get; set; }

        [XmlElement(ElementName = "inv_end_date", DataType = "date")]
        public DateTime EndDate { get; set; }

        [XmlElement(ElementName = "inv_desc")]
        public string Description { get; set; }

        [XmlElement(ElementName = "tax_invoice_cl_name")]
        public string ClientName { get; set; }

        /// <summary>
        /// One of three optional address blocks; a null one is neither written nor visited by
        /// Finalize.
        /// </summary>
        [XmlElement(ElementName = "tax_invoice_cl_address")]
        public AddressSegment ClientAddress { get; set; }

        [XmlElement(ElementName = "tax_invoice_cl_id")]
        public string ClientId { get; set; }

        [XmlElement(ElementName = "bill_to_cl_name")]
        public string BillToName { get; set; }

        [XmlElement(ElementName = "bill_to_cl_address")]
        public AddressSegment BillToAddress { get; set; }

        [XmlElement(ElementName = "bill_to_cl_id")]
        public string BillToId { get; set; }

        [XmlElement(ElementName = "payable_by_cl_name")]
        public string PayByName { get; set; }

        [XmlElement(ElementName = "payable_by_cl_address")]
        public AddressSegment PayByAddress { get; set; }

        [XmlElement(ElementName = "payable_by_cl_id")]
        public string PayById { get; set; }

        [XmlElement(ElementName = "tax_invoice")]
        public string TaxInvoice { get; set; }

        [XmlElement(ElementName = "credit_note")]
        public string CreditNote { get; set; }

        [XmlElement(ElementName = "inv_reference")]
        public string CreditInvReference { get; set; }

        [XmlElement(ElementName = "inv_payment_terms")]
        public string PaymentTerms { get; set; }

        [XmlIgnore]
        public Decimal TotalTax { get; set; }
        [XmlElement(ElementName = "inv_total_tax")]
        public string TotalTaxStr
        {
            // Same output rule as the expense amounts, with round-half-to-even to four places; for
            // example 12.34565 becomes "12.3456". A failed parse keeps the previous TotalTax.
            get { return Math.Round(this.TotalTax, 4).ToString("0.0000", CultureInfo.InvariantCulture); }
            set
            {
                decimal iValue = new Decimal();
                if (Decimal.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out iValue))
                {
                    this.TotalTax = iValue;
                }
            }
        }

        /// <summary>
        /// Marked XmlIgnore and has no string counterpart, so this value never appears in the XML.
        /// </summary>
        [XmlIgnore]
        public Decimal TotalTaxISO { get; set; }

        [XmlIgnore]
        public Decimal TotalNetDue { get; set; }
        [XmlElement(ElementName = "inv_total_net_due")]
        public string TotalNetDueStr
        {
            get { return Math.Round(this.TotalNetDue, 4).ToString("0.0000", CultureInfo.InvariantCulture); }
            set
            {
                decimal iValue = new Decimal();
                if (Decimal.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out iValue))
                {
                    this.TotalNetDue = iValue;
                }
            }
        }

        [XmlIgnore]
        public Decimal TotalNetDueISO { get; set; }

        [XmlElement(ElementName = "inv_image_file_name")]
        public string ImageFileName { get; set; }

        [XmlElement(ElementName = "file_item_nbr")]
        public int ItemNbr { get; set; }

        private MatterSegment m_Matter;
        [XmlElement(ElementName = "matter")]
        public MatterSegment Matter
        {
            // Created on first read, so Finalize always reaches a matter, even an empty one.
            get
            {
                if (this.m_Matter == null)
                {
                    this.m_Matter = new MatterSegment();
                }

                return this.m_Matter;
            }
            set
            {
                if (this.m_Matter != value)
                {
                    this.m_Matter = value;
                }
            }
        }

        /// <summary>
        /// The invoice takes its number, the three address blocks take none, and Matter.Finalize
        /// receives the counter just past the invoice's number.
        /// </summary>
        public void Finalize(ref int nbr)
        {
            this.ItemNbr = nbr++;
            if (this.ClientAddress != null)
            {
                this.ClientAddress.Finalize(ref nbr);
            }
            if (this.BillToAddress != null)
            {
                this.BillToAddress.Finalize(ref nbr);
            }
            if (this.PayByAddress != null)
            {
                this.PayByAddress.Finalize(ref nbr);
            }
            this.Matter.Finalize(ref nbr);
        }
    }
}
