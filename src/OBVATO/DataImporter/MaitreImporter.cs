/*
 * Imports contacts, lawyers, users, clients and files from an external source into this
 * application's actors, employees, logins, client records and matters. Each saved object gets an
 * IdMapping row linking the source class and ID to the object's Id. Each import first asks
 * GetMappedActorId or GetMappedMatterId whether the record was already imported, checking an
 * in-memory cache and then the IdMapping table, and returns the existing Id if that object still
 * loads. Lookups made with readData true can read a missing record through Reader and import it on
 * demand. ConvertMatter reads only ClientDictionary and ERDDictionary, which only ImportClient and
 * the lawyer ImportActor fill, so clients and lawyers must be imported first for matters to get
 * their client and responsible lawyer.
 */
using OBVATO.Classes;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.MetaData;
using OBVATO.Core.Types;
using OBVATO.ImportExport.DataObjects;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
namespace OBVATO.DataImporter
{
    /// <summary>
    /// Holds per-run caches of countries, the office, the login role, classification items and
    /// source-to-object Id maps. Only GetClassification takes a lock; the other caches are plain
    /// dictionaries with no synchronisation.
    /// </summary>
    public class MaitreImporter
    {
        /// <summary>
        /// Reading Countries here loads and caches the whole country collection before any import
        /// runs; GetCountry, GetDivision and InfoBurreauId all search that same list.
        /// </summary>
        public MaitreImporter(Context context, MaitreReader reader)
        {
            Context = context;
            Reader = reader;

            if (Countries == null)
            {
                throw new Exception("Could Not read Countries");
            }
        }

        public Context Context { get; set; }
        public MaitreReader Reader { get; set; }
        /// <summary>
        /// When non-zero, ConvertMatter loads this classification item and uses it as the type of
        /// every imported matter, skipping the law-type mapping. If the item cannot be loaded, the
        /// law-type mapping applies as usual.
        /// </summary>
        public Int32 OverrideMatterTypeClassificationId { get; set; }

        /// <summary>
        /// Placeholder written into required name parts that are blank in the source: contact first
        /// or last names, and the first name of a user whose name cannot be split.
        /// </summary>
        const string c_DataND = "Z-ND";
        /// <summary>
        /// French names of the classification definitions that GetClassification looks up, or
        /// creates on first use, to tag imported actors and matters with their source data.
        /// </summary>
        const string c_ClassificationActorData = "Source (Maître)";
        const string c_ClassificationMatterDroit = "Type de droit (Maître)";
        /// <summary>
        /// Source lawyer ID to actor Id. Only ImportActor(MaitreAvocat) fills it, and ConvertMatter
        /// reads it to add the matter responsible.
        /// </summary>
        Dictionary<Int32, Int32> ERDDictionary = new Dictionary<Int32, Int32>();
        /// <summary>
        /// Source client ID to actor Id. ImportClient fills it, storing 0 when the client could not
        /// be resolved, and ConvertMatter reads it to attach the client intervenor.
        /// </summary>
        Dictionary<Int32, Int32> ClientDictionary = new Dictionary<Int32, Int32>();
        /// <summary>
        /// ImportMatter(List) skips files closed before this date. A file with no closing date
        /// counts as DateTime.MaxValue, so open files always pass.
        /// </summary>
        DateTime c_ImportClosedMatterCutoff = new DateTime(2011, 1, 1);
        /// <summary>
        /// Cache of classification items keyed "definition name_item value", guarded by
        /// clasificationLock.
        /// </summary>
        Dictionary<String, ClassificationItem> m_ItemDefs = new Dictionary<string, ClassificationItem>();
        object clasificationLock = new object();
        /// <summary>
        /// Id caches keyed "classId|sourceId". Only positive Ids are stored, so a miss is asked of
        /// the database again on the next call.
        /// </summary>
        Dictionary<String, Int32> m_Matters = new Dictionary<String, Int32>();
        Dictionary<String, Int32> m_Actors = new Dictionary<String, Int32>();
        const String c_UserRoleName = "Melnefen";
        const Boolean c_ImportClosedMatter = false;
        private Logger m_logger;

        /// <summary>
        /// ExternalName under which every IdMapping of this importer is written and queried,
        /// keeping these mappings apart from those of other imports.
        /// </summary>
        protected String MappingName
        {
            get
            {
                return "MaitreImport";

            }
        }

        /// <summary>
        /// Sends each contact through ImportActor(MaitreContact) in list order. Problems are logged
        /// there and the per-contact Ids are not collected; value is never changed from true.
        /// </summary>
        public Boolean ImportActor(List<MaitreContact> contacts)
        {
            Boolean value = true;

            contacts.ForEach((x) =>
            {
                ImportActor(x);
            });

            return value;
        }

