/*
 * Turns a corporate actor into an initial-return filing and sends requests through the RENBEDOR
 * client, saving a local request record for each order the service accepts.
 * ConvertActorToNoticeOfChange builds the JCESCInitialReturn from the actor's name, language,
 * enterprise number, incorporation date, headquarters address and corporate roles, and then
 * records the current user as the filer. SubmitInitialReturn sends that object, while
 * SubmitDataExtract sends the actor's enterprise number. Both submit methods save a record only
 * when the service reports the order as Requested, and they hand the service result back to the
 * caller unchanged.
 */
using OBVATO.Core.Corporate.DataObjects;
using OBVATO.Core.DataObjects;
using OBVATO.Core.ThirdParty.DataObjects;
using System;
using System.Linq;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.Filter;

namespace OBVATO.RENBEDOR.BusinessTool
{
    public static class BTInitialReturn
    {
        /// <summary>
        /// Returns null rather than an error result when the actor has no enterprise number of the
        /// Ontario kind, so callers must check for null before reading HasError.
        /// </summary>
        public static JCESCResult SubmitDataExtract(MoralActor actor, int MatterId, RENBEDOR client, Context context)
        {
            IdNumber number = actor.IdNumbers.FirstOrDefault(y => y.Descriptor.SystemId == MoralActorIdNumbersSystemIds.OntarioEnterpriseNumber);

            if (number != null)
            {
                JCESCResult result = client.OntarioDataExtract(number.Value);
                // An error returns before anything is saved, so a failed call leaves no local
                // record.
                if (result.HasError)
                {
                    return result;
                }

                // Only a Requested status creates the DataExtractData record; any other status,
                // such as InProgress, is returned with no local request saved to track it.
                if (result.OrderStatus == (int)RENBEDOROrderStatus.Requested)
                {
                    DataExtractData dataExtractData = new DataExtractData(context);
                    Actor employee = context.GetCurrentUser();
                    // Without a current user, EmployeeId keeps whatever value the new object
                    // starts with.
                    if (employee != null)
                        dataExtractData.EmployeeId = employee.Id;

                    dataExtractData.MatterId = MatterId;
                    dataExtractData.JuridictionAbbrev = "ON";
                    // DateTime.Now stores local server time, not UTC.
                    dataExtractData.Ordered = DateTime.Now;
                    dataExtractData.RequestStatus = JCRequestStatus.Requested;
                    dataExtractData.RequestType = JCRequestType.OntarioDataExtract;
                    // The service's order number is kept so the saved record can be matched to the
                    // remote order later.
                    dataExtractData.ServiceRefNumber = result.OrderNumber;
                    dataExtractData.Save();

                    return result;
                }

                return result;
            }

            return null;
        }

        public static JCESCResult SubmitInitialReturn(JCESCInitialReturn IR, int MatterId, RENBEDOR client, Context context)
        {
            // Follows the same flow as SubmitDataExtract but does no id lookup, so this method
            // never returns null itself; the saved record is typed InitialReturn.
            JCESCResult result = client.SendInitialReturn(IR);
            if (result.HasError)
            {
                return result;
            }

            if (result.OrderStatus == (int)RENBEDOROrderStatus.Requested)
            {
                InitialReturnData initialReturnData = new InitialReturnData(context);
                Actor employee = context.GetCurrentUser();
                if (employee != null)
                    initialReturnData.EmployeeId = employee.Id;

                initialReturnData.MatterId = MatterId;
                initialReturnData.JuridictionAbbrev = "ON";
                initialReturnData.Ordered = DateTime.Now;
                initialReturnData.RequestStatus = JCRequestStatus.Requested;
                initialReturnData.RequestType = JCRequestType.InitialReturn;
                initialReturnData.ServiceRefNumber = result.OrderNumber;
                initialReturnData.Save();

                return result;
            }

            return result;
        }

