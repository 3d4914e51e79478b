/*
 * Lists the actors linked to an actor through contacts and through company membership. It first
 * loads the actor's contact records. One query then loads the physical actors whose company is
 * this actor, together with the actors those contacts point to. One relation is built for each
 * distinct contact target and one for each company member.
 */
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.IxdeVex
{
    public class ActorToActorRelation : IRelationFinder<Actor>, IRegister
    {
        public IEnumerable<DataRelation> FindRelations(Actor actor)
        {
            List<DataRelation> relations = new List<DataRelation>();
            Criteria filter;

            string objectRef = CoreStrings.ActorObject;
            DataRelation rel;

            ContactCollection contacts = new ContactCollection(actor.Context);
            filter = new Criteria();
            // Selects the contact records whose ActorId is this actor. Their ContactOfId values
            // are the contact targets.
            filter.Add(new Criterion(BusinessEntity.Contact, ContactAttributes.ActorId, actor.Id), Criteria.LogicalOperartors.Or);
            contacts.Load(filter);

            ActorCollection contactActors = new ActorCollection(actor.Context);
            filter = new Criteria();
            filter.Add(new Criterion(BusinessEntity.PhysicalActor, PhysicalActorAttributes.CompanyId, actor.Id), Criteria.LogicalOperartors.And);
            // The In criterion is added only when contacts exist, so an empty id list never
            // becomes part of the query.
            if (contacts.Any())
            {
                filter.Add(new Criterion(BusinessEntity.Actor, StandardAttributes.Id, contacts.Select(x => { return x.ContactOfId; }).ToArray(), Criterion.Operators.In), Criteria.LogicalOperartors.Or);
            }
            contactActors.Load(filter);

            // Lets contact targets be looked up by id among the loaded actors.
            Dictionary<int, Actor> dictionaryContacts = contactActors.ToDictionary(x => { return x.Id; });

            // Distinct gives one contact relation per target, even when several contact rows point
            // to the same actor. Targets not found among the loaded actors are skipped.
            foreach (int id in contacts.Select(x => { return x.ContactOfId; }).Distinct())
            {
                Actor a = null;
                if(dictionaryContacts.TryGetValue(id, out a))
                {
                    // Contact relations set only the reference, name and role, with no ObjectId or
                    // Ref, unlike the company relations below.
                    rel = new DataRelation();
                    rel.ObjectReference = objectRef;
                    rel.Name = a.DisplayName;
                    rel.Relations = new List<string>();
                    rel.Relations.Add(CoreStrings.ActorRelationContact);

                    relations.Add(rel);
                }
            }

            // contactActors also holds the contact targets, so the type and CompanyId check keeps
            // only company members. An actor that is both a contact and a company member gets one
            // entry for each role.
            foreach(var a in contactActors)
            {
                if (a is PhysicalActor && (a as PhysicalActor).CompanyId == actor.Id)
                {
                    rel = new DataRelation();
                    rel.ObjectReference = objectRef;
                    rel.Name = a.DisplayName;
                    rel.Relations = new List<string>();
                    rel.Relations.Add(CoreStrings.ActorRelationCompany);
                    rel.ObjectId = a.Id;
                    rel.Ref = a;

                    relations.Add(rel);
                }
            }

            return relations;
        }

        public void Register()
        {
            ActorRelationFinders.RegisterFinder(this);
        }
    }
}
