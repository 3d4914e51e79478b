/*
 * Builds the platform's business objects from a parsed corporation record.
 * ConvertRENBEDORCorporationToMoralActor creates the company MoralActor with its headquarters
 * address, start date, identification number and a note for the last recorded document.
 * ConvertCorporationInfo then attaches each administrator to that company, so it needs the
 * MoralActor from the first call: people who get no corporate position are added to that company's
 * Contacts rather than to the CorporationInfo. For each administrator, a PhysicalActor is built
 * and deduplicated against a list kept for that one call. Its FunctionName then picks a title,
 * which decides whether the person becomes a shareholder CorpoActor, a director or officer
 * CorpoActor, or a plain contact.
 */
using OBVATO.Core.Corporate.DataObjects;
using OBVATO.Core.DataObjects;
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Utilities;
using OBVATO.Core.BusinessTools;
using OBVATO.Classes;

namespace OBVATO.RENBEDOR.BusinessTool
{
    public class BTESCOBNISCorporation
    {
        #region Create OBVATO Business Object
        /// <summary>
        /// Returns a new MoralActor; fields missing from the record are left unset, for example no
        /// address when MailingAddress is null and no Start when IncorporationDate has no value.
        /// </summary>
        public static MoralActor ConvertRENBEDORCorporationToMoralActor(JCESCOBNISCorporation corpo, Context context, IEnumerable<Country> countries)
        {
            // ---- 1. We create the corporation, set its name and add an address ----
            MoralActor company = new MoralActor(context, ActorType.Moral);
            company.Name = corpo.CorporationName;

            // The Jur gives only one address named mailing address so we set this one as the headquarter address
            if (corpo.MailingAddress != null)
            {
                // The converter may return null, so the result is checked before it is added; this
                // single address is stored under the Headquarters system id.
                Address hqAddress = BTESCAddress.ConvertToJCAddress(corpo.MailingAddress, company, MoralActorAddressSystemIds.Headquarters, context, countries);
                if (hqAddress is not null) company.Addresses.Add(hqAddress);
            }

            if (corpo.IncorporationDate.HasValue) company.Start = corpo.IncorporationDate;

            // CreateIdentificationNumbers adds the number only when its descriptor exists and the
            // value passes IsValid, so an empty or malformed corporation number leaves IdNumbers
            // unchanged.
            CreateIdentificationNumbers(corpo.CorporationNumber, context, company);

            // ---- DOCUMENT RECORDED ----
            GetLastDocumentRecorded(company, corpo, context);

            return company;
        }

        /// <summary>
        /// Expects company to be the MoralActor built from the same record, since fallback contacts
        /// are written into company.Contacts. Administrators is enumerated directly, so it must not
        /// be null.
        /// </summary>
        public static CorporationInfo ConvertCorporationInfo(JCESCOBNISCorporation corporation, MoralActor company, Context context, IEnumerable<Country> countries)
        {
            // ---- 2. Create a CorporateInfo related to the corporation ----
            CorporationInfo corporateInfo = new CorporationInfo(company, context);

            // Create a list to execute linq requests on it
            List<Actor> actors = new List<Actor>();
            // The actors list lives only for this loop, so a person listed under several functions
            // maps to one Actor holding several roles, while deduplication never reaches across
            // corporations.
            foreach (JCESCOBNISAdministrator entity in corporation.Administrators)
            {
                Actor entityActor = CreateEntityActor(entity, context, countries, actors);
                SetCorpoActorFromEntity(entity, entityActor, company, corporateInfo, context);
            }

            // ---- 8. We return the result ----
            return corporateInfo;
        }

