/*
 * Creates ReportTemplate objects in two ways. One way loads a template from storage by its id. The
 * other way wraps attribute values that are already in memory.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;

namespace OBVATO.Core.DocGenerator.DataObjects
{
    public class ReportTemplateCreator : Singleton<ReportTemplateCreator>, IBusinessObjectCreator<ReportTemplate>
    {
        /// <summary>
        /// The ReportTemplate read by id; null when it cannot be read.
        /// </summary>
        public ReportTemplate Create(int id, Context context)
        {
            ReportTemplate item = new ReportTemplate(id, context);
            // Null is returned unless Load reports Status.Success, so callers have to handle null.
            return item.Load() == Status.Success ? item : null;
        }

        /// <summary>
        /// No Load call is made: the template holds only the attributes it was given.
        /// </summary>
        public ReportTemplate Create(JCAttributeCollection attributes, Context context)
        {
            return new ReportTemplate(attributes, context);
        }
    }
}
