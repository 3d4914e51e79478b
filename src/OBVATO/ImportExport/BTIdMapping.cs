/*
 * Links records in outside systems to internal objects through IdMapping rows, each holding a
 * source name, an external class id, an external id, an object class id and an object id. Each
 * lookup builds an IdMappingCollection with a source name, adds criteria on those columns and
 * calls Load on it. The Get*FromId methods then pass the found ObjectId to the matching singleton
 * creator to get a live object. The Assign* methods are the write side: they insert, update or
 * delete one row so that an external id points at a given object. The actor and business-object
 * lookup and assign methods fix the external class id to "Id", so the rows written by Assign* are
 * the ones the Get*FromId methods find.
 */
using System.Collections.Generic;
using System.Linq;
using OBVATO.ImportExport.DataObjects;
using OBVATO.Classes;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Utilities;

namespace OBVATO.ImportExport
{
    public static class BTIdMapping
    {
        #region IdMapping
        public static IdMapping GetIdMapping(Context context, string externalName, string externalClassId, string externalId)
        {
            IdMappingCollection collection = new(externalName, context);
            // Sorting by Id makes the single row taken below the lowest-Id match whenever several
            // rows fit the criteria.
            collection.SortDescriptor.Add(MappingEntity.IdMapping, StandardAttributes.Id);
            Criteria critId = new();
            // An empty externalClassId or externalId adds no filter at all, rather than matching
            // empty values. With both empty, only what the collection carries from its constructor
            // narrows the search.
            if (!string.IsNullOrEmpty(externalClassId))
                critId.Add(MappingEntity.IdMapping, IdMappingAttributes.ExternalClassId, externalClassId,
                    Criterion.Operators.Equal);
            if (!string.IsNullOrEmpty(externalId))
                critId.Add(MappingEntity.IdMapping, IdMappingAttributes.ExternalId, externalId,
                    Criterion.Operators.Equal);
            collection.Load(critId, 0, 1);
            // Yields null when the load found nothing.
            return collection.FirstOrDefault();
        }

        public static PhysicalActor GetActorFromBarreauId(Context context, string barreauId)
        {
            PhysicalActor actor = null;

            IdMappingCollection mappings = new("BarreauQuebec", context);
            Criteria critMapping = new();
            critMapping.Add(MappingEntity.IdMapping, IdMappingAttributes.ExternalClassId, "Id");
            critMapping.Add(MappingEntity.IdMapping, IdMappingAttributes.ExternalId, barreauId);
            critMapping.Add(MappingEntity.IdMapping, IdMappingAttributes.ObjectClassId, ClassIds.Get(typeof(PhysicalActor)));
            // A failed load is treated the same as no match, so the caller gets null either way.
            if (mappings.Load(critMapping) == Status.Ok)
            {
                // Zero matches or more than one both yield null, so an ambiguous Barreau id
                // resolves to no actor. The 'as' cast also yields null if the created actor is not
                // a PhysicalActor.
                if (mappings.Count == 1)
                {
                    actor = Singleton<ActorCreator>.Instance.Create(mappings[0].ObjectId, context) as PhysicalActor;
                }
            }
            return actor;
        }

        /// <summary>
        /// Makes barreauId point at the actor, or removes the mapping when barreauId is empty. The
        /// lookup keys on the Barreau id, not on the actor, so a different id already mapped to
        /// this actor is left as it is.
        /// </summary>
        public static Status AssignActorBarreauId(Context context, PhysicalActor actor, string barreauId)
        {
            var classId = ClassIds.Get(typeof(PhysicalActor));
            IdMapping mapping = null;
            IdMappingCollection mappings = new("BarreauQuebec", context);
            Criteria critMapping = new();
            critMapping.Add(MappingEntity.IdMapping, IdMappingAttributes.ExternalClassId, "Id");
            critMapping.Add(MappingEntity.IdMapping, IdMappingAttributes.ExternalId, barreauId);
            critMapping.Add(MappingEntity.IdMapping, IdMappingAttributes.ObjectClassId, classId);
            if (mappings.Load(critMapping) == Status.Ok)
            {
                if (mappings.Count > 0)
                {
                    mapping = mappings.FirstOrDefault();
                    // When the row belongs to another actor, it is moved to this one and its
                    // ExternalId is blanked. The blank makes the comparison further down differ
                    // from barreauId, which forces a Save. Example: "123" mapped to actor 7,
                    // called for actor 9: ObjectId becomes 9, ExternalId becomes "", then "123" !=
                    // "" sets it back to "123" and saves.
                    if (mapping.ObjectId != actor.Id)
                    {
                        mapping.ObjectId = actor.Id;
                        mapping.ExternalId = "";
                    }
                }
            }
            // If the row already maps barreauId to this actor, neither branch below saves and the
            // method returns Ok.
            if (!string.IsNullOrEmpty(barreauId))
            {
                if (mapping == null)
                {
                    mapping = new(context);
                    mapping.ExternalName = "BarreauQuebec";
                    mapping.ExternalClassId = "Id";
                    mapping.ExternalId = barreauId;
                    mapping.ObjectClassId = classId;
                    mapping.ObjectId = actor.Id;
                    return mapping.Save();
                }
                else
                {
                    if (barreauId != mapping.ExternalId)
                    {
                        mapping.ExternalId = barreauId;
                        return mapping.Save();
                    }
                }
            }
            else
            {
                // With an empty barreauId, the lookup above searched for rows whose ExternalId is
                // empty. A row it found is deleted, even if it was just moved to this actor in
                // memory.
                if (mapping != null)
                    return mapping.Delete();
            }
            return Status.Ok;
        }

