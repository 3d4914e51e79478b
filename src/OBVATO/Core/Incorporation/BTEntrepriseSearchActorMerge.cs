/*
 * Finds the stored actor that an imported corporate record (MoralActor) matches, compares the two,
 * merges the imported data into the existing actor, then saves that actor with its dependent
 * actors. GetImportedActorExist picks an enterprise-number kind from the division: Quebec,
 * Ontario, or federal for any other. It then looks up an IdNumber row with that value and
 * descriptor and returns the row's ObjectId, with 0 meaning no match. CompareMoralActor and
 * MergeActors both load the existing CorporationInfo by actor id when none is passed in.
 * MergeActors hands the loaded instance back through ref, and DoSaveActorAndDependencies saves the
 * people linked to the actor before the actor and its corporation info.
 */
using OBVATO.Core.Corporate.DataObjects;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.SYRANOR.BusinessTool;
using OBVATO.Utilities;
using System.Collections.Generic;
using System.Linq;

namespace OBVATO.Core.Incorporation
{
    /// <summary>
    /// Plain pair of a file id and a file name, with no behaviour of its own.
    /// </summary>
    public class CorpoRequestFile
    {
        public CorpoRequestFile()
        {

        }
        public CorpoRequestFile(string fileId, string fileName)
        {
            FileId = fileId;
            FileName = fileName;

        }
        public string FileId { get; set; }
        public string FileName { get; set; }
    }
    public static class BTEntrepriseSearchActorMerge
    {
        /// <summary>
        /// Returns 0 when the actor carries no enterprise number of the chosen kind, when the
        /// descriptor for that kind is not found, or when no stored IdNumber matches. Any division
        /// other than Quebec or Ontario goes to the federal check with a null division, and the
        /// lookup treats null as federal.
        /// </summary>
        public static int GetImportedActorExist(MoralActor actor, Division division, Context context)
        {
            // Both divisions are fetched on every call and compared by Id, not by reference.
            Division quebecDivision = BTIncorporation.GetQuebecDivision(context);
            Division ontatioDivision = BTIncorporation.GetOntarioDivision(context);
            if (division.Id == quebecDivision.Id)
            {
                return CheckIfQuebecImportedActorExist(actor, division, context);
            }
            else if (division.Id == ontatioDivision.Id)
            {
                return CheckIfOntarioImportedActorExist(actor, division, context);
            }
            else
            {
                return CheckIfFederalImportedActorExist(actor, null, context);
            }
        }
        /// <summary>
        /// Checks run in a fixed order and stop at the first one that returns true. The result is
        /// false only when every check returns false, so later checks run only after all earlier
        /// ones have returned false.
        /// </summary>
        public static bool CompareMoralActor(MoralActor REQActor, MoralActor existing, CorporationInfo REQCorpo, CorporationInfo ExistinCorpo, Context context)
        {
            // ExistinCorpo is a value parameter, so a CorporationInfo loaded here is not seen by
            // the caller, unlike the ref parameter of MergeActors.
            if (ExistinCorpo == null)
            {
                ExistinCorpo = new CorporationInfo(existing, context);
                ExistinCorpo.Load(new Criterion(CorporateEntities.CorporationInfo, CorporationInfoAttributes.ActorId, existing.Id, Criterion.Operators.EqualTo));
            }

            if (BTExistingActorToImportedActor.CompareActorName(REQActor, existing))
                return true;

            // Null when the imported actor has no Headquarters address, and also when that address
            // is not a NorthAmericanAddress. Either way null is passed to
            // CompareHeadOfficeAddress.
            NorthAmericanAddress REQheadOfficeAddress = REQActor.Addresses.Where(x => x.Type.SystemId == MoralActorAddressSystemIds.Headquarters).FirstOrDefault() as NorthAmericanAddress;
            if (BTExistingActorToImportedActor.CompareHeadOfficeAddress(REQheadOfficeAddress, existing))
                return true;

            if (BTExistingActorToImportedActor.CompareContact(REQActor, existing))
                return true;

            if (BTExistingActorToImportedActor.CompareDirectors(REQActor, ExistinCorpo, REQCorpo, context))
                return true;

            if (BTExistingActorToImportedActor.CompareShareholders(REQActor, ExistinCorpo, REQCorpo, context))
                return true;

            if (BTExistingActorToImportedActor.CompareOfficers(REQActor, ExistinCorpo, REQCorpo, context))
                return true;

            if (BTExistingActorToImportedActor.CompareIncorporator(ExistinCorpo, REQCorpo))
                return true;


            if (BTExistingActorToImportedActor.CompareActivities(REQActor, existing))
                return true;

            if (BTExistingActorToImportedActor.CompareEstablishement(REQActor, existing))
                return true;

            if (BTExistingActorToImportedActor.CompareOtherNames(REQActor, ExistinCorpo, REQCorpo, context))
                return true;

            if (BTExistingActorToImportedActor.CompareImmatriculationDate(REQActor, ExistinCorpo, REQCorpo, context))
                return true;

            if (BTExistingActorToImportedActor.CompareNoREQ(REQActor, existing))
                return true;

            if (BTExistingActorToImportedActor.CompareNbreEmployee(ExistinCorpo, REQCorpo))
                return true;

            if (BTExistingActorToImportedActor.CompareInitialLegalSystem(REQActor, ExistinCorpo, REQCorpo, context))
                return true;

            if (BTExistingActorToImportedActor.CompareCurrentLegalSystem(REQActor, ExistinCorpo, REQCorpo, context))
                return true;

            return false;

        }
        /// <summary>
        /// Name, activities, establishment, other names, contact and CAE are assigned only when
        /// their matching Compare call returns true. Directors, officers, shareholders,
        /// incorporator, head office, employee count, legal systems, enterprise number and mailing
        /// address are assigned on every call.
        /// </summary>
        public static void MergeActors(MoralActor NewActor, MoralActor existing, CorporationInfo newCorpoInfo, ref CorporationInfo CorpoInfo, Context context)
        {
            // Because CorpoInfo is passed by ref, the CorporationInfo loaded here replaces the
            // caller's null, and later assignments land on that same instance.
            if (CorpoInfo == null)
            {
                CorpoInfo = new CorporationInfo(existing, context);
                CorpoInfo.Load(new Criterion(CorporateEntities.CorporationInfo, CorporationInfoAttributes.ActorId, existing.Id, Criterion.Operators.EqualTo));
            }

            // Taken from the imported actor before any assignment runs, then used by
            // AddHeadOfficeAddress near the end. It may be null.
            Address headOfficeAddress = NewActor.Addresses.Where(x => x.Type.SystemId == MoralActorAddressSystemIds.Headquarters).FirstOrDefault();

            // Start is always overwritten, even by an empty imported value. End is replaced only
            // when the imported End has a value; for example, an imported End of null keeps the
            // existing End.
            existing.Start = NewActor.Start;
            existing.End = NewActor.End != null && NewActor.End.HasValue ? NewActor.End : existing.End;

            if (BTExistingActorToImportedActor.CompareActorName(NewActor, existing))
            {
                BTExistingActorToImportedActor.AssignActorName(NewActor, existing, CorpoInfo, newCorpoInfo, context);
            }

            if (BTExistingActorToImportedActor.CompareActivities(NewActor, existing))
            {
                BTExistingActorToImportedActor.AssignActivities(NewActor, existing);
            }

            if (BTExistingActorToImportedActor.CompareEstablishement(NewActor, existing))
            {
                BTExistingActorToImportedActor.AssignEstablishement(NewActor, existing);
            }

            if (BTExistingActorToImportedActor.CompareOtherNames(NewActor, CorpoInfo, newCorpoInfo, context))
            {
                BTExistingActorToImportedActor.AssignOtherNames(NewActor, CorpoInfo, newCorpoInfo, context);
            }

            if (BTExistingActorToImportedActor.CompareContact(NewActor, existing))
            {
                BTExistingActorToImportedActor.AssignContact(NewActor, existing, context);
            }

            if (BTExistingActorToImportedActor.CompareCAE(NewActor, existing))
            {
                BTExistingActorToImportedActor.AssignCAE(NewActor, existing, context);
            }


            //Director 
            BTExistingActorToImportedActor.AssignDirectors(NewActor, CorpoInfo, newCorpoInfo, context);

            //Officer
            BTExistingActorToImportedActor.AssignOfficers(NewActor, CorpoInfo, newCorpoInfo, context);

            //Shareholder
            BTExistingActorToImportedActor.AssignShareholders(NewActor, CorpoInfo, newCorpoInfo, context);

            //Incorporator
            BTExistingActorToImportedActor.AssignIncorporator(CorpoInfo, newCorpoInfo, context);

            // Runs after all corporate assignments and receives the address captured at the start,
            // which may be null.
            BTExistingActorToImportedActor.AddHeadOfficeAddress(headOfficeAddress, existing);

            BTExistingActorToImportedActor.AssignNbreEmployee(CorpoInfo, newCorpoInfo, context);

            BTExistingActorToImportedActor.AssignCurrentLegalSystem(CorpoInfo, newCorpoInfo, context);

            BTExistingActorToImportedActor.AssignInitialLegalSystem(CorpoInfo, newCorpoInfo, context);

            BTExistingActorToImportedActor.AssignNoREQ(NewActor, existing, context);

            BTExistingActorToImportedActor.AssignMailingAddress(NewActor, existing);
        }
        /// <summary>
        /// Returns Status.Ok without saving anything when either the actor or the corporation info
        /// is not valid. Otherwise it returns the first failing save status at once; saves already
        /// done are not undone in this method.
        /// </summary>
        public static Status DoSaveActorAndDependencies(MoralActor moralActor, CorporationInfo corpoInfo)
        {
            Status status = Status.Ok;
            if (moralActor.IsValid() && corpoInfo.IsValid())
            {
                // Collects every saved contact and corporate actor so that incorporators with the
                // same display name can reuse them below.
                List<Actor> actors = new List<Actor>();
                foreach (var contact in moralActor.Contacts)
                {
                    Actor oldActor = contact.Actor;
                    // The Actor link is cleared while that actor saves and set back afterwards. On
                    // a failed save the method returns before setting it back, so contact.Actor is
                    // left null.
                    contact.Actor = null;
                    status = oldActor.Save();
                    if (status != Status.Ok)
                        return status;
                    contact.Actor = oldActor;
                    actors.Add(oldActor);
                }

                //save corpoActor actors and keep pointers
                foreach (var corpoActor in corpoInfo.CorpoActors)
                {
                    // Same detach, save and restore as for contacts. A failure returns with
                    // corpoActor.Actor still null.
                    Actor oldActor = corpoActor.Actor;
                    corpoActor.Actor = null;
                    status = oldActor.Save();
                    if (status != Status.Ok)
                        return status;
                    corpoActor.Actor = oldActor;
                    actors.Add(oldActor);
                }

                //save incorporator actors, reusing those already saved
                foreach (var fondateur in corpoInfo.Incorporators.ToList())
                {
                    if (actors != null)
                    {
                        // The first saved actor whose DisplayName equals the incorporator's is
                        // reused, so that incorporator is not saved a second time.
                        Actor existingActor = actors.FirstOrDefault(x => x.DisplayName == fondateur.Actor.DisplayName);
                        if (existingActor == null)
                        {
                            Actor oldActor = fondateur.Actor;
                            fondateur.Actor = null;
                            // The loop walks a ToList copy, so removing an invalid incorporator
                            // from corpoInfo.Incorporators during the loop is allowed. A removed
                            // incorporator keeps a null Actor.
                            if (oldActor.IsValid())
                            {
                                // Here the Actor is set back before the status is checked, so it
                                // stays linked even when the save fails.
                                status = oldActor.Save();
                                fondateur.Actor = oldActor;
                                if (status != Status.Ok)
                                    return status;
                            }
                            else
                            {
                                corpoInfo.Incorporators.Remove(fondateur);
                            }
                        }
                        else
                        {
                            fondateur.Actor = existingActor;
                        }
                    }
                }
                // The moral actor is saved only after every contact, corporate actor and
                // incorporator has saved successfully.
                status = moralActor.Save();
                if (status != Status.Ok)
                    return status;

                // Runs only while corpoInfo has no actor id yet. The same MoralActor instance is
                // cleared and assigned again through the Actor setter before corpoInfo is saved.
                if (corpoInfo.ActorId == 0)
                {
                    MoralActor actor = corpoInfo.Actor;
                    corpoInfo.Actor = null;
                    corpoInfo.Actor = actor;
                }

                // The status of this last save becomes the method's result.
                status = corpoInfo.Save();
            }
            return status;
        }
        /// <summary>
        /// Uses the first IdNumber on the actor whose descriptor is the Quebec enterprise number,
        /// and returns 0 when there is none.
        /// </summary>
        private static int CheckIfQuebecImportedActorExist(MoralActor actor, Division division, Context context)
        {
            IdNumber idNumber = actor.IdNumbers.Where(x => x.Descriptor.SystemId == MoralActorIdNumbersSystemIds.QuebecEnterpriseNumber)?.FirstOrDefault();
            if (idNumber == null)
                return 0;

            return GetActorIdFromCorporationNumber(division, idNumber.Value, context);
        }
        /// <summary>
        /// Ontario counterpart of the Quebec check, keyed on the Ontario enterprise-number
        /// descriptor.
        /// </summary>
        private static int CheckIfOntarioImportedActorExist(MoralActor actor, Division division, Context context)
        {
            IdNumber idNumber = actor.IdNumbers.Where(x => x.Descriptor.SystemId == MoralActorIdNumbersSystemIds.OntarioEnterpriseNumber)?.FirstOrDefault();
            if (idNumber == null)
                return 0;
            return GetActorIdFromCorporationNumber(division, idNumber.Value, context);
        }
        /// <summary>
        /// The division passed here is null from GetImportedActorExist, which makes the lookup use
        /// the federal descriptor.
        /// </summary>
        private static int CheckIfFederalImportedActorExist(MoralActor actor, Division division, Context context)
        {
            IdNumber idNumber = actor.IdNumbers.Where(x => x.Descriptor.SystemId == MoralActorIdNumbersSystemIds.FederalEnterpriseNumber)?.FirstOrDefault();
            if (idNumber == null)
                return 0;
            return GetActorIdFromCorporationNumber(division, idNumber.Value, context);
        }
        /// <summary>
        /// Maps the division to a descriptor and queries IdNumber rows where Value equals corpoNo
        /// and DescriptorId equals that descriptor's Id. For example, a Quebec division with
        /// corpoNo "A1" returns the ObjectId of the first Quebec-descriptor row whose value is
        /// "A1".
        /// </summary>
        private static int GetActorIdFromCorporationNumber(Division province, string corpoNo, Context context)
        {
            Division quebecDivision = BTIncorporation.GetQuebecDivision(context);
            Division ontatioDivision = BTIncorporation.GetOntarioDivision(context);
            IdNumberDescriptor descriptor = null;

            // Null is tested before any Id comparison so that the federal case never dereferences
            // province.
            if (province == null)
            {
                descriptor = null;
                descriptor = IdNumberDescriptorCollection.Get(typeof(MoralActor), context).FirstOrDefault(x => x.SystemId == MoralActorIdNumbersSystemIds.FederalEnterpriseNumber);
            }
            else if (province.Id == ontatioDivision.Id)
            {
                descriptor = null;
                descriptor = IdNumberDescriptorCollection.Get(typeof(MoralActor), context).FirstOrDefault(x => x.SystemId == MoralActorIdNumbersSystemIds.OntarioEnterpriseNumber);

            }
            else if (province.Id == quebecDivision.Id)
            {
                descriptor = null;
                descriptor = IdNumberDescriptorCollection.Get(typeof(MoralActor), context).FirstOrDefault(x => x.SystemId == MoralActorIdNumbersSystemIds.QuebecEnterpriseNumber);
            }
            else
            {
                // A division that is neither null, Ontario nor Quebec returns 0 before any query
                // runs.
                return 0;
            }

            // Null when the descriptor collection for MoralActor holds no entry with the required
            // system id.
            if (descriptor == null)
                return 0;

            IdNumberCollection actorIds = new IdNumberCollection(context);
            Criteria criteria = new Criteria();
            criteria.Add(new Criterion(Core.DataObjects.BusinessEntity.IdNumber, IdNumberAttributes.Value, corpoNo, Criterion.Operators.EqualTo));
            criteria.Add(new Criterion(Core.DataObjects.BusinessEntity.IdNumber, IdNumberAttributes.DescriptorId, descriptor.Id, Criterion.Operators.EqualTo),Criteria.LogicalOperartors.And);
            // A failed load gives 0, the same result as finding no row.
            if (actorIds.Load(criteria, 0, 0) == Status.Ok)
            {
                // When several rows match, the first row in the returned order decides the result.
                if (actorIds.Count >= 1)
                {
                    IdNumber firstActor = actorIds.First();
                    return firstActor.ObjectId;
                }
            }
            return 0;
        }
    }
}
