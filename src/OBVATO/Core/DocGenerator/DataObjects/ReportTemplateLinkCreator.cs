/*
 * Creates ReportTemplateLink objects in two ways. One way loads a link from storage by its id. The
 * other way wraps attributes that are already in memory.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;

namespace OBVATO.Core.DocGenerator.DataObjects
{
    public class ReportTemplateLinkCreator : Singleton<ReportTemplateLinkCreator>, IBusinessObjectCreator<ReportTemplateLink>
    {
        /// <summary>
        /// The ReportTemplateLink read by id; null when it cannot be read.
        /// </summary>
        public ReportTemplateLink Create(int id, Context context)
        {
            ReportTemplateLink item = new ReportTemplateLink(id, context);
            // The link is returned only after a successful Load; any other status gives null.
            return item.Load() == Status.Success ? item : null;
        }

        /// <summary>
        /// No Load call is made, so the link holds only the attributes that were given.
        /// </summary>
        public ReportTemplateLink Create(JCAttributeCollection attributes, Context context)
        {
            return new ReportTemplateLink(attributes, context);
        }
    }
}
