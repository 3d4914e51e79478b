/*
 * Defines the JSON contracts of a company service's search and profile replies, and turns them
 * into the application's REQEnterpriseInfo rows and REQEnterpriseInfoProfile. A search reply goes
 * through GetEnterpriseInfos, which copies each listed company into a row. A profile reply goes
 * through GetProfile into GetEntrerpriseInfo, which fills the profile section by section. Related
 * persons from the shareholder, director, administrator-of-others'-property and officer lists are
 * merged into one entity per Id, so later lists add roles to entities that earlier lists created.
 * Properties without a JsonProperty attribute bind by their own name under Newtonsoft's default
 * rules.
 */
using System;
using System.Collections.Generic;
using OBVATO.SYRANOR;
using Newtonsoft.Json;
using System.Linq;

namespace OBVATO.REQ.ServiceContract
{
	/// <summary>
	/// One company in a search reply; each JsonProperty maps a camel-case field of the reply onto
	/// the property.
	/// </summary>
	public class REQServiceCompanyListItemDC
	{
		[JsonProperty(PropertyName = "id")]
		public int Id { get; set; }

		[JsonProperty(PropertyName = "numeroDossier")]
		public string NumeroDossier { get; set; }

		[JsonProperty(PropertyName = "nom")]
		public string Nom { get; set; }

		[JsonProperty(PropertyName = "adressePrimaire")]
		public string AdressePrimaire { get; set; }

		[JsonProperty(PropertyName = "statut")]
		public string Statut { get; set; }

		[JsonProperty(PropertyName = "dateChangementEtat")]
		public Nullable<DateTime> DateChangementEtat { get; set; }

		[JsonProperty(PropertyName = "statutDuNom")]
		public string StatutDuNom { get; set; }

		[JsonProperty(PropertyName = "dateInitiale")]
		public Nullable<DateTime> DateInitiale { get; set; }

		[JsonProperty(PropertyName = "dateFinale")]
		public Nullable<DateTime> DateFinale { get; set; }
	}

	/// <summary>
	/// Search reply holding the companies found plus a service message.
	/// </summary>
	public class REQServiceCompanyListDC
	{
		[JsonProperty(PropertyName = "listeEntreprises")]
		public REQServiceCompanyListItemDC[] ListeEntreprises { get; set; }

		[JsonProperty(PropertyName = "message")]
		public string Message { get; set; }

		/// <summary>
		/// Converts the listed companies into rows sorted by Id, and each row's REQOrder is that
		/// Id. For example, items with Id 3, 1, 2 come out in the order 1, 2, 3. A null array gives
		/// an empty list rather than null.
		/// </summary>
		public List<REQEnterpriseInfo> GetEnterpriseInfos()
		{
			List<REQEnterpriseInfo> lListEnterpriseInfo = new List<REQEnterpriseInfo>();
			if (ListeEntreprises != null)
			{
				// OrderBy is stable, so items that share an Id keep their array order.
				foreach (REQServiceCompanyListItemDC lCorporateItem in ListeEntreprises.OrderBy(x => x.Id))
				{
					REQEnterpriseInfo lEnterpriseInfo = new REQEnterpriseInfo();
					lEnterpriseInfo.REQOrder = lCorporateItem.Id;
					lEnterpriseInfo.NEQ = lCorporateItem.NumeroDossier;
					lEnterpriseInfo.Name = lCorporateItem.Nom;
					lEnterpriseInfo.Address = lCorporateItem.AdressePrimaire;
					lEnterpriseInfo.Status = lCorporateItem.Statut;
					lEnterpriseInfo.NameStatus = lCorporateItem.StatutDuNom;
					lEnterpriseInfo.InitialDate = lCorporateItem.DateInitiale;
					lEnterpriseInfo.FinalDate = lCorporateItem.DateFinale;
					lListEnterpriseInfo.Add(lEnterpriseInfo);
				}

			}
			return lListEnterpriseInfo;
		}
	}




	public class REQServiceCompanyListRequest
	{
		public string SearchTerm { get; set; }
	}

	/// <summary>
	/// One message entry of a profile reply, made of a code and its description.
	/// </summary>
	public class REQServiceCompanyProfileListeMessageDC
	{
		public string CodeMsg { get; set; }
		public string DescMsg { get; set; }
	}

