/*
 * Supports live search in actor lists. BuildSearchString joins an actor's email addresses, phone
 * numbers, contact names, company name (physical actors) and cached other names (moral actors),
 * with a space after each. Convert checks the same sources against the model's Filter and returns
 * the first matching value, labelled by its source. Other names come from m_Corpos. That cache
 * stays null until the parameterless UpdateCorpos loads every corporation, so moral actors match
 * on other names only after that call.
 */
using OBVATO.Core.Corporate.DataObjects;
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;
using OBVATO.Utilities.Extensions;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// Convertisseur d'acteur pour la recherche temp réel dans listes
	/// </summary>
	public class JCActorSearchFilterConverter : JCBaseConverter, IJCSearchFilterConverter
	{
		/// <summary>
		/// Constructeur avec paramètre d'initialisation
		/// </summary>
		/// <param name="model">Liste associé au convertisseur</param>
		public JCActorSearchFilterConverter(JCCollectionView model)
		{
			Model = model;
		}

		public void UpdateCorpos()
		{
			// Rebuilds the whole cache. Dictionary.Add throws if the loaded list holds two entries
			// with the same ActorId.
			m_Corpos = new Dictionary<int, CorporationInfo>();

			////Load Compagnies Autres noms une seule fois
			CorporationInfoCollection list = new CorporationInfoCollection(null);
			list.Load();
			list.FetchOtherNames();

			foreach (var item in list)
			{
				m_Corpos.Add(item.ActorId, item);
			}
		}

		public void UpdateCorpos(MoralActor value)
		{
			// Does nothing until the full load has created the cache, so a single update never
			// creates a partial cache.
			if (m_Corpos != null && value != null)
			{
				if (!m_Corpos.ContainsKey(value.Id))
				{
					CorporationInfo item = new CorporationInfo(value);
					// A new moral actor is cached only when its load returns Ok. Otherwise it is
					// silently skipped.
					if (item.Load() == OBVATO.Core.DataObjects.Status.Ok)
					{
						m_Corpos.Add(item.ActorId, item);
					}
				}
				else
				{
					// An actor that is already cached is refreshed in place rather than replaced.
					m_Corpos[value.Id].Refresh();
				}
			}
		}


		/// <summary>
		/// Construit un string de recherche contenant toutes les données importantes de l'acteur
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public string BuildSearchString(object value, object id)
		{
			// The id argument is not used. Any value that is not an Actor yields an empty string.
			if (value is Actor)
			{
				StringBuilder searchString = new StringBuilder();

				Actor actor = (Actor)value;

				foreach (Email email in actor.Emails)
				{
					searchString.Append(email.Address + " ");
				}
				foreach (Phone phone in actor.Phones)
				{
					// A null Number still appends a lone space because of the null-conditional
					// call.
					searchString.Append(phone.Number?.ToString() + " ");
				}

				foreach (Contact contact in actor.Contacts)
				{
					searchString.Append(contact.Actor.DisplayName + " ");
				}

				if (actor is PhysicalActor)
				{
					PhysicalActor pActor = actor as PhysicalActor;
					if (pActor.Company != null)
					{
						searchString.Append(pActor.Company.DisplayName + " ");
					}
				}

				CorporationInfo info;
				if (actor is MoralActor && m_Corpos != null)
				{
					if (m_Corpos.TryGetValue(actor.Id, out info))
					{
						foreach (OtherName name in info.OtherNames)
						{
							searchString.Append(name.Name + " ");
						}
					}
				}

				return searchString.ToString();
			}
			else
			{
				return "";
			}
		}

		/// <summary>
		/// Conversion de valeur d'un acteur lors de la recherche en temps réèle
		/// </summary>
		/// <param name="value">Data à tester</param>
		/// <param name="targetType">type de destination</param>
		/// <param name="parameter">parametre supplementaire non utilisé</param>
		/// <param name="culture">culture non utilisé</param>
		/// <returns>un string si match sinon une instance vide</returns>
		public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// With no filter, nothing is shown as a match.
			if (string.IsNullOrEmpty(Model.Filter))
			{
				return "";
			}

			// The filter is lowercased and passed through RemoveDiatrics. Email, contact, company
			// and other-name values get the same treatment before comparison, so "TREMBLAY"
			// matches "tremblay".
			string filter = Model.Filter.ToLowerInvariant().RemoveDiatrics();

			if (value is Actor)
			{
				Actor actor = (Actor)value;

				// Sources are tested in a fixed order and the first hit wins. If an actor's email
				// and a contact name both contain the filter, the email is returned.
				foreach (Email email in actor.Emails)
				{
					if (email.Address.ToLowerInvariant().RemoveDiatrics().Contains(filter))
					{
						return email.Address;
					}
				}
				foreach (Phone phone in actor.Phones)
				{
					// Phone numbers are compared on their plain ToString form. The match is then
					// displayed using the application's PhoneNumberFormat.
					if (phone.Number.ToString().Contains(filter))
					{
						return phone.Number.ToString(Model.Context.ApplicationSettings.PhoneNumberFormat);
					}
				}

				foreach (Contact contact in actor.Contacts)
				{
					if (contact.Actor.DisplayName.ToLowerInvariant().RemoveDiatrics().Contains(filter))
					{
						// Non-email and non-phone matches are labelled with their source, as
						// "{name} ({ContactsTitle})".
						return string.Format("{0} ({1})", contact.Actor.DisplayName, UIStrings.ContactsTitle);
					}
				}

				if (actor is PhysicalActor)
				{
					PhysicalActor pActor = actor as PhysicalActor;
					if (pActor.Company != null && pActor.Company.DisplayName.ToLowerInvariant().RemoveDiatrics().Contains(filter))
					{
						return string.Format("{0} ({1})", pActor.Company.DisplayName, UIStrings.Company);
					}
				}


				CorporationInfo info;
				if (actor is MoralActor && m_Corpos != null)
				{
					if (m_Corpos.TryGetValue(actor.Id, out info))
					{
						foreach (OtherName name in info.OtherNames)
						{
							if (name.Name.ToLowerInvariant().RemoveDiatrics().Contains(filter))
							{
								return string.Format("{0} ({1})", name.Name, UIStrings.OtherNames);
							}
						}
					}
				}
				// An actor with no matching value yields an empty string, the same as a missing
				// filter.
				return "";
			}

			return "";
		}

		public JCCollectionView Model { get; protected set; }

		/// <summary>
		/// Maps an actor Id to its corporation info. It is null until the parameterless
		/// UpdateCorpos runs.
		/// </summary>
		Dictionary<int, CorporationInfo> m_Corpos = null;
	}
}
