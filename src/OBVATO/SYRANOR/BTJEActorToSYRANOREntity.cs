/*
 * Turns internal actors, physical or moral, and their corporate roles (administrator, officer,
 * shareholder, incorporator, signatory) into REQ entity records, and maps function codes in both
 * directions. Each role converter except the signatory one first calls a ConvertGeneralData
 * overload to fill the identity, gender or corporate name, entity type and addresses. It then
 * attaches a role object (Director, Officer or Shareholder) holding the mapped two-letter function
 * code and the raw function label. The Fill methods work on an entity that already exists, so one
 * person can carry several roles on the same record. The reverse mappers look up classification
 * items or contact roles through the context.
 */
using Newtonsoft.Json;
using System;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;
using OBVATO.Core.Filter;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core;
using OBVATO.Classes;

namespace OBVATO.SYRANOR
{
    public static class BTJEActorToSYRANOREntity
    {
        /// <summary>
        /// Officer function system ids shared by the forward and reverse officer mappers, so a code
        /// converted one way maps back to the same classification item; 2001 appears only in the
        /// reverse mapping.
        /// </summary>
        private const int OfficerPresidentDirectorSysId = 2000;
        private const int OfficerVicePresidentSysId = 2001;
        private const int OfficerSecretarySysId = 2002;
        private const int OfficerSysId = 2003;

        /// <summary>
        /// Builds a new director entity for a physical actor and returns null for any other actor
        /// type, so callers must check the result. The director gets one function: the mapped code
        /// plus the raw label, and the label is also copied to OtherDescription when the id is not
        /// one of the six known ids.
        /// </summary>
        static public REQNewEntity ConvertAdministrateurToEntity(CorpoActor admin, MoralActor company)
        {
            if (admin.Actor.Type != ActorType.Physical)
                return null;

            REQNewEntity entity = new REQNewEntity();

            ConvertGeneralData(entity, admin.Actor as PhysicalActor);

            entity.Director = new JCCRACDirector();
            // Without a start date, EffectiveDate keeps whatever the new JCCRACDirector holds.
            if (admin.Start.HasValue)
                entity.Director.EffectiveDate = admin.Start;

            entity.Director.SelectedFunctions = new ObservableItemCollection<JCCRACFunctionName>();
            entity.Director.JEFunctions = new List<string>();

            // A null FunctionRef leaves both function lists empty rather than adding a placeholder
            // code.
            if (admin.FunctionRef != null)
            {
                SYRANORAdministrateurFunction SYRANORFuntion = JEAdministrateurFunctionsToSYRANORFunctions(admin.FunctionRef);
                // AU is the mapper's fallback for any unlisted id. Keeping the raw label in
                // OtherDescription lets SYRANORFunctionName show the real title later instead of
                // the bare code.
                if (SYRANORFuntion == SYRANORAdministrateurFunction.AU)
                {
                    entity.Director.OtherDescription = admin.FunctionRef.Value.Value.ToString();
                }

                entity.Director.JEFunctions.Add(admin.FunctionRef.Value.Value);
                entity.Director.SelectedFunctions.Add(new JCCRACFunctionName(SYRANORFuntion.ToString()));
            }
            
            return entity;
        }

        /// <summary>
        /// Same mapping as ConvertAdministrateurToEntity, but onto an entity that may already hold
        /// other roles. Director and its lists are created only when missing, so each call appends
        /// one more function instead of replacing them. EffectiveDate is set only when the Director
        /// is created. Non-physical actors leave the entity untouched.
        /// </summary>
        static public void FillExistingEntityToAdministrateur(REQNewEntity entity, CorpoActor admin)
        {
            if (admin.Actor.Type != ActorType.Physical)
                return;

            // Rewrites the name and address list from the actor; an existing Address survives only
            // if it is still among the actor's active addresses.
            ConvertGeneralData(entity, admin.Actor as PhysicalActor);

            if (entity.Director == null)
            {
                entity.Director = new JCCRACDirector();
                if (admin.Start.HasValue)
                    entity.Director.EffectiveDate = admin.Start;

                entity.Director.SelectedFunctions = new ObservableItemCollection<JCCRACFunctionName>();
                entity.Director.JEFunctions = new List<string>();
            }

            if (admin.FunctionRef != null)
            {
                entity.Director.JEFunctions.Add(admin.FunctionRef.Value.Value);
                SYRANORAdministrateurFunction SYRANORFuntion = JEAdministrateurFunctionsToSYRANORFunctions(admin.FunctionRef);
                if (SYRANORFuntion == SYRANORAdministrateurFunction.AU)
                {
                    entity.Director.OtherDescription = admin.FunctionRef.Value.Value.ToString();
                }

                entity.Director.SelectedFunctions.Add(new JCCRACFunctionName(SYRANORFuntion.ToString()));
            }
            
            
        }

