/*
 * Turns an enterprise profile record into domain objects: a MoralActor for the company and a
 * CorporationInfo built around a MoralActor passed in by the caller. The first conversion fills in
 * the names, the addresses, the enterprise number and the activity classifications. The second
 * adds other names, legal systems and employee count, then turns each listed entity into its own
 * physical or moral actor. That entity actor is attached as an incorporator, director, officer or
 * shareholder, or as a contact of the company. Most addresses pass through AddAddressToActor,
 * which drops duplicates by formatted text or postal code. Both conversions log any exception and
 * return null.
 */
using System;
using System.Collections.Generic;
using OBVATO.Core.Corporate.DataObjects;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using System.Linq;
using OBVATO.Classes;
using OBVATO.Core.BusinessTools;
using OBVATO.Utilities.Logging;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;

namespace OBVATO.SYRANOR
{
    /// <summary>
    /// Stateless static helpers: each call builds new actors, so calling one twice on the same
    /// profile produces two separate object graphs.
    /// </summary>
    public static class BTEntrepriseInfoProfile
    {


        /// <summary>
        /// Collects names, addresses, identifiers, classifications and start date onto a fresh
        /// MoralActor. Name and NameEn both receive the single corporate name. On any exception the
        /// partly built actor is dropped and null is returned, so callers must test for null.
        /// </summary>
        public static MoralActor ConvertEntrepriseInfoProfileToMoralActor(REQEnterpriseInfoProfile enterpriseInfoProfile, Context context)
        {
            MoralActor newMoralActor = new MoralActor(context, ActorType.Moral);
            var logger = Logger.GetLogger("BTEntrepriseInfoProfile");
 
            using (var methodLogger = LoggerHelper.CreateMethodLogger(logger, "ConvertEntrepriseInfoProfileToMoralActor"))
            {
                try
                {
                    if (enterpriseInfoProfile.CorporateName != null)
                    {
                        newMoralActor.Name = enterpriseInfoProfile.CorporateName.Name;
                        newMoralActor.NameEn = enterpriseInfoProfile.CorporateName.Name;
                    }
                    // The order of the address steps matters because AddAddressToActor skips
                    // duplicates. For example, if the head office and the mailing address share
                    // the postal code H2X 1Y4, only the head office is added as Headquarters, and
                    // the mailing address is skipped rather than added as Other.
                    if (enterpriseInfoProfile.HeadOfficeAddress != null)
                        AddAddressToActor(newMoralActor, BTCRACAddress.ConvertToJCAddress(enterpriseInfoProfile.HeadOfficeAddress, newMoralActor, MoralActorAddressSystemIds.Headquarters, context));
                    if (enterpriseInfoProfile.MailingAddress != null && enterpriseInfoProfile.MailingAddress.Address != null)
                        AddAddressToActor(newMoralActor, BTCRACAddress.ConvertToJCAddress(enterpriseInfoProfile.MailingAddress.Address, newMoralActor, MoralActorAddressSystemIds.Other, context));
                    
                    if (enterpriseInfoProfile.Establishments != null)
                    {
                        foreach (var establishment in enterpriseInfoProfile.Establishments)
                        {
                            // The principal establishment is left out here. Only secondary
                            // establishments become branch addresses on the company.
                            if (!establishment.IsPrincipal)
                                AddAddressToActor(newMoralActor, BTCRACAddress.ConvertToJCAddress(establishment.Address, newMoralActor, MoralActorAddressSystemIds.Sucursale, context));
                        }
                    }

                    // Adds nothing when the number is empty, fails validation, or is already
                    // present on the actor.
                    CreateIdentificationNumbers(enterpriseInfoProfile.NEQNumber, context, newMoralActor);
                    CreateClassificationActivities(enterpriseInfoProfile.Activity, context, newMoralActor);

                    // Start is only overwritten when the profile carries a creation date;
                    // otherwise the actor keeps the value set by its constructor.
                    if (enterpriseInfoProfile.CreateDate != null)
                       newMoralActor.Start = enterpriseInfoProfile.CreateDate.Date;
                 
                }
                catch (Exception e)
                {
                    // The enterprise number is put into the message so a failed record can be
                    // found in the log.
                    methodLogger.Error("Erreur lors de la conversion la compagnie  #" + enterpriseInfoProfile.NEQNumber + ":" + e.Message);
                    return null;
                }

            }

            return newMoralActor;
        }
 

