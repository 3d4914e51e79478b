using OBVATO.Core.DataAccess;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// The list of the physical actors (people) with their names, title, gender, birth date,
    /// phones, emails, addresses, numbers, keywords and properties, ordered by last then first
    /// name (the search window of the people).
    /// </summary>
    public class PhysicalActorReport : BaseReport<PhysicalActorReportItem>
    {
        public PhysicalActorReport(Context context = null) : base(context)
        {
        }

        internal override DataAccessCollector GetDAInstance()
        {
            return new DAPhysicalActorReport(Context.Storage);
        }

        protected override PhysicalActorReportItem CreateInstance(JCAttributeCollection attributes)
        {
            return new PhysicalActorReportItem(attributes, Context);
        }
    }
}