        /// <summary>
        /// Builds a company or person from one source contact, with its addresses, phones, emails,
        /// notes, language and source classification, then saves it. The mapping is recorded only
        /// if the save succeeds, but actor.Id is returned either way. If the contact is already
        /// mapped and the actor still loads, its Id is returned and nothing is built.
        /// </summary>
        public Int32 ImportActor(MaitreContact contact)
        {
            const String mappingClassId = "MaitreContact";

            {
                // readData is false so that a missing mapping does not make GetMappedActorId read
                // this same contact through Reader and import it a second time.
                int mappedid = GetMappedActorId(mappingClassId, contact.ID.ToString(), false);
                if (mappedid != 0)
                {
                    // A mapping row alone is not trusted: the actor must still load. Otherwise a
                    // new actor is built, and CreateMapping later repoints the existing row to it.
                    var mappedActor = Singleton<ActorCreator>.Instance.Create(mappedid, Context);

                    if (mappedActor != null)
                    { return mappedid; }
                }
            }

            Actor actor;


            // IsCompany equal to 1 gives a company (MoralActor); any other value, including 0,
            // gives a person.
            if (contact.IsCompany == 1)
            {
                actor = new MoralActor(Context, ActorType.Moral);
            }
            else
            {
                actor = new PhysicalActor(Context);
            }


            #region Nom

            if (actor is MoralActor)
            {
                (actor as MoralActor).Name = contact.CompanyName;
            }
            else if (actor is PhysicalActor)
            {
                var pa = actor as PhysicalActor;

                // Blank first and last names become c_DataND. A middle name is appended to the
                // first name after a space: first "Jean" with middle "Paul" gives "Jean Paul", and
                // a blank first name with middle "Paul" gives c_DataND + " Paul". These changes
                // are written back into the contact object itself.
                if (string.IsNullOrWhiteSpace(contact.FirstName))
                {
                    contact.FirstName = c_DataND;
                }
                if (!string.IsNullOrWhiteSpace(contact.MiddleName))
                {
                    contact.FirstName = contact.FirstName + " " + contact.MiddleName;
                }
                if (string.IsNullOrWhiteSpace(contact.LastName))
                {
                    contact.LastName = c_DataND;
                }


                pa.FirstName = contact.FirstName.Trim();
                pa.LastName = contact.LastName.Trim();
                // Only pMMGenderID 5501 maps to Male; every other value, including an unset 0,
                // maps to Female.
                if (contact.pMMGenderID == 5501)
                {
                    pa.Gender = Gender.Male;
                }
                else
                {
                    pa.Gender = Gender.Female;
                }

                // Title starts as Mister, and prefixID values 1 to 6 can change it. Values 3 and 4
                // both give Madame, and 6 gives the same as the default. The chosen system Id is
                // then resolved in the physical_actor_title list.
                var TitleId = PhysicalActorTitleSystemIds.Mister;
                if (contact.prefixID == 1)
                {
                    TitleId = PhysicalActorTitleSystemIds.Doctor;
                }
                else if (contact.prefixID == 2)
                {
                    TitleId = PhysicalActorTitleSystemIds.Doctore;
                }
                else if (contact.prefixID == 3)
                {
                    TitleId = PhysicalActorTitleSystemIds.Madame;
                }
                else if (contact.prefixID == 4)
                {
                    TitleId = PhysicalActorTitleSystemIds.Madame;
                }
                else if (contact.prefixID == 5)
                {
                    TitleId = PhysicalActorTitleSystemIds.Maitre;
                }
                else if (contact.prefixID == 6)
                {
                    TitleId = PhysicalActorTitleSystemIds.Mister;
                }
                pa.Title = Singleton<LocalizableStringManager>.Instance.GetLocalizableString("physical_actor_title", TitleId, Context);
            }
            #endregion

            #region Adresses
            // Each source address yields at most one stored address. It becomes a
            // NorthAmericanAddress only if the country is CA or US, street, city and region are
            // all present, the region resolves to a division, and both the postal code and the
            // address validate. In every other case it falls through to the InternationalAddress
            // branch below.
            foreach (var contAdd in contact.Addresses)
            {

                Boolean handled = false;

                var country = GetCountry(contAdd.Country);
                if (country != null)
                {
                    if (country.Abbreviation == "CA" || country.Abbreviation == "US")
                    {
                        if (!string.IsNullOrEmpty(contAdd.City) && !string.IsNullOrEmpty(contAdd.Region) && !string.IsNullOrEmpty(contAdd.Street))
                        {
                            NorthAmericanAddress add = new NorthAmericanAddress(actor, Context);
                            add.CivicAddress = contAdd.Street;
                            add.City = contAdd.City;
                            add.Country = country;
                            // GetDivision returns null for an unknown region, after adding a
                            // warning and logging it. The address then takes the international
                            // fallback.
                            add.Division = GetDivision(actor, contAdd.Region, add.Country);
                            if (add.Division != null)
                            {

                                // A missing postal code only adds a warning. handled stays false,
                                // so the address is still kept, as an international one.
                                if (string.IsNullOrWhiteSpace(contAdd.PostalCode))
                                {
                                    AddNotification(actor, "Code Postal", "Le code postal est vide");
                                }
                                else
                                {

                                    // The postal code is checked against the country abbreviation.
                                    // An invalid code is both noted on the actor and logged, and
                                    // the address then falls back to international.
                                    add.PostalCode = new JCPostalCode(contAdd.PostalCode, add.Country.Abbreviation);
                                    add.Type = MapAddressType(actor, contAdd.pMMAddressTypeID);

                                    if (!add.PostalCode.IsValid())
                                    {
                                        AddNotification(actor, "Code Postal", "Le code postal n'est pas valide : " + contAdd.PostalCode + " - " + contAdd.Country);
                                        LogError(contAdd.ID + " - Invalid North America Postal Code : " + contAdd.PostalCode + " - " + contAdd.Country);
                                    }
                                    else if (add.IsValid())
                                    {
                                        actor.Addresses.Add(add);
                                        handled = true;
                                    }
                                    else
                                    {
                                        LogError(contAdd.ID + " - Invalid North America Address : " + add.Error);
                                    }
                                }
                            }
                        }
                    }
                }
                // Fallback for every address not stored as a North American address, including CA
                // and US addresses that lack fields or fail validation.
                if (!handled)
                {
                    // An unrecognised country name is replaced by the CA country, with a warning
                    // on the actor that shows the original text.
                    if (country == null)
                    {
                        country = GetCountry("CA");
                        AddNotification(actor, "Pays", "Le pays n'est pas valide (" + contAdd.Country + "), le \"CANADA\" a été utilisé");
                    }

                    var add = new InternationalAddress(actor, Context);
                    // Street, "city, region" and postal code are packed as separate lines into one
                    // text field; see FormatInternationalAdresse.
                    add.FirstLine = FormatInternationalAdresse(contAdd.Street, contAdd.City, contAdd.Region, contAdd.PostalCode);
                    add.Country = country;
                    add.Type = MapAddressType(actor, contAdd.pMMAddressTypeID);

                    // An invalid international address is only logged. No notification is added
                    // and the address is dropped.
                    if (add.IsValid())
                    {
                        actor.Addresses.Add(add);
                    }
                    else
                    {

                        LogError(contAdd.ID + " - Invalid Internationnal Address : " + add.Error);
                    }
                }

            }
            #endregion

            #region Telephone

            foreach (var cphone in contact.Phones)
            {
                //remove special chars   trim the phone number
                cphone.PhoneNumber = cphone.PhoneNumber.Trim().Trim(new[] { '.', ',' });

                // Numbers that are empty after trimming are skipped without any warning.
                if (!string.IsNullOrEmpty(cphone.PhoneNumber))
                {

                    var phone = new Phone(actor, Context);
                    phone.Type = MapPhoneType(actor, cphone.pMMPhoneTypeID);

                    // An extension is appended after '#': "555-1234" with extension "12" gives
                    // "555-1234#12". JCPhoneNumber then parses that text together with the area
                    // code.
                    if (!string.IsNullOrEmpty(cphone.Extension))
                    {
                        cphone.PhoneNumber = cphone.PhoneNumber + "#" + cphone.Extension;
                    }


                    phone.Number = new JCPhoneNumber(cphone.PhoneNumber, cphone.AreaCode);

                    // Invalid phones are not added; they get a warning on the actor and a log line
                    // that includes the validation error.
                    if (phone.IsValid())
                    {
                        actor.Phones.Add(phone);
                    }
                    else
                    {
                        AddNotification(actor, "Téléphone", "Le numéro n'est pas valide : " + cphone.PhoneNumber);
                        LogError(cphone.ID + " - Invalid Phone : " + phone.Error + " - " + cphone.PhoneNumber);
                    }
                }
            }
            #endregion

            #region Mail

            foreach (var cmail in contact.Emails)
            {
                // Blank email values are skipped silently. A non-blank but invalid address is
                // noted on the actor and logged instead of being added.
                if (!string.IsNullOrWhiteSpace(cmail.Email))
                {

                    var mail = new Email(actor, Context);

                    mail.Type = MapEmailType(actor, cmail.pMMEmailTypeID);
                    mail.Address = cmail.Email;

                    if (mail.IsValid())
                    {
                        actor.Emails.Add(mail);
                    }
                    else
                    {
                        AddNotification(actor, "Courriel", "Le courriel n'est pas valide : " + mail.Address);
                        LogError(cmail.ID + " - Invalid Email : " + mail.Error + " - " + mail.Address);
                    }
                }
            }
            #endregion

            #region Commentaire et site web

            // Every contact gets a note holding its source ID, so its origin stays visible on the
            // actor. Comments and web site each become a separate note when present; all notes are
            // dated on the import day.
            var note = new Note(Context);
            note.Value = "ID Contact Maitre = " + contact.ID;
            note.Date = DateTime.Today;
            actor.Notes.Add(note);

            if (!string.IsNullOrEmpty(contact.Comments))
            {
                var note1 = new Note(Context);
                note1.Value = contact.Comments;
                note1.Date = DateTime.Today;
                actor.Notes.Add(note1);
            }

            if (!string.IsNullOrEmpty(contact.WebSite))
            {
                var note2 = new Note(Context);
                note2.Value = contact.WebSite;
                note2.Date = DateTime.Today;
                actor.Notes.Add(note2);
            }

            #endregion
            #region Divers
            var culture = new JCLanguage("fr");
            // French only when pMMLanguageID is 7101; any other value, including unset, gives
            // English.
            if (contact.pMMLanguageID != 7101)
            {
                culture = new JCLanguage("en");
            }
            actor.Language = culture;

            // A deceased contact gets End set to the import day, because the source gives no date
            // of death.
            if (contact.IsDeceased == 1)
            {
                actor.End = DateTime.Today;
            }

            // Tags the actor with the item "Contact" of the source classification.
            // GetClassification creates the definition and the item the first time they are
            // needed.
            var data = GetClassification(c_ClassificationActorData, "Contact", actor);
            if (data != null)
            {
                actor.Classifications.Add(data);
            }

            #endregion

            // Obligatory classification rules are turned off so that actors missing required
            // classifications can still be saved.
            actor.Classifications.DisableObligatoryRule = true;
            Status status = actor.Save();

            // On failure the status and error are only logged. No mapping is written, so a later
            // run will try to import this contact again.
            if (status != Status.Success)
            {
                LogError("Importation Error : " + status + " " + actor.Error);
            }
            else
            {
                CreateMapping(actor, mappingClassId, contact.ID.ToString());

            }
            return actor.Id;
        }