        /// <summary>
        /// Wraps the given actor in a new CorporationInfo. Two name lists are converted with
        /// different type ids: 0 for OtherNames and 1 for NameList. Both legal-system fields come
        /// from ConvertIncorporationAct, so an unrecognised act code leaves the field null.
        /// Entities are processed last, adding roles to the new CorporationInfo and contacts to the
        /// given actor. Returns null after logging if any step throws.
        /// </summary>
        public static CorporationInfo ConvertEntrepriseInfoProfileToCorporationInfo(REQEnterpriseInfoProfile enterpriseInfoProfile, MoralActor moralActor, Context context)
        {

            CorporationInfo newCorpo = new CorporationInfo(moralActor, context);
            var logger = Logger.GetLogger("BTEntrepriseInfoProfile");
 
            using (var methodLogger = LoggerHelper.CreateMethodLogger(logger, "ConvertEntrepriseInfoProfileToCorporationInfo"))
            {
                try
                {
                    if (enterpriseInfoProfile.OtherNames != null)
                        CreateCorpoOtherNames(enterpriseInfoProfile.OtherNames, newCorpo, 0, context);
                    if (enterpriseInfoProfile.NameList != null)
                        CreateCorpoOtherNames(enterpriseInfoProfile.NameList, newCorpo, 1, context);

                    newCorpo.ImmatriculationDate = enterpriseInfoProfile.RegistrationDate;
                    newCorpo.IntialLegalSystem = ConvertIncorporationAct(enterpriseInfoProfile.IncorporationAct, context);
                    newCorpo.CurrentLegalSystem = ConvertIncorporationAct(enterpriseInfoProfile.CurrentAct, context);
                    // The employee count letter is turned into a localizable string by BTCRAC
                    // rather than stored as a number.
                    newCorpo.NumberEmployees = BTCRAC.getLocalizableStringNumEmployeeFromSYRANORLetter(enterpriseInfoProfile.NbEmployee, context);

                    // Each entity always yields a new actor, even when the same person or company
                    // appears more than once in the list.
                    if (newCorpo != null && enterpriseInfoProfile.Entities != null)
                        CreateEntitiesActors(enterpriseInfoProfile.Entities, moralActor, newCorpo, context);
                
                }
                catch (Exception e)
                {
                    methodLogger.Error("Erreur lors de la conversion la compagnie  #" + enterpriseInfoProfile.NEQNumber + ":" + e.Message);
                    return null;
                }

            }

            return newCorpo;
        }

        /// <summary>
        /// Looks up the Quebec enterprise number descriptor among those defined for MoralActor. If
        /// no such descriptor exists, nothing is added. Callers here pass a MoralActor, which the
        /// cast in the duplicate check relies on.
        /// </summary>
        public static void CreateIdentificationNumbers(string corporationNumber, Context context, Actor actor)
        {
            if (string.IsNullOrEmpty(corporationNumber))
                return;

            IdNumberDescriptor neqDescriptor = IdNumberDescriptorCollection.Get(typeof(MoralActor), context).FirstOrDefault(x => x.SystemId == MoralActorIdNumbersSystemIds.QuebecEnterpriseNumber);
            if (neqDescriptor != null)
            {
                IdNumber neqNumber = new IdNumber(neqDescriptor, context) { Value = corporationNumber };
                if (neqNumber.IsValid())   // Ne pas ajouter si exactement le même no existe déjà
                {
                    if (!(actor as MoralActor).IdNumbers.Any(x => x.Value == corporationNumber))
                        actor.IdNumbers.Add(neqNumber);
                }
            }
        }

