using OBVATO.Core.DataAccess;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// A row of MoralActorReport: one company. The values are read from the row on each access.
    /// </summary>
    public class MoralActorReportItem : BaseActorReportItem
    {
        public MoralActorReportItem(JCAttributeCollection attributes, Context context)
            : base(ActorType.Moral, attributes, context)
        {
        }

        public string Name
        {
            get { return Attributes[MoralActorReportAttributes.Name] as string; }
        }

        public override string ToString()
        {
            return Name ?? string.Empty;
        }
    }
}
