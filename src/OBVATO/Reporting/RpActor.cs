/*
 * Wraps an actor for reports as an id, display name and initial. It can be built from an Actor,
 * from an id resolved in a context, or through cache helpers that reuse one instance per type, id
 * and context from the shared JCCache.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Reporting.BusinessTools;
using OBVATO.Utilities;
using System.Collections.Generic;

namespace OBVATO.Reporting
{
    public class RpActor
    {
        /// <summary>
        /// Starts with empty strings, so name and initial are never null; Id is 0.
        /// </summary>
        public RpActor ()
        {
            FullName = "";
            Initial = "";

        }

        /// <summary>
        /// With a null actor, Id stays 0 and FullName and Initial stay null, which is why ToString
        /// falls back to an empty string.
        /// </summary>
        public RpActor( Actor actor)
        {
            if ( actor != null)
            {
                Id = actor.Id;
                FullName = actor.DisplayName;
                Initial =BTRpData.GetInitial(actor);
            }
        }

        public int Id { get; set; }
        public string FullName { get; set; }
        public string Initial { get; set; }

        /// <summary>
        /// The name, as the report sheets show and sort the actor.
        /// </summary>
        public override string ToString()
        {
            return FullName ?? string.Empty;
        }





        /// <summary>
        /// Resolves the actor through the ActorCreator singleton, then maps it like the Actor
        /// constructor; a null result gives the same empty actor.
        /// </summary>
        public RpActor( int id, Context context) : this( OBVATO.Utilities.Singleton<ActorCreator>.Instance.Create( id, context)) { }

        /// <summary>
        /// Reads actor.Id directly, so the actor must not be null. The factory runs only when no
        /// entry exists yet for this id and context.
        /// </summary>
        public static RpActor CreateWithCache( Actor actor)
        {
            var key = OBVATO.Utilities.Singleton<JCCache>.Instance.ComputeKey( typeof(RpActor), actor.Id.ToString(), actor.Context);
            return OBVATO.Utilities.Singleton<JCCache>.Instance.AddOrGetExisting<RpActor>( key, 5, () => new RpActor(actor));
        }

        /// <summary>
        /// Builds the same key as the Actor overload, so both overloads share cached entries for a
        /// given id and context.
        /// </summary>
        public static RpActor CreateWithCache( int id, Context context)
        {
            var key = OBVATO.Utilities.Singleton<JCCache>.Instance.ComputeKey(typeof(RpActor), id.ToString(),  context );
            return OBVATO.Utilities.Singleton<JCCache>.Instance.AddOrGetExisting<RpActor>(key, 5, () => new RpActor(id, context));
        }
    }


    public class RpActorCollection: List<RpActor>
    {
        public RpActorCollection()
        {

        }
    }
}
