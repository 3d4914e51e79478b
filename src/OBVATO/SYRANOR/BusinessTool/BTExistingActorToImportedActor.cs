/*
 * Merges a corporation record from an imported source (the REQ side: a MoralActor and its
 * CorporationInfo) into an existing MoralActor and CorporationInfo, one facet at a time. Most
 * facets come as a pair. A Compare method returns true when the imported data has something the
 * existing record lacks or disagrees with. An Assign or Add method changes the existing actor's or
 * corporation's collections and fields. The methods share no state: all data flows through the
 * arguments, and several Assign methods move imported objects (addresses, classification links,
 * incorporators) into the existing record instead of copying them. The private FindSimilarAddress
 * helpers load stored addresses by actor id to decide whether a same-named director, officer,
 * shareholder or incorporator is the same party, and AssignActor then copies gender onto matched
 * physical actors.
 */
using OBVATO.Classes;
using OBVATO.Core.Businesses;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.Corporate.DataObjects;
using OBVATO.Core.DataHelpers;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.IO;
using OBVATO.Core.Messages;
using OBVATO.Core.Services;
using OBVATO.Core.Types;
using OBVATO.Utilities.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace OBVATO.SYRANOR.BusinessTool
{
    /// <summary>
    /// Stateless helpers. In every method the first actor or corporation argument named REQ is the
    /// imported side, and the one named existing or ExistinCorpo is the record being updated.
    /// Compare methods only read. Assign methods add to or overwrite members of the existing side.
    /// </summary>
    public static class BTExistingActorToImportedActor
    {
        /// <summary>
        /// Reports a difference when the two Name values are not equal under the == operator. Any
        /// difference in spelling or letter case therefore counts as a change.
        /// </summary>
        public static bool CompareActorName(MoralActor REQActor, MoralActor existing)
        {

            if (REQActor.Name != existing.Name)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Leaves existing.Name untouched and records the imported name as an extra OtherName on
        /// the existing corporation instead. Nothing is added when a name equal to the imported one
        /// is already among the existing corporation's other names, so repeated imports do not pile
        /// up duplicates.
        /// </summary>
        public static void AssignActorName(MoralActor REQActor, MoralActor existing, CorporationInfo ExistinCorpo, CorporationInfo REQCorpoInfo, Context context)
        {

            // Exact match on Name, regardless of the OtherName's type. An existing entry of any
            // type with the same text blocks the add.
            OtherName otherName = ExistinCorpo.OtherNames.Where(x => x.Name == REQActor.Name).FirstOrDefault();

            if (otherName is null)
            {
                OtherName otherNameReq = new OtherName(context);
                otherNameReq.Name = REQActor.Name;

                otherNameReq.Corporation = ExistinCorpo;
                // The new entry gets the generic OtherName type, resolved through BTCRAC in the
                // current context.
                otherNameReq.Type = BTCRAC.GetOtherNameTypeLocalizableString(OtherNameTypeEnum.OtherName, context);
                ExistinCorpo.OtherNames.Add(otherNameReq);
            }
        }

        /// <summary>
        /// Compares only classification links whose item belongs to the Cae classification
        /// definition, by item Value. Example: REQ {A, B} and existing {A, C} have equal counts, B
        /// is not found, so the result is true. REQ {A, A} and existing {A, B} return false,
        /// because both A entries find a match and B on the existing side is never looked for.
        /// </summary>
        public static bool CompareActivities(MoralActor REQActor, MoralActor existing)
        {
            List<ClassificationItem> REQCAE = REQActor.Classifications.Where(x => x.ClassificationItem.ClassificationDefId == ClassificationSystemIds.Cae).Select(x => x.ClassificationItem).ToList();
            List<ClassificationItem> ExistingCAE = existing.Classifications.Where(x => x.ClassificationItem.ClassificationDefId == ClassificationSystemIds.Cae).Select(x => x.ClassificationItem).ToList();
            // A different number of Cae items is a difference, whatever the values.
            if (REQCAE.Count != ExistingCAE.Count)
            {
                return true;
            }
            else
            {

                // Same count: every imported value must appear somewhere on the existing side. The
                // check runs one way only.
                foreach (ClassificationItem item in REQCAE)
                {
                    if (ExistingCAE.Where(x => x.Value == item.Value).FirstOrDefault() == null)
                    {
                        return true;
                    }
                }
            }

            return false;
        }



        /// <summary>
        /// Adds each imported Cae item whose Value has no existing counterpart, by wrapping the
        /// same ClassificationItem in a new ClassificationItemLink on the existing actor. Existing
        /// links are never removed.
        /// </summary>
        public static void AssignActivities(MoralActor REQActor, MoralActor existing)
        {
            List<ClassificationItem> REQCAE = REQActor.Classifications.Where(x => x.ClassificationItem.ClassificationDefId == ClassificationSystemIds.Cae).Select(x => x.ClassificationItem).ToList();
            List<ClassificationItem> ExistingCAE = existing.Classifications.Where(x => x.ClassificationItem.ClassificationDefId == ClassificationSystemIds.Cae).Select(x => x.ClassificationItem).ToList();

            if (REQCAE != null && ExistingCAE != null)
            {
                // ExistingCAE is a list built before the loop, so items added here are not seen by
                // later iterations. An imported list {A, A} matched against an existing actor with
                // no A adds two links.
                foreach (ClassificationItem item in REQCAE)
                {
                    if (ExistingCAE.Where(x => x.Value == item.Value).FirstOrDefault() == null)
                    {
                        // The link is created in the existing actor's Context rather than the one
                        // the REQ actor came from.
                        ClassificationItemLink classif = new ClassificationItemLink(existing.Context);
                        classif.ClassificationItem = item;
                        existing.Classifications.Add(classif);
                    }
                }
            }
        }

        /// <summary>
        /// Checks Sucursale addresses. A North American address matches on PostalCode, and any
        /// other address is matched by FirstLine against existing InternationalAddress entries.
        /// Returns true at the first imported address with no match. Extra existing addresses never
        /// cause a difference.
        /// </summary>
        public static bool CompareEstablishement(MoralActor REQActor, MoralActor existing)
        {
            List<Address> REQEstablishement = REQActor.Addresses.Where(x => x.Type.SystemId == MoralActorAddressSystemIds.Sucursale).ToList();
            List<Address> ExisitingEstablishement = existing.Addresses.Where(x => x.Type.SystemId == MoralActorAddressSystemIds.Sucursale).ToList();

            if (REQEstablishement != null)
            {
                foreach (Address addresse in REQEstablishement)
                {

                    // Branch on the imported address's runtime type. A candidate must be of the
                    // same kind to match.
                    if (addresse is NorthAmericanAddress)
                    {
                        if (!ExisitingEstablishement.Any(x => (x is NorthAmericanAddress) && (x as NorthAmericanAddress).PostalCode.Equals((addresse as NorthAmericanAddress).PostalCode)))
                        {
                            return true;
                        }
                    }
                    else
                    {
                        // Only existing InternationalAddress entries are candidates here, compared
                        // by FirstLine with Equals.
                        if (!ExisitingEstablishement.Any(x => x is InternationalAddress && (x as InternationalAddress).FirstLine.Equals((addresse as InternationalAddress).FirstLine)))
                        {
                            return true;
                        }
                    }

                }
            }

            return false;
        }

        /// <summary>
        /// Uses the same matching rules as CompareEstablishement. Each imported Sucursale address
        /// without a match is moved onto the existing actor. The match list is a snapshot taken
        /// before any adds, and every path returns false.
        /// </summary>
        public static bool AssignEstablishement(MoralActor REQActor, MoralActor existing)
        {
            List<Address> REQEstablishement = REQActor.Addresses.Where(x => x.Type.SystemId == MoralActorAddressSystemIds.Sucursale).ToList();
            List<Address> ExisitingEstablishement = existing.Addresses.Where(x => x.Type.SystemId == MoralActorAddressSystemIds.Sucursale).ToList();
            if (REQEstablishement != null)
            {

                foreach (Address addresse in REQEstablishement)
                {


                    if (addresse is NorthAmericanAddress)
                    {
                        if (!ExisitingEstablishement.Any(x => (x is NorthAmericanAddress) && (x as NorthAmericanAddress).PostalCode.Equals((addresse as NorthAmericanAddress).PostalCode)))
                        {
                            // The imported Address object itself is reattached to the existing
                            // actor before being added. No copy is made.
                            addresse.Actor = existing;
                            existing.Addresses.Add(addresse);

                        }
                    }
                    else
                    {

                        if (!ExisitingEstablishement.Any(x => x is InternationalAddress && (x as InternationalAddress).FirstLine.Equals((addresse as InternationalAddress).FirstLine)))
                        {
                            addresse.Actor = existing;
                            existing.Addresses.Add(addresse);

                        }
                    }

                }
            }
            return false;
        }

        /// <summary>
        /// Returns true when the two corporations hold different numbers of other names, or when an
        /// imported name has no existing entry with an equal Name. In the match condition the
        /// second operand already requires the first, so only the name decides and the type is
        /// never compared here.
        /// </summary>
        public static bool CompareOtherNames(MoralActor REQActor, CorporationInfo ExistinCorpo, CorporationInfo REQCorpoInfo, Context context)
        {
            OtherNameCollection REQOtherNames = REQCorpoInfo.OtherNames;
            OtherNameCollection ExistingOtherNames = ExistinCorpo.OtherNames;

            if (REQOtherNames.Count != ExistingOtherNames.Count)
            {
                return true;
            }
            else
            {

                foreach (OtherName other in REQOtherNames)
                {
                    // Name equality through Equals, case-sensitive for strings.
                    if (!ExistingOtherNames.Any(x => x.Name.Equals(other.Name)
                   || (x.Name.Equals(other.Name) && x.Type.SystemId == other.Type.SystemId)))
                    {
                        return true;
                    }
                }
            }

            return false;
        }


        /// <summary>
        /// Copies each imported other name that has no existing entry with both an equal Name and
        /// an equal Type.SystemId, where both types must be non-null. Example: existing "X" of type
        /// T1 and imported "X" of type T2. CompareOtherNames finds "X" and reports no difference
        /// for it, but this method adds "X" with T2. Returns false on every path.
        /// </summary>
        public static bool AssignOtherNames(MoralActor REQActor, CorporationInfo ExistinCorpo, CorporationInfo REQCorpoInfo, Context context)
        {
            OtherNameCollection REQOtherNames = REQCorpoInfo.OtherNames;
            OtherNameCollection ExistingOtherNames = ExistinCorpo.OtherNames;
            if (REQOtherNames != null)
            {

                foreach (OtherName other in REQOtherNames)
                {
                    // An existing entry with a null Type never matches. An imported entry with a
                    // null Type is therefore always copied.
                    if (!ExistingOtherNames.Any(x => x.Name.Equals(other.Name) &&
                 x.Type != null && other.Type != null && x.Type.SystemId == other.Type.SystemId))
                    {
                        // A new OtherName is built in the given context and owned by the existing
                        // corporation. Name, Start, End and Type are carried over from the
                        // imported entry.
                        OtherName o = new OtherName(context);
                        o.Corporation = ExistinCorpo;
                        o.Name = other.Name;

                        o.Start = other.Start;
                        o.End = other.End;
                        o.Type = other.Type;

                        ExistinCorpo.OtherNames.Add(o);

                    }
                }
            }

            return false;
        }


        /// <summary>
        /// Reports a difference only when both corporations have an ImmatriculationDate and the two
        /// differ. A date missing on either side counts as no difference.
        /// </summary>
        public static bool CompareImmatriculationDate(MoralActor REQActor, CorporationInfo ExistinCorpo, CorporationInfo REQCorpoInfo, Context context)
        {
            if (ExistinCorpo.ImmatriculationDate != null && REQCorpoInfo.ImmatriculationDate != null && ExistinCorpo.ImmatriculationDate != REQCorpoInfo.ImmatriculationDate)
            {
                return true;
            }
            return false;

        }

        /// <summary>
        /// Checks three id number kinds in turn: Quebec, Federal and Ontario enterprise numbers,
        /// each picked by descriptor SystemId. Only the first number of each kind is read on either
        /// side. For a kind, a difference means the imported side has one and the existing side has
        /// none or a different Value. A number present only on the existing side is ignored.
        /// </summary>
        public static bool CompareNoREQ(MoralActor REQActor, MoralActor existing)
        {
            IdNumber REQNoReq = REQActor.IdNumbers.Where(x => x.Descriptor.SystemId == MoralActorIdNumbersSystemIds.QuebecEnterpriseNumber).FirstOrDefault();
            IdNumber existingNoReq = existing.IdNumbers.Where(x => x.Descriptor.SystemId == MoralActorIdNumbersSystemIds.QuebecEnterpriseNumber).FirstOrDefault();

            // Example: imported Quebec number present and existing absent gives true at once, and
            // the Federal and Ontario checks are skipped.
            if ((REQNoReq != null && existingNoReq == null) || (REQNoReq != null && existingNoReq != null && REQNoReq.Value != existingNoReq.Value))
            {
                return true;
            }


            // Same rule for the Federal enterprise number.
            IdNumber REQNoNEQ = REQActor.IdNumbers.Where(x => x.Descriptor.SystemId == MoralActorIdNumbersSystemIds.FederalEnterpriseNumber).FirstOrDefault();
            IdNumber existingNoEQ = existing.IdNumbers.Where(x => x.Descriptor.SystemId == MoralActorIdNumbersSystemIds.FederalEnterpriseNumber).FirstOrDefault();

            if ((REQNoNEQ != null && existingNoEQ == null) || (REQNoNEQ != null && existingNoEQ != null && REQNoNEQ.Value != existingNoEQ.Value))
            {
                return true;
            }


            // Same rule for the Ontario enterprise number.
            IdNumber REQNoOEQ = REQActor.IdNumbers.Where(x => x.Descriptor.SystemId == MoralActorIdNumbersSystemIds.OntarioEnterpriseNumber).FirstOrDefault();
            IdNumber existingNoOEQ = existing.IdNumbers.Where(x => x.Descriptor.SystemId == MoralActorIdNumbersSystemIds.OntarioEnterpriseNumber).FirstOrDefault();


            if ((REQNoOEQ != null && existingNoOEQ == null) || (REQNoOEQ != null && existingNoOEQ != null && REQNoOEQ.Value != existingNoOEQ.Value))
            {
                return true;
            }

            return false;

        }

        /// <summary>
        /// For each of the three enterprise number kinds the imported side carries, the existing
        /// value is either overwritten or created. Kinds absent on the imported side are left as
        /// they are on the existing actor. Nothing is removed.
        /// </summary>
        public static void AssignNoREQ(MoralActor REQActor, MoralActor existing, Context context)
        {
            IdNumber REQNoReq = REQActor.IdNumbers.Where(x => x.Descriptor.SystemId == MoralActorIdNumbersSystemIds.QuebecEnterpriseNumber).FirstOrDefault();
            IdNumber existingNoReq = null;

            // Nothing happens for this kind when the imported actor has no Quebec number.
            if (REQNoReq != null)
            {
                existingNoReq = existing.IdNumbers.Where(x => x.Descriptor.SystemId == MoralActorIdNumbersSystemIds.QuebecEnterpriseNumber).FirstOrDefault();
                if (existingNoReq != null)
                {
                    // The value is overwritten even when it is already equal, so the object may be
                    // touched without a real change.
                    existingNoReq.Value = REQNoReq.Value;
                }
                else
                {
                    // A new number needs a descriptor, so all descriptors are loaded. If the load
                    // does not return Success, the number is silently not created. This load is
                    // repeated separately for each missing kind, up to three times per call.
                    IdNumberDescriptorCollection idDescriptor = new IdNumberDescriptorCollection(context);
                    if (idDescriptor.Load() == Status.Success)
                    {
                        // The descriptor must belong to the MoralActor class id and carry the
                        // Quebec SystemId. If none exists, nothing is added.
                        IdNumberDescriptor desciptor = idDescriptor.Where(x => x.ObjectClassId == ClassIds.Get(typeof(MoralActor)) && x.SystemId == MoralActorIdNumbersSystemIds.QuebecEnterpriseNumber).FirstOrDefault();
                        if (desciptor != null)
                        {
                            IdNumber id = new IdNumber(context);
                            // ObjectId and ObjectClassId link the new number to the existing
                            // actor, so existing.Id must already be set for the link to point
                            // anywhere meaningful.
                            id.ObjectId = existing.Id;
                            id.ObjectClassId = ClassIds.Get(typeof(MoralActor));
                            id.Descriptor = desciptor;
                            id.Value = REQNoReq.Value;
                            existing.IdNumbers.Add(id);
                        }
                    }
                }
            }

            // Same overwrite-or-create steps for the Federal enterprise number.
            IdNumber REQNoNEQ = REQActor.IdNumbers.Where(x => x.Descriptor.SystemId == MoralActorIdNumbersSystemIds.FederalEnterpriseNumber).FirstOrDefault();
            IdNumber existingNoEQ = null;

            if (REQNoNEQ != null)
            {
                existingNoEQ = existing.IdNumbers.Where(x => x.Descriptor.SystemId == MoralActorIdNumbersSystemIds.FederalEnterpriseNumber).FirstOrDefault();
                if (existingNoEQ != null)
                {
                    existingNoEQ.Value = REQNoNEQ.Value;
                }
                else
                {
                    IdNumberDescriptorCollection idDescriptor = new IdNumberDescriptorCollection(context);
                    if (idDescriptor.Load() == Status.Success)
                    {
                        IdNumberDescriptor desciptor = idDescriptor.Where(x => x.ObjectClassId == ClassIds.Get(typeof(MoralActor)) && x.SystemId == MoralActorIdNumbersSystemIds.FederalEnterpriseNumber).FirstOrDefault();
                        if (desciptor != null)
                        {
                            IdNumber id = new IdNumber(context);
                            id.ObjectId = existing.Id;
                            id.ObjectClassId = ClassIds.Get(typeof(MoralActor));
                            id.Descriptor = desciptor;
                            id.Value = REQNoNEQ.Value;
                            existing.IdNumbers.Add(id);
                        }
                    }
                }
            }

            // Same overwrite-or-create steps for the Ontario enterprise number.
            IdNumber REQNoOEQ = REQActor.IdNumbers.Where(x => x.Descriptor.SystemId == MoralActorIdNumbersSystemIds.OntarioEnterpriseNumber).FirstOrDefault();
            IdNumber existingNoOEQ = null;

            if (REQNoOEQ != null)
            {
                existingNoOEQ = existing.IdNumbers.Where(x => x.Descriptor.SystemId == MoralActorIdNumbersSystemIds.OntarioEnterpriseNumber).FirstOrDefault();
                if (existingNoOEQ != null)
                {
                    existingNoOEQ.Value = REQNoOEQ.Value;
                }
                else
                {
                    IdNumberDescriptorCollection idDescriptor = new IdNumberDescriptorCollection(context);
                    if (idDescriptor.Load() == Status.Success)
                    {
                        IdNumberDescriptor desciptor = idDescriptor.Where(x => x.ObjectClassId == ClassIds.Get(typeof(MoralActor)) && x.SystemId == MoralActorIdNumbersSystemIds.OntarioEnterpriseNumber).FirstOrDefault();
                        if (desciptor != null)
                        {
                            IdNumber id = new IdNumber(context);
                            id.ObjectId = existing.Id;
                            id.ObjectClassId = ClassIds.Get(typeof(MoralActor));
                            id.Descriptor = desciptor;
                            id.Value = REQNoOEQ.Value;
                            existing.IdNumbers.Add(id);
                        }
                    }
                }
            }
        }



        /// <summary>
        /// A difference only when both sides have an employee count and their Values differ. A
        /// count missing on either side is no difference.
        /// </summary>
        public static bool CompareNbreEmployee(CorporationInfo ExistinCorpo, CorporationInfo REQCorpoInfo)
        {
            if (ExistinCorpo.NumberEmployees != null && REQCorpoInfo.NumberEmployees != null && ExistinCorpo.NumberEmployees.Value != REQCorpoInfo.NumberEmployees.Value)
            {
                return true;
            }
            return false;

        }

        /// <summary>
        /// Unlike the legal system assigners, this replaces any existing count whenever the
        /// imported side has one. It does not only fill a gap.
        /// </summary>
        public static void AssignNbreEmployee(CorporationInfo ExistinCorpo, CorporationInfo REQCorpoInfo, Context context)
        {
            if (REQCorpoInfo.NumberEmployees != null)
                ExistinCorpo.NumberEmployees = REQCorpoInfo.NumberEmployees;
        }


        /// <summary>
        /// Both legal systems must be set and differ by SystemId to count as a difference. A
        /// missing value on either side gives false.
        /// </summary>
        public static bool CompareInitialLegalSystem(MoralActor REQActor, CorporationInfo ExistinCorpo, CorporationInfo REQCorpoInfo, Context context)
        {
            if (REQCorpoInfo.IntialLegalSystem != null && ExistinCorpo.IntialLegalSystem != null && REQCorpoInfo.IntialLegalSystem.SystemId != ExistinCorpo.IntialLegalSystem.SystemId)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Fills the initial legal system only when the existing one is empty. Example: existing S1
        /// and imported S2 make CompareInitialLegalSystem return true, yet this method leaves S1 in
        /// place.
        /// </summary>
        public static void AssignInitialLegalSystem(CorporationInfo ExistinCorpo, CorporationInfo REQCorpoInfo, Context context)
        {
            if (ExistinCorpo.IntialLegalSystem == null && REQCorpoInfo.IntialLegalSystem != null)
            {
                ExistinCorpo.IntialLegalSystem = REQCorpoInfo.IntialLegalSystem;
            }
        }

        /// <summary>
        /// Same rule as CompareInitialLegalSystem, applied to the current legal system.
        /// </summary>
        public static bool CompareCurrentLegalSystem(MoralActor REQActor, CorporationInfo ExistinCorpo, CorporationInfo REQCorpoInfo, Context context)
        {
            if (REQCorpoInfo.CurrentLegalSystem != null && ExistinCorpo.CurrentLegalSystem != null && REQCorpoInfo.CurrentLegalSystem.SystemId != ExistinCorpo.CurrentLegalSystem.SystemId)
            {
                return true;
            }
            return false;

        }
        /// <summary>
        /// Only fills an empty current legal system. A differing existing value is kept.
        /// </summary>
        public static void AssignCurrentLegalSystem(CorporationInfo ExistinCorpo, CorporationInfo REQCorpoInfo, Context context)
        {
            if (ExistinCorpo.CurrentLegalSystem == null && REQCorpoInfo.CurrentLegalSystem != null)
            {
                ExistinCorpo.CurrentLegalSystem = REQCorpoInfo.CurrentLegalSystem;
            }
        }




        /// <summary>
        /// Returns false when either Contacts collection is null. Otherwise a different count is a
        /// difference. With equal counts, each imported contact's Actor must equal (==) some
        /// existing contact's Actor. Roles are not compared here.
        /// </summary>
        public static bool CompareContact(MoralActor REQActor, MoralActor existing)
        {

            if (REQActor.Contacts != null && existing.Contacts != null)
            {
                if (REQActor.Contacts.Count != existing.Contacts.Count)
                {
                    return true;
                }
                else
                {
                    foreach (Contact contact in REQActor.Contacts)
                    {
                        // Matching is on Actor alone, so a contact whose role changed is not
                        // reported by this check.
                        if (!existing.Contacts.Any(x => x.Actor == contact.Actor))
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Adds a contact for every imported contact with no existing contact sharing both Actor
        /// and Role.Value. A role change therefore adds a second contact for the same actor. Unlike
        /// CompareContact, there is no null check on either Contacts collection.
        /// </summary>
        public static void AssignContact(MoralActor REQActor, MoralActor existing, Context context)
        {
            foreach (Contact contact in REQActor.Contacts)
            {
                // Role.Value is read on both sides, so contacts are expected to carry a Role.
                Contact ExistingContact = existing.Contacts.Where(x => x.Actor == contact.Actor && x.Role.Value == contact.Role.Value).FirstOrDefault();
                if (ExistingContact == null)
                {
                    // A fresh Contact ties the imported contact's Actor to the existing actor, and
                    // the role is copied over.
                    Contact con = new Contact(contact.Actor, existing, context);
                    con.Role = contact.Role;
                    existing.Contacts.Add(con);
                }

            }
        }


        /// <summary>
        /// Returns true on a count mismatch, or when an imported incorporator's DisplayName is
        /// absent on the existing side. Addresses are not consulted here, unlike in
        /// AssignIncorporator.
        /// </summary>
        public static bool CompareIncorporator(CorporationInfo ExistinCorpo, CorporationInfo REQCorpoInfo)
        {

            List<Incorporator> REQinc = REQCorpoInfo.Incorporators.ToList();
            List<Incorporator> existinginc = ExistinCorpo.Incorporators.ToList();




            if (REQinc.Count != existinginc.Count)
            {
                return true;
            }
            else
            {
                foreach (Incorporator incorporator in REQinc)
                {
                    // One-way name check. With equal counts, names present only on the existing
                    // side are not detected.
                    if (!existinginc.Any(x => x.Actor.DisplayName == incorporator.Actor.DisplayName))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// For each imported incorporator, existing incorporators with the same DisplayName are
        /// candidates. The imported one is added unless the data store shows a candidate of the
        /// same kind at the same current address. When there is no name match, similarAddress stays
        /// false and the incorporator is added.
        /// </summary>
        public static void AssignIncorporator(CorporationInfo ExistinCorpo, CorporationInfo REQCorpoInfo, Context context)
        {
            List<Incorporator> REQincor = REQCorpoInfo.Incorporators.ToList();
            List<Incorporator> existingincor = ExistinCorpo.Incorporators.ToList();
            if (REQincor != null)
            {
                foreach (Incorporator incorporator in REQincor)
                {
                    bool similarAddress = false;
                    // Built from the snapshot taken before the loop, so incorporators added in
                    // this call are not candidates for later ones.
                    List<Incorporator> SimilarIncorporatorName = existingincor.Where(x => x.Actor.DisplayName == incorporator.Actor.DisplayName).ToList();


                    // The address lookup only runs when at least one existing incorporator has the
                    // same display name.
                    if (SimilarIncorporatorName.Count > 0)
                    {
                        if (incorporator.Actor is MoralActor)
                        {
                            List<MoralActor> similarMoralActors = SimilarIncorporatorName.Where(x => x.Actor is MoralActor).Select(x => x.Actor as MoralActor).ToList();

                            // Only a Headquarters address that is still open counts: End is null
                            // or later than now. If none exists, FindSimilarAddressMoralActor
                            // returns false and the incorporator is added.
                            Address REQaddress = incorporator.Actor.Addresses.Where(x => x.Type.SystemId == MoralActorAddressSystemIds.Headquarters && (x.End == null || x.End > DateTime.Now)).FirstOrDefault();
                            similarAddress = FindSimilarAddressMoralActor(REQaddress, similarMoralActors, context);

                        }
                        else
                        {
                            List<PhysicalActor> similarPhysical = SimilarIncorporatorName.Where(x => x.Actor is PhysicalActor).Select(x => x.Actor as PhysicalActor).ToList();

                            // For a physical incorporator, the open Domicile address is used the
                            // same way.
                            Address REQaddress = incorporator.Actor.Addresses.Where(x => x.Type.SystemId == PhysicalActorAddressSystemIds.Domicile && (x.End == null || x.End > DateTime.Now)).FirstOrDefault();
                            similarAddress = FindSimilarAddressPhysicalActor(REQaddress, similarPhysical, context);
                            // FirstOrDefault() gives null when no existing physical actor shares
                            // the name, and then nothing is copied. Gender
                            // is copied from that existing person onto the imported actor, not the
                            // other way round.
                            AssignActor(similarPhysical.FirstOrDefault(), incorporator.Actor);
                        }

                    }

                    // No name match, no usable address, or no stored address match all lead here.
                    if (similarAddress == false)
                    {

                        // The imported incorporator is reattached to the existing corporation by
                        // setting Corporate, then added to its Incorporators.
                        Incorporator inc = incorporator;
                        inc.Corporate = ExistinCorpo;

                        inc.Actor = incorporator.Actor;

                        ExistinCorpo.Incorporators.Add(inc);
                    }

                }
            }
        }





        /// <summary>
        /// Compares the administrators that BTCorpo.GetAdministrators returns for each corporation.
        /// A count mismatch is a difference. With equal counts, an imported administrator is
        /// checked only when some existing one has the same actor kind, DisplayName and FunctionRef
        /// SystemId. Example: imported {A} and existing {B} have equal counts and no namesake for
        /// A, so the result is false.
        /// </summary>
        public static bool CompareDirectors(MoralActor REQActor, CorporationInfo ExistinCorpo, CorporationInfo REQCorpoInfo, Context context)
        {


            List<CorpoActor> REQDirectors = BTCorpo.GetAdministrators(REQCorpoInfo).ToList();
            List<CorpoActor> existingDirectors = BTCorpo.GetAdministrators(ExistinCorpo).ToList();
            // Count is the only check that catches an imported administrator with no namesake on
            // the existing side.
            if (REQDirectors.Count != existingDirectors.Count)
            {

                return true;
            }
            else
            {
                foreach (CorpoActor director in REQDirectors)
                {
                    if (director.Actor is PhysicalActor)
                    {
                        // The imported entry's FunctionRef is dereferenced, so it must be set.
                        // Existing entries with a null FunctionRef are never candidates.
                        List<PhysicalActor> similarPhysicalActors = existingDirectors.Where(x => x.Actor is PhysicalActor && x.Actor.DisplayName == director.Actor.DisplayName && x.FunctionRef != null && x.FunctionRef.SystemId == director.FunctionRef.SystemId)
                            .Select(x => x.Actor as PhysicalActor).ToList();
                        if (similarPhysicalActors.Count > 0)
                        {
                            // Only an open Domicile address is used: End is null or later than
                            // now.
                            Address REQaddress = director.Actor.Addresses.Where(x => x.Type.SystemId == PhysicalActorAddressSystemIds.Domicile && (x.End == null || x.End > DateTime.Now)).FirstOrDefault();


                            // An imported administrator with no open address is treated as
                            // matching its namesake.
                            if (REQaddress == null) continue;

                            // The namesakes' stored addresses are loaded and compared. If none
                            // matches, a difference is reported.
                            if (!FindSimilarAddressPhysicalActor(REQaddress, similarPhysicalActors, context)) return true;


                        }
                    }
                    else
                    {
                        List<MoralActor> similarMoralActors = existingDirectors.Where(x => x.Actor is MoralActor && x.Actor.DisplayName == director.Actor.DisplayName && x.FunctionRef != null && x.FunctionRef.SystemId == director.FunctionRef.SystemId)
                            .Select(x => x.Actor as MoralActor).ToList();
                        if (similarMoralActors.Count > 0)
                        {
                            Address REQaddress = director.Actor.Addresses.Where(x => x.Type.SystemId == MoralActorAddressSystemIds.Headquarters && (x.End == null || x.End > DateTime.Now)).FirstOrDefault();


                            if (REQaddress == null) continue;

                            if (!FindSimilarAddressMoralActor(REQaddress, similarMoralActors, context)) return true;


                        }
                    }

                }

            }

            return false;
        }



        /// <summary>
        /// Adds a director to the existing corporation for each imported administrator that has no
        /// namesake, or whose namesakes' stored addresses do not match. When namesakes exist,
        /// gender is copied from the first one onto the imported actor, whether or not the address
        /// matched.
        /// </summary>
        public static void AssignDirectors(MoralActor REQActor, CorporationInfo ExistinCorpo, CorporationInfo REQCorpoInfo, Context context)
        {

            List<CorpoActor> REQDirectors = BTCorpo.GetAdministrators(REQCorpoInfo).ToList();
            List<CorpoActor> existingDirectors = BTCorpo.GetAdministrators(ExistinCorpo).ToList();

            foreach (CorpoActor director in REQDirectors)
            {
                bool similarAddress = false;

                if (director.Actor is PhysicalActor)
                {
                    // Only existing directors of the same actor kind, name and function are
                    // candidates.
                    List<PhysicalActor> similarPhysicalActors = existingDirectors.Where(x => x.Actor is PhysicalActor && x.Actor.DisplayName == director.Actor.DisplayName && x.FunctionRef != null && x.FunctionRef.SystemId == director.FunctionRef.SystemId)
                          .Select(x => x.Actor as PhysicalActor).ToList();
                    // Namesakes exist, so compare addresses and copy gender from the first
                    // namesake.
                    if (similarPhysicalActors.Count > 0)
                    {
                        // Unlike CompareDirectors, the first Domicile address is taken without the
                        // End filter, so an ended address can still be used for the comparison.
                        similarAddress = FindSimilarAddressPhysicalActor(director.Actor.Addresses.Where(x => x.Type.SystemId == PhysicalActorAddressSystemIds.Domicile).FirstOrDefault(), similarPhysicalActors, context);
                        // Runs before the add decision and regardless of its outcome. The imported
                        // actor's Gender changes even when the actor is added as a new director.
                        AssignActor(similarPhysicalActors.First(), director.Actor);
                    }
                }
                else
                {
                    List<MoralActor> similarMoralActors = existingDirectors.Where(x => x.Actor is MoralActor && x.Actor.DisplayName == director.Actor.DisplayName && x.FunctionRef != null && x.FunctionRef.SystemId == director.FunctionRef.SystemId)
                           .Select(x => x.Actor as MoralActor).ToList();
                    if (similarMoralActors.Count > 0)
                    {
                        similarAddress = FindSimilarAddressMoralActor(director.Actor.Addresses.Where(x => x.Type.SystemId == MoralActorAddressSystemIds.Headquarters).FirstOrDefault(), similarMoralActors, context);
                        AssignActor(similarMoralActors.First(), director.Actor);
                    }
                }


                // Also true when a namesake exists but lives elsewhere, so the corporation can end
                // up with two directors of the same name and function.
                if (similarAddress == false)
                {
                    // A new CorpoActor is built through BTCorpoActor around the imported actor and
                    // function. Its Start and End come from the imported entry.
                    CorpoActor contactCorpo = BTCorpoActor.CreateNewDirector(director.Actor, ExistinCorpo, director.FunctionRef);
                    contactCorpo.Start = director.Start;
                    contactCorpo.End = director.End;
                    ExistinCorpo.CorpoActors.Add(contactCorpo);
                }


            }

        }


        /// <summary>
        /// Same logic as CompareDirectors, applied to the entries BTCorpo.GetDirectors returns. A
        /// count mismatch, or a namesake of the same kind and function whose stored open address
        /// does not match, gives true.
        /// </summary>
        public static bool CompareOfficers(MoralActor REQActor, CorporationInfo ExistinCorpo, CorporationInfo REQCorpoInfo, Context context)
        {

            // Lists are built from both corporations so the counts and candidates below refer to
            // the same role grouping.
            List<CorpoActor> REQdirectors = BTCorpo.GetDirectors(REQCorpoInfo).ToList();
            List<CorpoActor> existingdirectors = BTCorpo.GetDirectors(ExistinCorpo).ToList();

            if (REQdirectors.Count != existingdirectors.Count)
            {
                return true;
            }
            else
            {
                foreach (CorpoActor officer in REQdirectors)
                {
                    if (officer.Actor is PhysicalActor)
                    {
                        List<PhysicalActor> similarPhysicalActors = existingdirectors.Where(x => x.Actor is PhysicalActor && x.Actor.DisplayName == officer.Actor.DisplayName && x.FunctionRef != null && x.FunctionRef.SystemId == officer.FunctionRef.SystemId)
                            .Select(x => x.Actor as PhysicalActor).ToList();
                        if (similarPhysicalActors.Count > 0)
                        {
                            Address REQaddress = officer.Actor.Addresses.Where(x => x.Type.SystemId == PhysicalActorAddressSystemIds.Domicile && (x.End == null || x.End > DateTime.Now)).FirstOrDefault();


                            if (REQaddress == null) continue;

                            if (!FindSimilarAddressPhysicalActor(REQaddress, similarPhysicalActors, context)) return true;

                        }
                    }
                    else
                    {
                        List<MoralActor> similarMoralActors = existingdirectors.Where(x => x.Actor is MoralActor && x.Actor.DisplayName == officer.Actor.DisplayName && x.FunctionRef != null && x.FunctionRef.SystemId == officer.FunctionRef.SystemId)
                            .Select(x => x.Actor as MoralActor).ToList();
                        if (similarMoralActors.Count > 0)
                        {
                            Address REQaddress = officer.Actor.Addresses.Where(x => x.Type.SystemId == MoralActorAddressSystemIds.Headquarters && (x.End == null || x.End > DateTime.Now)).FirstOrDefault();

                            if (REQaddress == null) continue;

                            if (!FindSimilarAddressMoralActor(REQaddress, similarMoralActors, context)) return true;

                        }
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Mirrors AssignDirectors for the entries BTCorpo.GetDirectors returns, creating them
        /// through BTCorpoActor.CreateNewOfficer. Namesakes need the same kind, DisplayName and
        /// FunctionRef SystemId, and gender is copied from the first namesake when one exists.
        /// </summary>
        public static void AssignOfficers(MoralActor REQActor, CorporationInfo ExistinCorpo, CorporationInfo REQCorpoInfo, Context context)
        {

            List<CorpoActor> REQdirectors = BTCorpo.GetDirectors(REQCorpoInfo).ToList();
            List<CorpoActor> existingdirectors = BTCorpo.GetDirectors(ExistinCorpo).ToList();

            // The list comes from ToList, so this branch is entered on every call.
            if (REQdirectors != null)
            {
                foreach (CorpoActor officer in REQdirectors)
                {
                    bool similarAddress = false;
                    if (officer.Actor is PhysicalActor)
                    {
                        List<PhysicalActor> similarPhysicalActors = existingdirectors.Where(x => x.Actor is PhysicalActor && x.Actor.DisplayName == officer.Actor.DisplayName
                        && x.FunctionRef != null && x.FunctionRef.SystemId == officer.FunctionRef.SystemId)
                            .Select(x => x.Actor as PhysicalActor).ToList();
                        if (similarPhysicalActors.Count > 0)
                        {
                            similarAddress = FindSimilarAddressPhysicalActor(officer.Actor.Addresses.Where(x => x.Type.SystemId == PhysicalActorAddressSystemIds.Domicile).FirstOrDefault(), similarPhysicalActors, context);
                            AssignActor(similarPhysicalActors.First(), officer.Actor);

                        }
                    }
                    else
                    {
                        List<MoralActor> similarMoralActors = existingdirectors.Where(x => x.Actor is MoralActor && x.Actor.DisplayName == officer.Actor.DisplayName
                        && x.FunctionRef != null && x.FunctionRef.SystemId == officer.FunctionRef.SystemId)
                            .Select(x => x.Actor as MoralActor).ToList();
                        if (similarMoralActors.Count > 0)
                        {
                            similarAddress = FindSimilarAddressMoralActor(officer.Actor.Addresses.Where(x => x.Type.SystemId == MoralActorAddressSystemIds.Headquarters).FirstOrDefault(), similarMoralActors, context);
                            AssignActor(similarMoralActors.First(), officer.Actor);

                        }
                    }

                    if (similarAddress == false)
                    {
                        // A new officer entry keeps the imported function, Start and End.
                        CorpoActor corpoActor = BTCorpoActor.CreateNewOfficer(officer.Actor, ExistinCorpo, officer.FunctionRef);
                        corpoActor.Start = officer.Start;
                        corpoActor.End = officer.End;
                        ExistinCorpo.CorpoActors.Add(corpoActor);
                    }
                }
            }

        }





        /// <summary>
        /// Shareholders match on DisplayName only, with no function involved. A count mismatch is a
        /// difference. With equal counts, a namesake whose stored open address differs is a
        /// difference. Unlike directors, an imported shareholder with no open address reaches
        /// FindSimilarAddress with null, gets false, and so makes the result true.
        /// </summary>
        public static bool CompareShareholders(MoralActor REQActor, CorporationInfo ExistinCorpo, CorporationInfo REQCorpoInfo, Context context)
        {
            List<CorpoActor> REQShareholders = BTCorpo.GetShareholders(REQCorpoInfo).ToList();
            List<CorpoActor> existingshareholders = BTCorpo.GetShareholders(ExistinCorpo).ToList();
            if (REQShareholders.Count != existingshareholders.Count)
            {
                return true;
            }
            else
            {
                foreach (CorpoActor shareholder in REQShareholders)
                {
                    // Candidates of either kind are gathered here and filtered to the imported
                    // actor's kind below.
                    List<CorpoActor> similaActor = existingshareholders.Where(x => x.Actor.DisplayName == shareholder.Actor.DisplayName).ToList();
                    if (similaActor.Count > 0)
                    {

                        if (shareholder.Actor is MoralActor)
                        {
                            List<MoralActor> similarMoralActors = similaActor.Where(x => x.Actor is MoralActor).Select(x => x.Actor as MoralActor).ToList();
                            // Example: imported company shareholder "X" with no open Headquarters
                            // address while an existing "X" exists gives true at once.
                            if (!FindSimilarAddressMoralActor(shareholder.Actor.Addresses.Where(x => x.Type.SystemId == MoralActorAddressSystemIds.Headquarters && (x.End == null || x.End > DateTime.Now)).FirstOrDefault(), similarMoralActors, context)) return true;

                        }
                        else
                        {
                            List<PhysicalActor> similarPhysical = similaActor.Where(x => x.Actor is PhysicalActor)
                                .Select(x => x.Actor as PhysicalActor).ToList();
                            // Physical shareholders compare open Domicile addresses.
                            if (!FindSimilarAddressPhysicalActor(shareholder.Actor.Addresses.Where(x => x.Type.SystemId == PhysicalActorAddressSystemIds.Domicile && (x.End == null || x.End > DateTime.Now)).FirstOrDefault(), similarPhysical, context)) return true;
                        }

                    }
                }
            }

            return false;
        }


        /// <summary>
        /// Adds a new shareholder for each imported one that has no same-named existing shareholder
        /// whose stored current address matches. For physical shareholders, gender is copied from
        /// the first same-named physical shareholder when there is one. Company shareholders get no
        /// such copy.
        /// </summary>
        public static void AssignShareholders(MoralActor REQActor, CorporationInfo ExistinCorpo, CorporationInfo REQCorpoInfo, Context context)
        {
            List<CorpoActor> REQShareholders = BTCorpo.GetShareholders(REQCorpoInfo).ToList();
            List<CorpoActor> existingshareholders = BTCorpo.GetShareholders(ExistinCorpo).ToList();

            if (REQShareholders != null)
            {
                foreach (CorpoActor shareholder in REQShareholders)
                {
                    bool similarAddress = false;

                    // Candidates come from the shareholder list read before the loop, so additions
                    // made here are not seen.
                    List<CorpoActor> similaActor = existingshareholders.Where(x => x.Actor.DisplayName == shareholder.Actor.DisplayName).ToList();



                    if (similaActor.Count > 0)
                    {

                        if (shareholder.Actor is MoralActor)
                        {

                            List<MoralActor> similarMoralActors = similaActor.Where(x => x.Actor is MoralActor).Select(x => x.Actor as MoralActor).ToList();

                            // Only an open Headquarters address counts. A null address gives false
                            // and leads to an add.
                            similarAddress = FindSimilarAddressMoralActor(shareholder.Actor.Addresses.Where(x => x.Type.SystemId == MoralActorAddressSystemIds.Headquarters && (x.End == null || x.End > DateTime.Now)).FirstOrDefault(), similarMoralActors, context);

                        }
                        else
                        {
                            List<PhysicalActor> similarPhysical = similaActor.Where(x => x.Actor is PhysicalActor)
                                .Select(x => x.Actor as PhysicalActor).ToList();
                            similarAddress = FindSimilarAddressPhysicalActor(shareholder.Actor.Addresses.Where(x => x.Type.SystemId == PhysicalActorAddressSystemIds.Domicile && (x.End == null || x.End > DateTime.Now)).FirstOrDefault(), similarPhysical, context);
                            // FirstOrDefault() gives null when no same-named physical shareholder
                            // exists, and then nothing is copied. Gender flows from the existing
                            // person onto the imported one.
                            AssignActor(similarPhysical.FirstOrDefault(), shareholder.Actor);
                        }


                    }

                    // No namesake or no matching stored address: the shareholder is added.
                    if (similarAddress == false)
                    {

                        // BTCorpoActor.CreateNewShareholder takes no function argument. Start and
                        // End are copied from the imported entry.
                        CorpoActor corpo = BTCorpoActor.CreateNewShareholder(shareholder.Actor, ExistinCorpo);
                        corpo.Start = shareholder.Start;
                        corpo.End = shareholder.End;
                        ExistinCorpo.CorpoActors.Add(corpo);
                    }
                }
            }
        }
        /// <summary>
        /// Returns true unless some existing North American Headquarters address has the same postal
        /// code. With two existing head offices, one matching and one not, the result is
        /// false. An imported address with no postal code, or a null address, gives false.
        /// </summary>
        public static bool CompareHeadOfficeAddress(NorthAmericanAddress REQAddresse, MoralActor existing)
        {
            if (REQAddresse == null) return false;
            JCPostalCode REQPostalCode = REQAddresse.PostalCode;
            if (REQPostalCode != null)
            {
                // Only existing NorthAmericanAddress entries of type Headquarters are candidates,
                // so an international head office never counts as a match.
                return !existing.Addresses.Any(x => x is NorthAmericanAddress && x.Type.SystemId == MoralActorAddressSystemIds.Headquarters && ((NorthAmericanAddress)x).PostalCode.Equals(REQPostalCode));
            }

            return false;
        }

        /// <summary>
        /// Attaches the given address to the existing actor. A null address, or a North American
        /// one without a postal code, is ignored. No duplicate check happens here: matching by
        /// postal code is done in CompareHeadOfficeAddress. The address keeps whatever Type it
        /// already has.
        /// </summary>
        public static void AddHeadOfficeAddress(Address REQAddresse, MoralActor existing)
        {
            if (REQAddresse != null)
            {
                // Addresses other than North American ones skip the postal code test and are
                // always attached.
                if (REQAddresse is NorthAmericanAddress)
                {
                    JCPostalCode postal = (REQAddresse as NorthAmericanAddress).PostalCode;
                    if (postal == null) return;
                }
                // The object itself moves to the existing actor: its Actor is reset before it
                // joins the collection.
                REQAddresse.Actor = existing;
                existing.Addresses.Add(REQAddresse);
            }
        }



        /// <summary>
        /// Uses the same rules as AssignEstablishement, applied to addresses of type Other. A North
        /// American address matches on PostalCode and any other address on FirstLine. An imported
        /// address without a match is moved onto the existing actor, and every path returns false.
        /// </summary>
        public static bool AssignMailingAddress(MoralActor REQActor, MoralActor existing)
        {
            // The existing list is a snapshot, so two identical imported addresses are both added.
            List<Address> REQMailing = REQActor.Addresses.Where(x => x.Type.SystemId == MoralActorAddressSystemIds.Other).ToList();
            List<Address> ExisitingActor = existing.Addresses.Where(x => x.Type.SystemId == MoralActorAddressSystemIds.Other).ToList();

            if (REQMailing != null)
            {

                foreach (Address addresse in REQMailing)
                {


                    if (addresse is NorthAmericanAddress)
                    {
                        // Only existing North American Other addresses are compared, using
                        // PostalCode.Equals.
                        if (!ExisitingActor.Any(x => x is NorthAmericanAddress && (x as NorthAmericanAddress).PostalCode.Equals((addresse as NorthAmericanAddress).PostalCode)))
                        {
                            addresse.Actor = existing;
                            existing.Addresses.Add(addresse);

                        }
                    }
                    else
                    {

                        if (!ExisitingActor.Any(x => x is InternationalAddress && (x as InternationalAddress).FirstLine.Equals((addresse as InternationalAddress).FirstLine)))
                        {
                            addresse.Actor = existing;
                            existing.Addresses.Add(addresse);

                        }
                    }

                }
            }

            return false;
        }

        /// <summary>
        /// Decides whether any of the given physical actors has a stored Domicile address equal to
        /// the one supplied. It returns false for a null address, a failed load, no match, or an
        /// address that is neither North American nor international.
        /// </summary>
        private static bool FindSimilarAddressPhysicalActor(Address addresse, List<PhysicalActor> Actors, Context context)
        {
            if (addresse == null) return false;

            // One query covers all candidates: ActorId must be one of their distinct ids.
            // Addresses are read through AddressCollection.Load, not through the candidates' own
            // Addresses collections.
            Criterion crit = new Criterion(BusinessEntity.Address, AddressAttributes.ActorId, Actors.Select(x => x.Id).Distinct().ToArray(), Criterion.Operators.OneOf);

            AddressCollection Addresses = new AddressCollection(context);


            // On any status other than Success the method falls through to false, which callers
            // read as no match.
            if (Addresses.Load(crit) == Status.Success)
            {
                if (addresse is NorthAmericanAddress)
                {

                    // A North American match compares CivicAddress concatenated with the postal
                    // code's text. For example, "12 Main" and "H1A1A1" give "12 MainH1A1A1" on
                    // both sides. A null postal code adds nothing to the string, so the civic
                    // address alone is compared.
                    bool similar = Addresses.Any(x => (x is NorthAmericanAddress) && x.Type.SystemId == PhysicalActorAddressSystemIds.Domicile && x.CastTo<NorthAmericanAddress>().CivicAddress + x.CastTo<NorthAmericanAddress>().PostalCode?.ToString() == (addresse as NorthAmericanAddress).CivicAddress + (addresse as NorthAmericanAddress).PostalCode?.ToString());
                    if (similar)
                        return similar;
                }
                else if (addresse is InternationalAddress)
                {
                    // International addresses match on FirstLine alone, using string ==.
                    bool similar = Addresses.Any(x => x is InternationalAddress && x.Type.SystemId == PhysicalActorAddressSystemIds.Domicile && x.CastTo<InternationalAddress>().FirstLine == (addresse as InternationalAddress).FirstLine);
                    if (similar)
                        return similar;

                }
            }

            // Reached on no match or on an unsupported address kind.
            return false;
        }
        /// <summary>
        /// Same as FindSimilarAddressPhysicalActor, but candidates' stored addresses must be of
        /// type Headquarters instead of Domicile.
        /// </summary>
        private static bool FindSimilarAddressMoralActor(Address addresse, List<MoralActor> Actors, Context context)
        {
            if (addresse == null) return false;
            Criterion crit = new Criterion(BusinessEntity.Address, AddressAttributes.ActorId, Actors.Select(x => x.Id).Distinct().ToArray(), Criterion.Operators.OneOf);

            AddressCollection Addresses = new AddressCollection(context);

            if (Addresses.Load(crit) == Status.Success)
            {
                if (addresse is NorthAmericanAddress)
                {
                    // Civic address plus postal code text, the same key as for physical actors.
                    bool similar = Addresses.Any(x => (x is NorthAmericanAddress) && x.Type.SystemId == MoralActorAddressSystemIds.Headquarters && x.CastTo<NorthAmericanAddress>().CivicAddress + x.CastTo<NorthAmericanAddress>().PostalCode?.ToString() == (addresse as NorthAmericanAddress).CivicAddress + (addresse as NorthAmericanAddress).PostalCode?.ToString());
                    if (similar)
                        return similar;
                }
                else if (addresse is InternationalAddress)
                {
                    bool similar = Addresses.Any(x => x is InternationalAddress && x.Type.SystemId == MoralActorAddressSystemIds.Headquarters && x.CastTo<InternationalAddress>().FirstLine == (addresse as InternationalAddress).FirstLine);
                    if (similar)
                        return similar;
                }
            }

            return false;
        }

        /// <summary>
        /// Looks only at the first address of the imported actor, whatever its type. That address
        /// is checked against the existing actor's Domicile (physical) or Headquarters (otherwise)
        /// addresses. An imported actor with no address gives false.
        /// </summary>
        public static bool CompareAddress(Actor REQActor, Actor existing)
        {
            if (REQActor.Addresses.FirstOrDefault() != null)
            {
                // The first address decides the path. Later imported addresses are never compared.
                Address addresse = REQActor.Addresses.First();
                if (addresse is NorthAmericanAddress)
                {
                    return CompareNAAddress(addresse as NorthAmericanAddress, REQActor, existing);
                }
                else
                {
                    // Every address that is not North American is treated as international.
                    return CompareInternationalAddress(addresse as InternationalAddress, REQActor, existing);
                }
            }
            return false;
        }

        /// <summary>
        /// The existing actor's kind picks the address type to search. The imported address's own
        /// Type is not checked, so a mailing address compared against a Headquarters address can
        /// still match.
        /// </summary>
        private static bool CompareInternationalAddress(InternationalAddress add, Actor REQActor, Actor existing)
        {
            if (existing is PhysicalActor)
            {
                if (!existing.Addresses.Any(x => x is InternationalAddress && x.Type.SystemId == PhysicalActorAddressSystemIds.Domicile && (x as InternationalAddress).FirstLine == add.FirstLine))
                {
                    return true;
                }
            }
            else
            {
                if (!existing.Addresses.Any(x => x is InternationalAddress && x.Type.SystemId == MoralActorAddressSystemIds.Headquarters && (x as InternationalAddress).FirstLine == add.FirstLine))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// North American addresses match on CivicAddress plus postal code text. A null postal code
        /// leaves just the civic address to compare.
        /// </summary>
        private static bool CompareNAAddress(NorthAmericanAddress add, Actor REQActor, Actor existing)
        {
            if (existing is PhysicalActor)
            {
                // Example: imported "5 Elm" with code "J0K1A0" matches an existing Domicile "5
                // Elm" with "J0K1A0". The same civic address with another code returns true.
                if (!existing.Addresses.Any(x => x is NorthAmericanAddress && x.Type.SystemId == PhysicalActorAddressSystemIds.Domicile && (x as NorthAmericanAddress).CivicAddress + (x as NorthAmericanAddress).PostalCode?.ToString() == add.CivicAddress + add.PostalCode?.ToString()))
                {
                    return true;
                }
            }
            else
            {
                if (!existing.Addresses.Any(x => x is NorthAmericanAddress && x.Type.SystemId == MoralActorAddressSystemIds.Headquarters && (x as NorthAmericanAddress).CivicAddress + (x as NorthAmericanAddress).PostalCode?.ToString() == add.CivicAddress + add.PostalCode?.ToString()))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Adds the imported actor's first address to the existing actor and does nothing when
        /// there is none. The address object is added as is: its Actor property is left untouched
        /// here.
        /// </summary>
        public static void AssignAddress(Actor REQActor, Actor existing)
        {
            if (REQActor.Addresses.FirstOrDefault() == null) return;
            existing.Addresses.Add(REQActor.Addresses.First());
        }

        /// <summary>
        /// Returns true when the imported actor has any classification and the existing actor has
        /// none under the Cae definition. It also returns true when some imported classification's
        /// StringValue matches no existing Cae item. Imported classifications are not filtered to
        /// Cae, so any imported item, whatever its definition, must find a Cae item with the same
        /// StringValue.
        /// </summary>
        public static bool CompareCAE(MoralActor REQActor, MoralActor existing)
        {
            if (REQActor.Classifications != null && REQActor.Classifications.Any() && existing.Classifications != null)
            {
                // Here Cae membership is read through Definition.SystemId, with a null Definition
                // excluded. CompareActivities instead uses ClassificationDefId and Value.
                IEnumerable<ClassificationItemLink> ExitCAE = existing.Classifications.Where(x => x.ClassificationItem.Definition != null && x.ClassificationItem.Definition.SystemId == ClassificationSystemIds.Cae);
                if (ExitCAE.Count() == 0)
                {
                    return true;
                }

                // A one-way check: extra Cae items on the existing side do not cause a difference.
                foreach (ClassificationItemLink reqClassif in REQActor.Classifications)
                {
                    if (!ExitCAE.Any(x => x.ClassificationItem.StringValue == reqClassif.ClassificationItem.StringValue))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Moves each imported classification link whose StringValue has no existing Cae match onto
        /// the existing actor, pointing its ObjectId at the existing actor's Id. The link object is
        /// reused, not copied.
        /// </summary>
        public static void AssignCAE(MoralActor REQActor, MoralActor existing, Context context)
        {
            if (REQActor.Classifications != null && REQActor.Classifications.Any() && existing.Classifications != null)
            {
                // A deferred LINQ query, so each Any below re-reads existing.Classifications,
                // including links added earlier in this loop. A repeated imported Cae value is
                // therefore added only once.
                IEnumerable<ClassificationItemLink> ExitCAE = existing.Classifications.Where(x => x.ClassificationItem.Definition != null && x.ClassificationItem.Definition.SystemId == ClassificationSystemIds.Cae);

                foreach (ClassificationItemLink reqClassif in REQActor.Classifications)
                {
                    if (!ExitCAE.Any(x => x.ClassificationItem.StringValue == reqClassif.ClassificationItem.StringValue))
                    {
                        // ObjectId is rewritten before the add so the link refers to the existing
                        // actor.
                        reqClassif.ObjectId = existing.Id;
                        existing.Classifications.Add(reqClassif);
                    }
                }
            }
        }

        /// <summary>
        /// Copies Gender from ExistingActor onto NewActor when both are physical actors. Any other
        /// combination, including a null ExistingActor, changes nothing, because a null reference
        /// fails the is test.
        /// </summary>
        private static void AssignActor(Actor ExistingActor, Actor NewActor)
        {
            if (NewActor is PhysicalActor && ExistingActor is PhysicalActor)
            {
                (NewActor as PhysicalActor).Gender = (ExistingActor as PhysicalActor).Gender;
            }

        }
    }
}
