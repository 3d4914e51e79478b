/*
 * Holds ReportTemplateFamily business objects, the groups that report templates belong to, either
 * standalone or under a parent. Items are built through the shared ReportTemplateFamilyCreator and
 * read and written through a DAReportTemplateFamily on the context's storage. InitializeInstance
 * adds nothing to new items.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DocGenerator.DataObjects
{
    /// <summary>
    /// The families that report templates are grouped in.
    /// </summary>
    public class ReportTemplateFamilyCollection : BusinessObjectCollection<ReportTemplateFamily>
    {
        public ReportTemplateFamilyCollection(Context context = null) : base(context)
        {
        }

        /// <summary>
        /// parentIdAttribute names the column that links each family to its parent.
        /// assignParentTracker is passed to the base class unchanged.
        /// </summary>
        public ReportTemplateFamilyCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
        }

        protected override IBusinessObjectCreator<ReportTemplateFamily> InstanceCreator
        {
            get { return Singleton<ReportTemplateFamilyCreator>.Instance; }
        }

        protected override void InitializeInstance(ReportTemplateFamily instance)
        {
        }

        /// <summary>
        /// A new DAReportTemplateFamily is built on every call, using the storage of this
        /// collection's Context.
        /// </summary>
        internal override DataAccessBase CreateDAInstance()
        {
            return new DAReportTemplateFamily(Context.Storage);
        }
    }
}
