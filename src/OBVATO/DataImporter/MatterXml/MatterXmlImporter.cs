/*
 * Reads one matter export as XML text in code page 1252 and turns it into a saved Matter with its
 * client, responsible employee, intervenors, classifications, civil metadata, note, participants
 * and pricing mode. The path-based ImportMatter opens the file and hands the stream to the
 * stream-based one. That method deserializes into MatterXmlData and runs DoImportMatter inside
 * context.Storage.Transaction. DoImportMatter calls helpers that find or create actors, employees
 * and classification items, saving each one through TrySave as it goes. Missing employees, failed
 * saves and an invalid matter all surface as exceptions, and the new matter's id is returned.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Collections.Generic;
using System.Globalization;

using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.ImportExport;
using OBVATO.Classes;
using OBVATO.Core.Types;
using OBVATO.Core.BusinessTools;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;

namespace OBVATO.DataImporter.MatterXml 
{
	public class MatterXmlImporter : IExternalImporter
	{
		/// <summary>
		/// Exact actor-index name searched by GetPrivatePracticeActor; it is also appended, in
		/// quotes, to the error raised when no such employee exists.
		/// </summary>
		public const string c_PrivatePracticeName = "Privée, Pratique";

		public string DisplayName
		{
			get { return "Fichier XML"; }
		}

		public string TypeName
		{
			get { return this.GetType().FullName; }
		}

		/// <summary>
		/// Returns the new matter's id, or 0 when deserialization yields null. The lambda always
		/// reports Status.Ok, so any failure inside DoImportMatter reaches the caller as an
		/// exception, not as a status. The matter variable is assigned inside the lambda and read
		/// only after Transaction returns.
		/// </summary>
		public int ImportMatter(Stream fs, Context context)
		{
			try
			{
				TextReader sr = new StreamReader(fs, System.Text.Encoding.GetEncoding(1252));
				JCXmlSerializer s = new JCXmlSerializer();
				MatterXmlData data = s.Deserialize<MatterXmlData>(sr);

				// Null data skips the transaction entirely and falls through to return 0.
				if (data != null)
				{
					Matter matter = null;
					context.Storage.Transaction(() =>
					{
						matter = DoImportMatter(data, context);
						return Status.Ok;
					}, false, true);

					if (matter != null)
					{
						return matter.Id;
					}
				}

				return 0;
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}

		/// <summary>
		/// Opens the file read-only; the using block disposes the stream after the import finishes,
		/// whether it succeeds or throws.
		/// </summary>
		public int ImportMatter(string filename, Context context, string output = null)
		{
			try
			{
				using (FileStream fs = new FileStream(filename, FileMode.Open, FileAccess.Read))
				{
					return ImportMatter(fs, context);
				}
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}

		/// <summary>
		/// False tells callers that ListFiles is not usable here, since it only throws
		/// NotSupportedException.
		/// </summary>
		public bool CanListFiles
		{
			get { return false; }
		}

		public List<ImporterFile> ListFiles(Context context)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// The client is resolved first because the matter number is built from the client number.
		/// For example, client number "1234" and matter_code "007" give "1234-007".
		/// </summary>
		private Matter DoImportMatter(MatterXmlData data, Context context)
		{
			Matter matter = BTMatter.CreateMatter(1, context, null);

			// Get client
			Actor clientActor = GetClientActor(data.client, context);
			if (clientActor == null)
			{
				throw new Exception(ImporterUIStrings.XmlImporterClientActorInvalid);
			}

			// The client role is looked up without creating it first. Only when it is absent is it
			// created, given the responsible from cl_associate_resp_id and saved, so an existing
			// client's responsible is left as it was.
			ClientBO clientBO = BTActor.GetClientBO(clientActor, false);
			if (clientBO == null)
			{
				clientBO = BTActor.GetClientBO(clientActor, true);
				clientBO.Responsible = GetEmployee(data.client.cl_associate_resp_id, context);
				TrySave(clientBO, "Client");
			}

			///// Get matter data

			MatterOmnis omnisMatter = data.client.matter;
			// Lines collected here become the single note below; only the insured line is added.
			List<string> comments = new List<string>();
			string comment = string.Empty;

			matter.Number = clientBO.Number + "-" + omnisMatter.matter_code;

			// Responsable du dossier

			bool isPrivatePractice = false;
			Employee ppEmployee = null;
			// A responsible code that starts with "P" marks a private practice case; the
			// responsible is then the employee indexed under the name c_PrivatePracticeName, and the
			// import fails if none exists.
			if (!string.IsNullOrEmpty(omnisMatter.matter_associate_resp_id) && omnisMatter.matter_associate_resp_id.StartsWith("P"))
			{
				isPrivatePractice = true;
				ppEmployee = GetPrivatePracticeActor(context);
				if (ppEmployee == null)
				{
					throw new Exception(ImporterUIStrings.XmlImporterEmployeeNotFound + "'" + c_PrivatePracticeName + "'");
				}
			}

			// In the non-private case, GetEmployee throws when no employee carries this code.
			Actor responsibleActor = isPrivatePractice ? null : GetEmployee(omnisMatter.matter_associate_resp_id, context);
			matter.Description = omnisMatter.matter_mandate + " / " + omnisMatter.matter_subject;
			// Only the exact text "Français" selects "fr"; any other value, null included, gives
			// "en".
			matter.Language = new JCLanguage("Français".Equals(omnisMatter.matter_language) ? "fr" : "en");

			// True only for the exact value "Demandeur"; the participant loop uses it to pick
			// plaintiff or defendant roles.
			bool isPlaintiff = omnisMatter.matter_plaintiff_defender == "Demandeur";

			#region Intervenors

			// Responsible

			if (isPrivatePractice && ppEmployee != null)
			{
				responsibleActor = ppEmployee.Actor;
				BTMatter.AddIntervenor(matter, responsibleActor, IntervenorRoleSystemIds.MatterResponsible, false);
			}
			else
			{
				BTMatter.AddIntervenor(matter, responsibleActor, IntervenorRoleSystemIds.MatterResponsible, false);
			}

			// The reference is stored on the intervenor that BTIntervenor.GetERD returns; when
			// there is none, the reference is dropped.
			if (!string.IsNullOrEmpty(omnisMatter.matter_reference))
			{
				var intervenorERD = BTIntervenor.GetERD(matter);
				if (intervenorERD != null)
				{
					intervenorERD.ReferenceNumber = omnisMatter.matter_reference;
				}
			}

			// Client

			BTMatter.AddIntervenor(matter, clientActor, IntervenorRoleSystemIds.Client, false);

			// Current user

			var user = context.GetCurrentUser();
			// The current user is added as an involved employee unless their id equals the
			// responsible's, so the same person is not listed twice.
			if (user != null && user.Id != responsibleActor.Id)
			{
				BTMatter.AddIntervenor(matter, user, IntervenorRoleSystemIds.EmployeeInvolvedInMatter, false);
			}

			#endregion Intervenors

			#region Classifications

			// Catégorie

			if (!string.IsNullOrEmpty(omnisMatter.matter_mandate))
			{
				var cidC = GetClassificationItem(context, "Catégorie", omnisMatter.matter_mandate);
				if (cidC != null)
				{
					matter.Classifications.Add(new ClassificationItemLink(context) { ClassificationItem = cidC });
				}
			}

			// Code

			if (!string.IsNullOrEmpty(omnisMatter.matter_code3))
			{
				var cidC = GetClassificationItem(context, "Code", omnisMatter.matter_code3);
				if (cidC != null)
				{
					matter.Classifications.Add(new ClassificationItemLink(context) { ClassificationItem = cidC });
				}
			}

			// Service

			if (!string.IsNullOrEmpty(omnisMatter.matter_code4))
			{
				var cidC = GetClassificationItem(context, "Service", omnisMatter.matter_code4);
				if (cidC != null)
				{
					matter.Classifications.Add(new ClassificationItemLink(context) { ClassificationItem = cidC });
				}
			}

			#endregion Classifications

			#region MetaData

			// Fallbacks apply when values are missing: an absent event address gives an empty
			// location, an unparsable claim date gives null, and unparsable amounts give zero
			// through GetAmount.
			var check = matter.MatterTypeMetaData.MetaDataObject as OBVATO.Core.MetaData.CivilMatterBaseMetaData;
			check.EventLocation = omnisMatter.matter_event_address != null ? omnisMatter.matter_event_address.ToLocation() : "";
			check.EventDate = GetDate(omnisMatter.matter_claim_date);

			check.AppealAmount = GetAmount(omnisMatter.matter_recourse_amount);
			check.SettlementAmount = GetAmount(omnisMatter.matter_settlement_amount);

			// Only the first court file number is copied; an empty one leaves CourtNumber
			// untouched.
			if (omnisMatter.matter_court_files != null)
			{
				string courtfn = omnisMatter.matter_court_files.matter_court_file1;

				if (!string.IsNullOrEmpty(courtfn))
				{
					check.CourtNumber = courtfn;
				}
			}
			#endregion MetaData

			if (!string.IsNullOrEmpty(omnisMatter.matter_name_of_insured))
			{
				comment = "Assuré : " + omnisMatter.matter_name_of_insured;

				if (!string.IsNullOrEmpty(omnisMatter.matter_tel_of_insured))
				{
					comment = comment + " (" + omnisMatter.matter_tel_of_insured + ")";
				}

				comments.Add(comment);
			}

			// The note is added even with no collected lines, in which case string.Join yields an
			// empty value; it is dated today.
			Note note = new Note(context);
			note.Value = string.Join(Environment.NewLine, comments);
			note.Date = DateTime.Today;
			matter.Notes.Add(note);

			// Participants

			if (omnisMatter.matter_participants != null)
			{
				// Role rule: a participant with is_client "yes" (any case) is the client actor, as
				// plaintiff when isPlaintiff, else defendant. An adverse party gets the opposite
				// role, so with "Demandeur" it becomes Defendant. Anyone else is a plain
				// Intervenor. The client can therefore also appear here beside its Client role.
				foreach (var participant in omnisMatter.matter_participants)
				{
					Actor actor = null;
					int role = IntervenorRoleSystemIds.Intervenor;

					if ("yes".Equals(participant.is_client, StringComparison.OrdinalIgnoreCase))
					{
						actor = clientActor;
						role = isPlaintiff ? IntervenorRoleSystemIds.Plaintiff : IntervenorRoleSystemIds.Defendant;
					}
					else
					{
						actor = GetParticipantActor(participant, context);

						// Is Adverse Party
						if ("yes".Equals(participant.is_adverse_party, StringComparison.OrdinalIgnoreCase))
						{
							role = isPlaintiff ? IntervenorRoleSystemIds.Defendant : IntervenorRoleSystemIds.Plaintiff;
						}
					}

					BTMatter.AddIntervenor(matter, actor, role, false);
				}
			}

			#region Matter Acceptance

			// A blank field leaves the pricing mode as CreateMatter set it. A positive amount
			// selects flat rate with that amount. Zero, a negative value or unparsable text
			// selects hourly rate.
			if (!string.IsNullOrWhiteSpace(omnisMatter.matter_montant_contribution))
			{
				decimal amount = GetAmount(omnisMatter.matter_montant_contribution);
				if (amount.AmountIsMore(decimal.Zero))
				{
					matter.PricingModeSystemId = PricingModeIds.FlatRate;
					matter.FixedPriceAmount = amount;
				}
				else
				{
					matter.PricingModeSystemId = PricingModeIds.HourlyRate;
				}
			}
			#endregion Matter Acceptance

			// On failure, the validation messages are joined by newlines and appended to the
			// error. Actors, the client role and classification items saved earlier are not undone
			// here.
			if (matter.IsValid())
			{
				TrySave(matter, "Dossier");

				return matter;
			}
			else
			{
				string result = "";
				string[] messages = matter.ValidationManager.GetErrorMessages();
				if (messages != null && messages.Any())
				{
					result = string.Join(Environment.NewLine, messages);
				}

				throw new Exception(ImporterUIStrings.XmlImporterInvalidMatter + result);
			}
		}

		/// <summary>
		/// Resolution order: the id mapping keyed by cl_no (key as source, value as id), then a SIN
		/// search among physical actors while the actor is still new, else a new actor. Name,
		/// gender and birth date are filled only for a new actor. Address, phones and SIN are added
		/// to existing actors too, skipping duplicates. The mapping is recorded after the save, so
		/// a later import with the same cl_no finds this actor.
		/// </summary>
		private Actor GetClientActor(ClientOmnis data, Context context)
		{
			PhysicalActor physicalActor = new PhysicalActor(context);
			string from = (data.cl_no != null ? data.cl_no.key : "");
			string id = (data.cl_no != null ? data.cl_no.value : "");

			if (!string.IsNullOrEmpty(from) && !string.IsNullOrEmpty(id))
			{
				PhysicalActor p = BTIdMapping.GetPhysicalActorFromId(context, id, from);
				if (p != null)
				{
					physicalActor = p;
				}
			}

			string sin = data.cl_sin;
			if (!string.IsNullOrEmpty(sin))
			{
				// Verify SIN validity (Note: VERY basic check.)
				string numOnly = new string(sin.Where(x => char.IsDigit(x)).ToArray());
				// A SIN with no digits, or only zeros such as "000-000-000", counts as absent.
				// Otherwise the original text, separators included, is what gets searched and
				// stored.
				if (string.IsNullOrEmpty(numOnly) || numOnly.All(x => x == '0'))
				{
					sin = "";
				}
			}

			IdNumberDescriptor sinDesc = BTIdNumber.GetIdNumberDescriptor(physicalActor, PhysicalActorIdNumbersSystemIds.SocialInsuranceNumber);

			// Verify if existing actor by SIN
			if (physicalActor.IsNew && !string.IsNullOrEmpty(sin) && sinDesc != null)
			{
				IdNumberCollection idnums = new IdNumberCollection(context);
				Criteria crit = new Criteria();
				crit.Add(new Criterion(BusinessEntity.IdNumber, IdNumberAttributes.ObjectClassId, ClassIds.Get(typeof(PhysicalActor)))); // Only Physical
				crit.Add(new Criterion(BusinessEntity.IdNumber, IdNumberAttributes.DescriptorId, sinDesc.Id));
				crit.Add(new Criterion(BusinessEntity.IdNumber, IdNumberAttributes.Value, sin));
				idnums.Load(crit);

				// When several id numbers match, the last one that builds as a PhysicalActor wins.
				foreach (var idnum in idnums)
				{
					var actor = Singleton<ActorCreator>.Instance.Create(idnum.ObjectId, context) as PhysicalActor;
					if (actor != null)
					{
						physicalActor = actor;
					}
				}
			}

			#region Physical actor

			if (physicalActor.IsNew)
			{
				// Only "F" gives Female; any other value, null included, gives Male.
				physicalActor.Gender = data.cl_sex == "F" ? Gender.Female : Gender.Male;
				physicalActor.Title = null;
				physicalActor.LastName = data.cl_name;
				physicalActor.FirstName = data.cl_firstname;

				DateTime birthdate;
				// Parsed with the current culture; an unparsable birth date leaves Start unset.
				if (DateTime.TryParse(data.cl_birthdate, out birthdate))
				{
					physicalActor.Start = birthdate;
				}
			}
			#endregion Physical actor

			// Address
			AddAddress(physicalActor, data.residence_address, PhysicalActorAddressSystemIds.Domicile);

			// Phone 

			string phone = data.cl_tel_residence;
			if (!string.IsNullOrEmpty(phone))
			{
				Phone p = new Phone(physicalActor, context);
				p.Number = new JCPhoneNumber(phone, "");
				p.Type = Singleton<LocalizableStringManager>.Instance.GetLocalizableString("physical_phone_type", PhysicalPhoneSystemIds.Domicile, context, true);

				AddPhone(physicalActor, p);
			}

			phone = data.cl_cell;
			if (!string.IsNullOrEmpty(phone))
			{
				Phone p = new Phone(physicalActor, context);
				p.Number = new JCPhoneNumber(phone, "");
				p.Type = Singleton<LocalizableStringManager>.Instance.GetLocalizableString("physical_phone_type", PhysicalPhoneSystemIds.Mobile, context, true);

				AddPhone(physicalActor, p);
			}

			// SIN
			if (!string.IsNullOrEmpty(sin) && sinDesc != null)
			{
				IdNumber idnum = new IdNumber(context);
				idnum.Descriptor = sinDesc;
				idnum.Value = sin;

				// Don't add existing again
				if (!physicalActor.IdNumbers.Any(x => x.Descriptor.Id == sinDesc.Id))
				{
					physicalActor.IdNumbers.Add(idnum);
				}
			}

			TrySave(physicalActor, "Client");

			if (!string.IsNullOrEmpty(from) && !string.IsNullOrEmpty(id))
			{
				BTIdMapping.AssignActorToId(context, physicalActor, id, from);
			}

			return physicalActor;
		}

		/// <summary>
		/// Same flow as GetClientActor, but without the SIN search or a birth date. Gender is
		/// always Male for a new actor, and the business phone is typed as office. The save label
		/// names the participant for the error text.
		/// </summary>
		private Actor GetParticipantActor(MatterParticipantOmnis data, Context context)
		{
			PhysicalActor physicalActor = new PhysicalActor(context);
			string from = data.participant_id != null ? data.participant_id.key : "";
			string id = data.participant_id != null ? data.participant_id.value : "";

			if (!string.IsNullOrEmpty(from) && !string.IsNullOrEmpty(id))
			{
				PhysicalActor p = BTIdMapping.GetPhysicalActorFromId(context, id, from);
				if (p != null)
				{
					physicalActor = p;
				}
			}

			#region Physical actor

			if (physicalActor.IsNew)
			{
				physicalActor.Gender = Gender.Male;
				physicalActor.Title = null;
				physicalActor.LastName = data.name;
				physicalActor.FirstName = data.firstname;
			}
			#endregion Physical actor

			// Address
			AddAddress(physicalActor, data.residence_address, PhysicalActorAddressSystemIds.Domicile);

			// Phone 

			string phone = data.residence_tel;
			if (!string.IsNullOrEmpty(phone))
			{
				Phone p = new Phone(physicalActor, context);
				p.Number = new JCPhoneNumber(phone, "");
				p.Type = Singleton<LocalizableStringManager>.Instance.GetLocalizableString("physical_phone_type", PhysicalPhoneSystemIds.Domicile, context, true);

				AddPhone(physicalActor, p);
			}

			phone = data.business_tel;
			if (!string.IsNullOrEmpty(phone))
			{
				Phone p = new Phone(physicalActor, context);
				p.Number = new JCPhoneNumber(phone, "");
				p.Type = Singleton<LocalizableStringManager>.Instance.GetLocalizableString("physical_phone_type", PhysicalPhoneSystemIds.Office, context, true);

				AddPhone(physicalActor, p);
			}

			TrySave(physicalActor, "Participant " + physicalActor.FirstName + " " + physicalActor.LastName);
			if (!string.IsNullOrEmpty(from) && !string.IsNullOrEmpty(id))
			{
				BTIdMapping.AssignActorToId(context, physicalActor, id, from);
			}

			return physicalActor;
		}

		/// <summary>
		/// Only countries with abbreviation CA or US produce an address; others, and unmatched
		/// country names, are dropped without error. The country is the first whose name contains
		/// the given text, per ContainsValue with false. The province is matched by abbreviation
		/// after trimming, ignoring case, so no match leaves Division null. A valid address is
		/// inserted first unless an existing one has the same formatted text, ignoring case.
		/// </summary>
		private void AddAddress(Actor actor, AddressOmnis omnis, int systemId)
		{
			if (omnis == null)
			{
				return;
			}

			Country country = CountryCollection.Get(actor.Context).FirstOrDefault(x => x.Name.ContainsValue(omnis.country, false));

			if (country != null)
			{
				// Country recognized. Create object.
				if (country.Abbreviation == "CA" || country.Abbreviation == "US")
				{
					NorthAmericanAddress address = new NorthAmericanAddress(actor, actor.Context);
					address.Type = Singleton<LocalizableStringManager>.Instance.GetLocalizableString("physical_address_type", systemId, actor.Context, true);
					address.Country = country;
					address.CivicAddress = omnis.address1;

					address.City = omnis.city;
					var trimProv = (omnis.province ?? string.Empty).Trim();
					address.Division = country.Divisions.FirstOrDefault(x => x.Abbreviation.Equals(trimProv, StringComparison.OrdinalIgnoreCase));
					address.PostalCode = new JCPostalCode(omnis.postal_code, country.Abbreviation);
					address.Rank = 1;

					if (address.IsValid())
					{
						if (!actor.Addresses.Any(x => string.Compare(x.FormatedAddress, address.FormatedAddress, true) == 0))
						{
							actor.Addresses.Insert(0, address);
						}
					}
				}
			}
		}

		/// <summary>
		/// A valid phone goes to the front of the list unless an existing phone's number text
		/// equals its own.
		/// </summary>
		private void AddPhone(Actor actor, Phone phone)
		{
			if (phone.IsValid())
			{
				if (!actor.Phones.Any(x => x.Number.ToString() == phone.Number.ToString()))
				{
					actor.Phones.Insert(0, phone);
				}
			}
		}

		/// <summary>
		/// The employee-number descriptor must exist, and the first matching id number that builds
		/// an Employee wins. When none is found, or the descriptor is missing, the method throws
		/// with the code appended.
		/// </summary>
		private Actor GetEmployee(string code, Context context)
		{
			var descriptor = BTIdNumber.GetIdNumberDescriptor(ClassIds.Get(typeof(Employee)), EmployeeIdNumbersSystemIds.EmployeeNumber, context);
			if (descriptor != null)
			{
				IdNumberCollection idnums = new IdNumberCollection(context);
				Criteria crit = new Criteria();
				crit.Add(new Criterion(BusinessEntity.IdNumber, IdNumberAttributes.ObjectClassId, ClassIds.Get(typeof(Employee))));
				crit.Add(new Criterion(BusinessEntity.IdNumber, IdNumberAttributes.DescriptorId, descriptor.Id));
				crit.Add(new Criterion(BusinessEntity.IdNumber, IdNumberAttributes.Value, code));
				idnums.Load(crit);

				foreach (var idnum in idnums)
				{
					var employee = Singleton<EmployeeCreator>.Instance.Create(idnum.ObjectId, context);
					if (employee != null)
					{
						return employee.Actor;
					}
				}
			}

			throw new Exception(ImporterUIStrings.XmlImporterEmployeeNotFound + code);
		}

		/// <summary>
		/// Returns null for an empty definition or item name, or when no Matter definition's name
		/// contains def. LoadAllItems is set before the name lookup. A missing item is created with
		/// the same text under "fr" and "en" and saved at once, so it persists even if the import
		/// later fails.
		/// </summary>
		private ClassificationItem GetClassificationItem(Context context, string def, string item)
		{
			if (string.IsNullOrEmpty(def) || string.IsNullOrEmpty(item))
			{
				return null;
			}

			ClassificationItem classificationItem = null;

			List<ClassificationDef> cdefs = BTClassification.GetClassificationDef(context, typeof(Matter));
			if (cdefs != null && cdefs.Any())
			{
				var cdef = cdefs.FirstOrDefault(x => x.Name.ContainsValue(def, false));
				if (cdef != null)
				{
					cdef.LoadAllItems = true;

					// Try to find value
					classificationItem = BTClassification.GetClassificationItemByName(cdef, item, true);
					if (classificationItem == null)
					{
						var name = new Dictionary<string, string>() { { "fr", item }, { "en", item } };
						classificationItem = BTClassification.CreateClassificationItem(cdef, name, context);
						classificationItem.Save();
					}
				}
			}

			return classificationItem;
		}

		/// <summary>
		/// Searches the actor index for the exact constant name, sorted by name, and returns the
		/// first entry whose actor id maps to a non-zero employee id; otherwise null.
		/// </summary>
		private static Employee GetPrivatePracticeActor(Context context)
		{
			IndexedActorCollection list = new IndexedActorCollection(context);
			list.SortDescriptor.Add(IndexedDataEntity.Actor, StandardAttributes.Name);
			list.Load(new Criterion(IndexedDataEntity.Actor, IndexedActorAttributes.Name, MatterXmlImporter.c_PrivatePracticeName));

			foreach (IndexedObject<Actor> ip in list)
			{
				int employeeId = BTEmployee.GetEmployeeIdFromActorId(ip.Id, context);
				if (employeeId != 0)
				{
					return Singleton<EmployeeCreator>.Instance.Create(employeeId, context);
				}
			}

			return null;
		}

		/// <summary>
		/// The thrown message is the label, a colon and the status text, for example "Dossier:"
		/// followed by the status.
		/// </summary>
		private void TrySave(BusinessObject obj, string error = "")
		{
			var r = obj.Save();
			if (r != Status.Ok)
			{
				throw new Exception(error + ":" + r.ToString());
			}
		}

		/// <summary>
		/// Parses with the current culture; null or unparsable text gives null, so the field stays
		/// empty.
		/// </summary>
		private DateTime? GetDate(string dateStr)
		{
			DateTime dt;
			if (DateTime.TryParse(dateStr, out dt))
			{
				return dt;
			}
			return null;
		}

		/// <summary>
		/// Returns zero when both parses fail, including for null or blank text, so a literal "0"
		/// and bad input look the same to callers.
		/// </summary>
		private decimal GetAmount(string mntStr)
		{
			decimal amount;
			// Read first with the comma as decimal mark, as French-language files write
			// "1234,50", then with the invariant culture, so "1234.50" and "1,234.50" read as
			// written.
			if (decimal.TryParse(mntStr, NumberStyles.Any, CultureInfo.GetCultureInfo("fr-CA"), out amount)
				|| decimal.TryParse(mntStr, NumberStyles.Any, CultureInfo.InvariantCulture, out amount))
			{
				return amount;
			}

			return decimal.Zero;
		}
	}
}