        /// <summary>
        /// Maps the exact, case-sensitive FunctionName text to a title through
        /// BTCorpoActor.GetTitle: 3 for SHAREHOLDER, 2 for the four director and chair strings, 1
        /// for the six officer strings. Any other text, including a different casing such as
        /// "Director", returns null and the caller records the person as a contact.
        /// </summary>
        private static ClassificationItem GetEntityType(JCESCOBNISAdministrator entity, Context context)
        {
            switch (entity.FunctionName)
            {
                case "SHAREHOLDER":
                    return BTCorpoActor.GetTitle(3, context);

                case "FIRST DIRECTOR":
                case "DIRECTOR":
                case "CHAIRMAN":
                case "VICE-CHAIR":
                    return BTCorpoActor.GetTitle(2, context);

                case "PRESIDENT":
                case "SECRETARY":
                case "TREASURER":
                case "GENERAL MANAGER":
                case "VICE-PRESIDENT":
                case "ASSISTANT SECRETARY":
                    return BTCorpoActor.GetTitle(1, context);

                default:
                    return null;
            }
        }

        /// <summary>
        /// Returns the first entry in the contact_role list whose English text contains fonction,
        /// ignoring case. Because this is a substring test, "SECRETARY" would also match a longer
        /// English role containing that word. Returns null when the list is missing or nothing
        /// matches, which leaves the contact without a role.
        /// </summary>
        private static LocalizableString ConvertContactRole(string fonction, Context context)
        {
            LocalizableStringList roles = Singleton<LocalizableStringManager>.Instance.GetStringList("contact_role", context);

            if (roles is not null)
            {
                LocalizableString role = roles.Where(x => x.Values["en"].ToLower().Contains(fonction.ToLower())).FirstOrDefault();
                if (role is not null) return role;
            }

            return null;
        }
        #endregion

        #region Corporation Information
        /// <summary>
        /// Adds one Note only when the record has a last recorded document; the note's Date may be
        /// null when the mapper could not parse the source date.
        /// </summary>
        private static void GetLastDocumentRecorded(MoralActor actor, JCESCOBNISCorporation corpo, Context context)
        {
            if (corpo.LastDocumentRecorded != null)
            {
                // With Description "Annual Return", Form "1" and Act_Code "A", the text ends with
                // ": Annual Return (Form 1, Act Code A)".
                string noteValue = "Last document recorded to the profile report of the corporation : " + corpo.LastDocumentRecorded.Description + " (Form " + corpo.LastDocumentRecorded.Form + ", Act Code " + corpo.LastDocumentRecorded.Act_Code + ")";
                Note note = new Note(actor, context);
                note.Value = noteValue;
                note.Date = corpo.LastDocumentRecorded.Date;
                actor.Notes.Add(note);
            }
        }

        /// <summary>
        /// Looks up the MoralActor id-number descriptor whose SystemId is OntarioEnterpriseNumber;
        /// if none is configured for this context, no number is added.
        /// </summary>
        private static void CreateIdentificationNumbers(string corporationNumber, Context context, Actor actor)
        {
            // ---- Identification number ----
            IdNumberDescriptor descriptor = IdNumberDescriptorCollection.Get(typeof(MoralActor), context).Where(x => x.SystemId == MoralActorIdNumbersSystemIds.OntarioEnterpriseNumber).FirstOrDefault();
            if (descriptor != null)
            {
                IdNumber identificationNumber = new IdNumber(descriptor, context);
                identificationNumber.Value = corporationNumber;
                // IsValid gates the add, so a number the descriptor rejects is dropped without any
                // error.
                if (identificationNumber.IsValid()) actor.IdNumbers.Add(identificationNumber);
            }
        }
        #endregion

