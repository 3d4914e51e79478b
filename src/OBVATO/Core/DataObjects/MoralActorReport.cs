using OBVATO.Core.DataAccess;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// The list of the moral actors (companies) with their name, phones, emails, addresses,
    /// numbers, keywords and properties (the search window of the companies).
    /// </summary>
    public class MoralActorReport : BaseReport<MoralActorReportItem>
    {
        public MoralActorReport(Context context = null) : base(context)
        {
        }

        internal override DataAccessCollector GetDAInstance()
        {
            return new DAMoralActorReport(Context.Storage);
        }

        protected override MoralActorReportItem CreateInstance(JCAttributeCollection attributes)
        {
            return new MoralActorReportItem(attributes, Context);
        }
    }
}