	/// <summary>
	/// Profile request keyed by the company's NEQ.
	/// </summary>
	public class REQServiceCompanyProfileRequest
	{
		public string NEQ { get; set; }

		public string[] FieldList
		{
			get { return null; }
		}


	}

	/// <summary>
	/// Profile reply carrying a return code, messages and the company data when the company is
	/// found.
	/// </summary>
	public class REQServiceCompanyProfileDC
	{
		public string CodeRetour { get; set; }

		public List<REQServiceCompanyProfileListeMessageDC> ListeMessage { get; set; }

		public REQServiceCompanyProfileEntrepriseDC Entreprise { get; set; }

		/// <summary>
		/// Returns null when the reply carries no company, so callers must check before using the
		/// profile; otherwise the whole mapping is delegated to the company contract.
		/// </summary>
		public REQEnterpriseInfoProfile GetProfile()
		{
			if (Entreprise != null)
			{
				return Entreprise.GetEntrerpriseInfo();
			}
			return null;
		}

	}


	/// <summary>
	/// Company section of a profile reply. Name is read from the JSON field "Nom", and the lists
	/// hold the related persons, establishments and names that GetEntrerpriseInfo folds into the
	/// profile.
	/// </summary>
	public class REQServiceCompanyProfileEntrepriseDC
	{
		public string NEQ { get; set; }

		[JsonProperty(PropertyName = "Nom")]
		public REQServiceCompanyProfileDCName Name { get; set; }

		public REQServiceCompanyProfileDCAddress AdresseDomicile { get; set; }

		public REQServiceCompanyProfileDCDomicileElu DomicileElu { get; set; }

		public REQServiceCompanyProfileDCImmatriculation Immatriculation { get; set; }

		public REQServiceCompanyProfileDCFormeJuridique FormeJuridique { get; set; }

		public bool? IndFaillite { get; set; }

		public REQServiceCompanyProfileDCDateMAJ DatesMAJ { get; set; }

		public REQServiceCompanyProfileDCActivities[] ListeActivitesEconomiques { get; set; }

		public REQServiceCompanyProfileDCSalaries NombreSalaries { get; set; }

		public REQServiceCompanyProfileDCActionnaire[] ListeActionnaires { get; set; }

		public REQServiceCompanyProfileDCAssocie[] ListeAssocies { get; set; }

		public REQServiceCompanyProfileDCAdministateur[] ListeAdministrateurs { get; set; }

		public REQServiceCompanyProfileDCPastAdministateur[] HistoriqueListeAdministrateurs { get; set; }

		public REQServiceCompanyProfileDCAdministateurAutrui[] ListeAdministrateursBienAutrui { get; set; }

		public REQServiceCompanyProfileDCAdministateurAutrui[] HistoriqueListeAdministrateursBienAutrui { get; set; }

		public REQServiceCompanyProfileDCDirigeant[] ListeDirigeantsNonMembresCA { get; set; }

		public REQServiceCompanyProfileDCEtablissement[] ListeEtablissements { get; set; }

		[JsonProperty(PropertyName = "ListeNomsAnterieurs")]
		public REQServiceCompanyProfileDCPastName[] ListeNomsAnterieurs { get; set; }

		public REQServiceCompanyProfileDCOtherName[] ListeAutresNoms { get; set; }

