/*
 * Pairs a MoralActor with its CorporationInfo. For a saved actor it looks up the stored corporate
 * info; when none is found, or the actor is unsaved, it falls back to a new CorporationInfo built
 * on the actor.
 */
using OBVATO.Core;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DataBinding;
using OBVATO.Core.BusinessTools;

using OBVATO.DataContracts;
using OBVATO.DataContracts.DataObjects;
using OBVATO.DataContracts.Errors;

using OBVATO.Utilities.Logging;

using OBVATO.Core.Corporate;
using OBVATO.Core.Corporate.DataObjects;
using OBVATO.Core.Corporate.DataAccess;
using OBVATO.Core.Corporate.BusinessTools;


namespace OBVATO.ImportExport.H33
{
    public class ActorAndCorpo
    {
        public ActorAndCorpo(MoralActor actor)
        {
            Actor = actor;
            // Only positive ids are looked up, so an unsaved actor skips the query entirely.
            if(Actor.Id > 0)
                Corpo = BTCorpo.GetCorpoInfoFromActorId(Actor.Id, actor.Context);
            
            // This check also catches a lookup that returned null, so Corpo is never null once
            // this constructor finishes.
            if(Corpo == null)
                Corpo = new CorporationInfo(Actor, Actor.Context);
        }

        /// <summary>
        /// Takes both values as given, with no lookup. Unlike the other constructor, this one does
        /// not replace a null corpo.
        /// </summary>
        public ActorAndCorpo(MoralActor actor, CorporationInfo corpo)
        {
            Actor = actor;
            Corpo = corpo;
        }

        public MoralActor Actor { get; private set; }
        public CorporationInfo Corpo { get; private set; }
    }
}