        #region Avocat

        /// <summary>
        /// Resolves a source lawyer to the actor of an existing employee; no actor is created. It
        /// uses an existing MaitreAvocat mapping if one loads, otherwise the first employee that
        /// BTEmployee.GetEmployees returns for avocat.Nom. A match is stored in ERDDictionary; 0
        /// means no match and nothing is stored. No mapping row is written here.
        /// </summary>
        public Int32 ImportActor(MaitreAvocat avocat)
        {
            PhysicalActor actor = null;

            int mappedid = GetMappedActorId("MaitreAvocat", avocat.ID.ToString(), false);
            if (mappedid != 0)
            {
                actor = Singleton<ActorCreator>.Instance.Create(mappedid, Context) as PhysicalActor;

                if (actor != null)
                {
                    // ERDDictionary must be filled on this early-return path too, because
                    // ConvertMatter reads only the dictionary and never the mapping table.
                    ERDDictionary[avocat.ID] = mappedid;
                    return mappedid;
                }
            }

            // FirstOrDefault takes the first of possibly several employees whose name matches, in
            // whatever order GetEmployees returns them.
            Employee r = BTEmployee.GetEmployees(avocat.Nom, EmployeeViewType.All, Context).FirstOrDefault();

            if (r == null)
            {
                return 0;
            }

            actor = r.Actor as PhysicalActor;

            if (actor == null)
            {
                return 0;
            }

            ERDDictionary[avocat.ID] = actor.Id;
            return actor.Id;
        }
        #endregion

        /// <summary>
        /// Null until LoginRoleId first runs; from then on it holds the role Id for the rest of the
        /// importer's life.
        /// </summary>
        private Int32? m_LoginRoleId;
        /// <summary>
        /// Finds the role whose French name equals c_UserRoleName exactly (culture-invariant and
        /// case-sensitive). If there is none, it creates and saves that role with read-only
        /// permissions for actions 1 and 2 on every defined feature. Later calls reuse the cached
        /// Id.
        /// </summary>
        public Int32 LoginRoleId
        {
            get
            {
                if (!m_LoginRoleId.HasValue)
                {
                    RoleCollection roles = new RoleCollection(Context);
                    roles.Load();

                    Role role = roles.FirstOrDefault(x => x.Name["fr"].Equals(c_UserRoleName, StringComparison.InvariantCulture));

                    if (role == null)
                    {
                        role = BTRole.CreateNew(c_UserRoleName, Context);

                        var features = Singleton<PermissionManager>.Instance.GetAllFeatureDefintions(Context);

                        foreach (var feature in features)
                        {
                            FeaturePermission permission = new FeaturePermission(Context);
                            permission.Access = FeaturePermissionAccess.ReadOnly;
                            permission.ActionId = 1;
                            permission.FeatureId = feature.FeatureId;
                            role.Permissions.Add(permission);

                            permission = new FeaturePermission(Context);
                            permission.Access = FeaturePermissionAccess.ReadOnly;
                            permission.ActionId = 2;
                            permission.FeatureId = feature.FeatureId;
                            role.Permissions.Add(permission);


                        }


                        role.Save();
                    }

                    if (role != null)
                    {
                        m_LoginRoleId = role.Id;
                    }
                    else
                    {
                        // Id 1 is used only when no role could be found or created.
                        m_LoginRoleId = 1;
                    }
                }

                return m_LoginRoleId.GetValueOrDefault(1);
            }
        }

        /// <summary>
        /// Creates a person, a user login and an employee for one source user. It returns true if
        /// the user was already mapped and loads, and otherwise only when the actor saves. Failures
        /// saving the login or employee are logged but do not change the result.
        /// </summary>
        public Boolean ImportActor(MaitreUsager usager)
        {
            int mappedid = GetMappedActorId("MaitreUsager", usager.ID.ToString(), false);
            // Mapped users are skipped completely, so their login and employee are not created
            // again.
            if (mappedid != 0 && Singleton<ActorCreator>.Instance.Create(mappedid, Context) != null)
            {
                return true;
            }

            PhysicalActor actor = new PhysicalActor(Context);

            String firstName, lastName;
            // See TrySplitName: the first name falls back to c_DataND when the name cannot be
            // split.
            TrySplitName(usager.Nom, out firstName, out lastName);
            actor.FirstName = firstName;
            actor.LastName = lastName;
            // The user record carries no gender or title, so every imported user gets Male and
            // Mister.
            actor.Gender = Gender.Male;
            var TitleId = PhysicalActorTitleSystemIds.Mister;
            actor.Title = Singleton<LocalizableStringManager>.Instance.GetLocalizableString("physical_actor_title", TitleId, Context);

            if (!string.IsNullOrEmpty(usager.AdresseEmail))
            {
                var mail = new Email(actor, Context);
                // User emails are typed Office from the physical_email_type list, unlike contacts,
                // whose type comes from MapEmailType.
                mail.Type = Singleton<LocalizableStringManager>.Instance.GetLocalizableString("physical_email_type", PhysicalActorEmailSystemIds.Office, Context);
                mail.Address = usager.AdresseEmail;

                if (mail.IsValid())
                {
                    actor.Emails.Add(mail);
                }
                else
                {
                    AddNotification(actor, "Courriel", "Le courriel n'est pas valide : " + mail.Address);
                    LogError(usager.ID + " - Invalid Avocat Email : " + mail.Error + " - " + mail.Address);
                }
            }

            {
                // Users get French whatever the source says, since the user record carries no
                // language.
                var culture = new JCLanguage("fr");

                actor.Language = culture;
            }


            // Tags the actor with the item "Usager" of the source classification, so users can be
            // told apart from imported contacts.
            var data = GetClassification(c_ClassificationActorData, "Usager", actor);
            if (data != null)
            {
                actor.Classifications.Add(data);
            }


            actor.Classifications.DisableObligatoryRule = true;
            Status status = actor.Save();

            if (status != Status.Success)
            {
                LogError("Importation Error : " + status + " " + actor.Error);
            }
            else
            {
                CreateMapping(actor, "MaitreUsager", usager.ID.ToString());
            }

            {
                // The login and the employee both reference the saved actor, so they are created
                // only after the actor saved.
                if (status == Status.Success)
                {
                    UserLogin login = new UserLogin(Context);
                    login.Actor = actor;
                    // New logins get a fixed initial password flagged as expired. Both user code
                    // and user name come from the trimmed source code.
                    login.Password = "Bienvenue";
                    login.PwdIsExpired = true;

                    login.UserCode = usager.Code.Trim();
                    login.UserName = usager.Code.Trim();
                    login.IsEnabled = true;
                    // LoginRoleId creates the shared role the first time any login needs it.
                    login.RoleLinks.Add(new RoleLink(Context) { RoleId = LoginRoleId });

                    var r = login.Save();
                    if (r != Status.Success)
                    {
                        LogError("Could not save UserLogin : " + r + " " + usager.Nom + " - " + login.Error);
                    }

                    //save employee for login
                    Employee emp = new Employee(actor, Context);
                    // InfoBurreauId loads, or creates, the office the employee is attached to.
                    emp.InfoBureauId = InfoBurreauId;

                    emp.Classifications.DisableObligatoryRule = true;
                    r = emp.Save();

                    if (r != Status.Success)
                    {
                        LogError("Could not save Employee : " + r + " " + usager.Nom + " - " + emp.Error);
                    }

                }
            }

            return status == Status.Success;

        }