        /// <summary>
        /// Resolves only when exactly one row matches; the class filter uses the MoralActor class
        /// id itself.
        /// </summary>
        public static MoralActor GetMoralActorFromId(Context context, string mappedId, string externalName)
        {
            MoralActor actor = null;

            IdMappingCollection mappings = new(externalName, context);
            Criteria critMapping = new();
            critMapping.Add(MappingEntity.IdMapping, IdMappingAttributes.ExternalClassId, "Id");
            critMapping.Add(MappingEntity.IdMapping, IdMappingAttributes.ExternalId, mappedId);
            critMapping.Add(MappingEntity.IdMapping, IdMappingAttributes.ObjectClassId, ClassIds.Get(typeof(MoralActor)));
            if (mappings.Load(critMapping) == Status.Ok)
            {
                // As for Barreau ids, an ambiguous or absent mapping returns null rather than
                // picking a row.
                if (mappings.Count == 1)
                {
                    actor = Singleton<ActorCreator>.Instance.Create(mappings[0].ObjectId, context) as MoralActor;
                }
            }
            return actor;
        }

        public static PhysicalActor GetPhysicalActorFromId(Context context, string mappedId, string externalName)
        {
            PhysicalActor actor = null;

            IdMappingCollection mappings = new(externalName, context);
            Criteria critMapping = new();
            critMapping.Add(MappingEntity.IdMapping, IdMappingAttributes.ExternalClassId, "Id");
            critMapping.Add(MappingEntity.IdMapping, IdMappingAttributes.ExternalId, mappedId);
            critMapping.Add(MappingEntity.IdMapping, IdMappingAttributes.ObjectClassId, ClassIds.Get(typeof(PhysicalActor)));
            if (mappings.Load(critMapping) == Status.Ok)
            {
                if (mappings.Count == 1)
                {
                    actor = Singleton<ActorCreator>.Instance.Create(mappings[0].ObjectId, context) as PhysicalActor;
                }
            }
            return actor;
        }

        public static Matter GetMatterFromId(Context context, string mappedId, string externalName)
        {
            // All class ids ClassIds.GetDerivedClassIds returns for Matter are accepted, so a row
            // stored under any of them matches. The explicit cast throws if the created object is
            // not a Matter, unlike the 'as' casts in the actor getters.
            var matterId = GetBusinessIdFromId(context, mappedId, externalName, ClassIds.GetDerivedClassIds(typeof(Matter), true));
            // The (int) cast is reached only after the null check, so it cannot fail on a missing
            // value.
            return matterId == null ? null : (Matter)Singleton<MatterCreator>.Instance.Create((int)matterId, context);
        }

        public static Phone GetPhoneFromId(Context context, string mappedId, string externalName)
        {
            var phoneId = GetBusinessIdFromId(context, mappedId, externalName, ClassIds.Get(typeof(Phone)));
            return phoneId == null ? null : (Phone)Singleton<PhoneCreator>.Instance.Create((int)phoneId, context);
        }

        public static Email GetEmailFromId(Context context, string mappedId, string externalName)
        {
            var emailId = GetBusinessIdFromId(context, mappedId, externalName, ClassIds.Get(typeof(Email)));
            return emailId == null ? null : (Email)Singleton<EmailCreator>.Instance.Create((int)emailId, context);
        }

        public static Address GetAddressFromId(Context context, string mappedId, string externalName)
        {
            // A row stored under Address or either of its two address subclasses matches, because
            // AssignBOToId records the concrete class id of the object.
            var addressId = GetBusinessIdFromId(context, mappedId, externalName, new int[] { ClassIds.Get(typeof(Address)), ClassIds.Get(typeof(NorthAmericanAddress)), ClassIds.Get(typeof(InternationalAddress)) });
            return addressId == null ? null : (Address)Singleton<AddressCreator>.Instance.Create((int)addressId, context);
        }

