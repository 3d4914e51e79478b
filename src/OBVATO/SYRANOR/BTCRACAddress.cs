/*
 * Converts addresses both ways between the application's Address types and SYRANOR's REQAddress.
 * Outbound, a North American address has its single civic-address line parsed into apartment,
 * number, street type and street, while any other address keeps only its country. Inbound,
 * ConvertToJCAddress finds the country by code or name and builds a North American address for
 * Canada or the United States when it validates. Otherwise it falls back to an international
 * address holding the completed address text. The inbound civic line is assembled in the same
 * "App-Number Type Street" order that the outbound parser splits.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Utilities.Extensions;

namespace OBVATO.SYRANOR
{
    public static class BTCRACAddress
    {
        public static IEnumerable<REQAddress> ConvertToSYRANOR(IEnumerable<Address> addresses)
        {
            // Lazy: nothing is converted until the result is enumerated, and each null entry
            // yields null.
            foreach (Address address in addresses)
            {
                yield return ConvertToSYRANOR(address);
            }
        }

        public static REQAddress ConvertToSYRANOR(Address mainAddress)
        {
            if (mainAddress == null)
                return null;

            // Any address that is not North American goes through the international path.
            if (mainAddress is NorthAmericanAddress)
                return ConvertToCRACNA(mainAddress as NorthAmericanAddress);

            return ConvertToSYRANORInternational(mainAddress as InternationalAddress);
        }

        private static REQAddress ConvertToCRACNA(NorthAmericanAddress NAAddress)
        {
            REQAddress res = new REQAddress();
            // The country is required; the postal code and division are copied only when present.
            res.Country = NAAddress.Country.Abbreviation.ToString();

            if (NAAddress.PostalCode != null)
                res.PostalCode = NAAddress.PostalCode.ToString();

            if (NAAddress.Division != null)
                res.Province = NAAddress.Division.Abbreviation.ToString();

            res.City = NAAddress.City;
            string StreetName = string.Empty;
            string No = string.Empty;
            string Streettype = string.Empty;
            // The first space splits the number from the rest. "12-345 boul. Saint-Laurent" gives
            // No "12-345"; the first word of the rest, "boul.", becomes the street type and
            // "Saint-Laurent" the street. A rest with no inner space, as in "100 Principale", is
            // all street, with type "rue". With no space after the first character, the whole line
            // is the street, and the number and type stay empty.
            if (NAAddress.CivicAddress.IndexOf(' ') > 0)
            {
                No = NAAddress.CivicAddress.Substring(0, NAAddress.CivicAddress.IndexOf(' '));
                // Strips surrounding commas and parentheses, so "100," becomes "100".
                No = No.Trim(' ', ',', '(', ')');
                StreetName = NAAddress.CivicAddress.Remove(0, NAAddress.CivicAddress.IndexOf(' ') + 1);
                if (StreetName.Trim().IndexOf(' ') == -1)
                {
                    Streettype = "rue";
                }
                else
                {
                    StreetName = StreetName.TrimStart();
                    Streettype = StreetName.Trim().Substring(0, StreetName.IndexOf(' '));
                    StreetName = StreetName.Remove(0, StreetName.IndexOf(' ') + 1);
                }
            }
            else
            {
                StreetName = NAAddress.CivicAddress;
            }
            // A dash after the first character splits apartment from number: "12-345" gives App
            // "12" and Number "345".
            if (No.IndexOf('-') > 0)
            {
                int i = No.IndexOf('-');
                res.Number = No.Substring(i + 1);
                res.App = No.Substring(0, i);
            }
            else
            {
                res.Number = No;
            }
            res.Street = StreetName.Trim();
            res.StreetType = Streettype;
            // Delivery information, when present, replaces any apartment taken from the dash.
            if (!string.IsNullOrEmpty(NAAddress.AdditionalDeliveryInformation))
                res.App = NAAddress.AdditionalDeliveryInformation;

            return res;
        }

        private static REQAddress ConvertToSYRANORInternational(InternationalAddress IntAddress)
        {
            REQAddress res = new REQAddress();
            // For international addresses only the country is carried.
            res.Country = IntAddress.Country.Abbreviation.ToString();

            return res;
        }

        public static Address ConvertToJCAddress(REQAddress syranorAddress, Actor addressOwner, int addressType, Context context)
        {

            Country ctry = null;

            // The country lookup tries the abbreviation, then the French name, then the English
            // name. Names are compared without diacritics, and case is ignored throughout.
            if (!string.IsNullOrWhiteSpace(syranorAddress.Country))
            {
                ctry = OBVATO.Core.DataObjects.CountryCollection.Get(context).FirstOrDefault(x => x.Abbreviation.ToUpperInvariant() == syranorAddress.Country.ToUpperInvariant());
                if (ctry == null)
                    ctry = OBVATO.Core.DataObjects.CountryCollection.Get(context).FirstOrDefault(x => x.Name.Values["fr"].RemoveDiatrics().ToUpperInvariant() == syranorAddress.Country.RemoveDiatrics().ToUpperInvariant());
                if (ctry == null)
                    ctry = OBVATO.Core.DataObjects.CountryCollection.Get(context).FirstOrDefault(x => x.Name.Values["en"].RemoveDiatrics().ToUpperInvariant() == syranorAddress.Country.RemoveDiatrics().ToUpperInvariant());
            }

            bool bUSACityException = false;

            if (!string.IsNullOrEmpty(syranorAddress.CompletedAddress))
            {
                // A space is appended so that a US mention at the very end, as in "... buffalo ny
                // usa", still matches the space-bounded patterns.
                string ll_Text = syranorAddress.CompletedAddress.ToLower() + " ";

                if (ll_Text.IndexOf(" united states ") > 0 || ll_Text.IndexOf(" états-unis ") > 0 || ll_Text.IndexOf(" états unis ") > 0 || ll_Text.IndexOf(" état-unis ") > 0 || ll_Text.IndexOf(" état unis ") > 0 || ll_Text.IndexOf(" usa ") > 0)
                {
                    bUSACityException = true;

                    // When the text names the United States, a country found by code or name that
                    // is not the US is dropped. The address then goes to the fallback below, which
                    // picks the US.
                    if (ctry != null && ctry.Abbreviation.ToLower() != "us")
                    {
                        ctry = null;
                    }
                }
            }

            NorthAmericanAddress pcNA_Address = null;
            // Only Canada and the United States get a structured address.
            if (ctry != null && (ctry.Abbreviation.Equals("ca", System.StringComparison.InvariantCultureIgnoreCase) || ctry.Abbreviation.Equals("us", System.StringComparison.InvariantCultureIgnoreCase)))
            {
                pcNA_Address = new OBVATO.Core.DataObjects.NorthAmericanAddress(addressOwner, context);
                pcNA_Address.City = syranorAddress.City;
                // App "12", Number "345", type "boul." and street "Saint-Laurent" give "12-345
                // boul. Saint-Laurent", the form ConvertToCRACNA parses. An empty type leaves a
                // double space.
                if (string.IsNullOrEmpty(syranorAddress.App))
                    pcNA_Address.CivicAddress = syranorAddress.Number + " " + syranorAddress.StreetType + " " + syranorAddress.Street;
                else
                    pcNA_Address.CivicAddress = syranorAddress.App + "-" + syranorAddress.Number + " " + syranorAddress.StreetType + " " + syranorAddress.Street;
                pcNA_Address.Country = ctry;

                if (!string.IsNullOrWhiteSpace(syranorAddress.Province) && pcNA_Address.Country != null)
                {
                    // The province is matched by abbreviation first, then by French name without
                    // diacritics.
                    pcNA_Address.Division = pcNA_Address.Country.Divisions.FirstOrDefault(x => x.Abbreviation.ToUpperInvariant() == syranorAddress.Province.ToUpperInvariant());
                    if (pcNA_Address.Division == null)
                        pcNA_Address.Division = pcNA_Address.Country.Divisions.FirstOrDefault(x => x.Name.Values["fr"].RemoveDiatrics().ToUpperInvariant() == syranorAddress.Province.RemoveDiatrics().ToUpperInvariant());
                }

                if (!string.IsNullOrWhiteSpace(syranorAddress.PostalCode) && pcNA_Address.Country != null)
                {
                    pcNA_Address.PostalCode = new OBVATO.Core.Types.JCPostalCode(syranorAddress.PostalCode, pcNA_Address.Country.Abbreviation);
                }

                // The type comes from the address's own list, picked by addressType.
                pcNA_Address.Type = Singleton<LocalizableStringManager>.Instance.GetLocalizableString(pcNA_Address.ListTypeName, addressType, context, true);

                // An address that fails IsValid is discarded and rebuilt below as an international
                // one.
                if (pcNA_Address.IsValid())
                {
                    return pcNA_Address;
                }
                pcNA_Address = null;
            }

            if (pcNA_Address == null)
            {
                InternationalAddress intAddr = new InternationalAddress(addressOwner, context);
                // The international form keeps the whole completed address as its first line.
                intAddr.FirstLine = syranorAddress.CompletedAddress;
                Country foundCtry = ctry;
                ctry = new OBVATO.Core.DataObjects.Country(context);
                // When no country was found, the fallback country is the US when the text named it,
                // otherwise Canada; if both loads fail, no country is set.
                if (foundCtry != null)
                    intAddr.Country = foundCtry;
                else if (bUSACityException && ctry.Load("US") == OBVATO.Core.DataObjects.Status.Ok)
                    intAddr.Country = ctry;
                else if (ctry.Load("CA") == OBVATO.Core.DataObjects.Status.Ok)
                    intAddr.Country = ctry;

                intAddr.Type = Singleton<LocalizableStringManager>.Instance.GetLocalizableString(intAddr.ListTypeName, addressType, context, true);

                return intAddr;
            }

            return null;
        }
    }
}
