/*
 * Turns a COVR company profile into the platform's corporate objects. ConvertToMoralActor builds
 * the company itself from its name, incorporation number, incorporation date and mailing address.
 * ConvertCorporationInfo then takes that actor and attaches directors, officers and shareholders
 * as corporate roles. All three role passes share one list of people already created, so a person
 * named in several roles becomes a single PhysicalActor. The order of the passes therefore decides
 * which record's address data is kept.
 */
using OBVATO.RENBEDOR.BusinessTool.Rules;
using OBVATO.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.Corporate.DataObjects;
using OBVATO.Core.DataObjects;
using OBVATO.Core.BusinessTools;
using OBVATO.RENBEDOR.Exceptions;
using OBVATO.Classes;

namespace OBVATO.RENBEDOR.BusinessTool
{
    /// <summary>
    /// Stateless helper with only static methods, so it holds no data between conversions.
    /// </summary>
    public class BTESCCOVRProfile
    {
        /// <summary>
        /// Create a moral actor based on a COVR profile
        /// </summary>
        /// <param name="Profile"></param>
        /// <param name="context"></param>
        /// <returns></returns>        
        public static MoralActor ConvertToMoralActor(JCESCCOVRProfile Profile, Context context)
        {
            // Only the name, one id number, the start date and one headquarters address come from
            // the profile; every other property keeps whatever the constructor sets.
            MoralActor actor = new MoralActor(context, OBVATO.Core.DataObjects.ActorType.Moral);
            actor.Name = Profile.BusinessLegalName;
            CreateIdentificationNumbers(Profile.RegistrationIncorporationNumber, actor, context);
            SetExistanceDate(Profile.RegistrationIncorporationDate, actor);
            SetHeadQuarters(Profile.MailingAddress, actor, context);
            return actor;
        }