        /// <summary>
        /// Loads the CAE classification definition and flattens its item tree. Item codes are
        /// trimmed before comparison, but the profile's codes are compared as they are. A match on
        /// CAE1 is linked with rank 1 and a match on CAE2 with rank 2. If both codes name the same
        /// item, that item gets two links. If the definition fails to load, nothing is added.
        /// </summary>
        static void CreateClassificationActivities(REQActivity activity, Context context, Actor actor)
        {
            if (activity == null)
                return;

            ClassificationDef caeDef = new ClassificationDef(context);
            if (caeDef.Load(new Criterion(ListEntity.ClassificationDef, ClassificationDefAttributes.SystemId, ClassificationSystemIds.Cae)) == Status.Ok)
            {
                List<ClassificationItem> items = caeDef.Items.GetRecursiveList();
                ClassificationItem cae1 = items.FirstOrDefault(x => x.Code.Trim() == activity.CAE1);
                if (cae1 != null)
                    actor.Classifications.Add(new ClassificationItemLink(context) { ClassificationItem = cae1, Rank = 1 });

                ClassificationItem cae2 = items.FirstOrDefault(x => x.Code.Trim() == activity.CAE2);
                if (cae2 != null)
                    actor.Classifications.Add(new ClassificationItemLink(context) { ClassificationItem = cae2, Rank = 2 });
            }
        }

        /// <summary>
        /// The list must not be null; ConvertEntrepriseInfoProfileToCorporationInfo checks this
        /// before calling.
        /// </summary>
        public static void CreateEntitiesActors(List<REQEntity> entities, MoralActor company, CorporationInfo corpo, Context context)
        {
            foreach (var entity in entities)
            {
                Actor entityActor = CreateEntityActor(entity, context);
                SetCorpoActorFromEntity(entity, entityActor, company, corpo, context);
            }
        }

        /// <summary>
        /// One entity can hold several roles at once, and each role is handled independently. Every
        /// director function becomes its own director entry, starting at the director's effective
        /// date. An officer function whose mapping yields no FunctionRef is sent to the contacts
        /// path instead. A shareholder gets exactly one entry, and administrator-of-property
        /// functions always go to contacts.
        /// </summary>
        static void SetCorpoActorFromEntity(REQEntity entity, Actor entityActor, MoralActor enterpriseActor, CorporationInfo enterpriseCorpo, Context context)
        {
            if (entity.IsIncorporator)
            {
                Incorporator newIncorporator = new Incorporator();
                newIncorporator.Actor = entityActor;
                newIncorporator.Corporate = enterpriseCorpo;
                enterpriseCorpo.Incorporators.Add(newIncorporator);
            }
            if (entity.Director != null && entity.Director.Functions != null && entity.Director.Functions.Any())
            {
                foreach (string function in entity.Director.Functions)
                {
                    var corpoActor = BTCorpoActor.CreateNewDirector(entityActor, enterpriseCorpo, BTJEActorToSYRANOREntity.SYRANORFunctionsToJEAdministrateurFunctions(function, context));
                   
                    corpoActor.Start = entity.Director.EffectiveDate;
                    enterpriseCorpo.CorpoActors.Add(corpoActor);
                }
            }
            if (entity.Officer != null && entity.Officer.Functions != null && entity.Officer.Functions.Any())
            {
                foreach (string function in entity.Officer.Functions)
                {
                    CorpoActor officerActor = BTCorpoActor.CreateNewOfficer(entityActor, enterpriseCorpo, BTJEActorToSYRANOREntity.SYRANORFunctionsToJEDirigeantFunctions(function, context));
                    if (officerActor.FunctionRef != null)
                    {
                        enterpriseCorpo.CorpoActors.Add(officerActor);
                    }
                    else
                    {
                        // The whole officer function list is passed, not just the unmapped
                        // function, once for each unmapped function met.
                        AddToContacts(entity.Officer.Functions, enterpriseActor, entityActor, context);
                    }
                }
            }

            if (entity.Shareholder != null)
            {
                CorpoActor shareholder = BTCorpoActor.CreateNewShareholder(entityActor, enterpriseCorpo);
                enterpriseCorpo.CorpoActors.Add(shareholder);
            }
            if (entity.AdministratorProperty != null)
            {
                AddToContacts(entity.AdministratorProperty.Functions, enterpriseActor, entityActor, context);
            }
        }