        #region Administrateur et registrateur
        /// <summary>
        /// Builds a PhysicalActor from the administrator's name and mailing address. It then
        /// returns either a matching actor already in corpoActors or the new one after adding it to
        /// the list. The caller must pass the same list for all administrators of one corporation
        /// for this reuse to work.
        /// </summary>
        private static Actor CreateEntityActor(JCESCOBNISAdministrator entity, Context context, IEnumerable<Country> countries, List<Actor> corpoActors)
        {
            // ---- Here we create the actor who is doing a transaction over the corporation ----
            PhysicalActor physicalActor = new PhysicalActor(context);

            // ---- Main address ----
            if (entity.MailingAddress != null)
            {
                Address auminAddress = BTESCAddress.ConvertToJCAddress(entity.MailingAddress, physicalActor, PhysicalActorAddressSystemIds.Domicile, context, countries);
                if (auminAddress is not null) physicalActor.Addresses.Add(auminAddress);
            }

            physicalActor.FirstName = entity.FirstName;
            // A non-blank middle name is folded into FirstName with one space: FirstName "A" and
            // MiddleName "B" give "A B".
            if(!string.IsNullOrWhiteSpace(entity.MiddleName)) physicalActor.FirstName = physicalActor.FirstName + " " + entity.MiddleName;
            physicalActor.LastName = entity.LastName;

            // ---- The Ojnio dont have gender ----
            physicalActor.Gender = Gender.NotGendered;

            // ---- We search to see if the actor is already created. If yes there is no reason to create it again ----
            // ---- Ex: a director may also be the vice-president, we dont want to create the same person twice so we check if the actor already exist ----
            PhysicalActor existingActor = BTESC.GetExistingPhysicalActorInCorpoInfo(corpoActors, physicalActor, context);
            // When a match is found, the freshly built PhysicalActor, including its address, is
            // discarded and the existing actor is returned as is.
            if (existingActor is not null) return existingActor;
            else
            {
                // ---- The actor is not already in the collection we save it and we return it ----
                corpoActors.Add(physicalActor);
                return physicalActor;
            }
        }

        /// <summary>
        /// Routes one administrator by title. An empty FunctionName adds nothing, and a null title
        /// or unlisted SystemId makes a Contact. SystemId 3 always adds a shareholder CorpoActor,
        /// while SystemIds 1 and 2 add a CorpoActor only when a position is found, falling back to
        /// a Contact otherwise. Every Contact branch uses ConvertContactRole, so Role may still be
        /// null.
        /// </summary>
        private static void SetCorpoActorFromEntity(JCESCOBNISAdministrator entity, Actor entityActor, MoralActor enterpriseActor, CorporationInfo enterpriseCorpo, Context context)
        {
            // ---- Director or administrateur ----
            if (String.IsNullOrEmpty(entity.FunctionName))
            {
                // Do not create anything
            }
            else
            {
                ClassificationItem title = GetEntityType(entity, context);

                // ---- Contact in the Contacts collection ----
                if (title is null)
                {
                    enterpriseActor.Contacts.Add(new Contact(entityActor, enterpriseActor, context)
                    {
                        Role = ConvertContactRole(entity.FunctionName, context)
                    });
                }

                // ---- Administrateur (CorpoActor with type director) ----
                else if (title.SystemId == 1)
                {
                    CorpoActor entityDirector = BTCorpoActor.CreateNewDirector(entityActor, enterpriseCorpo, title);
                    // ConvertAdminPosition knows only PRESIDENT, SECRETARY, TREASURER,
                    // VICE-PRESIDENT, GENERAL MANAGER and ASSISTANT SECRETARY; any other
                    // FunctionName gives null here, and the person becomes a Contact instead of a
                    // CorpoActor.
                    entityDirector.FunctionRef = ConvertAdminPosition(entity.FunctionName, context);

                    if (entityDirector.FunctionRef is not null)
                    {
                        enterpriseCorpo.CorpoActors.Add(entityDirector);
                    }
                    else
                    {
                        enterpriseActor.Contacts.Add(new Contact(entityActor, enterpriseActor, context)
                        {
                            Role = ConvertContactRole(entity.FunctionName, context)
                        });
                    }
                }

                // ---- Registraire (CorpoActor with type officer) ----
                else if (title.SystemId == 2)
                {
                    CorpoActor entityOfficier = BTCorpoActor.CreateNewOfficer(entityActor, enterpriseCorpo, title);
                    // Title 2 roles get their position from ConvertDirectorPosition.
                    entityOfficier.FunctionRef = ConvertDirectorPosition(entity.FunctionName, context);

                    // A null position, for any text ConvertDirectorPosition does not list, sends
                    // the person to Contacts instead.
                    if (entityOfficier.FunctionRef is not null)
                    {
                        enterpriseCorpo.CorpoActors.Add(entityOfficier);
                    }
                    else
                    {
                        enterpriseActor.Contacts.Add(new Contact(entityActor, enterpriseActor, context)
                        {
                            Role = ConvertContactRole(entity.FunctionName, context)
                        });
                    }
                }

                // ---- Actionnaire (CorpoActor with type shareholder) ----
                else if (title.SystemId == 3)
                {
                    // Shareholders get no position lookup, so this branch always adds a
                    // CorpoActor.
                    CorpoActor entityShareholder = BTCorpoActor.CreateNewShareholder(entityActor, enterpriseCorpo);
                    enterpriseCorpo.CorpoActors.Add(entityShareholder);
                }

                // ---- Contact in the contact collection ----
                else
                {
                    enterpriseActor.Contacts.Add(new Contact(entityActor, enterpriseActor, context)
                    {
                        Role = ConvertContactRole(entity.FunctionName, context)
                    });
                }
            }
        }