        /// <summary>
        /// Create a CorporationInfo based on a COVR profile
        /// </summary>
        /// <param name="Profile"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        public static CorporationInfo ConvertCorporationInfo(JCESCCOVRProfile Profile, MoralActor actor, Context context)
        {
            // The actor passed in is expected to be the one returned by ConvertToMoralActor for
            // the same profile, since the profile's own company data is not read here.
            CorporationInfo result = new CorporationInfo(actor, context);

            // This list lives for one call and is shared by all three passes, so duplicate
            // detection works across roles as well as within one role.
            List<Actor> corpoActors = new List<Actor>();
            // Each section is optional. A null list skips that role entirely, while an empty list
            // simply adds nothing.
            if (Profile.Directors != null)
                SetDirectors(Profile.Directors, result, context, corpoActors);
            if (Profile.Officers != null)
                SetOfficers(Profile.Officers, result, context, corpoActors);
            if (Profile.Shareholders != null)
                SetShareholders(Profile.Shareholders, result, context, corpoActors);

            return result;
        }
        static void CreateIdentificationNumbers(string corporationNumber, MoralActor actor, Context context)
        {
            //Federal Enterprise number
            IdNumberDescriptor descriptor = IdNumberDescriptorCollection.Get(typeof(MoralActor), context).Where(x => x.SystemId == MoralActorIdNumbersSystemIds.FederalEnterpriseNumber).FirstOrDefault();
            if (descriptor != null)
            {
                IdNumber idnumber = new IdNumber(descriptor, context)
                {
                    Value = corporationNumber
                };
                //Important: check if valid ...
                if (idnumber.IsValid())
                    actor.IdNumbers.Add(idnumber);
            }
        }
        static void SetExistanceDate(DateTime? Date, MoralActor actor)
        {
            // A missing date leaves the constructor's Start value unchanged rather than clearing
            // it.
            if (Date.HasValue)
            {
                actor.Start = Date;
            }
        }
        static void SetHeadQuarters(string Addresse, MoralActor actor, Context context)
        {
            // The address is only added when the parser returns a result. If it cannot make an
            // address from the text, the company has no headquarters address and no error is
            // raised.
            if (!string.IsNullOrEmpty(Addresse))
            {
                InternationalAddress address = BTESCAddress.ConvertToJCInternationalAddress(actor, Addresse, context);
                if (address != null)
                {
                    // The address type is resolved as a localized list entry using the
                    // headquarters id from the address's own list type.
                    address.Type = Singleton<LocalizableStringManager>.Instance.GetLocalizableString(address.ListTypeName, MoralActorAddressSystemIds.Headquarters, context, true);
                    actor.Addresses.Add(address);
                }
            }
        }
        static void SetDirectors(List<JCESCCOVRDirector> directors, CorporationInfo corpoInfo, Context context, List<Actor> corpoActors)
        {
            foreach (JCESCCOVRDirector director in directors)
            {
                bool add = false;//this is to save time checking if a actor with this coordinates already exist.
                // A new actor is always built first, because the lookup needs its converted name
                // and address to find a match.
                PhysicalActor actor = new PhysicalActor(context);
                ConvertDirectorGeneralData(director, actor, context);
                // When a match is found, the freshly built actor and its address are discarded,
                // and the earlier record is linked to this role as well.
                PhysicalActor existingActor = BTESC.GetExistingPhysicalActorInCorpoInfo(corpoActors, actor, context);
                if (existingActor != null)
                {
                    add = true;
                    actor = existingActor;
                }

                // Directors are classified with ConvertAdminPosition. An unlisted position yields
                // a null function item.
                CorpoActor directorCorpo = BTCorpoActor.CreateNewDirector(actor, corpoInfo, ConvertAdminPosition(director.Position, context));
                // A role whose function could not be resolved is skipped. The person is then not
                // added to the shared list either, so a later role cannot match against them.
                if (directorCorpo.FunctionRef != null)
                {
                    corpoInfo.CorpoActors.Add(directorCorpo);

                    // A true add means the actor came from the shared list, so it is not added a
                    // second time.
                    if (!add)
                        corpoActors.Add(actor);//add the actor to the list of same actors
                }
            }
        }
        static void SetOfficers(List<JCESCCOVRDirector> officers, CorporationInfo corpoInfo, Context context, List<Actor> corpoActors)
        {
            foreach (JCESCCOVRDirector director in officers)
            {
                bool add = false;
                PhysicalActor actor = new PhysicalActor(context);
                ConvertDirectorGeneralData(director, actor, context);
                PhysicalActor existingActor = BTESC.GetExistingPhysicalActorInCorpoInfo(corpoActors, actor, context);
                if (existingActor != null)
                {
                    add = true;
                    actor = existingActor;
                }

                // Officers are classified with ConvertDirectorPosition, which maps a different set
                // of position strings than ConvertAdminPosition.
                CorpoActor directorCorpo = BTCorpoActor.CreateNewOfficer(actor, corpoInfo, ConvertDirectorPosition(director.Position, context));
                if (directorCorpo.FunctionRef != null)
                {
                    corpoInfo.CorpoActors.Add(directorCorpo);

                    if (!add)
                        corpoActors.Add(actor);//add the actor to the list of same actors
                }
            }
        }
        static void SetShareholders(List<JCESCCCOVRShareholders> shareholders, CorporationInfo corpoInfo, Context context, List<Actor> corpoActors)
        {
            foreach (JCESCCCOVRShareholders SH in shareholders)
            {
                bool add = false;
                PhysicalActor actor = new PhysicalActor(context);
                ConvertShareHolderGeneralData(SH, actor, context);
                //Important, check si l'actor que l'on s'aprete à créer existe déjà, ça peut arriver (nominatif et bénéficiaire) et ca evite de créer 2 fois le mêmee datafile
                PhysicalActor existingActor = BTESC.GetExistingPhysicalActorInCorpoInfo(corpoActors, actor, context);
                if (existingActor != null)
                {
                    add = true;
                    actor = existingActor;
                }

                // Shareholders get no function check, so every entry produces a role, even when
                // the name could not be split.
                CorpoActor directorCorpo = BTCorpoActor.CreateNewShareholder(actor, corpoInfo);
                corpoInfo.CorpoActors.Add(directorCorpo);

                // Every newly created shareholder actor enters the shared list.
                if (!add)
                    corpoActors.Add(actor);//add the actor to the list of same actors
            }
        }
        static void ConvertDirectorGeneralData(JCESCCOVRDirector Director, PhysicalActor actor, Context context)
        {
            if (!string.IsNullOrEmpty(Director.Address))
            {
                // Only people from the director and officer lists get an address. Shareholders are
                // matched on their converted name data alone.
                InternationalAddress address = BTESCAddress.ConvertToJCInternationalAddress(actor, Director.Address, context);
                if (address != null)
                {
                    address.Type = Singleton<LocalizableStringManager>.Instance.GetLocalizableString(address.ListTypeName, PhysicalActorAddressSystemIds.Domicile, context, true);
                    actor.Addresses.Add(address);
                }
            }

            // The names are set only when there are exactly two space-separated parts. For
            // example, "Ann Lee" gives FirstName "Ann" and LastName "Lee". "Ann Marie Lee", or a
            // double space, gives three parts and leaves both names unset. Name must not be null,
            // since Split is called on it directly.
            string[] NamePart = Director.Name.Split(' ');
            if (NamePart.Count() == 2)
            {
                actor.FirstName = NamePart[0];
                actor.LastName = NamePart[1];
            }
            actor.Gender = Gender.Male;// we just don't know
        }
        static void ConvertShareHolderGeneralData(JCESCCCOVRShareholders SH, PhysicalActor actor, Context context)
        {

            // Uses the same two-part rule as for directors, so a single-word or three-word name
            // leaves both fields empty.
            string[] NamePart = SH.Name.Split(' ');
            if (NamePart.Count() == 2)
            {
                actor.FirstName = NamePart[0];
                actor.LastName = NamePart[1];
            }
            actor.Gender = Gender.Male;// we just don't know
        }
        /// <summary>
        /// A function must be return, normaly it should work'
        /// </summary>
        /// <param name="fonction"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        static ClassificationItem ConvertAdminPosition(String fonction, Context context)
        {
            // The match is exact and case sensitive, and a null position falls through to default.
            // "DIRECTOR" and "GENERAL MANAGER" both map to item 1005.
            switch (fonction)
            {
                case "DIRECTOR":
                    // Each position is looked up by a numeric system id in the
                    // titles-and-functions classification. The item returned depends on that
                    // classification's data for the given context.
                    return BTClassification.GetClassificationItemBySystemId(1005, Classes.ClassificationSystemIds.TitlesAndFunctions, context);
                case "PRESIDENT":
                    return BTClassification.GetClassificationItemBySystemId(1000, Classes.ClassificationSystemIds.TitlesAndFunctions, context);
                case "SECRETARY":
                    return BTClassification.GetClassificationItemBySystemId(1002, Classes.ClassificationSystemIds.TitlesAndFunctions, context);
                case "TREASURER":
                    return BTClassification.GetClassificationItemBySystemId(1003, Classes.ClassificationSystemIds.TitlesAndFunctions, context);
                case "VICE-PRESIDENT":
                    return BTClassification.GetClassificationItemBySystemId(1001, Classes.ClassificationSystemIds.TitlesAndFunctions, context);
                case "GENERAL MANAGER":
                    return BTClassification.GetClassificationItemBySystemId(1005, Classes.ClassificationSystemIds.TitlesAndFunctions, context);
                case "ASSISTANT SECRETARY":
                    return BTClassification.GetClassificationItemBySystemId(1004, Classes.ClassificationSystemIds.TitlesAndFunctions, context);
                default:
                    return null;
            }
        }
        /// <summary>
        /// A function must be return, normaly it should work'
        /// </summary>
        /// <param name="fonction"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        static ClassificationItem ConvertDirectorPosition(String fonction, Context context)
        {
            // Only these four exact strings resolve. Any other officer position returns null, and
            // that officer is then left out of the corporation.
            switch (fonction)
            {
                case "FIRST DIRECTOR":
                    return BTClassification.GetClassificationItemBySystemId(2003, Classes.ClassificationSystemIds.TitlesAndFunctions, context);
                case "CHAIRMAN":
                    return BTClassification.GetClassificationItemBySystemId(2000, Classes.ClassificationSystemIds.TitlesAndFunctions, context);
                case "VICE-CHAIR":
                    return BTClassification.GetClassificationItemBySystemId(2001, Classes.ClassificationSystemIds.TitlesAndFunctions, context);
                case "SECRETARY":
                    return BTClassification.GetClassificationItemBySystemId(2002, Classes.ClassificationSystemIds.TitlesAndFunctions, context);
                default:
                    return null;
            }
        }
    }
}
