/*
 * A saved-event for an Intervenor that passes state and changes to the base class; SavedIntervenor
 * casts the stored object back to Intervenor, the only type its constructor accepts.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Utilities.Extensions;
using System.Collections.Generic;

namespace OBVATO.Core.Events
{
    public class IntervenorSavedEvent : BusinessObjectSavedEvent
    {
        public IntervenorSavedEvent(Intervenor intervenor, SavedState state, IReadOnlyDictionary<System.Enum, Change> changes)
            : base(intervenor, state, changes)
        {
        }

        public Intervenor SavedIntervenor
        {
            get
            {
                return BusinessObject.CastTo<Intervenor>();
            }
        }
    }
}
