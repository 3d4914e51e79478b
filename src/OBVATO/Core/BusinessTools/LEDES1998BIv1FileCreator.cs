/*
 * Adds the international fields of LEDES 98BI to the 1998B writer it extends. The header names are
 * appended after the base header, and each row's values are appended after the base values in the
 * same order, so a column and its value share a position. CreateRow supplies the wider row type,
 * and every override casts back to it. FillInvoiceData puts invoice-wide values on the row: the
 * matter, the totals, the currency and the firm and client addresses. FillActivityData adds the
 * timekeeper's names after the base fields are filled.
 */
using OBVATO.Core.DataObjects;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace OBVATO.Core.BusinessTools
{
    /// <summary>
    /// Writes the LEDES 98BI (international) layout: the 1998B fields, then the purchase order,
    /// tax and currency totals, the timekeeper's names, the firm's and the client's addresses and
    /// the line's tax fields. In version 1 taxes go on expense lines of their own; version 2 puts
    /// them on each line instead.
    /// </summary>
    public class LEDES1998BIv1FileCreator : LEDES1998BFileCreator
    {
        /// <summary>
        /// Set by the version 2 creator: each line carries its own tax, so no tax line is added.
        /// </summary>
        protected bool IsBIv2 { get; set; }

        public override string GetFileExtension()
        {
            return BTLEDES.c_LEDES98BIFileExtension;
        }

        /// <summary>
        /// The single tag cell of the first line, which names the layout for the reader.
        /// </summary>
        protected override List<string> GetFirstRow()
        {
            return new List<string>() { "LEDES98BI" };
        }

        /// <summary>
        /// The base writer adds its separate tax lines only while this is true, so this v1 class
        /// keeps them unless IsBIv2 is set.
        /// </summary>
        protected override bool WriteTaxLines
        {
            get { return !IsBIv2; }
        }

        protected override List<string> GetHeaderRow()
        {
            // These 26 names come after every base column, and their order must match the values
            // added in GetRowValues, because a reader pairs a name with a value only by position.
            var header = base.GetHeaderRow();
            header.AddRange(new[]
            {
                "PO_NUMBER", "CLIENT_TAX_ID", "MATTER_NAME", "INVOICE_TAX_TOTAL", "INVOICE_NET_TOTAL",
                "INVOICE_CURRENCY", "TIMEKEEPER_LAST_NAME", "TIMEKEEPER_FIRST_NAME", "ACCOUNT_TYPE",
                "LAW_FIRM_NAME", "LAW_FIRM_ADDRESS_1", "LAW_FIRM_ADDRESS_2", "LAW_FIRM_CITY",
                "LAW_FIRM_STATEorREGION", "LAW_FIRM_POSTCODE", "LAW_FIRM_COUNTRY",
                "CLIENT_NAME", "CLIENT_ADDRESS_1", "CLIENT_ADDRESS_2", "CLIENT_CITY",
                "CLIENT_STATEorREGION", "CLIENT_POSTCODE", "CLIENT_COUNTRY",
                "LINE_ITEM_TAX_RATE", "LINE_ITEM_TAX_TOTAL", "LINE_ITEM_TAX_TYPE"
            });
            return header;
        }

        internal override LEDES1998BRow CreateRow()
        {
            return new LEDES1998BIRow();
        }

        internal override List<string> GetRowValues(LEDES1998BRow row)
        {
            var values = base.GetRowValues(row);
            // The cast holds because CreateRow here always makes a LEDES1998BIRow; a row of the
            // base type would throw InvalidCastException.
            var data = (LEDES1998BIRow)row;
            // Amounts go through FormatAmount and text through Clean. The tax rate uses invariant
            // culture and at most four decimals with trailing zeros dropped, so 0.05 becomes
            // "0.05" and 0.13 becomes "0.13", always with a period.
            values.AddRange(new[]
            {
                Clean(data.PoNumber), Clean(data.ClientTaxId), Clean(data.MatterName), FormatAmount(data.InvoiceTaxTotal), FormatAmount(data.InvoiceNetTotal),
                Clean(data.InvoiceCurrency), Clean(data.TimeKeeperLastName), Clean(data.TimeKeeperFirstName), Clean(data.AccountType),
                Clean(data.LawFirmName), Clean(data.LawFirmAddress1), Clean(data.LawFirmAddress2), Clean(data.LawFirmCity),
                Clean(data.LawFirmState), Clean(data.LawFirmPostCode), Clean(data.LawFirmCountry),
                Clean(data.ClientName), Clean(data.ClientAddress1), Clean(data.ClientAddress2), Clean(data.ClientCity),
                Clean(data.ClientState), Clean(data.ClientPostCode), Clean(data.ClientCountry),
                data.LITaxRate.ToString("0.####", CultureInfo.InvariantCulture), FormatAmount(data.LITaxTotal), Clean(data.LITaxType)
            });
            return values;
        }

        internal override void FillInvoiceData(LEDES1998BRow row, ClientTransaction invoice)
        {
            base.FillInvoiceData(row, invoice);

            var data = (LEDES1998BIRow)row;
            var matter = invoice.MatterRef;
            // A missing matter gives an empty name rather than null.
            data.MatterName = matter != null ? matter.Description : string.Empty;
            data.InvoiceTaxTotal = invoice.MntTotalTax;
            data.InvoiceNetTotal = invoice.MntBeforeTax;
            data.InvoiceCurrency = GetCurrency(invoice);
            // Fees are billed on the operating account.
            data.AccountType = "O";

            // When no office is found, every law firm field stays as the new row left it.
            var office = GetOffice(invoice);
            if (office != null)
            {
                // Falls back to the office identifier when the office has no actor.
                data.LawFirmName = office.ActorRef != null ? office.ActorRef.DisplayName : office.Identifiant;
                // Only a NorthAmericanAddress fills the address fields; any other address type
                // leaves them unset. A missing division, postal code or country becomes an empty
                // string.
                var address = office.AddressRef as NorthAmericanAddress;
                if (address != null)
                {
                    data.LawFirmAddress1 = address.CivicAddress;
                    data.LawFirmAddress2 = address.AdditionalDeliveryInformation;
                    data.LawFirmCity = address.City;
                    data.LawFirmState = address.Division != null ? address.Division.Abbreviation : string.Empty;
                    data.LawFirmPostCode = address.PostalCode != null ? address.PostalCode.ToString() : string.Empty;
                    data.LawFirmCountry = address.Country != null ? address.Country.Abbreviation : string.Empty;
                }
            }

            var client = GetClient(invoice);
            // A client without an actor contributes neither its name nor its address.
            if (client != null && client.Actor != null)
            {
                data.ClientName = client.Actor.DisplayName;
                // The client's billing address is used, not its first address, and it follows the
                // same NorthAmericanAddress rule as the firm's.
                var address = BTIntervenor.GetIntervenorBillingAddress(client) as NorthAmericanAddress;
                if (address != null)
                {
                    data.ClientAddress1 = address.CivicAddress;
                    data.ClientAddress2 = address.AdditionalDeliveryInformation;
                    data.ClientCity = address.City;
                    data.ClientState = address.Division != null ? address.Division.Abbreviation : string.Empty;
                    data.ClientPostCode = address.PostalCode != null ? address.PostalCode.ToString() : string.Empty;
                    data.ClientCountry = address.Country != null ? address.Country.Abbreviation : string.Empty;
                }
            }
        }

        internal override void FillActivityData(LEDES1998BRow data, Activity activity, ClientTransaction invoice)
        {
            // The cast selects the more specific overload below. Without it this call would
            // resolve to itself and recurse until the stack overflows.
            FillActivityData((LEDES1998BIRow)data, activity, invoice);
        }

        internal virtual void FillActivityData(LEDES1998BIRow data, Activity activity, ClientTransaction invoice)
        {
            // The base 1998B fields are filled first, and the names are added on top of them.
            base.FillActivityData(data, activity, invoice);

            // Only a PhysicalActor has separate last and first names; any other timekeeper leaves
            // both unset.
            var timeKeeper = GetTimeKeeper(activity) as PhysicalActor;
            if (timeKeeper != null)
            {
                data.TimeKeeperLastName = timeKeeper.LastName;
                data.TimeKeeperFirstName = timeKeeper.FirstName;
            }
        }
    }
}