		public REQServiceCompanyProfileDCPastOtherName[] ListeAutresNomsAnterieurs { get; set; }
		/// <summary>
		/// Builds the profile in fixed stages: identity and current name, bankruptcy flag,
		/// addresses, registration, legal form, activities, staff size, related-person entities,
		/// establishments, then other and past names. A stage is skipped when its source is null or
		/// empty, which leaves the matching profile fields at their defaults. OtherNames, NameList
		/// and Entities are always created non-null.
		/// </summary>
		public REQEnterpriseInfoProfile GetEntrerpriseInfo()
		{
			// Shared by every address conversion below; each use assigns it before reading it, so
			// no value carries over from one section to the next.
			REQAddress l_Address = null;
			REQEnterpriseInfoProfile oEnterpriseInfo = new REQEnterpriseInfoProfile();
			oEnterpriseInfo.OtherNames = new List<REQName>();
			oEnterpriseInfo.NameList = new List<REQName>();
			oEnterpriseInfo.NEQNumber = this.NEQ;
			// CorporateName is always set, and a missing Name section gives an empty corporate
			// name rather than null.
			oEnterpriseInfo.CorporateName = new REQCorporateName() { Name = Name != null ? Name.Nom : string.Empty };
			// The current name is added to NameList first, dated by its declaration date, so the
			// past names appended later follow it; an empty name adds nothing.
			if (Name != null && !string.IsNullOrEmpty(Name.Nom))
			{
				REQName oPastName = new REQName();
				oPastName.Start = Name.DateDeclarationNom;
				oPastName.OfficialName = Name.Nom;
				oEnterpriseInfo.NameList.Add(oPastName);
			}

			// A missing bankruptcy indicator counts as not bankrupt.
			oEnterpriseInfo.Bankruptcy = this.IndFaillite.GetValueOrDefault(false);

			if (this.AdresseDomicile != null)
			{
				l_Address = this.AdresseDomicile.ToAddress();
				// HeadOfficeAddress is assigned only when the conversion yields an address, and
				// stays unset otherwise.
				if (l_Address != null)
				{
					oEnterpriseInfo.HeadOfficeAddress = l_Address;
				}
			}

			if (this.Immatriculation != null)
			{
				// A missing registration date or status-update date falls back to the clock time
				// at conversion, so two conversions of the same reply can differ; the end date
				// stays nullable.
				oEnterpriseInfo.RegistrationDate = this.Immatriculation.DateImmatriculation.GetValueOrDefault(DateTime.Now);
				oEnterpriseInfo.RegistrationStatus = this.Immatriculation.DescStatutImmat;
				oEnterpriseInfo.RegistrationActivationDate = this.Immatriculation.DateMAJStatut.GetValueOrDefault(DateTime.Now);
				oEnterpriseInfo.RegistrationEndDate = this.Immatriculation.DateFinExistEffective;
			}

			// The elected domicile becomes the mailing address only when its nested address
			// converts to a non-null address, and the enterprise name and person names are stored
			// with it.
			if (this.DomicileElu != null && this.DomicileElu.Adresse != null)
			{
				l_Address = this.DomicileElu.Adresse.ToAddress();
				if (l_Address != null)
				{
					oEnterpriseInfo.MailingAddress = new REQMailingAddress();
					oEnterpriseInfo.MailingAddress.Address = l_Address;
					oEnterpriseInfo.MailingAddress.EntrepriseName = this.DomicileElu.NomEntrpr;
					oEnterpriseInfo.MailingAddress.LastName = this.DomicileElu.Nom;
					oEnterpriseInfo.MailingAddress.FirstName = this.DomicileElu.Prenom;


				}
			}

			if (this.FormeJuridique != null)
			{
				oEnterpriseInfo.IncorporationAct = this.FormeJuridique.CodeRegimeJuridiqueConstitutif;
				oEnterpriseInfo.CurrentAct = this.FormeJuridique.CodeFormeJuridique;
				oEnterpriseInfo.LegalEntitie = this.FormeJuridique.DescCodFormeJuri;
				oEnterpriseInfo.LegalEntitieDateLimitedReesponsability = this.FormeJuridique.DateDebutResponsabilite;
				// CreateDate wraps the constitution date in its own object, even when that date is
				// absent.
				oEnterpriseInfo.CreateDate = new REQIncorporationDate() { Date = this.FormeJuridique.DateConstitution };
				oEnterpriseInfo.IncorporationPlace = this.FormeJuridique.NomLocaliteConstitution;

			}

			// DateofData keeps its default unless the update-dates section carries a state-update
			// date.
			if (this.DatesMAJ != null && DatesMAJ.DateMAJEtatRenseignement.HasValue)
				oEnterpriseInfo.DateofData = this.DatesMAJ.DateMAJEtatRenseignement.Value;

			// Only the first and last activities are used. A single activity fills slot 1 only.
			// With three activities A, B and C, slot 1 gets A, slot 2 gets C, and B is dropped.
			if (this.ListeActivitesEconomiques != null && this.ListeActivitesEconomiques.Count() > 0)
			{
				oEnterpriseInfo.Activity = new REQActivityInformation();
				REQServiceCompanyProfileDCActivities oFirstActivity = this.ListeActivitesEconomiques.First();
				REQServiceCompanyProfileDCActivities oSecondActivity = this.ListeActivitesEconomiques.Count() > 1 ? this.ListeActivitesEconomiques.Last() : null;

				oEnterpriseInfo.Activity.Activity1Precision = oFirstActivity.PrecisionSecteurActiviteEconomique;
				oEnterpriseInfo.Activity.CAE1 = oFirstActivity.CodeSecteurActiviteEconomique;
				oEnterpriseInfo.Activity.DescriptionActivity1 = oFirstActivity.DescriptionCodeSecteurActiviteEconomique;  

				if (oSecondActivity != null)
				{
					oEnterpriseInfo.Activity.Activity2Precision = oSecondActivity.PrecisionSecteurActiviteEconomique;
					oEnterpriseInfo.Activity.CAE2 = oSecondActivity.CodeSecteurActiviteEconomique;
					oEnterpriseInfo.Activity.DescriptionActivity2 = oSecondActivity.DescriptionCodeSecteurActiviteEconomique;
				}

			}

			// Convert.ToChar needs the code to be exactly one character, so a code such as "12"
			// throws a FormatException; an empty or missing code leaves NbEmployee unset.
			if (this.NombreSalaries != null && !string.IsNullOrEmpty(this.NombreSalaries.CodNombreSalaries))
			{
					oEnterpriseInfo.NbEmployee = Convert.ToChar(this.NombreSalaries.CodNombreSalaries); 
			}

			//analyse sur l'infomration d'entité
			oEnterpriseInfo.Entities = new List<REQEntity>();
			// Shareholders are processed first, then directors, administrators of others' property
			// and officers. Entities therefore appear in Entities in the order their Id is first
			// met across these lists.
			if (this.ListeActionnaires != null && this.ListeActionnaires.Count() > 0)
			{
				foreach (REQServiceCompanyProfileDCActionnaire oActionnaire in this.ListeActionnaires)
				{
					bool newItem = false;
					// A null result means no entity exists yet for this Id, so a new one is built
					// and appended at the end of the loop body. A non-null one is updated in place
					// and not added again, and newItem records which case applies.
					var entity = oEnterpriseInfo.GetCorrespondingEntity(oActionnaire.Id);
					if (entity == null)
					{
						newItem = true;
						entity = new REQEntity();
						// A related person with no enterprise name is treated as an individual and
						// keeps first and last names; otherwise only the corporate name is stored.
						if (string.IsNullOrEmpty(oActionnaire.NomEntrpr))
						{
							entity.FirstName = oActionnaire.Prenom;
							entity.LastName = oActionnaire.Nom;
						}
						else
						{
							entity.CorporateName = oActionnaire.NomEntrpr;
						}

					}

					// Each shareholder row gives the entity a new, empty JCCRACShareholder,
					// replacing any earlier one for the same Id.
					entity.Shareholder = new JCCRACShareholder();

					l_Address = oActionnaire.Adresse != null ? oActionnaire.Adresse.ToAddress() : null;
					// The first non-empty address wins, because a later row fills the address only
					// when the entity's current address renders as an empty string.
					if (l_Address != null && string.IsNullOrEmpty(entity.Address.ToString()))
					{
						entity.Address = l_Address;
					}

					if (newItem)
					{
						oEnterpriseInfo.Entities.Add(entity);
					}
				}
			}

			if (this.ListeAdministrateurs != null && this.ListeAdministrateurs.Count() > 0)
			{
				foreach (REQServiceCompanyProfileDCAdministateur oAdministrateur in this.ListeAdministrateurs)
				{
					bool newItem = false;
					var entity = oEnterpriseInfo.GetCorrespondingEntity(oAdministrateur.Id);
					if (entity == null)
					{
						newItem = true;
						entity = new REQEntity();
						if (string.IsNullOrEmpty(oAdministrateur.NomEntrpr))
						{
							entity.FirstName = oAdministrateur.Prenom;
							entity.LastName = oAdministrateur.Nom;
						}
						else
						{
							entity.CorporateName = oAdministrateur.NomEntrpr;
						}

					}
					// Director and its function list are created once per entity. Repeated rows
					// for the same Id therefore accumulate functions, while EffectiveDate takes
					// the last row's start date.
					if (entity.Director == null)
					{
						entity.Director = new JCCRACDirector();
					}
					if (entity.Director.Functions == null)
					{
						entity.Director.Functions = new List<string>();
					}
					entity.Director.EffectiveDate = oAdministrateur.Start;
					// Each director row adds "AD" ahead of its own listed functions, so two rows
					// for one Id with functions X and then Y give AD, X, AD, Y.
					entity.Director.Functions.Add("AD");
					entity.Director.Functions.AddRange(oAdministrateur.ListeFonctions.Select(x => x.Fonction));

					l_Address = oAdministrateur.Adresse != null ? oAdministrateur.Adresse.ToAddress() : null;
					if (l_Address != null && string.IsNullOrEmpty(entity.Address.ToString()))
					{
						entity.Address = l_Address;
					}
					if (newItem)
					{
						oEnterpriseInfo.Entities.Add(entity);
					}
				}
			}

			// Administrators of others' property merge the same way. Unlike directors, only the
			// listed functions are added, with no fixed entry, and EffectiveDate takes the row's
			// start date.
			if (this.ListeAdministrateursBienAutrui != null && this.ListeAdministrateursBienAutrui.Count() > 0)
			{
				foreach (REQServiceCompanyProfileDCAdministateurAutrui oAdministrateurAutrui in this.ListeAdministrateursBienAutrui)
				{
					bool newItem = false;
					var entity = oEnterpriseInfo.GetCorrespondingEntity(oAdministrateurAutrui.Id);
					if (entity == null)
					{
						newItem = true;
						entity = new REQEntity();
						if (string.IsNullOrEmpty(oAdministrateurAutrui.NomEntrpr))
						{
							entity.FirstName = oAdministrateurAutrui.Prenom;
							entity.LastName = oAdministrateurAutrui.Nom;
						}
						else
						{
							entity.CorporateName = oAdministrateurAutrui.NomEntrpr;
						}

					}
					if (entity.AdministratorProperty == null)
					{
						entity.AdministratorProperty = new JCCRACAdministratorProperty();
					}
					if (entity.AdministratorProperty.Functions == null)
					{
						entity.AdministratorProperty.Functions = new List<string>();
					}
					entity.AdministratorProperty.EffectiveDate = oAdministrateurAutrui.Start;
					
					entity.AdministratorProperty.Functions.AddRange(oAdministrateurAutrui.ListeFonctions.Select(x => x.Fonction));

					l_Address = oAdministrateurAutrui.Adresse != null ? oAdministrateurAutrui.Adresse.ToAddress() : null;
					if (l_Address != null && string.IsNullOrEmpty(entity.Address.ToString()))
					{
						entity.Address = l_Address;
					}
					if (newItem)
					{
						oEnterpriseInfo.Entities.Add(entity);
					}
				}
			}

			// Officers who are not board members merge the same way, adding only their listed
			// functions; no effective date is set for them.
			if (this.ListeDirigeantsNonMembresCA != null && this.ListeDirigeantsNonMembresCA.Count() > 0)
			{
				foreach (REQServiceCompanyProfileDCDirigeant oDirigeant in this.ListeDirigeantsNonMembresCA)
				{
					bool newItem = false;
					var entity = oEnterpriseInfo.GetCorrespondingEntity(oDirigeant.Id);
					if (entity == null)
					{
						newItem = true;
						entity = new REQEntity();
						if (string.IsNullOrEmpty(oDirigeant.NomEntrpr))
						{
							entity.FirstName = oDirigeant.Prenom;
							entity.LastName = oDirigeant.Nom;
						}
						else
						{
							entity.CorporateName = oDirigeant.NomEntrpr;
						}

					}
					if (entity.Officer == null)
					{
						entity.Officer = new JCCRACOfficer();
					}
					
					if (entity.Officer.Functions == null)
					{
						entity.Officer.Functions = new List<string>();
					}
					
					entity.Officer.Functions.AddRange(oDirigeant.ListeFonctions.Select(x => x.Fonction));

					l_Address = oDirigeant.Adresse != null ? oDirigeant.Adresse.ToAddress() : null;
					if (l_Address != null && string.IsNullOrEmpty(entity.Address.ToString()))
					{
						entity.Address = l_Address;
					}
					if (newItem)
					{
						oEnterpriseInfo.Entities.Add(entity);
					}
				}
			}

			if (this.ListeEtablissements != null && this.ListeEtablissements.Count() > 0)
			{
				// Only establishments whose address is not empty are kept, each with its converted
				// address and name; when the list is missing or empty, Establishments keeps its
				// default.
				oEnterpriseInfo.Establishments = this.ListeEtablissements.Where(x=>!x.Adresse.IsEmpty).Select(x => new REQEtablishment() { Address=x.Adresse.ToAddress(),Name = x.Nom }).ToList();
			}

			if (this.ListeAutresNoms != null && this.ListeAutresNoms.Count() > 0)
			{
				// Current other names go to OtherNames with a start date only, and blank names are
				// skipped.
				foreach (REQServiceCompanyProfileDCOtherName oOtherName in this.ListeAutresNoms)
				{
					if (string.IsNullOrEmpty(oOtherName.Name))
						continue;

					REQName oPastName = new REQName();
					oPastName.Start = oOtherName.Start;
					oPastName.OfficialName = oOtherName.Name;
					oEnterpriseInfo.OtherNames.Add(oPastName);
				}
			}

			// Past names are appended after the current name, so NameList reads the current name
			// first and then the past names in reply order, each with start and end dates.
			if(ListeNomsAnterieurs !=null && ListeNomsAnterieurs.Count()>0)
			{
				foreach (REQServiceCompanyProfileDCPastName oPastName in this.ListeNomsAnterieurs)
				{
					if (string.IsNullOrEmpty(oPastName.Name))
						continue;

					REQName oName = new REQName();
					oName.Start = oPastName.Start;
					oName.End = oPastName.End;
					oName.OfficialName = oPastName.Name;
					oEnterpriseInfo.NameList.Add(oName);
				}
			}

			// Past other names follow the current other names in OtherNames, and blank names are
			// skipped.
			if (ListeAutresNomsAnterieurs != null && ListeAutresNomsAnterieurs.Count() > 0)
			{
				foreach (REQServiceCompanyProfileDCPastOtherName oPastOtherName in ListeAutresNomsAnterieurs)
				{
					if (string.IsNullOrEmpty(oPastOtherName.Name))
						continue;

					REQName oOtherName = new REQName();
					oOtherName.Start = oPastOtherName.Start;
					oOtherName.End = oPastOtherName.End;
					oOtherName.OfficialName = oPastOtherName.Name;
					oEnterpriseInfo.OtherNames.Add(oOtherName);
				}
			}
			return oEnterpriseInfo;
		}
	}

