/*
 * Turns a ClientTransaction into a LEDESXML20Data tree and serializes it as LEDES XML 2.0.
 * CreateData runs its fill steps in a fixed order and calls Finalize last; the office, client,
 * currency, entry and timekeeper lookups are borrowed from the static helpers of
 * LEDES1998BFileCreator, so both formats read the invoice the same way. FillDetails builds a fee
 * or expense per activity and keeps one running tax summary per tax, then derives the matter
 * totals from them. ExportInvoice serializes in memory, optionally swaps accented letters for
 * character references, and only then writes to the caller's stream. TaxesAsExpenses lets a
 * subclass move the invoice's taxes from tax segments to expense items.
 */
using OBVATO.Classes;
using OBVATO.Core.BusinessTools.LEDESXML20;
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Core.DataObjects;
using OBVATO.Core.MetaData;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Logging;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace OBVATO.Core.BusinessTools
{
    /// <summary>
    /// Writes an invoice as a LEDES XML 2.0 file: the firm, its client, the invoice and its matter
    /// with the fee and expense items (each with its tax items), the tax summaries and the
    /// timekeepers, then the taxes of the invoice.
    /// </summary>
    public class LEDESXML20FileCreator : ILedesFileCreator
    {
        /// <summary>
        /// Created on first use by Log.
        /// </summary>
        private Logger m_logger;

        /// <summary>
        /// When null, the client and matter ids of the client come out null, and GetTaxExpenseCode
        /// returns null.
        /// </summary>
        public LEDESParamsMetaData MatterTracker { get; set; }

        /// <summary>
        /// When null, the accented letters are written as they are, because the replacement needs
        /// this object to say it is enabled.
        /// </summary>
        public LEDESBureauMetaData OfficeTracker { get; set; }

        /// <summary>
        /// Passed to GetMappedCode to turn each activity into the expense or task code written on
        /// its item.
        /// </summary>
        public ActivityCodeMapping Mapping { get; set; }

        /// <summary>
        /// The characters U+00C0 to U+00FF (the accented letters) and the XML character reference
        /// written in their place, so that the file reads the same whatever the reader's code page.
        /// </summary>
        public static readonly Dictionary<string, string> XmlAccentEncoding = Enumerable.Range(0xC0, 0x40)
            .ToDictionary(x => ((char)x).ToString(), x => "&#" + x.ToString(CultureInfo.InvariantCulture) + ";");

        /// <summary>
        /// The taxes are billed as expense items (with the expense codes of the client's
        /// parameters) instead of tax items.
        /// </summary>
        protected virtual bool TaxesAsExpenses
        {
            // Also read by FillTaxData and FillDetails: when it is true, the tax segments and
            // per-activity tax items are skipped and one expense per tax is added instead.
            get { return false; }
        }

        public virtual string GetFileExtension()
        {
            return BTLEDES.c_LEDESXml20FileExtension;
        }

        /// <summary>
        /// Returns null instead of throwing when building or writing fails, and the error is
        /// logged; on success the stream comes back rewound to position 0.
        /// </summary>
        public virtual Stream ExportInvoice(Stream stream, ClientTransaction invoice)
        {
            try
            {
                // The URI is both the serializer's default namespace and the namespace bound to
                // the empty prefix, so every element is written unprefixed in that namespace.
                string schemaURI = @"http://www.ledes.org/ledes20.xsd";

                LEDESXML20Data data = CreateData(invoice);

                // Serializing into memory first means a failure partway through leaves the
                // caller's stream untouched, since the write below happens only after the whole
                // document is built.
                var mem = new MemoryStream();
                XmlTextWriter writer = new XmlTextWriter(mem, Encoding.UTF8);
                writer.Formatting = Formatting.Indented;
                XmlSerializer serializer = new XmlSerializer(typeof(LEDESXML20Data), schemaURI);
                XmlSerializerNamespaces namespaces = new XmlSerializerNamespaces();
                namespaces.Add("", schemaURI);
                serializer.Serialize(writer, data, namespaces);
                // Flush is needed before ToArray, otherwise output still buffered in the writer
                // would be missing.
                writer.Flush();

                var newString = UTF8Encoding.UTF8.GetString(mem.ToArray());
                // The swap runs on the finished text. Done on the data before serializing, the
                // serializer would escape the ampersand as &amp;. With the table, é (U+00E9)
                // becomes "&#233;".
                if (OfficeTracker != null && !OfficeTracker.DisableXmlEncoding)
                {
                    newString = newString.Replace(LEDESXML20FileCreator.XmlAccentEncoding, false);
                }

                // The bytes are written at the stream's current position; earlier content is
                // neither cleared nor truncated.
                byte[] output = UTF8Encoding.UTF8.GetBytes(newString);
                stream.Write(output, 0, output.Length);
            }
            catch (Exception ex)
            {
                // Every failure, including one inside CreateData, is logged here and reported to
                // the caller only as null.
                LoggerHelper.Exception(Log, ex);
                return null;
            }

            // This is outside the try, so the stream must be seekable; setting Position on a
            // forward-only stream throws to the caller.
            stream.Position = 0;
            return stream;
        }

        /// <summary>
        /// Each step writes into segments reached through data.Firm. FillDetails must come after
        /// FillMatterData, because it adds its items and totals to the same matter segment.
        /// Finalize runs only once every segment is filled.
        /// </summary>
        protected virtual LEDESXML20Data CreateData(ClientTransaction invoice)
        {
            LEDESXML20Data data = new LEDESXML20Data();

            FillFirmData(data, invoice);
            FillClientData(data, invoice);
            FillMatterData(data, invoice);
            FillInvoiceData(data, invoice);
            FillTaxData(data, invoice);
            FillDetails(data, invoice);
            data.Finalize();
            return data;
        }

        protected void FillFirmData(LEDESXML20Data data, ClientTransaction invoice)
        {
            var firm = data.Firm;
            // The vendor id comes from the same helper the 1998B files use, so both formats name
            // the firm the same way.
            firm.VendorId = LEDES1998BFileCreator.GetLawFirmId(MatterTracker, OfficeTracker);
            firm.SourceApp = "OBVATO";
            // The version of the assembly holding this class, written as the source application's
            // version.
            firm.AppVersion = typeof(LEDESXML20FileCreator).Assembly.GetName().Version.ToString();

            var office = LEDES1998BFileCreator.GetOffice(invoice);
            if (office != null)
            {
                firm.Id = office.Identifiant;
                firm.Name = office.ActorRef != null ? office.ActorRef.DisplayName : office.Identifiant;
                // GetAddress returns null when the office address is not a NorthAmericanAddress,
                // and the firm then has no address.
                firm.Address = GetAddress(office.AddressRef as NorthAmericanAddress, office.PhoneRef, office.FaxRef);
            }
        }

        protected void FillClientData(LEDESXML20Data data, ClientTransaction invoice)
        {
            var client = data.Firm.Client;
            // The id the client uses for itself, read from the matter's LEDES parameters.
            client.Id = MatterTracker != null ? MatterTracker.TrackedClientID : null;

            var intervenor = LEDES1998BFileCreator.GetClient(invoice);
            if (intervenor != null && intervenor.Actor != null)
            {
                var clientBO = BTActor.GetClientBO(intervenor.Actor, false);
                // The client business object's number when one exists, otherwise the actor id in
                // invariant form.
                client.LawFirmId = clientBO != null ? clientBO.Number : intervenor.ActorId.ToString(CultureInfo.InvariantCulture);
                client.Name = intervenor.Actor.DisplayName;

                var address = BTIntervenor.GetIntervenorBillingAddress(intervenor) as NorthAmericanAddress;
                // The phone with the lowest Rank is used; the client never gets a fax.
                client.Address = GetAddress(address, intervenor.Actor.Phones.OrderBy(x => x.Rank).FirstOrDefault(), null);
            }
        }

        protected void FillMatterData(LEDESXML20Data data, ClientTransaction invoice)
        {
            var matterSegment = data.Firm.Client.Invoice.Matter;
            var matter = invoice.MatterRef;

            matterSegment.ClientMatterId = MatterTracker != null ? MatterTracker.TrackedID : null;
            if (matter != null)
            {
                matterSegment.LawFirmMatterId = matter.Number;
                matterSegment.Name = matter.Description;
                // Any nonzero fixed price, even a negative one, marks the matter "Fixed Fee"; zero
                // gives "Hourly".
                matterSegment.BillingType = matter.FixedPriceAmount != decimal.Zero ? "Fixed Fee" : "Hourly";
            }
            // Always written as "N".
            matterSegment.FinalBill = AssignBool(false);
        }

        protected void FillInvoiceData(LEDESXML20Data data, ClientTransaction invoice)
        {
            var invoiceSegment = data.Firm.Client.Invoice;
            var entries = LEDES1998BFileCreator.GetEntries(invoice);

            invoiceSegment.Id = invoice.Number;
            // A missing TransDate gives DateTime.MinValue, and the due date is the same as the
            // invoice date.
            invoiceSegment.Date = invoice.TransDate.GetValueOrDefault();
            invoiceSegment.DueDate = invoiceSegment.Date;
            invoiceSegment.Currency = LEDES1998BFileCreator.GetCurrency(invoice);
            // The billing period runs from the earliest to the latest entry StartTime, with the
            // time of day dropped. Entries on the 3rd and the 17th give a period from the 3rd to
            // the 17th; with no entries, both ends are the invoice date.
            invoiceSegment.StartDate = entries.Any() ? entries.Min(x => x.StartTime).Date : invoiceSegment.Date;
            invoiceSegment.EndDate = entries.Any() ? entries.Max(x => x.StartTime).Date : invoiceSegment.Date;
            invoiceSegment.Description = invoice.Description;
            invoiceSegment.TotalTax = invoice.MntTotalTax;
            invoiceSegment.TotalNetDue = invoice.TotalTransAmount;
        }

        /// <summary>
        /// One tax segment for each tax of the invoice.
        /// </summary>
        protected virtual void FillTaxData(LEDESXML20Data data, ClientTransaction invoice)
        {
            // When taxes are billed as expenses, no tax segment is written, and FillDetails adds
            // them as expense items instead.
            if (TaxesAsExpenses || invoice.Taxes == null || invoice.Taxes.Taxes == null)
            {
                return;
            }

            foreach (TaxDetails detail in invoice.Taxes.Taxes)
            {
                Tax tax = detail.GetTax(invoice.Context);
                TaxSegment taxSeg = new TaxSegment();
                // The tax id is the key that links this segment to the TaxItem ids and tax
                // summaries built in FillDetails.
                taxSeg.Id = detail.TaxId.ToString();
                taxSeg.IdNumber = BTTax.GetTaxRegisteredNumber(tax.SystemId, invoice.Context);
                // The English name of the tax is written as its type.
                taxSeg.Type = tax.Name["en"];
                // Only the first rate of the tax is used; a tax with no rates leaves Rate unset.
                var r = tax.Rates.FirstOrDefault();
                if (r != null)
                {
                    taxSeg.Rate = r.Value;
                }
                // Every tax gets the same jurisdiction: the matter's tax province.
                taxSeg.Jurisdiction = GetLocality(invoice);
                data.Tax.Add(taxSeg);
            }
        }

        /// <summary>
        /// A fee or expense item per invoiced activity, each with the taxes it bears, then the
        /// timekeepers, the tax summaries and the totals of the matter.
        /// </summary>
        protected void FillDetails(LEDESXML20Data data, ClientTransaction invoice)
        {
            var matterSegment = data.Firm.Client.Invoice.Matter;
            var locality = GetLocality(invoice);
            // Keyed by TaxId, so a tax borne by several activities accumulates into a single
            // summary.
            var summaries = new Dictionary<int, TaxSummarySegment>();

            foreach (var activity in LEDES1998BFileCreator.GetEntries(invoice))
            {
                var code = LEDES1998BFileCreator.GetMappedCode(Mapping, activity);
                var timeKeeper = LEDES1998BFileCreator.GetTimeKeeper(activity);
                var tkId = timeKeeper != null ? LEDES1998BFileCreator.GetTimeKeeperId(timeKeeper) : null;
                var tkLevel = timeKeeper != null ? LEDES1998BFileCreator.GetTimeKeeperClassification(timeKeeper) : null;
                var units = LEDES1998BFileCreator.GetUnits(activity);
                var rate = LEDES1998BFileCreator.GetUnitCost(activity);
                var total = activity.InvoicableAmount;
                var isOutlay = LEDES1998BFileCreator.IsOutlay(activity);
                // With TaxesAsExpenses the list is empty, so activities then carry no tax items
                // and add to no summary.
                var taxes = TaxesAsExpenses ? new List<TaxDetails>() : BTSubLedgerTransaction.ComputeActivityTaxes(activity, invoice.MatterRef, invoice.TransDate.GetValueOrDefault(), true).ToList();

                foreach (var tax in taxes)
                {
                    TaxSummarySegment summary;
                    if (!summaries.TryGetValue(tax.TaxId, out summary))
                    {
                        summary = new TaxSummarySegment() { Id = tax.TaxId.ToString() };
                        summaries.Add(tax.TaxId, summary);
                    }
                    // The activity's whole amount is added to the base of every tax it bears. A
                    // 100 fee with two taxes adds 100 to each of the two summaries, plus that
                    // tax's own computed amount.
                    if (isOutlay)
                    {
                        summary.TotalDetailsExpenses += total;
                        summary.TaxExpenses += tax.ComputedTax;
                    }
                    else
                    {
                        summary.TotalDetailsFees += total;
                        summary.TaxFees += tax.ComputedTax;
                    }
                }

                if (isOutlay)
                {
                    // BaseAmount is units times rate, rounded to 2 places with Math.Round's
                    // default banker's rounding, so 2.345 becomes 2.34.
                    var expense = new ExpenseSegment()
                    {
                        Date = activity.StartTime.Date,
                        TkId = tkId,
                        TkLevel = tkLevel,
                        WorkLocation = locality,
                        Description = activity.Description,
                        ExpenseCode = code,
                        ChargeType = "U",
                        Unit = units,
                        Rate = rate,
                        BaseAmount = Math.Round(units * rate, 2),
                        TotalAmount = total
                    };
                    // The discount is what the rate would have charged minus what is invoiced.
                    // With 1.5 units at 200 and 270 invoiced, the base is 300 and the discount is
                    // 30; a negative result means more was invoiced than the rate gives.
                    expense.DiscAmount = expense.BaseAmount - total;
                    // Each tax item carries only the tax id, which points to the tax segment and
                    // the summary with the same id.
                    expense.TaxItem.AddRange(taxes.Select(x => new TaxItemExpenseSegment() { Id = x.TaxId.ToString() }));
                    matterSegment.Expense.Add(expense);
                    matterSegment.TotalDetailExpenses += total;
                }
                else
                {
                    // A fixed-fee activity is charged "F"; everything else is charged by the unit
                    // with "U".
                    var fee = new FeeSegment()
                    {
                        Date = activity.StartTime.Date,
                        TkId = tkId,
                        TkLevel = tkLevel,
                        WorkLocation = locality,
                        Description = activity.Description,
                        ChargeType = activity.IsFixedFee ? "F" : "U",
                        Unit = units,
                        Rate = rate,
                        BaseAmount = Math.Round(units * rate, 2),
                        TotalAmount = total
                    };
                    // UTBMS activity codes begin with A; every other code is a task code.
                    if (code != null && code.StartsWith("A", StringComparison.OrdinalIgnoreCase))
                    {
                        // A null code goes to TaskCode, so the fee then has neither code.
                        fee.TaskActivity = code;
                    }
                    else
                    {
                        fee.TaskCode = code;
                    }
                    fee.DiscAmount = fee.BaseAmount - total;
                    fee.TaxItem.AddRange(taxes.Select(x => new TaxItemFeeSegment() { Id = x.TaxId.ToString() }));
                    matterSegment.Fee.Add(fee);
                    matterSegment.TotalDetailsFees += total;

                    var physical = timeKeeper as PhysicalActor;
                    // Only fees add timekeepers, one per id. The first fee of a timekeeper
                    // supplies the rate, and later fees at other rates leave it unchanged.
                    if (tkId != null && !matterSegment.TKSum.Any(x => x.Id == tkId))
                    {
                        // A timekeeper that is not a PhysicalActor gets its display name as the
                        // last name and an empty first name.
                        matterSegment.TKSum.Add(new TKSumSegment()
                        {
                            Id = tkId,
                            LastName = physical != null ? physical.LastName : timeKeeper.DisplayName,
                            FirstName = physical != null ? physical.FirstName : string.Empty,
                            Level = tkLevel,
                            Rate = rate
                        });
                    }
                }
            }

            if (TaxesAsExpenses && invoice.Taxes != null && invoice.Taxes.Taxes != null)
            {
                foreach (TaxDetails detail in invoice.Taxes.Taxes)
                {
                    // The adjustment is added to the computed tax; a computed 13.00 with an
                    // adjustment of -0.01 bills 12.99 as one unit at 12.99. A tax that nets to
                    // zero adds no item.
                    var amount = detail.ComputedTax + detail.Adjustment;
                    if (amount == decimal.Zero)
                    {
                        continue;
                    }
                    // The item is dated on the invoice date. A tax or name that cannot be found
                    // leaves the description null.
                    Tax tax = detail.GetTax(invoice.Context);
                    matterSegment.Expense.Add(new ExpenseSegment()
                    {
                        Date = invoice.TransDate.GetValueOrDefault().Date,
                        WorkLocation = locality,
                        Description = tax != null && tax.Name != null ? tax.Name["en"] : null,
                        ExpenseCode = GetTaxExpenseCode(detail, invoice),
                        ChargeType = "U",
                        Unit = 1,
                        Rate = amount,
                        BaseAmount = amount,
                        TotalAmount = amount
                    });
                    // Taxes billed this way are part of TotalDetailExpenses, while TaxFees and
                    // TaxExpenses below stay zero because no summary was built.
                    matterSegment.TotalDetailExpenses += amount;
                }
            }

            matterSegment.TaxSummary.AddRange(summaries.Values);
            matterSegment.TaxFees = summaries.Values.Sum(x => x.TaxFees);
            matterSegment.TaxExpenses = summaries.Values.Sum(x => x.TaxExpenses);
            // Net amounts add each kind's tax to its base. With fees of 1000 taxed 50 and expenses
            // of 200 taxed 10, NetFees is 1050, NetExpenses 210 and TotalDue 1260.
            matterSegment.NetFees = matterSegment.TotalDetailsFees + matterSegment.TaxFees;
            matterSegment.NetExpenses = matterSegment.TotalDetailExpenses + matterSegment.TaxExpenses;
            matterSegment.TotalDue = matterSegment.NetFees + matterSegment.NetExpenses;
        }

        /// <summary>
        /// The expense code of a tax billed as an expense: the GST, HST or PST code of the
        /// client's parameters.
        /// </summary>
        protected virtual string GetTaxExpenseCode(TaxDetails detail, ClientTransaction invoice)
        {
            // Without the client's LEDES parameters there is no code to write.
            if (MatterTracker == null)
            {
                return null;
            }
            Tax tax = detail.GetTax(invoice.Context);
            // The exact GST test must come first. The next test also matches GST, so swapping the
            // two would give GST the HST code.
            if (tax != null && tax.SystemId == TaxSystemId.GST)
            {
                return MatterTracker.ExpCodeGST;
            }
            if (tax != null && tax.SystemId.IsGSTOrHST())
            {
                return MatterTracker.ExpCodeHST;
            }
            // Any other tax, or a tax that cannot be found, gets the PST code.
            return MatterTracker.ExpCodePST;
        }

        /// <summary>
        /// A missing or non-North-American address gives no segment, and the phone and fax are then
        /// dropped with it.
        /// </summary>
        protected virtual AddressSegment GetAddress(NorthAmericanAddress naAdr, Phone phone, Phone fax)
        {
            if (naAdr == null)
            {
                return null;
            }

            var address = new AddressSegment();
            address.Address1 = naAdr.CivicAddress;
            address.Address2 = naAdr.AdditionalDeliveryInformation;
            address.City = naAdr.City;
            if (naAdr.PostalCode != null)
            {
                address.ZipCode = naAdr.PostalCode.ToString();
            }
            if (naAdr.Division != null)
            {
                address.State = naAdr.Division.Abbreviation;
            }
            if (naAdr.Country != null)
            {
                address.Country = naAdr.Country.Abbreviation;
            }
            if (phone != null)
            {
                // Numbers are formatted with the application's phone format, reached through the
                // address's context.
                address.Phone = phone.Number.ToString(naAdr.Context.ApplicationSettings.PhoneNumberFormat);
            }
            if (fax != null)
            {
                address.Fax = fax.Number.ToString(naAdr.Context.ApplicationSettings.PhoneNumberFormat);
            }
            return address;
        }

        /// <summary>
        /// The province whose taxes apply to the invoice's matter, empty when none is known.
        /// </summary>
        protected string GetLocality(ClientTransaction invoice)
        {
            // The division comes from the tax rules of the invoice's matter, not from the client's
            // or the firm's address.
            var division = BTTax.GetTaxDivision(invoice.Context, invoice.MatterRef);
            return division != null ? division.Abbreviation : string.Empty;
        }

        /// <summary>
        /// LEDES XML writes a flag as Y or N; no value writes no element.
        /// </summary>
        protected string AssignBool(bool? value)
        {
            // Null lets the serializer leave out the element altogether.
            if (!value.HasValue)
            {
                return null;
            }
            return value.Value ? "Y" : "N";
        }

        private Logger Log
        {
            get
            {
                return m_logger ?? (m_logger = Logger.GetLogger("OBVATO.Core.BusinessTools.LEDESXML20FileCreator"));
            }
        }
    }
}