        public static IdNumber GetIdNumberFromId(Context context, string mappedId, string externalName)
        {
            var idNumberId = GetBusinessIdFromId(context, mappedId, externalName, ClassIds.Get(typeof(IdNumber)));
            return idNumberId == null ? null : (IdNumber)Singleton<IdNumberCreator>.Instance.Create((int)idNumberId, context);
        }

        public static Contact GetContactFromId(Context context, string mappedId, string externalName)
        {
            var contactId = GetBusinessIdFromId(context, mappedId, externalName, ClassIds.Get(typeof(Contact)));
            return contactId == null ? null : (Contact)Singleton<ContactCreator>.Instance.Create((int)contactId, context);
        }

        /// <summary>
        /// Wraps a single class id in an array so the In-based overload serves both cases.
        /// </summary>
        public static int? GetBusinessIdFromId(Context context, string mappedId, string externalName, int classId)
        {
            return GetBusinessIdFromId(context, mappedId, externalName, new int[] { classId });
        }

        public static int? GetBusinessIdFromId(Context context, string mappedId, string externalName, int[] classIds)
        {
            IdMappingCollection mappingIds = new(externalName, context);
            Criteria critMappingId = new();
            critMappingId.Add(MappingEntity.IdMapping, IdMappingAttributes.ExternalClassId, "Id");
            critMappingId.Add(MappingEntity.IdMapping, IdMappingAttributes.ExternalId, mappedId);
            // The In operator accepts any of the given class ids in one query.
            critMappingId.Add(MappingEntity.IdMapping, IdMappingAttributes.ObjectClassId, classIds, Criterion.Operators.In);
            if (mappingIds.Load(critMappingId) == Status.Ok)
            {
                // Unlike the actor getters, several matches are not rejected. The first loaded row
                // wins, and no sort is set here, so which one that is depends on Load.
                if (mappingIds.Count > 0)
                {
                    return mappingIds[0].ObjectId;
                }
            }
            return null;
        }

        public static Status AssignActorToId(Context context, Actor actor, string mappedId, string externalName)
        {
            // The concrete class id of the actor is stored, so a later lookup must ask for that
            // exact class, or a list containing it, to find the row.
            var concreteClassId = actor.ClassId;

            IdMapping mapping = null;
            IdMappingCollection mappings = new(externalName, context);
            Criteria critMapping = new();
            critMapping.Add(MappingEntity.IdMapping, IdMappingAttributes.ExternalClassId, "Id");
            critMapping.Add(MappingEntity.IdMapping, IdMappingAttributes.ExternalId, mappedId);
            critMapping.Add(MappingEntity.IdMapping, IdMappingAttributes.ObjectClassId, concreteClassId);
            if (mappings.Load(critMapping) == Status.Ok)
            {
                if (mappings.Count > 0)
                {
                    mapping = mappings.FirstOrDefault();
                    // Same reassignment as AssignActorBarreauId: the blanked ExternalId guarantees
                    // the Save below runs for a row taken over from another object.
                    if (mapping.ObjectId != actor.Id)
                    {
                        mapping.ObjectId = actor.Id;
                        mapping.ExternalId = "";
                    }
                }
            }
            // The outcome here is either a saved new row, a saved changed row, a deleted row, or
            // Ok with no write when the row already matched.
            if (!string.IsNullOrEmpty(mappedId))
            {
                if (mapping == null)
                {
                    mapping = new(context)
                    {
                        ExternalName = externalName,
                        ExternalClassId = "Id",
                        ExternalId = mappedId,
                        ObjectClassId = concreteClassId,
                        ObjectId = actor.Id
                    };
                    return mapping.Save();
                }
                else
                {
                    if (mappedId != mapping.ExternalId)
                    {
                        mapping.ExternalId = mappedId;
                        return mapping.Save();
                    }
                }
            }
            else
            {
                if (mapping != null)
                    return mapping.Delete();
            }
            return Status.Ok;
        }