	/// <summary>
	/// A past name; the attributes map the service's declaration and withdrawal date fields onto
	/// Start and End.
	/// </summary>
	public class REQServiceCompanyProfileDCPastName
	{
		[JsonProperty(PropertyName = "Nom")]
		public string Name { get; set; }
		[JsonProperty(PropertyName = "DatDeclNom")]
		public Nullable<DateTime> Start { get; set; }
		[JsonProperty(PropertyName = "DatDeclRetNom")]
		public Nullable<DateTime> End { get; set; }
	}

	/// <summary>
	/// Same shape as a past name, but for another name the company used.
	/// </summary>
	public class REQServiceCompanyProfileDCPastOtherName
	{
		[JsonProperty(PropertyName = "AutreNom")]
		public string Name { get; set; }
		[JsonProperty(PropertyName = "DatDeclAutreNom")]
		public Nullable<DateTime> Start { get; set; }
		[JsonProperty(PropertyName = "DatDeclRetAutreNom")]
		public Nullable<DateTime> End { get; set; }
	}

	/// <summary>
	/// Another name currently in use, which carries only a start date.
	/// </summary>
	public class REQServiceCompanyProfileDCOtherName
	{
		[JsonProperty(PropertyName = "AutreNom")]
		public string Name { get; set; }
		[JsonProperty(PropertyName = "DatDeclAutreNom")]
		public Nullable<DateTime> Start { get; set; }
	}

