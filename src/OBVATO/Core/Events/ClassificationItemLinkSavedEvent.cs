/*
 * A saved-event for a ClassificationItemLink: the base class keeps the state and changes, and
 * SavedLink casts the stored business object back to ClassificationItemLink, the only type the
 * constructor accepts.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Utilities.Extensions;
using System.Collections.Generic;

namespace OBVATO.Core.Events
{
    public class ClassificationItemLinkSavedEvent : BusinessObjectSavedEvent
    {
        public ClassificationItemLinkSavedEvent(ClassificationItemLink itemLink, SavedState state, IReadOnlyDictionary<System.Enum, Change> changes)
            : base(itemLink, state, changes)
        {
        }

        public ClassificationItemLink SavedLink
        {
            get
            {
                return BusinessObject.CastTo<ClassificationItemLink>();
            }
        }
    }
}
