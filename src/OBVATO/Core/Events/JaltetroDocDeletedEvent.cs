/*
 * Carries a deleted JaltetroDoc; DeletedDocument casts the stored business object back to
 * JaltetroDoc, the type the constructor requires.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.Events
{
    public class JaltetroDocDeletedEvent : BusinessObjectEvent
    {
        public JaltetroDocDeletedEvent(JaltetroDoc document)
            : base(document)
        {
        }

        public JaltetroDoc DeletedDocument
        {
            get
            {
                return BusinessObject.CastTo<JaltetroDoc>();
            }
        }
    }
}