        public static JCESCInitialReturn ConvertActorToNoticeOfChange(MoralActor Actor, Context context)
        {
            JCESCInitialReturn o_RENBEDORInitialReturn = new JCESCInitialReturn(context, false, false);

            // The name defaults to English, and the actor's language takes precedence over the
            // culture, which is read only when the actor has no language. The check is an exact
            // match after lowercasing: an actor code "FR" becomes "fr" and switches to French,
            // while a culture tag "fr-CA" becomes "fr-ca" and stays English.
            o_RENBEDORInitialReturn.CorporationName.IsEnglish = true;
            if (Actor.Language != null)
            {
                if (Actor.Language.Code.ToLower() == "fr")
                    o_RENBEDORInitialReturn.CorporationName.IsEnglish = false;
            }
            else
            {
                if (context.Culture != null && context.Culture.IetfLanguageTag.ToLower() == "fr")
                    o_RENBEDORInitialReturn.CorporationName.IsEnglish = false;
            }
            o_RENBEDORInitialReturn.CorporationName.CorporationName = Actor.DisplayName;

            // The first matching id wins; without one, CorporationNumber keeps its initial value.
            IdNumber number = Actor.IdNumbers.FirstOrDefault(y => y.Descriptor.SystemId == MoralActorIdNumbersSystemIds.OntarioEnterpriseNumber);
            if (number != null)
                o_RENBEDORInitialReturn.CorporationName.CorporationNumber = number.Value;


            if (Actor.Start.HasValue)
                o_RENBEDORInitialReturn.CorporationName.DateOfIncorporation = Actor.Start.Value;

            // Uses the first Headquarters address; when there is none, the registered office
            // Address is set to null.
            o_RENBEDORInitialReturn.RegisteredOfficeAddress = FillRegistredOffice(Actor, context);
            o_RENBEDORInitialReturn.MailingAddress = FillMailingAddress(o_RENBEDORInitialReturn, Actor, context);

            CorporationInfo info = new CorporationInfo(Actor, context);
            // If the load does not return NoError, the filing gets no director or officer entries
            // from the corporation info.
            if (info.Load(new Criterion(CorporateEntities.CorporationInfo, CorporationInfoAttributes.ActorId, Actor.Id)) == Status.NoError)
            {
                // Administrators are merged before directors, and entries are matched by ActorId.
                // A person who holds both roles therefore ends up as one DirectorOfficers entry,
                // with dates from both passes. Because the title setters keep the first non-empty
                // OtherTitle, an administrator's title wins over a director's.
                foreach (CorpoActor admin in BTCorpo.GetAdministrators(info))
                {
                    bool bExist = o_RENBEDORInitialReturn.DirectorOfficers.Any(x => x.ActorId == admin.ActorId);
                    if (bExist)
                        ConvertExistingAdministrator(o_RENBEDORInitialReturn.DirectorOfficers.First(x => x.ActorId == admin.ActorId), admin, context);
                    else
                        ConvertAdministrator(o_RENBEDORInitialReturn, admin, context);
                }

                foreach (CorpoActor director in BTCorpo.GetDirectors(info))
                {
                    bool bExist = o_RENBEDORInitialReturn.DirectorOfficers.Any(x => x.ActorId == director.ActorId);
                    if (bExist)
                        ConvertExistingOfficer(o_RENBEDORInitialReturn.DirectorOfficers.First(x => x.ActorId == director.ActorId), director, context);
                    else
                        ConvertOfficer(o_RENBEDORInitialReturn, director, context);
                }
            }

            // The filer is set only when the current user is a PhysicalActor; otherwise
            // PersonFilings is left untouched.
            FillPersonAuthorizingFiling(o_RENBEDORInitialReturn, context);


            return o_RENBEDORInitialReturn;
        }

        static JCESCRegisteredAddress FillRegistredOffice(MoralActor Actor, Context context)
        {
            JCESCRegisteredAddress registeredAddress = new JCESCRegisteredAddress();
            Address address = Actor.Addresses.FirstOrDefault(x => x.Type.SystemId == MoralActorAddressSystemIds.Headquarters);
            if (address != null)
            {
                registeredAddress.Address = BTESCAddress.ConvertToRENBEDORIncoAddress(address);
            }
            else
            {
                registeredAddress.Address = null;
            }
            return registeredAddress;
        }

        static JCESCIRMailingAddress FillMailingAddress(JCESCInitialReturn oldIR, MoralActor Actor, Context context)
        {
            JCESCIRMailingAddress mailingAddress = new JCESCIRMailingAddress();
            // The mailing choice is always SameAsRegisteredOffice, so no separate mailing address
            // is built.
            mailingAddress.MailingChoice = ESCIRMailingChoice.SameAsRegisteredOffice;
            return mailingAddress;
        }
        static void ConvertOfficer(JCESCInitialReturn InitialReturn, CorpoActor officer, OBVATO.Core.DataObjects.Context context)
        {
            JCESCIRDirectorOfficer dirOfficer = new JCESCIRDirectorOfficer(context);

            // If the role's actor is not a PhysicalActor, the cast yields null and
            // ConvertGeneralActorData returns at once, so the entry is added without a name or
            // ActorId set here.
            ConvertGeneralActorData(dirOfficer, officer.Actor as OBVATO.Core.DataObjects.PhysicalActor);

            SetOfficerFunction(dirOfficer, officer);
            SetOfficerDate(dirOfficer, officer);

            InitialReturn.DirectorOfficers.Add(dirOfficer);
        }

        static void ConvertExistingOfficer(JCESCIRDirectorOfficer ExistingDO, CorpoActor officer, OBVATO.Core.DataObjects.Context context)
        {
            SetOfficerFunction(ExistingDO, officer);
            SetOfficerDate(ExistingDO, officer);
        }

