using OBVATO.Core.DataAccess;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// The matters of the actors, one row per actor and matter (DAActorMatterReport rows as ActorMatterReportItem).
    /// </summary>
    public class ActorMatterReport : BaseReport<ActorMatterReportItem>
    {
        public ActorMatterReport(Context context) : base(context) { }

        internal override DataAccessCollector GetDAInstance()
        {
            return new DAActorMatterReport(Context.Storage);
        }

        protected override ActorMatterReportItem CreateInstance(JCAttributeCollection attributes)
        {
            return new ActorMatterReportItem(attributes, Context);
        }
    }
}
