using OBVATO.Core.DataAccess;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// The user accounts with their person and access type (DAUserLoginReport rows as UserLoginReportItem).
    /// </summary>
    public class UserLoginReport : BaseReport<UserLoginReportItem>
    {
        public UserLoginReport(Context context) : base(context) { }

        internal override DataAccessCollector GetDAInstance()
        {
            return new DAUserLoginReport(Context.Storage);
        }

        protected override UserLoginReportItem CreateInstance(JCAttributeCollection attributes)
        {
            return new UserLoginReportItem(attributes, Context);
        }
    }
}
