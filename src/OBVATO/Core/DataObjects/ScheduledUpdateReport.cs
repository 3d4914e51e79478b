using OBVATO.Core.DataAccess;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Report of the scheduled updates of the entities (DAScheduledUpdateReport); names come in
    /// the context's language.
    /// </summary>
    public class ScheduledUpdateReport : BaseReport<ScheduledUpdateReportItem>
    {
        public ScheduledUpdateReport(Context context) : base(context)
        {
        }

        internal override DataAccessCollector GetDAInstance()
        {
            return new DAScheduledUpdateReport(Context.Storage) { Language = Context.Culture.TwoLetterISOLanguageName };
        }

        protected override ScheduledUpdateReportItem CreateInstance(JCAttributeCollection attributes)
        {
            return new ScheduledUpdateReportItem(attributes, Context);
        }
    }
}
