/*
 * Holds ReportTemplate business objects either on their own or as children of a parent. Items are
 * built through the shared ReportTemplateCreator and persisted through a DAReportTemplate on the
 * context's storage. That data access object is the one that converts the version and custom
 * parameter columns.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DocGenerator.DataObjects
{
    /// <summary>
    /// Report templates (the Word/Stimulsoft documents of the reports).
    /// </summary>
    public class ReportTemplateCollection : BusinessObjectCollection<ReportTemplate>
    {
        public ReportTemplateCollection(Context context = null) : base(context)
        {
        }

        /// <summary>
        /// parentIdAttribute names the column that links each template to its parent. It is passed
        /// on unchanged, together with assignParentTracker.
        /// </summary>
        public ReportTemplateCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
        }

        protected override IBusinessObjectCreator<ReportTemplate> InstanceCreator
        {
            get { return Singleton<ReportTemplateCreator>.Instance; }
        }

        protected override void InitializeInstance(ReportTemplate instance)
        {
        }

        /// <summary>
        /// A new DAReportTemplate is built on every call, using this collection's Context storage.
        /// </summary>
        internal override DataAccessBase CreateDAInstance()
        {
            return new DAReportTemplate(Context.Storage);
        }
    }
}