        /// <summary>
        /// 0 means the office is not resolved yet.
        /// </summary>
        private Int32 m_InfoBurreauId;
        /// <summary>
        /// Uses the first stored office. If there is none, it creates one identified "MAIN", tied
        /// to the address with the lowest Id and that address's actor, and to the default currency
        /// of the CA country. A failed save is logged and then throws, which stops the import.
        /// </summary>
        public Int32 InfoBurreauId
        {
            get
            {
                if (m_InfoBurreauId == 0)
                {
                    InfoBureauCollection coll = new InfoBureauCollection(Context);
                    coll.Load();
                    if (!coll.Any())
                    {
                        InfoBureau info = new InfoBureau(Context);
                        info.Identifiant = "MAIN";
                        AddressCollection adds = new AddressCollection(Context);
                        // Sorting by Id ascending and loading one row with Load(0, 1) selects the
                        // address with the lowest Id.
                        adds.SortDescriptor.Add(BusinessEntity.Address, StandardAttributes.Id, SortOrder.Ascending, SortNullOptions.NullsFirst);

                        adds.Load(0, 1);
                        info.ActorId = adds[0].ActorId;
                        info.AddressId = adds[0].Id;
                        info.CurrencyRef = Countries.First(x => x.Abbreviation == "CA").DefaultCurrency;

                        var r = info.Save();
                        if (r != Status.Success)
                        {
                            LogError("Create Office FAILS : " + info.Error);
                            throw new Exception("Create Office FAILS : " + info.Error);
                        }

                        m_InfoBurreauId = info.Id;
                    }
                    else
                    {
                        m_InfoBurreauId = coll.First().Id;
                    }
                }

                return m_InfoBurreauId;
            }
        }

        /// <summary>
        /// Cached country list shared by all lookups; it stays null until Countries is first read.
        /// </summary>
        private CountryCollection m_Countries;
        /// <summary>
        /// Loaded once per importer, after which change tracking on the collection is stopped.
        /// </summary>
        public CountryCollection Countries
        {
            get
            {
                if (m_Countries == null)
                {
                    m_Countries = new CountryCollection(Context);
                    m_Countries.Load();
                    m_Countries.Tracker.Stop();
                }

                return m_Countries;
            }
        }

        /// <summary>
        /// Trims the input, strips leading '(' and trailing ')' and removes diacritics. It then
        /// returns the first country whose French name, English name or abbreviation, also without
        /// diacritics, equals the result ignoring case, or null if none does. For example,
        /// "(Canada)" becomes "Canada" and matches by name.
        /// </summary>
        public Country GetCountry(String country)
        {

            string divSA = country.Trim()
                .TrimStart(new[] { '(' })
                .TrimEnd(new[] { ')' }).RemoveDiatrics();

            // Only the exact upper-case text "UK" is rewritten to "GB" so that it can match by
            // abbreviation; "uk" passes through unchanged.
            if (divSA == "UK")
            {
                divSA = "GB";
            }

            return Countries
                .FirstOrDefault(x => x.Name["fr"].RemoveDiatrics().Equals(divSA, StringComparison.OrdinalIgnoreCase)
                                     || x.Name["en"].RemoveDiatrics().Equals(divSA, StringComparison.OrdinalIgnoreCase)
                                     || x.Abbreviation.RemoveDiatrics().Equals(divSA, StringComparison.OrdinalIgnoreCase));




        }

        /// <summary>
        /// Matches the same way as GetCountry, but only among the given country's divisions, and
        /// first removes every dot. For example, "Qc." becomes "Qc", which matches an abbreviation
        /// "QC" ignoring case. With no match it adds a warning to the actor, logs the miss and
        /// returns null.
        /// </summary>
        public Division GetDivision(Actor actor, String division, Country country)
        {

            string divSA = division.Trim().Replace(".", "")
                .TrimStart(new[] { '(' })
                .TrimEnd(new[] { ')' }).RemoveDiatrics();

            Division d = country.Divisions
                .FirstOrDefault(x => x.Name["fr"].RemoveDiatrics().Equals(divSA, StringComparison.OrdinalIgnoreCase)
                                     || x.Name["en"].RemoveDiatrics().Equals(divSA, StringComparison.OrdinalIgnoreCase)
                                     || x.Abbreviation.RemoveDiatrics().Equals(divSA, StringComparison.OrdinalIgnoreCase));

            if (d == null)
            {
                AddNotification(actor, "Région", "La région \"" + division + "\" n'existe pas pour le pays " + country.Name);
                LogError("Division not found : " + division + " - " + country.Abbreviation);

            }

            return d;
        }

        /// <summary>
        /// Builds up to three lines: street, "city, state" and zip. The middle line is written if
        /// either city or state is set, so city "Paris" with no state gives "Paris, ". The final
        /// Trim removes the last newline, and all inputs empty gives "".
        /// </summary>
        String FormatInternationalAdresse(String street, String city, String state, String zip)
        {
            string s = "";
            if (!string.IsNullOrEmpty(street))
            {
                s = s + street + Environment.NewLine;
            }
            if (!string.IsNullOrEmpty(city) || !string.IsNullOrEmpty(state))
            {
                s = s + city + ", " + state + Environment.NewLine;
            }
            if (!string.IsNullOrEmpty(zip))
            {
                s = s + zip + Environment.NewLine;
            }

            return s.Trim();
        }

        /// <summary>
        /// Defaults to Domicile for a person and Headquarters for a company, and codes 201, 202 and
        /// 203 select another type. Any other code keeps the default, and for companies both 202
        /// and 203 give Other. The system Id is then resolved in physical_address_type or
        /// moral_address_type.
        /// </summary>
        LocalizableString MapAddressType(Actor actor, Int32 pMMAddressTypeID)
        {
            var type = actor is PhysicalActor ? PhysicalActorAddressSystemIds.Domicile : MoralActorAddressSystemIds.Headquarters;

            if (actor is PhysicalActor)
            {
                if (pMMAddressTypeID == 201)
                {
                    type = PhysicalActorAddressSystemIds.Office;
                }
                else if (pMMAddressTypeID == 202)
                {
                    type = PhysicalActorAddressSystemIds.Domicile;
                }
                else if (pMMAddressTypeID == 203)
                {
                    type = PhysicalActorAddressSystemIds.Other;
                }
            }
            else
            {
                if (pMMAddressTypeID == 201)
                {
                    type = MoralActorAddressSystemIds.Headquarters;
                }
                else if (pMMAddressTypeID == 202)
                {
                    type = MoralActorAddressSystemIds.Other;
                }
                else if (pMMAddressTypeID == 203)
                {
                    type = MoralActorAddressSystemIds.Other;
                }
            }
            String origin = actor is PhysicalActor ? "physical_address_type" : "moral_address_type";
            return Singleton<LocalizableStringManager>.Instance.GetLocalizableString(origin, type, Context);
        }

