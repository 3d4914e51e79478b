/*
 * Carries a deleted ClassificationItemLink. The constructor accepts only that type, so
 * DeletedItemLink casts the stored business object back to it.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.Events
{
    public class ClassificationItemLinkDeletedEvent : BusinessObjectEvent
    {
        public ClassificationItemLinkDeletedEvent(ClassificationItemLink itemLink)
            : base(itemLink)
        {
        }

        public ClassificationItemLink DeletedItemLink
        {
            get
            {
                return BusinessObject.CastTo<ClassificationItemLink>();
            }
        }
    }
}