        static void SetOfficerFunction(JCESCIRDirectorOfficer DO, CorpoActor officer)
        {
            // A non-empty OtherTitle is never overwritten, so the first role processed for a
            // person decides the title.
            if (!string.IsNullOrEmpty(DO.OtherTitle))
                return;

            // Only function codes 0 and 1 copy the function's text into OtherTitle.
            if (officer.FunctionRef.SystemId == 0 || officer.FunctionRef.SystemId == 1)
                DO.OtherTitle = officer.FunctionRef.Value.Value;
        }

        static void SetOfficerDate(JCESCIRDirectorOfficer DO, CorpoActor officer)
        {
            // Fills at most one date pair: code 0 sets the President dates, code 2 sets the
            // Secretary dates, and any other code leaves all dates unchanged. Start and End are
            // copied as they are, including an empty End.
            if (officer.FunctionRef.SystemId == 0)
            {
                DO.PresidentStartDate = officer.Start;
                DO.PresidentCeaseDate = officer.End;
            }
            else if (officer.FunctionRef.SystemId == 2)
            {
                DO.SecretaryStartDate = officer.Start;
                DO.SecretaryCeaseDate = officer.End;
            }
        }

        static void ConvertAdministrator(JCESCInitialReturn InitialReturn, CorpoActor admin, Context context)
        {
            JCESCIRDirectorOfficer dirOfficer = new JCESCIRDirectorOfficer(context);

            ConvertGeneralActorData(dirOfficer, admin.Actor as OBVATO.Core.DataObjects.PhysicalActor);

            SetAdministratorFunction(dirOfficer, admin);
            SetAdministratorDate(dirOfficer, admin);

            InitialReturn.DirectorOfficers.Add(dirOfficer);
        }

        static void ConvertExistingAdministrator(JCESCIRDirectorOfficer ExistingDO, CorpoActor admin, Context context)
        {
            SetAdministratorFunction(ExistingDO, admin);
            SetAdministratorDate(ExistingDO, admin);
        }

        static void SetAdministratorFunction(JCESCIRDirectorOfficer DO, CorpoActor admin)
        {
            if (!string.IsNullOrEmpty(DO.OtherTitle))
                return;

            // Function codes 1001, 1004 and 1006 copy the function's text into OtherTitle.
            if (admin.FunctionRef.SystemId == 1001 || admin.FunctionRef.SystemId == 1004 || admin.FunctionRef.SystemId == 1006)
                DO.OtherTitle = admin.FunctionRef.Value.Value;
        }

        static void SetAdministratorDate(JCESCIRDirectorOfficer DO, CorpoActor admin)
        {
            // The chain picks one date pair per code: 1005 Director, 1000 President, 1002
            // Secretary, 1003 Treasurer and 1006 Other. For example, an administrator with code
            // 1004 gets a title but no dates. A later role on the same entry overwrites only its
            // own pair.
            if (admin.FunctionRef.SystemId == 1005)
            {
                DO.DirectorStartDate = admin.Start;
                DO.DirectorCeaseDate = admin.End;
            }
            else if (admin.FunctionRef.SystemId == 1000)
            {
                DO.PresidentStartDate = admin.Start;
                DO.PresidentCeaseDate = admin.End;
            }
            else if (admin.FunctionRef.SystemId == 1002)
            {
                DO.SecretaryStartDate = admin.Start;
                DO.SecretaryCeaseDate = admin.End;
            }
            else if (admin.FunctionRef.SystemId == 1003)
            {
                DO.TreasurerStartDate = admin.Start;
                DO.TreasurerCeaseDate = admin.End;
            }
            else if (admin.FunctionRef.SystemId == 1006)
            {
                DO.OtherStartDate = admin.Start;
                DO.OtherCeaseDate = admin.End;
            }
        }

        static void ConvertGeneralActorData(JCESCIRDirectorOfficer DO, OBVATO.Core.DataObjects.PhysicalActor actor)
        {
            if (actor == null)
                return;

            DO.FirstName = actor.FirstName;
            DO.LastName = actor.LastName;
            // Takes the first Domicile address; FirstOrDefault yields null when there is none, and
            // that null is passed to the converter.
            DO.Address = BTESCAddress.ConvertToRENBEDORIncoAddress(actor.Addresses.FirstOrDefault(x => x.Type.SystemId == PhysicalActorAddressSystemIds.Domicile));
            // ActorId is the key that ConvertActorToNoticeOfChange uses to merge a person's later
            // roles into this entry.
            DO.ActorId = actor.Id;
        }

        static void FillPersonAuthorizingFiling(JCESCInitialReturn InitialReturn, Context context)
        {
            // The cast yields null for a current user who is not a PhysicalActor, and for no
            // current user, and both cases skip the filer fields.
            PhysicalActor curactor = context.GetCurrentUser() as PhysicalActor;
            if (curactor == null)
                return;

            InitialReturn.PersonFilings.FirstName = curactor.FirstName;
            InitialReturn.PersonFilings.LastName = curactor.LastName;
        }
    }
}
