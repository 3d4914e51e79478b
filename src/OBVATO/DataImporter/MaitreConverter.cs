/*
 * Converts records read from the Maître source (contacts, lawyers, clients and case files) into
 * OBVATO actors, client records and matters, building their addresses, phones, emails, notes and
 * classification links along the way. Each conversion caches its result in a dictionary keyed by
 * the source ID, so converting the same record twice returns the same object, and later
 * conversions find earlier ones through these caches. Contacts and lawyers must therefore be
 * converted before clients, and clients before matters: ConvertClient builds nothing unless the
 * contact is cached, and ConvertMatter only links a client, responsible lawyer or intervening
 * contacts already in the caches. The country list, the main office ID and created classification
 * items are loaded or created lazily and reused for the life of the converter.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Utilities;
using OBVATO.Core.Types;
using OBVATO.Core.ModelProviders;
using OBVATO.Classes;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Logging;

namespace OBVATO.DataImporter
{
    /// <summary>
    /// Holds per-import state: the Context used to create every business object, the source-ID
    /// caches, the lazily loaded country list and office ID, and the classification item cache. The
    /// caches only span one instance, so records converted through different instances are not
    /// linked to each other.
    /// </summary>
    public class MaitreConverter
    {
        /// <summary>
        /// Placeholder written into a first or last name when the source gives none, and used as
        /// the first name when a lawyer's name cannot be split.
        /// </summary>
        private const string c_DataND = "Z-ND";
        /// <summary>
        /// French name of the classification definition that tags every converted contact and
        /// lawyer with its source kind ("Contact" or "Avocat"); it is matched against the
        /// definition's "fr" name and created if absent.
        /// </summary>
        private const string c_ClassificationActorData = "Source (Maître)";
        /// <summary>
        /// French name of the classification definition whose items are the trimmed law-type
        /// strings of converted matters.
        /// </summary>
        private const string c_ClassificationMatterDroit = "Type de droit (Maître)";
        private const string c_UserRoleName = "Melnefen";
        private const bool c_ImportClosedMatter = false;

        private DateTime c_ImportClosedMatterCutoff = new DateTime(2011, 01, 01);

        /// <summary>
        /// Cached main office ID; 0 means not yet resolved, and the InfoBurreauId getter fills it
        /// on first read.
        /// </summary>
        private int m_InfoBurreauId = 0;

        /// <summary>
        /// Loaded on first access to Countries and then reused by every country and division
        /// lookup.
        /// </summary>
        private CountryCollection m_Countries;
        /// <summary>
        /// Contacts already converted, keyed by source contact ID; read by ConvertClient to find a
        /// client's actor and by ConvertMatter for matter contacts.
        /// </summary>
        private Dictionary<int, OBVATO.Core.DataObjects.Actor> ContactDictionary = new Dictionary<int, OBVATO.Core.DataObjects.Actor>();
        /// <summary>
        /// Lawyers already converted, keyed by source lawyer ID; ConvertClient and ConvertMatter
        /// use it to resolve responsible lawyers.
        /// </summary>
        private Dictionary<int, OBVATO.Core.DataObjects.Actor> AvocatDictionary = new Dictionary<int, OBVATO.Core.DataObjects.Actor>();
        /// <summary>
        /// Client records already built, keyed by source client ID; ConvertMatter resolves a
        /// matter's client through it.
        /// </summary>
        private Dictionary<int, OBVATO.Core.DataObjects.ClientBO> ClientDictionary = new Dictionary<int, OBVATO.Core.DataObjects.ClientBO>();

        /// <summary>
        /// Classification items created by GetClassification, keyed as definition name, underscore,
        /// item value, for example "Type de droit (Maître)_CORPORATE".
        /// </summary>
        private Dictionary<string, ClassificationItem> m_ItemDefs = new Dictionary<string, ClassificationItem>();

        /// <summary>
        /// Guards m_ItemDefs and the find-or-create sequence in GetClassification so two concurrent
        /// callers cannot both create the same item.
        /// </summary>
        private object clasificationLock = new object();

        /// <summary>
        /// Constructeur
        /// </summary>
        public MaitreConverter(OBVATO.Core.DataObjects.Context context)
        {
            // Context must be set before Countries is read, because the country collection is
            // built from it.
            Context = context;
            // Reading Countries here loads the country list at construction instead of during the
            // first address lookup.
            if (Countries == null)
            {
                throw new Exception("Could Not read Countries");
            }
        }

        /// <summary>
        /// Contexte
        /// </summary>
        public Context Context { get; set; }


        protected string MappingName
        {
            get { return "MaitreImport"; }
        }


        /// <summary>
        /// Convertit un contact au format ispun
        /// </summary>
        public List<Actor> ConvertActor(List<MaitreContact> contacts)
        {
            // A null list gives null rather than an empty list; each element goes through the
            // single-contact overload, so repeated IDs yield the same cached actor and null
            // elements yield null entries.
            if (contacts != null)
            {
                return contacts.Select(x => ConvertActor(x)).ToList();
            }
            return null;
        }


        /// <summary>
        /// Convertit un contact au format IDispun
        /// </summary>
        public Actor ConvertActor(MaitreContact contact)
        {
            // Stays null when contact is null, which is then what the method returns.
            Actor actor = null;
            if (contact != null)
            {
                // A cache hit returns the earlier actor unchanged, without re-reading the
                // contact's addresses, phones or emails.
                if (!ContactDictionary.TryGetValue(contact.ID, out actor))
                {
                    // IsCompany equal to 1 makes a moral actor named after CompanyName; every
                    // other value produces a physical actor.
                    if (contact.IsCompany == 1)
                    {
                        actor = new MoralActor(Context, ActorType.Moral)
                        {
                            Name = contact.CompanyName,
                        };
                    }
                    else
                    {
                        var physicalActor = new PhysicalActor(Context);
                        // The contact's own name fields are overwritten here, so the placeholder
                        // and the folded middle name remain in the source object after the call.
                        if (string.IsNullOrWhiteSpace(contact.FirstName))
                        {
                            contact.FirstName = c_DataND;
                        }
                        if (!string.IsNullOrWhiteSpace(contact.MiddleName))
                        {
                            // The middle name is folded into the first name: an empty first name
                            // with middle name "B" gives "Z-ND B".
                            contact.FirstName = contact.FirstName + " " + contact.MiddleName;
                        }
                        if (string.IsNullOrWhiteSpace(contact.LastName))
                        {
                            contact.LastName = c_DataND;
                        }
                        physicalActor.FirstName = contact.FirstName.Trim();
                        physicalActor.LastName = contact.LastName.Trim();
                        // Only 5501 gives Male; any other value, including an unset one, gives
                        // Female.
                        if (contact.pMMGenderID == 5501)
                        {
                            physicalActor.Gender = Gender.Male;
                        }
                        else
                        {
                            physicalActor.Gender = Gender.Female;
                        }

                        // Mister is the default kept when prefixID is outside 1 to 6; values 3 and
                        // 4 both map to Madame.
                        var titleSysId = PhysicalActorTitleSystemIds.Mister;
                        switch (contact.prefixID)
                        {
                            case 1:
                                titleSysId = PhysicalActorTitleSystemIds.Doctor;
                                break;
                            case 2:
                                titleSysId = PhysicalActorTitleSystemIds.Doctore;
                                break;
                            case 3:
                                titleSysId = PhysicalActorTitleSystemIds.Madame;
                                break;
                            case 4:
                                titleSysId = PhysicalActorTitleSystemIds.Madame;
                                break;
                            case 5:
                                titleSysId = PhysicalActorTitleSystemIds.Maitre;
                                break;
                            case 6:
                                titleSysId = PhysicalActorTitleSystemIds.Mister;
                                break;
                        }
                        // The title is fetched by system ID as a localizable string from the
                        // "physical_actor_title" list.
                        physicalActor.Title = Singleton<LocalizableStringManager>.Instance.GetLocalizableString("physical_actor_title", titleSysId, Context, true);

                        actor = physicalActor;
                    }




                    // Each source address is tried first as a North American address and otherwise
                    // falls back to an international one, so every address ends as one stored
                    // address or a logged error.
                    foreach (var address in contact.Addresses)
                    {
                        // ok becomes true only when the North American address is actually added;
                        // any earlier exit leaves it false and sends the address to the fallback
                        // below.
                        var ok = false;
                        //https://www.ibm.com/docs/en/cmofsp/7.7.1?topic=locales-country-code
                        var country = GetCountry(address.Country);
                        if (country != null)
                        {
                            // The North American form is only attempted for CA or US with city,
                            // region and street all present; otherwise the address goes straight
                            // to the international fallback.
                            if ((country.Abbreviation == "CA" || country.Abbreviation == "US")
                                && !string.IsNullOrEmpty(address.City)
                                && !string.IsNullOrEmpty(address.Region)
                                && !string.IsNullOrEmpty(address.Street))
                            {
                                //address wit all required Field ?
                                var actorAddress = new NorthAmericanAddress(actor, Context)
                                {
                                    CivicAddress = address.Street,
                                    City = address.City,
                                    Country = country,
                                    Division = GetDivision(actor, address.Region, country)
                                };

                                // A region matching no division of the country leaves Division
                                // null (GetDivision logs it), and the address then falls back to
                                // international.
                                if (actorAddress.Division != null)
                                {
                                    // A blank postal code also sends the address to the fallback,
                                    // since ok stays false.
                                    if (!string.IsNullOrWhiteSpace(address.PostalCode)) {
                                        actorAddress.PostalCode = new JCPostalCode(address.PostalCode, actorAddress.Country.Abbreviation);
                                        actorAddress.Type = MapAddressType(actor, address.pMMAddressTypeID);
                                        // An invalid postal code is logged here, and the same
                                        // address is then still stored through the international
                                        // fallback.
                                        if (!actorAddress.PostalCode.IsValid())
                                        {
                                            LogError(address.ID + " - Invalid North America Postal Code : " + address.PostalCode + " - " + address.Country);
                                        }
                                        else if (actorAddress.IsValid())
                                        {
                                            actor.Addresses.Add(actorAddress);
                                            ok = true;
                                        }
                                        else
                                        {
                                            LogError(address.ID + " - Invalid North America Address : " + actorAddress.Error);
                                        }
                                    }
                                }
                            }
                        }
                        // Fallback path, also reached for countries other than CA and US and for
                        // unmatched countries.
                        if (!ok)
                        {
                            if (country == null)
                            {
                                // An unrecognised country defaults to Canada; if "CA" itself is
                                // not found, country stays null.
                                country = GetCountry("CA");
                            }
                            var internAddr = new InternationalAddress(actor, Context);
                            // Street, "city, region" and postal code are packed into the single
                            // first line, one part per line.
                            internAddr.FirstLine = FormatInternationalAdresse(address.Street, address.City, address.Region, address.PostalCode);
                            internAddr.Country = country;
                            internAddr.Type = MapAddressType(actor, address.pMMAddressTypeID);
                            if (internAddr.IsValid())
                            {
                                actor.Addresses.Add(internAddr);
                            }
                            else
                            {
                                LogError(address.ID + " - Invalid Internationnal Address : " + internAddr.Error);
                            }
                        }
                    }

                    // Numbers are trimmed of whitespace and of leading or trailing dots and commas
                    // before the emptiness test, so a lone "." is skipped without logging; the
                    // trimmed value is written back to the source object.
                    foreach(var p in contact.Phones)
                    {
                        p.PhoneNumber = p.PhoneNumber.Trim().Trim(new char[] { '.', ',' });

                        if(!string.IsNullOrEmpty(p.PhoneNumber)) { 
                            var phone = new Phone(actor, Context);
                            phone.Type = MapPhoneType(actor, p.pMMPhoneTypeID);

                            if (!string.IsNullOrEmpty(p.Extension))
                            {
                                // The extension is appended after a '#', so number N with
                                // extension 12 becomes "N#12", and the source object keeps this
                                // combined value.
                                p.PhoneNumber = p.PhoneNumber + "#" + p.Extension;
                            }

                            // The area code is passed to the phone number parser separately from
                            // the number.
                            phone.Number = new JCPhoneNumber(p.PhoneNumber, p.AreaCode);

                            if (phone.IsValid())
                            {
                                actor.Phones.Add(phone);
                            }
                            else
                            {
                                LogError(p.ID + " - Invalid Phone : " + phone.Error+" - "+ p.PhoneNumber);
                            }
                        }
                    }

                    foreach(var email in contact.Emails)
                    {
                        // Blank email entries are skipped without logging; non-blank but invalid
                        // ones are logged and dropped.
                        if (!string.IsNullOrWhiteSpace(email.Email))
                        {
                            var emailObj = new Email(actor, Context);
                            emailObj.Type = MapEmailType(actor, email.pMMEmailTypeID);
                            emailObj.Address = email.Email;
                            if (emailObj.IsValid())
                            {
                                actor.Emails.Add(emailObj);
                            }
                            else
                            {
                                LogError(email.ID + " - Invalid Email : " + emailObj.Error + " - " + emailObj.Address);
                            }
                        }
                    }

                    // Every newly built contact actor gets a note holding its source ID, dated
                    // today, so the converted actor can be traced back to its source record.
                    var maitreNote = new Core.DataObjects.Note(Context)
                    {
                        Value = "ID Contact Maitre = " + contact.ID,
                        Date = DateTime.Today
                    };

                    actor.Notes.Add(maitreNote);

                    // Comments and web site each become their own dated note when non-empty.
                    if (!string.IsNullOrEmpty(contact.Comments))
                    {
                        var noteObj = new Core.DataObjects.Note(Context)
                        {
                            Value = contact.Comments,
                            Date = DateTime.Today
                        };
                        actor.Notes.Add(noteObj);
                    }
                    if (!string.IsNullOrEmpty(contact.WebSite))
                    {
                        var noteObj = new Core.DataObjects.Note(Context)
                        {
                            Value = contact.WebSite,
                            Date = DateTime.Today
                        };
                        actor.Notes.Add(noteObj);
                    }

                    // Language defaults to French; any pMMLanguageID other than 7101 switches it
                    // to English.
                    JCLanguage lang = new JCLanguage("fr");
                    if (contact.pMMLanguageID != 7101)
                    {
                        lang = new JCLanguage("en");
                    }
                    actor.Language = lang;

                    // IsDeceased equal to 1 sets End to today's date.
                    if (contact.IsDeceased == 1)
                    {
                        actor.End = DateTime.Today;
                    }

                    // A null link, meaning no classification item was obtained, is skipped rather
                    // than added.
                    var clasif = GetClassification(c_ClassificationActorData, "Contact", actor);
                    if (clasif != null)
                    {
                        actor.Classifications.Add(clasif);
                    }

                    // Caching comes last, so an exception earlier in the conversion leaves the
                    // contact uncached and it is rebuilt on the next call.
                    ContactDictionary[contact.ID] = actor;
                }
            }
            return actor;
        }

        /// <summary>
        /// Convertit un contact au format IDispun
        /// </summary>
        public Actor ConvertActor(MaitreAvocat avocat)
        {
            // Unlike the contact overload, avocat is dereferenced at once, so the caller must not
            // pass null.
            Actor actor;
            if (!AvocatDictionary.TryGetValue(avocat.ID, out actor))
            {
                var physicalActor = new PhysicalActor(Context);

                string first;
                string last;
                // Nom is split into first and last names by the comma and space rules of
                // TrySplitName.
                TrySplitName(avocat.Nom, out first, out last);

                physicalActor.FirstName = first;
                physicalActor.LastName = last;
                // Every lawyer is created as male, with Mister as title unless the bar-date test
                // below upgrades it.
                physicalActor.Gender = Gender.Male;

                var titleSysId = PhysicalActorTitleSystemIds.Mister;
                actor = physicalActor;

                // Telephone is trimmed in the source object as well; no area code is given to the
                // parser and the phone type is always Office.
                avocat.Telephone = avocat.Telephone.Trim().Trim(new char[] { '.', ',' });
                if (!string.IsNullOrEmpty(avocat.Telephone))
                {
                    var phone = new Phone(actor, Context);
                    phone.Type = Singleton<LocalizableStringManager>.Instance.GetLocalizableString("physical_phone_type", PhysicalPhoneSystemIds.Office, Context, true);
                    phone.Number = new JCPhoneNumber(avocat.Telephone, "");

                    if (phone.IsValid())
                    {
                        actor.Phones.Add(phone);
                    }
                    else
                    {
                        LogError(avocat.ID + " - Invalid Avocat Phone : " + phone.Error + " - " + phone.Number);
                    }
                }

                if (!string.IsNullOrEmpty(avocat.AdresseEmail))
                {
                    var email = new Email(actor, Context);
                    email.Type = Singleton<LocalizableStringManager>.Instance.GetLocalizableString("physical_email_type", PhysicalActorEmailSystemIds.Office, Context, true);
                    email.Address = avocat.AdresseEmail;

                    if (email.IsValid())
                    {
                        actor.Emails.Add(email);
                    }
                    else
                    {
                        LogError(avocat.ID + " - Invalid Avocat Email : " + email.Error + " - " + email.Address);
                    }
                }


                // isMaitre is set only by a bar admission date; the lawyer type alone adds a note
                // but changes neither the title nor the properties.
                bool isMaitre = false;
                if (avocat.TypeAvo != null)
                {
                    var noteObj = new Core.DataObjects.Note(Context)
                    {
                        Value = "Type d'avocat : " + avocat.TypeAvo.Code + " - " + avocat.TypeAvo.Descr,
                        Date = DateTime.Today
                    };
                    actor.Notes.Add(noteObj);
                }

                if (avocat.DateBarreau.HasValue)
                {
                    var noteObj = new Core.DataObjects.Note(Context)
                    {
                        Value = "Date barreau : " + avocat.DateBarreau.Value.ToShortDateString(),
                        Date = DateTime.Today
                    };
                    actor.Notes.Add(noteObj);

                    isMaitre = true;
                }
                if (isMaitre)
                {
                    titleSysId = PhysicalActorTitleSystemIds.Maitre;

                    // The Lawyer property is added only when none with that system ID is present,
                    // so the actor never carries two.
                    var prop = actor.Properties.FirstOrDefault(x => ((BusinessObjectProperty)x).Definition.SystemId == OBVATO.Classes.ActorPropIds.Lawyer);
                    if (prop == null)
                    {
                        // The property definition is loaded by system ID together with the actor's
                        // class ID, since the criteria select a definition for that object class.
                        var propddef = new BusinessObjectPropertyDef(actor.Context);
                        var propCrit = new Criteria();
                        propCrit.Add(new Criterion(OBVATO.Core.DataObjects.BusinessEntity.BusinessObjectPropertyDef, OBVATO.Core.DataObjects.BusinessObjectPropertyDefAttributes.SystemId, OBVATO.Classes.ActorPropIds.Lawyer), Criteria.LogicalOperartors.And);
                        propCrit.Add(new Criterion(OBVATO.Core.DataObjects.BusinessEntity.BusinessObjectPropertyDef, OBVATO.Core.DataObjects.BusinessObjectPropertyDefAttributes.ObjectClassId, actor.ClassId), Criteria.LogicalOperartors.And);
                        propddef.Load(propCrit);

                        actor.Properties.Add(new BusinessObjectProperty(propddef, actor.Context) { BoolValue = true });
                    }
                }

                // The title is looked up after the bar-date test so that the upgraded system ID is
                // the one used.
                physicalActor.Title = Singleton<LocalizableStringManager>.Instance.GetLocalizableString("physical_actor_title", titleSysId, Context, true);


               
                // Lawyers are always French-language, unlike contacts whose language comes from
                // the source.
                JCLanguage lang = new JCLanguage("fr");
                actor.Language = lang;


                // Tagged with the same source classification as contacts but with item value
                // "Avocat".
                var clasif = GetClassification(c_ClassificationActorData, "Avocat", actor);
                if (clasif != null)
                {
                    actor.Classifications.Add(clasif);
                }

                // Cached by lawyer ID, the key that ConvertClient and ConvertMatter use for
                // responsible lawyers.
                AvocatDictionary[avocat.ID] = actor;
            }
            return actor;
        }

        /// <summary>
        /// Convertit un client
        /// </summary>
        public OBVATO.Core.DataObjects.ClientBO ConvertClient(MaitreClient client)
        {
            // Returns null, without caching, when the client's contact is absent or not yet
            // converted; a later call for the same client retries the lookup.
            OBVATO.Core.DataObjects.ClientBO clientBO = null;
            if (!ClientDictionary.TryGetValue(client.ID, out clientBO))
            {
                OBVATO.Core.DataObjects.Actor actor = null;
                // A contact ID of 0 or below means no linked contact, so no client record is
                // built.
                if (client.ClientContactID > 0)
                {
                    if (ContactDictionary.TryGetValue(client.ClientContactID, out actor))
                    {
                        if (actor != null)
                        {
                            // The client record is obtained from the contact's actor, so a client
                            // shares the actor of its contact.
                            clientBO = BTActor.GetClientBO(actor, true);
                            // The code is trimmed because it becomes the prefix of matter numbers
                            // in ConvertMatter.
                            clientBO.Number = client.Code.Trim();

                            OBVATO.Core.DataObjects.Actor avocat;
                            // The responsible lawyer is looked up with the client's responsible
                            // lawyer ID as the key into the lawyer cache.
                            if (AvocatDictionary.TryGetValue(client.AvocatResponsableID, out avocat))
                            {
                                if (avocat != null)
                                {
                                    // A missing or null lawyer leaves Responsible as GetClientBO
                                    // returned it.
                                    clientBO.Responsible = avocat;
                                }
                            }
                            // Only clients that were actually built are cached.
                            ClientDictionary[client.ID] = clientBO;
                        }
                    }
                }
            }
            return clientBO;
        }


        /// <summary>
        /// Convertit un matter MD
        /// </summary>
        public Matter ConvertMatter(MaitreDossier md)
        {
            Matter matter = null;
            // TypeDroitString is trimmed in place, so the comparisons, the note and the
            // classification value below all use the trimmed form.
            md.TypeDroitString = md.TypeDroitString.Trim();
                // Type 7 is kept for any law type outside the two lists, including an empty
                // string; the comparisons are exact and case-sensitive.
                int type = 7;
                if(md.TypeDroitString == "ESTATES" ||
                    md.TypeDroitString == "CIVIL LITIGATION" ||
                    md.TypeDroitString == "REAL ESTATE" ||
                    md.TypeDroitString == "TAX LITIGATION" ||
                    md.TypeDroitString == "WILLS")
                {
                    type = 1; //Litige
                }

                else if (md.TypeDroitString == "CLIENT CORPORATIF" ||
                    md.TypeDroitString == "CORPORATE" ||
                    md.TypeDroitString == "GENERAL COMMERCIAL" ||
                    md.TypeDroitString == "SECURITIES" ||
                    md.TypeDroitString == "TRADE MARKS" ||
                    md.TypeDroitString == "TAX (NON-LITIGATION)")
                {
                    type = 5; //Institution
                }
                // The matter object is created by BTMatter.CreateMatter from the chosen type
                // number.
                matter = BTMatter.CreateMatter(type, Context);

            matter.Description = md.Descr;
            // Provisional number from source client ID and trimmed code, for example client 42
            // with code " 007 " gives "42-007"; it is replaced below when the client is known.
            matter.Number = md.ClientID.ToString() + "-" + md.Code.Trim();

            // Reading InfoBurreauId may create the main office while the first matter is
            // converted.
            matter.InfoBureauId = InfoBurreauId;

            // Source fields with no matching matter field are kept together as one labelled note,
            // one field per line.
            var maNoteString = "Type de droit : " + md.TypeDroitString;
            maNoteString = maNoteString + System.Environment.NewLine + "Type de dossier : " + md.TypeDossierString;
            maNoteString = maNoteString + System.Environment.NewLine + "Commentaire : " + md.Commentaire;
            maNoteString = maNoteString + System.Environment.NewLine + "Commentaire Facture : " + md.CommentaireFact;
            maNoteString = maNoteString + System.Environment.NewLine + "Prescription : " + md.DatePrescription.ToString();
            maNoteString = maNoteString + System.Environment.NewLine + "NoCour : " + md.NumeroCour;


            var maNote = new Core.DataObjects.Note(Context)
            {
                Value = maNoteString,
                Date = DateTime.Today
            };
            matter.Notes.Add(maNote);

            /*
             * quand langue =0 Then : langue matter = Francais
                when langue = 1 then langue matter = Anglais
             * 
             */
            JCLanguage lang = null;
            // Langue 0 is French and 1 English; any other value leaves lang null so the client's
            // language can fill it below.
            if (md.Langue == 0)
            {
                lang = new JCLanguage("fr");
            }
            else if (md.Langue == 1)
            {
                lang = new JCLanguage("en");
            }

            // Open and close dates are copied only when present, leaving the matter's own values
            // otherwise.
            if (md.DateOuverture.HasValue)
            {
                matter.Start = md.DateOuverture;
            }
            if (md.DateFermeture.HasValue)
            {
                matter.End = md.DateFermeture;
            }

            OBVATO.Core.DataObjects.ClientBO clientBO = null;
            OBVATO.Core.DataObjects.ClassificationItemLink clasif;

            // The client is found by source client ID in the cache filled by ConvertClient, so a
            // matter whose client was never converted gets no client intervenor and keeps the
            // provisional number.
            if (ClientDictionary.TryGetValue(md.ClientID, out clientBO))
            {
                if (clientBO != null)
                {
                    var clientActor2 = clientBO.Actor;

                    if (lang == null)
                    {
                        lang = clientActor2.Language;
                    }
                    if (clientBO != null)
                    {
                        // With a known client the number becomes client number plus code, for
                        // example client number "C12" and code "007" give "C12-007".
                        matter.Number = clientBO.Number.Trim() + "-" + md.Code.Trim();
                    }

                    // Once the client is found, its actor is added in the Client role and then
                    // once more in a second role picked below.
                    BTMatter.AddIntervenor(matter, clientActor2, IntervenorRoleSystemIds.Client);
                    //x == 1 Is litige?
                    if (type == 1)
                    {
                        // Only type 1 matters use DemandeurDefendeur: 0 adds Plaintiff, 1
                        // Defendant, and anything else plain Intervenor.
                        if (md.DemandeurDefendeur == 0)
                        {
                            BTMatter.AddIntervenor(matter, clientActor2, IntervenorRoleSystemIds.Plaintiff);
                        }
                        else if (md.DemandeurDefendeur == 1)
                        {
                            BTMatter.AddIntervenor(matter, clientActor2, IntervenorRoleSystemIds.Defendant);
                        }
                        else
                        {
                            BTMatter.AddIntervenor(matter, clientActor2, IntervenorRoleSystemIds.Intervenor);
                        }
                    }
                    else
                    {
                        BTMatter.AddIntervenor(matter, clientActor2, IntervenorRoleSystemIds.Intervenor);
                    }
                }
            }

            OBVATO.Core.DataObjects.Actor avocat;
            // The responsible lawyer comes from the lawyer cache, so lawyers must be converted
            // before matters.
            if (AvocatDictionary.TryGetValue(md.AvocatResponsableID, out avocat))
            {
                if (avocat != null)
                {
                    BTMatter.AddIntervenor(matter, avocat, IntervenorRoleSystemIds.MatterResponsible);
                }
            }

            // Only intervenors with role type 8000 are linked, each as a plain Intervenor;
            // contacts not yet converted are skipped without logging.
            foreach (var contact in md.Intervenors)
            {
                OBVATO.Core.DataObjects.Actor contactActor = null;
                //8000 - MATTER CONTACT
                if (contact.RoleTypeID == 8000)
                {
                    if (ContactDictionary.TryGetValue(contact.ContactID, out contactActor))
                    {
                        if (contactActor != null)
                        {
                            BTMatter.AddIntervenor(matter, contactActor, IntervenorRoleSystemIds.Intervenor);
                        }
                    }
                }
            }

            // Language is set after the client lookup so a client-derived language can replace an
            // unknown Langue; with no client found it may stay null.
            matter.Language = lang;


            // The classification value is the trimmed law type, so each distinct law type becomes
            // its own item under the law-type definition.
            clasif = GetClassification(c_ClassificationMatterDroit, md.TypeDroitString, matter);
            if (clasif != null)
            {
                matter.Classifications.Add(clasif);
            }

            return matter;


        }



        /// <summary>
        /// Get or adds a classification 
        /// </summary>
        private ClassificationItemLink GetClassification(string defName, string itemValue, BusinessObject bo)
        {
            // Finds or creates the classification definition named defName and its item valued
            // itemValue, then returns a new, unsaved link to that item for bo's class, which the
            // caller adds to bo; returns null if no item was obtained.
            ClassificationDef classifDef = null;
            ClassificationItem classifItem = null;
            lock (clasificationLock)
            {
                //dictionnaire par defName
                var key = defName + "_" + itemValue;
                if (!m_ItemDefs.TryGetValue(key, out classifItem))
                {
                    // Definitions are matched on their French name only, among those returned for
                    // bo's runtime type.
                    foreach (ClassificationDef cd in BTClassification.GetClassificationDef(Context, bo.GetType()))
                    {
                        if (cd.Name["fr"] == defName)
                        {
                            classifDef = cd;
                            break;
                        }
                    }

                    if (classifDef == null)
                    {
                        int[] applyTo = null;
                        // A missing definition is created for both actor classes or for the three
                        // matter classes, so one definition serves every kind of actor or every
                        // kind of matter.
                        if (bo is Actor)
                        {
                            applyTo = new int[] { ClassIds.Get(typeof(PhysicalActor)), ClassIds.Get(typeof(MoralActor)) };
                        }
                        else
                        {
                            applyTo = new int[] { ClassIds.Get(typeof(Matter)), ClassIds.Get(typeof(DevMatter)), ClassIds.Get(typeof(CorporateBookMatter)) };
                        }
                        classifDef = BTClassification.CreateClassificationDef(defName, 0, applyTo, Context);
                    }
                    if (classifDef != null)
                    {
                        // Items are matched on their French value, exactly and case-sensitively.
                        classifItem = BTClassification.Find(classifDef, x => x.Value["fr"] == itemValue);
                    }
                    if (classifItem == null)
                    {
                        classifItem = new ClassificationItem(Context);
                        // New items get system ID 0, are selectable and active, and are saved at
                        // once so their Id can be put into the link.
                        classifItem.SystemId = 0;
                        classifItem.ClassificationDefId = classifDef.Id;
                        classifItem.Value = Singleton<LocalizableStringManager>.Instance.CreateLocalisableString("classification_item_value", itemValue, null, Context, false, 0, 0);
                        classifItem.IsSelectable = true;
                        classifItem.IsActive = true;

                        classifDef.Items.Add(classifItem);
                        classifItem.Save();

                        m_ItemDefs[key] = classifItem;
                    }
                }
            }

            // The link sets only the item ID and bo's class ID.
            if (classifItem != null)
            {
                ClassificationItemLink clasif = new ClassificationItemLink(Context);
                clasif.ClassificationItemId = classifItem.Id;
                clasif.ObjectClassId = bo.ClassId;
                return clasif;
            }
            return null;
        }
        /// <summary>
        /// Bureau principal
        /// </summary>
        public int InfoBurreauId
        {
            get
            {
                // 0 is the not-yet-loaded marker; once resolved, the ID is reused for every later
                // matter.
                if(m_InfoBurreauId == 0)
                {
                    var bc = new InfoBureauCollection(Context);
                    bc.Load();
                    // With no office in the store, an office identified "MAIN" is created;
                    // otherwise the first loaded office is used.
                    if (!bc.Any())
                    {
                        //Crée un office
                        var office = new InfoBureau(Context);
                        office.Identifiant = "MAIN";

                        //get first desactor
                        var adds = new AddressCollection(Context);
                        // Addresses are sorted by actor ID and a single row is loaded from
                        // position 0, so the new office takes that address and its actor.
                        adds.SortDescriptor.Add(OBVATO.Core.DataObjects.BusinessEntity.Actor, OBVATO.Core.DataObjects.StandardAttributes.Id);
                        adds.Load(0, 1);
                        office.ActorId = adds[0].ActorId;
                        office.AddressId = adds[0].Id;
                        // The office currency is Canada's default currency; First throws if no
                        // country has abbreviation "CA".
                        office.CurrencyRef = Countries.First(x => x.Abbreviation == "CA").DefaultCurrency;

                        // A failed save is logged and then raised, so the matter conversion that
                        // read this property stops.
                        if (office.Save() != Status.OK)
                        {
                            LogError("Create Office FAILS : " + office.Error);
                            throw new Exception("Create Office FAILS : " + office.Error);
                        }
                        m_InfoBurreauId = office.Id;
                    }
                    else
                    {
                        m_InfoBurreauId = bc[0].Id;
                    }
                }

                return m_InfoBurreauId;
            }
        }

        

        /// <summary>
        /// Pays
        /// </summary>
        public CountryCollection Countries
        {
            get
            {
                if(m_Countries == null)
                {
                    m_Countries = new CountryCollection(Context);
                    m_Countries.Load();
                    // Tracker.Stop is called right after loading; afterwards the collection is
                    // only read by the country and division lookups.
                    m_Countries.Tracker.Stop();
                }
                return m_Countries;
            }
        }

        /// <summary>
        /// Returns a country by abbreviation
        /// </summary>
        public Country GetCountry(string country)
        {
            // The input is trimmed, stripped of leading '(' and trailing ')' and of diacritics
            // before comparing; for example "(UK)" becomes "UK" and then "GB".
            var inStr = country.Trim().TrimStart(new char[] { '(' }).TrimEnd(new char[] { ')' }).RemoveDiatrics();
            // Only the exact uppercase "UK" is rewritten after trimming; "uk" is left as is and
            // must match on its own.
            if(inStr== "UK")
            {
                inStr = "GB";
            }

            // Returns the first country whose French name, English name or abbreviation equals the
            // input ignoring case and diacritics, or null if none does.
            return Countries.FirstOrDefault(x =>
                               x.Name["fr"].RemoveDiatrics().Equals(inStr, StringComparison.OrdinalIgnoreCase) ||
                               x.Name["en"].RemoveDiatrics().Equals(inStr, StringComparison.OrdinalIgnoreCase) ||
                               x.Abbreviation.RemoveDiatrics().Equals(inStr, StringComparison.OrdinalIgnoreCase));

        }


        /// <summary>
        /// Get a country division
        /// </summary>
        public Division GetDivision(Actor actor, string division, Country country)
        {
            // Same normalisation as GetCountry plus removal of every dot, so "Q.C." becomes "QC"
            // before matching.
            var inStr = division.Trim().Replace(".","").TrimStart(new char[] { '(' }).TrimEnd(new char[] { ')' }).RemoveDiatrics();
            var div = country.Divisions.FirstOrDefault(x =>
                        x.Name["fr"].RemoveDiatrics().Equals(inStr, StringComparison.OrdinalIgnoreCase) ||
                        x.Name["en"].RemoveDiatrics().Equals(inStr, StringComparison.OrdinalIgnoreCase) ||
                        x.Abbreviation.RemoveDiatrics().Equals(inStr, StringComparison.OrdinalIgnoreCase));

            // An unmatched division is logged and returned as null; ConvertActor then falls back
            // to an international address.
            if (div == null)
            {
               
                LogError("Division not found : " + division + " - " + country.Abbreviation);
            }
            return div;
        }

       
        /// <summary>
        /// Builds an international first line: street, then "city, state", then postal code, each
        /// on its own line, skipping empty parts.
        /// </summary>
        private string FormatInternationalAdresse(string street, string city, string state, string zip)
        {
            var retVal = "";
            if (!string.IsNullOrEmpty(street))
            {
                retVal = retVal + street + Environment.NewLine;
            }
            // The city line is written when either part is present, so a missing city with state
            // "QC" gives ", QC".
            if (!string.IsNullOrEmpty(city) || !string.IsNullOrEmpty(state))
            {
                retVal = retVal + city + ", " + state + Environment.NewLine;
            }
            if (!string.IsNullOrEmpty(zip))
            {
                retVal = retVal + zip + Environment.NewLine;
            }
            // Trim removes the newline left after the last part; with every part empty the result
            // is an empty string.
            return retVal.Trim();
        }


        private LocalizableString MapAddressType(Actor actor, int pMMAddressTypeID)
        {
            // Default type is Domicile for physical actors and Headquarters for moral ones, kept
            // for any source type ID other than 201, 202 or 203.
            var typeMaitre = actor is PhysicalActor ? PhysicalActorAddressSystemIds.Domicile : MoralActorAddressSystemIds.Headquarters;
            if (actor is PhysicalActor)
            {
                //PhysicalActorAddressSystemIds
                if (pMMAddressTypeID == 201)
                {
                    typeMaitre = PhysicalActorAddressSystemIds.Office;
                }
                else if (pMMAddressTypeID == 202)
                {
                    typeMaitre = PhysicalActorAddressSystemIds.Domicile;
                }
                else if (pMMAddressTypeID == 203)
                {
                    typeMaitre = PhysicalActorAddressSystemIds.Other;
                }
            }
            else
            {
                //MoralActorAddressSystemIds
                if (pMMAddressTypeID == 201)
                {
                    typeMaitre = MoralActorAddressSystemIds.Headquarters;
                }
                else if (pMMAddressTypeID == 202)
                {
                    typeMaitre = MoralActorAddressSystemIds.Other;
                }
                else if (pMMAddressTypeID == 203)
                {
                    typeMaitre = MoralActorAddressSystemIds.Other;
                }
            }
            // The label picks the localizable list matching the actor kind, which agrees with the
            // family of system IDs chosen above.
            var label = actor is PhysicalActor ? "physical_address_type" : "moral_address_type";
            return Singleton<LocalizableStringManager>.Instance.GetLocalizableString(label, typeMaitre, Context, true);

        }

        private LocalizableString MapPhoneType(Actor actor, int pMMTypeID)
        {
            // The defaults (Domicile, or Phone for moral actors) apply to any source type ID not
            // listed below.
            var typeMaitre = actor is PhysicalActor ? PhysicalPhoneSystemIds.Domicile : MoralPhoneSystemIds.Phone;
            if (actor is PhysicalActor)
            {
                if (pMMTypeID == 11 || pMMTypeID == 13 || pMMTypeID == 15 || pMMTypeID == 17 || pMMTypeID == 18 || pMMTypeID == 19 || pMMTypeID == 1 || pMMTypeID == 5)
                {
                    typeMaitre = PhysicalPhoneSystemIds.Other;
                }
                else if (pMMTypeID == 8 || pMMTypeID == 9 || pMMTypeID == 16)
                {
                    typeMaitre = PhysicalPhoneSystemIds.Domicile;
                }
                else if(pMMTypeID == 2 || pMMTypeID == 3 || pMMTypeID == 7)
                {
                    typeMaitre = PhysicalPhoneSystemIds.Office;
                }
                else if (pMMTypeID == 4 || pMMTypeID == 10 || pMMTypeID == 14)
                {
                    typeMaitre = PhysicalPhoneSystemIds.Fax;
                }
                else if (pMMTypeID == 6 || pMMTypeID == 12)
                {
                    typeMaitre = PhysicalPhoneSystemIds.Mobile;
                }
                   

            }
            else
            {
                // IDs 8, 9 and 16 map differently by actor kind: physical actors send them to
                // Domicile, whereas moral actors send 8 and 9 to Other and 16 to Phone.
                if (pMMTypeID == 8 || pMMTypeID == 9 || pMMTypeID == 11 || pMMTypeID == 13 || pMMTypeID == 15  || pMMTypeID == 17 || pMMTypeID == 18 || pMMTypeID == 19 || pMMTypeID == 1 || pMMTypeID == 5)
                {
                    typeMaitre = MoralPhoneSystemIds.Other;
                }
                else if (pMMTypeID == 2 || pMMTypeID == 3 || pMMTypeID == 7 || pMMTypeID == 16)
                {
                    typeMaitre = MoralPhoneSystemIds.Phone;
                }
                else if (pMMTypeID == 4 || pMMTypeID == 10 || pMMTypeID == 14)
                {
                    typeMaitre = MoralPhoneSystemIds.Fax;
                }
                else if (pMMTypeID == 6 || pMMTypeID == 12)
                {
                    typeMaitre = MoralPhoneSystemIds.Mobile;
                }
            }
            var label = actor is PhysicalActor ? "physical_phone_type" : "moral_phone_type";
            return Singleton<LocalizableStringManager>.Instance.GetLocalizableString(label, typeMaitre, Context, true);
        }


       

        private LocalizableString MapEmailType(Actor actor, int pMMTypeID)
        {
            // Physical actors always get Personal whatever the source ID; moral actors get Office
            // for 101 to 103 and Personal otherwise.
            var typeMaitre = actor is PhysicalActor ? PhysicalActorEmailSystemIds.Personal : MoralActorEmailSystemIds.Personal;
            if (actor is PhysicalActor)
            {
                if (pMMTypeID == 101 || pMMTypeID == 102 || pMMTypeID == 103)
                {
                    typeMaitre = PhysicalActorEmailSystemIds.Personal;
                }

            }
            else
            {
                if (pMMTypeID == 101 || pMMTypeID == 102 || pMMTypeID == 103)
                {
                    typeMaitre = MoralActorEmailSystemIds.Office;
                }
            }
            var label = actor is PhysicalActor ? "physical_email_type" : "moral_email_type";
            return Singleton<LocalizableStringManager>.Instance.GetLocalizableString(label, typeMaitre, Context, true);
        }


        /// <summary>
        /// Splits a lawyer name: exactly one comma means "last, first" ("Doe, Jane" gives last Doe
        /// and first Jane); otherwise the first space-separated token is the first name and the
        /// rest the last name ("Jane Ann Doe" gives Jane and "Ann Doe"); a single word stays as
        /// last name with the placeholder first name.
        /// </summary>
        private void TrySplitName( string value, out string first, out string last)
        {
            last = value;
            first = c_DataND;

            var tokens = value.Split(new char[] { ',' });
            if (tokens.Length == 2)
            {
                last = tokens[0].Trim();
                first = tokens[1].Trim();
                return;
            }
            // Two or more commas skip the comma rule and fall through to this space rule;
            // splitting on single spaces keeps empty tokens, so "Jane Ann  Doe" gives last name
            // "Ann  Doe".
            tokens = value.Split(new char[] { ' ' });
            if (tokens.Length >= 2)
            {
                first = tokens[0].Trim();
                last = string.Join(" ", tokens.Skip(1).ToArray()).Trim();
            }
        }

        /// <summary>
        /// Conversion problems are logged here at error level and the conversion carries on after
        /// logging.
        /// </summary>
        void LogError(string error)
        {
            Log.Error(error);
        }

        /// <summary>
        /// Log
        /// </summary>
        private Logger Log
        {
            get
            {
                // The logger is created on first use and reused afterwards.
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.DataImporter.MaitreConverter");
                }
                return m_logger;
            }
        }
        private Logger m_logger;
    }
}
