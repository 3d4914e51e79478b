/*
 * Lists the info bureau records that belong to an actor. Each record loaded by the actor's id
 * becomes one relation named by its Identifiant. The relation is labeled as the actor object and
 * points at the record.
 */
using System.Collections.Generic;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.IxdeVex
{
    public class InfoBureauActorRelation : IRelationFinder<Actor>, IRegister
    {
        public IEnumerable<DataRelation> FindRelations(Actor actor)
        {
            List<DataRelation> relations = new List<DataRelation>();
            string objectRef = CoreStrings.InfoBureauObject;

            InfoBureauCollection infoBureaus = new InfoBureauCollection(actor.Context);
            // A single criterion selects the info bureaus whose ActorId is this actor.
            infoBureaus.Load(new Criterion(BusinessEntity.InfoBureau, InfoBureauAttributes.ActorId, actor.Id));
            DataRelation rel;

            foreach(var ib in infoBureaus)
            {
                rel = new DataRelation();
                rel.ObjectReference = objectRef;
                rel.Name = ib.Identifiant;
                rel.Relations = new List<string>();
                rel.Relations.Add(CoreStrings.ActorObject);
                rel.ObjectId = ib.Id;
                rel.Ref = ib;

                relations.Add(rel);
            }

            return relations;
        }

        public void Register()
        {
            ActorRelationFinders.RegisterFinder(this);
        }
    }
}
