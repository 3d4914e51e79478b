/*
 * A saved-event for a JaltetroDoc whose state and change map the base class keeps; SavedDocument
 * casts the stored object back to JaltetroDoc, which the constructor requires.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Utilities.Extensions;
using System.Collections.Generic;

namespace OBVATO.Core.Events
{
    public class JaltetroDocSavedEvent : BusinessObjectSavedEvent
    {
        public JaltetroDocSavedEvent(JaltetroDoc document, SavedState state, IReadOnlyDictionary<System.Enum, Change> changes)
            : base(document, state, changes)
        {
        }

        public JaltetroDoc SavedDocument
        {
            get
            {
                return BusinessObject.CastTo<JaltetroDoc>();
            }
        }
    }
}
