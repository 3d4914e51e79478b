/*
 * JSON shapes for exporting invoices, matters and time entries. Each wrapper holds a List of rows.
 * An invoice row repeats its matter and client fields inline, while a matter row nests a client
 * object and a list of billed parties. Both the client and each billed party carry an address as
 * one string and as separate parts. Every property keeps its JSON name through JsonProperty.
 */
using System;
using System.Collections.Generic;
using OBVATO.Utilities;
using OBVATO.Core.DataObjects;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.BusinessMgmt;
using OBVATO.Core.ThirdParty.DataObjects;
using OBVATO.Core.DocGenerator;
using Newtonsoft.Json;

namespace AlvoBex.Client
{
    [JCDocBookmark("ExportInvoicesViewModel")]
    public class ExportInvoicesViewModel
    {
        /// <summary>
        /// Null when the key is missing; an empty JSON array gives an empty list.
        /// </summary>
        [JsonProperty("Invoices")]
        public List<ExportInvoiceViewModel> Invoices { get; set; }
    }

    [JCDocBookmark("ExportInvoiceViewModel")]
    public class ExportInvoiceViewModel
    {
        public ExportInvoiceViewModel()
        {

        }

        [JsonProperty("Id")]
        public int Id { get; set; }

        [JsonProperty("Number")]
        public string Number { get; set; }

        /// <summary>
        /// Nullable, so a row without a date serializes as null rather than DateTime.MinValue.
        /// </summary>
        [JsonProperty("Date")]
        public DateTime? Date { get; set; }

        /// <summary>
        /// MatterId and ClientId are plain int: with Newtonsoft, a JSON null here fails
        /// deserialization, while an absent key leaves 0.
        /// </summary>
        [JsonProperty("MatterId")]
        public int MatterId { get; set; }

        [JsonProperty("MatterNumber")]
        public string MatterNumber { get; set; }

        [JsonProperty("MatterDescription")]
        public string MatterDescription { get; set; }

        [JsonProperty("ClientId")]
        public int ClientId { get; set; }

        [JsonProperty("ClientNumber")]
        public string ClientNumber { get; set; }

        [JsonProperty("ClientName")]
        public string ClientName { get; set; }

        /// <summary>
        /// Amounts use decimal, so base-ten values stay exact; for example, 0.1 + 0.2 sums to
        /// exactly 0.3 instead of a binary approximation.
        /// </summary>
        [JsonProperty("Fee")]
        public decimal Fee { get; set; }

        [JsonProperty("Disbursement")]
        public decimal Disbursement { get; set; }

        /// <summary>
        /// One entry per tax, each with its own id, name and amount, so any number of taxes fits,
        /// including none.
        /// </summary>
        [JsonProperty("Taxes")]
        public List<ExportTaxViewModel> Taxes { get; set; }

        /// <summary>
        /// Total is stored as received; nothing in this class computes it from Fee, Disbursement
        /// and Taxes.
        /// </summary>
        [JsonProperty("Total")]
        public decimal Total { get; set; }
    }

    [JCDocBookmark("ExportTaxViewModel")]
    public class ExportTaxViewModel
    {
        [JsonProperty("Id")]
        public int Id { get; set; }

        [JsonProperty("Name")]
        public string Name { get; set; }

        [JsonProperty("Amount")]
        public decimal Amount { get; set; }
    }

    [JCDocBookmark("ExportMaitreMattersViewModel")]
    public class ExportMaitreMattersViewModel
    {
        [JsonProperty("Matters")]
        public List<ExportMaitreMatterViewModel> Matters { get; set; }
    }

    [JCDocBookmark("ExportMaitreMatterViewModel")]
    public class ExportMaitreMatterViewModel
    {
        public ExportMaitreMatterViewModel()
        {

        }

        [JsonProperty("Id")]
        public int Id { get; set; }

        [JsonProperty("Number")]
        public string Number { get; set; }

        [JsonProperty("Description")]
        public string Description { get; set; }

        /// <summary>
        /// A nested client object, unlike the invoice row, which carries its client fields flat.
        /// </summary>
        [JsonProperty("Client")]
        public ExportMaitreClientViewModel Client { get; set; }

        [JsonProperty("Opened")]
        public DateTime? Opened { get; set; }

        [JsonProperty("Pricing")]
        public string Pricing { get; set; }

        [JsonProperty("MatterKind")]
        public string MatterKind { get; set; }

        /// <summary>
        /// Each related party appears as three keys, an id, a display string and a number, as with
        /// ERD_Id, ERD and ERDNo.
        /// </summary>
        [JsonProperty("ERD_Id")]
        public int ERD_Id { get; set; }

        [JsonProperty("ERD")]
        public string ERD { get; set; }

        [JsonProperty("ERDNo")]
        public string ERDNo { get; set; }

        /// <summary>
        /// ERC_Id is non-nullable here but int? on ExportMaitreClientViewModel, so a missing value
        /// reads as 0 on the matter and null on the client.
        /// </summary>
        [JsonProperty("ERC_Id")]
        public int ERC_Id { get; set; }

        [JsonProperty("ERC")]
        public string ERC { get; set; }

        [JsonProperty("ERCNo")]
        public string ERCNo { get; set; }