        /// <summary>
        /// Maps the exact FunctionName text to a TitlesAndFunctions item, using the
        /// AdministratorPositionEnum value as system id; unlisted text returns null, which the
        /// caller treats as no position.
        /// </summary>
        private static ClassificationItem ConvertAdminPosition(string fonction, Context context)
        {
            ClassificationItem position = null;
            switch (fonction)
            {
                case "PRESIDENT":
                    position = BTClassification.GetClassificationItemBySystemId((int)AdministratorPositionEnum.President, ClassificationSystemIds.TitlesAndFunctions, context);
                    break;
                case "SECRETARY":
                    position = BTClassification.GetClassificationItemBySystemId((int)AdministratorPositionEnum.Secretary, ClassificationSystemIds.TitlesAndFunctions, context);
                    break;
                case "TREASURER":
                    position = BTClassification.GetClassificationItemBySystemId((int)AdministratorPositionEnum.Treasurer, ClassificationSystemIds.TitlesAndFunctions, context);
                    break;
                case "VICE-PRESIDENT":
                    position = BTClassification.GetClassificationItemBySystemId((int)AdministratorPositionEnum.VicePresident, ClassificationSystemIds.TitlesAndFunctions, context);
                    break;
                case "GENERAL MANAGER":
                    position = BTClassification.GetClassificationItemBySystemId((int)AdministratorPositionEnum.GeneralManager, ClassificationSystemIds.TitlesAndFunctions, context);
                    break;
                case "ASSISTANT SECRETARY":
                    position = BTClassification.GetClassificationItemBySystemId((int)AdministratorPositionEnum.AssistantSecretary, ClassificationSystemIds.TitlesAndFunctions, context);
                    break;
                default:
                    position = null;
                    break;
            }
            return position;
        }

        /// <summary>
        /// Looks up positions for the title 2 roles. Any other text returns null.
        /// </summary>
        private static ClassificationItem ConvertDirectorPosition(string fonction, Context context)
        {
            ClassificationItem position = null;
            switch (fonction)
            {
                // FIRST DIRECTOR and DIRECTOR share the Director position, so the position alone
                // does not record which of the two it was.
                case "FIRST DIRECTOR":
                case "DIRECTOR":
                    position = BTClassification.GetClassificationItemBySystemId((int)DirectorPositionEnum.Director, ClassificationSystemIds.TitlesAndFunctions, context);
                    break;
                case "CHAIRMAN":
                    position = BTClassification.GetClassificationItemBySystemId((int)DirectorPositionEnum.CEO, ClassificationSystemIds.TitlesAndFunctions, context);
                    break;
                case "VICE-CHAIR":
                    position = BTClassification.GetClassificationItemBySystemId((int)DirectorPositionEnum.ViceCEO, ClassificationSystemIds.TitlesAndFunctions, context);
                    break;
                default:
                    position = null;
                    break;
            }
            return position;
        }
        #endregion

    }
}
