/*
 * Turns data objects into display text for reports: postal addresses, person names and initials,
 * date ranges, a statistics restriction subtitle, and invoice payer lists. The public
 * FormatAddress dispatches on the address subtype. North American addresses get province and
 * country text derived first, then go through the private overload, which lays out up to four
 * lines and can fold them into one. GetCorpoMainAddress picks one of a corporation's addresses and
 * hands it to FormatAddress. GetPayerFromInvoice reads payers from the JSON stored on an invoice
 * and falls back to the matter's client.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Globalization;

using OBVATO.Core.DataObjects;
using OBVATO.Core.BusinessTools;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Helpers;
using OBVATO.ValriRio.Fields;
using OBVATO.Reporting.Resources;
using Newtonsoft.Json;

namespace OBVATO.Reporting.BusinessTools
{
	public static class BTRpData
	{
		#region general
		public static string FormatAddress(Address address, bool oneLine = false)
		{
			if (address != null)
			{
				//status consitency one day ... Should have a formating interface for each address type somewhere
				if (address is NorthAmericanAddress)
				{
					// The home country comes from the default InfoBureau's own address, else from
					// its actor's first address with a country, else stays "CA"; it decides
					// whether a country line is printed.
					InfoBureau info = BTInfoBureau.GetDefaultInfoBureau(address.Context);
					String country = "CA";
					if (info != null && info.AddressRef != null && info.AddressRef.Country != null)
					{
						country = info.AddressRef.Country.Abbreviation;
					}
					else if (info != null && info.ActorRef != null && info.ActorRef.Addresses.Any(x => x.Country != null))
					{
						country = info.ActorRef.Addresses.First(x => x.Country != null).Country.Abbreviation;
					}

					NorthAmericanAddress naAddress = address.CastTo<NorthAmericanAddress>();
					string province = String.Empty;

					if (naAddress.Division != null)
					{
						if (oneLine)
                        {
							province = naAddress.Division.Name.ToString();
						}
						else
                        {
							// In the multi-line form, the full province name is used only for a
							// French UI culture in Canada and when city plus name plus 3 fits in
							// 40; a 20-character city with a 10-character name gives 33 and keeps
							// the name, otherwise the abbreviation is used.
							if (CultureInfo.CurrentCulture.TwoLetterISOLanguageName == "fr" 
							   && country == "CA"
							   && (naAddress.City.Length + naAddress.Division.Name.ToString().Length + 3 <= 40))
							{
								province = naAddress.Division.Name.ToString();
							}
							else
							{
								province = naAddress.Division.Abbreviation;
							}
						}
						
					}

					string sCountry = String.Empty;
					if (naAddress.Country != null)
					{
						// The country name is printed only for addresses outside the home country,
						// compared case-insensitively on the abbreviation.
						if (!String.Equals(country, naAddress.Country.Abbreviation, StringComparison.OrdinalIgnoreCase))
						{
							sCountry = naAddress.Country.Name.ToString();
						}
					}

					return FormatAddress(naAddress.CivicAddress, naAddress.City, province, sCountry, naAddress.PostalCode?.ToString(), oneLine);
				}
				else if (address is InternationalAddress)
				{
					InternationalAddress intAddress = address.CastTo<InternationalAddress>();
					List<string> tabAdress = new List<string>();
					// Empty lines are skipped, so the international layout never shows blank
					// lines.
					if (!String.IsNullOrEmpty(intAddress.FirstLine))
						tabAdress.Add(intAddress.FirstLine);
					if (!String.IsNullOrEmpty(intAddress.SecondLine))
						tabAdress.Add(intAddress.SecondLine);
					if (!String.IsNullOrEmpty(intAddress.ThirdLine))
						tabAdress.Add(intAddress.ThirdLine);
					if (intAddress.Country != null)
						tabAdress.Add(intAddress.Country.Name.ToString());
					var sAdress = String.Join(Environment.NewLine, tabAdress);
					if(oneLine)
						sAdress = sAdress.RemoveNewLine(", ");
					return sAdress;
				}
			}
			return String.Empty;
		}

		private static string FormatAddress(string address, string city, string province, string country, string cp, bool oneLine = false)
		{
			string adrString = "";

			// A province or country alone, without street, city or postal code, still produces no
			// output.
			if (String.IsNullOrWhiteSpace(address) && String.IsNullOrWhiteSpace(city) && String.IsNullOrWhiteSpace(cp)) // if no address return empty
				return adrString;

			var lst = new string[4];
			// A null street leaves the first line empty, so it is dropped with the other empty
			// lines.
			lst[0] = address == null ? null : address.Trim();
			lst[1] = city;
			if (!String.IsNullOrEmpty(province))
			{
				// A two-character province is written bare; anything longer is wrapped in
				// parentheses.
				string sProv = (province.Length == 2 ? province : ("(" + province + ")"));
				lst[1] = String.IsNullOrEmpty(lst[1]) ? sProv : lst[1] + " " + sProv;
			}
			if (!String.IsNullOrEmpty(cp))
			{
				if (String.IsNullOrEmpty(lst[1]))
					lst[1] = cp;
				else if (lst[1].Length < 33)
					lst[1] += "  " + cp;
				else
					lst[2] = cp;
			}
			if (!String.IsNullOrEmpty(country))
				lst[3] = country;

			if (oneLine)
			{
				// Empty slots are dropped first, so mylst indexes refer to the remaining lines:
				// the first is followed by a comma, the rest by spaces, and the double space
				// before a postal code becomes single.
				var mylst = lst.Where(x => !String.IsNullOrEmpty(x)).ToArray();
				adrString = "";
				if (mylst.Length >= 1) adrString = mylst[0];
				if (mylst.Length >= 2) adrString += ", " + mylst[1].Replace("  ", " ");
				if (mylst.Length >= 3) adrString += " " + mylst[2];
				if (mylst.Length >= 4) adrString += " " + mylst[3];
				adrString = adrString.RemoveNewLine(" ");
			}
			else
				adrString = String.Join(Environment.NewLine, lst.Where(x => !String.IsNullOrEmpty(x)));


			return adrString;
		}



		public static string GetFirstAndLastName(this Actor actor, bool title = false)
		{
			if (actor != null)
			{
				if (actor is PhysicalActor)
				{
					PhysicalActor pactor = actor as PhysicalActor;
					string result = (pactor.FirstName + " " + pactor.LastName).Trim();
					// The title is prefixed only when present and not the None title; Trim absorbs
					// a missing first or last name.
					if (title && pactor.Title != null && pactor.Title.SystemId != PhysicalActorTitleSystemIds.None)
					{
						result = pactor.Title + " " + result;
					}
					return result.Trim();
				}
				else if (actor is MoralActor)
				{
					return actor.DisplayName;
				}
			}
			// Null and actors of any other subtype give an empty string.
			return "";
		}

		public static string GetInitial(Actor actor)
		{
			if (actor == null)
				return string.Empty;
			return JDFieldHelper.GetInitial(actor);

		}


		/// <summary>
		/// Renvoi le texte pour les plages de dates
		/// </summary>
		/// <param name="range">Plage</param>
		/// <param name="prefixe">Prefixe Texte</param>
		/// <param name="suffixe">Sufixe Texte</param>
		/// <returns>Retourne un string ou une chaine vide si tout est vide</returns>
		public static string GetDateRangeString(DateRange range, string prefixe = "", string suffixe = "")
		{
			if (range != null && (range.Start.HasValue || range.End.HasValue))
			{
				string text = "";
				// A missing End, or equal Start and End, prints the single-date form; the outer
				// test guarantees Start has a value here.
				if ((range.End == null) || (range.Start.HasValue && range.Start.Value == range.End.Value))
				{
					text = String.Format(JCReportingStrings.TxtPeriodFrom, range.Start.Value.ToShortDateString());
				}
				else if (range.Start == null)
				{
					text = String.Format(JCReportingStrings.TxtPeriodTo, range.End.Value.ToShortDateString());
				}
				else
				{
					text = String.Format(JCReportingStrings.TxtPeriodFromTo, range.Start.Value.ToShortDateString(), range.End.Value.ToShortDateString());
				}
				return prefixe + text + suffixe;
			}
			return "";
		}

		public static string GetStatsRestrictionsSubTitle(Context context)
		{
			// Any restriction on the context, stats or general, yields the Avec subtitle.
			RestrictionLevel retStats = context.GetCurrentRestrictionStats();
			if (retStats != RestrictionLevel.None)
			{
				return JCReportingStrings.StatsRestrictionAvec;
			}

			RestrictionLevel ret = context.GetCurrentRestriction();
			if (ret != RestrictionLevel.None)
			{
				return JCReportingStrings.StatsRestrictionAvec;
			}

			if (Singleton<PermissionManager>.Instance.HasAccess(PermPermission.System.OverwriteFolderStatsSecurity, PermIDAccess.Grant, context))
			{
				Context tmpContext = Singleton<PermissionManager>.Instance.GetUnrestrictedContext(context);

				// Sans is returned only when the user may override folder stats security and the
				// unrestricted context disallows as many matter types as the current one.
				var lstADominoContext = BTMatter.GetNotAllowedMatterType(context);
				var lstADominoTmpContext = BTMatter.GetNotAllowedMatterType(tmpContext);

				//si on a pas de type de dossier a supprimer on retourne seulement les dossiers
				if (lstADominoContext.Count() == lstADominoTmpContext.Count())
				{
					return JCReportingStrings.StatsRestrictionSans;
				}
				else
				{
					return JCReportingStrings.StatsRestrictionAvec;
				}
			}
			else
			{
				return JCReportingStrings.StatsRestrictionAvec;
			}
		}


		public static string GetCorpoMainAddress(OBVATO.Core.Corporate.DataObjects.CorporationInfo corpoInfo, DateTime? end, bool oneLine = false)
		{
			OBVATO.Core.DataObjects.Address address = null;

			if (corpoInfo == null || corpoInfo.Actor == null || corpoInfo.Actor.Addresses == null || corpoInfo.Actor.Addresses.Count == 0)
			{
				return string.Empty;
			}

			// With several addresses, the first headquarters address whose End is not before end
			// is chosen, missing values counting as DateTime.MaxValue, so a null end only matches
			// a headquarters without an End. A single address, or no match, falls back to the
			// first address.
			if (corpoInfo.Actor.Addresses.Count > 1)
			{
				address = corpoInfo.Actor.Addresses
					.FirstOrDefault(x => x.Type != null && x.Type.SystemId == MoralActorAddressSystemIds.Headquarters
					&& (x.End.GetValueOrDefault(DateTime.MaxValue) >= end.GetValueOrDefault(DateTime.MaxValue)));
			}

			if (address == null)
			{
				address = corpoInfo.Actor.Addresses.FirstOrDefault();
			}

			return FormatAddress(address, oneLine);
		}


		public static List<RpInvoicePayer> GetPayerFromInvoice(SubLedgerTransaction trans, out bool isSolidarityPayers)
		{
			isSolidarityPayers = false;

			List<RpInvoicePayer> payers = new List<RpInvoicePayer>();
			if (trans != null && trans.Invoice != null && trans.Invoice.ReportData != null)
			{
				// ReportData holds the invoice as JSON; its Payers list replaces the empty
				// default, and its options set the solidarity flag.
				RpClientInvoice rpInvoice = JsonConvert.DeserializeObject<RpClientInvoice>(trans.Invoice.ReportData);
				if (rpInvoice != null)
				{
					if (rpInvoice.Payers != null)
						payers = rpInvoice.Payers;
					if (rpInvoice.Options != null && rpInvoice.Options.IsSolidarityPayers)
						isSolidarityPayers = true;
				}
			}

			// With no stored payers, the matter's client becomes the only payer, charged the whole
			// transaction total.
			if (trans.MatterRef != null && (payers == null || payers.Count == 0))
			{
				Intervenor inter = BTIntervenor.GetClient(trans.MatterRef);
				if (inter != null)
				{
					RpInvoicePayer payerInfo = new RpInvoicePayer(inter);
					payerInfo.Amount = trans.TotalTransAmount;
					payers.Add(payerInfo);
				}
			}

			return payers;
		}
		#endregion general
	}
}