        public static Status AssignBOToId(Context context, BusinessObject businessObject, string mappedId, string externalName)
        {
            // Generic form of AssignActorToId for any business object. It follows the same find,
            // move, then save or delete steps and stores the object's concrete class id.
            var concreteClassId = businessObject.ClassId;

            IdMapping mapping = null;
            IdMappingCollection mappings = new(externalName, context);
            Criteria critMapping = new();
            critMapping.Add(MappingEntity.IdMapping, IdMappingAttributes.ExternalClassId, "Id");
            critMapping.Add(MappingEntity.IdMapping, IdMappingAttributes.ExternalId, mappedId);
            critMapping.Add(MappingEntity.IdMapping, IdMappingAttributes.ObjectClassId, concreteClassId);
            if (mappings.Load(critMapping) == Status.Ok)
            {
                if (mappings.Count > 0)
                {
                    mapping = mappings.FirstOrDefault();
                    if (mapping.ObjectId != businessObject.Id)
                    {
                        mapping.ObjectId = businessObject.Id;
                        mapping.ExternalId = "";
                    }
                }
            }
            if (!string.IsNullOrEmpty(mappedId))
            {
                if (mapping == null)
                {
                    mapping = new(context)
                    {
                        ExternalName = externalName,
                        ExternalClassId = "Id",
                        ExternalId = mappedId,
                        ObjectClassId = concreteClassId,
                        ObjectId = businessObject.Id
                    };
                    return mapping.Save();
                }
                else
                {
                    // Only a changed id is saved; a row that already maps mappedId to this object
                    // returns Ok without a write.
                    if (mappedId != mapping.ExternalId)
                    {
                        mapping.ExternalId = mappedId;
                        return mapping.Save();
                    }
                }
            }
            else
            {
                if (mapping != null)
                    return mapping.Delete();
            }
            return Status.Ok;
        }

        /// <summary>
        /// Reverse lookup from an internal object to its external id. The externalId parameter is
        /// matched against ExternalClassId, not ExternalId. Returns null when no row or more than
        /// one row matches.
        /// </summary>
        public static string GetBOExternalId(BusinessObject bo, string externalName, string externalId = "Id")
        {
            IdMappingCollection mappings = new(externalName, bo.Context);
            Criteria critMapping = new();
            critMapping.Add(MappingEntity.IdMapping, IdMappingAttributes.ExternalClassId, externalId);
            critMapping.Add(MappingEntity.IdMapping, IdMappingAttributes.ObjectClassId, bo.ClassId);
            critMapping.Add(MappingEntity.IdMapping, IdMappingAttributes.ObjectId, bo.Id);
            if (mappings.Load(critMapping) == Status.Ok)
            {
                if (mappings.Count == 1)
                {
                    return mappings[0].ExternalId;                    
                }
            }
            return null;
        }

        public static IEnumerable<IdMapping> GetIdMappingsFromBO(Context context, int objectId, int[] objectClassIds, string externalClassId = "Id")
        {
            // A null source name, combined with no ExternalName criterion, leaves the rows of
            // every source in scope.
            IdMappingCollection collection = new((string)null, context);
            collection.SortDescriptor.Add(MappingEntity.IdMapping, StandardAttributes.Id);
            Criteria critId = new();
            critId.Add(MappingEntity.IdMapping, IdMappingAttributes.ObjectId, objectId);
            critId.Add(MappingEntity.IdMapping, IdMappingAttributes.ObjectClassId, objectClassIds, Criterion.Operators.In);
            // An empty externalClassId drops that filter, returning the rows of every external
            // class id for the object.
            if (!string.IsNullOrEmpty(externalClassId))
                critId.Add(MappingEntity.IdMapping, IdMappingAttributes.ExternalClassId, externalClassId);
            // The Load status is not checked; the collection is returned whatever it holds after
            // the call.
            collection.Load(critId);
            return collection;
        }

        public static IEnumerable<IdMapping> GetIdMappings(Context context, int objectClassId, string externalName)
        {
            // Returns null, not an empty sequence, for a blank source name or a class id of 0, so
            // callers must test for null before enumerating.
            if (string.IsNullOrWhiteSpace(externalName) || objectClassId == 0)
                return null;

            IdMappingCollection collection = new((string)null, context);
            collection.SortDescriptor.Add(MappingEntity.IdMapping, StandardAttributes.Id);
            Criteria critId = new();
            critId.Add(MappingEntity.IdMapping, IdMappingAttributes.ObjectClassId, objectClassId);
            // The source name is applied as an explicit criterion here, since the collection was
            // built without one.
            critId.Add(MappingEntity.IdMapping, IdMappingAttributes.ExternalName, externalName);
            collection.Load(critId);
            return collection;
        }

        /// <summary>
        /// Looks up by internal object rather than external id. The Id sort makes the row returned
        /// the oldest mapping of that object for the source, or null when none exists.
        /// </summary>
        public static IdMapping GetIdMapping(Context context, string externalName, int objectClassId, int objectId)
        {
            IdMappingCollection collection = new(externalName, context);
            collection.SortDescriptor.Add(MappingEntity.IdMapping, StandardAttributes.Id);
            Criteria critId = new();
            critId.Add(MappingEntity.IdMapping, IdMappingAttributes.ObjectClassId, objectClassId);
            critId.Add(MappingEntity.IdMapping, IdMappingAttributes.ObjectId, objectId);
            collection.Load(critId, 0, 1);
            return collection.FirstOrDefault();
        }


        #endregion
    }
}
