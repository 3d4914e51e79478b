/*
 * Picks one address of an actor and renders it as a document field value. The constructor fixes
 * the candidate list and records whether the actor is moral. The candidates are either the actor's
 * addresses alive at construction time or the single address passed in. GetValue selects an
 * address by the option's SelectedAddressValue, using the Is* predicates for the type keys, and
 * renders it according to FormatAddressValue. A confidential address is replaced by a fixed text,
 * and every GetValue result goes through info.GetResult, while ToString gives the first candidate
 * in the standard form.
 */
using OBVATO.Core;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.Resources;
using OBVATO.Core.Types;
using OBVATO.Utilities.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace OBVATO.ValriRio.Fields
{
    public class ActorAddressFormatter : IFieldFormatter
    {
        #region Constructor
        /// <summary>
        /// When an address is passed, it becomes the only candidate even if the actor has others;
        /// the actor then only decides m_IsMoral.
        /// </summary>
        public ActorAddressFormatter(Actor actor, Address address = null)
        {
            if (actor != null)
            {
                if (address == null)
                {
                    var now = DateTime.Now;
                    // DateTime.Now is read once so every address is tested against the same
                    // instant; the list keeps the actor's order, which the positional keys "1" to
                    // "3" rely on.
                    m_Address = actor.Addresses.Where(x => x.IsAlive(now)).ToList();
                }
                else
                {
                    m_Address = new List<Address>();
                    m_Address.Add(address);
                }
                // Any actor type other than Physical is treated as moral, which switches every Is*
                // predicate to the moral type ids.
                m_IsMoral = actor.Type != ActorType.Physical;
            }
            else
            {
                // With no actor, the list holds at most the passed address, and the physical rules
                // apply.
                m_Address = new List<Address>();
                if (address != null)
                    m_Address.Add(address);
                m_IsMoral = false;
            }
        }
        #endregion

        #region Public methods

        /// <summary>
        /// Retourne la valeur du document à partir du contexte
        /// fieldInfo contient les options de formatages
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        public string GetValue(JDFieldOption info)
        {
            string result = "";

            //Aller chercher une adresse selon le select
            Address address = m_Address.FirstOrDefault();
            // The first candidate is the default and is kept for an empty or unrecognised
            // selection key; the key is matched after ToUpper, so "home" and "HOME" pick the same
            // address.
            if (!string.IsNullOrEmpty(info.SelectedAddressValue))
            {
                switch (info.SelectedAddressValue.ToUpper())
                {
                    case "1":
                        address = m_Address.FirstOrDefault();
                        break;
                    case "2":
                        // Skip then FirstOrDefault gives null rather than throwing when there are
                        // too few addresses; for example, "2" on a one-address list yields null
                        // and so an empty result.
                        address = m_Address.Skip(1).FirstOrDefault();
                        break;
                    case "3":
                        address = m_Address.Skip(2).FirstOrDefault();
                        break;
                    case "HOME":
                        // Type keys take the first candidate whose predicate matches; with no
                        // match the address is null, and only the PROC format then produces any
                        // text.
                        address = m_Address.FirstOrDefault(x => IsHome(x));
                        break;
                    case "OFFICE":
                        address = m_Address.FirstOrDefault(x => IsOffice(x));
                        break;
                    case "SUCC":
                        address = m_Address.FirstOrDefault(x => IsSucc(x));
                        break;
                    case "HQ":
                        address = m_Address.FirstOrDefault(x => IsHQ(x));
                        break;
                    case "OTHER":
                        address = m_Address.FirstOrDefault(x => IsOther(x));
                        break;
                }
            }

            //Format de l'adresse
            if (address != null)
            {
                // This culture code is passed to JDFieldHelper.FormatAddress for every format
                // except FULL.
                var culture = "CA";
                if (address.IsConfidential)
                {
                    // A confidential address never shows its parts: the PROC format gives the
                    // private proc text, and any other or empty format gives the confidential
                    // text.
                    if (string.IsNullOrEmpty(info.FormatAddressValue) || !("PROC".Equals(info.FormatAddressValue, StringComparison.OrdinalIgnoreCase)))
                        result = CoreStrings.TxtConfidentialAddress;
                    else
                        result = JCDocGeneratorStrings.FieldPrivateProcAddress;
                }
                else if (!string.IsNullOrEmpty(info.FormatAddressValue))
                {
                    // Format keys are compared after ToUpper; an unrecognised key falls to the STD
                    // branch.
                    switch (info.FormatAddressValue.ToUpper())
                    {
                        case "SINGLE":
                            result = JDFieldHelper.FormatAddress(address, culture, true);
                            break;
                        // STREET, CITY, DIVISION and POSTAL read one part of a
                        // NorthAmericanAddress; for any other address type they fall back to the
                        // whole address formatted with the flag true, as SINGLE does.
                        case "STREET":
                            if (address is NorthAmericanAddress)
                                result = (address as NorthAmericanAddress).CivicAddress;
                            else
                                result = JDFieldHelper.FormatAddress(address, culture, true);
                            break;
                        case "CITY":
                            if (address is NorthAmericanAddress)
                                result = (address as NorthAmericanAddress).City;
                            else
                                result = JDFieldHelper.FormatAddress(address, culture, true);
                            break;
                        case "DIVISION":
                            if (address is NorthAmericanAddress)
                            {
                                var div = (address as NorthAmericanAddress).Division;
                                // A missing division gives an empty string rather than an
                                // exception.
                                result = div != null ? div.Name.ToString() : "";
                            }
                            else
                                result = JDFieldHelper.FormatAddress(address, culture, true);
                            break;
                        case "POSTAL":
                            if (address is NorthAmericanAddress)
                            {
                                var postal = (address as NorthAmericanAddress).PostalCode;
                                // A missing postal code gives an empty string; otherwise the
                                // code's Format output is used.
                                result = postal != null ? postal.Format() : "";
                            }
                            else
                                result = JDFieldHelper.FormatAddress(address, culture, true);
                            break;
                        case "CNTRY":
                            if (address is NorthAmericanAddress)
                                result = (address as NorthAmericanAddress).Country.Name.ToString();
                            else
                                result = address.Country != null ? address.Country.Name.ToString() : "";
                            break;
                        case "FULL":
                            // FULL passes the address's country name, or an empty string, where
                            // the other formats pass "CA", and it uses the flag false.
                            result = JDFieldHelper.FormatAddress(address, (address.Country != null ? address.Country.Name.ToString() : ""), false);
                            break;
                        // This is reached only for a non-confidential address, so in practice it
                        // renders either the North American proc text or the international one.
                        case "PROC":
                            if (address != null)
                            {
                                if (address.IsConfidential)
                                {
                                    result = JCDocGeneratorStrings.FieldPrivateProcAddress;
                                }
                                else if (address is NorthAmericanAddress)
                                {
                                    NorthAmericanAddress naAddress = address as NorthAmericanAddress;
                                    // The civic address has its newlines replaced by spaces and is
                                    // trimmed so it fits the one-line proc text; the postal code
                                    // uses ToString here, while POSTAL uses Format.
                                    result = string.Format(JCDocGeneratorStrings.FieldNAProcAdress, naAddress.CivicAddress.RemoveNewLine(" ").Trim(), naAddress.City, naAddress.PostalCode != null ? naAddress.PostalCode.ToString() : "");
                                }
                                else
                                {
                                    // Non-North-American addresses are formatted with the flag
                                    // true and then wrapped in the international proc text.
                                    result = JDFieldHelper.FormatAddress(address, culture, true);
                                    result = string.Format(JCDocGeneratorStrings.FieldInterProcAddress, result);
                                }
                            }
                            else
                            {
                                result = JCDocGeneratorStrings.FieldNullProcAddress;
                            }
                            break;
                        case "STD":
                        default:
                            result = JDFieldHelper.FormatAddress(address, culture, false);
                            break;
                    }
                }
                else
                    result = JDFieldHelper.FormatAddress(address, culture, false);
            }
            else
            {
                // Without an address, only PROC yields text, namely the null proc text; every
                // other format leaves the result empty.
                if (!string.IsNullOrEmpty(info.FormatAddressValue) && ("PROC".Equals(info.FormatAddressValue, StringComparison.OrdinalIgnoreCase)))
                {
                    result = JCDocGeneratorStrings.FieldNullProcAddress;
                }
            }
            // The raw text is returned through info.GetResult rather than directly.
            return info.GetResult(result);
        }

        public override string ToString()
        {
            // This ignores any selection and uses the first candidate with the flag false; an
            // empty list yields an empty string.
            Address info = m_Address.FirstOrDefault();
            if (info != null)
            {
                string culture = "CA";
                return JDFieldHelper.FormatAddress(info, culture, false);
            }
            else
                return "";
        }
        #endregion

        #region Private properties
        /// <summary>
        /// Candidate addresses in the actor's order; set once by the constructor and never null.
        /// </summary>
        private List<Address> m_Address { get; set; }
        /// <summary>
        /// Chooses which id set the predicates compare against: moral ids when true, physical ids
        /// when false.
        /// </summary>
        private bool m_IsMoral { get; set; }
        #endregion

        #region Implementation of address rules
        /// <summary>
        /// An address with no Type matches no type key in any predicate, so it is reachable only by
        /// position or as the default. For a moral actor, HOME means its headquarters; for a
        /// physical one, it means domicile or residence.
        /// </summary>
        protected bool IsHome(Address a)
        {
            if (a.Type == null)
                return false;
            if (m_IsMoral)
                return a.Type.SystemId == MoralActorAddressSystemIds.Headquarters;
            else
                return a.Type.SystemId == PhysicalActorAddressSystemIds.Domicile || a.Type.SystemId == PhysicalActorAddressSystemIds.Residence;
        }

        /// <summary>
        /// For a moral actor, OFFICE accepts both headquarters and branch (Sucursale), so it can
        /// return the same address as HOME or SUCC.
        /// </summary>
        protected bool IsOffice(Address a)
        {
            if (a.Type == null)
                return false;
            if (m_IsMoral)
                return a.Type.SystemId == MoralActorAddressSystemIds.Headquarters || a.Type.SystemId == MoralActorAddressSystemIds.Sucursale;
            else
                return a.Type.SystemId == PhysicalActorAddressSystemIds.Office;
        }

        /// <summary>
        /// A physical actor has no branch id here, so SUCC matches the office address instead.
        /// </summary>
        protected bool IsSucc(Address a)
        {
            if (a.Type == null)
                return false;
            if (m_IsMoral)
                return a.Type.SystemId == MoralActorAddressSystemIds.Sucursale;
            else
                return a.Type.SystemId == PhysicalActorAddressSystemIds.Office;
        }

        /// <summary>
        /// HQ matches headquarters for a moral actor and the office for a physical one, which is
        /// the same set as SUCC for physical actors.
        /// </summary>
        protected bool IsHQ(Address a)
        {
            if (a.Type == null)
                return false;
            if (m_IsMoral)
                return a.Type.SystemId == MoralActorAddressSystemIds.Headquarters;
            else
                return a.Type.SystemId == PhysicalActorAddressSystemIds.Office;
        }

        protected bool IsOther(Address a)
        {
            if (a.Type == null)
                return false;

            // OTHER is the complement of HOME, OFFICE and SUCC among typed addresses; HQ needs no
            // separate test because it is already covered by HOME and OFFICE for moral actors, and
            // by OFFICE for physical ones.
            return !IsHome(a) && !IsOffice(a) && !IsSucc(a);
        }
        #endregion
    }
}