        /// <summary>
        /// Groups source phone type codes into Other, Domicile, Office, Fax or Mobile, and unlisted
        /// codes keep the default: Domicile for a person, Phone for a company. Persons and
        /// companies differ for some codes. For example, 16 is Domicile for a person but Phone for
        /// a company, and 8 and 9 are Domicile for a person but Other for a company.
        /// </summary>
        LocalizableString MapPhoneType(Actor actor, Int32 pMMTypeID)
        {
            var type = actor is PhysicalActor ? PhysicalPhoneSystemIds.Domicile : MoralPhoneSystemIds.Phone;

            if (actor is PhysicalActor)
            {
                if (
                    pMMTypeID == 1 ||// Telephone Résidence Pas Utilisé
                    pMMTypeID == 5 || // Telephone Résidence  Q 837
                    pMMTypeID == 11 || // Telephone Résidence Maison de campagne

                    pMMTypeID == 13 || // Alt 73068
                    pMMTypeID == 15 || // Alt 31236
                    pMMTypeID == 17 || // Alt 41862
                    pMMTypeID == 18 || // Alt Departement 587
                    pMMTypeID == 19)  // Alt Cour 2277

                {
                    type = PhysicalPhoneSystemIds.Other;
                }
                else if (
                    pMMTypeID == 8 || // Tel Résidence Cellulaire
                    pMMTypeID == 16 || // Tel Résidence Cellulaire #2
                    pMMTypeID == 9)  // Cellulaire

                {
                    type = PhysicalPhoneSystemIds.Domicile;
                }
                else if (
                    pMMTypeID == 7 ||// Téléphone Bureau
                    pMMTypeID == 2 || // Téléphone Palais De Justice
                    pMMTypeID == 3)  // Telephone Bureau MRCR 5052

                {
                    type = PhysicalPhoneSystemIds.Office;
                }
                else if (
                    pMMTypeID == 4 || pMMTypeID == 10 || pMMTypeID == 14) // telecopieur 
                {
                    type = PhysicalPhoneSystemIds.Fax;
                }
                else if (
                    pMMTypeID == 6 || pMMTypeID == 12)  //cell
                {
                    type = PhysicalPhoneSystemIds.Mobile;
                }
            }
            else
            {

                if (
                pMMTypeID == 1 ||// Telephone Résidence Pas Utilisé
                pMMTypeID == 5 || // Telephone Résidence  Q 837
                pMMTypeID == 8 || // Tel Résidence Cellulaire
                pMMTypeID == 9 || // Cellulaire
                pMMTypeID == 11 || // Telephone Résidence Maison de campagne
                pMMTypeID == 13 || // Alt 73068
                pMMTypeID == 15 || // Alt 31236
                pMMTypeID == 17 || // Alt 41862
                pMMTypeID == 18 || // Alt Departement 587
                pMMTypeID == 19) // Alt Cour 2277
                {
                    type = MoralPhoneSystemIds.Other;
                }
                else if (
                pMMTypeID == 2 || // Téléphone Palais De Justice
                pMMTypeID == 3 || // Telephone Bureau MRCR 5052
                pMMTypeID == 7 || // Téléphone Bureau
                pMMTypeID == 16)    // Tel Résidence Cellulaire #2

                {
                    type = MoralPhoneSystemIds.Phone;
                }
                else if (
                    pMMTypeID == 4 || pMMTypeID == 14 || pMMTypeID == 10) // telecopieur 
                {
                    type = MoralPhoneSystemIds.Fax;
                }
                else if (pMMTypeID == 6 || pMMTypeID == 12)//Cellulaire // Cell
                {
                    type = MoralPhoneSystemIds.Mobile;
                }
            }

            String origin = actor is PhysicalActor ? "physical_phone_type" : "moral_phone_type";
            return Singleton<LocalizableStringManager>.Instance.GetLocalizableString(origin, type, Context);

        }

        /// <summary>
        /// For a person, codes 101 to 103 assign the same Personal as the default, so every code
        /// gives Personal. For a company, codes 101 to 103 give Office and anything else gives
        /// Personal.
        /// </summary>
        LocalizableString MapEmailType(Actor actor, Int32 pMMTypeID)
        {
            var type = actor is PhysicalActor ? PhysicalActorEmailSystemIds.Personal : MoralActorEmailSystemIds.Personal;

            if (actor is PhysicalActor)
            {
                if (pMMTypeID == 101 || // @gmail.com
                    pMMTypeID == 102 || // @hotmail.com
                    pMMTypeID == 103) // @yahoo.com 
                {
                    type = PhysicalActorEmailSystemIds.Personal;
                }
            }
            else
            {
                if (pMMTypeID == 101 || // @gmail.com
                    pMMTypeID == 102 || // @hotmail.com
                    pMMTypeID == 103) // @yahoo.com
                {
                    type = MoralActorEmailSystemIds.Office;
                }
            }

            String origin = actor is PhysicalActor ? "physical_email_type" : "moral_email_type";
            return Singleton<LocalizableStringManager>.Instance.GetLocalizableString(origin, type, Context);

        }

        /// <summary>
        /// A value with exactly one comma is read as "last, first": "Doe, Jane" gives last "Doe"
        /// and first "Jane". Otherwise the first space-separated word is the first name and the
        /// rest the last name: "A B C" gives first "A" and last "B C". A single word stays the last
        /// name, with c_DataND as the first name.
        /// </summary>
        private void TrySplitName(String value, out String first, out String last)
        {
            last = value;
            first = c_DataND;

            String[] parts = value.Split(new[] { ',' });
            if (parts.Length == 2)
            {
                last = parts[0].Trim();
                first = parts[1].Trim();
                return;
            }

            String[] words = value.Split(new[] { ' ' });
            if (words.Length >= 2)
            {
                first = words[0].Trim();
                last = string.Join(" ", words.Skip(1).ToArray()).Trim();
            }
        }

        /// <summary>
        /// Returns true only if every file that passes the closing-date cutoff imported with a
        /// non-zero Id. &amp;= lets the loop go on after a failure, so every eligible file is still
        /// attempted.
        /// </summary>
        public Boolean ImportMatter(List<MaitreDossier> matters)
        {
            Boolean value = true;

            foreach (var matter in matters)
            {
                // For example, a file closed on 2010-12-31 is skipped, while an open file or one
                // closed in 2011 or later is imported.
                if (matter.DateFermeture.GetValueOrDefault(DateTime.MaxValue) >= c_ImportClosedMatterCutoff)
                {
                    value &= ImportMatter(matter) > 0;
                }
            }

            return value;
        }