        /// <summary>
        /// Role mapping and the link between the entity and the enterprise are delegated to
        /// SYRANORFunctionsToJEContactRole, which receives both actors and the full function list.
        /// </summary>
        static void AddToContacts(List<String> functions, MoralActor enterpriseActor, Actor entityActor, Context context)
        {
            Contact newContact = new Contact(entityActor, enterpriseActor, context);
            BTJEActorToSYRANOREntity.SYRANORFunctionsToJEContactRole(functions, enterpriseActor, entityActor, context);
        }

        /// <summary>
        /// A physical person gets trimmed, culture-capitalized names, with the middle name appended
        /// to FirstName after a space. If the first name is empty, the result therefore begins with
        /// that space. Gender is Female only for "F"; any other value, null included, gives Male. A
        /// moral person takes its name from DisplayName, which must not be null. In both branches
        /// the address is added only when its text form is non-empty.
        /// </summary>
        public static Actor CreateEntityActor(REQEntity entity, Context context)
        {
            if (!entity.IsMoralPerson)
            {
                PhysicalActor physicalActor = new PhysicalActor(context);
                if (!String.IsNullOrEmpty(entity.FirstName))
                    physicalActor.FirstName = entity.FirstName.Trim().CapitalizeEachFirstLetterFromPhrase(context.Culture);
                if (!String.IsNullOrWhiteSpace(entity.MiddleName))
                    physicalActor.FirstName += " " + entity.MiddleName.Trim().CapitalizeEachFirstLetterFromPhrase(context.Culture);
                if (!String.IsNullOrEmpty(entity.LastName))
                    physicalActor.LastName = entity.LastName.Trim().CapitalizeEachFirstLetterFromPhrase(context.Culture);
                physicalActor.Gender = entity.Gender == "F" ? Gender.Female : Gender.Male;
              
                if (entity.Address != null && entity.Address.ToString().Length > 0)
                    AddAddressToActor(physicalActor, BTCRACAddress.ConvertToJCAddress(entity.Address, physicalActor, PhysicalActorAddressSystemIds.Domicile, context));

                return physicalActor;
            }
            else
            {
                MoralActor moralActor = new MoralActor(context, ActorType.Moral);
                moralActor.Name = entity.DisplayName.Trim().CapitalizeEachFirstLetterFromPhrase(context.Culture);
                if (entity.Address != null && entity.Address.ToString().Length > 0)
                    AddAddressToActor(moralActor, BTCRACAddress.ConvertToJCAddress(entity.Address, moralActor, MoralActorAddressSystemIds.Headquarters, context));
                return moralActor;
            }
        }

        /// <summary>
        /// The address is added directly, bypassing the duplicate check. A principal establishment
        /// gets a Headquarters address and any other establishment gets a Sucursale address.
        /// </summary>
        public static MoralActor CreateEstablishmentActor(REQEtablishment establishment, Context context)
        {
            MoralActor establishmentMoralActor = new MoralActor(context, ActorType.Moral);
            establishmentMoralActor.Name = establishment.Name;
            establishmentMoralActor.Addresses.Add(BTCRACAddress.ConvertToJCAddress(establishment.Address, establishmentMoralActor, establishment.IsPrincipal ? MoralActorAddressSystemIds.Headquarters : MoralActorAddressSystemIds.Sucursale, context));
            CreateClassificationActivities(establishment.Activity, context, establishmentMoralActor);

            return establishmentMoralActor;
        }

        public static void SetContactsFromEstablishment(Actor establishmentActor, MoralActor enterpriseActor, Context context)
        {
            // Picks the contact role whose French label, lowercased, is "succursale". If none
            // matches, the contact is added with a null Role.
            LocalizableString typeContact = Singleton<LocalizableStringManager>.Instance.GetStringList("contact_role", context).FirstOrDefault(x => x.Values["fr"].ToLowerInvariant() == "succursale");
            enterpriseActor.Contacts.Add(new Contact(establishmentActor, enterpriseActor, context) { Role = typeContact, Rank = enterpriseActor.Contacts.NextRank() }) ;
        }