        /// <summary>
        /// A list, so one matter may name several billed parties, each with its own billing
        /// address.
        /// </summary>
        [JsonProperty("InvoicedTo")]
        public List<ExportMaitreInvoicedToViewModel> InvoicedTo { get; set; }

        /// <summary>
        /// Nullable, so null stays distinct from every id.
        /// </summary>
        [JsonProperty("Attn_Id")]
        public int? Attn_Id { get; set; }

        [JsonProperty("Attn")]
        public string Attn { get; set; }

        [JsonProperty("Office")]
        public string Office { get; set; }

        [JsonProperty("Language")]
        public string Language { get; set; }

        [JsonProperty("Ledes")]
        public bool Ledes { get; set; }

        /// <summary>
        /// StatusId and Status travel together as an id and its display text; nothing here checks
        /// that they agree.
        /// </summary>
        [JsonProperty("StatusId")]
        public int StatusId { get; set; }

        [JsonProperty("Status")]
        public string Status { get; set; }

        /// <summary>
        /// Nullable decimal, so null stays distinct from an amount of 0.
        /// </summary>
        [JsonProperty("FixedFeeAmount")]
        public decimal? FixedFeeAmount { get; set; }

        [JsonProperty("ClassificationSDroit")]
        public string ClassificationSDroit { get; set; }
    }

    [JCDocBookmark("ExportMaitreClientViewModel")]
    public class ExportMaitreClientViewModel
    {
        [JsonProperty("Id")]
        public int Id { get; set; }

        [JsonProperty("Number")]
        public string Number { get; set; }

        [JsonProperty("Title")]
        public string Title { get; set; }

        [JsonProperty("Name")]
        public string Name { get; set; }

        [JsonProperty("Address")]
        public string Address { get; set; }

        /// <summary>
        /// AddressParts holds separate civic address, city, province, zip code and country fields
        /// beside the single Address string; nothing here keeps the two in step.
        /// </summary>
        [JsonProperty("AddressParts")]
        public ExportMaitreAddressParts AddressParts { get; set; }

        [JsonProperty("Email")]
        public string Email { get; set; }

        [JsonProperty("Phone")]
        public string Phone { get; set; }

        [JsonProperty("Attn_Id")]
        public int? Attn_Id { get; set; }

        [JsonProperty("Attn")]
        public string Attn { get; set; }

        [JsonProperty("ERC_Id")]
        public int? ERC_Id { get; set; }

        [JsonProperty("ERC")]
        public string ERC { get; set; }

        [JsonProperty("ERCNo")]
        public string ERCNo { get; set; }

        [JsonProperty("Start")]
        public DateTime? Start { get; set; }

        [JsonProperty("ClassificationRegion")]
        public string ClassificationRegion { get; set; }
    }

    [JCDocBookmark("ExportMaitreInvoicedToViewModel")]
    public class ExportMaitreInvoicedToViewModel
    {
        [JsonProperty("Id")]
        public int Id { get; set; }

        [JsonProperty("Title")]
        public string Title { get; set; }

        [JsonProperty("Name")]
        public string Name { get; set; }

        [JsonProperty("BillingAddress")]
        public string BillingAddress { get; set; }

        /// <summary>
        /// The billing address, like the client's, comes both as one string and as parts.
        /// </summary>
        [JsonProperty("BillingAddressParts")]
        public ExportMaitreAddressParts BillingAddressParts { get; set; }
    }

    [JCDocBookmark("ExportMaitreAddressParts")]
    public class ExportMaitreAddressParts
    {
        [JsonProperty("CivicAddress")]
        public string CivicAddress { get; set; }

        [JsonProperty("City")]
        public string City { get; set; }

        [JsonProperty("Province")]
        public string Province { get; set; }

        [JsonProperty("ZipCode")]
        public string ZipCode { get; set; }

        [JsonProperty("Country")]
        public string Country { get; set; }
    }

    [JCDocBookmark("ExportMaitreTecsViewModel")]
    public class ExportMaitreTecsViewModel
    {
        [JsonProperty("MatterId")]
        public int MatterId { get; set; }

        [JsonProperty("MatterNumber")]
        public string MatterNumber { get; set; }

        /// <summary>
        /// Groups time entries under one matter: MatterId and MatterNumber appear once, and the
        /// list carries that matter's rows.
        /// </summary>
        [JsonProperty("Tecs")]
        public List<ExportMaitreTecViewModel> Tecs { get; set; }
    }

    [JCDocBookmark("ExportMaitreTecViewModel")]
    public class ExportMaitreTecViewModel
    {
        public ExportMaitreTecViewModel()
        {

        }
        [JsonProperty("Id")]
        public int Id { get; set; }

        [JsonProperty("Description")]
        public string Description { get; set; }

        [JsonProperty("Code")]
        public string Code { get; set; }

        /// <summary>
        /// Quantity and Amount are both decimal, so a fractional quantity such as 1.25 keeps its
        /// exact value.
        /// </summary>
        [JsonProperty("Quantity")]
        public decimal Quantity { get; set; }

        [JsonProperty("Amount")]
        public decimal Amount { get; set; }

        [JsonProperty("Start")]
        public DateTime? Start { get; set; }
    }
}
