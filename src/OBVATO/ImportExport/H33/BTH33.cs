/*
 * Connects local moral actors to organisation records fetched from the H33 web service.
 * GetOrganismes and GetOrganisme send HMAC-signed blocking GET requests built from the H33Module
 * settings, and return null when the request fails or the status is not OK. ConvertOrganisme turns
 * a detail record into an unsaved actor with its corporation info, contacts, classifications and a
 * geographic-code id number, creating missing lookup data as it goes. GetOrCreateActor finds a
 * known actor through an id mapping or that code, or else converts, saves and maps a new one.
 * UpdateOrganisme merges a fresh conversion into an existing actor without saving it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DataObjects.Test;
using OBVATO.Core.Types;
using OBVATO.Core;
using OBVATO.Core.Corporate.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Classes;
using System.Net.Http;
using V09.WebApiHmacAuth;
using System.Net;
using OBVATO.Utilities;
using System.Globalization;
using Newtonsoft.Json;
using OBVATO.Utilities.Extensions;


namespace OBVATO.ImportExport.H33
{
    /// <summary>
    /// Has only static members and keeps no state between calls; each request builds its own
    /// signing handler and HttpClient.
    /// </summary>
    public class BTH33
    {
        /// <summary>
        /// Mapping name passed to BTIdMapping, so the lookups and assignments for H33 codes share
        /// one key space.
        /// </summary>
        private const string c_H33IdMappingName = "H33Organisme";
        private const string urlList = "{0}/ObtenirOrganismeMRC";
        /// <summary>
        /// Format for the detail endpoint; {0} is the host and {1} the organisation code, inserted
        /// as given.
        /// </summary>
        private const string urlDetail = "{0}/ObtenirInfoContactOrganisme/{1}";

        /// <summary>
        /// Returns null only when no actor is found and the remote detail lookup also returns
        /// nothing.
        /// </summary>
        public static Actor GetOrCreateActor(Context context, string code)
        {
            // Checks the id mapping first, then the geographic-code id number, so an actor is
            // reused before any remote call.
            MoralActor moralActor = GetOrganismeExistingActor(context, code);

            if (moralActor != null)
                return moralActor;
            else
            {
                H33OrganismeDetail organisme = GetOrganisme(context, code);

                if (organisme != null)
                {
                    // The converted actor has no Id yet, so it must be saved before the
                    // corporation info can point at it.
                    ActorAndCorpo aac = ConvertOrganisme(context, organisme);
                    // Turns off the obligatory rule on the classifications before the first save.
                    aac.Actor.Classifications.DisableObligatoryRule = true;
                    aac.Actor.Save();
                    // The corporation info is saved only after the actor, because it needs the
                    // actor's new Id.
                    aac.Corpo.ActorId = aac.Actor.Id;
                    aac.Corpo.Save();
                    // Records the code-to-actor mapping last, so the next call for the same code
                    // takes the early return above.
                    SetOrganismeExistingActor(aac.Actor, code, context);

                    return aac.Actor;
                }

                return null;
            }
        }

        /// <summary>
        /// Throws when the module is missing or disabled; any later failure gives null rather than
        /// an exception.
        /// </summary>
        public static IEnumerable<H33OrganismeItem> GetOrganismes(Context context)
        {
            H33Module module = H33Module.GetH33Module(context);

            // The same authorisation check guards the detail request in GetOrganisme.
            if (module == null || !module.GetIsEnabled())
                throw new Exception(CoreStrings.UserUnauthorisedAcces);

            string user = module.GetUser();
            string secret = module.GetSecret();
            string host = module.GetHost();

            // The builder, the one-entry secret store keyed by the module user, and the calculator
            // feed the signing handler that signs each outgoing request.
            var builder = new CanonicalRepresentationBuilder();
            var secrets = new SecretRepository(
                new Dictionary<string, string>
                {
                    { user , secret },
                });
    
            var calculator = new HmacSignatureCalculator();

            // The handler is created and the request sent while the UI culture is overridden to
            // invariant for the span of this using block.
            using (new OverrideCurrentUICulture(CultureInfo.InvariantCulture))
            {
                var delegateHandler = new HmacSigningHandler(secrets, builder, calculator);
                // Username picks which entry of the secret store the handler uses when signing.
                delegateHandler.Username = user;

                try
                {
                    using (var client = new HttpClient(delegateHandler))
                    {
                        var uri = string.Format(urlList, host);
                        // Blocks on the async call with Wait and Result, so the caller's thread
                        // waits for the whole round trip.
                        var task = client.GetAsync(uri);
                        task.Wait();
                        var response = task.Result;

                        // Any status other than 200, such as 404 or 500, falls through to the null
                        // return at the end.
                        if (response.StatusCode == HttpStatusCode.OK)
                        {
                            var jsonString = response.Content.ReadAsStringAsync().Result;
                            // The response body is expected to be a JSON array of items.
                            var list = JsonConvert.DeserializeObject(jsonString, typeof(List<H33OrganismeItem>)) as List<H33OrganismeItem>;

                            // Items are sorted by NomOfficiel and materialised into a new list
                            // before the client is disposed.
                            return list.OrderBy(x => x.NomOfficiel).ToList();                           
                        }
                    }
                }
                catch(Exception ex)
                {
                }        
            }

            // Reached on a non-OK status or when an exception was caught above.
            return null;
        }

        /// <summary>
        /// Does the same module check and signed request as GetOrganismes, but against the detail
        /// URL for one code.
        /// </summary>
        public static H33OrganismeDetail GetOrganisme(Context context, string code)
        {
            H33Module module = H33Module.GetH33Module(context);

            if (module == null || !module.GetIsEnabled())
                throw new Exception(CoreStrings.UserUnauthorisedAcces);

            string user = module.GetUser();
            string secret = module.GetSecret();
            string host = module.GetHost();

            using (new OverrideCurrentUICulture(CultureInfo.InvariantCulture))
            {
                var builder = new CanonicalRepresentationBuilder();
                var secrets = new SecretRepository(
                    new Dictionary<string, string>
                    {
                    { user , secret },
                    });

                var calculator = new HmacSignatureCalculator();
                var delegateHandler = new HmacSigningHandler(secrets, builder, calculator);
                delegateHandler.Username = user;

                try
                {
                    using (var client = new HttpClient(delegateHandler))
                    {
                        // The code goes into the path unchanged, with no escaping.
                        var uri = string.Format(urlDetail, host, code);
                        var task = client.GetAsync(uri);
                        task.Wait();
                        var response = task.Result;

                        if (response.StatusCode == HttpStatusCode.OK)
                        {
                            var jsonString = response.Content.ReadAsStringAsync().Result;
                            // The detail endpoint also answers with a JSON array; only its first
                            // element is used.
                            var list = JsonConvert.DeserializeObject(jsonString, typeof(List<H33OrganismeDetail>)) as List<H33OrganismeDetail>;

                            // A null result from deserialising or an empty array both lead to the
                            // null return.
                            if (list != null && list.Any())
                            {
                                return list[0];
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                }
            }

            return null;
        }

        /// <summary>
        /// Avec le code en paramètre cherche le MoralActor qui lui est associé (BTIdMapPerClassId)
        /// </summary>
        public static MoralActor GetOrganismeExistingActor(Context context, string code)
        {
            // On recherche l'acteur avec id map
            MoralActor moralActor = BTIdMapping.GetMoralActorFromId(context, code, c_H33IdMappingName);

            // Falls back to the geographic-code id number only when no mapping exists for the
            // code.
            if (moralActor == null)
            {
                // On recherche l'acteur avec le code geo
                IdNumberDescriptor descCode = GetCodeDescriptor(context);
                // GetCodeDescriptor creates and saves the descriptor if it is missing, so this
                // lookup can write data even when no actor is found.
                if (descCode != null)
                {
                    IdNumberCollection iDNums = new IdNumberCollection(context);
                    Criteria c = new Criteria();
                    // All three criteria must match: the id number belongs to a MoralActor, uses
                    // the geographic-code descriptor, and has exactly this code as its value.
                    c.Add(new Criterion(BusinessEntity.IdNumber, IdNumberAttributes.ObjectClassId, ClassIds.Get(typeof(MoralActor)), Criterion.Operators.Equal));
                    c.Add(new Criterion(BusinessEntity.IdNumber, IdNumberAttributes.DescriptorId, descCode.Id, Criterion.Operators.Equal));
                    c.Add(new Criterion(BusinessEntity.IdNumber, IdNumberAttributes.Value, code, Criterion.Operators.Equal));

                    iDNums.Load(c);
                    foreach (IdNumber item in iDNums)
                    {
                        // Returns the first id number whose owner loads as a MoralActor; owners
                        // that do not load as one are skipped.
                        moralActor = Singleton<ActorCreator>.Instance.Create(item.ObjectId, context) as MoralActor;

                        if (moralActor != null)
                            return moralActor;
                    }
                }
            }

            // Null when neither the mapping nor the id number search found an actor.
            return moralActor;
        }

        public static void SetOrganismeExistingActor(MoralActor actor, string code, Context context)
        {
            // Links the actor to the code under the H33 mapping name, which
            // GetOrganismeExistingActor reads back.
            BTIdMapping.AssignActorToId(context, actor, code, c_H33IdMappingName);
        }



       
        /// <summary>
        /// Compare actor with json data
        /// </summary>
        public static bool CompareOrganisme(H33OrganismeDetail organisme, ActorAndCorpo aac)
        {
            // Delegates to UpdateOrganisme, so a comparison also applies the differences onto aac
            // and its actor.
            return UpdateOrganisme(organisme, aac);
        }

        /// <summary>
        /// Merges by adding and replacing, never by deleting, except for classifications that
        /// compete in the same definition. The result is true when anything changed. Nothing is
        /// saved here, so the caller must save aac.
        /// </summary>
        public static bool UpdateOrganisme(H33OrganismeDetail organisme, ActorAndCorpo aac)
        {
            bool update = false;
            MoralActor moralActor = aac.Actor;
            // Builds a complete new actor from the remote data in the existing actor's context;
            // this conversion may itself create classification items or the id descriptor.
            ActorAndCorpo newAac = BTH33.ConvertOrganisme(moralActor.Context, organisme);
            MoralActor newMoralActor = newAac.Actor;


            // Actor
            if (!newMoralActor.Name.Equals(moralActor.Name, StringComparison.OrdinalIgnoreCase))
            {
                moralActor.Name = newMoralActor.Name;
                update = true;
            }

            // Other names are added when no existing name matches case-insensitively; existing
            // ones are never removed.
            foreach (var otherName in newAac.Corpo.OtherNames)
            {
                if (!aac.Corpo.OtherNames.Any(x => x.Name.Equals(otherName.Name, StringComparison.OrdinalIgnoreCase)))
                {
                    aac.Corpo.OtherNames.Add(otherName);
                    update = true;
                }
            }

            // Start and End are only overwritten with non-null remote values, so a missing remote
            // date never clears a local one.
            if (newMoralActor.Start != null && newMoralActor.Start != moralActor.Start)
            {
                moralActor.Start = newMoralActor.Start;
                update = true;
            }

            if (newMoralActor.End != null && newMoralActor.End != moralActor.End)
            {
                moralActor.End = newMoralActor.End;
                update = true;
            }

            // Addresses are compared by their formatted text, ignoring case, and new ones are
            // appended.
            foreach (var newAddress in newMoralActor.Addresses)
            {
                if (!moralActor.Addresses.Any(x => x.FormatedAddress.Equals(newAddress.FormatedAddress, StringComparison.OrdinalIgnoreCase)))
                {
                    moralActor.Addresses.Add(newAddress);
                    update = true;
                }
            }

            foreach (var newPhone in newMoralActor.Phones)
            {
                // Phones are matched through the phone number's CompareTo, so a number is added
                // only when none compares equal.
                if (!moralActor.Phones.Any(x => x.Number.CompareTo(newPhone.Number) == 0))
                {
                    moralActor.Phones.Add(newPhone);
                    update = true;
                }
            }

            foreach (var newEmail in newMoralActor.Emails)
            {
                if (!moralActor.Emails.Any(x => x.Address.Equals(newEmail.Address, StringComparison.OrdinalIgnoreCase)))
                {
                    moralActor.Emails.Add(newEmail);
                    update = true;
                }
            }

            foreach (var newContact in newMoralActor.Contacts)
            {
                // A contact matches on its actor's display name and, when the existing contact has
                // a role, on the same role Id; an existing contact without a role matches any
                // role.
                Contact oldContact = moralActor.Contacts.FirstOrDefault(x => x.Actor.DisplayName.Equals(newContact.Actor.DisplayName) && (x.Role != null ? x.Role.Id == newContact.Role.Id : true));

                if (oldContact == null)
                {
                    moralActor.Contacts.Add(newContact);
                    update = true;
                }
                else
                {
                    // For a matched contact only the dates are refreshed, and only from non-null
                    // remote values.
                    if (newContact.Start != null && oldContact.Start != newContact.Start)
                    {
                        oldContact.Start = newContact.Start;
                        update = true;
                    }

                    if (newContact.End != null && oldContact.End != newContact.End)
                    {
                        oldContact.End = newContact.End;
                        update = true;
                    }
                }

            }

            foreach (var newIdNumber in newMoralActor.IdNumbers)
            {
                // An id number counts as present when both its descriptor Id and its value match,
                // the value ignoring case.
                if (!moralActor.IdNumbers.Any(x => x.Descriptor.Id == newIdNumber.Descriptor.Id && x.Value.Equals(newIdNumber.Value, StringComparison.OrdinalIgnoreCase)))
                {
                    moralActor.IdNumbers.Add(newIdNumber);
                    update = true;
                }
            }

            foreach (var newClassification in newMoralActor.Classifications)
            {
                // A classification is added only when its item is absent. The other items of the
                // same definition are then removed, so each definition keeps one item. For
                // example, a region item A replaced by item B leaves only B.
                if (!moralActor.Classifications.Any(x => x.ClassificationItemId == newClassification.ClassificationItemId))
                {
                    moralActor.Classifications.Add(newClassification);

                    // Retirer les autres items de la même classi def
                    var delItms = moralActor.Classifications.Where(x => x.ClassificationItemId != newClassification.ClassificationItemId && x.ClassificationItem.ClassificationDefId == newClassification.ClassificationItem.ClassificationDefId).ToList();

                    // The removal list is materialised above with ToList, which lets the loop
                    // below change the Classifications collection safely while it runs.
                    if (delItms.Any())
                    {
                        foreach (var del in delItms)
                        {
                            moralActor.Classifications.Remove(del);
                        }
                    }

                    update = true;
                }
            }

            // A note is copied only when the existing actor has no notes and the conversion
            // produced exactly one.
            if (!moralActor.Notes.Any() && newMoralActor.Notes.Count == 1)
            {
                moralActor.Notes.Add(newMoralActor.Notes.First());
                update = true;
            }

            // True means at least one branch above changed the actor or its corporation info.
            return update;

        }

        /// <summary>
        /// Conevrti les données de l'api H33 en une entreprise DataObject
        /// </summary>
        public static ActorAndCorpo ConvertOrganisme(Context context, H33OrganismeDetail organisme)
        {
            // The actor and its parts are created but not saved; GetOrCreateActor and
            // UpdateOrganisme decide what is persisted.
            MoralActor actor = new MoralActor(context, ActorType.Moral);
            actor.Name = organisme.NomLegal;

            // Every converted organisation and contact gets the language "fr".
            actor.Language = new JCLanguage("fr");

            if (organisme.DateDebutOrganisme.HasValue && !actor.Start.HasValue)
                actor.Start = organisme.DateDebutOrganisme;

            if (organisme.DateFinOrganisme.HasValue && !actor.End.HasValue)
                actor.End = organisme.DateFinOrganisme;

            // ActorAndCorpo pairs the actor with the CorporationInfo that receives the other names
            // below.
            ActorAndCorpo aac = new ActorAndCorpo(actor);
            CorporationInfo corpoInfo = aac.Corpo;

            // NomOrganisme is stored as an other name using the "other_name_type" entry with value
            // 0, while NomLegal above becomes the main name.
            if (!string.IsNullOrEmpty(organisme.NomOrganisme))
            {
                OtherName otherName = new OtherName(context);
                otherName.Name = organisme.NomOrganisme;
                otherName.Corporation = corpoInfo;
                otherName.Type = Singleton<LocalizableStringManager>.Instance.GetLocalizableString("other_name_type", 0, context, true);

                corpoInfo.OtherNames.Add(otherName);
            }

            // Postal addresses are converted before physical ones, so a physical address whose
            // formatted text equals a postal one is dropped as a duplicate.
            if (organisme.ListeAdressePostale != null && organisme.ListeAdressePostale.Any()) 
            {
                // The type is found by the text "Correspondance (Autre)", then by the headquarters
                // system id, then by the lowest Id.
                LocalizableString type = GetAdresseType(context, "Correspondance (Autre)", MoralActorAddressSystemIds.Headquarters);

                foreach (var adresse in organisme.ListeAdressePostale)
                {
                    Address address = ConvertOrganismeAdresse(adresse, actor, type);
                    // Invalid addresses are skipped, and so are addresses whose formatted text is
                    // already present, ignoring case.
                    if (address.IsValid() && !actor.Addresses.Any(x => x.FormatedAddress.Equals(address.FormatedAddress, StringComparison.OrdinalIgnoreCase)))
                        actor.Addresses.Add(address);
                }
            }

            if (organisme.ListeAdressePhysique != null && organisme.ListeAdressePhysique.Any())
            {
                LocalizableString type = GetAdresseType(context, "Physique (Siège social)", MoralActorAddressSystemIds.Headquarters);

                foreach (var adresse in organisme.ListeAdressePhysique)
                {
                    Address address = ConvertOrganismeAdresse(adresse, actor, type);
                    if (address.IsValid() && !actor.Addresses.Any(x => x.FormatedAddress.Equals(address.FormatedAddress, StringComparison.OrdinalIgnoreCase)))
                        actor.Addresses.Add(address);
                }
            }

            // Phone and fax become two phones with different system types; an empty string adds
            // nothing.
            if (!string.IsNullOrEmpty(organisme.Telephone))
            {
                Phone telephone = new Phone(actor, context);
                // The raw text is passed to JCPhoneNumber with an empty second argument.
                telephone.Number = new JCPhoneNumber(organisme.Telephone, "");
                telephone.Type = Singleton<LocalizableStringManager>.Instance.GetLocalizableString("moral_phone_type", MoralPhoneSystemIds.Phone, context, true);

                actor.Phones.Add(telephone);
            }

            if (!string.IsNullOrEmpty(organisme.Fax))
            {
                Phone fax = new Phone(actor, context);
                fax.Number = new JCPhoneNumber(organisme.Fax, "");
                fax.Type = Singleton<LocalizableStringManager>.Instance.GetLocalizableString("moral_phone_type", MoralPhoneSystemIds.Fax, context, true);

                actor.Phones.Add(fax);
            }

            if (!string.IsNullOrEmpty(organisme.Courriel))
            {
                Email courriel = new Email(actor, context);
                courriel.Address = organisme.Courriel;
                courriel.Type = Singleton<LocalizableStringManager>.Instance.GetLocalizableString("moral_email_type", MoralActorEmailSystemIds.Office, context, true);

                actor.Emails.Add(courriel);
            }

            // Contacts that convert to null or fail IsValid are left out.
            if (organisme.ListeContactRessource != null && organisme.ListeContactRessource.Any())
            {
                foreach (var contact in organisme.ListeContactRessource)
                {
                    Contact ctc = ConvertOrganismeContact(contact, actor);

                    if (ctc != null && ctc.IsValid())
                    {
                        actor.Contacts.Add(ctc);
                    }
                }
            }

            // Municipalité reconnue bilingue
            string milDis = organisme.IndiceBillingue;

            // Si le champ est null, on ajoute une classification Vide
            if (string.IsNullOrEmpty(milDis))
            {
                // A missing bilingual indicator is stored as the item "Vide", so the
                // classification is still looked up or created.
                milDis = "Vide";
            }

            if (!string.IsNullOrEmpty(milDis))
            {
                // GetClassificationItem creates the item under the matched definition when it is
                // missing, but returns null when the definition itself is not found.
                ClassificationItem milDisItem = GetClassificationItem(context, "Municipalité reconnue bilingue", milDis);

                if (milDisItem != null)
                {
                    actor.Classifications.Add(new ClassificationItemLink(context) { ClassificationItem = milDisItem });
                }
            }

            // Code Mrc
            if (!string.IsNullOrEmpty(organisme.CodeGeographiqueMrc))
            {
                // Item names combine code and name, so code "A" and name "B" give the item "A -
                // B"; the same pattern is used for designation and region.
                ClassificationItem mrcItem = GetClassificationItem(context, "Code MRC", organisme.CodeGeographiqueMrc + " - " + organisme.NomOrganismeMrc);
                if (mrcItem != null)
                {
                    actor.Classifications.Add(new ClassificationItemLink(context) { ClassificationItem = mrcItem });
                }
            }

            // Designation
            if (!string.IsNullOrEmpty(organisme.DescriptionDesignation))
            {
                // The test is on the description, but the code is still prefixed; a null code
                // gives " - description".
                ClassificationItem desItem = GetClassificationItem(context, "Désignation", organisme.CodeNumeriqueDesignation + " - " + organisme.DescriptionDesignation);
                if (desItem != null)
                {
                    actor.Classifications.Add(new ClassificationItemLink(context) { ClassificationItem = desItem });
                }
            }

            // Region
            if (!string.IsNullOrEmpty(organisme.NomRegionAdministrative))
            {
                ClassificationItem regItem = GetClassificationItem(context, "Région", organisme.NoRegionAdministrative + " - " + organisme.NomRegionAdministrative);
                if (regItem != null)
                {
                    actor.Classifications.Add(new ClassificationItemLink(context) { ClassificationItem = regItem });
                }
            }

            // Code geographique
            if (!string.IsNullOrEmpty(organisme.CodeGeographique))
            {
                // The geographic code is stored as an id number, which GetOrganismeExistingActor
                // later searches by descriptor and value.
                IdNumberDescriptor codeDesc = GetCodeDescriptor(context);
                if (codeDesc != null)
                {
                    IdNumber codeGeo = new IdNumber(context);
                    codeGeo.Descriptor = codeDesc;
                    codeGeo.Value = organisme.CodeGeographique;
                    actor.IdNumbers.Add(codeGeo);
                }
            }

            // Sets Start and End from the record whenever it has them, overriding the earlier
            // conditional assignment.
            if (organisme.DateDebutOrganisme.HasValue)
            {
                actor.Start = organisme.DateDebutOrganisme;
            }

            if (organisme.DateFinOrganisme.HasValue)
            {
                actor.End = organisme.DateFinOrganisme;
            }

            List<string> notesValues = new List<string>();

            if (notesValues.Any())
            {
                Note note = new Note(context);
                note.Value = string.Join(Environment.NewLine, notesValues.ToArray());
                note.Date = DateTime.Today;
                actor.Notes.Add(note);
            }

            // The returned pair holds only unsaved objects, apart from any lookup data created
            // during the conversion.
            return aac;
        }



        /// <summary>
        /// Conevrti les données de l'api H33 en un contact DataObject
        /// </summary>
        public static Contact ConvertOrganismeContact(H33OrganismeContact oc, MoralActor organismeActor)
        {
            // Builds a new physical actor for every contact, without looking for an existing
            // person with the same name.
            Context context = organismeActor.Context;
            var pActor = new PhysicalActor(context);
            pActor.FirstName = oc.Prenom;
            pActor.LastName = oc.Nom;
            pActor.Language = new JCLanguage("fr");
            // Only "F" gives Female; any other value, including null or an empty string, gives
            // Male.
            pActor.Gender = oc.Sexe == "F" ? Gender.Female : Gender.Male;
            // Called after Gender is set, so the synchronised title follows the gender just
            // chosen.
            BTActor.SyncTitleWithGender(pActor, context);


            if (!string.IsNullOrEmpty(oc.Telephone))
            {
                Phone personPhone = new Phone(pActor, context);
                personPhone.Number = new JCPhoneNumber(oc.Telephone, "");
                personPhone.Type = Singleton<LocalizableStringManager>.Instance.GetLocalizableString("physical_phone_type", PhysicalPhoneSystemIds.Office, context, true);
                pActor.Phones.Add(personPhone);
            }

            if (!string.IsNullOrEmpty(oc.Courriel))
            {
                Email em = new Email(pActor, context);
                em.Address = oc.Courriel;
                em.Type = Singleton<LocalizableStringManager>.Instance.GetLocalizableString("physical_email_type", PhysicalActorEmailSystemIds.Office, context, true);
                pActor.Emails.Add(em);
            }

            // The contact links the new person to the organisation actor passed in, which does not
            // need to be saved yet.
            Contact contact = new Contact(pActor, organismeActor, organismeActor.Context);
            // The role comes from the position code, or from the description when the code is
            // unknown.
            contact.Role = GetContactRole(context, oc.CodePoste, oc.DescriptionPoste);

            // Dates are copied only when present, so UpdateOrganisme can treat null as no
            // information.
            if (oc.DateDebut.HasValue)
            {
                contact.Start = oc.DateDebut;
            }
            if (oc.DateFin.HasValue)
            {
                contact.End = oc.DateFin;
            }

            return contact;
        }

        /// <summary>
        /// Builds an unsaved North American address for the organisation, with Canada as country
        /// and the "QC" division.
        /// </summary>
        public static Address ConvertOrganismeAdresse(H33OrganismeAdresse oa, MoralActor organismeActor, LocalizableString type)
        {
            NorthAmericanAddress address = new NorthAmericanAddress(organismeActor, organismeActor.Context);
            CountryCollection countries = CountryCollection.Get(organismeActor.Context);
            // Country is null when no country with abbreviation "CA" exists, which also leaves
            // Division unset below.
            address.Country = countries.FirstOrDefault(x => x.Abbreviation == "CA");

            // Split adress str
            string[] adresseSplit = oa.Adresse.Split(' ');
            // The last space-separated word becomes the city; "12 rue Principale Ville" gives City
            // "Ville" and CivicAddress "12 rue Principale".
            string city = adresseSplit.Last();

            address.City = city;
            // Cutting the city's length from the end and trimming removes the city and the space
            // before it.
            address.CivicAddress = oa.Adresse.Substring(0, oa.Adresse.Length - city.Length).Trim();

            // The postal code is parsed as a Canadian code whatever the address text holds.
            address.PostalCode = new JCPostalCode(oa.CodePostal, "CA");

            if (address.Country != null)
                address.Division = address.Country.Divisions.FirstOrDefault(x => x.Abbreviation == "QC");

            address.Type = type;

            return address;
        }


        #region get dataObject


        /// <summary>
        /// Returns a "contact_role" string whose French value matches the role text, creating one
        /// when none does.
        /// </summary>
        private static LocalizableString GetContactRole(Context context, string code, string desc)
        {
            LocalizableString role = null;
            string roleSystemString = GetContactRoleString(code, desc);

            if (!string.IsNullOrEmpty(roleSystemString))
            {
                LocalizableStringList roleList = Singleton<LocalizableStringManager>.Instance.GetStringList("contact_role", context);

                // The match is made on the "fr" value only, ignoring case.
                role = roleList.FirstOrDefault(x => roleSystemString.Equals(x["fr"], StringComparison.OrdinalIgnoreCase));

                if (role == null)
                {
                    role = Singleton<LocalizableStringManager>.Instance.GetOrCreateLS("contact_role", roleSystemString, roleSystemString, context, false, 0, false, StringComparison.InvariantCultureIgnoreCase);
                    // The cached list is reset after creating a role so the next call finds the
                    // new entry instead of creating it again.
                    Singleton<LocalizableStringManager>.Instance.ResetStringList("contact_role", context);
                }
            }

            return role;
        }

        /// <summary>
        /// Tries three matches in order and returns the first found: the text, then the system id,
        /// then the type with the lowest Id.
        /// </summary>
        private static LocalizableString GetAdresseType(Context context, string typeStr, int systemId)
        {
            //Locate type with system Id
            LocalizableStringList addrTypes = Singleton<LocalizableStringManager>.Instance.GetStringList("moral_address_type", context);

            if (addrTypes != null)
            {
                LocalizableString type = null;

                // An empty text skips the text match, and a negative system id skips the second
                // step.
                if (!string.IsNullOrEmpty(typeStr))
                {
                    type = addrTypes.FirstOrDefault(x => x.ContainsValue(typeStr, false));
                    if (type != null)
                        return type;
                }

                if (systemId >= 0)
                {
                    type = addrTypes.FirstOrDefault(x => x.SystemId == systemId);
                    if (type != null)
                        return type;
                }

                // Falls back to the lowest Id, so any non-empty type list yields a type even when
                // nothing matched.
                return addrTypes.OrderBy(x => x.Id).FirstOrDefault();
            }

            // Null only when the "moral_address_type" list itself could not be obtained.
            return null;
        }

        #region Consts


        /// <summary>
        /// Maps a fixed set of position codes to French titles; the A and B codes give the two
        /// forms of each title.
        /// </summary>
        private static string GetContactRoleString(string code, string desc)
        {
            switch (code)
            {
                case "000A":
                    return "Maire";
                case "000B":
                    return "Mairesse";

                case "000C":
                    return "Administrateur";
                case "000D":
                    return "Administratrice";

                case "114A":
                    return "Préfet";
                case "114B":
                    return "Préfète";

                case "205A":
                    return "Secrétaire-trésorier";
                case "205B":
                    return "Secrétaire-trésorière";

                case "209A":
                    return "Directeur général";
                case "209B":
                    return "Directrice générale";

                default:
                    // Unknown codes, including null, return the supplied description, or "Autre"
                    // when it is empty; so the result is never empty.
                    return string.IsNullOrEmpty(desc) ? "Autre" : desc;
            }
        }

        #endregion


        /// <summary>
        /// Gets or creates the id number descriptor with the H33 code system id for MoralActor;
        /// both the conversion and the actor lookup depend on it.
        /// </summary>
        private static IdNumberDescriptor GetCodeDescriptor(Context context)
        {
            int classId = ClassIds.Get(typeof(MoralActor));
            IdNumberDescriptor desc = BTIdNumber.GetIdNumberDescriptor(classId, MoralActorIdNumbersSystemIds.H33CodeNumber, context);
            if (desc == null)
            {
                // The label "Code géographique" is used for both French and English.
                Dictionary<string, string> names = new Dictionary<string, string>()
                        {
                            {"fr", "Code géographique"},
                            {"en", "Code géographique"},
                        };

                desc = new IdNumberDescriptor(context);
                desc.ObjectClassId = classId;
                desc.Description = Singleton<LocalizableStringManager>.Instance.CreateLocalisableString("id_number_type", names, context);
                desc.IsActive = true;
                desc.SystemId = MoralActorIdNumbersSystemIds.H33CodeNumber;
                desc.Save();

                // Removes the cached descriptor collection for the class so later lookups see the
                // new descriptor.
                IdNumberDescriptorCollection.RemoveInCache(classId, context);
            }

            return desc;
        }

        /// <summary>
        /// Returns null when either argument is empty or no definition matches; a missing item
        /// under a found definition is created and saved.
        /// </summary>
        private static ClassificationItem GetClassificationItem(Context context, string def, string item)
        {
            if (string.IsNullOrEmpty(def) || string.IsNullOrEmpty(item))
                return null;

            ClassificationItem itm = null;
            // Only classification definitions of MoralActor are searched.
            var classDeflist = BTClassification.GetClassificationDef(context, typeof(MoralActor));
            if (classDeflist != null && classDeflist.Any())
            {
                // Try to match with def name
                ClassificationDef classDef = classDeflist.FirstOrDefault(x => x.Name.ContainsValue(def, false));

                // A second pass strips diacritics from the search text, so "Désignation" is also
                // tried as "Designation".
                if (classDef == null)
                {
                    // Try to match without diatrics
                    string sansAccent = def.RemoveDiatrics();
                    classDef = classDeflist.FirstOrDefault(x => x.Name.ContainsValue(sansAccent, false));
                }

                // LoadAllItems is set before the search so an existing item is found instead of a
                // duplicate being created.
                if (classDef != null)
                {
                    // On charge toutes les itms pour la classDef pour trouver la bonne et sinon pour faire les ajouts
                    classDef.LoadAllItems = true;
                    itm = BTClassification.GetClassificationItemByName(classDef, item, true);
                    if (itm == null)
                    {

                        // Ajout d'une item de classification si non trouvée
                        Dictionary<string, string> nomItm = new Dictionary<string, string>()
                        {
                            { "fr", item },
                            { "en", item }
                        };

                        // The new item uses the same name in French and English.
                        itm = BTClassification.CreateClassificationItem(classDef, nomItm, context);

                        // The item is saved at once so it has an identity before an unsaved actor
                        // is linked to it.
                        itm.Save();
                    }
                }
            }

            // Null when the definition was not found; the callers then skip that classification.
            return itm;
        }
        #endregion
    }
}
