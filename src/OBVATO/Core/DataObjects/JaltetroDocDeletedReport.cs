/*
 * Report over deleted Jaltetro documents. The data-access collector it creates receives two
 * permission flags, computed for the current context, that control whether activity and chat
 * features are included. Each row is built from an attribute collection together with the context.
 * A logger is created lazily under the report's full type name.
 */
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;
using OBVATO.Utilities.Logging;
using OBVATO.Classes;

namespace OBVATO.Core.DataObjects
{
    //*************************************************************************************************
    public class JaltetroDocDeletedReport : BaseReport<JaltetroDocDeletedReportItem>
    {
        private Logger m_logger = null;

        //*************************************************************************************************
        public JaltetroDocDeletedReport(Context context) : base(context) { }

        //*************************************************************************************************
        protected bool HasActivityAccess
        {
            get
            {
                // True only when the context has ACCESSIBLE permission on both the
                // document-in-activity feature and the activities feature. If either check fails,
                // the result is false.
                return Singleton<PermissionManager>.Instance.HasAccess((int)FeatureIds.DocumentInActivityFeature, (int)FeaturePermission.ACCESSIBLE, Context) && Singleton<PermissionManager>.Instance.HasAccess((int)FeatureIds.ActivitiesCRUDFeature, (int)FeaturePermission.ACCESSIBLE, Context);
            }
        }

        //*************************************************************************************************
        protected bool HasClavardageAccess
        {
            get
            {
                // Depends on a single check of the chat feature.
                return Singleton<PermissionManager>.Instance.HasAccess((int)FeatureIds.ChatCRUDFeature, (int)FeaturePermission.ACCESSIBLE, Context);
            }
        }

        //*************************************************************************************************
        internal override Core.DataAccess.DataAccessCollector GetDAInstance()
        {
            // Both flags are evaluated each time a collector is created, so permission changes in
            // the context are reflected in collectors built afterwards.
            return new DataAccess.DAJaltetroDocDeletedReport(Context.Storage) { HasActivityAccess = this.HasActivityAccess, HasClavardageAccess = this.HasClavardageAccess };
        }

        //*************************************************************************************************
        protected override JaltetroDocDeletedReportItem CreateInstance(JCAttributeCollection attributes)
        {
            return new JaltetroDocDeletedReportItem(attributes, Context);
        }

        //*************************************************************************************************
        private Logger Log
        {
            get
            {
                // The logger is created on first access and then cached for the lifetime of this
                // report instance.
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.JaltetroDocDeletedReport");
                }

                return m_logger;
            }
        }
    }
}