        /// <summary>
        /// Builds a new officer entity for a physical actor, or returns null for other actor types.
        /// Unlike directors, an unmapped officer function is stored as the Undefined code, and no
        /// OtherDescription is filled.
        /// </summary>
        static public REQNewEntity ConvertDirigeantToEntity(CorpoActor dirigeant, MoralActor company)
        {
            if (dirigeant.Actor.Type != ActorType.Physical)
                return null;

            REQNewEntity entity = new REQNewEntity();

            ConvertGeneralData(entity, dirigeant.Actor as PhysicalActor);

            if (entity.Officer == null)
            {
                entity.Officer = new JCCRACOfficer();
                entity.Officer.SelectedFunctions = new ObservableItemCollection<JCCRACFunctionName>();
                entity.Officer.JEFunctions = new List<string>();
            }

            if (dirigeant.FunctionRef != null)
            {
                entity.Officer.JEFunctions.Add(dirigeant.FunctionRef.Value.Value);
                // Ids outside the three mapped ones give Undefined, whose name is still added as
                // the selected function code.
                SYRANORDirigeantFunction SYRANORFuntionName = JEDirigeantFunctionsToSYRANORFunctions(dirigeant.FunctionRef);
                entity.Officer.SelectedFunctions.Add(new JCCRACFunctionName(SYRANORFuntionName.ToString()));
            }

            return entity;
        }

        /// <summary>
        /// Adds an officer role to an existing entity, creating Officer only when absent, so
        /// repeated calls append functions. Order of calls matters: the exclusion flag below is set
        /// only if the administrator part was filled before this call.
        /// </summary>
        static public void FillExistingEntityToDirigeant( REQNewEntity entity, CorpoActor dirigeant)
        {
            if (dirigeant.Actor.Type != ActorType.Physical)
                return;

            ConvertGeneralData(entity, dirigeant.Actor as PhysicalActor);

            if (entity.Officer == null)
            {
                entity.Officer = new JCCRACOfficer();
                entity.Officer.SelectedFunctions = new ObservableItemCollection<JCCRACFunctionName>();
                entity.Officer.JEFunctions = new List<string>();
            }

            if (dirigeant.FunctionRef != null)
            {
                SYRANORDirigeantFunction SYRANORFuntionName = JEDirigeantFunctionsToSYRANORFunctions(dirigeant.FunctionRef);
                entity.Officer.SelectedFunctions.Add(new JCCRACFunctionName(SYRANORFuntionName.ToString()));

                entity.Officer.JEFunctions.Add(dirigeant.FunctionRef.Value.Value);
            }

            // Si nous avons déjà un administrateur, ne pas ajouter le même individu comme dirigeant
            if (entity.Director != null)
            {
                // The flag is set for any Director present on the entity, whichever call created
                // it, and is never cleared here.
                entity.Officer.REQExclude = true;
            }
        }

        
        /// <summary>
        /// Adds a shareholder role, creating the entity when none is passed. The rank is the number
        /// of incorporation entities already holding a shareholder plus one; for example, two
        /// existing shareholders give rank 3. Without an incorporation the rank stays 0.
        /// Shareholder is always replaced by a new object, so earlier shareholder data on a reused
        /// entity is discarded.
        /// </summary>
        static public REQNewEntity ConvertActionnaireToEntity(CorpoActor actionnaire, JCCRACQuebecIncorporation incorporation, Context context, REQNewEntity entity = null)
        {
            int intActionnairesCounter = 0;
            if (incorporation != null)
            {
                intActionnairesCounter = incorporation.NewEntity.Where(x => x.Shareholder != null).Count();
                intActionnairesCounter++;
            }
            
            if (entity == null)
                entity = new REQNewEntity();
            
            // Any actor that is not physical is treated as a moral actor.
            if (actionnaire.Actor as PhysicalActor != null)
            {
                ConvertGeneralData(entity, actionnaire.Actor as PhysicalActor);
                entity.Shareholder = new JCCRACShareholder();
            }
            else
            {
                // L'actionnaire est une Personnee Morale
                ConvertShareholderMoralActorToEntity(actionnaire.Actor as MoralActor, entity, context);
            }

            entity.Shareholder.Rank = intActionnairesCounter;
            
            return entity;
        }

