/*
 * Holds ReportTemplateLink objects, which link users to report templates, either standalone or as
 * children of a parent. Items come from the shared ReportTemplateLinkCreator and are persisted
 * through a DAReportTemplateLink on the context's storage. InitializeInstance adds nothing to new
 * items.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DocGenerator.DataObjects
{
    /// <summary>
    /// The links of users to report templates.
    /// </summary>
    public class ReportTemplateLinkCollection : BusinessObjectCollection<ReportTemplateLink>
    {
        public ReportTemplateLinkCollection(Context context = null) : base(context)
        {
        }

        /// <summary>
        /// parentIdAttribute is the column that ties each link to its parent. It is passed to the
        /// base class along with assignParentTracker.
        /// </summary>
        public ReportTemplateLinkCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
        }

        protected override IBusinessObjectCreator<ReportTemplateLink> InstanceCreator
        {
            get { return Singleton<ReportTemplateLinkCreator>.Instance; }
        }

        protected override void InitializeInstance(ReportTemplateLink instance)
        {
        }

        /// <summary>
        /// A new DAReportTemplateLink is built on every call, always on the storage of this
        /// collection's Context.
        /// </summary>
        internal override DataAccessBase CreateDAInstance()
        {
            return new DAReportTemplateLink(Context.Storage);
        }
    }
}