        /// <summary>
        /// Builds an unsaved Matter from one source file: its type, number, notes, language, dates,
        /// client and responsible intervenors, extra contacts and a law-type classification.
        /// ImportMatter saves the result. Client and lawyer entries missing from the dictionaries
        /// are skipped without any warning.
        /// </summary>
        public Matter ConvertMatter(MaitreDossier md)
        {
            Matter ma = null;

            ClassificationItem defMatterType = null;
            // TypeDroitString is trimmed in place, so the type comparisons, the note and the
            // classification value all use the trimmed text.
            md.TypeDroitString = md.TypeDroitString.Trim();
            if (this.OverrideMatterTypeClassificationId != 0)
            {
                defMatterType = OBVATO.Utilities.Singleton<OBVATO.Core.DataObjects.ClassificationItemCreator>.Instance.Create(this.OverrideMatterTypeClassificationId, this.Context);
            }
            // Runs without an override or when the override failed to load. The law type picks a
            // matter type system Id: 1 for the first list, 5 for the second and 7 for anything
            // else. The comparisons are exact and case-sensitive, so "Wills" falls to 7.
            if (defMatterType == null)
            {
                int litigationSystemId = 7;
                if (md.TypeDroitString == "ESTATES" ||
                    md.TypeDroitString == "CIVIL LITIGATION" ||
                    md.TypeDroitString == "REAL ESTATE" ||
                    md.TypeDroitString == "TAX LITIGATION" ||
                    md.TypeDroitString == "WILLS")
                {
                    litigationSystemId = 1;
                }
                else if (
                    md.TypeDroitString == "CLIENT CORPORATIF" ||
            md.TypeDroitString == "CORPORATE" ||
            md.TypeDroitString == "GENERAL COMMERCIAL" ||
            md.TypeDroitString == "SECURITIES" ||
            md.TypeDroitString == "TRADE MARKS" ||
            md.TypeDroitString == "TAX (NON-LITIGATION)")
                {
                    litigationSystemId = 5;
                }
                defMatterType = BTMatter.GetMatterTypeFromSystemId(litigationSystemId, Context);
            }

            ma = BTMatter.CreateMatter(defMatterType, Context, null);
            ma.Description = md.Descr;

            // Provisional number "clientCode-fileCode". It is replaced further down with the
            // client's own number whenever the client actor has a ClientBO.
            ma.Number = md.ClientCode.Trim() + "-" + md.Code.Trim();


            ma.InfoBureauId = InfoBurreauId;

            // Source fields that have no target property are kept together in one note; a null
            // field is appended as empty text.
            StringBuilder sb = new StringBuilder();
            sb.Append("ID Dossier Maitre : " + md.ID);
            sb.Append(Environment.NewLine + "Type de droit : " + md.TypeDroitString);
            sb.Append(Environment.NewLine + "Type de dossier : " + md.TypeDossierString);
            sb.Append(Environment.NewLine + "Commentaire : " + md.Commentaire);
            sb.Append(Environment.NewLine + "Commentaire Facture : " + md.CommentaireFact);
            sb.Append(Environment.NewLine + "Prescription : " + md.DatePrescription);
            sb.Append(Environment.NewLine + "NoCour : " + md.NumeroCour);
            ma.Notes.Add(new Note(Context) { Value = sb.ToString(), Date = DateTime.Today });

            JCLanguage matterlanguage = null;
            // Langue 0 gives French and 1 gives English. Any other value leaves the language null,
            // so the client's language is used instead if a client is found.
            if (md.Langue == 0)
            {
                matterlanguage = new JCLanguage("fr");
            }
            else if (md.Langue == 1)
            {
                matterlanguage = new JCLanguage("en");
            }

            // The court number is set only when the matter type's metadata object implements
            // ICourtNumberMetaData; otherwise it is kept only in the note.
            if (!String.IsNullOrWhiteSpace(md.NumeroCour))
            {
                if (ma.MatterTypeMetaData != null)
                {
                    if (ma.MatterTypeMetaData.MetaDataObject is ICourtNumberMetaData)
                    {
                        (ma.MatterTypeMetaData.MetaDataObject as ICourtNumberMetaData).CourtNumber = md.NumeroCour;
                    }
                }
            }



            if (md.DateOuverture.HasValue)
            {
                ma.Start = md.DateOuverture;
            }
            if (md.DateFermeture.HasValue)
            {
                ma.End = md.DateFermeture;
            }

            {
                Int32 mapped;
                // The client is found only through ClientDictionary, never through the mapping
                // table, so ImportClient must already have run for md.ClientID on this importer
                // instance.
                if (this.ClientDictionary.TryGetValue(md.ClientID, out mapped))
                {
                    Actor actor = Singleton<ActorCreator>.Instance.Create(mapped, this.Context);
                    if (actor != null)
                    {
                        if (matterlanguage == null)
                        {
                            matterlanguage = actor.Language;
                        }

                        //set a better number
                        ClientBO client = BTActor.GetClientBO(actor, false);
                        if (client != null)
                        {
                            ma.Number = client.Number.Trim() + "-" + md.Code.Trim();
                        }

                        BTMatter.AddIntervenor(ma, actor, IntervenorRoleSystemIds.Client, false);

                        // For matter type system Id 1 the client is added a second time, as
                        // Plaintiff when DemandeurDefendeur is 0, Defendant when it is 1, and
                        // Intervenor otherwise. For other types it is added again as Intervenor.
                        if (defMatterType.SystemId == 1)
                        {
                            if (md.DemandeurDefendeur == 0)
                            {
                                BTMatter.AddIntervenor(ma, actor, IntervenorRoleSystemIds.Plaintiff, false);
                            }
                            else if (md.DemandeurDefendeur == 1)
                            {
                                BTMatter.AddIntervenor(ma, actor, IntervenorRoleSystemIds.Defendant, false);
                            }
                            else
                            {
                                BTMatter.AddIntervenor(ma, actor, IntervenorRoleSystemIds.Intervenor, false);
                            }
                        }
                        else
                        {
                            BTMatter.AddIntervenor(ma, actor, IntervenorRoleSystemIds.Intervenor, false);

                        }

                    }

                }
            }

            {
                Int32 mapped;
                // The responsible lawyer comes only from ERDDictionary, which the lawyer import
                // fills.
                if (this.ERDDictionary.TryGetValue(md.AvocatResponsableID, out mapped))
                {
                    Actor actor = Singleton<ActorCreator>.Instance.Create(mapped, Context);
                    if (actor != null)
                    {
                        BTMatter.AddIntervenor(ma, actor, IntervenorRoleSystemIds.MatterResponsible, false);
                    }
                }
            }


            #region IntervenorRoleSystemIds
            foreach (var interv in md.Intervenors)
            {
                // Only links with RoleTypeID 8000 are added, each as a generic Intervenor. The
                // default readData lets GetMappedActorId import an unmapped contact through
                // Reader.
                if (interv.RoleTypeID == 8000)
                {
                    var id = GetMappedActorId("MaitreContact", interv.ContactID.ToString());
                    if (id > 0)
                    {
                        var actor = Singleton<ActorCreator>.Instance.Create(id, this.Context);
                        if (actor != null)
                        {
                            BTMatter.AddIntervenor(ma, actor, IntervenorRoleSystemIds.Intervenor, false);
                        }
                    }
                }
            }
            #endregion


            // Set after the client block so that the client's language can fill in when the file's
            // Langue gave none.
            ma.Language = matterlanguage;





            // Tags the matter with its trimmed law type as an item of the law-type classification,
            // creating that item on first use.
            var data = GetClassification(c_ClassificationMatterDroit, md.TypeDroitString, ma);
            if (data != null)
            {
                ma.Classifications.Add(data);
            }

            return ma;
        }

        /// <summary>
        /// Returns the mapped Id if the file was imported before and still loads. Otherwise it
        /// converts and saves the file with obligatory rules disabled, records the mapping on
        /// success and returns 0 on failure.
        /// </summary>
        public Int32 ImportMatter(MaitreDossier md)
        {
            int mappedid = GetMappedMatterId("MaitreDossier", md.ID.ToString());

            if (mappedid != 0)
            {
                var mappedMatter = Singleton<MatterCreator>.Instance.Create(mappedid, Context);
                if (mappedMatter != null)
                {
                    return mappedid;
                }
            }

            Matter ma = ConvertMatter(md);

            ma.Classifications.DisableObligatoryRule = true;
            Status r = ma.Save();
            if (r != Status.Success)
            {
                LogError("Importation Error : " + r + " " + ma.Error);
            }
            else
            {
                CreateMapping(ma, "MaitreDossier", md.ID.ToString());
            }

            return r == Status.Success ? ma.Id : 0;

        }