        /// <summary>
        /// CorporateName is set here and set again by ConvertGeneralData from the same DisplayName;
        /// the shareholder object is created before the general data are copied.
        /// </summary>
        private static void ConvertShareholderMoralActorToEntity(MoralActor actionnaire, REQNewEntity entity, Context context)
        {
            entity.CorporateName = actionnaire.DisplayName;
            entity.Shareholder = new JCCRACShareholder();
            ConvertGeneralData(entity, actionnaire, context);
        }

        /// <summary>
        /// The context parameter is not used by this overload; only the physical general data and
        /// the incorporator flag are set.
        /// </summary>
        static public REQNewEntity ConvertIncorporatorToEntity(PhysicalActor fondateur, Context context)
        {
            REQNewEntity entity = new REQNewEntity();

            ConvertGeneralData(entity, fondateur);
            entity.IsIncorporator = true;

            return entity;
        }

        /// <summary>
        /// Setting IsIncorporator before ConvertGeneralData is harmless, since that method does not
        /// touch the flag.
        /// </summary>
        static public REQNewEntity ConvertIncorporatorToEntity(MoralActor fondateur, Context context)
        {
            REQNewEntity entity = new REQNewEntity();

            entity.IsIncorporator = true;

            ConvertGeneralData(entity, fondateur, context);

            return entity;
        }

        /// <summary>
        /// Builds a signatory record without ConvertGeneralData, so ActorId and AvailableAddresses
        /// are not set. The only address taken is the first office address that has no end date or
        /// ends in the future; if there is none, Address is left as the new entity holds it.
        /// </summary>
        static public REQNewEntity ConvertCurrentActorToSignatoryEntity(PhysicalActor actor, Context context)
        {
            REQNewEntity entity = new REQNewEntity();

            entity.FirstName = actor.FirstName;
            entity.LastName = actor.LastName;
            entity.EntityType = "PHY";

            // NotGendered is sent as "M"; every other value not equal to Male is sent as "F".
            if (actor.Gender == Gender.Male || actor.Gender == Gender.NotGendered)
                entity.Gender = "M";
            else
                entity.Gender = "F";

            JCCRACSignatory signatory = new JCCRACSignatory();
            signatory.SignatoryTypeName = SYRANORSignatory.Personne;

            Address jeAdress = actor.Addresses.FirstOrDefault(x => x.Type != null && x.Type.SystemId == PhysicalActorAddressSystemIds.Office && (x.End > DateTime.Now || x.End == null) );
            if (jeAdress != null)
                entity.Address = BTCRACAddress.ConvertToSYRANOR(jeAdress);
            entity.Signatory = signatory;

            return entity;
        }

        /// <summary>
        /// Copies the identity of a physical actor and returns the same entity, which lets callers
        /// cast the result back to their subtype. AvailableAddresses holds every typed address with
        /// no end date or an end after now, so an address ending exactly now counts as ended.
        /// </summary>
        static public REQBaseEntity ConvertGeneralData(REQBaseEntity entity, PhysicalActor actor)
        {
            entity.ActorId = actor.Id;
            entity.FirstName = actor.FirstName;
            entity.LastName = actor.LastName;

            entity.AvailableAddresses = BTCRACAddress.ConvertToSYRANOR(actor.Addresses.Where(x => x.Type != null && (x.End == null || x.End > DateTime.Now))).ToList();

            // An existing Address is kept only if it equals one of the active addresses. Otherwise
            // it is replaced by the first active domicile or residence address. For example, an
            // office address chosen earlier that has since ended is not in the list, so it is
            // swapped for the domicile.
            if (entity.Address == null || !entity.AvailableAddresses.Any(x => x.Equals(entity.Address)))
                entity.Address = BTCRACAddress.ConvertToSYRANOR(actor.Addresses.FirstOrDefault(x => x.Type != null && (x.End == null || x.End > DateTime.Now) && (x.Type.SystemId == PhysicalActorAddressSystemIds.Domicile || x.Type.SystemId == PhysicalActorAddressSystemIds.Residence)));
                
            if (actor.Gender == Gender.Male || actor.Gender == Gender.NotGendered)
                entity.Gender = "M";
            else
                entity.Gender = "F";
            entity.EntityType = "PHY";

            return entity;
        }

