/*
 * An event naming a target actor id, the ids being merged into it, and a Context, all stored
 * without null checks. The array is held by reference, so later edits by the caller show through.
 */
using OBVATO.Core.DataObjects;

namespace OBVATO.Core.Events
{
    public class MergeActorEvent : IEvent
    {
        public MergeActorEvent(int toActorId, int[] fromActorIds, Context context)
        {
            ToActorId = toActorId;
            FromActorIds = fromActorIds;
            Context = context;
        }

        public int ToActorId
        {
            get;
            private set;
        }

        public int[] FromActorIds
        {
            get;
            private set;
        }

        public Context Context
        {
            get;
            private set;
        }
    }    
}