	/// <summary>
	/// An establishment with a name and an address; GetEntrerpriseInfo drops those whose address is
	/// empty.
	/// </summary>
	public class REQServiceCompanyProfileDCEtablissement
	{
		public string Nom { get; set; }
		public REQServiceCompanyProfileDCAddress Adresse { get; set; }
	}

	/// <summary>
	/// An officer who is not a board member. Id comes from the linked-person number field and is
	/// the key that merges roles into one entity.
	/// </summary>
	public class REQServiceCompanyProfileDCDirigeant
	{
		[JsonProperty(PropertyName = "NumeroPersonneLiee")]

		public string Id { get; set; }
		public string Nom { get; set; }
		public string Prenom { get; set; }

		public string NomEntrpr { get; set; }

		public REQServiceCompanyProfileDCAddress Adresse { get; set; }

		public REQServiceCompanyProfileDCFonction[] ListeFonctions { get; set; }
	}

	/// <summary>
	/// An administrator of others' property; Start and End map the charge start and end dates.
	/// </summary>
	public class REQServiceCompanyProfileDCAdministateurAutrui
	{
		[JsonProperty(PropertyName = "NumeroPersonneLiee")]

		public string Id { get; set; }
		public string Nom { get; set; }
		public string Prenom { get; set; }

		public string NomEntrpr { get; set; }

