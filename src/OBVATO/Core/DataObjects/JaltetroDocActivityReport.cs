/*
 * Builds the document reports that share JaltetroDocBaseReport: each report's GetDAInstance
 * creates its own data-access collector and copies into it the current login id plus a chosen set
 * of permission flags, while CreateInstance turns each attribute collection into a
 * JaltetroDocReportItem. The flags are base-class properties that ask PermissionManager afresh on
 * every read, so each collector receives the permissions in force when GetDAInstance runs.
 * ChatRestrictedActorIds is the one piece of state callers set; it reaches a collector only if
 * assigned before GetDAInstance is called, and only for the reports that copy it. The subclasses
 * differ in collector type, in which fields they forward and in logger name.
 */
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Range;
using OBVATO.Utilities;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Chat report: forwards the restricted actor ids with the activity and chat flags, but not the
    /// matter, sub-ledger or matter conflict flags.
    /// </summary>
    public class JaltetroDocChatReport : JaltetroDocBaseReport
    {
        public JaltetroDocChatReport(Context context) : base(context)
        {
        }

        internal override DataAccessCollector GetDAInstance()
        {
            return new DAJaltetroDocChatReport(this.Context.Storage)
            {
                CurrentUserLoginId = this.Context.CurrentLoginId, 
                ChatRestrictedActorIds = this.ChatRestrictedActorIds, 
                HasActivityAccess = this.HasActivityAccess, 
                HasClavardageAccess = this.HasClavardageAccess
            };
        }

        /// <summary>
        /// All four subclasses build the same JaltetroDocReportItem as the base, so their rows
        /// share one item type whatever collector produced them.
        /// </summary>
        protected override JaltetroDocReportItem CreateInstance(JCAttributeCollection attributes)
        {
            return new JaltetroDocReportItem(attributes, this.Context);
        }

        private Logger m_logger;

        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    // This logger uses the activity report's name, so its entries appear under
                    // JaltetroDocActivityReport.
                    m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.JaltetroDocActivityReport");
                }
                return m_logger;
            }
        }
    }

    /// <summary>
    /// Activity report: forwards only the login id with the activity and chat flags;
    /// ChatRestrictedActorIds is not passed, so setting it has no effect on this collector.
    /// </summary>
    public class JaltetroDocActivityReport : JaltetroDocBaseReport
    {
        public JaltetroDocActivityReport(Context context) : base(context)
        {
        }

        internal override DataAccessCollector GetDAInstance()
        {
            return new DAJaltetroDocActivityReport(this.Context.Storage)
            {
                CurrentUserLoginId = this.Context.CurrentLoginId, 
                HasActivityAccess = this.HasActivityAccess, 
                HasClavardageAccess = this.HasClavardageAccess
            };
        }

        protected override JaltetroDocReportItem CreateInstance(JCAttributeCollection attributes)
        {
            return new JaltetroDocReportItem(attributes, this.Context);
        }

        private Logger m_logger;

        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.JaltetroDocActivityReport");
                }
                return m_logger;
            }
        }
    }

    /// <summary>
    /// Message report: forwards more than the chat, activity and matter reports, adding
    /// HasMatterAccess to everything the chat report passes.
    /// </summary>
    public class JaltetroDocMsgReport : JaltetroDocBaseReport
    {
        public JaltetroDocMsgReport(Context context) : base(context)
        {
        }

        internal override DataAccessCollector GetDAInstance()
        {
            return new DAJaltetroDocMsgReport(this.Context.Storage)
            {
                CurrentUserLoginId = this.Context.CurrentLoginId, 
                ChatRestrictedActorIds = this.ChatRestrictedActorIds, 
                HasActivityAccess = this.HasActivityAccess, 
                HasClavardageAccess = this.HasClavardageAccess, 
                HasMatterAccess = this.HasMatterAccess
            };
        }

        protected override JaltetroDocReportItem CreateInstance(JCAttributeCollection attributes)
        {
            return new JaltetroDocReportItem(attributes, this.Context);
        }

        private Logger m_logger;

        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.JaltetroDocMsgReport");
                }
                return m_logger;
            }
        }
    }

    /// <summary>
    /// Matter report: forwards the same fields as the activity report; the matter flag itself is
    /// not passed to this collector.
    /// </summary>
    public class JaltetroDocMatterReport : JaltetroDocBaseReport
    {
        public JaltetroDocMatterReport(Context context) : base(context)
        {
        }

        internal override DataAccessCollector GetDAInstance()
        {
            return new DAJaltetroDocMatterReport(this.Context.Storage)
            {
                CurrentUserLoginId = this.Context.CurrentLoginId, 
                HasActivityAccess = this.HasActivityAccess, 
                HasClavardageAccess = this.HasClavardageAccess
            };
        }

        protected override JaltetroDocReportItem CreateInstance(JCAttributeCollection attributes)
        {
            return new JaltetroDocReportItem(attributes, this.Context);
        }

        private Logger m_logger;

        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.JaltetroDocMatterReport");
                }
                return m_logger;
            }
        }
    }

    /// <summary>
    /// Holds the permission checks shared by the document reports. Although abstract, it supplies a
    /// default GetDAInstance building a DAJaltetroDocReport that receives every flag and the
    /// culture's language; subclasses that override GetDAInstance replace this set with their own.
    /// </summary>
    public abstract class JaltetroDocBaseReport : BaseReport<JaltetroDocReportItem>
    {
        /// <summary>
        /// Function ids handed to PermissionManager.HasAccess; each check pairs one of them with
        /// c_AccessRight.
        /// </summary>
        private const int c_ChatActorFunctionId = -725;
        private const int c_MatterActorFunctionId = -717;
        private const int c_CommunicationMemoFunctionId = -1001;
        private const int c_ActivityActorFunctionId = -1207;
        private const int c_SubLedgerTransactionFunctionId = -1209;
        private const int c_MatterConflictFunctionId = -820;
        private const int c_AccessRight = 1;

        public JaltetroDocBaseReport(Context context) : base(context)
        {
        }

        internal override DataAccessCollector GetDAInstance()
        {
            // The collector gets the two-letter language code of the context culture, for example
            // "fr" when the culture is fr-CA.
            return new DAJaltetroDocReport(this.Context.Storage, this.Context.Culture.TwoLetterISOLanguageName)
            {
                CurrentUserLoginId = this.Context.CurrentLoginId, 
                ChatRestrictedActorIds = this.ChatRestrictedActorIds, 
                HasActivityAccess = this.HasActivityAccess, 
                HasClavardageAccess = this.HasClavardageAccess,
                HasMatterAccess = this.HasMatterAccess,
                HasSubLedgerTransactionAccess = this.HasSubLedgerTransactionAccess,
                HasMatterConflictAccess = this.HasMatterConflictAccess
            };
        }

        protected override JaltetroDocReportItem CreateInstance(JCAttributeCollection attributes)
        {
            return new JaltetroDocReportItem(attributes, this.Context);
        }

        /// <summary>
        /// Each flag calls PermissionManager on every read with no caching, so reading a flag twice
        /// performs two permission lookups.
        /// </summary>
        protected bool HasClavardageAccess { get { return Singleton<PermissionManager>.Instance.HasAccess(c_ChatActorFunctionId, c_AccessRight, this.Context); } }
        protected bool HasMatterAccess { get { return Singleton<PermissionManager>.Instance.HasAccess(c_MatterActorFunctionId, c_AccessRight, this.Context); } }
        /// <summary>
        /// Activity access needs both the communication memo and the activity actor functions; with
        /// &amp;&amp; the second lookup is skipped when the first is denied.
        /// </summary>
        protected bool HasActivityAccess { get { return Singleton<PermissionManager>.Instance.HasAccess(c_CommunicationMemoFunctionId, c_AccessRight, this.Context) && Singleton<PermissionManager>.Instance.HasAccess(c_ActivityActorFunctionId, c_AccessRight, this.Context); } }
        protected bool HasSubLedgerTransactionAccess { get { return Singleton<PermissionManager>.Instance.HasAccess(c_SubLedgerTransactionFunctionId, c_AccessRight, this.Context); } }
        protected bool HasMatterConflictAccess { get { return Singleton<PermissionManager>.Instance.HasAccess(c_MatterConflictFunctionId, c_AccessRight, this.Context); } }
        /// <summary>
        /// Null until a caller assigns it; the array reference is handed to collectors as it
        /// stands.
        /// </summary>
        public int[] ChatRestrictedActorIds { get; set; }

        private Logger m_logger;

        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.JaltetroDocReport");
                }
                return m_logger;
            }
        }
    }
}
