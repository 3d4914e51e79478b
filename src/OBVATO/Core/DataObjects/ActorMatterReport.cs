using OBVATO.Core.DataAccess;
using OBVATO.Core.Filter;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// The matters of the actors, one row per actor and matter (DAActorMatterReport rows as ActorMatterReportItem).
    /// </summary>
    public class ActorMatterReport : BaseReport<ActorMatterReportItem>
    {
        public ActorMatterReport(Context context) : base(context) { }

        /// <summary>
        /// A report read in the given order (null: the report's own).
        /// </summary>
        public ActorMatterReport(Context context, SortDescriptor sortDescriptor) : base(context)
        {
            SortDescriptor = sortDescriptor;
        }

        /// <summary>
        /// Also lists the employees' matters (their colleague links), as DAActorMatterReport does.
        /// </summary>
        public bool IncludeEmployees { get; set; }

        internal override DataAccessCollector GetDAInstance()
        {
            return new DAActorMatterReport(Context.Storage) { IncludeEmployees = IncludeEmployees };
        }

        protected override ActorMatterReportItem CreateInstance(JCAttributeCollection attributes)
        {
            return new ActorMatterReportItem(attributes, Context);
        }
    }
}
