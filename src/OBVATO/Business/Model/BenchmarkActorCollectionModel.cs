/*
 * Presents an ActorCollection as a model collection of JCPublishTo items. The base class is handed
 * the actors, CreateItem wraps each Actor in a new JCPublishTo, and GetSourceItem maps an item
 * back to its Actor through RelatedActor.
 */
using OBVATO.Core.BusinessTools;
using OBVATO.Utilities;
using OBVATO.Core.Filter;
using OBVATO.Core.DataObjects;
using Actor = OBVATO.Core.DataObjects.Actor;

namespace OBVATO.Business.Model
{
	public class BenchmarkActorCollectionModel : BusinessObjectCollectionModel<JCPublishTo, Actor>
	{
		public BenchmarkActorCollectionModel(ActorCollection actors) : base(actors)
		{
			InitializeCollection();
		}

		protected override JCPublishTo CreateItem(Actor sourceItem)
		{
			return new JCPublishTo(sourceItem);
		}

		protected override Actor GetSourceItem(JCPublishTo item)
		{
			return item.RelatedActor;
		}

		public override string Name { get { return ModelStrings.PersonsTxt; } }
	}
}