        /// <summary>
        /// Each source name yields up to two OtherName entries sharing the same dates and type. The
        /// official name is always added, even when empty, while the other-version name is added
        /// only when non-empty. For example, two names where only one has another version give
        /// three entries.
        /// </summary>
        static void CreateCorpoOtherNames(List<REQName> list, CorporationInfo newCorpo, int systemId, Context context)
        {
            LocalizableString type = BTCRAC.GetOtherNameTypeLocalizableString(systemId, context);
            foreach (REQName nom in list)
            {
                OtherName otherName = new OtherName(context);
                OtherName otherNameEn = new OtherName(context);

                otherName.Corporation = newCorpo;
                otherNameEn.Corporation = newCorpo;

               

                otherName.Name = nom.OfficialName;
                otherNameEn.Name = nom.OtherVersionOfficialName;


                otherName.Start = nom.Start;
                otherNameEn.Start = nom.Start;
                otherName.End = nom.End;
                otherNameEn.End = nom.End;
                otherName.Type = type;
                otherNameEn.Type = type;
                newCorpo.OtherNames.Add(otherName);
                if (!String.IsNullOrEmpty(otherNameEn.Name))
                {
                    newCorpo.OtherNames.Add(otherNameEn);

                }

            }

        }

        /// <summary>
        /// Only three act codes are mapped, to corpo_legal_system entries 0, 2 and 4. Any other
        /// code, null included, gives null.
        /// </summary>
        static LocalizableString ConvertIncorporationAct(string act, Context context)
        {
           switch (act)
            {   
                case "024":
                    return Singleton<LocalizableStringManager>.Instance.GetLocalizableString("corpo_legal_system", 0, context, true);
                case "104":
                    return Singleton<LocalizableStringManager>.Instance.GetLocalizableString("corpo_legal_system", 2, context, true);
                case "400":
                    return Singleton<LocalizableStringManager>.Instance.GetLocalizableString("corpo_legal_system", 4, context, true);
                default:
                    return null; 
            }
        }

        /// <summary>
        /// Skips an address that duplicates one already on the actor. An international address is
        /// skipped when another international address has the same formatted text. A North American
        /// address is skipped when an existing North American address has the same raw postal code,
        /// or when an existing international address contains that postal code in its text.
        /// Addresses of any other type are added unconditionally.
        /// </summary>
        static void AddAddressToActor(Actor actor, Address address)
        {
            string formatedAddress = address.FormatedAddress;
            if (address is InternationalAddress)
            {
                string formatedAdd = (address as InternationalAddress).FormatedAddress;

                // Le comparateur par défaut ne distingue pas les NorthAmericanAddress des InternationalAddress

                if (actor.Addresses.Any(x => x is InternationalAddress && (x as InternationalAddress).FormatedAddress == formatedAdd))
                {
                    return;
                }

            }
            else if (address is NorthAmericanAddress)
            {
                
                // Without a postal code there is nothing to compare, so such addresses are always
                // added, and repeated ones accumulate.
                if ((address as NorthAmericanAddress).PostalCode == null)
                {
                    actor.Addresses.Add(address);
                    return;
                }
                string postalCode = (address as NorthAmericanAddress).PostalCode.RawInput;
                
                if (actor.Addresses.Any(x => (((x is NorthAmericanAddress) && ((x as NorthAmericanAddress).PostalCode != null) && ((x as NorthAmericanAddress).PostalCode.RawInput == postalCode))
                    || ((x is InternationalAddress) && !String.IsNullOrEmpty((x as InternationalAddress).FormatedAddress) && ((x as InternationalAddress).FormatedAddress.IndexOf(postalCode) >= 0))
                   )))
                {
                   return;
                }
                    

            }

            // Reached by every address that was not found to be a duplicate.
            actor.Addresses.Add(address);
        }
    }
}