        /// <summary>
        /// Copies a moral actor's id, name and "CIE" type, then loads its corporation info by actor
        /// id. The incorporation act is assigned only when that load reports Loaded and a current
        /// legal system exists. The signature names come from the first contact whose French role
        /// label is either form of the representative title, and only when that contact is a
        /// physical actor.
        /// </summary>
        static public REQBaseEntity ConvertGeneralData(REQBaseEntity entity, MoralActor actor, Context context)
        {
            entity.ActorId = actor.Id;
            entity.EntityType = "CIE";
            entity.CorporateName = actor.DisplayName;
            
            // Extraire le numéro de constitution
            OBVATO.Core.Corporate.DataObjects.CorporationInfo corpInfo = new OBVATO.Core.Corporate.DataObjects.CorporationInfo(actor, context);
            if (corpInfo.Load(new Criterion(CorporateEntities.CorporationInfo, CorporationInfoAttributes.ActorId, actor.Id)) == Status.Loaded)
            {
                if (corpInfo.CurrentLegalSystem != null)
                {
                    AssignIncorporationAct(corpInfo.CurrentLegalSystem, entity);
                }
            }

            // Extraire le nom du représentant
            Contact rep = actor.Contacts.Where(x => x.Role != null && (x.Role.Values["fr"] == "Représentant" || x.Role.Values["fr"] == "Représentant(e)")).FirstOrDefault();
            if (rep != null && rep.Actor is PhysicalActor)
            {
                entity.FirstNameSignature = (rep.Actor as PhysicalActor).FirstName;
                entity.LastNameSignature = (rep.Actor as PhysicalActor).LastName;
            }
                            
            // Unlike the physical overload, every address is offered here, with no filter on type
            // or end date.
            entity.AvailableAddresses = BTCRACAddress.ConvertToSYRANOR(actor.Addresses).ToList();

            // The fallback is the first active headquarters address; when there is none, Address
            // becomes null even if other addresses exist.
            if (entity.Address == null || !entity.AvailableAddresses.Any(x => x.Equals(entity.Address)))
            {
                Address siegeSocial = actor.Addresses.FirstOrDefault(x => x.Type != null && x.Type.SystemId == MoralActorAddressSystemIds.Headquarters && (x.End == null || x.End > DateTime.Now));
                entity.Address = siegeSocial != null ? BTCRACAddress.ConvertToSYRANOR(siegeSocial) : null;
            }
            
            return entity;
        }

        /// <summary>
        /// Maps an officer function item to its SYRANOR code; the item is dereferenced without a
        /// null check, so callers must pass a non-null item. Vice-president and every other id give
        /// Undefined.
        /// </summary>
        public static SYRANORDirigeantFunction JEDirigeantFunctionsToSYRANORFunctions(ClassificationItem JEFunctions)
        {
            SYRANORDirigeantFunction SYRANORFunctions;
            switch (JEFunctions.SystemId)
            {
                case OfficerPresidentDirectorSysId:
                    SYRANORFunctions = SYRANORDirigeantFunction.PR;
                    break;
                case OfficerSysId:
                    SYRANORFunctions = SYRANORDirigeantFunction.PD;
                    break;
                case OfficerSecretarySysId:
                    SYRANORFunctions = SYRANORDirigeantFunction.SE;
                    break;
                default:
                    SYRANORFunctions = SYRANORDirigeantFunction.Undefined;
                    break;
            }

            return SYRANORFunctions;
        }

