using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataAccess;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// The chats of the chat list (DAChatReport rows as ChatReportItem), for the current user:
    /// those whose participants the employee view type lets the user see, narrowed by the search
    /// words.
    /// </summary>
    public class ChatReport : BaseReport<ChatReportItem>
    {
        private string[] m_SearchText;
        private EmployeeViewType m_EmployeeViewType = EmployeeViewType.CurrentUser;

        public ChatReport(Context context) : base(context) { }

        /// <summary>
        /// Changing the search words drops the data access, so the next load uses them.
        /// </summary>
        public string[] SearchText
        {
            get { return m_SearchText; }
            set
            {
                if (m_SearchText != value)
                {
                    m_SearchText = value;
                    DataAccessInstance = null;
                }
            }
        }

        /// <summary>
        /// Whose chats are listed (the current user's, the team's, the office's or all); changing
        /// it drops the data access, so the next load uses it.
        /// </summary>
        public EmployeeViewType EmployeeViewType
        {
            get { return m_EmployeeViewType; }
            set
            {
                if (m_EmployeeViewType != value)
                {
                    m_EmployeeViewType = value;
                    DataAccessInstance = null;
                }
            }
        }

        internal override DataAccessCollector GetDAInstance()
        {
            return new DAChatReport(Context.Storage)
            {
                CurrentUserId = Context.CurrentLoginId,
                CurrentUserActorId = Context.GetCurrentUserActorId(),
                RestrictedActorIds = BTChat.GetVisibleActorIds(Context, EmployeeViewType),
                SearchText = SearchText
            };
        }

        protected override ChatReportItem CreateInstance(JCAttributeCollection attributes)
        {
            return new ChatReportItem(attributes, Context);
        }
    }
}
