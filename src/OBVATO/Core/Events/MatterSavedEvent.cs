/*
 * A saved-event for a Matter whose state and changes the base class holds; SavedMatter returns the
 * stored object cast back to Matter.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Utilities.Extensions;
using System.Collections.Generic;

namespace OBVATO.Core.Events
{
    public class MatterSavedEvent : BusinessObjectSavedEvent
    {
        public MatterSavedEvent(Matter matter, SavedState state, IReadOnlyDictionary<System.Enum, Change> changes)
            : base(matter, state, changes)
        {
        }

        public Matter SavedMatter
        {
            get
            {
                return BusinessObject.CastTo<Matter>();
            }
        }
    }
}