        /// <summary>
        /// Adds a Warning-level notification with a French title and message to bo.Notifications,
        /// so that import problems stay attached to the object concerned.
        /// </summary>
        protected void AddNotification(BusinessObject bo, String title, String msg)
        {
            var n = new Notification(Context);
            n.Level = NotificationLevel.Warning;
            n.Title = title;
            n.Message = msg;
            bo.Notifications.Add(n);
        }

        /// <summary>
        /// Returns a link from bo's class to the item whose French value equals itemValue, in the
        /// definition whose French name equals defName. The definition is created if missing, for
        /// both actor classes or the three matter classes, and the item is created and saved if
        /// missing. Only newly created items go into m_ItemDefs, so an item found by
        /// BTClassification.Find is searched for again on every call.
        /// </summary>
        private ClassificationItemLink GetClassification(String defName, String itemValue, BusinessObject bo)
        {
            ClassificationDef def = null;
            ClassificationItem item = null;
            // Holding the lock across search and creation makes concurrent callers with the same
            // key wait for each other, instead of each creating its own definition or item.
            lock (clasificationLock)
            {
                string mapId = defName + "_" + itemValue;
                if (!m_ItemDefs.TryGetValue(mapId, out item))
                {
                    foreach (var t in BTClassification.GetClassificationDef(this.Context, bo.GetType()))
                    {
                        if (t.Name["fr"] == defName)
                        {
                            def = t;
                            break;
                        }
                    }
                    if (def == null)
                    {
                        Int32[] bos;
                        if (bo is Actor)
                        {
                            bos = new int[]
                            {
                                ClassIds.Get(typeof(PhysicalActor)),
                                ClassIds.Get(typeof(MoralActor))

                            };
                        }
                        else
                        {
                            bos = new int[]
                            {
                                ClassIds.Get(typeof(OBVATO.Core.DataObjects.Matter)),
                                ClassIds.Get(typeof(OBVATO.Core.DataObjects.DevMatter)),
                                ClassIds.Get(typeof(OBVATO.Core.DataObjects.CorporateBookMatter)),
                            };
                        }
                        // The new definition applies to every listed class, so one definition
                        // serves both persons and companies, or every kind of matter.
                        def = BTClassification.CreateClassificationDef(defName, 0, bos, Context);
                    }
                    if (def != null)
                    {
                        item = BTClassification.Find(def, x => x.Value["fr"] == itemValue);
                    }
                    if (item == null)
                    {
                        // The new item is added to the definition's items, saved at once and
                        // cached, so the returned link can use its Id.
                        item = new ClassificationItem(Context);
                        item.SystemId = 0;
                        item.ClassificationDefId = def.Id;
                        item.Value = Singleton<LocalizableStringManager>.Instance.CreateLocalisableString("classification_item_value", itemValue, null, Context, false);
                        item.IsSelectable = true;
                        item.IsActive = true;
                        def.Items.Add(item);
                        item.Save();
                        m_ItemDefs[mapId] = item;
                    }
                }
            }
            if (item != null)
            {
                return new ClassificationItemLink(Context) { ClassificationItemId = item.Id, ObjectClassId = bo.ClassId };
            }
            return null;
        }

        #region mapping functions
        /// <summary>
        /// Finds the IdMapping row with this ExternalClassId and ExternalId whose object class is
        /// Matter or CorporateBookMatter. Exactly one matching row must exist; none or several give
        /// 0. Positive results are cached in m_Matters, which CreateMapping never fills.
        /// </summary>
        public Int32 GetMappedMatterId(String classId, String id)
        {
            int value = 0;

            if (!this.m_Matters.TryGetValue(classId + "|" + id, out value))
            {
                IdMappingCollection ids = new IdMappingCollection(MappingName, Context);
                Criteria criteria = new Criteria();
                criteria.Add(new Criterion(MappingEntity.IdMapping, IdMappingAttributes.ExternalClassId, classId, Criterion.Operators.EqualTo, null), Criteria.LogicalOperartors.And);
                criteria.Add(new Criterion(MappingEntity.IdMapping, IdMappingAttributes.ExternalId, id, Criterion.Operators.EqualTo, null), Criteria.LogicalOperartors.And);


                // The object-class test is built as a nested Criteria so that its OR stays grouped
                // inside the outer AND: classId AND id AND (Matter OR CorporateBookMatter).
                Criteria futile = new Criteria();
                futile.Add(new Criterion(MappingEntity.IdMapping, IdMappingAttributes.ObjectClassId, ClassIds.Get(typeof(OBVATO.Core.DataObjects.Matter)), Criterion.Operators.EqualTo, null), Criteria.LogicalOperartors.And);
                futile.Add(new Criterion(MappingEntity.IdMapping, IdMappingAttributes.ObjectClassId, ClassIds.Get(typeof(OBVATO.Core.DataObjects.CorporateBookMatter)), Criterion.Operators.EqualTo, null), Criteria.LogicalOperartors.Or);


                criteria.Add(futile, Criteria.LogicalOperartors.And);

                if (ids.Load(criteria, 0, 0) == Status.Success && ids.Count == 1)
                {
                    value = ids[0].ObjectId;
                }



                if (value > 0)
                {
                    m_Matters[classId + "|" + id] = value;
                }
            }


            return value;
        }

        /// <summary>
        /// Like GetMappedMatterId, but for PhysicalActor or MoralActor rows, cached in m_Actors.
        /// With readData true and no mapping found, it reads the record through Reader and imports
        /// it: MaitreContact through the contact import, MaitreAvocat through the lawyer import,
        /// MaitreClient through ImportClient. Any other classId just returns 0.
        /// </summary>
        public Int32 GetMappedActorId(String classId, String id, Boolean readData = true)
        {
            int value = 0;

            if (!this.m_Actors.TryGetValue(classId + "|" + id, out value))
            {
                IdMappingCollection ids = new IdMappingCollection(MappingName, Context);
                Criteria criteria = new Criteria();
                criteria.Add(new Criterion(MappingEntity.IdMapping, IdMappingAttributes.ExternalClassId, classId, Criterion.Operators.EqualTo, null), Criteria.LogicalOperartors.And);
                criteria.Add(new Criterion(MappingEntity.IdMapping, IdMappingAttributes.ExternalId, id, Criterion.Operators.EqualTo, null), Criteria.LogicalOperartors.And);

                Criteria futile = new Criteria();
                futile.Add(new Criterion(MappingEntity.IdMapping, IdMappingAttributes.ObjectClassId, ClassIds.Get(typeof(PhysicalActor)), Criterion.Operators.EqualTo, null), Criteria.LogicalOperartors.And);
                futile.Add(new Criterion(MappingEntity.IdMapping, IdMappingAttributes.ObjectClassId, ClassIds.Get(typeof(MoralActor)), Criterion.Operators.EqualTo, null), Criteria.LogicalOperartors.Or);


                criteria.Add(futile, Criteria.LogicalOperartors.And);

                if (ids.Load(criteria, 0, 0) == Status.Success && ids.Count == 1)
                {
                    value = ids[0].ObjectId;
                }


                if (value > 0)
                {
                    m_Actors[classId + "|" + id] = value;
                }
            }

            // The import methods look up their own class with readData false, so this branch never
            // loops back onto the record being imported.
            if (readData && value == 0)
            {
                if (Reader != null)
                {
                    // The import path needs id to be a number; a non-numeric id makes Int32.Parse
                    // throw.
                    Int32 internalId = Int32.Parse(id);

                    if (classId == "MaitreContact")
                    {
                        var contact = Reader.ReadContact(internalId);

                        value = ImportActor(contact);
                    }
                    if (classId == "MaitreAvocat")
                    {
                        var contact = Reader.ReadAvocat(internalId);

                        value = ImportActor(contact);
                    }
                    if (classId == "MaitreClient")
                    {
                        var contact = Reader.ReadClient(internalId);

                        value = ImportClient(contact);
                    }
                }
            }

            return value;
        }