        /// <summary>
        /// Reverse of the officer mapping: "VP" resolves to the vice-president item, and any other
        /// unknown code, "Undefined" included, returns null.
        /// </summary>
        public static ClassificationItem SYRANORFunctionsToJEDirigeantFunctions(string SYRANORFunction, Context context)
        {
            ClassificationItem jeFunction =  null;
            switch (SYRANORFunction)
            {
                case "PR":
                    jeFunction = OBVATO.Core.BusinessTools.BTClassification.GetClassificationItemBySystemId(OfficerPresidentDirectorSysId, ClassificationSystemIds.TitlesAndFunctions, context);
                    break;
                case "PD":
                    jeFunction = OBVATO.Core.BusinessTools.BTClassification.GetClassificationItemBySystemId(OfficerSysId, ClassificationSystemIds.TitlesAndFunctions, context);
                    break;
                case "VP":
                    jeFunction = OBVATO.Core.BusinessTools.BTClassification.GetClassificationItemBySystemId(OfficerVicePresidentSysId, ClassificationSystemIds.TitlesAndFunctions, context);
                    break;
                case "SE":
                    jeFunction = OBVATO.Core.BusinessTools.BTClassification.GetClassificationItemBySystemId(OfficerSecretarySysId, ClassificationSystemIds.TitlesAndFunctions, context);
                    break;
            }

            return jeFunction;
        }

        /// <summary>
        /// Returns the display text for a function code. For the AU code it returns the stored
        /// OtherDescription when the object is an officer or a property administrator; any other
        /// object, a director included, gets the code itself, for example "AU".
        /// </summary>
        public static string SYRANORFunctionName(string SYRANORFunction, object entite)
        {
            if (SYRANORFunction == SYRANORAdministrateurFunction.AU.ToString() || SYRANORFunction == SYRANORAdministrateurBienAutruiFunction.AU.ToString())
            {
                if (entite is JCCRACOfficer)
                {
                    return (entite as JCCRACOfficer).OtherDescription;
                }
                else if (entite is JCCRACAdministratorProperty)
                {
                    return (entite as JCCRACAdministratorProperty).OtherDescription;
                }
            }
            
            return SYRANORFunction.ToString();
            
        }

        /// <summary>
        /// A null item is switched on as 0 instead of throwing. Any id that matches none of the six
        /// cases becomes AU, which is why the callers then keep the free-text label.
        /// </summary>
        static public SYRANORAdministrateurFunction JEAdministrateurFunctionsToSYRANORFunctions(ClassificationItem JEFunctions)
        {
            
            int functionid = JEFunctions != null ? JEFunctions.SystemId : default(int);
            SYRANORAdministrateurFunction SYRANORFunctions;
            switch (functionid)
            {
                case DataFunctionsSysIds.Director:
                    SYRANORFunctions = SYRANORAdministrateurFunction.AD;
                    break;
                case DataFunctionsSysIds.VP:
                    SYRANORFunctions = SYRANORAdministrateurFunction.VP;
                    break;
                case DataFunctionsSysIds.President:
                    SYRANORFunctions = SYRANORAdministrateurFunction.PR;
                    break;
                case DataFunctionsSysIds.Secretary:
                    SYRANORFunctions = SYRANORAdministrateurFunction.SE;
                    break;
                case DataFunctionsSysIds.Treasurer:
                    SYRANORFunctions = SYRANORAdministrateurFunction.ST;
                    break;
                case DataFunctionsSysIds.Treasury:
                    SYRANORFunctions = SYRANORAdministrateurFunction.TR;
                    break;
                default:
                    SYRANORFunctions = SYRANORAdministrateurFunction.AU;
                    break;
            }

            return SYRANORFunctions;
        }

