/*
 * Read-only report row exposing an actor name from its attribute collection; construction is left
 * entirely to BaseActorReportItem with the given attributes and context.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.DataObjects
{
    public class ActorReportItem : BaseActorReportItem
    {
        public ActorReportItem(JCAttributeCollection attributes, Context context) : base(attributes, context)
        {
        }
        public string Name
        {
            get
            {
                return Attributes[ActorReportAttributes.Name].CastTo<string>();
            }
        }
    }
}
