using OBVATO.Core.DataAccess;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// The login sessions with their user and person (DAUserSessionReport rows as UserSessionReportItem).
    /// </summary>
    public class UserSessionReport : BaseReport<UserSessionReportItem>
    {
        public UserSessionReport(Context context) : base(context) { }

        internal override DataAccessCollector GetDAInstance()
        {
            return new DAUserSessionReport(Context.Storage);
        }

        protected override UserSessionReportItem CreateInstance(JCAttributeCollection attributes)
        {
            return new UserSessionReportItem(attributes, Context);
        }
    }
}