        /// <summary>
        /// Reverse of the administrator mapping. Unlike the officer version, unknown codes, AU
        /// included, resolve to the Other item rather than null.
        /// </summary>
        static public ClassificationItem SYRANORFunctionsToJEAdministrateurFunctions(string SYRANORFunction, Context context)
        {
            ClassificationItem jeFunction = null;
            switch (SYRANORFunction)
            {
                case "AD":
                    jeFunction = OBVATO.Core.BusinessTools.BTClassification.GetClassificationItemBySystemId(DataFunctionsSysIds.Director, ClassificationSystemIds.TitlesAndFunctions, context);
                    break;
                case "VP":
                    jeFunction = OBVATO.Core.BusinessTools.BTClassification.GetClassificationItemBySystemId(DataFunctionsSysIds.VP, ClassificationSystemIds.TitlesAndFunctions, context);
                    break;
                case "PR":
                    jeFunction = OBVATO.Core.BusinessTools.BTClassification.GetClassificationItemBySystemId(DataFunctionsSysIds.President, ClassificationSystemIds.TitlesAndFunctions, context);
                    break;
                case "SE":
                    jeFunction = OBVATO.Core.BusinessTools.BTClassification.GetClassificationItemBySystemId(DataFunctionsSysIds.Secretary, ClassificationSystemIds.TitlesAndFunctions, context);
                    break;
                case "ST":
                    jeFunction = OBVATO.Core.BusinessTools.BTClassification.GetClassificationItemBySystemId(DataFunctionsSysIds.Treasurer, ClassificationSystemIds.TitlesAndFunctions, context);
                    break;
                case "TR":
                    jeFunction = OBVATO.Core.BusinessTools.BTClassification.GetClassificationItemBySystemId(DataFunctionsSysIds.Treasury, ClassificationSystemIds.TitlesAndFunctions, context);
                    break;
                default:
                    jeFunction = OBVATO.Core.BusinessTools.BTClassification.GetClassificationItemBySystemId(DataFunctionsSysIds.Other, ClassificationSystemIds.TitlesAndFunctions, context);
                    break;
            }

            return jeFunction;
        }

        /// <summary>
        /// Adds one new contact to ContactOf for each non-empty code in the list, so the same code
        /// given twice adds two contacts. Unknown codes get the Undefined role. First throws if the
        /// "contact_role" list has no entry with the needed system id.
        /// </summary>
        static public void SYRANORFunctionsToJEContactRole(List<string> SYRANORFunction, Actor ContactOf, Actor Contact, Context context)
        {
            
            LocalizableString role = null;
            var localizableStringManager = OBVATO.Utilities.Singleton<LocalizableStringManager>.Instance;
            LocalizableStringList contactRoles = localizableStringManager.GetStringList("contact_role", context);
            
            foreach (string item in SYRANORFunction)
            {
                
                if (!String.IsNullOrEmpty(item))
                {
                    switch (item)
                    {
                        case "CU":
                            role = contactRoles.First(x => x.SystemId == DataContactsRolesSysIds.Custodian);
                            break;
                        case "FI":
                            role = contactRoles.First(x => x.SystemId == DataContactsRolesSysIds.Attorney);
                            break;
                        case "LI":
                            role = contactRoles.First(x => x.SystemId == DataContactsRolesSysIds.Liquidator);
                            break;
                        case "SQ":
                            role = contactRoles.First(x => x.SystemId == DataContactsRolesSysIds.Valuator);
                            break;
                        case "SY":
                            role = contactRoles.First(x => x.SystemId == DataContactsRolesSysIds.TrusteeInBankruptcy);
                            break;
                        default:
                            role = role = contactRoles.First(x => x.SystemId == DataContactsRolesSysIds.Undefined);
                            break;
                    }
                    // The contact is built with the second actor as its subject and ContactOf as
                    // its owner, and the role chosen in this iteration is assigned to it.
                    Contact contact = new Contact(Contact, ContactOf, context);
                    contact.Role = role;

                    ContactOf.Contacts.Add(contact);
                }
            }
        }

        /// <summary>
        /// Sets the incorporation act code and its full name on the entity. The three listed
        /// statutes take a fixed code, with the name read from IncorporationActList by that code.
        /// Any other statute gets "300", and its French label fills both OtherIncorporationAct and
        /// the full name.
        /// </summary>
        static private void AssignIncorporationAct(LocalizableString JEIncorporationAct, REQBaseEntity entity)
        {
            string id = "";
            string fullNameText = "";
            switch (JEIncorporationAct.SystemId)
            {
                case CorporateStatutes.QCBusinessCorporationAct:
                    id = "024";
                    fullNameText = REQBaseEntity.IncorporationActList[id];
                    break;
                case CorporateStatutes.QCCompaniesAct:
                    id = "104";
                    fullNameText = REQBaseEntity.IncorporationActList[id];
                    break;
                case CorporateStatutes.QC1977CompaniesAct:
                    id = "400";
                    fullNameText = REQBaseEntity.IncorporationActList[id];
                    break;
                default:
                    id = "300";
                    entity.OtherIncorporationAct = JEIncorporationAct.Values["fr"];
                    fullNameText = JEIncorporationAct.Values["fr"];
                    break;
            }

            entity.IncorporationAct = id;
            entity.IncorporationActFullName = fullNameText;
        }
    }
}
