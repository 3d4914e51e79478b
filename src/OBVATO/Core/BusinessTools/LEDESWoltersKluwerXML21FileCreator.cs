/*
 * Exports an invoice as LEDES XML 2.1 using the LEDESWoltersKluwerXML21Data layout. It overrides
 * the base XML 2.1 creator's data construction, tax segments and address mapping. ExportInvoice
 * calls CreateData, which runs the fill steps and finalizes the data. The result is then
 * serialized, optionally passed through accent encoding, and written to the caller's stream.
 */
using OBVATO.Classes;
using OBVATO.Core.BusinessTools.LEDESXML21;
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Core.DataObjects;
using OBVATO.Core.MetaData;
using OBVATO.Core.Reporting.Formatter;
using OBVATO.Utilities.Logging;
using OBVATO.Utilities.Reflection;
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.BusinessTools
{
    public class LEDESWoltersKluwerXML21FileCreator : LEDESXML21FileCreator
    {
        private Logger m_logger;

        public LEDESWoltersKluwerXML21FileCreator()
        {
        }

        public override Stream ExportInvoice(Stream stream, ClientTransaction invoice)
        {
            try
            {
                // This URI serves both as the serializer's default namespace and as the unprefixed
                // xmlns in the output.
                string schemaURI = @"http://www.ledes.org/ledes21.xsd";

                // CreateData in this class builds a LEDESWoltersKluwerXML21Data, so the as cast
                // yields that object.
                LEDESWoltersKluwerXML21Data data = CreateData(invoice) as LEDESWoltersKluwerXML21Data;

                var mem = new MemoryStream();

                XmlTextWriter writer = new XmlTextWriter(mem, Encoding.UTF8);
                writer.Formatting = Formatting.Indented;
                XmlSerializer serializer = new XmlSerializer(typeof(LEDESWoltersKluwerXML21Data), schemaURI);
                XmlSerializerNamespaces namespaces = new XmlSerializerNamespaces();
                namespaces.Add("", schemaURI);
                serializer.Serialize(writer, data, namespaces);
                writer.Flush();

                // The XML is written to memory and decoded to a string so the accent replacement
                // can work on text before it is encoded again.
                var newString = UTF8Encoding.UTF8.GetString(mem.ToArray());

                if (OfficeTracker != null && !OfficeTracker.DisableXmlEncoding)
                {
                    newString = newString.Replace(LEDESXML20FileCreator.XmlAccentEncoding, false);
                }

                byte[] output3 = UTF8Encoding.UTF8.GetBytes(newString);

                stream.Write(output3, 0, output3.Length);
            }
            catch (Exception ex)
            {
                // Any failure is logged and null is returned instead of the stream, with nothing
                // rethrown.
                LoggerHelper.Exception(Log, ex);
                return null;
            }

            // Rewinds the caller's stream so it reads from the start, which requires a seekable
            // stream.
            stream.Position = 0;
            return stream;
        }

        protected override LEDESXML21Data CreateData(ClientTransaction invoice)
        {
            LEDESWoltersKluwerXML21Data data = new LEDESWoltersKluwerXML21Data();

            FillFirmData(data, invoice);
            FillClientData(data, invoice);
            FillMatterData(data, invoice);
            FillInvoiceData(data, invoice);
            FillTaxData(data, invoice);
            FillDetails(data, invoice);
            // Finalize runs only after every segment has been filled.
            data.Finalize();
            return data;
        }

        /// <summary>
        /// Adds one tax segment per tax detail on the invoice, with jurisdiction country CA,
        /// tax-on-tax false and direction Increase.
        /// </summary>
        protected override void FillTaxData(LEDESXML21Data data, ClientTransaction invoice)
        {
            LEDESWoltersKluwerXML21Data tax21Data = data as LEDESWoltersKluwerXML21Data;

            foreach (TaxDetails detail in invoice.Taxes.Taxes)
            {
                Tax tax = detail.GetTax(invoice.Context);
                TaxSegment taxSeg = new TaxSegment();
                taxSeg.Id = detail.TaxId.ToString();
                taxSeg.IdNumber = BTTax.GetTaxRegisteredNumber(tax.SystemId, invoice.Context);
                // The English tax name is the fallback type. A matching office TaxParams entry
                // with a non-empty TaxName replaces it, and no override is tried when
                // MatterClientCardDivisionId is null.
                taxSeg.Type = tax.Name["en"];
                if (OfficeTracker != null && OfficeTracker.TaxParams != null)
                {
                    TaxParams taxData = null;
                    if (this.MatterClientCardDivisionId != null)
                    {
                        taxData = OfficeTracker.TaxParams.FirstOrDefault(x => x.TaxeId == tax.Id && x.DivisionId == this.MatterClientCardDivisionId.Value && !string.IsNullOrEmpty(x.TaxName));
                        if (taxData != null)
                        {
                            taxSeg.Type = taxData.TaxName;
                        }
                    }
                }
                // Only the first rate of the tax is used, rounded to four places and formatted in
                // invariant culture, so 0.05 becomes "0.0500". With no rates, RateStr is left
                // unset.
                var r = tax.Rates.FirstOrDefault();
                if (r != null)
                {
                    taxSeg.RateStr = Math.Round(r.Value, 4).ToString("0.0000", CultureInfo.InvariantCulture);
                }
                taxSeg.JurisdictionCountry = "CA";
                taxSeg.JurisdictionLocality = GetLocality(invoice);
                taxSeg.TaxOnTax = AssignBool(new bool?(false));
                taxSeg.IncreaseOrDecrease = "Increase";
                tax21Data.Tax.Add(taxSeg);
            }
        }

        /// <summary>
        /// Maps a North American address to a segment and returns null for a null address. Zip,
        /// state and country stay unset when their sources are missing. A missing phone or fax
        /// becomes an empty string, while present ones use the application's phone number format.
        /// </summary>
        protected override AddressSegment GetAddress(NorthAmericanAddress naAdr, Phone phone, Phone fax)
        {
            if (naAdr != null)
            {
                var firmAddress = new AddressSegment();
                firmAddress.Address1 = naAdr.CivicAddress;
                firmAddress.City = naAdr.City;
                if (naAdr.PostalCode != null)
                {
                    firmAddress.ZipCode = naAdr.PostalCode.ToString();
                }
                if (naAdr.Division != null)
                {
                    firmAddress.State = naAdr.Division.Abbreviation;
                }
                if (naAdr.Country != null && !string.IsNullOrEmpty(naAdr.Country.Name?.Value))
                {
                    firmAddress.Country = naAdr.Country.Name.Value;
                }
                if (phone != null)
                {
                    firmAddress.Phone = phone.Number.ToString(naAdr.Context.ApplicationSettings.PhoneNumberFormat);
                }
                else
                {
                    firmAddress.Phone = "";
                }
                if (fax != null)
                {
                    firmAddress.Fax = fax.Number.ToString(naAdr.Context.ApplicationSettings.PhoneNumberFormat);
                }
                else
                {
                    firmAddress.Fax = "";
                }
                return firmAddress;
            }
            return null;
        }

        /// <summary>
        /// The logger is created on first access and cached in m_logger for later calls.
        /// </summary>
        private Logger Log
        {
            get
            {
                return m_logger ?? (m_logger = Logger.GetLogger("OBVATO.Core.BusinessTools.LEDESWolterKluwerXML21FileCreator"));
            }
        }
    }
}