		public REQServiceCompanyProfileDCAddress Adresse { get; set; }

		public REQServiceCompanyProfileDCFonction[] ListeFonctions { get; set; }
		public string DescType { get; set; }

		[JsonProperty(PropertyName = "DateDebCharge")]
		public Nullable<DateTime> Start { get; set; }
		[JsonProperty(PropertyName = "DateFinCharge")]
		public Nullable<DateTime> End { get; set; }
	}

	/// <summary>
	/// A former administrator, with the same person fields and charge dates as a current one.
	/// </summary>
	public class REQServiceCompanyProfileDCPastAdministateur
	{
		[JsonProperty(PropertyName = "NumeroPersonneLiee")]

		public string Id { get; set; }
		public string Nom { get; set; }
		public string Prenom { get; set; }

		public string NomEntrpr { get; set; }

		public REQServiceCompanyProfileDCAddress Adresse { get; set; }

		public REQServiceCompanyProfileDCFonction[] ListeFonctions { get; set; }
		[JsonProperty(PropertyName = "DateFinCharge")]
		public Nullable<DateTime> End { get; set; }

		[JsonProperty(PropertyName = "DateDebCharge")]
		public Nullable<DateTime> Start { get; set; }
	}

	/// <summary>
	/// A current administrator. End maps the function-inactivity date, while Start maps the charge
	/// start date.
	/// </summary>
	public class REQServiceCompanyProfileDCAdministateur
	{
		[JsonProperty(PropertyName = "NumeroPersonneLiee")]

		public string Id { get; set; }
		public string Nom { get; set; }
		public string Prenom { get; set; }

		public string NomEntrpr { get; set; }

		public REQServiceCompanyProfileDCAddress Adresse { get; set; }

		public REQServiceCompanyProfileDCFonction[] ListeFonctions { get; set; }

		[JsonProperty(PropertyName = "DatInactFonction")]
		public Nullable<DateTime> End { get; set; }

		[JsonProperty(PropertyName = "DateDebCharge")]
		public Nullable<DateTime> Start { get; set; }
	}

	/// <summary>
	/// A shareholder row; like the other related-person contracts, its Id is the merge key for
	/// entities.
	/// </summary>
	public class REQServiceCompanyProfileDCActionnaire
	{
		[JsonProperty(PropertyName = "NumeroPersonneLiee")]

		public string Id { get; set; }
		public string Nom { get; set; }
		public string Prenom { get; set; }

		public string NomEntrpr { get; set; }

		public REQServiceCompanyProfileDCAddress Adresse { get; set; }

		public REQServiceCompanyProfileDCFonction[] ListeFonctions { get; set; }

		public string DescCodCatgActionnaire { get; set; }
	}
}
