using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.Corporate.DataObjects;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;

namespace OBVATO.Core
{
    /// <summary>
    /// Lists the corporations whose corporate records name the actor (a CorpoActor of it): as
    /// corporate director (the Director title), as corporate administrator (the other titles that
    /// administer the legal person as its directors do), or under the name of its title.
    /// </summary>
    public class CorpoActorRelation : IRelationFinder<Actor>
    {
        public IEnumerable<DataRelation> FindRelations(Actor actor)
        {
            List<DataRelation> relations = new List<DataRelation>();
            if (actor == null || actor.Id == 0)
                return relations;

            CorpoActorCollection corpoActors = new CorpoActorCollection(actor.Context);
            corpoActors.Load(new Criterion(CorporateEntities.CorpoActor, CorpoActorAttributes.ActorId, actor.Id));

            // One relation a corporation, with every title the actor holds in it.
            foreach (IGrouping<int, CorpoActor> corporation in corpoActors.GroupBy(x => x.CorporationId))
            {
                DataRelation rel = new DataRelation();
                rel.ObjectReference = CoreStrings.CorporationInfoClassTypeName;
                CorporationInfo info = corporation.First().Corporate;
                rel.Ref = info;
                rel.ObjectId = corporation.Key;
                rel.Name = info != null && info.Actor != null ? info.Actor.DisplayName : string.Empty;
                rel.Relations = new List<string>();

                foreach (CorpoActor corpoActor in corporation)
                {
                    ClassificationItem title = corpoActor.TitleRef;
                    int titleSystemId = title != null ? title.SystemId : 0;
                    string relation;
                    if (titleSystemId == TitleAndFunctionSystemID.Director)
                        relation = CoreStrings.CorporateDirector;
                    else if (CorpoActorTitleAndFunctionIds.DirectorAndDerivatives.Contains(titleSystemId))
                        relation = CoreStrings.CorporateAdministrator;
                    else
                        relation = title != null && title.Value != null ? title.Value.Value : string.Empty;

                    if (!string.IsNullOrEmpty(relation) && !rel.Relations.Contains(relation))
                        rel.Relations.Add(relation);
                }

                relations.Add(rel);
            }

            return relations;
        }
    }
}