        /// <summary>
        /// Makes the IdMapping row for (classId, id, bo.ClassId) point at bo.Id, creating the row
        /// if needed; an empty id deletes an existing row instead. Actors are also put in m_Actors
        /// at once, so later lookups in this run skip the database.
        /// </summary>
        public void CreateMapping(BusinessObject bo, String classId, String id)
        {
            if (bo is Actor)
            {
                m_Actors[classId + "|" + id] = bo.Id;
            }

            IdMapping item = null;

            IdMappingCollection ids = new IdMappingCollection(MappingName, Context);
            Criteria criteria = new Criteria();
            criteria.Add(new Criterion(MappingEntity.IdMapping, IdMappingAttributes.ExternalClassId, classId, Criterion.Operators.EqualTo, null), Criteria.LogicalOperartors.And);
            criteria.Add(new Criterion(MappingEntity.IdMapping, IdMappingAttributes.ExternalId, id, Criterion.Operators.EqualTo, null), Criteria.LogicalOperartors.And);
            criteria.Add(new Criterion(MappingEntity.IdMapping, IdMappingAttributes.ObjectClassId, bo.ClassId, Criterion.Operators.EqualTo, null), Criteria.LogicalOperartors.And);

            // When several rows match, only the first is updated; the others are left as they are.
            if (ids.Load(criteria, 0, 0) == Status.Success && ids.Count > 0)
            {
                item = ids.FirstOrDefault();

                if (item.ObjectId != bo.Id)
                {
                    item.ObjectId = bo.Id;
                    item.ExternalId = "";
                }
            }


            // A non-empty id means the row is created or overwritten with all four keys and saved
            // straight away.
            if (!String.IsNullOrEmpty(id))
            {
                if (item == null)
                {
                    item = new IdMapping(Context);
                    item.ExternalName = MappingName;
                }

                item.ExternalClassId = classId;
                item.ExternalId = id;
                item.ObjectClassId = bo.ClassId;
                item.ObjectId = bo.Id;
                item.Save();

            }
            else
            {

                if (item != null)
                {
                    item.Delete();
                }
            }
        }

        #endregion

        /// <summary>
        /// Links a person to a company for each source pair. Both contact IDs use readData true, so
        /// unmapped contacts are imported on demand. A person who already has a CompanyId is left
        /// unchanged, so only the first company reached in the list is kept. value is never changed
        /// from true.
        /// </summary>
        public Boolean ImportActorCompanies(List<MaitreCompanyOfContact> companies)
        {
            Boolean value = true;

            foreach (var contcomp in companies)
            {
                var physicalId = GetMappedActorId("MaitreContact", contcomp.ContactID.ToString());
                var moralId = GetMappedActorId("MaitreContact", contcomp.CompanyContactID.ToString());

                if (physicalId > 0 && moralId > 0)
                {
                    PhysicalActor physical = Singleton<ActorCreator>.Instance.Create(physicalId, Context) as PhysicalActor;
                    MoralActor moral = Singleton<ActorCreator>.Instance.Create(moralId, Context) as MoralActor;

                    // CompanyId 0 means no company yet. The person is saved only when the company
                    // actor also loads as a MoralActor.
                    if (physical != null && physical.CompanyId == 0)
                    {
                        if (moral != null)
                        {
                            physical.CompanyId = moralId;
                            physical.Classifications.DisableObligatoryRule = true;
                            physical.Save();
                        }
                    }
                }
            }

            return value;
        }

        public Boolean ImportClient(List<MaitreClient> clients)
        {
            Boolean value = true;

            // Imports each client in list order; the Id that each ImportClient returns is not
            // collected.
            foreach (var client in clients)
            {
                ImportClient(client);
            }

            return value;
        }

        /// <summary>
        /// Turns a source client into a ClientBO on the actor of its contact and returns that
        /// actor's Id, or 0. If the client is already mapped and loads, it is cached and returned.
        /// Otherwise the contact is resolved, importing it if needed. An existing client with the
        /// same trimmed code is reused; if there is none, a ClientBO with that number and an
        /// optional responsible lawyer is saved and mapped. Every outcome, including 0, goes into
        /// ClientDictionary.
        /// </summary>
        public Int32 ImportClient(MaitreClient client)
        {
            int value = 0;


            int mappedCLientId = GetMappedActorId("MaitreClient", client.ID.ToString(), false);
            if (mappedCLientId != 0)
            {
                var mappedClient = Singleton<ActorCreator>.Instance.Create(mappedCLientId, Context);
                if (mappedClient != null)
                {
                    ClientDictionary[client.ID] = mappedCLientId;
                    return mappedCLientId;
                }
            }

            if (client.ClientContactID > 0)
            {

                value = GetMappedActorId("MaitreContact", client.ClientContactID.ToString());

                if (value > 0)
                {
                    ClientBO clientBo = null;

                    var newClientNumber = client.Code.Trim();
                    // A code already in use is reused instead of creating a second client with the
                    // same number. No mapping is written on this path, so the next run repeats
                    // this lookup.
                    if (BTActor.IsUsedClientNumber(newClientNumber,Context))
                    {
                        clientBo = BTActor.GetClientBO(newClientNumber, Context);
                        value = clientBo.ActorId;
                    }
                    else
                    {

                        var actor = Singleton<ActorCreator>.Instance.Create(value, Context);

                        if (actor != null)
                        {
                            clientBo = BTActor.GetClientBO(actor, true);
                            clientBo.Number = newClientNumber;

                            // With no MaitreAvocat mapping, this reads the lawyer through Reader,
                            // and the lawyer import then records it in ERDDictionary for later
                            // matters.
                            var responsibleId = GetMappedActorId("MaitreAvocat", client.AvocatResponsableID.ToString());
                            if (responsibleId > 0 && Singleton<ActorCreator>.Instance.Create(responsibleId, Context) != null)
                            {
                                clientBo.ResponsibleId = responsibleId;
                            }

                            clientBo.Classifications.DisableObligatoryRule = true;
                            // Only a successful save records the MaitreClient mapping; a failure
                            // is logged with the client number and actor Id.
                            if (clientBo.Save() != Status.Success)
                            {
                                LogError("error saving client : " + clientBo.Number + " actor " + actor.Id);
                            }
                            else
                            {
                                CreateMapping(actor, "MaitreClient", client.ID.ToString());

                            }
                        }

                        value = actor.Id;


                    }
                }
            }

            // Stored even when 0, so ConvertMatter reads whatever value this run resolved for the
            // client.
            ClientDictionary[client.ID] = value;
            return value;
        }

        /// <summary>
        /// Every import problem is written at error level to this class's logger, beside any
        /// notification added to the object concerned.
        /// </summary>
        private void LogError(String error)
        {
            Log.Error(error);
        }

        /// <summary>
        /// The logger is created on first use under the class's full name and reused for later
        /// messages.
        /// </summary>
        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.DataImporter.MaitreImporter");
                }

                return m_logger;
            }
        }
    }
}
