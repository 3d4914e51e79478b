/*
 * Converts addresses between the application's address objects and the service's address types.
 * For the outgoing direction, ConvertToRENBEDORIncoAddress filters addresses and hands North
 * American ones to ConvertToESCNA. ConvertToJCAddress builds a NorthAmericanAddress from a service
 * address by matching country and province names against the supplied countries.
 * ConvertToJCInternationalAddress wraps one free-text value as an InternationalAddress in the
 * country loaded by code CA. Each method returns null instead of an address when its input cannot
 * be used.
 */
using OBVATO.Core;
using OBVATO.Core.DataObjects;
using OBVATO.Core.ThirdParty.DataObjects;
using OBVATO.Core.Types;
using OBVATO.RENBEDOR.RENBEDORSoap;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace OBVATO.RENBEDOR
{
    public static class BTESCAddress
    {
        /// <summary>
        /// Null is returned for a null address, for one whose End is before now, and for any type
        /// other than NorthAmericanAddress. An address with no End, or with an End in the future,
        /// is converted.
        /// </summary>
        public static JCESCIncoAddress ConvertToRENBEDORIncoAddress(Address addresse)
        {
            if ( addresse == null)
                return null;

            if (addresse.End.HasValue && addresse.End < DateTime.Now)
                return null;

            if (addresse is NorthAmericanAddress)
                return ConvertToESCNA(addresse as NorthAmericanAddress);

            return null;
        }

        private static JCESCIncoAddress ConvertToESCNA(NorthAmericanAddress addresse)
        {
            JCESCIncoAddress newescaddresse = new JCESCIncoAddress();
            //member_country
            newescaddresse.Country = addresse.Country.Name.Value;
            //member_postal_code.member_postal_code
            newescaddresse.PostalCode = addresse.PostalCode.ToString();
            //member_state
            newescaddresse.Province = addresse.Division.Name.Value;
            //member_state.member_state_code.member_state_code
            newescaddresse.ProvinceCode = addresse.Division.Abbreviation;
            newescaddresse.City = addresse.City;
            //member_country.member_country_code.member_country_code
            newescaddresse.CountryCode = addresse.Country.Abbreviation;

            // The civic address is split at its first space: '123 Main Street' gives StreetNumber
            // '123' and StreetName 'Main Street'. With no space, or with a space only at index 0,
            // StreetNumber stays empty and the whole trimmed text becomes StreetName.
            string StreetAddress;
            string StreetNumber = string.Empty;
            if (addresse.CivicAddress.IndexOf(' ') > 0)
            {
                StreetNumber = addresse.CivicAddress.Substring(0, addresse.CivicAddress.IndexOf(' '));
                StreetAddress = addresse.CivicAddress.Remove(0, addresse.CivicAddress.IndexOf(' ') + 1);
            }
            else
            {
                StreetAddress = addresse.CivicAddress;
            }
            newescaddresse.StreetName = StreetAddress.Trim();
            newescaddresse.StreetNumber = StreetNumber;
            newescaddresse.AdditionalInformation = addresse.AdditionalDeliveryInformation;
            return newescaddresse;
        }

        public static Address ConvertToJCAddress(JCESCOBNISAddress renbedorAddress, Actor addressOwner, int addressType, Context context, IEnumerable<Country> countries)
        {
            // A COLine of exactly 'NOT AVAILABLE', or a null State, means no address is built and
            // null is returned.
            if (renbedorAddress.COLine == "NOT AVAILABLE" || renbedorAddress.State == null)
                return null;
  
            NorthAmericanAddress Address = new NorthAmericanAddress(addressOwner, context);
            Address.City = renbedorAddress.City;
            Address.CivicAddress = renbedorAddress.MainStreetNumberName;
            // Country is found by English name first, then by French name, both compared ignoring
            // case under the current culture. If neither matches, Country stays null and the
            // province and postal code steps below are skipped.
            if (!String.IsNullOrWhiteSpace(renbedorAddress.Country))
            {
                Address.Country = countries.FirstOrDefault(x => String.Equals(x.Name["en"], renbedorAddress.Country, StringComparison.CurrentCultureIgnoreCase));
                if (Address.Country == null)
                    Address.Country = countries.FirstOrDefault(x => String.Equals(x.Name["fr"], renbedorAddress.Country, StringComparison.CurrentCultureIgnoreCase));
            }
            if (!String.IsNullOrWhiteSpace(renbedorAddress.Province) && Address.Country != null)
            {
                // Division is looked up only among the matched country's divisions, again trying
                // English before French.
                Address.Division = Address.Country.Divisions.FirstOrDefault(x => String.Equals(x.Name["en"], renbedorAddress.Province, StringComparison.CurrentCultureIgnoreCase));
                if (Address.Division == null)
                    Address.Division = Address.Country.Divisions.FirstOrDefault(x => String.Equals(x.Name["fr"], renbedorAddress.Province, StringComparison.CurrentCultureIgnoreCase));
            }
            if (!String.IsNullOrWhiteSpace(renbedorAddress.PostalCode) && Address.Country != null)
            {
                if (Address.PostalCode != null)
                {
                    Address.PostalCode = new JCPostalCode(renbedorAddress.PostalCode, Address.Country.Abbreviation);
                }
            }
            // addressType is the key looked up in the list named by ListTypeName to get the
            // address Type.
            Address.Type = Singleton<LocalizableStringManager>.Instance.GetLocalizableString(Address.ListTypeName, addressType, context, true);
            return Address;
        }


        public static InternationalAddress ConvertToJCInternationalAddress(Actor actor, String addresse, Context context)
        {
            if (String.IsNullOrEmpty(addresse))
                return null;

            Country HQ = new Country(context);
            // If the CA country fails to load, null is returned rather than an address without a
            // country.
            if (HQ.Load("CA") == Status.Success)
            {
                InternationalAddress address = new InternationalAddress(actor, context);
                address.FirstLine = addresse.RemoveNewLine(" ");
                address.Country = HQ;
                return address;
            }
            else
                return null;
        }
    }
}
