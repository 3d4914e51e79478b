/*
 * Turns a person's or organisation's address into the text of a document field. A formatter holds
 * either one fixed address or a list that is lazily filtered to addresses alive at construction
 * time. GetValue first picks the address: the fixed one, or else one from the list chosen by
 * SelectedAddressValue. FormatAddressValue then picks which part or template to output, and a
 * confidential address is replaced by a set text. The type predicates compare type system ids
 * against the moral or the physical set, chosen by m_IsMoral, and every result goes through
 * info.GetResult.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.Resources;
using OBVATO.Utilities.Extensions;
using OBVATO.Core;

namespace OBVATO.ValriRio.Fields
{
    public class AddressFormatter : IFieldFormatter
    {
        /// <summary>
        /// With a fixed address the list stays null, so GetValue and ToString use this address and
        /// ignore SelectedAddressValue.
        /// </summary>
        public AddressFormatter(Address address, bool isMoral)
        {
            m_Address = address;
            m_IsMoral = isMoral;
        }
        /// <summary>
        /// The Where is deferred and captures now, so every later enumeration re-tests IsAlive
        /// against the construction time, not the call time; a null list stays null and the
        /// formatter then finds no address.
        /// </summary>
        public AddressFormatter(IEnumerable<Address> addresses, bool isMoral)
        {
            DateTime now = DateTime.Now;
            m_Addresses = addresses?.Where(x => x.IsAlive(now));
            m_IsMoral = isMoral;
        }

        public string GetValue(JDFieldOption info)
        {
            string  xResult = "";
            Address xAddress = m_Address;
            // The fixed address wins; the list is used only when no fixed address was given.
            if (xAddress == null && m_Addresses != null)
            {
                // This default pick is kept when the selector is empty or holds a value the switch
                // does not know, so "1" gives the same result as no selector at all.
                xAddress = m_Addresses.FirstOrDefault();
                if (!string.IsNullOrEmpty(info.SelectedAddressValue))
                {
                    // Upper-casing makes the match case-insensitive, so "home" and "Home" both
                    // reach HOME.
                    switch (info.SelectedAddressValue.ToUpper())
                    {
                        case "1":
                            xAddress = m_Addresses.FirstOrDefault();
                            break;
                        case "2":
                            // Position picks count live addresses in list order; with two live
                            // addresses, "3" skips both, leaving xAddress null and the result
                            // empty.
                            xAddress = m_Addresses.Skip(1).FirstOrDefault();
                            break;
                        case "3":
                            xAddress = m_Addresses.Skip(2).FirstOrDefault();
                            break;
                        case "HOME":
                            // A type pick with no matching address leaves xAddress null rather
                            // than falling back to the first address.
                            xAddress = m_Addresses.FirstOrDefault(IsHome);
                            break;
                        case "OFFICE":
                            xAddress = m_Addresses.FirstOrDefault(IsOffice);
                            break;
                        case "SUCC":
                            xAddress = m_Addresses.FirstOrDefault(IsSucc);
                            break;
                        case "HQ":
                            xAddress = m_Addresses.FirstOrDefault(IsHQ);
                            break;
                        case "OTHER":
                            xAddress = m_Addresses.FirstOrDefault(IsOther);
                            break;
                    }
                }
            }
            if (xAddress != null)
            {
                // Every FormatAddress call in this class passes this same country value.
                string xCountry = "CA";
                // Confidentiality is checked before any format option, so no part of a
                // confidential address reaches the output; only PROC gets its own private text.
                if (xAddress.IsConfidential)
                {
                    if (string.IsNullOrEmpty(info.FormatAddressValue) || !"PROC".Equals(info.FormatAddressValue, StringComparison.OrdinalIgnoreCase))
                        xResult = CoreStrings.TxtConfidentialAddress;
                    else
                        xResult = JCDocGeneratorStrings.FieldPrivateProcAddress;
                }
                else if (!string.IsNullOrEmpty(info.FormatAddressValue))
                {
                    // Options match case-insensitively; SINGLE and the part fallbacks call
                    // FormatAddress with true, while an unknown option or no option calls it with
                    // false.
                    switch (info.FormatAddressValue.ToUpper())
                    {
                        case "SINGLE":
                            xResult = JDFieldHelper.FormatAddress(xAddress, xCountry, true);
                            break;
                        case "STREET":
                            // STREET, CITY, DIVISION and POSTAL return a single part only for a
                            // NorthAmericanAddress; any other address falls back to the whole
                            // address formatted as SINGLE does.
                            if (xAddress is NorthAmericanAddress)
                                xResult = ((NorthAmericanAddress)xAddress).CastTo<NorthAmericanAddress>().CivicAddress;
                            else
                                xResult = JDFieldHelper.FormatAddress(xAddress, xCountry, true);
                            break;
                        case "CITY":
                            if (xAddress is NorthAmericanAddress)
                                xResult = ((NorthAmericanAddress)xAddress).CastTo<NorthAmericanAddress>().City;
                            else
                                xResult = JDFieldHelper.FormatAddress(xAddress, xCountry, true);
                            break;
                        case "DIVISION":
                            if (xAddress is NorthAmericanAddress)
                            {
                                Division xDivision = ((NorthAmericanAddress)xAddress).CastTo<NorthAmericanAddress>().Division;
                                // A missing division gives an empty string, and a null Name also
                                // becomes empty through the concatenation.
                                xResult = xDivision != null ? xDivision.Name + "" : "";
                            }
                            else
                                xResult = JDFieldHelper.FormatAddress(xAddress, xCountry, true);
                            break;
                        case "POSTAL":
                            if (xAddress is NorthAmericanAddress)
                            {
                                NorthAmericanAddress xPostalAddress = ((NorthAmericanAddress)xAddress).CastTo<NorthAmericanAddress>();
                                // A missing postal code gives an empty string; this case uses
                                // Format(), while the PROC template below uses
                                // PostalCode.ToString().
                                xResult = xPostalAddress.PostalCode != null ? xPostalAddress.PostalCode.Format() : "";
                            }
                            else
                                xResult = JDFieldHelper.FormatAddress(xAddress, xCountry, true);
                            break;
                        case "CNTRY":
                            // For other address types a missing country gives an empty string.
                            if (xAddress is NorthAmericanAddress)
                                xResult = ((NorthAmericanAddress)xAddress).CastTo<NorthAmericanAddress>().Country.Name + "";
                            else
                                xResult = xAddress.Country != null ? xAddress.Country.Name + "" : "";
                            break;
                        case "PROC":
                            if (xAddress != null)
                            {
                                if (xAddress.IsConfidential)
                                {
                                    xResult = JCDocGeneratorStrings.FieldPrivateProcAddress;
                                }
                                else if (xAddress is NorthAmericanAddress)
                                {
                                    NorthAmericanAddress xNAAddress = xAddress as NorthAmericanAddress;
                                    // Newlines inside the civic address become spaces and its ends
                                    // are trimmed before the civic address, city and postal code
                                    // (empty when missing) fill the template.
                                    xResult = string.Format(JCDocGeneratorStrings.FieldNAProcAdress,
                                        xNAAddress.CivicAddress.RemoveNewLine(" ").Trim(), xNAAddress.City,
                                        xNAAddress.PostalCode != null ? xNAAddress.PostalCode.ToString() : "");
                                }
                                else
                                {
                                    // Other address types are formatted as a whole and the result
                                    // is wrapped in the international template.
                                    xResult = JDFieldHelper.FormatAddress(xAddress, xCountry, true);
                                    xResult = string.Format(JCDocGeneratorStrings.FieldInterProcAddress, xResult);
                                }
                            }
                            else
                            {
                                xResult = JCDocGeneratorStrings.FieldNullProcAddress;
                            }
                            break;
                        default:
                            // An unknown option is formatted exactly as if no option were given.
                            xResult = JDFieldHelper.FormatAddress(xAddress, xCountry, false);
                            break;
                    }
                }
                else
                    xResult = JDFieldHelper.FormatAddress(xAddress, xCountry, false);
            }
            else
            {
                // With no address only PROC yields text; every other option returns the empty
                // string through GetResult.
                if (!string.IsNullOrEmpty(info.FormatAddressValue) && "PROC".Equals(info.FormatAddressValue, StringComparison.OrdinalIgnoreCase))
                {
                    xResult = JCDocGeneratorStrings.FieldNullProcAddress;
                 }
            }

            return info.GetResult(xResult);
        }
        /// <summary>
        /// Takes the fixed address or the first live one, ignores any selector and uses the default
        /// formatting.
        /// </summary>
        public override string ToString()
        {
            Address xAddress = m_Address;
            if (xAddress == null && m_Addresses != null)
            {
                xAddress = m_Addresses.FirstOrDefault();
            }
            if (xAddress != null)
                return JDFieldHelper.FormatAddress(xAddress, "CA", false);
            else
                return string.Empty;
        }

        #region Internal Properties

        /// <summary>
        /// Each constructor sets only one of m_Address and m_Addresses; m_IsMoral picks which set
        /// of type ids the predicates below compare against.
        /// </summary>
        private Address m_Address { get; set; }
        private IEnumerable<Address> m_Addresses { get; set; }
        private bool m_IsMoral { get; set; }

        #endregion

        #region Protected Methods

        /// <summary>
        /// An address with no type never matches any predicate. For a moral actor a headquarters
        /// address counts as HOME, OFFICE and HQ at once; for a physical actor SUCC and HQ both
        /// match an office address.
        /// </summary>
        protected bool IsHome(Address a)
        {
            if (a.Type == null)
                return false;
            else if (m_IsMoral)
                return a.Type.SystemId == MoralActorAddressSystemIds.Headquarters;
            else
                return a.Type.SystemId == PhysicalActorAddressSystemIds.Domicile ||
                        a.Type.SystemId == PhysicalActorAddressSystemIds.Residence;
        }

        protected bool IsOffice(Address a)
        {
            if (a.Type == null)
                return false;
            else if (m_IsMoral)
                return a.Type.SystemId == MoralActorAddressSystemIds.Headquarters ||
                       a.Type.SystemId == MoralActorAddressSystemIds.Sucursale;
            else
                return a.Type.SystemId == PhysicalActorAddressSystemIds.Office;
        }

        protected bool IsSucc(Address a)
        {
            if (a.Type == null)
                return false;
            else if (m_IsMoral)
                return a.Type.SystemId == MoralActorAddressSystemIds.Sucursale;
            else
                return a.Type.SystemId == PhysicalActorAddressSystemIds.Office;
        }

        protected bool IsHQ(Address a)
        {
            if (a.Type == null)
                return false;
            else if (m_IsMoral)
                return a.Type.SystemId == MoralActorAddressSystemIds.Headquarters;
            else
                return a.Type.SystemId == PhysicalActorAddressSystemIds.Office;
        }

        /// <summary>
        /// OTHER is any typed address not matched by IsHome, IsOffice or IsSucc; since an HQ match
        /// always also matches IsHome or IsOffice, HQ addresses are excluded too.
        /// </summary>
        protected bool IsOther(Address a)
        {
            if (a.Type == null)
                return false;
            else
                return !IsHome(a) && !IsOffice(a) && !IsSucc(a);
        }

        #endregion

    }

}
